using UnityEngine;

/// <summary>
/// A perk's tooltip: its name, its abbreviation and its icon.
/// </summary>
public class TooltipPerks : TooltipPanel
{
    public void UpdateData(string name, string abbreviation, int iconIndex, TextAnchor anchor)
    {
        Show(name + "\n" + abbreviation, IconManager.Instance.GetIcon(iconIndex));
    }
}
