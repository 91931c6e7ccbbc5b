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
}
