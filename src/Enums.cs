namespace SnelMenu;

/// <summary>Soort menu-item. Volgorde = numerieke waarden.</summary>
public enum ItemType
{
    Item = 0,
    Separator = 1,
    Submenu = 2
}

/// <summary>Vorm van een getoond antwoord: platte tekst, een downloadlinkje of wijzigingslogboek.</summary>
internal enum ReplyKind { Text, Download, Changelog }

/// <summary>Waar de gebruikdata staat. Volgorde = opgeslagen waarde.</summary>
internal enum StorageMode { Standard, Portable, Custom }
