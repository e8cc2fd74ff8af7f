/*
 * Holds a fixed table of Dutch-to-English text pairs as one static array. The pairs cover the
 * update window, the tray start-up notice, the about window and the settings storage-location
 * dialog. Nothing here looks strings up or formats them, so entries can be added or edited without
 * touching any logic. Keeping both languages in one tuple means a string cannot be added in one
 * language and left out of the other. Different Dutch keys may share an English value: 'Download'
 * and 'Downloaden' both become 'Download'.
 */
namespace SnelMenu;

// English translation of SnelMenu's user-facing strings.
// Every entry maps an exact Dutch string to its English counterpart.
internal static class En_Dialogs
{
    /// <summary>
    /// Each Dutch side is a whole string, so matching is exact to the character: 'Versie' and
    /// 'Versie:' are separate entries, as are 'Gemaakt door' and 'Gemaakt door:'. Format
    /// placeholders and escapes carry over unchanged. For example, '{0} van {1}' becomes '{0} of
    /// {1}', and the installer-error text keeps both {0} and {1} with its \n\n breaks, so the same
    /// arguments fill either language. Pairs whose two sides are equal, such as 'OK' and
    /// 'Changelog', are still listed. The readonly modifier fixes only the array reference; its
    /// elements could still be overwritten.
    /// </summary>
    internal static readonly (string Nl, string En)[] Pairs =
    {
        // --- Update window ---
        ("Versiecontrole", "Update check"),
        ("De versie die je nu gebruikt is {0}.", "The version you are currently using is {0}."),
        ("Sluiten", "Close"),
        ("Controleren", "Check"),
        ("Download", "Download"),
        ("Changelog", "Changelog"),
        ("Instellingen...", "Settings..."),
        ("Klik op 'Controleren' om te bekijken of er een nieuwere versie beschikbaar is.", "Click 'Check' to see whether a newer version is available."),
        ("Verbinding maken met de update-website...", "Connecting to the update website..."),
        ("De update-website gaf een onverwacht antwoord (een changelog in plaats van een versiemelding).", "The update website gave an unexpected reply (a changelog instead of a version notice)."),
        ("Onverwachte fout:\n{0}", "Unexpected error:\n{0}"),
        ("De update-website gaf een onverwacht antwoord bij het ophalen van de changelog.", "The update website gave an unexpected reply while retrieving the changelog."),
        ("De installer wordt gedownload...", "Downloading the installer..."),
        ("De installer wordt gedownload: {0} van {1}", "Downloading the installer: {0} of {1}"),
        ("De installer wordt gedownload: {0}", "Downloading the installer: {0}"),
        ("De download is voltooid.", "The download is complete."),
        ("Download voltooid", "Download complete"),
        ("De download is voltooid.\n\nWil je de installer nu uitvoeren? SnelMenu wordt dan afgesloten, zodat de installatie kan worden voltooid.", "The download is complete.\n\nDo you want to run the installer now? SnelMenu will then close so the installation can be completed."),
        ("Download voltooid. De installer is niet gestart. Klik op de link om de map met het bestand te openen:", "Download complete. The installer has not been started. Click the link to open the folder containing the file:"),
        ("Download gereed. De installer wordt gestart...", "Download ready. Starting the installer..."),
        ("Het starten van de installer is geannuleerd. Klik op 'Download' om het opnieuw te proberen.", "Starting the installer was cancelled. Click 'Download' to try again."),
        ("De installer kon niet worden gestart:\n{0}\n\nHet bestand staat in:\n{1}", "The installer could not be started:\n{0}\n\nThe file is located in:\n{1}"),
        ("De installer is gestart. SnelMenu wordt nu afgesloten, zodat de installatie kan worden voltooid.", "The installer has been started. SnelMenu is now closing so the installation can be completed."),
        ("De changelog kon niet worden opgehaald.", "The changelog could not be retrieved."),
        ("SnelMenu - Update beschikbaar", "SnelMenu - Update available"),
        ("Er is een update voor SnelMenu beschikbaar", "An update for SnelMenu is available"),
        ("Wil je de nieuwe versie nu downloaden?", "Do you want to download the new version now?"),
        ("Downloaden", "Download"),
        ("Later", "Later"),
        ("SnelMenu {0} draait nu in het systeemvak", "SnelMenu {0} is now running in the system tray"),
        ("Je vindt het icoon rechtsonder in het systeemvak, naast de klok. Klik erop voor je menu.\r\n\r\nZie je het niet? Klik op het pijltje voor verborgen pictogrammen en sleep het SnelMenu-icoon naar de taakbalk, dan blijft het altijd zichtbaar.", "You will find the icon at the bottom right in the system tray, next to the clock. Click it for your menu.\r\n\r\nCan't see it? Click the arrow for hidden icons and drag the SnelMenu icon to the taskbar, so it always stays visible."),
        ("OK", "OK"),
        ("Dit scherm niet meer tonen bij het opstarten", "Don't show this screen at startup again"),
        ("Al je programma's, mappen en\nwebsites met één klik.", "All your programs, folders and\nwebsites with one click."),
        ("Versie", "Version"),
        ("Gemaakt door", "Made by"),

        // --- About window ---
        ("Over {0}", "About {0}"),
        ("Versie:", "Version:"),
        ("Gemaakt op:", "Built on:"),
        ("Gemaakt door:", "Made by:"),
        ("Met behulp van:", "With help from:"),
        ("Configuratie:", "Configuration:"),
        ("Rechten:", "Privileges:"),
        ("administrator", "administrator"),
        ("standaard gebruiker", "standard user"),
        ("Nee", "No"),
        ("Ja", "Yes"),

        // --- Settings: storage location ---
        ("Standaard: in mijn gebruikersprofiel (AppData)", "Default: in my user profile (AppData)"),
        ("Draagbaar: in dezelfde map als SnelMenu.exe", "Portable: in the same folder as SnelMenu.exe"),
        ("Andere map:", "Other folder:"),
        ("Bladeren...", "Browse..."),
        ("Opslaglocatie van de instellingen", "Storage location of the settings"),
        ("Kies waar SnelMenu zijn configuratiebestand (config.json) bewaart. Het bestaande bestand wordt naar de nieuwe plek verplaatst.", "Choose where SnelMenu stores its configuration file (config.json). The existing file will be moved to the new location."),
        ("Aanbevolen voor een normale installatie.", "Recommended for a normal installation."),
        ("Handig voor een USB-stick of een eigen map: alles blijft bij elkaar. Je hebt in zo'n map wel schrijfrechten nodig.", "Handy for a USB stick or a folder of your own: everything stays together. You do need write permission in such a folder."),
        ("Niet beschikbaar: je hebt geen schrijfrechten in de programmamap (bijvoorbeeld Program Files). Start SnelMenu als administrator of kies een andere optie.", "Not available: you have no write permission in the program folder (for example Program Files). Start SnelMenu as administrator or choose another option."),
        ("Bijvoorbeeld een map in OneDrive of op een andere schijf.", "For example a folder in OneDrive or on another drive."),
        ("Kies de map voor het configuratiebestand", "Choose the folder for the configuration file"),
        ("Verplaatsen", "Move"),
        ("Annuleren", "Cancel"),
        ("Geef een volledig pad op, bijvoorbeeld D:\\Instellingen\\SnelMenu.", "Enter a full path, for example D:\\Settings\\SnelMenu."),
        ("Kon de website niet openen:\n{0}\n\n{1}", "Could not open the website:\n{0}\n\n{1}"),
        ("Kon de map niet openen:\n{0}\n\n{1}", "Could not open the folder:\n{0}\n\n{1}"),
    };
}
