public enum UIState
{
    Normal,
    Dialog
}

/// <summary>
/// Whether a modal dialog is open, in which case the map and the hotkeys take no input.
/// </summary>
public class UIStateManager
{
    private static UIStateManager sm_instance;

    public UIState m_state = UIState.Normal;

    public static UIStateManager GetInstance()
    {
        if (sm_instance == null)
        {
            sm_instance = new UIStateManager();
        }
        return sm_instance;
    }

    public void SetState(UIState state)
    {
        m_state = state;
    }
}
