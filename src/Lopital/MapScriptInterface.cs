/*
 * Answers world queries for game logic by reading the shared state that Hospital.Instance holds:
 * its floors with their room, object and reservation grids, and its departments with their patient
 * and staff lists. Object and room searches start from GetRooms, which filters every floor's rooms
 * by department and room type, and then pick the match at the smallest Manhattan distance, keeping
 * the first one found on a tie. Staff searches walk a department's doctor or lab specialist list,
 * filter through IsOnDuty or an equivalent shift check, and ask the character's behavior whether
 * it is free. The class keeps no state of its own; its only writes go to a floor's reserved-tile
 * grid through ReserveTile and FreeTile, which the free-tile searches later read.
 */
using GLib;
using System.Collections.Generic;

namespace Lopital
{
    /// <summary>
    /// World queries over the hospital's floors, rooms, objects and staff. A search that finds
    /// nothing returns null. Distances are counted in tiles on the searched floor.
    /// </summary>
    public class MapScriptInterface
    {
        /// <summary>
        /// Created once when the type is initialised, so every caller going through Instance shares
        /// this one object.
        /// </summary>
        private static readonly MapScriptInterface sm_instance = new MapScriptInterface();

        public static MapScriptInterface Instance
        {
            get { return sm_instance; }
        }

        /// <summary>
        /// Manhattan distance in tiles: from (1,2) to (4,0) it is 3 + 2 = 5. It ignores walls and
        /// path length, so it is only a ranking key.
        /// </summary>
        private static int Distance(Vector2i a, Vector2i b)
        {
            return System.Math.Abs(a.m_x - b.m_x) + System.Math.Abs(a.m_y - b.m_y);
        }

        /// <summary>
        /// Returns on the first matching tag; an empty array matches nothing, so a search given no
        /// tags finds no object.
        /// </summary>
        private static bool HasAnyTag(TileObject tileObject, string[] tags)
        {
            foreach (string tag in tags)
            {
                if (tileObject.HasTag(tag))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Free means nobody else uses or owns it.
        /// </summary>
        private static bool IsFree(TileObject tileObject, Entity user, Entity other)
        {
            // With user and other both null, an object counts as free only when it has no user and
            // no owner; an object held by either given character also counts as free, so a pair
            // can share it.
            return (tileObject.User == null || tileObject.User == user || tileObject.User == other)
                && (tileObject.Owner == null || tileObject.Owner == user || tileObject.Owner == other);
        }

        private static bool IsRoomTypeRequired(Room room, GameDBProcedure procedure)
        {
            // A missing room never qualifies, which lets callers pass the result of GetRoomAt
            // without checking it.
            if (room == null)
            {
                return false;
            }
            foreach (DatabaseEntryRef<GameDBRoomType> roomType in procedure.RequiredRoomTypes)
            {
                // Any one of the procedure's required room types is enough; an empty list means no
                // room qualifies.
                if (room.m_roomPersistentData.m_roomType == roomType.Entry)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The rooms of the department (all rooms when it is null) that have the type, or any type
        /// when it is null.
        /// </summary>
        private List<Room> GetRooms(Department department, GameDBRoomType roomType)
        {
            // A new list is built on each call, so callers may filter it, as with FindAll, without
            // touching floor data.
            List<Room> rooms = new List<Room>();
            foreach (Floor floor in Hospital.Instance.m_floors)
            {
                foreach (Room room in floor.m_rooms)
                {
                    // A null filter switches that test off, so GetRooms(null, null) returns every
                    // room of every floor, in floor order and then room order.
                    if ((department == null || room.m_roomPersistentData.m_department == department)
                        && (roomType == null || room.m_roomPersistentData.m_roomType == roomType))
                    {
                        rooms.Add(room);
                    }
                }
            }
            return rooms;
        }

        private TileObject FindClosestObject(Vector2i from, List<Room> rooms, string[] tags, Entity user, Entity other, bool hasToBeFree)
        {
            // Shared search behind the object finders. The strict comparison keeps the earlier
            // object on equal distances, so the room order from GetRooms and the order from
            // GetObjects decide ties.
            TileObject closest = null;
            foreach (Room room in rooms)
            {
                foreach (TileObject tileObject in room.GetObjects())
                {
                    // When hasToBeFree is false, user and other play no part.
                    if (HasAnyTag(tileObject, tags) && (!hasToBeFree || IsFree(tileObject, user, other))
                        && (closest == null || Distance(from, tileObject.m_state.m_position) < Distance(from, closest.m_state.m_position)))
                    {
                        closest = tileObject;
                    }
                }
            }
            return closest;
        }

        /// <summary>
        /// Delegates straight to Hospital; kept here so scripts need only this interface.
        /// </summary>
        public Department GetActiveDepartment()
        {
            return Hospital.Instance.GetActiveDepartment();
        }

        public Department GetDepartmentOfType(GameDBDepartment departmentType)
        {
            // Returns the first department of the type in the hospital's list; any later
            // department of the same type is never returned.
            foreach (Department department in Hospital.Instance.m_departments)
            {
                if (department.GetDepartmentType() == departmentType)
                {
                    return department;
                }
            }
            return null;
        }

        /// <summary>
        /// Patients without a department of their own belong to the emergency.
        /// </summary>
        public Department GetDefaultDepartment()
        {
            // Yields null when no department of the emergency type exists.
            return GetDepartmentOfType(Database.Instance.GetEntry<GameDBDepartment>("DPT_EMERGENCY"));
        }

        public Department GetLeastBusyDepartmentOfType(GameDBDepartment departmentType)
        {
            Department leastBusy = null;
            foreach (Department department in Hospital.Instance.m_departments)
            {
                // Ranks by the number of patients the department holds. With counts 3, 1, 1 the
                // second department wins, because the third is not strictly smaller.
                if (department.GetDepartmentType() == departmentType && (leastBusy == null
                    || department.m_departmentPersistentData.m_patients.Count < leastBusy.m_departmentPersistentData.m_patients.Count))
                {
                    leastBusy = department;
                }
            }
            return leastBusy;
        }

        public Room GetRoomAt(Vector2i tile, int floorIndex)
        {
            // The tile must lie inside the floor's grid, otherwise the array access throws
            // IndexOutOfRangeException. A tile outside every room gives whatever the room grid
            // stores there.
            return Hospital.Instance.m_floors[floorIndex].m_roomTiles[tile.m_x, tile.m_y];
        }

        public Room GetRoomAt(WalkComponent walkComponent)
        {
            // Looks up the room under the character's current tile on the floor it is walking on.
            return GetRoomAt(walkComponent.GetCurrentTile(), walkComponent.GetFloorIndex());
        }

        public Room FindValidRoomWithType(GameDBRoomType roomType, Department department)
        {
            // Returns the first room with validity OK in floor and room order, which need not be
            // the nearest one.
            foreach (Room room in GetRooms(department, roomType))
            {
                if (room.m_roomPersistentData.m_valid == RoomValidity.OK)
                {
                    return room;
                }
            }
            return null;
        }

        public Room FindRoomClosestToOtherRoom(GameDBRoomType roomType, Department department, Room otherRoom)
        {
            Room closest = null;
            foreach (Room room in GetRooms(department, roomType))
            {
                // Rooms on other floors are skipped, and otherRoom itself takes part, at distance
                // zero, when it has the type and department. Distance is taken between room
                // centers converted to tiles.
                if (room.GetFloorIndex() == otherRoom.GetFloorIndex() && (closest == null
                    || Distance(room.GetCenter().ToVector2i(), otherRoom.GetCenter().ToVector2i()) < Distance(closest.GetCenter().ToVector2i(), otherRoom.GetCenter().ToVector2i())))
                {
                    closest = room;
                }
            }
            return closest;
        }

        /// <summary>
        /// The room of the type in the department with the shortest queue.
        /// </summary>
        public Room FindLeastFullRoomAroundOutpatientOffice(GameDBRoomType roomType, Department department)
        {
            Room leastFull = null;
            foreach (Room room in GetRooms(department, roomType))
            {
                // A strict comparison, so among rooms with equally short queues the first in
                // GetRooms order wins; null when the department has no room of the type.
                if (leastFull == null || room.m_roomPersistentData.m_queue.Count < leastFull.m_roomPersistentData.m_queue.Count)
                {
                    leastFull = room;
                }
            }
            return leastFull;
        }

        public Room FindRoomForTreatment(GameDBTreatment treatment, Department department, bool onlyValid)
        {
            // Looks at rooms of every type, letting the procedure's list of required types decide;
            // the first match in floor and room order is returned, and onlyValid also demands
            // validity OK.
            foreach (Room room in GetRooms(department, null))
            {
                if (IsRoomTypeRequired(room, treatment.Procedure) && (!onlyValid || room.m_roomPersistentData.m_valid == RoomValidity.OK))
                {
                    return room;
                }
            }
            return null;
        }

        public bool IsRoomValidForTreatment(Room room, GameDBTreatment treatment)
        {
            // Checks only the room type, not the room's validity state; a null room gives false.
            return IsRoomTypeRequired(room, treatment.Procedure);
        }

        public bool IsRoomValidForExamination(Room room, GameDBExamination examination)
        {
            return IsRoomTypeRequired(room, examination.Procedure);
        }

        /// <summary>
        /// True when the department has no room of the type.
        /// </summary>
        public bool IsRoomOutside(GameDBRoomType roomType, Department department)
        {
            return GetRooms(department, roomType).Count == 0;
        }

        /// <summary>
        /// Every character may reach every tile, so the access rights do not narrow the search.
        /// </summary>
        public TileObject FindClosestFreeObjectWithTag(Entity user, Entity other, Vector2i from, Room room, string tag, AccessRights accessRights, bool unused = false)
        {
            // The last parameter is accepted and never read.
            return FindClosestFreeObjectWithTags(user, other, from, room, new string[] { tag }, accessRights);
        }

        public TileObject FindClosestFreeObjectWithTags(Entity user, Entity other, Vector2i from, Room room, string[] tags, AccessRights accessRights)
        {
            // A null room gives null before any list is built.
            if (room == null)
            {
                return null;
            }
            return FindClosestObject(from, new List<Room> { room }, tags, user, other, true);
        }

        /// <summary>
        /// Searches the department's rooms of the type on the floor; without a department there is
        /// nothing to search.
        /// </summary>
        public TileObject FindClosestFreeObjectWithTags(Vector2i from, int floorIndex, Department department, string[] tags, AccessRights accessRights, GameDBRoomType roomType)
        {
            if (department == null)
            {
                return null;
            }
            // A null roomType widens the search to every room type of the department; only rooms
            // on floorIndex are kept.
            List<Room> rooms = GetRooms(department, roomType).FindAll(room => room.GetFloorIndex() == floorIndex);
            // Without a user or partner, only objects with no user and no owner count as free.
            return FindClosestObject(from, rooms, tags, null, null, true);
        }

        /// <summary>
        /// Searches the department's rooms on the floor, taken or not; the flags do not narrow it.
        /// </summary>
        public TileObject FindClosestObjectWithTag(Vector2i from, int floorIndex, Department department, string tag, AccessRights accessRights, Entity user, bool flag1, bool flag2, bool flag3, bool flag4)
        {
            // Unlike the overload above, a null department here searches all rooms on the floor,
            // since GetRooms treats null as every department.
            List<Room> rooms = GetRooms(department, null).FindAll(room => room.GetFloorIndex() == floorIndex);
            return FindClosestObject(from, rooms, new string[] { tag }, user, null, false);
        }

        public TileObject FindClosestObjectWithTags(Vector2i from, Room room, string[] tags)
        {
            // Objects are returned whether free or not; the room is passed through as given.
            return FindClosestObject(from, new List<Room> { room }, tags, null, null, false);
        }

        /// <summary>
        /// A computer, or an object with the room tag itself (a janitor's cart), in a room of the
        /// department whose type has the tag, not taken by another employee on that shift.
        /// </summary>
        public TileObject FindClosestWorkspace(Vector2i from, int floorIndex, Department department, string roomTag, Shift shift, EmployeeComponent employee)
        {
            TileObject closest = null;
            foreach (Room room in GetRooms(department, null))
            {
                // Rooms on other floors, and rooms whose type lacks roomTag, are skipped before
                // their objects are scanned.
                if (room.GetFloorIndex() != floorIndex || !room.m_roomPersistentData.m_roomType.Entry.HasTag(roomTag))
                {
                    continue;
                }
                foreach (TileObject tileObject in room.GetObjects())
                {
                    // Ownership is looked up per shift, so one desk can belong to different
                    // employees on different shifts.
                    Entity owner = tileObject.GetWorkspaceOwner(shift);
                    // An object the employee already owns for the shift qualifies, so an employee
                    // finds their own desk again; on equal distances the first found is kept.
                    if ((tileObject.HasTag("pc") || tileObject.HasTag(roomTag)) && (owner == null || owner == employee.m_entity)
                        && (closest == null || Distance(from, tileObject.m_state.m_position) < Distance(from, closest.m_state.m_position)))
                    {
                        closest = tileObject;
                    }
                }
            }
            return closest;
        }

        public TileObject GetCenterObjectAt(Vector2i tile, int floorIndex)
        {
            // Same bounds rule as GetRoomAt; gives the center object stored for the tile, null
            // when there is none.
            return Hospital.Instance.m_floors[floorIndex].m_tileObjects[tile.m_x, tile.m_y].m_centerObject;
        }

        public int CountObjectsWithTag(Department department, string tag)
        {
            // Counts tagged objects in the department's rooms of every type; a null department
            // counts across the whole hospital.
            int count = 0;
            foreach (Room room in GetRooms(department, null))
            {
                foreach (TileObject tileObject in room.GetObjects())
                {
                    if (tileObject.HasTag(tag))
                    {
                        ++count;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// An employee at work on the current shift, not fired, with the role.
        /// </summary>
        private static bool IsOnDuty(Entity character, GameDBEmployeeRole role)
        {
            EmployeeComponent employee = character.GetComponent<EmployeeComponent>();
            // Compares the employee's shift with the shift running now, so staff of other shifts
            // never match. Hidden characters are excluded, and a null role accepts any role.
            return employee.m_state.m_shift == DayTime.Instance.GetShift() && !employee.IsFired()
                && !character.GetComponent<Behavior>().IsHidden() && (role == null || employee.HasRole(role));
        }

        /// <summary>
        /// The clinic doctors of the department on duty with the role, those in the preferred room
        /// first, then the closest to the tile.
        /// </summary>
        private List<Entity> FindClinicDoctors(Department department, Room preferredRoom, Vector2i from, Entity excludedDoctor, GameDBEmployeeRole role)
        {
            List<Entity> doctors = new List<Entity>();
            foreach (EntityIDPointer<Entity> doctorPointer in department.m_departmentPersistentData.m_doctors)
            {
                Entity doctor = doctorPointer.GetEntity();
                // A doctor whose entity no longer resolves, or who has no home room, gets a null
                // home room and is dropped by the next test.
                Room homeRoom = doctor == null ? null : doctor.GetComponent<EmployeeComponent>().m_state.m_homeRoom.GetEntity();
                // Only doctors whose home room type accepts outpatients are kept; excludedDoctor
                // is removed here, before sorting.
                if (doctor != null && doctor != excludedDoctor && homeRoom != null && homeRoom.m_roomPersistentData.m_roomType.Entry.AcceptsOutpatients && IsOnDuty(doctor, role))
                {
                    doctors.Add(doctor);
                }
            }
            // Two-key order: doctors in preferredRoom come first, then ascending Manhattan
            // distance from the tile to each doctor's workplace. A doctor in the preferred room at
            // distance 10 comes before one elsewhere at distance 2. List.Sort is not stable, so
            // doctors equal on both keys may come in any order.
            doctors.Sort((a, b) =>
            {
                EmployeeComponentPersistentData stateA = a.GetComponent<EmployeeComponent>().m_state;
                EmployeeComponentPersistentData stateB = b.GetComponent<EmployeeComponent>().m_state;
                int byRoom = (stateA.m_homeRoom == preferredRoom ? 0 : 1).CompareTo(stateB.m_homeRoom == preferredRoom ? 0 : 1);
                return byRoom != 0 ? byRoom : Distance(from, stateA.m_workPlacePosition).CompareTo(Distance(from, stateB.m_workPlacePosition));
            });
            return doctors;
        }

        public Entity FindClosestFreeDoctorWithQualification(Entity excludedDoctor, Department department, Room preferredRoom, Vector2i from, int floorIndex, Entity excludedDoctor2, Entity patient, GameDBEmployeeRole role)
        {
            // Walks the sorted list and returns the first doctor who is neither excluded and whose
            // behavior reports free for this patient, so the preferred room outranks distance.
            foreach (Entity doctor in FindClinicDoctors(department, preferredRoom, from, excludedDoctor, role))
            {
                if (doctor != excludedDoctor2 && doctor.GetComponent<BehaviorDoctor>().IsFree(patient))
                {
                    return doctor;
                }
            }
            return null;
        }

        public Entity FindClosestDoctorWithQualification(Entity excludedDoctor, Department department, Room preferredRoom, Vector2i from, int floorIndex, Entity excludedDoctor2, bool hasToBeFree, Entity patient, GameDBEmployeeRole role)
        {
            foreach (Entity doctor in FindClinicDoctors(department, preferredRoom, from, excludedDoctor, role))
            {
                // Same walk as the method above; with hasToBeFree false the closest qualified
                // doctor is returned even when busy.
                if (doctor != excludedDoctor2 && (!hasToBeFree || doctor.GetComponent<BehaviorDoctor>().IsFree(patient)))
                {
                    return doctor;
                }
            }
            return null;
        }

        /// <summary>
        /// Up to maxCount doctors of the department on duty with the role whose home room has the
        /// type.
        /// </summary>
        public List<EntityIDPointer<Entity>> FindDoctorsAssignedToARoomType(GameDBRoomType roomType, Entity patient, bool hasToBeFree, Department department, GameDBEmployeeRole role, int maxCount)
        {
            List<EntityIDPointer<Entity>> doctors = new List<EntityIDPointer<Entity>>();
            foreach (EntityIDPointer<Entity> doctorPointer in department.m_departmentPersistentData.m_doctors)
            {
                Entity doctor = doctorPointer.GetEntity();
                Room homeRoom = doctor == null ? null : doctor.GetComponent<EmployeeComponent>().m_state.m_homeRoom.GetEntity();
                // Stops adding once maxCount is reached, so a maxCount of zero or less gives an
                // empty list. Results keep the department's list order and are not ranked by
                // distance; room type is compared exactly, not by tag.
                if (doctors.Count < maxCount && homeRoom != null && homeRoom.m_roomPersistentData.m_roomType == roomType && IsOnDuty(doctor, role)
                    && (!hasToBeFree || doctor.GetComponent<BehaviorDoctor>().IsFree(patient)))
                {
                    doctors.Add(doctor);
                }
            }
            return doctors;
        }

        public Entity FindLabSpecialistAssingedToRoom(Department department, Room room, bool hasToBeFree)
        {
            foreach (EntityIDPointer<Entity> specialistPointer in department.m_departmentPersistentData.m_labSpecialists)
            {
                Entity specialist = specialistPointer.GetEntity();
                // Returns the first specialist in the department's list whose home room is the
                // given room and who is on the current shift; the free check passes no patient.
                if (specialist != null && specialist.GetComponent<EmployeeComponent>().m_state.m_homeRoom == room && IsOnDuty(specialist, null)
                    && (!hasToBeFree || specialist.GetComponent<BehaviorLabSpecialist>().IsFree(null)))
                {
                    return specialist;
                }
            }
            return null;
        }

        /// <summary>
        /// A lab specialist of the shift with the role and qualification whose home room type has
        /// the tag; without a department there is none.
        /// </summary>
        public Entity FindLabSpecialistAssingedToARoomTag(Entity patient, Department department, string roomTag, DatabaseEntryRef<GameDBSkill> qualification, GameDBEmployeeRole role, bool hasToBeFree, Shift shift)
        {
            // A null department gives null before the staff list is read.
            if (department == null)
            {
                return null;
            }
            foreach (EntityIDPointer<Entity> specialistPointer in department.m_departmentPersistentData.m_labSpecialists)
            {
                Entity specialist = specialistPointer.GetEntity();
                EmployeeComponent employee = specialist == null ? null : specialist.GetComponent<EmployeeComponent>();
                Room homeRoom = employee == null ? null : employee.m_state.m_homeRoom.GetEntity();
                // Unlike IsOnDuty, this checks the shift passed in, not the current one, and does
                // not look at whether the character is hidden; role goes straight to HasRole.
                if (homeRoom != null && homeRoom.m_roomPersistentData.m_roomType.Entry.HasTag(roomTag) && employee.m_state.m_shift == shift
                    && !employee.IsFired() && employee.HasRole(role) && (qualification.Entry == null || employee.HasSkill(qualification.Entry))
                    && (!hasToBeFree || specialist.GetComponent<BehaviorLabSpecialist>().IsFree(patient)))
                {
                    return specialist;
                }
            }
            return null;
        }

        /// <summary>
        /// A tile on the edge of the ground floor.
        /// </summary>
        public Vector2i GetRandomSpawnPosition()
        {
            // Unity's integer Random.Range excludes its upper bound, so x runs from 0 to width
            // minus 1, while y is always 0.
            return new Vector2i(UnityEngine.Random.Range(0, Hospital.Instance.GetGroundFloor().GetWidth()), 0);
        }

        /// <summary>
        /// A tile of the room with no object and no reservation, or ZERO_VECTOR when there is none.
        /// </summary>
        public Vector2i GetRandomFreePosition(Room room, AccessRights accessRights)
        {
            Floor floor = Hospital.Instance.m_floors[room.GetFloorIndex()];
            List<Vector2i> freeTiles = new List<Vector2i>();
            RoomPersistentData state = room.m_roomPersistentData;
            // Scans the room's rectangle from its corner position over its size: position (2,3)
            // with size (2,1) gives tiles (2,3) and (3,3).
            for (int x = state.m_position.m_x; x < state.m_position.m_x + state.m_size.m_x; ++x)
            {
                for (int y = state.m_position.m_y; y < state.m_position.m_y + state.m_size.m_y; ++y)
                {
                    // A tile counts only if it has no center object and no reservation made
                    // through ReserveTile.
                    if (floor.m_tileObjects[x, y].m_centerObject == null && floor.m_reservedTiles[x, y] == null)
                    {
                        freeTiles.Add(new Vector2i(x, y));
                    }
                }
            }
            // Each free tile is equally likely to be picked.
            return freeTiles.Count == 0 ? Vector2i.ZERO_VECTOR : freeTiles[UnityEngine.Random.Range(0, freeTiles.Count)];
        }

        /// <summary>
        /// The closest tile to the given one with no object and no reservation.
        /// </summary>
        public Vector2i FindClosestTileToCollapseOn(Vector2i near, int floorIndex)
        {
            // Scans the whole floor and not only the area around the tile, so the cost grows with
            // floor width times height.
            Floor floor = Hospital.Instance.m_floors[floorIndex];
            Vector2i closest = near;
            // Starting at int.MaxValue lets the first free tile always win; if no tile is free,
            // near is returned unchanged.
            int closestDistance = int.MaxValue;
            for (int x = 0; x < floor.GetWidth(); ++x)
            {
                for (int y = 0; y < floor.GetHeight(); ++y)
                {
                    Vector2i tile = new Vector2i(x, y);
                    // Ties go to the lowest x and then the lowest y. From (5,5), free tiles (5,7)
                    // and (6,6) are both at distance 2, and (5,7) is kept because column 5 is
                    // scanned first.
                    if (floor.m_tileObjects[x, y].m_centerObject == null && floor.m_reservedTiles[x, y] == null && Distance(near, tile) < closestDistance)
                    {
                        closest = tile;
                        closestDistance = Distance(near, tile);
                    }
                }
            }
            return closest;
        }

        public void ReserveTile(Vector2i tile, Entity character, int floorIndex)
        {
            // Overwrites any earlier reservation of the tile without checking it; the reserved
            // tile is then skipped by GetRandomFreePosition and FindClosestTileToCollapseOn.
            Hospital.Instance.m_floors[floorIndex].m_reservedTiles[tile.m_x, tile.m_y] = character;
        }

        public void FreeTile(Vector2i tile, int floorIndex)
        {
            // Clears the tile no matter which character reserved it.
            Hospital.Instance.m_floors[floorIndex].m_reservedTiles[tile.m_x, tile.m_y] = null;
        }

        public Entity GetTileReservedBy(Vector2i tile, int floorIndex)
        {
            // Null means the tile is not reserved.
            return Hospital.Instance.m_floors[floorIndex].m_reservedTiles[tile.m_x, tile.m_y];
        }
    }
}
