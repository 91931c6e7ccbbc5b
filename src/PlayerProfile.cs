/// <summary>
/// What the player chose to play; it outlives a scene load, so the game scene knows which save,
/// level or scenario to start.
/// </summary>
public class PlayerProfile
{
    private static PlayerProfile sm_instance;
    public static PlayerProfile Instance
    {
        get
        {
            if (sm_instance == null)
            {
                sm_instance = new PlayerProfile();
            }
            return sm_instance;
        }
    }

    /// <summary>
    /// The file name of the save to load in the saves folder.
    /// </summary>
    public string m_currentSave;
    public string m_currentLevel;
    public string m_currentScenario;
}
