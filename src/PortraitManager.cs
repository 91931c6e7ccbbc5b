using GLib;
using UnityEngine;

/// <summary>
/// Renders and keeps the characters' portraits for the UI.
/// </summary>
public class PortraitManager : MonoBehaviour
{
    public static PortraitManager Instance;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Drops the character's portrait; a character without one is ignored.
    /// </summary>
    public void DestroyPortraitGeometry(Entity character)
    {
    }
}
