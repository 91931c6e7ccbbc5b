using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds one tooltip panel per tooltip type, made when first asked for. A panel asked for is shown
/// until a frame passes in which nobody asks for it again, so a tooltip stays up only while the
/// code that shows it, on its owner's hover, keeps asking.
/// </summary>
public class TooltipManager : MonoBehaviour
{
    public static TooltipManager Instance;

    private Dictionary<Type, GameObject> m_tooltips = new Dictionary<Type, GameObject>();
    private HashSet<GameObject> m_asked = new HashSet<GameObject>();

    void Awake()
    {
        Instance = this;
    }

    void Update()
    {
        foreach (GameObject tooltip in m_tooltips.Values)
        {
            tooltip.SetActive(m_asked.Contains(tooltip));
        }
        m_asked.Clear();
    }

    public T GetTooltipComponent<T>() where T : Component
    {
        return GetTooltip<T>().GetComponent<T>();
    }

    /// <summary>
    /// Shows the panel of tooltip T for this frame and returns it.
    /// </summary>
    public GameObject GetTooltip<T>() where T : Component
    {
        GameObject tooltip;
        if (!m_tooltips.TryGetValue(typeof(T), out tooltip))
        {
            tooltip = UIFactory.CreateChild(gameObject, typeof(T).Name);
            tooltip.AddComponent<Text>();
            UIFactory.CreateChild(tooltip, "Icon").AddComponent<Image>();
            tooltip.AddComponent<T>();
            m_tooltips[typeof(T)] = tooltip;
        }
        tooltip.SetActive(true);
        m_asked.Add(tooltip);
        return tooltip;
    }
}

/// <summary>
/// Base of the tooltip panels: they show what they are given in the panel's Text and icon.
/// </summary>
public class TooltipPanel : MonoBehaviour
{
    protected void Show(string text, Sprite icon)
    {
        GetComponent<Text>().text = text;
        GetComponentInChildren<Image>().sprite = icon;
    }
}
