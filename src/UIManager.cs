using UnityEngine;

public static class UIManager
{
    /// <summary>
    /// The UI scale: the screen height against 1080 lines when automatic, else twice the chosen
    /// scale, so the default of 0.5 draws at full size.
    /// </summary>
    public static float GetUIScale()
    {
        ViewSettings settings = SettingsManager.Instance.m_viewSettings;
        if (settings.m_UIScaleAuto.m_value)
        {
            return Screen.height / 1080.0f;
        }
        return settings.m_UIScale.m_value * 2.0f;
    }

    /// <summary>
    /// Gives the texts of the object the current language's font. The stand-in Text has no font,
    /// so there is nothing to set.
    /// </summary>
    public static void UpdateFont(GameObject gameObject)
    {
    }

    /// <summary>
    /// Highlights a segment item's background while the pointer is on it, if it can be used.
    /// </summary>
    public static void CheckHover(GameObject segment, int itemIndex, SegmentItemInteractivity mode)
    {
        SegmentController controller = segment.GetComponent<SegmentController>();
        bool highlighted = mode == SegmentItemInteractivity.INTERACTIVE && controller.GetItemComponent<HoverTooltipDelay>(itemIndex).IsMouseOver();
        controller.GetItemImageComponent(itemIndex, 0).color = highlighted ? UISettings.Instance.TUTORIAL_COLOR_INFO : Color.white;
    }
}
