using System.Windows.Forms;

namespace SnelMenu;

// English translation of SnelMenu's user-facing strings.
// Every entry maps an exact Dutch string to its English counterpart.
internal static class En_Core
{
    internal static readonly (string Nl, string En)[] Pairs =
    {
        // --- C# strings and dialog text ---
        ("SnelMenu draait al.\n\nKijk in het systeemvak rechtsonder (eventueel via het pijltje voor verborgen pictogrammen).", "SnelMenu is already running.\n\nLook in the notification area at the bottom right (possibly via the arrow for hidden icons)."),
        ("UAC is geweigerd: SnelMenu draait zonder administratorrechten.", "UAC was declined: SnelMenu is running without administrator rights."),
        ("Het configuratiebestand kon niet worden gelezen:\n{0}", "The configuration file could not be read:\n{0}"),
        ("SnelMenu draait in het systeemvak. Klik op het icoon voor het menu. Zie je het niet? Sleep het vanuit 'verborgen pictogrammen' naar de taakbalk.", "SnelMenu is running in the notification area. Click the icon for the menu. Can't see it? Drag it from 'hidden icons' to the taskbar."),
        ("Er ging iets mis, maar SnelMenu draait door. De details staan in {0}", "Something went wrong, but SnelMenu keeps running. Details are in {0}"),
        ("Opslaan mislukt:\n{0}", "Saving failed:\n{0}"),
        ("Kon het configuratiebestand niet openen:\n{0}\n\n{1}", "Could not open the configuration file:\n{0}\n\n{1}"),
        ("Er is een nieuwe versie beschikbaar.", "A new version is available."),
        ("Automatisch starten kon niet worden ingesteld:\n\n{0}", "Automatic startup could not be set up:\n\n{0}"),
        ("SnelMenu moet opnieuw starten om als administrator te draaien.\n\nNu herstarten?", "SnelMenu needs to restart to run as administrator.\n\nRestart now?"),
        ("UAC is geweigerd: SnelMenu draait nog zonder administratorrechten.", "UAC was declined: SnelMenu is still running without administrator rights."),
        ("SnelMenu draait nu nog als administrator; de wijziging geldt na een handmatige herstart.", "SnelMenu is still running as administrator; the change takes effect after a manual restart."),
        ("Configuratie niet herladen (fout in het bestand):\n{0}", "Configuration not reloaded (error in the file):\n{0}"),
        ("Sluit eerst het openstaande venster (zoals Instellingen); daarna kan de configuratie worden herladen.", "Close the open window first (such as Settings); then the configuration can be reloaded."),
        ("De configuratie is herladen en toegepast.", "The configuration has been reloaded and applied."),
        ("De configuratie is niet herladen, want het bestand kon niet worden gelezen. De huidige configuratie blijft in gebruik.\n\n{0}", "The configuration was not reloaded because the file could not be read. The current configuration remains in use.\n\n{0}"),
        ("Het antwoord van de update-website is onverwacht groot.", "The response from the update website is unexpectedly large."),
        ("Er is geen changelog informatie beschikbaar.", "No changelog information is available."),
        ("De update-website gaf een ongeldige downloadlink.", "The update website gave an invalid download link."),
        ("De update-website gaf een downloadlink die niet wordt ondersteund.", "The update website gave a download link that is not supported."),
        ("De update-website gaf een onverwacht antwoord, waardoor niet bekend is of er een nieuwe versie is.", "The update website gave an unexpected response, so it is not known whether a new version exists."),
        ("{0}\n\nHet antwoord was leeg.", "{0}\n\nThe response was empty."),
        ("{0}\n\nHet antwoord was een webpagina.", "{0}\n\nThe response was a web page."),
        ("{0}\n\nOntvangen: {1}", "{0}\n\nReceived: {1}"),
        ("De pagina op de update-website is niet gevonden (fout 404).", "The page on the update website was not found (error 404)."),
        ("De update-website weigert de toegang (fout {0}).", "The update website denies access (error {0})."),
        ("De update-website is tijdelijk niet bereikbaar (fout {0}). Probeer het later opnieuw.", "The update website is temporarily unavailable (error {0}). Please try again later."),
        ("De update-website meldt een serverfout (fout {0}). Probeer het later opnieuw.", "The update website reports a server error (error {0}). Please try again later."),
        ("De update-website gaf een onverwachte foutcode ({0}, {1}).", "The update website returned an unexpected error code ({0}, {1})."),
        ("De beveiligde verbinding (https) met de update-website kon niet worden opgezet. Controleer of de datum en tijd op je computer kloppen.", "The secure connection (https) to the update website could not be established. Check that the date and time on your computer are correct."),
        ("Kan geen verbinding maken met de update-website. Controleer je internetverbinding en probeer het later opnieuw.", "Cannot connect to the update website. Check your internet connection and try again later."),
        ("De update-website reageerde niet op tijd. Probeer het later opnieuw.", "The update website did not respond in time. Please try again later."),
        ("Het bestand kon niet worden opgeslagen:\n{0}", "The file could not be saved:\n{0}"),
        ("Er ging iets mis bij het raadplegen van de update-website:\n{0}", "Something went wrong while contacting the update website:\n{0}"),
        ("De downloadlink gaf een webpagina in plaats van het installatiebestand.", "The download link returned a web page instead of the installer file."),
        ("Het gedownloade bestand is geen geldig installatieprogramma.", "The downloaded file is not a valid installer."),
        ("Kladblok", "Notepad"),
        ("Rekenmachine", "Calculator"),
        ("Documenten", "Documents"),
        ("Systeem", "System"),
        ("Taakbeheer", "Task Manager"),
        ("Apparaatbeheer", "Device Manager"),
        ("Opdrachtprompt (administrator)", "Command Prompt (administrator)"),
        ("Dit lijkt geen SnelMenu-instellingenbestand te zijn (er is geen onderdeel \"items\" of \"settings\" gevonden).", "This does not look like a SnelMenu settings file (no \"items\" or \"settings\" section was found)."),
        ("Het bestand is leeg.", "The file is empty."),
        ("Er kan niet worden geschreven in de map:\n{0}", "Cannot write to the folder:\n{0}"),
        ("SnelMenu kreeg steeds opnieuw dezelfde fout en wordt afgesloten.\n\nDetails staan in:\n{0}", "SnelMenu kept getting the same error and is closing.\n\nDetails are in:\n{0}"),
        ("De geplande taak 'SnelMenu' kon niet worden verwijderd (UAC geweigerd?).", "The scheduled task 'SnelMenu' could not be removed (UAC declined?)."),
        ("Start SnelMenu bij inloggen (met administratorrechten)", "Start SnelMenu at sign-in (with administrator rights)"),
        ("De geplande taak voor automatisch starten als administrator kon niet worden aangemaakt (UAC geweigerd of onvoldoende rechten).", "The scheduled task for starting automatically as administrator could not be created (UAC declined or insufficient rights)."),
        ("Dit menu-item heeft geen doel (target) ingesteld.", "This menu item has no target set."),
        ("\"{0}\" kon niet worden geopend:\n\n{1}\n\n{2}", "\"{0}\" could not be opened:\n\n{1}\n\n{2}"),
        ("Snelmenu in de systray om programma's, bestanden en mappen te openen.", "Quick menu in the system tray for opening programs, files and folders."),
        ("Let op: alpha- en beta-versies zijn testversies en kunnen onstabiel zijn.", "Note: alpha and beta versions are test versions and may be unstable."),
    };
}
