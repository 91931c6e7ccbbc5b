using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Tells whether the pointer is over its panel.
/// </summary>
public class CursorTracker : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public bool m_isCursorOver;

    public void OnPointerEnter(PointerEventData eventData)
    {
        m_isCursorOver = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        m_isCursorOver = false;
    }
}
