using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A small segment item: an icon, a label and a coloured value.
/// </summary>
public class SegmentItemIconTextTextIconController : MonoBehaviour
{
    public Image m_icon;
    public Text m_textLabel;
    public Text m_textValue;

    public void UpdateData(string label, string value, int iconIndex, Color valueColor)
    {
        UpdateData(label, value, IconManager.Instance.GetIcon(iconIndex), valueColor);
    }

    public void UpdateData(string label, string value, Sprite icon, Color valueColor)
    {
        m_icon.sprite = icon;
        m_textLabel.text = label;
        m_textValue.text = value;
        m_textValue.color = valueColor;
    }
}
