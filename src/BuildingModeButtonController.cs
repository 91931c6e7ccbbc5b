/*
 * Fills the shared hover tooltip for one building-mode button. Init stores an item kind and a
 * database ID. Each frame, once the button's HoverTooltipDelay says a tooltip is due, Update looks
 * up the entry of the matching type and passes it to the tooltip component for that kind. Until
 * Init is called, the kind stays NONE and Update does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuildingModeButtonController : MonoBehaviour
{
    private BuildingModeItemType m_itemType = BuildingModeItemType.NONE;
    private string m_itemDatabaseID; 
    
    /// <summary>
    /// The ID is looked up as the database type implied by itemType, so the two must belong
    /// together.
    /// </summary>
    public void Init(BuildingModeItemType itemType, string itemDatabaseID)
    {
        m_itemType = itemType;
        m_itemDatabaseID = itemDatabaseID;
    }

    // Hover tooltip
    public void Update()
    {
        // The lookup and UpdateData repeat every frame while the tooltip should show. Kinds
        // without a case here leave the tooltip as it is.
        if (m_itemType != BuildingModeItemType.NONE && GetComponent<HoverTooltipDelay>().ShouldShowToolTip())
        {
            switch (m_itemType)
            {
                case BuildingModeItemType.FLOOR:
                    GameDBFloorType floorType = Database.Instance.GetEntry<GameDBFloorType>(m_itemDatabaseID);
                    TooltipManager.Instance.GetTooltipComponent<TooltipFloor>().UpdateData(floorType);
                    break;
                case BuildingModeItemType.WALL:
                    GameDBWall wallType = Database.Instance.GetEntry<GameDBWall>(m_itemDatabaseID);
                    TooltipManager.Instance.GetTooltipComponent<TooltipWall>().UpdateData(wallType);
                    break;
                case BuildingModeItemType.DOOR:
                    GameDBDoor doorType = Database.Instance.GetEntry<GameDBDoor>(m_itemDatabaseID);
                    TooltipManager.Instance.GetTooltipComponent<TooltipDoor>().UpdateData(doorType);
                    break;
                case BuildingModeItemType.OBJECT:
                    GameDBObject objectType = Database.Instance.GetEntry<GameDBObject>(m_itemDatabaseID);
                    TooltipManager.Instance.GetTooltipComponent<TooltipObject>().UpdateData(objectType);
                    break;
                case BuildingModeItemType.PREFAB:
                    GameDBPrefabObject prefabType = Database.Instance.GetEntry<GameDBPrefabObject>(m_itemDatabaseID);
                    TooltipManager.Instance.GetTooltipComponent<TooltipPrefabObject>().UpdateData(prefabType);
                    break;
                case BuildingModeItemType.COMPOSITEOBJECT:
                    GameDBCompositeObject compositeObjType = Database.Instance.GetEntry<GameDBCompositeObject>(m_itemDatabaseID);
                    TooltipManager.Instance.GetTooltipComponent<TooltipCompositeObject>().UpdateData(compositeObjType);
                    break;
                case BuildingModeItemType.ROOM:
                    GameDBRoomType dbRoomType = Database.Instance.GetEntry<GameDBRoomType>(m_itemDatabaseID);
                    // A room the insurance manager reports as locked shows only a fixed localized
                    // text key, not the room details.
                    if (Lopital.InsuranceManager.Instance.IsRoomLocked(dbRoomType))
                    {
                        TooltipManager.Instance.GetTooltipComponent<TooltipText>().SetText("DESC_ROOM_LOCKED");
                    }
                    else
                    {
                        TooltipManager.Instance.GetTooltipComponent<TooltipRoom>().UpdateData(dbRoomType, true, false);
                    }
                    break;
            }
        }
    }

}
