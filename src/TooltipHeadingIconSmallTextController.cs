using UnityEngine;

/// <summary>
/// A tooltip of a heading, an icon and a text under them.
/// </summary>
public class TooltipHeadingIconSmallTextController : TooltipPanel
{
    public void UpdateData(string heading, string text, int iconIndex, TextAnchor anchor)
    {
        UpdateData(heading, text, IconManager.Instance.GetIcon(iconIndex), anchor);
    }

    public void UpdateData(string heading, string text, Sprite icon, TextAnchor anchor)
    {
        Show(heading + "\n" + text, icon);
    }
}
