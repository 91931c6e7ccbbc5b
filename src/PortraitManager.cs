using System.Collections.Generic;
using GLib;
using UnityEngine;

/// <summary>
/// Renders and keeps the characters' portraits for the UI.
/// </summary>
public class PortraitManager : MonoBehaviour
{
    public static PortraitManager Instance;

    public GameObject m_portraitCameraPrefab;
    public GameObject m_portraitParent;
    public Vector2i m_portraitSize = new Vector2i(128, 128);

    private Dictionary<Entity, PortraitSlot> m_slots = new Dictionary<Entity, PortraitSlot>();

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// A slot renders on its first update and takes its picture on the second.
    /// </summary>
    void Update()
    {
        foreach (PortraitSlot slot in m_slots.Values)
        {
            slot.Update();
        }
    }

    /// <summary>
    /// The character's portrait, made on first use.
    /// </summary>
    public PortraitSlot GetSlot(Entity character)
    {
        PortraitSlot slot;
        if (!m_slots.TryGetValue(character, out slot))
        {
            slot = new PortraitSlot(m_portraitCameraPrefab, m_portraitParent, m_portraitSize, character);
            m_slots[character] = slot;
        }
        return slot;
    }

    /// <summary>
    /// Drops the character's portrait; a character without one is ignored.
    /// </summary>
    public void DestroyPortraitGeometry(Entity character)
    {
        PortraitSlot slot;
        if (m_slots.TryGetValue(character, out slot))
        {
            slot.Destroy();
            m_slots.Remove(character);
        }
    }
}
