/*
 * Holds the game's option and debug flags, and the localized string lookup. ViewSettings and
 * SoundSettings each build arrays over some of their GenericFlag fields, and their Load methods
 * copy any saved PlayerPrefs values into those flags. StringTable is a lazily created single
 * instance. LoadLanguages gathers language metadata from the database's GameDBStringTable entries.
 * SwitchLanguage must run before any GetLocalizedText call, because it is what creates the
 * dictionaries those lookups read.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using System.Xml.Serialization;

/// <summary>
/// Groups the view, texture, UI-scale and background options as flags. Each flag pairs a
/// PlayerPrefs key with its default value.
/// </summary>
public class ViewSettings
{
    /// <summary>
    /// Only the flags listed here and in m_allFloatFlags are restored by Load, apart from
    /// m_lowresTextures. Every other field keeps the default it is given below.
    /// </summary>
    public GenericFlag<bool>[] m_allBoolFlags;
    public GenericFlag<float>[] m_allFloatFlags;

    /// <summary>
    /// The string passed to each flag is the PlayerPrefs key Load looks up. Renaming a key that
    /// Load reads would orphan any value already saved under the old key.
    /// </summary>
    public GenericFlag<WallVisibility> m_wallVisibility = new GenericFlag<WallVisibility>("OPTIONS_WALLS", WallVisibility.CROSS_SECTION_AUTO);
    public GenericFlag<bool> m_hideObjects = new GenericFlag<bool>("OPTIONS_HIDE_OBJECTS", false);
    public GenericFlag<bool> m_transparentObjects = new GenericFlag<bool>("OPTIONS_TRANSPARENT_OBJECTS", false);
    public GenericFlag<bool> m_transparentObjectsHidden = new GenericFlag<bool>("OPTIONS_TRANSPARENT_OBJECTS_HIDDEN", false);
    public GenericFlag<bool> m_transparentWindows = new GenericFlag<bool>("OPTIONS_TRANSPARENT_WINDOWS", false);
    public GenericFlag<bool> m_transparentOpenDoors = new GenericFlag<bool>("OPTIONS_TRANSPARENT_OPEN_DOORS", false);
    public GenericFlag<bool> m_validateObjects = new GenericFlag<bool>("OPTIONS_VALIDATE_OBJECTS", false);
    public GenericFlag<bool> m_hideCharacters = new GenericFlag<bool>("OPTIONS_HIDE_CHARACTERS", false);
    public GenericFlag<bool> m_hideRooms = new GenericFlag<bool>("OPTIONS_HIDE_ROOMS", false);
    public GenericFlag<bool> m_transparentRooms = new GenericFlag<bool>("OPTIONS_TRANSPARENT_ROOMS", false);

    public GenericFlag<bool> m_compressTextures = new GenericFlag<bool>("OPTIONS_COMPRESS_TEXTURES", false);
    public GenericFlag<bool> m_lowresTextures = new GenericFlag<bool>("OPTIONS_LOWRES_TEXTURES", false);
    public GenericFlag<bool> m_highlightRooms = new GenericFlag<bool>("OPTIONS_HIGHLIGHT_ROOMS", false);
    public GenericFlag<bool> m_showBlood =  new GenericFlag<bool>("OPTIONS_SHOW_BLOOD", true);
    public GenericFlag<bool> m_showSchedule = new GenericFlag<bool>("OPTIONS_SHOW_SCHEDULE", true);
    public GenericFlag<bool> m_showWorkplaceColor = new GenericFlag<bool>("OPTIONS_WORKPLACE_COLOR", false);
    
    public GenericFlag<bool> m_UIScaleAuto = new GenericFlag<bool>("OPTIONS_UI_SCALE_AUTO", true);
    public GenericFlag<bool> m_UIScaleAutoPanel = new GenericFlag<bool>("OPTIONS_UI_SCALE_AUTO_PANEL", true);
    public GenericFlag<float> m_UIScale = new GenericFlag<float>("OPTIONS_UI_SCALE", 0.5f);
    public GenericFlag<float> m_UIScalePanel = new GenericFlag<float>("OPTIONS_UI_SCALE_PANEL", 0.5f);
    public GenericFlag<bool> m_runInBackground = new GenericFlag<bool>("OPTIONS_RUN_IN_BACKGORUND", false);

    public GenericFlag<bool> m_enableDaylightBuilding = new GenericFlag<bool>("OPTIONS_DAY_LIGHT_BUILDING", false);

    public GenericFlag<bool> m_showObjectReservation = new GenericFlag<bool>("OPTIONS_SHOW_RESERVATION", true);

    public GenericFlag<float> m_tooltipDelay = new GenericFlag<float>("OPTIONS_UI_TOOLTIP_DELAY", 0.5f);


    public ViewSettings()
    {
        // Links each UI-scale value and its auto toggle to each other, in both directions, for the
        // main UI and the panel separately.
        m_UIScale.m_flagToReset = m_UIScaleAuto;
        m_UIScalePanel.m_flagToReset = m_UIScaleAutoPanel;
        m_UIScaleAuto.m_flagToReset = m_UIScale;
        m_UIScaleAutoPanel.m_flagToReset = m_UIScalePanel;

        // Nine bool flags are restored on Load. Flags such as m_hideObjects, m_transparentWindows
        // and m_wallVisibility are not in this array, so they start from their defaults every run.
        m_allBoolFlags = new GenericFlag<bool>[]{m_showBlood,
            m_showSchedule, m_showWorkplaceColor,
            m_UIScaleAuto, m_UIScaleAutoPanel, m_transparentOpenDoors, m_runInBackground, m_enableDaylightBuilding,
            m_showObjectReservation
        };

        m_allFloatFlags = new GenericFlag<float>[]{
            m_UIScale,
            m_UIScalePanel,

            m_tooltipDelay
        };
    }

    /// <summary>
    /// Overwrites a flag only when its key exists in PlayerPrefs, so a missing key leaves the
    /// constructor default in place.
    /// </summary>
    public void Load()
    {
        foreach (GenericFlag<bool> flag in m_allBoolFlags)
        {
            if (PlayerPrefs.HasKey(flag.m_name))
            {
                // Bools are stored as ints, and any positive value reads as true. For example, 1
                // gives true, while 0 or -1 gives false.
                flag.m_value = PlayerPrefs.GetInt(flag.m_name) > 0;
            }
        }

        foreach (GenericFlag<float> flag in m_allFloatFlags)
        {
            if (PlayerPrefs.HasKey(flag.m_name))
            {
                flag.m_value = PlayerPrefs.GetFloat(flag.m_name);
            }
        }

        //special case
        if (PlayerPrefs.HasKey(m_lowresTextures.m_name))
        {
            // m_lowresTextures is outside m_allBoolFlags, so it is restored here with the same
            // int-to-bool rule.
            m_lowresTextures.m_value = PlayerPrefs.GetInt(m_lowresTextures.m_name) > 0;
        }
        if (PlayerPrefs.HasKey(m_runInBackground.m_name))
        {
            // m_runInBackground was already restored by the loop above; this step also pushes the
            // saved value into Unity's Application.runInBackground. With no saved key, the
            // application setting is left untouched.
            Application.runInBackground = PlayerPrefs.GetInt(m_runInBackground.m_name) > 0;
        }
    }
}

/// <summary>
/// Holds the four volume levels, each defaulting to 1.0, and restores them from PlayerPrefs.
/// </summary>
public class SoundSettings
{
    public GenericFlag<float>[] m_allFloatFlags;

    public GenericFlag<float> m_volumeSFX = new GenericFlag<float>("OPTIONS_VOLUME_SFX", 1.0f);
    public GenericFlag<float> m_volumeMusic = new GenericFlag<float>("OPTIONS_VOLUME_MUSIC", 1.0f);
    public GenericFlag<float> m_volumeDialogue = new GenericFlag<float>("OPTIONS_VOLUME_DIALOGUE", 1.0f);
    public GenericFlag<float> m_volumeUI = new GenericFlag<float>("OPTIONS_VOLUME_UI", 1.0f);
  
    public SoundSettings()
    {
        m_allFloatFlags = new GenericFlag<float>[]{
            m_volumeSFX,
            m_volumeMusic,
            m_volumeDialogue,
            m_volumeUI
        };
    }

    public void Load()
    {
        // Reads each volume as a float only when its key exists, so unsaved volumes stay at 1.0.
        foreach (GenericFlag<float> flag in m_allFloatFlags)
        {
            if (PlayerPrefs.HasKey(flag.m_name))
            {
                flag.m_value = PlayerPrefs.GetFloat(flag.m_name);
            }
        }
    }
}

/// <summary>
/// Holds debug and diagnostic toggles. Unlike the other settings classes, it has no Load method of
/// its own.
/// </summary>
public class DebugSettings
{
    public GenericFlag<bool>[] m_allBoolFlags;

    public GenericFlag<bool> m_highlightCharactersUnderProcedures = new GenericFlag<bool>("DEBUG_HIGHLIGHT_PROCEDURES", false);
    public GenericFlag<bool> m_debugHighlightReservedTiles = new GenericFlag<bool>("DEBUG_HIGHLIGHT_RESERVED_TILES", false);
    public GenericFlag<bool> m_printStateChangesInProcedures = new GenericFlag<bool>("DEBUG_PRINT_STATES_PROCEDURES", false);
    public GenericFlag<bool> m_printStateChangesInLabProcedures = new GenericFlag<bool>("DEBUG_PRINT_STATES_LAB_PROCEDURES", false);
    public GenericFlag<bool> m_printStateChangesInBehaviors = new GenericFlag<bool>("DEBUG_PRINT_STATES_BEHAVIORS", false);
    public GenericFlag<bool> m_printComponentMessages = new GenericFlag<bool>("DEBUG_PRINT_COMPONENT_MESSAGES", false);
    public GenericFlag<bool> m_debugPathfinding = new GenericFlag<bool>("DEBUG_PATHFINDING", false);
    public GenericFlag<bool> m_debugProcedures = new GenericFlag<bool>("DEBUG_PROCEDURES", false);
    public GenericFlag<bool> m_debugInspector = new GenericFlag<bool>("DEBUG_INSPECTOR", false);
    public GenericFlag<bool> m_debugDisableSounds = new GenericFlag<bool>("DEBUG_DISABLE_SOUNDS", false);
    public GenericFlag<bool> m_debugSounds = new GenericFlag<bool>("DEBUG_SOUNDS", false);
    /// <summary>
    /// m_renderWallsAsChunks is the only debug flag that defaults to true. It is also the one flag
    /// left out of m_allBoolFlags, so any code walking that array skips it.
    /// </summary>
    public GenericFlag<bool> m_renderWallsAsChunks = new GenericFlag<bool>("RENDER_WALLS_AS_CHUNKS", true);
    public GenericFlag<bool> m_printObjectCounts = new GenericFlag<bool>("PRINT_OBJECT_COUNTS", false);
    public GenericFlag<bool> m_debugObjectUsers = new GenericFlag<bool>("DEBUG_OBJECT_USERS", false);
    public GenericFlag<bool> m_debugObjectAccess = new GenericFlag<bool>("DEBUG_OBJECT_ACCESS", false);
    public GenericFlag<bool> m_debugCharactersReserved = new GenericFlag<bool>("DEBUG_CHARACTERS_RESERVED", false);
    public GenericFlag<bool> m_disableFreeTime = new GenericFlag<bool>("DISABLE_FREE_TIME", false);
    public GenericFlag<bool> m_enableComplicatedDiagnosisPopup = new GenericFlag<bool>("COMPLICATED_DIAGNOSIS_POPUP_ENABLED", false);

    public DebugSettings()
    {
        m_allBoolFlags = new GenericFlag<bool>[]{
            m_highlightCharactersUnderProcedures,
            m_debugHighlightReservedTiles,
            m_printStateChangesInProcedures,
            m_printStateChangesInLabProcedures,
            m_printStateChangesInBehaviors,
            m_printComponentMessages,
            m_debugPathfinding,
            m_debugProcedures,
            m_debugInspector,
            m_debugDisableSounds,
            m_debugSounds,
            m_printObjectCounts,
            m_debugObjectUsers,
            m_debugObjectAccess,
            m_debugCharactersReserved,
            m_disableFreeTime,
            m_enableComplicatedDiagnosisPopup,
        };
    }
}
/// <summary>
/// Metadata for one language: its code, its name in that language, and the people credited for it.
/// </summary>
public class StringTableLanguage
{
    public string m_languageCode;
    public string m_localizedName;
    public List<string> m_contributors;
}
public class StringTable
{
    /// <summary>
    /// Created on the first GetInstance call. The private constructor means all other code shares
    /// this one instance.
    /// </summary>
    private static StringTable sm_instance;

    private string m_languageCode;
    /// <summary>
    /// Both tables are null until SwitchLanguage runs. Calling GetLocalizedText before then throws
    /// a NullReferenceException at the ContainsKey check.
    /// </summary>
    private Dictionary<string, string> m_stringTable;
    private Dictionary<string, string> m_stringTableFallbackEnglish;

    public Dictionary<string, StringTableLanguage> m_languages;

    private StringTable()
    {
        m_languages = new Dictionary<string, StringTableLanguage>();
    }
    public static StringTable GetInstance()
    {
        if (sm_instance == null)
        {
            sm_instance = new StringTable();
        }
        return sm_instance;
    }
    /// <summary>
    /// Several database entries may share a language code; they are merged into one
    /// StringTableLanguage. The last entry's localized name wins. Contributors are unioned in
    /// first-seen order, and entries with null ContributorNames add none. Running this again adds
    /// no duplicate contributors.
    /// </summary>
    public void LoadLanguages()
    {
        foreach (GameDBStringTable t in Database.Instance.GetEntries<GameDBStringTable>())
        {
            if (!m_languages.ContainsKey(t.LanguageCode))
            {
                m_languages[t.LanguageCode] = new StringTableLanguage();
                m_languages[t.LanguageCode].m_contributors = new List<string>();
                m_languages[t.LanguageCode].m_languageCode = t.LanguageCode;
            }
            StringTableLanguage lang = m_languages[t.LanguageCode];
            lang.m_localizedName = t.LanguageNameLocalized;
            if(t.ContributorNames != null)
            {
                foreach (string name in t.ContributorNames)
                {
                    if (!lang.m_contributors.Contains(name))
                    {
                        lang.m_contributors.Add(name);
                    }
                }
            }
            
        }
    }
    /// <summary>
    /// Rebuilds both tables from scratch, so strings from the previous language never leak through.
    /// When the same LocID occurs more than once, the later entry overwrites the earlier one.
    /// </summary>
    public void SwitchLanguage(string languageCode)
    {       
        m_languageCode = languageCode;

        m_stringTable = new Dictionary<string, string>();
        m_stringTableFallbackEnglish = new Dictionary<string, string>();
     
        foreach (GameDBStringTable t in Database.Instance.GetEntries<GameDBStringTable>())
        {
            if (t.LanguageCode == languageCode)
            {
                foreach (GameDBLocalizedString localizedString in t.LocalizedStrings)
                {
                    m_stringTable[localizedString.LocID] = localizedString.Text;
                }
            }
            else if(t.LanguageCode == "en")
            {
                foreach (GameDBLocalizedString localizedString in t.LocalizedStrings)
                {
                    m_stringTableFallbackEnglish[localizedString.LocID] = localizedString.Text;
                }
            }
        }
        Debug.Log("SwitchLanguage " + languageCode);
    }
         
    public string GetCurrentLanguage()
    {
        return m_languageCode;
    }

    /// <summary>
    /// Looks in the current language first, then in English, and replaces each literal backslash-n
    /// pair with a real newline. When the code is "test", the English fallback is skipped, so
    /// untranslated IDs show up as markers. A missing ID such as "X" returns "!LOC! X".
    /// </summary>
    public string GetLocalizedText(string stringID)
    {
        if (m_stringTable.ContainsKey(stringID))
        {
            return m_stringTable[stringID].Replace("\\n", "\n");
        }
        else if (m_stringTableFallbackEnglish.ContainsKey(stringID) && m_languageCode != "test")
        {
            return m_stringTableFallbackEnglish[stringID].Replace("\\n", "\n");
        }
        return "!LOC! " + stringID;
    }

    /// <summary>
    /// The lookup key is the entry's DatabaseID rendered with ToString. A null entry returns
    /// "NULL!!!" rather than a missing-text marker.
    /// </summary>
    public string GetLocalizedText(DatabaseEntry databaseItem)
    {
        if (databaseItem == null)
        {
            return "NULL!!!";
        }

        string stringID = databaseItem.DatabaseID.ToString();
        if(m_stringTable.ContainsKey(stringID))
        {
            return m_stringTable[stringID].Replace("\\n", "\n");
        }
        else if (m_stringTableFallbackEnglish.ContainsKey(stringID) && m_languageCode != "test")
        {
            return m_stringTableFallbackEnglish[stringID].Replace("\\n", "\n");
        }
        return "!LOC! " + stringID;
    }

    /// <summary>
    /// Fills the "{1}" placeholder after newline conversion. For example, "Cost: {1}" with "50"
    /// gives "Cost: 50". The missing-ID marker omits the parameter.
    /// </summary>
    public string GetLocalizedText(string stringID, string parameter)
    {
        if (m_stringTable.ContainsKey(stringID))
        {
            return m_stringTable[stringID].Replace("\\n", "\n").Replace("{1}", parameter);
        }
        else if (m_stringTableFallbackEnglish.ContainsKey(stringID) && m_languageCode != "test")
        {
            return m_stringTableFallbackEnglish[stringID].Replace("\\n", "\n").Replace("{1}", parameter);
        }
        return "!LOC! " + stringID;
    }
    /// <summary>
    /// "{1}" is replaced before "{2}", so a parameter1 value that itself contains "{2}" is also
    /// replaced by parameter2. For example, "{1} and {2}" with "A" and "B" gives "A and B".
    /// </summary>
    public string GetLocalizedText(string stringID, string parameter1, string parameter2)
    {
        if (m_stringTable.ContainsKey(stringID))
        {
            return m_stringTable[stringID].Replace("\\n", "\n").Replace("{1}", parameter1).Replace("\\n", "\n").Replace("{2}", parameter2);
        }
        else if (m_stringTableFallbackEnglish.ContainsKey(stringID) && m_languageCode != "test")
        {
            return m_stringTableFallbackEnglish[stringID].Replace("\\n", "\n").Replace("{1}", parameter1).Replace("\\n", "\n").Replace("{2}", parameter2);
        }
        return "!LOC! " + stringID;
    }
}
