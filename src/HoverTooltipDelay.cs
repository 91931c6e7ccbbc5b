using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Tells when its object's tooltip is due: once the pointer has stayed on the object for the
/// tooltip delay of the view settings.
/// </summary>
public class HoverTooltipDelay : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    private bool m_mouseOver;
    private float m_hoverTime;

    void Update()
    {
        if (m_mouseOver)
        {
            m_hoverTime += Time.deltaTime;
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        m_mouseOver = true;
        m_hoverTime = 0f;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        m_mouseOver = false;
    }

    public bool IsMouseOver()
    {
        return m_mouseOver;
    }

    public bool ShouldShowToolTip()
    {
        return m_mouseOver && m_hoverTime >= SettingsManager.Instance.m_viewSettings.m_tooltipDelay.m_value;
    }
}
