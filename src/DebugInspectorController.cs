using GLib;
using UnityEngine;

/// <summary>
/// The debug panel that shows the entity last picked on the map.
/// </summary>
public class DebugInspectorController : MonoBehaviour
{
    public Entity m_entity;

    public void SetEntity(Entity entity)
    {
        m_entity = entity;
    }
}
