using GLib;
using Lopital;
using System;
using System.IO;
using System.Xml.Linq;
using UnityEngine;

/// <summary>
/// The running map. Once the game's data is loaded it starts a new game from the map shipped in
/// StreamingAssets/Maps/NewGame.xml, or loads PlayerProfile's save when a load was requested, then
/// each frame advances the clock and updates the hospital.
/// </summary>
public class MapEditorController : MonoBehaviour
{
    private bool m_started;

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
    /// Composite element grouping the parts of one object such as a bed.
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
        TileObjectPersistentData objectState = new TileObjectPersistentData();
        objectState.m_gameDBObject = Database.Instance.GetEntry<GameDBObject>((string)objectElement.Attribute("Type"));
        objectState.m_position = ReadTile(objectElement);
        objectState.m_floorIndex = floor.m_floorIndex;
        objectState.m_orientation = (Direction)Enum.Parse(typeof(Direction), (string)objectElement.Attribute("Facing") ?? "NE");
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
