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

/// <summary>
/// A reference from one database entry to another, given in the data by the other entry's ID.
/// An empty reference equals null.
/// </summary>
public struct DatabaseEntryRef<T> where T : DatabaseEntry
{
    private string m_databaseID;

    public DatabaseEntryRef(string databaseID)
    {
        m_databaseID = databaseID;
    }

    public T Entry
    {
        get { return Database.Instance.GetEntry<T>(m_databaseID); }
    }

    public static implicit operator T(DatabaseEntryRef<T> reference)
    {
        return reference.Entry;
    }

    public static implicit operator DatabaseEntryRef<T>(T entry)
    {
        return new DatabaseEntryRef<T>(entry == null ? null : entry.DatabaseID);
    }

    public static bool operator ==(DatabaseEntryRef<T> reference, T entry)
    {
        return reference.Entry == entry;
    }

    public static bool operator !=(DatabaseEntryRef<T> reference, T entry)
    {
        return reference.Entry != entry;
    }

    public static bool operator ==(T entry, DatabaseEntryRef<T> reference)
    {
        return reference.Entry == entry;
    }

    public static bool operator !=(T entry, DatabaseEntryRef<T> reference)
    {
        return reference.Entry != entry;
    }
}

/// <summary>
/// A database entry held in saved state: only its ID is saved, and the entry is looked up on
/// use. The default value holds no entry and equals null; pointers compare by their entries.
/// </summary>
public struct GameDBPointer<T> where T : DatabaseEntry
{
    public string m_databaseID;

    public GameDBPointer(string databaseID)
    {
        m_databaseID = databaseID;
    }

    public T Entry
    {
        get { return Database.Instance.GetEntry<T>(m_databaseID); }
    }

    public static implicit operator GameDBPointer<T>(T entry)
    {
        return new GameDBPointer<T>(entry == null ? null : entry.DatabaseID);
    }

    public static explicit operator T(GameDBPointer<T> pointer)
    {
        return pointer.Entry;
    }

    public static bool operator ==(GameDBPointer<T> pointer, T entry)
    {
        return pointer.Entry == entry;
    }

    public static bool operator !=(GameDBPointer<T> pointer, T entry)
    {
        return pointer.Entry != entry;
    }

    public static bool operator ==(T entry, GameDBPointer<T> pointer)
    {
        return pointer.Entry == entry;
    }

    public static bool operator !=(T entry, GameDBPointer<T> pointer)
    {
        return pointer.Entry != entry;
    }

    public static bool operator ==(GameDBPointer<T> a, GameDBPointer<T> b)
    {
        return a.Entry == b.Entry;
    }

    public static bool operator !=(GameDBPointer<T> a, GameDBPointer<T> b)
    {
        return a.Entry != b.Entry;
    }
}

/// <summary>
/// An icon given by its asset key instead of an icon index.
/// </summary>
public class GameDBAssetRef
{
    public string XmlID;
}

public class GameDBTweakableInt : DatabaseEntry
{
    public int Value;
}

public class GameDBTweakableFloat : DatabaseEntry
{
    public float Value;
}

/// <summary>
/// A span of the day, in hours.
/// </summary>
public class GameDBSchedule : DatabaseEntry
{
    public float StartTime;
    public float EndTime;
}

public class GameDBNeed : DatabaseEntry
{
    public DatabaseEntryRef<GameDBProcedure> ProcedureRef;
}

/// <summary>
/// A reason for a character's mood; Value is added to the satisfaction while it applies.
/// </summary>
public class GameDBSatisfactionModifier : DatabaseEntry
{
    public int Value;
}

public class GameDBAchievement : DatabaseEntry
{
}

public class GameDBCharacterFilter : DatabaseEntry
{
}

/// <summary>
/// An installed add-on; a save that names an add-on without an entry cannot be loaded.
/// </summary>
public class GameDBAddon : DatabaseEntry
{
}

/// <summary>
/// The first and last names characters of this gender are given at random.
/// </summary>
public class GameDBGender : DatabaseEntry
{
    public string[] FirstNames;
    public string[] LastNames;
}

public class GameDBPerk : DatabaseEntry
{
    public int IconIndex;
    public string AbbreviationLocID;
}

/// <summary>
/// A colour with channels from 0 to 255.
/// </summary>
public class GameDBColor : DatabaseEntry
{
    public int R;
    public int G;
    public int B;
}

public class GameDBColorSet : DatabaseEntry
{
    public GameDBColor[] Colors;
}

public class GameDBFacialFeature : DatabaseEntry
{
    public GameDBTextureOffset[] TextureOffsets;
}

public class GameDBTextureOffset
{
    public string SliceID;
    public int TextureID;
}

public class GameDBFloorType : DatabaseEntry
{
}

public class GameDBWall : DatabaseEntry
{
}

public class GameDBDoor : DatabaseEntry
{
}

/// <summary>
/// A placeable object; the game finds objects by their tags (beds, chairs, computers...).
/// </summary>
public class GameDBObject : DatabaseEntry
{
    public bool TexturesBackwards;
    public string[] Tags;
    public int Cost;
}

/// <summary>
/// Objects placed together; each part sits at its offset from the placement tile.
/// </summary>
public class GameDBCompositeObject : DatabaseEntry
{
    public GameDBCompositeObjectPart[] CompositeObjectParts;
    public int Cost;
}

public class GameDBCompositeObjectPart
{
    public GameDBObject Object;
    public GLib.Vector2i TileOffset;
}

/// <summary>
/// A ready-made set of rooms and objects, one prefab for each view direction.
/// </summary>
public class GameDBPrefabObject : DatabaseEntry
{
    public bool AllFloors;
    public int Cost;
    public string[] Tags;
    public string PrefabNE;
    public string PrefabSW;
    public string PrefabSE;
    public string PrefabNW;
}
