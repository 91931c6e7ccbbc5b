using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A symptom's tooltip: its name, its danger and whether the patient can walk, with the danger
/// icon in the given colour.
/// </summary>
public class TooltipSymptom : TooltipPanel
{
    public void UpdateData(GameDBSymptom symptom, int hazardIcon, string hazardLocID, string mobilityLocID, bool hidden, bool suppressed, Color color)
    {
        Show(StringTable.GetInstance().GetLocalizedText(symptom) + "\n" + StringTable.GetInstance().GetLocalizedText(hazardLocID) + "\n" + StringTable.GetInstance().GetLocalizedText(mobilityLocID), IconManager.Instance.GetIcon(hazardIcon));
        GetComponentInChildren<Image>().color = color;
    }
}
