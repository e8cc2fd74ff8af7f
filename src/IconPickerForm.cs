/*
 * A modal dialog that lets the user pick one icon from a file (exe, dll, ico and similar) and
 * returns it as a spec string in SelectedSpec. The user types a path or browses to one. LoadIcons
 * then resolves the path through IconProvider, pulls every icon out with ExtractIconEx and fills
 * the list view, whose images sit in a shared ImageList. Accept builds the spec from _loadedFile
 * and the selected item's index. It closes with DialogResult.OK, so SelectedSpec is only
 * meaningful when the dialog returns OK.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace SnelMenu {
    sealed class IconPickerForm : Form {
        /// <summary>
        /// Set only by Accept: the plain path for a .ico file, otherwise "path,index", for example
        /// "C:\x\shell32.dll,3".
        /// </summary>
        public string SelectedSpec { get; private set; }
        private readonly TextBox _path = new TextBox { Dock = DockStyle.Fill };
        private readonly ListView _list = new ListView { Dock = DockStyle.Fill, View = View.LargeIcon, MultiSelect = false, HideSelection = false };
        private readonly ImageList _images = new ImageList { ColorDepth = ColorDepth.Depth32Bit };
        private readonly Label _status = new Label { AutoSize = true, Anchor = AnchorStyles.Left, ForeColor = SystemColors.GrayText };
        /// <summary>
        /// Holds the unresolved text passed to LoadIcons, not the resolved path. Accept reads this
        /// rather than the text box, so editing the box without reloading does not change the
        /// result.
        /// </summary>
        private string _loadedFile = "";   // the file whose icons the list shows
        private readonly Button _ok = new Button { Text = "OK", AutoSize = true, MinimumSize = new Size(88, 30), Enabled = false };

        public IconPickerForm(string initialFile, int initialIndex) {
            AutoScaleDimensions = new SizeF(96, 96); AutoScaleMode = AutoScaleMode.Dpi;
            Text = Loc.T("Icoon kiezen"); Icon = Program.AppIcon; Font = SystemFonts.MessageBoxFont;
            ShowInTaskbar = false; StartPosition = FormStartPosition.CenterParent; MinimizeBox = false; MaximizeBox = true;
            ClientSize = new Size(660, 500); MinimumSize = new Size(480, 340); Padding = new Padding(12);
            // Set before any image is added. Placeholder bitmaps for empty handles are also sized
            // from this value.
            _images.ImageSize = SystemInformation.IconSize;
            _list.LargeImageList = _images;
            _path.Text = initialFile;

            Button browse = new Button { Text = Loc.T("Bladeren..."), AutoSize = true, MinimumSize = new Size(88, 28) };
            browse.Click += (s, ev) => Browse();
            Button fetch = new Button { Text = Loc.T("Tonen"), AutoSize = true, MinimumSize = new Size(70, 28) };
            fetch.Click += (s, ev) => LoadIcons(_path.Text.Trim(), -1);

            TableLayoutPanel top = new TableLayoutPanel { Dock = DockStyle.Top, AutoSize = true, ColumnCount = 4, RowCount = 1 };
            top.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            top.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
            top.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            top.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            top.Controls.Add(new Label { Text = Loc.T("Bestand:"), AutoSize = true, Anchor = AnchorStyles.Left, Margin = new Padding(3, 0, 8, 0) }, 0, 0);
            top.Controls.Add(_path, 1, 0); top.Controls.Add(browse, 2, 0); top.Controls.Add(fetch, 3, 0);

            Button cancel = new Button { Text = Loc.T("Annuleren"), DialogResult = DialogResult.Cancel, AutoSize = true, MinimumSize = new Size(88, 30) };
            _ok.Click += (s, ev) => Accept();
            TableLayoutPanel bottom = new TableLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, ColumnCount = 3, RowCount = 1, Padding = new Padding(0, 10, 0, 0) };
            bottom.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
            bottom.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            bottom.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            bottom.Controls.Add(_status, 0, 0); bottom.Controls.Add(_ok, 1, 0); bottom.Controls.Add(cancel, 2, 0);

            Panel spacer = new Panel { Dock = DockStyle.Top, Height = 10 };
            // Docked controls are laid out from the last added to the first. So bottom and top
            // claim their edges first, the spacer sits under top, and _list, added first, fills
            // whatever is left.
            Controls.Add(_list); Controls.Add(spacer); Controls.Add(top); Controls.Add(bottom);
            CancelButton = cancel;

            _list.SelectedIndexChanged += (s, ev) => _ok.Enabled = _list.SelectedItems.Count > 0;
            _list.DoubleClick += (s, ev) => { if (_list.SelectedItems.Count > 0) Accept(); };
            _path.KeyDown += (s, ev) => { if (ev.KeyCode == Keys.Enter) { ev.SuppressKeyPress = true; LoadIcons(_path.Text.Trim(), -1); } };
            // Deferred to Shown so that Browse's file dialog and the wait cursor appear over a
            // visible form. An empty path goes straight to browsing, while a given path is loaded
            // with initialIndex preselected.
            Shown += (s, ev) => {
                if (_path.Text.Trim().Length == 0) { Browse(); } else { LoadIcons(_path.Text.Trim(), initialIndex); }
            };
        }

        private void Browse() {
            using (OpenFileDialog dlg = new OpenFileDialog()) {
                dlg.Title = Loc.T("Kies een bestand met iconen");
                dlg.Filter = Loc.T("Programma's, bibliotheken en iconen") + "|*.exe;*.dll;*.ico;*.icl;*.ocx;*.cpl;*.scr|" + Loc.T("Alle bestanden") + "|*.*";
                dlg.CheckFileExists = true;
                // ResolveTarget may return null, for example for an empty path. The dialog then
                // falls back to the system directory.
                string current = IconProvider.ResolveTarget(_path.Text.Trim());
                dlg.InitialDirectory = current != null ? (Path.GetDirectoryName(current) ?? Environment.SystemDirectory) : Environment.SystemDirectory;
                if (dlg.ShowDialog(this) != DialogResult.OK) return;
                _path.Text = dlg.FileName;
                LoadIcons(dlg.FileName, -1);
            }
        }

        private void Accept() {
            if (_list.SelectedItems.Count == 0) return;
            // Tag holds the icon's position in the file, set in LoadIcons.
            int index = (int)_list.SelectedItems[0].Tag;
            string file = _loadedFile;
            // A .ico file is treated as a single icon, so no index is appended.
            SelectedSpec = file.EndsWith(".ico", StringComparison.OrdinalIgnoreCase) ? file : (file + "," + index);
            DialogResult = DialogResult.OK;
            Close();
        }

        private void LoadIcons(string file, int selectIndex) {
            // The list, the images and the OK button are reset before any check. A failed load
            // therefore leaves an empty list and a disabled OK button rather than icons from the
            // previous file.
            _list.BeginUpdate();
            _list.Items.Clear();
            _images.Images.Clear();
            _ok.Enabled = false;
            _loadedFile = file;
            try {
                string resolved = file.Length == 0 ? null : IconProvider.ResolveTarget(file);
                // This early return still runs the finally block, so EndUpdate and the default
                // cursor are restored.
                if (resolved == null || !File.Exists(resolved)) { _status.Text = file.Length == 0 ? Loc.T("Kies eerst een bestand.") : Loc.T("Dit bestand bestaat niet."); return; }
                Cursor = Cursors.WaitCursor;
                // With index -1 and no output arrays, ExtractIconEx returns the number of icons in
                // the file instead of extracting any.
                uint count = NativeMethods.ExtractIconEx(resolved, -1, null, null, 0);
                if (count == 0) { _status.Text = Loc.T("In dit bestand zijn geen iconen gevonden."); return; }
                IntPtr[] handles = new IntPtr[count];
                // Only large icons are requested; the small-icon array is null.
                NativeMethods.ExtractIconEx(resolved, 0, handles, null, count);
                for (int i = 0; i < count; i++) {
                    Bitmap bitmap;
                    // A zero handle still gets a blank bitmap, so image index i and list item i
                    // stay aligned for every position.
                    if (handles[i] != IntPtr.Zero) {
                        using (Icon ico = Icon.FromHandle(handles[i]))
                        using (Bitmap converted = ico.ToBitmap()) {
                            // The bitmap is copied so that it outlives the disposed Icon and
                            // converted bitmap. Icon.FromHandle does not take ownership of the
                            // handle, so DestroyIcon must release it explicitly.
                            bitmap = new Bitmap(converted);
                        }
                        NativeMethods.DestroyIcon(handles[i]);
                    } else {
                        bitmap = new Bitmap(_images.ImageSize.Width, _images.ImageSize.Height);
                    }
                    _images.Images.Add(bitmap);
                    ListViewItem item = new ListViewItem(i.ToString(), i);
                    item.Tag = i;
                    item.ToolTipText = Loc.F("Icoon {0}", i);
                    _list.Items.Add(item);
                }
                _status.Text = Loc.F("{0} iconen. Kies een icoon en klik op OK (of dubbelklik).", count);
                // A selectIndex of -1, or one beyond the icon count, such as an index of 5 in a
                // file with 3 icons, selects nothing.
                if (selectIndex >= 0 && selectIndex < _list.Items.Count) {
                    _list.Items[selectIndex].Selected = true;
                    _list.Items[selectIndex].EnsureVisible();
                }
            } catch (Exception ex) {
                // Any exception from reading or converting icons ends up in the status label
                // instead of propagating. Items added before the failure remain in the list.
                _status.Text = Loc.F("Kon de iconen niet lezen: {0}", ex.Message);
            } finally {
                Cursor = Cursors.Default;
                _list.EndUpdate();
            }
        }
    }
}
