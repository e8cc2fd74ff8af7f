using System.Windows.Forms;

namespace SnelMenu;

/// <summary>Soort melding voor een dialoogvenster.</summary>
internal enum DialogKind { Info, Success, Question, Warning, Error }
