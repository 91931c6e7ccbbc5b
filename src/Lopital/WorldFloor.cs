using GLib;
using System.Collections.Generic;

namespace Lopital
{
    /// <summary>
    /// The objects standing on one tile: the centre object (desk, chair, bed...) and the object
    /// attached to it (a computer on a desk).
    /// </summary>
    public class Tile
    {
        public TileObject m_centerObject;
        public TileObject m_attachmentObject;

        /// <summary>
        /// The object the pointer picks on this tile: the attached one if allowed and present.
        /// </summary>
        public TileObject GetTopObject(bool allowAttachments)
        {
            return allowAttachments && m_attachmentObject != null ? m_attachmentObject : m_centerObject;
        }

        /// <summary>
        /// The tile is drawn by the renderer, which is not part of the game logic.
        /// </summary>
        public void SetDirty(bool dirty)
        {
        }
    }

    /// <summary>
    /// One storey of the map: its rooms, objects and characters, each updated every frame, and per
    /// tile the room, the objects and who reserved it.
    /// </summary>
    public class Floor
    {
        public int m_floorIndex;
        public Room[,] m_roomTiles;
        public Tile[,] m_tileObjects;
        public Entity[,] m_reservedTiles;
        public List<Room> m_rooms = new List<Room>();
        public List<TileObject> m_objects = new List<TileObject>();
        public List<Entity> m_characters = new List<Entity>();
        public MapPersistentData m_mapPersistentData = new MapPersistentData();

        public Floor(int floorIndex, int width, int height)
        {
            m_floorIndex = floorIndex;
            m_mapPersistentData.m_foundationsLayer.m_foundations = new FoundationTile[width, height];
            m_roomTiles = new Room[width, height];
            m_tileObjects = new Tile[width, height];
            m_reservedTiles = new Entity[width, height];
            for (int x = 0; x < width; ++x)
            {
                for (int y = 0; y < height; ++y)
                {
                    m_tileObjects[x, y] = new Tile();
                }
            }
        }

        public int GetWidth()
        {
            return m_roomTiles.GetLength(0);
        }

        public int GetHeight()
        {
            return m_roomTiles.GetLength(1);
        }

        public void AddRoom(Room room)
        {
            m_rooms.Add(room);
            RoomPersistentData state = room.m_roomPersistentData;
            for (int x = state.m_position.m_x; x < state.m_position.m_x + state.m_size.m_x; ++x)
            {
                for (int y = state.m_position.m_y; y < state.m_position.m_y + state.m_size.m_y; ++y)
                {
                    m_roomTiles[x, y] = room;
                }
            }
        }

        /// <summary>
        /// An object placed on a tile that already has a centre object is attached to it.
        /// </summary>
        public void AddObject(TileObject tileObject)
        {
            m_objects.Add(tileObject);
            Tile tile = m_tileObjects[tileObject.m_state.m_position.m_x, tileObject.m_state.m_position.m_y];
            if (tile.m_centerObject != null)
            {
                tile.m_attachmentObject = tileObject;
                tile.m_centerObject.m_state.m_attachment = tileObject;
            }
            else
            {
                tile.m_centerObject = tileObject;
            }
        }

        public void RemoveObject(TileObject tileObject)
        {
            m_objects.Remove(tileObject);
            Tile tile = m_tileObjects[tileObject.m_state.m_position.m_x, tileObject.m_state.m_position.m_y];
            if (tile.m_attachmentObject == tileObject)
            {
                tile.m_attachmentObject = null;
                tile.m_centerObject.m_state.m_attachment = null;
            }
            else if (tile.m_centerObject == tileObject)
            {
                tile.m_centerObject = null;
            }
        }

        /// <summary>
        /// Every floor of the map is a storey; none is a roof.
        /// </summary>
        public bool IsRoof()
        {
            return false;
        }

        /// <summary>
        /// Places a new character on this floor, so it is updated, and in the hospital.
        /// </summary>
        public void AddCharacter(Entity character)
        {
            m_characters.Add(character);
            Hospital.Instance.m_characters.Add(character);
        }

        public void RemoveCharacter(Entity character)
        {
            m_characters.Remove(character);
        }

        public void ValidateRooms()
        {
            foreach (Room room in m_rooms)
            {
                room.Validate();
            }
        }

        /// <summary>
        /// Room overlays are drawn by the renderer, which is not part of the game logic.
        /// </summary>
        public void DirtyAllRooms()
        {
        }

        public void DirtyAllObjects()
        {
        }

        /// <summary>
        /// The map has no walls or doors, so every tile stays reachable for staff, patients and
        /// the elevators after a change: there is nothing to recompute.
        /// </summary>
        public void ValidateAccessibility()
        {
        }

        public void ValidateAccessibilityPatients()
        {
        }

        public void UpdateElevatorAccessibility()
        {
        }

        public void Update(float deltaTime)
        {
            foreach (Room room in m_rooms)
            {
                room.Update(deltaTime);
            }
            for (int i = 0; i < m_objects.Count; ++i)
            {
                m_objects[i].Update(deltaTime);
            }
            // A character may be added or removed while the characters update.
            foreach (Entity character in m_characters.ToArray())
            {
                if (!character.DEBUG_destroyed)
                {
                    character.Update(deltaTime);
                }
            }
        }
    }
}
