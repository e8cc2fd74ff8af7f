/*
 * Checks that Opslaan closes SettingsForm with OK and hands back the edited copy in Result. The
 * chosen language is applied to Loc at once, while the config passed in keeps ShowSplash true and
 * no language.
 */
using static SnelMenu.Tests.FormControls;

namespace SnelMenu.Tests;

public class SettingsFormTests
{
    [Fact]
    public void OpslaanHandsBackTheEditedCopyAndAppliesTheLanguage()
    {
        Loc.Init("nl", null);
        AppConfig cfg = AppConfig.CreateDefault();
        using var form = new SettingsForm(cfg, 1);
        form.Show();
        try
        {
            All(form).OfType<CheckBox>().Single(c => c.Text == "Splashscreen tonen bij het opstarten van SnelMenu").Checked = false;
            All(form).OfType<ComboBox>().Single(c => c.Items.Contains("English")).SelectedItem = "English";
            All(form).OfType<Button>().Single(b => b.Text == "Opslaan").PerformClick();

            Assert.Equal(DialogResult.OK, form.DialogResult);
            Assert.False(form.Result.Settings.ShowSplash);
            Assert.Equal("en", form.Result.Settings.Language);
            Assert.True(Loc.IsEnglish);
            Assert.True(cfg.Settings.ShowSplash);
            Assert.Null(cfg.Settings.Language);
        }
        finally { Loc.Init("nl", null); }
    }
}
