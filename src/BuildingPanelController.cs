using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The building-mode panel: the palette of objects or prefabs to buy, the filter buttons that
/// narrow it, and the status bar that names what the pointer is on or why a placement was refused.
/// </summary>
public class BuildingPanelController : MonoBehaviour
{
    public enum PrefabSelectionTools
    {
        PICKER
    }

    public static BuildingPanelController Instance;

    public GameObject m_panelItems;
    public GameObject m_panelObjectFilters;
    public GameObject m_panelPrefabs;
    public GameObject m_textStatusBar;
    public GameObject m_panelDayNight;
    public BuildingModeCategories m_mainCategory;

    private float m_statusBarTime;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// An object filter for each tag the objects carry, and a prefab filter for each department.
    /// </summary>
    void Start()
    {
        foreach (string tag in Database.Instance.GetEntries<GameDBObject>().Where(o => o.Tags != null).SelectMany(o => o.Tags).Distinct())
        {
            CreateFilterButton(m_panelObjectFilters, tag, BuildingModeItemType.OBJECT, tag);
        }
        foreach (GameDBDepartment department in Database.Instance.GetEntries<GameDBDepartment>().OrderBy(d => d.PrefabButtonIndex))
        {
            CreateFilterButton(m_panelPrefabs, department.PrefabTag, BuildingModeItemType.PREFAB, StringTable.GetInstance().GetLocalizedText(department));
        }
    }

    void Update()
    {
        if (m_statusBarTime > 0f)
        {
            m_statusBarTime -= Time.deltaTime;
            if (m_statusBarTime <= 0f)
            {
                SetStatusBarText(string.Empty);
            }
        }
    }

    private void CreateFilterButton(GameObject panel, string filter, BuildingModeItemType filterType, string label)
    {
        GameObject button = UIFactory.CreateChild(panel, filter);
        button.AddComponent<Text>().text = label;
        button.AddComponent<IconButtonController>();
        FilterButtonController filterButton = button.AddComponent<FilterButtonController>();
        filterButton.m_filter = filter;
        filterButton.m_filterType = filterType;
        filterButton.m_background = UIFactory.CreateChild(button, "Background");
        panel.GetComponent<ButtonGroupPanelController>().m_buttonBackgrounds.Add(filterButton.m_background);
    }

    /// <summary>
    /// Lists the objects (as MapEditorUIController filters them) or the prefabs with the tag.
    /// </summary>
    public void SwitchMainCategory(BuildingModeCategories category, string filterTag)
    {
        m_mainCategory = category;
        if (category == BuildingModeCategories.OBJECTS)
        {
            MapEditorUIController.Instance.UpdateObjectButtons();
            return;
        }
        ClearItemButtons();
        foreach (GameDBPrefabObject prefab in Database.Instance.GetEntries<GameDBPrefabObject>())
        {
            if (prefab.Tags != null && Array.IndexOf(prefab.Tags, filterTag) >= 0)
            {
                GameDBPrefabObject selectedPrefab = prefab;
                CreateItemButton(BuildingModeItemType.PREFAB, prefab.DatabaseID, () => { PrefabManager.sm_instance.m_selectedGameDBPrefab = selectedPrefab; });
            }
        }
    }

    public void ClearItemButtons()
    {
        foreach (Transform button in m_panelItems.transform)
        {
            Destroy(button.gameObject);
        }
    }

    /// <summary>
    /// A palette button: it shows the entry's name and tooltip and calls onClicked when pressed.
    /// </summary>
    public void CreateItemButton(BuildingModeItemType itemType, string databaseID, Action onClicked)
    {
        GameObject button = UIFactory.CreateChild(m_panelItems, databaseID);
        button.AddComponent<Text>().text = StringTable.GetInstance().GetLocalizedText(databaseID);
        button.AddComponent<HoverTooltipDelay>();
        button.AddComponent<Button>().onClick.AddListener(() => onClicked());
        button.AddComponent<BuildingModeButtonController>().Init(itemType, databaseID);
    }

    /// <summary>
    /// The picker is the prefab panel's only tool, so its button is always the highlighted one.
    /// </summary>
    public void SetPrefabPanelToolHighlight(PrefabSelectionTools tool)
    {
    }

    public void SetStatusBarText(string text)
    {
        m_textStatusBar.GetComponent<Text>().text = text;
        m_statusBarTime = 0f;
    }

    /// <summary>
    /// Shows the text with the icon for that many seconds.
    /// </summary>
    public void SetStatusBarTimedText(string text, float seconds, int iconIndex)
    {
        SetStatusBarText(text);
        m_textStatusBar.GetComponentInChildren<IconController>().SetIcon(iconIndex);
        m_statusBarTime = seconds;
    }
}
