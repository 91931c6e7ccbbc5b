using System.Collections.Generic;

public class GameDBLocalizedString
{
    public string LocID;
    public string Text;
}

/// <summary>
/// The strings of one language; several tables may share a language code.
/// </summary>
public class GameDBStringTable : DatabaseEntry
{
    public string LanguageCode;
    public string LanguageNameLocalized;
    public List<string> ContributorNames;
    public List<GameDBLocalizedString> LocalizedStrings = new List<GameDBLocalizedString>();
}

/// <summary>
/// A tip shown while loading; its DatabaseID is the key of its text.
/// </summary>
public class GameDBLoadingTip : DatabaseEntry
{
    public string TexturePath;
}
