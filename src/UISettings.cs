/*
 * Keeps one shared set of UI colours and icon-pulse values, created on the first read of Instance
 * and reused afterwards; since the fields are public and writable, a change made through Instance
 * is seen by every later reader.
 */
using UnityEngine;

/// <summary>
/// The colours and values the UI shares.
/// </summary>
public class UISettings
{
    private static UISettings sm_instance;
    public static UISettings Instance
    {
        get
        {
            if (sm_instance == null)
            {
                sm_instance = new UISettings();
            }
            return sm_instance;
        }
    }

    /// <summary>
    /// The three-argument Color constructor sets alpha to 1, so every colour here is fully opaque.
    /// </summary>
    public Color EXAMINATION_COLOR_SUCCESSFUL = new Color(0.30f, 0.70f, 0.35f);
    public Color SYMPTOM_COLOR_HAZARD_NONE = new Color(0.55f, 0.75f, 0.55f);
    public Color SYMPTOM_COLOR_HAZARD_LOW = new Color(0.95f, 0.75f, 0.20f);
    public Color SYMPTOM_COLOR_HAZARD_MEDIUM = new Color(0.95f, 0.50f, 0.15f);
    public Color SYMPTOM_COLOR_HAZARD_HIGH = new Color(0.90f, 0.30f, 0.25f);
    public Color SYMPTOM_COLOR_HAZARD_COLLAPSE = new Color(0.85f, 0.20f, 0.20f);
    public Color SYMPTOM_COLOR_DARK_GRAY = new Color(0.30f, 0.30f, 0.30f);
    public Color COLOR_DISABLED = new Color(0.60f, 0.60f, 0.60f);
    public Color HIRING_MISSING = new Color(0.85f, 0.20f, 0.20f);
    public Color HIRING_OPTIONAL = new Color(0.95f, 0.75f, 0.20f);
    public Color WORKSPACE_COLOR_DAY = new Color(1.00f, 0.95f, 0.80f);
    /// <summary>
    /// UIManager.CheckHover tints a hovered interactive segment item's background with this colour
    /// and sets it back to white otherwise.
    /// </summary>
    public Color TUTORIAL_COLOR_INFO = new Color(0.60f, 0.80f, 1.00f);

    // An icon's pulse: its size swings by up to ICON_PULSE_SCALE pixels, ICON_PULSE_FREQUENCY
    // radians a second.
    public float ICON_PULSE_SCALE = 6.0f;
    public float ICON_PULSE_FREQUENCY = 6.0f;
}
