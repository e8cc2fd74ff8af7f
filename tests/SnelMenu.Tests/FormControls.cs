namespace SnelMenu.Tests;

internal static class FormControls
{
    /// <summary>Alle controls in een venster, ook die in panelen en groepen.</summary>
    public static IEnumerable<Control> All(Control parent) =>
        parent.Controls.Cast<Control>().SelectMany(c => All(c).Prepend(c));
}
