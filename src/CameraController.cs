using GLib;
using UnityEngine;

/// <summary>
/// The camera over the map: the point of the screen map (in tiles) shown at the middle of the
/// screen.
/// </summary>
public class CameraController : MonoBehaviour
{
    public static CameraController sm_instance;

    public Vector2 m_position;

    /// <summary>
    /// The doctor mode's panel of controlled doctors, whose camera follow the character panel's
    /// follow turns off.
    /// </summary>
    public GameObject m_controlledDoctorsPanel;

    void Awake()
    {
        sm_instance = this;
    }

    /// <summary>
    /// Centres the camera on the screen tile of that floor.
    /// </summary>
    public void ForceTo(Vector2i screenTile, int floor)
    {
        m_position = new Vector2(screenTile.m_x + 0.5f, screenTile.m_y + 0.5f);
    }
}
