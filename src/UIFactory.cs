using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds UI objects in code for the panels and tables that make theirs at run time.
/// </summary>
public static class UIFactory
{
    /// <summary>
    /// A new UI object, the last child of parent.
    /// </summary>
    public static GameObject CreateChild(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent.transform, false);
        return child;
    }

    /// <summary>
    /// A square icon of the given size: the root holds the layout, its child the Image and the
    /// HoverTooltipDelay that tells when the icon's tooltip is due.
    /// </summary>
    public static GameObject CreateIconWithTooltip(GameObject parent, int size)
    {
        GameObject icon = CreateChild(parent, "IconWithTooltip");
        icon.GetComponent<RectTransform>().sizeDelta = new Vector2(size, size);
        GameObject image = CreateChild(icon, "Image");
        image.GetComponent<RectTransform>().sizeDelta = new Vector2(size, size);
        image.AddComponent<Image>();
        image.AddComponent<HoverTooltipDelay>();
        return icon;
    }
}
