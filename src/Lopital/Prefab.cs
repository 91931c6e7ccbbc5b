using GLib;
using System.Collections.Generic;

namespace Lopital
{
    /// <summary>
    /// A ready-made part of a hospital: rooms and objects placed relative to its corner. m_size
    /// counts tile corners, so the prefab covers m_size - 1 tiles each way.
    /// </summary>
    public class PrefabPersistentData
    {
        public Vector2i m_size;
        public List<RoomPersistentData> m_rooms = new List<RoomPersistentData>();
        public List<TileObjectPersistentData> m_objects = new List<TileObjectPersistentData>();
    }

    public class Prefab
    {
        public PrefabPersistentData m_persistentData;
        /// <summary>
        /// What building it costs: the price of its objects.
        /// </summary>
        public int m_costEstimation;

        public Prefab(PrefabPersistentData persistentData)
        {
            m_persistentData = persistentData;
            foreach (TileObjectPersistentData objectState in persistentData.m_objects)
            {
                m_costEstimation += objectState.m_gameDBObject.Entry.Cost;
            }
        }

        /// <summary>
        /// Every tile it covers must be on the floor and hold no room and no object.
        /// </summary>
        public PlacementValidationResult CanBePlaced(Floor floor, Vector2i position, bool flag, int layerMask = 31)
        {
            for (int x = position.m_x; x < position.m_x + m_persistentData.m_size.m_x - 1; ++x)
            {
                for (int y = position.m_y; y < position.m_y + m_persistentData.m_size.m_y - 1; ++y)
                {
                    if (x < 0 || y < 0 || x >= floor.GetWidth() || y >= floor.GetHeight() || floor.m_tileObjects[x, y].m_centerObject != null)
                    {
                        return PlacementValidationResult.NOT_ALLOWED_BLOCKED;
                    }
                    if (floor.m_roomTiles[x, y] != null)
                    {
                        return PlacementValidationResult.NOT_ALLOWED_BLOCKED_ROOM;
                    }
                }
            }
            return PlacementValidationResult.ALLOWED;
        }

        /// <summary>
        /// Builds the rooms and objects with the corner at position, for the department (the active
        /// one when null). The prefab is already the variant for its facing: the database names one
        /// for each direction.
        /// </summary>
        public PrefabInstance Instantiate(Floor floor, Vector2i position, Direction direction, Department department, GameDBPrefabObject gameDBPrefab, int layerMask, bool preview)
        {
            department = department ?? Hospital.Instance.GetActiveDepartment();
            PrefabInstance instance = new PrefabInstance(new PrefabInstancePersistentData());
            instance.m_state.m_gameDBPrefab = gameDBPrefab;
            foreach (RoomPersistentData roomTemplate in m_persistentData.m_rooms)
            {
                RoomPersistentData roomState = new RoomPersistentData();
                roomState.m_roomType = roomTemplate.m_roomType;
                roomState.m_department = department;
                roomState.m_position = position + roomTemplate.m_position;
                roomState.m_size = roomTemplate.m_size;
                roomState.m_floorIndex = floor.m_floorIndex;
                Room room = new Room(roomState);
                floor.AddRoom(room);
                department.AddRoom(room);
                instance.m_state.m_rooms.Add(room);
            }
            foreach (TileObjectPersistentData objectTemplate in m_persistentData.m_objects)
            {
                TileObject tileObject = MapEditorController.CreateObject(objectTemplate.m_gameDBObject.Entry, position + objectTemplate.m_position, objectTemplate.m_orientation, floor, department);
                tileObject.m_state.m_prefabParent = instance;
                instance.m_state.m_objects.Add(tileObject);
            }
            return instance;
        }
    }

    public class PrefabInstancePersistentData
    {
        public GameDBPointer<GameDBPrefabObject> m_gameDBPrefab;
        public List<EntityIDPointer<Room>> m_rooms = new List<EntityIDPointer<Room>>();
        public List<EntityIDPointer<TileObject>> m_objects = new List<EntityIDPointer<TileObject>>();
    }

    /// <summary>
    /// The rooms and objects one placed prefab built; they are picked and moved as one.
    /// </summary>
    public class PrefabInstance : Entity
    {
        public PrefabInstancePersistentData m_state;

        public PrefabInstance(PrefabInstancePersistentData state) : base("PrefabInstance", (uint)LopitalTypes.PrefabInstance)
        {
            m_state = state;
        }

        public override object GetPersistentData()
        {
            return m_state;
        }

        /// <summary>
        /// The objects are drawn by the renderer, which is not part of the game logic.
        /// </summary>
        public void DirtyAllObjects(Floor floor)
        {
        }
    }
}
