using UnityEngine;

/// <summary>
/// The ways the map is shown: GAME is the running game; the others serve building, logistics and
/// doctor mode.
/// </summary>
public enum ViewModes
{
    GAME,
    BUILDING,
    BUILDING_FLOORS,
    LOGISTICS,
    GAME_NO_WALLS,
    NONE,
    DOCTOR_MODE
}

/// <summary>
/// Which view mode the map is in; the map editor picks and places according to it.
/// </summary>
public class ViewModeController : MonoBehaviour
{
    public static ViewModeController Instance;

    public ViewModes m_currentMode;

    void Awake()
    {
        Instance = this;
    }

    public void SwitchMode(ViewModes mode)
    {
        m_currentMode = mode;
    }
}
