using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The icon library: a sprite for each icon index of the icon sheet and for each custom icon,
/// by its asset XmlID. No icon images ship with the game's code, so each sprite is a blank one
/// named after the index or XmlID it stands for.
/// </summary>
public class IconManager
{
    public const int ICON_DOCTOR = 130;
    public const int ICON_NURSE = 131;
    public const int ICON_LAB = 132;
    public const int ICON_JANITOR = 133;
    public const int ICON_WARNING_YELLOW = 168;
    public const int ICON_CHECKED = 169;
    public const int ICON_WARNING_RED = 170;
    public const int ICON_NONE = 213;

    // Each staff type has a block of icons: the tooltip icon at MANAGEMENT - 5, the hiring icon at
    // MANAGEMENT - 4, and the management icon last.
    public const int ICON_DOCTOR_MANAGEMENT = 2605;
    public const int ICON_NURSE_MANAGEMENT = 2611;
    public const int ICON_RECEPTIONOIST_MANAGEMENT = 2617;
    public const int ICON_RADIOLOGIST_MANAGEMENT = 2623;
    public const int ICON_TECHNOLOGIST_MANAGEMENT = 2629;
    public const int ICON_JANITOR_MANAGEMENT = 2635;
    public const int ICON_CARDIOLOGIST_MANAGEMENT = 2641;
    public const int ICON_USG_TECHNOLOGIST_MANAGEMENT = 2647;
    public const int ICON_NEUROLOG_MANAGEMENT = 2653;
    public const int ICON_SURGEON_MANAGEMENT = 2659;
    public const int ICON_ANESTEZIOLOGIST_MANAGEMENT = 2665;
    public const int ICON_SURGERY_NURSE_MANAGEMENT = 2671;

    private static IconManager sm_instance;
    public static IconManager Instance
    {
        get
        {
            if (sm_instance == null)
            {
                sm_instance = new IconManager();
            }
            return sm_instance;
        }
    }

    public bool m_initialized = true;

    private Dictionary<string, Sprite> m_icons = new Dictionary<string, Sprite>();

    public Sprite GetIcon(int iconIndex)
    {
        return GetIcon(iconIndex.ToString());
    }

    public Sprite GetIcon(string xmlID)
    {
        Sprite icon;
        if (!m_icons.TryGetValue(xmlID, out icon))
        {
            icon = new Sprite();
            icon.name = xmlID;
            m_icons[xmlID] = icon;
        }
        return icon;
    }
}
