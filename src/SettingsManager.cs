using UnityEngine;

/// <summary>
/// Non-generic base of the settings flags, so flags of different value types can point at each
/// other as the partner to reset.
/// </summary>
public abstract class Flag
{
    public string m_name;
    public Flag m_flagToReset;
}

/// <summary>
/// A setting stored in PlayerPrefs under its name; it holds its default until loaded.
/// </summary>
public class GenericFlag<T> : Flag
{
    public T m_value;

    public GenericFlag(string name, T defaultValue)
    {
        m_name = name;
        m_value = defaultValue;
    }
}

public enum WallVisibility
{
    CROSS_SECTION_AUTO
}

/// <summary>
/// Gameplay options.
/// </summary>
public class GameSettings
{
    public GenericFlag<bool> m_showPaymentsInGame = new GenericFlag<bool>("OPTIONS_SHOW_PAYMENTS_IN_GAME", true);
    /// <summary>
    /// The saves folder under the player's data folder, and the scenarios folder under the game's
    /// data.
    /// </summary>
    public string m_mapsPath = "Saves";
    public string m_scenariosPath = "Scenarios";
}

/// <summary>
/// Owns the settings; created at start-up, which restores the stored view and sound options.
/// </summary>
public class SettingsManager
{
    private static SettingsManager sm_instance;
    public static SettingsManager Instance
    {
        get
        {
            if (sm_instance == null)
            {
                sm_instance = new SettingsManager();
            }
            return sm_instance;
        }
    }

    public ViewSettings m_viewSettings = new ViewSettings();
    public SoundSettings m_soundSettings = new SoundSettings();
    public DebugSettings m_debugSettings = new DebugSettings();
    public GameSettings m_gameSettings = new GameSettings();

    private SettingsManager()
    {
        m_viewSettings.Load();
        m_soundSettings.Load();
    }
}
