using GLib;
using Lopital;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using UnityEngine;

/// <summary>
/// The running map. Once the game's data is loaded it starts a new game from the map shipped in
/// StreamingAssets/Maps/NewGame.xml, or loads PlayerProfile's save when a load was requested, then
/// each frame advances the clock and updates the hospital. In building mode it holds what the
/// player is placing or moving and puts it on the map.
/// </summary>
public class MapEditorController : MonoBehaviour
{
    public static MapEditorController sm_instance;

    public MapEditorState m_mapEditorState;
    public string m_currentObjectDatabaseID = string.Empty;
    /// <summary>
    /// The facing of the object being placed, as seen on screen.
    /// </summary>
    public Direction m_currentObjectOrientation;
    public ObjectMover m_objectMover = new ObjectMover();

    private bool m_started;
    private FloorRenderer m_floorRenderer = new FloorRenderer();

    public FloorRenderer CurrentFloorRenderer
    {
        get { return m_floorRenderer; }
    }

    void Awake()
    {
        sm_instance = this;
    }

    void Update()
    {
        if (!m_started)
        {
            if (StreamingAssetManager.GetInstance().IsReady())
            {
                if (StreamingAssetManager.GetInstance().m_loadRequested)
                {
                    StreamingAssetManager.GetInstance().m_loadRequested = false;
                    InGameMenuController.LoadSavedGame(PlayerProfile.Instance.m_currentSave, DialogType.Load);
                }
                else
                {
                    StartNewGame(Path.Combine(Application.streamingAssetsPath, "Maps", "NewGame.xml"));
                }
                LoadingTipController.Instance.LoadingFinished();
                m_started = true;
            }
            return;
        }
        DayTime.Instance.Update(Time.deltaTime);
        Hospital.Instance.Update(Time.deltaTime);
    }

    /// <summary>
    /// Hospital.m_currentFloorIndex changed. The floor renderer would draw the floor now shown;
    /// its stand-in draws nothing, so there is nothing to draw again.
    /// </summary>
    public void OnFloorChanged()
    {
    }

    public void SetState(MapEditorState state, string objectID)
    {
        m_mapEditorState = state;
        m_currentObjectDatabaseID = objectID;
    }

    /// <summary>
    /// Puts the current object down at the pointer's tile (an attachment of a moved composite
    /// object on its part's tile), facing the given screen direction: a new object is paid for, a
    /// picked-up one is put back. With validate, a tile it may not stand on refuses it and the
    /// status bar tells why.
    /// </summary>
    public void UpdateObject(Direction orientation, bool validate)
    {
        MapEditorUIController editorUI = MapEditorUIController.Instance;
        Floor floor = Hospital.Instance.GetCurrentFloor();
        GameDBCompositeObject compositeType = Database.Instance.GetEntry<GameDBCompositeObject>(m_currentObjectDatabaseID);
        GameDBObject objectType = Database.Instance.GetEntry<GameDBObject>(m_currentObjectDatabaseID);
        bool attachment = compositeType == null && m_mapEditorState == MapEditorState.MovingCompositeObject;
        Vector2i position = attachment ? editorUI.m_objectPlacementPosition : editorUI.m_mouseTilePosition;
        PlacementValidationResult result = compositeType != null ? CanPlaceCompositeObject(compositeType, position, orientation, floor) : CanPlaceObject(position, floor);
        if (validate && result != PlacementValidationResult.ALLOWED)
        {
            BuildingPanelController buildingPanel = editorUI.m_buildingPanel.GetComponent<BuildingPanelController>();
            buildingPanel.SetStatusBarTimedText(StringTable.GetInstance().GetLocalizedText("PLACEMENT_" + result), Database.Instance.GetEntry<GameDBTweakableFloat>("TWEAKABLE_STATUS_BAR_MESSAGE_DURATION").Value, IconManager.ICON_WARNING_YELLOW);
            buildingPanel.m_textStatusBar.GetComponent<Blinker>().Blink();
            UISoundManager.sm_instance.PlaySoundEvent("SFX_UI_FORBIDDEN", 1f);
            return;
        }

        Vector2i tile = IsometricCameraUtils.GetRotatedPosition(position.m_x, position.m_y);
        Direction mapOrientation = IsometricCameraUtils.GetRotatedDirectionInverse(orientation);
        if (m_mapEditorState == MapEditorState.PlacingObject)
        {
            Room room = floor.m_roomTiles[tile.m_x, tile.m_y];
            Department department = room != null ? room.m_roomPersistentData.m_department.GetEntity() : Hospital.Instance.GetActiveDepartment();
            int cost = compositeType != null ? compositeType.Cost : objectType.Cost;
            if (compositeType != null)
            {
                CompositeObject composite = new CompositeObject(new CompositeObjectPersistentData());
                composite.m_compositeObjectPersistentData.m_compositeObject = compositeType;
                foreach (GameDBCompositeObjectPart part in compositeType.CompositeObjectParts)
                {
                    Vector2i partPosition = position + TileObject.TransformUsePositionForDirection(part.TileOffset, orientation);
                    TileObject partObject = CreateObject(part.Object, IsometricCameraUtils.GetRotatedPosition(partPosition.m_x, partPosition.m_y), mapOrientation, floor, department);
                    partObject.m_state.m_compositeParent = composite;
                    composite.m_compositeObjectPersistentData.m_parts.Add(partObject);
                }
            }
            else
            {
                CreateObject(objectType, tile, mapOrientation, floor, department);
            }
            Hospital.Instance.Spend(cost, ExpenseCategory.BUILDING);
            NotificationManager.GetInstance().AddFloatingIngameNotification(position, "$" + cost, Color.white);
        }
        else if (m_mapEditorState == MapEditorState.MovingObject)
        {
            PutDown(m_objectMover.m_movedObject, tile, mapOrientation, floor);
            foreach (MovedAttachment movedAttachment in m_objectMover.m_attachments)
            {
                PutDown(movedAttachment.m_attachmentObject, tile, (Direction)(((int)mapOrientation + (int)movedAttachment.m_relativeOrientation) % 4), floor);
            }
            m_objectMover.m_attachments.Clear();
            m_objectMover.m_movedObject = null;
        }
        else if (!attachment)
        {
            List<EntityIDPointer<TileObject>> parts = m_objectMover.m_movedCompositeObject.m_compositeObjectPersistentData.m_parts;
            for (int i = 0; i < parts.Count; ++i)
            {
                Vector2i partPosition = position + TileObject.TransformUsePositionForDirection(compositeType.CompositeObjectParts[i].TileOffset, orientation);
                PutDown(parts[i].GetEntity(), IsometricCameraUtils.GetRotatedPosition(partPosition.m_x, partPosition.m_y), mapOrientation, floor);
            }
            m_objectMover.m_movedCompositeObject = null;
        }
        else
        {
            // The attachments are put back in the order of the parts they stood on.
            MovedAttachment held = m_objectMover.m_attachments.Find(movedAttachment => movedAttachment.m_attachmentObject != null && movedAttachment.m_attachmentObject.m_state.m_gameDBObject == objectType);
            PutDown(held.m_attachmentObject, tile, mapOrientation, floor);
            held.m_attachmentObject = null;
        }

        if (m_mapEditorState != MapEditorState.MovingCompositeObject)
        {
            SetState(MapEditorState.None, string.Empty);
            editorUI.m_mouseMode = MapEditorUIController.MouseSelectionMode.None;
        }
    }

    /// <summary>
    /// Every part of the composite object must be allowed on its tile.
    /// </summary>
    public PlacementValidationResult CanPlaceCompositeObject(GameDBCompositeObject compositeObject, Vector2i position, Direction orientation, Floor floor)
    {
        foreach (GameDBCompositeObjectPart part in compositeObject.CompositeObjectParts)
        {
            PlacementValidationResult result = CanPlaceObject(position + TileObject.TransformUsePositionForDirection(part.TileOffset, orientation), floor);
            if (result != PlacementValidationResult.ALLOWED)
            {
                return result;
            }
        }
        return PlacementValidationResult.ALLOWED;
    }

    /// <summary>
    /// An object needs a tile of the floor on which nothing stands.
    /// </summary>
    private static PlacementValidationResult CanPlaceObject(Vector2i position, Floor floor)
    {
        Vector2i tile = IsometricCameraUtils.GetRotatedPosition(position.m_x, position.m_y);
        if (tile.m_x < 0 || tile.m_y < 0 || tile.m_x >= floor.GetWidth() || tile.m_y >= floor.GetHeight() || floor.m_tileObjects[tile.m_x, tile.m_y].m_centerObject != null)
        {
            return PlacementValidationResult.NOT_ALLOWED_BLOCKED;
        }
        return PlacementValidationResult.ALLOWED;
    }

    private static void PutDown(TileObject tileObject, Vector2i tile, Direction orientation, Floor floor)
    {
        tileObject.m_state.m_position = tile;
        tileObject.m_state.m_orientation = orientation;
        tileObject.m_state.m_floorIndex = floor.m_floorIndex;
        tileObject.GetComponent<GridComponent>().SetGridPosition(tile);
        floor.AddObject(tileObject);
    }

    public static Color GetUnityColor(GameDBColor color)
    {
        return new Color(color.R / 255f, color.G / 255f, color.B / 255f);
    }

    private static Vector2i ReadTile(XElement element)
    {
        return new Vector2i((int)element.Attribute("X"), (int)element.Attribute("Y"));
    }

    /// <summary>
    /// The map is one floor of the given size and the starting money; each Department element
    /// holds its rooms (type, corner, size), and each room its objects (type, tile, facing), a
    /// Composite element (of a composite type) grouping the parts of one object such as a bed.
    /// </summary>
    private static void StartNewGame(string mapPath)
    {
        XElement map = XDocument.Load(mapPath).Root;
        new DayTime(new DayTimePersistentData());
        HospitalPersistentData state = new HospitalPersistentData();
        state.m_budget.m_currentBalance = (int)map.Attribute("Money");
        Hospital hospital = new Hospital(state);
        Floor floor = new Floor(0, (int)map.Attribute("Width"), (int)map.Attribute("Height"));
        hospital.m_floors.Add(floor);
        ArchivedPatientManager.Instance.Reset();
        HiringManager.Instance.Reset();
        InsuranceManager.Instance.Reset();
        GlobalEventManager.Instance.m_globalScripts.Clear();
        TutorialController.Instance.m_state = new TutorialControllerPersistentData();
        NotificationManager.GetInstance().m_notifications.Clear();

        foreach (XElement departmentElement in map.Elements("Department"))
        {
            Department department = new Department(Database.Instance.GetEntry<GameDBDepartment>((string)departmentElement.Attribute("Type")));
            hospital.m_departments.Add(department);
            foreach (XElement roomElement in departmentElement.Elements("Room"))
            {
                RoomPersistentData roomState = new RoomPersistentData();
                roomState.m_roomType = Database.Instance.GetEntry<GameDBRoomType>((string)roomElement.Attribute("Type"));
                roomState.m_department = department;
                roomState.m_position = ReadTile(roomElement);
                roomState.m_size = new Vector2i((int)roomElement.Attribute("Width"), (int)roomElement.Attribute("Height"));
                Room room = new Room(roomState);
                floor.AddRoom(room);
                department.AddRoom(room);
                foreach (XElement objectElement in roomElement.Elements("Object"))
                {
                    CreateObject(objectElement, floor, department);
                }
                foreach (XElement compositeElement in roomElement.Elements("Composite"))
                {
                    CompositeObject composite = new CompositeObject(new CompositeObjectPersistentData());
                    composite.m_compositeObjectPersistentData.m_compositeObject = Database.Instance.GetEntry<GameDBCompositeObject>((string)compositeElement.Attribute("Type"));
                    foreach (XElement partElement in compositeElement.Elements("Object"))
                    {
                        TileObject part = CreateObject(partElement, floor, department);
                        part.m_state.m_compositeParent = composite;
                        composite.m_compositeObjectPersistentData.m_parts.Add(part);
                    }
                }
            }
        }
        hospital.m_activeDepartment = hospital.m_departments[0];

        AmbulancePersistentData ambulanceState = new AmbulancePersistentData();
        ambulanceState.m_external = true;
        AmbulanceManager.Instance.m_ambulances.Clear();
        AmbulanceManager.Instance.m_ambulances.Add(new Ambulance(ambulanceState));
    }

    private static TileObject CreateObject(XElement objectElement, Floor floor, Department department)
    {
        return CreateObject(Database.Instance.GetEntry<GameDBObject>((string)objectElement.Attribute("Type")), ReadTile(objectElement), (Direction)Enum.Parse(typeof(Direction), (string)objectElement.Attribute("Facing") ?? "NE"), floor, department);
    }

    /// <summary>
    /// A new object of the type on the map tile, standing on the floor and kept by the department.
    /// </summary>
    public static TileObject CreateObject(GameDBObject objectType, Vector2i tile, Direction orientation, Floor floor, Department department)
    {
        TileObjectPersistentData objectState = new TileObjectPersistentData();
        objectState.m_gameDBObject = objectType;
        objectState.m_position = tile;
        objectState.m_floorIndex = floor.m_floorIndex;
        objectState.m_orientation = orientation;
        TileObject tileObject = new TileObject(objectState);
        GridComponent gridComponent = new GridComponent(tileObject);
        gridComponent.SetGridPosition(objectState.m_position);
        tileObject.AddComponent(gridComponent);
        tileObject.AddComponent(new AnimatedObjectComponent(tileObject));
        floor.AddObject(tileObject);
        department.AddObject(tileObject);
        return tileObject;
    }
}
