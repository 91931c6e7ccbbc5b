/*
 * Every setter that changes the active sprite, the inactive sprite or the inactive flag ends in
 * ShowIcon, so the Image always matches the latest state. Clicks reach the stored delegate only
 * while the button is active and a delegate is set. Each frame, Update asks a HoverTooltipDelay on
 * the same object whether the hover delay has passed, and if so hands the localization ID to the
 * shared text tooltip.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A button showing an icon, which calls its delegate when clicked unless inactive. Inactive, it
/// shows its inactive icon. While hovered past the tooltip delay it shows its tooltip text.
/// </summary>
public class IconButtonController : MonoBehaviour, IPointerClickHandler
{
    public Image m_icon;
    public int m_iconIndex;
    public string m_toolTipTextLocalizationID;

    private Action m_onClicked;
    private Sprite m_activeSprite;
    private Sprite m_inactiveSprite;
    private bool m_inactive;

    void Update()
    {
        // Without a HoverTooltipDelay on this object, or with an empty ID, no tooltip is ever
        // shown.
        HoverTooltipDelay hover = GetComponent<HoverTooltipDelay>();
        if (!string.IsNullOrEmpty(m_toolTipTextLocalizationID) && hover != null && hover.ShouldShowToolTip())
        {
            TooltipManager.Instance.GetTooltipComponent<TooltipText>().SetText(m_toolTipTextLocalizationID);
        }
    }

    /// <summary>
    /// Null clears the delegate.
    /// </summary>
    public void SetOnClickedDelegate(Action onClicked)
    {
        m_onClicked = onClicked;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (!m_inactive && m_onClicked != null)
        {
            m_onClicked();
        }
    }

    public void SetIcon(int iconIndex)
    {
        m_iconIndex = iconIndex;
        // The index is stored, then the sprite goes through the Sprite overload so the displayed
        // image refreshes.
        SetIcon(IconManager.Instance.GetIcon(iconIndex));
    }

    public void SetIcon(Sprite sprite)
    {
        m_activeSprite = sprite;
        ShowIcon();
    }

    public void SetInactiveIcon(int iconIndex)
    {
        SetInactiveIcon(IconManager.Instance.GetIcon(iconIndex));
    }

    public void SetInactiveIcon(Sprite sprite)
    {
        m_inactiveSprite = sprite;
        ShowIcon();
    }

    public void SetInactive(bool inactive, bool instant)
    {
        m_inactive = inactive;
        ShowIcon();
    }

    public void SetTextLocID(string locID, bool instant)
    {
        m_toolTipTextLocalizationID = locID;
    }

    private void ShowIcon()
    {
        // With no inactive sprite set, an inactive button keeps its active sprite but still
        // ignores clicks.
        m_icon.sprite = m_inactive && m_inactiveSprite != null ? m_inactiveSprite : m_activeSprite;
    }
}
