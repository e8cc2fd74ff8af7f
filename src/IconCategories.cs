/*
 * Groups icon names into fourteen named categories, each pairing a Dutch title with an array of
 * names written in lowercase words joined by hyphens. Nothing here computes or checks anything;
 * the data is built once, when the class is first used, and is then read through the single field.
 * The order of the categories, and of the names inside each array, is kept exactly as written, so
 * any code walking All meets them in that sequence. Some names differ only by a trailing digit or
 * by a -mirrored or -solid ending, and each of those counts as a separate entry.
 */
namespace SnelMenu;

/// <summary>
/// Being static, the class cannot be instantiated, and All is its only member.
/// </summary>
static class IconCategories
{
    /// <summary>
    /// Each tuple holds Name, the category title, and Icons, that category's names. The array sizes
    /// vary: the two smallest, Beveiliging and Overige, hold five names each. To add a category,
    /// append another tuple; the trailing comma after the last entry is legal C#. The type also
    /// allows an empty Icons array. The readonly keyword fixes only the field reference. The outer
    /// array and every inner array remain ordinary arrays, so an element that any caller assigns is
    /// seen by every later reader of All.
    /// </summary>
    public static readonly (string Name, string[] Icons)[] All =
    {
        ("Bestanden en documenten", new[]
        {
            "file", "folder", "folder-horizontal", "folder-open", "open-folder-horizontal", "library", "memo", "clipboard-list",
            "paste", "copy", "cut", "save", "import", "import-mirrored", "import-all-mirrored", "export", "export-mirrored", "attach",
            "knowledge-article", "dictionary", "read", "reading-mode", "label", "tag", "print", "upload", "download",
            "page-left", "page-right", "generic-scan"
        }),
        ("Pijlen en navigatie", new[]
        {
            "up", "down", "left", "right", "chevron", "chevron-down", "chevron-down-med", "chevron-down-small", "chevron-left",
            "chevron-left-med", "chevron-left-small", "chevron-right-med", "chevron-right-small", "chevron-up", "chevron-up-med",
            "chevron-up-small", "caret-down-solid8", "caret-left-solid8", "caret-right-solid8", "caret-right8", "chrome-back",
            "chrome-back-mirrored", "go", "go-mirrored", "return-key", "horizontal-tab-key", "scroll-up-down", "undo", "redo",
            "refresh", "sync", "history", "recent", "switch"
        }),
        ("Acties en bewerken", new[]
        {
            "add", "add-to", "clear", "close", "delete", "edit", "edit-mirrored", "erase-tool", "crop", "filter", "search",
            "zoom", "zoom-in", "zoom-out", "more", "repair", "design", "color", "color-solid", "link", "pin", "pinned", "view", "red-eye"
        }),
        ("Venster en weergave", new[]
        {
            "chrome-close", "chrome-minimize", "chrome-restore", "chrome-full-screen", "dock-left", "dock-right", "open-in-new-window",
            "back-to-window", "full-screen", "fit-page", "collapse-content", "collapse-content-single", "explore-content",
            "explore-content-single", "slideshow"
        }),
        ("Media, geluid en spel", new[]
        {
            "play", "pause", "stop", "fast-forward", "rewind", "next", "previous", "repeat-all", "repeat-one", "record2", "music",
            "music-note", "video", "video-solid", "camera", "photo2", "picture", "microphone", "speakers", "headset", "volume0",
            "volume1", "volume2", "volume3", "equalizer", "streaming", "webcam2", "presence-chicklet-video", "gif", "ringer", "game"
        }),
        ("Communicatie en mensen", new[]
        {
            "mail", "message", "megaphone", "phone", "dialpad", "communications", "contact", "people", "accounts", "family", "emoji2",
            "like", "dislike", "heart", "heart-fill", "heart-broken", "send", "send-mirrored"
        }),
        ("Computer en netwerk", new[]
        {
            "pc1", "this-pc", "tablet", "usb", "devices3", "keyboard-classic", "system", "apps", "gear", "power", "terminal",
            "code", "developer-tools", "bug", "diagnostic", "robot", "puzzle", "wifi-ethernet", "globe", "world", "cloud", "action-center"
        }),
        ("Beveiliging", new[] { "lock", "unlock", "fingerprint", "permissions", "protected-document" }),
        ("Meldingen en status", new[]
        {
            "accept", "check-mark", "completed", "completed-solid", "check-list", "warning", "error", "error-badge", "info", "info-solid",
            "info2", "help", "important", "incident-triangle", "unknown", "status-circle-block", "status-circle-ring", "status-error-full",
            "progress-ring-dots"
        }),
        ("Vormen en selectie", new[]
        {
            "checkbox", "checkbox-composite", "checkbox-composite-reversed", "checkbox-fill", "radio-btn-on", "radio-btn-off",
            "circle-fill", "circle-ring", "circle-shape-solid", "full-circle-mask", "bullseye", "asterisk", "line", "pie-single"
        }),
        ("Vervoer en plaatsen", new[]
        {
            "airplane", "airplane-solid", "bus", "bus-solid", "car", "ferry", "ferry-solid", "train", "train-solid", "map-pin",
            "map-layers", "location", "parking-location", "parking-location-mirrored", "city-next", "city-next2"
        }),
        ("Weer en energie", new[] { "brightness", "lower-brightness", "light", "lightbulb", "lightning-bolt", "drop", "frigid", "wind-direction", "speed-high" }),
        ("Winkelen, werk en tijd", new[]
        {
            "shop", "shopping-cart", "market", "bank", "payment-card", "stock-up", "stock-down", "emi", "calculator", "calculator-addition",
            "calculator-equal-to", "calculator-multiply", "calculator-percentage", "calendar", "date-time", "date-time-mirrored", "stopwatch",
            "work", "education", "health", "calories", "cafe", "construction-cone"
        }),
        ("Overige", new[] { "home", "home-solid", "star", "favorite-star-fill", "flag" }),
    };
}
