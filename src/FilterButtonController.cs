/*
 * Applies a building-mode filter on click. If both the parent ButtonGroupPanelController and
 * m_background exist, it first highlights its own background. Then it resets the room to validate
 * and either sets the object filter to m_filter or switches to the prefab category with m_filter.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class FilterButtonController : MonoBehaviour
{
    public string m_filter;
    public BuildingModeItemType m_filterType;
    public GameObject m_background;

    // Use this for initialization
    void Start()
    {
        GetComponent<IconButtonController>().SetOnClickedDelegate(() =>
        {
            ButtonGroupPanelController buttonGroupPanel = gameObject.transform.parent.gameObject.GetComponent<ButtonGroupPanelController>();
            if (buttonGroupPanel != null && m_background != null)
            {
                buttonGroupPanel.SetSelectedObject(m_background);
            }

            // Filter types other than OBJECT and PREFAB only change the highlight.
            switch (m_filterType)
            {
                case BuildingModeItemType.OBJECT:
                    MapEditorUIController.Instance.ResetRoomToValidate();
                    MapEditorUIController.Instance.SetObjectFilter(new string[] { m_filter });
                    break;
                case BuildingModeItemType.PREFAB:
                    MapEditorUIController.Instance.ResetRoomToValidate();
                    BuildingPanelController.Instance.SwitchMainCategory(BuildingModeCategories.PREFAB_CATEGORY, m_filter);
                    break;
            }
        });
    }
}
