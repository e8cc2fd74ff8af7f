/*
 * Supplies the same kind of Dutch-to-English pair table as En_Dialogs, here for the tray menu and
 * the icon picker window, including the names of the built-in icon categories. The keys it shares
 * with En_Dialogs are 'Instellingen...', 'Annuleren' and 'Bladeren...'. Each maps to identical
 * English text in both tables, so the two tables never disagree on a shared string.
 */
namespace SnelMenu;

// English translation of SnelMenu's user-facing strings.
// Every entry maps an exact Dutch string to its English counterpart.
internal static class En_Menu
{
    /// <summary>
    /// Entries with placeholders keep them in place: 'Icoon {0}' becomes 'Icon {0}', and the
    /// icon-count message keeps {0} at its start, so one argument list serves either language.
    /// Markers such as '(submenu)' translate to themselves but still have an entry. As in
    /// En_Dialogs, readonly stops reassignment of the array, not changes to its elements.
    /// </summary>
    internal static readonly (string Nl, string En)[] Pairs =
    {
        // --- Tray menu ---
        ("Instellingen...", "Settings..."),
        ("Configuratiebestand", "Configuration file"),
        ("Openen", "Open"),
        ("Openen in map", "Open containing folder"),
        ("Herladen", "Reload"),
        ("Controleren op updates...", "Check for updates..."),
        ("Documentatie", "Documentation"),
        ("Over SnelMenu", "About SnelMenu"),
        ("Afsluiten", "Exit"),
        ("(submenu)", "(submenu)"),
        ("(nog geen items - kies Instellingen)", "(no items yet - choose Settings)"),
        ("(leeg)", "(empty)"),

        // --- Icon picker window ---
        ("Zoek op naam", "Search by name"),
        ("Dubbelklik op een icoon, of kies het en klik op OK.", "Double-click an icon, or select it and click OK."),
        ("Ingebouwd icoon kiezen", "Choose built-in icon"),
        ("Annuleren", "Cancel"),
        ("Gekozen: {0}", "Selected: {0}"),
        ("Icoon kiezen", "Choose icon"),
        ("Bladeren...", "Browse..."),
        ("Tonen", "Show"),
        ("Bestand:", "File:"),
        ("Kies een bestand met iconen", "Choose a file containing icons"),
        ("Programma's, bibliotheken en iconen", "Programs, libraries and icons"),
        ("Alle bestanden", "All files"),
        ("Kies eerst een bestand.", "Choose a file first."),
        ("Dit bestand bestaat niet.", "This file does not exist."),
        ("In dit bestand zijn geen iconen gevonden.", "No icons were found in this file."),
        ("Icoon {0}", "Icon {0}"),
        ("{0} iconen. Kies een icoon en klik op OK (of dubbelklik).", "{0} icons. Choose an icon and click OK (or double-click)."),
        ("Kon de iconen niet lezen: {0}", "Could not read the icons: {0}"),
        ("Bestanden en documenten", "Files and documents"),
        ("Pijlen en navigatie", "Arrows and navigation"),
        ("Acties en bewerken", "Actions and editing"),
        ("Venster en weergave", "Window and display"),
        ("Media, geluid en spel", "Media, sound and games"),
        ("Communicatie en mensen", "Communication and people"),
        ("Computer en netwerk", "Computer and network"),
        ("Beveiliging", "Security"),
        ("Meldingen en status", "Notifications and status"),
        ("Vormen en selectie", "Shapes and selection"),
        ("Vervoer en plaatsen", "Transport and places"),
        ("Weer en energie", "Weather and energy"),
        ("Winkelen, werk en tijd", "Shopping, work and time"),
        ("Overige", "Other"),
    };
}
