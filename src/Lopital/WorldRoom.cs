/*
 * A room's saved state is its type, department, tile rectangle, floor, validity, occupants,
 * waiting queue and shift timers. The Room entity works on that state, and every query rescans the
 * floor's tile grid through GetObjects, so the results always match the objects now standing in
 * the rectangle. Validation, tag lookups, workspace counts and usage timing all go through that
 * scan. Update adds up elapsed and used time per shift, and the usage percentages and workload
 * level are derived from those totals.
 */
using GLib;
using System.Collections.Generic;

namespace Lopital
{
    /// <summary>
    /// GetPersistentData hands out this object, so all of the room's changing state lives here and
    /// not in Room fields.
    /// </summary>
    public class RoomPersistentData
    {
        public GameDBPointer<GameDBRoomType> m_roomType;
        public EntityIDPointer<Department> m_department;
        /// <summary>
        /// The room covers the tiles from m_position, m_size tiles wide, on floor m_floorIndex.
        /// </summary>
        public Vector2i m_position;
        public Vector2i m_size;
        public int m_floorIndex;
        /// <summary>
        /// GetValidationText reads this as bit flags, but Validate only ever stores one value.
        /// </summary>
        public RoomValidity m_valid = RoomValidity.OK;
        public bool m_closed;
        public EntityIDPointer<Entity> m_reservedByCharacter;
        public EntityIDPointer<Entity> m_currentLyingPatient;
        public EntityIDPointer<Entity> m_currentProcedureOwner;
        /// <summary>
        /// List order is turn order, and index 0 goes next. EnqueueCharacter keeps each character
        /// in it at most once.
        /// </summary>
        public List<EntityIDPointer<Entity>> m_queue = new List<EntityIDPointer<Entity>>();
        /// <summary>
        /// Real seconds of each shift, and how many of them some object of the room was in use.
        /// </summary>
        public float m_timeDay;
        public float m_timeNight;
        public float m_usedTimeDay;
        public float m_usedTimeNight;
    }

    public class Room : Entity
    {
        public RoomPersistentData m_roomPersistentData;

        public Room(RoomPersistentData roomPersistentData) : base("Room", (uint)LopitalTypes.Room)
        {
            m_roomPersistentData = roomPersistentData;
        }

        public override object GetPersistentData()
        {
            return m_roomPersistentData;
        }

        public int GetFloorIndex()
        {
            return m_roomPersistentData.m_floorIndex;
        }

        public Vector2f GetCenter()
        {
            // The division is float, so an odd size gives a half-tile centre. For example,
            // position (4,2) and size (3,2) give (5.5, 3).
            return new Vector2f(m_roomPersistentData.m_position.m_x + m_roomPersistentData.m_size.m_x / 2f,
                m_roomPersistentData.m_position.m_y + m_roomPersistentData.m_size.m_y / 2f);
        }

        /// <summary>
        /// Every centre and attached object standing in the room.
        /// </summary>
        public List<TileObject> GetObjects()
        {
            List<TileObject> objects = new List<TileObject>();
            // The rectangle must lie inside this floor's tile grid, or the array indexing throws.
            Floor floor = Hospital.Instance.m_floors[GetFloorIndex()];
            for (int x = m_roomPersistentData.m_position.m_x; x < m_roomPersistentData.m_position.m_x + m_roomPersistentData.m_size.m_x; ++x)
            {
                for (int y = m_roomPersistentData.m_position.m_y; y < m_roomPersistentData.m_position.m_y + m_roomPersistentData.m_size.m_y; ++y)
                {
                    // One tile can add up to two objects, its centre object first and then its
                    // attachment. Tiles are visited column by column.
                    if (floor.m_tileObjects[x, y].m_centerObject != null)
                    {
                        objects.Add(floor.m_tileObjects[x, y].m_centerObject);
                    }
                    if (floor.m_tileObjects[x, y].m_attachmentObject != null)
                    {
                        objects.Add(floor.m_tileObjects[x, y].m_attachmentObject);
                    }
                }
            }
            return objects;
        }

        /// <summary>
        /// False when an object of the room is broken.
        /// </summary>
        public bool GetEquipmentOk()
        {
            // A room with no objects passes this check.
            foreach (TileObject tileObject in GetObjects())
            {
                if (!tileObject.IsValid())
                {
                    return false;
                }
            }
            return true;
        }

        public void Validate()
        {
            // Closure takes priority over broken equipment, and only one reason is stored.
            if (m_roomPersistentData.m_closed)
            {
                m_roomPersistentData.m_valid = RoomValidity.DEPARTMENT_CLOSED;
            }
            else if (!GetEquipmentOk())
            {
                m_roomPersistentData.m_valid = RoomValidity.MISSING_EQUIPMENT;
            }
            else
            {
                m_roomPersistentData.m_valid = RoomValidity.OK;
            }
        }

        /// <summary>
        /// The room's problems, each on a line ending in "\n"; empty when the room is OK.
        /// </summary>
        public string GetValidationText()
        {
            string text = "";
            // Every enum value except OK is tested against m_valid. Each match adds its localized
            // text, looked up by the "ROOM_VALIDITY_" prefix plus the value's name.
            foreach (RoomValidity validity in System.Enum.GetValues(typeof(RoomValidity)))
            {
                if (validity != RoomValidity.OK && (m_roomPersistentData.m_valid & validity) != 0)
                {
                    text += StringTable.GetInstance().GetLocalizedText("ROOM_VALIDITY_" + validity) + "\n";
                }
            }
            return text;
        }

        public void EnqueueCharacter(Entity character)
        {
            // Enqueueing again does nothing, so the character keeps its place in the queue.
            if (!m_roomPersistentData.m_queue.Contains(character))
            {
                m_roomPersistentData.m_queue.Add(character);
            }
        }

        public void DequeueCharacter(Entity character)
        {
            m_roomPersistentData.m_queue.Remove(character);
        }

        /// <summary>
        /// True for the first character of the queue, and for anyone not queued.
        /// </summary>
        public bool IsCharactersTurn(Entity character)
        {
            // Entries whose entity no longer resolves are dropped first, so a vanished character
            // can't block the head of the queue. A character found by Contains then guarantees
            // that index 0 exists.
            m_roomPersistentData.m_queue.RemoveAll(queued => queued.GetEntity() == null);
            // With a queue of [A, B], A gets true, B gets false, and an unqueued C gets true.
            return !m_roomPersistentData.m_queue.Contains(character) || m_roomPersistentData.m_queue[0] == character;
        }

        public int GetObjectCountWithTags(string[] tags, int floorIndex)
        {
            int count = 0;
            foreach (TileObject tileObject in GetObjects())
            {
                foreach (string tag in tags)
                {
                    // The break counts an object once even when it matches several tags. For
                    // example, an object tagged both "a" and "b" adds 1 for tags {"a","b"}.
                    if (tileObject.HasTag(tag))
                    {
                        ++count;
                        break;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// The employees who have a workspace in the room on that shift.
        /// </summary>
        public int GetEmployeeCount(Shift shift)
        {
            int count = 0;
            foreach (TileObject tileObject in GetObjects())
            {
                // This counts objects with an owner for the shift, one per owned object.
                if (tileObject.GetWorkspaceOwner(shift) != null)
                {
                    ++count;
                }
            }
            return count;
        }

        public TileObject GetFirstObjectWithTag(string tag, int floorIndex)
        {
            // The search follows GetObjects' order. It returns null when no object has the tag.
            foreach (TileObject tileObject in GetObjects())
            {
                if (tileObject.HasTag(tag))
                {
                    return tileObject;
                }
            }
            return null;
        }

        /// <summary>
        /// Only rooms where outpatients are seen report how busy they are.
        /// </summary>
        public bool ShowsUsageStatistics()
        {
            return m_roomPersistentData.m_roomType.Entry.AcceptsOutpatients;
        }

        public float GetUsageDayPercent()
        {
            // With no elapsed day time the result is 0 instead of a division by zero. For example,
            // 15 used seconds out of 60 gives 25.
            return m_roomPersistentData.m_timeDay > 0f ? 100f * m_roomPersistentData.m_usedTimeDay / m_roomPersistentData.m_timeDay : 0f;
        }

        public float GetUsageNightPercent()
        {
            return m_roomPersistentData.m_timeNight > 0f ? 100f * m_roomPersistentData.m_usedTimeNight / m_roomPersistentData.m_timeNight : 0f;
        }

        /// <summary>
        /// The thresholds rise from none to high; a value equal to one falls into the next level.
        /// </summary>
        public WorkloadLevel GetWorkloadLevel(float percent)
        {
            string[] thresholds = { "TWEAKABLE_WORKLOAD_NONE", "TWEAKABLE_WORKLOAD_LOW", "TWEAKABLE_WORKLOAD_MEDIUM", "TWEAKABLE_WORKLOAD_HIGH" };
            // The four tweakables are read on every call. The index is cast to WorkloadLevel, so
            // the first four enum values must follow this array's order. With illustrative
            // thresholds 10, 30, 60 and 90, a percent of 30 fails the first two checks and returns
            // level 2.
            for (int i = 0; i < thresholds.Length; ++i)
            {
                if (percent < Database.Instance.GetEntry<GameDBTweakableInt>(thresholds[i]).Value)
                {
                    return (WorkloadLevel)i;
                }
            }
            return WorkloadLevel.CRITICAL;
        }

        public override void Update(float deltaTime)
        {
            bool used = false;
            foreach (TileObject tileObject in GetObjects())
            {
                // The room counts as used for the whole frame if any one object has a user. Two
                // busy objects still add deltaTime only once.
                used |= tileObject.User != null;
            }
            // Every shift other than DAY adds to the night totals.
            if (DayTime.Instance.GetShift() == Shift.DAY)
            {
                m_roomPersistentData.m_timeDay += deltaTime;
                m_roomPersistentData.m_usedTimeDay += used ? deltaTime : 0f;
            }
            else
            {
                m_roomPersistentData.m_timeNight += deltaTime;
                m_roomPersistentData.m_usedTimeNight += used ? deltaTime : 0f;
            }
        }
    }
}
