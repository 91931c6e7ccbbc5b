/*
 * Keeps one department's saved record of rooms, tile objects, staff lists and patients, and works
 * out from it whether the department can run a clinic, hospitalization and surgery. Validate drops
 * pointers to deleted entities and then runs ValidateRooms, ValidateOutpatients and
 * ValidateInpatients, which rebuild the flags and staff counts in m_departmentValidity. The
 * Accepts*, HasWorking*, HasHospitalizationStaff and CanHospitalize queries only read those stored
 * results, so they are only as fresh as the last validation. UpdateCodes fills a set of cached
 * booleans in the same way, and the HasAny* getters return them. OnDayStart moves today's
 * DailyStatistics into the history list, Pay and PayWages add to today's figures, and
 * GetComputedStatistics turns a day's figures into a profit summary.
 */
using GLib;
using System.Collections.Generic;
using UnityEngine;

namespace Lopital
{
    public class Department : Entity
    {
        /// <summary>
        /// The department's whole saved state. GetPersistentData returns this same instance, and
        /// every list and flag the methods below read or change lives here.
        /// </summary>
        public DepartmentPersistentData m_departmentPersistentData;
        /// <summary>
        /// Holds the office and workstation counts that UpdateWorkspaceStatistics writes. No other
        /// method in this class reads it.
        /// </summary>
        public DepartmentWorkspaceStatistics m_workspaceStatistics;

        /// <summary>
        /// Scratch dictionary reused by GetWorkloadLevels. Each call clears and refills it, and the
        /// caller receives this same instance, so a result kept across calls changes on the next
        /// call.
        /// </summary>
        private readonly Dictionary<WorkloadLevel, int> m_workloadQuery = new Dictionary<WorkloadLevel, int>();

        /// <summary>
        /// Shared by GetModifiersStaff and GetModifiersPatients. The dictionary counts modifier IDs
        /// and the list holds the sorted pairs that are returned. Both methods clear both
        /// collections first, so a list returned by one call is overwritten by the next call to
        /// either method.
        /// </summary>
        private Dictionary<string, int> m_modifiersQuery = new Dictionary<string, int>();
        private List<KeyValuePair<string, int>> m_modifiersListQuery = new List<KeyValuePair<string, int>>();

        /// <summary>
        /// Flags written only by UpdateCodes and returned unchanged by HasWaitingSurgery and the
        /// HasAny* getters. They start false and keep their last computed value until UpdateCodes
        /// runs again.
        /// </summary>
        bool m_surgeryScheduledCACHED;
        bool m_criticalPatientsCACHED;
        bool m_criticalSurgeryCACHED;
        bool m_hopitalizedWithScheduledProceduresCACHED;
        bool m_criticalTraumaPatientsCACHED;
        bool m_criticalObservationPatientsCACHED;

        /// <summary>
        /// Constructor for a brand-new department. It registers with the base entity name and type
        /// id, creates fresh persistent data for the given type and copies the type's default lock
        /// flags. A department whose type is locked by default therefore starts locked until Unlock
        /// or UnlockHospitalization is called.
        /// </summary>
        public Department(GameDBDepartment departmentType) : base("Department", (uint)LopitalTypes.Department)
        {
            m_departmentPersistentData = new DepartmentPersistentData();
            m_departmentPersistentData.m_departmentType = departmentType;
            m_departmentPersistentData.m_locked = departmentType.LockedByDefault;
            m_departmentPersistentData.m_hospitalizationLocked = departmentType.HospitalizationLockedByDefault;
        }

        /// <summary>
        /// Constructor for a department rebuilt from saved data. It adopts the given object as is
        /// and creates only the two statistics holders when they are null. OnDayStart, Pay and
        /// PayWages write into these holders without null checks, so they must exist.
        /// </summary>
        public Department(DepartmentPersistentData departmentPersistentData)
        {
            m_departmentPersistentData = departmentPersistentData;
            if (m_departmentPersistentData.m_todaysStatistics == null)
            {
                // A missing today's-statistics object is created for the current DayTime day.
                m_departmentPersistentData.m_todaysStatistics = new DailyStatistics(DayTime.Instance.GetDay());
            }
            if (m_departmentPersistentData.m_statistics == null)
            {
                m_departmentPersistentData.m_statistics = new List<DailyStatistics>();
            }
        }

        public void Validate()
        {
            // Broken pointers are collected into a separate list and removed only after the loop.
            // Removing from a List while a foreach runs over it throws InvalidOperationException.
            List<EntityIDPointer<TileObject>> brokenObjs = new List<EntityIDPointer<TileObject>>();
            foreach (EntityIDPointer<TileObject> tileObj in m_departmentPersistentData.m_objects)
            {
                if (tileObj.GetEntity() == null)
                {
                    brokenObjs.Add(tileObj);
                }
            }
            foreach (EntityIDPointer<TileObject> obj in brokenObjs)
            {
                Debug.LogWarning("Deparment had a broken object pointer with ID " + obj.m_entityID + ", removed.");
                m_departmentPersistentData.m_objects.Remove(obj);
            }

            // Room pointers get the same two-pass treatment as object pointers. A pointer whose
            // entity no longer exists is logged and dropped.
            List<EntityIDPointer<Room>> brokenRooms = new List<EntityIDPointer<Room>>();
            foreach (EntityIDPointer<Room> room in m_departmentPersistentData.m_rooms)
            {
                if (room.GetEntity() == null)
                {
                    brokenRooms.Add(room);
                }
            }
            foreach (EntityIDPointer<Room> room in brokenRooms)
            {
                Debug.LogWarning("Deparment had a broken room pointer with ID " + room.m_entityID + ", removed.");
                m_departmentPersistentData.m_rooms.Remove(room);
            }

            // For each live doctor, the cached role count is refreshed, and a current-patient
            // pointer that no longer resolves is cleared. This keeps doctor behavior from
            // following a pointer to a deleted patient. Doctor pointers that are themselves dead
            // are removed after the loop.
            List<EntityIDPointer<Entity>> brokenDoctors = new List<EntityIDPointer<Entity>>();
            foreach (EntityIDPointer<Entity> doctor in m_departmentPersistentData.m_doctors)
            {
                if (doctor.GetEntity() == null)
                {
                    brokenDoctors.Add(doctor);
                }
                else
                {
                    doctor.GetEntity().GetComponent<EmployeeComponent>().CacheRoleCount();
                    if (doctor.GetEntity().GetComponent<BehaviorDoctor>().m_state.m_currentPatient != null &&
                        doctor.GetEntity().GetComponent<BehaviorDoctor>().m_state.m_currentPatient.GetEntity() == null)
                    {
                        doctor.GetEntity().LogWarning("Doctor had a broken patient!");
                        doctor.GetEntity().GetComponent<BehaviorDoctor>().m_state.m_currentPatient = null;
                    }
                }
            }
            foreach (EntityIDPointer<Entity> doctor in brokenDoctors)
            {
                Debug.LogWarning("Deparment had a broken doctor pointer with ID " + doctor.m_entityID + ", removed.");
                m_departmentPersistentData.m_doctors.Remove(doctor);
            }

            // Nurses are handled the same way as doctors: refresh the role count, clear a dangling
            // current patient, then drop pointers to deleted nurses.
            List<EntityIDPointer<Entity>> brokenNurses = new List<EntityIDPointer<Entity>>();
            foreach (EntityIDPointer<Entity> nurse in m_departmentPersistentData.m_nurses)
            {
                if (nurse.GetEntity() == null)
                {
                    brokenNurses.Add(nurse);
                }
                else
                {
                    nurse.GetEntity().GetComponent<EmployeeComponent>().CacheRoleCount();
                    if (nurse.GetEntity().GetComponent<BehaviorNurse>().m_state.m_currentPatient != null &&
                        nurse.GetEntity().GetComponent<BehaviorNurse>().m_state.m_currentPatient.GetEntity() == null)
                    {
                        nurse.GetEntity().LogWarning("Nurse had a broken patient!");
                        nurse.GetEntity().GetComponent<BehaviorNurse>().m_state.m_currentPatient = null;
                    }
                }
            }
            foreach (EntityIDPointer<Entity> nurse in brokenNurses)
            {
                Debug.LogWarning("Deparment had a broken nurse pointer with ID " + nurse.m_entityID + ", removed.");
                m_departmentPersistentData.m_nurses.Remove(nurse);
            }

            // Lab specialists get the same checks with the branches in the other order. Live ones
            // are refreshed and repaired, and dead ones are collected for removal.
            List<EntityIDPointer<Entity>> brokenLabSpecialists = new List<EntityIDPointer<Entity>>();
            foreach (EntityIDPointer<Entity> labSpecialist in m_departmentPersistentData.m_labSpecialists)
            {
                if (labSpecialist.GetEntity() != null)
                {
                    labSpecialist.GetEntity().GetComponent<EmployeeComponent>().CacheRoleCount();
                    if (labSpecialist.GetEntity().GetComponent<BehaviorLabSpecialist>().m_state.m_currentPatient != null &&
                    labSpecialist.GetEntity().GetComponent<BehaviorLabSpecialist>().m_state.m_currentPatient.GetEntity() == null)
                    {
                        labSpecialist.GetEntity().LogWarning("Lab spec. had a broken patient!");
                        labSpecialist.GetEntity().GetComponent<BehaviorLabSpecialist>().m_state.m_currentPatient = null;
                    }
                }
                else
                {
                    brokenLabSpecialists.Add(labSpecialist);
                }
            }
            foreach (EntityIDPointer<Entity> labSpecialist in brokenLabSpecialists)
            {
                Debug.LogWarning("Deparment had a broken lab specialist pointer with ID " + labSpecialist.m_entityID + ", removed.");
                m_departmentPersistentData.m_labSpecialists.Remove(labSpecialist);
            }

            // Civilian employees have no current-patient check. Only their role-count cache is
            // refreshed before dead pointers are removed.
            List<EntityIDPointer<Entity>> brokenCivilians = new List<EntityIDPointer<Entity>>();
            foreach (EntityIDPointer<Entity> civilianEmployee in m_departmentPersistentData.m_civilianEmployees)
            {
                if (civilianEmployee.GetEntity() != null)
                {
                    civilianEmployee.GetEntity().GetComponent<EmployeeComponent>().CacheRoleCount();
                }
                else
                {
                    brokenCivilians.Add(civilianEmployee);
                }
            }
            foreach (EntityIDPointer<Entity> civilianEmployee in brokenCivilians)
            {
                Debug.LogWarning("Deparment had a broken civilian employee pointer with ID " + civilianEmployee.m_entityID + ", removed.");
                m_departmentPersistentData.m_civilianEmployees.Remove(civilianEmployee);
            }

            List<EntityIDPointer<Entity>> patientsWithBrokenDiagnoses = new List<EntityIDPointer<Entity>>();
            // Patients use an index loop with RemoveAt, and the index advances only when an entry
            // stays. For example, with [A, deleted B, C]: i=0 keeps A and moves to 1, B is
            // removed, C slides into slot 1 and is checked next.
            for (int i = 0; i < m_departmentPersistentData.m_patients.Count; )
            {
                EntityIDPointer<Entity> patient = m_departmentPersistentData.m_patients[i];
                if (!patient.CheckEntity())
                {
                    Debug.LogWarning("Deparment had a deleted patient " + patient.m_entityID + ", removed.");
                    m_departmentPersistentData.m_patients.RemoveAt(i);
                }
                else
                {
                    // A live patient whose medical condition is null is only collected here. The
                    // removal below also destroys the entity, which must not happen while this
                    // list is being walked.
                    if (patient.GetEntity().GetComponent<BehaviorPatient>().m_state.m_medicalCondition == null)
                    {
                        patientsWithBrokenDiagnoses.Add(patient);
                    }
                    ++i;
                }
            }
            // Each such patient is taken out of this department, the hospital's character list,
            // the bookmarks and the portrait geometry before Destroy is called. That way no list
            // shown here keeps a reference to the destroyed entity. GetEntity still resolves in
            // these calls because Destroy runs last.
            foreach (EntityIDPointer<Entity> patient in patientsWithBrokenDiagnoses)
            {
                Debug.LogError("Deparment had a patient with a deleted diagnosis " + patient.m_entityID + ", removed.");
                m_departmentPersistentData.m_patients.Remove(patient);
                Hospital.Instance.m_characters.Remove(patient.GetEntity());
                BookmarkedCharacterManager.Instance.RemoveCharacter(patient.GetEntity());
                PortraitManager.Instance.DestroyPortraitGeometry(patient.GetEntity());
                patient.GetEntity().Destroy();
            }

            // The order matters. ValidateRooms begins with CheckBrokenRooms, and
            // CheckHospitalizationRoom, called from ValidateInpatients, reads every room entity
            // without a null check.
            ValidateRooms();
            ValidateOutpatients();
            ValidateInpatients();
        }

        /// <summary>
        /// Hands every object, room and employee pointer to the target department and points each
        /// room's and employee's department back-reference at it. Patients, statistics and the
        /// chief doctor stay with this department. Nothing checks for duplicates, so an entry
        /// already in the target appears there twice. Every room and employee pointer must resolve,
        /// because GetEntity is dereferenced directly.
        /// </summary>
        public void MoveTo(Department department)
        {
            foreach (EntityIDPointer<TileObject> obj in m_departmentPersistentData.m_objects)
            {
                department.m_departmentPersistentData.m_objects.Add(obj);
            }
            foreach (EntityIDPointer<Room> room in m_departmentPersistentData.m_rooms)
            {
                department.m_departmentPersistentData.m_rooms.Add(room);
                room.GetEntity().m_roomPersistentData.m_department = department;
            }
            foreach (EntityIDPointer<Entity> doctor in m_departmentPersistentData.m_doctors)
            {
                department.m_departmentPersistentData.m_doctors.Add(doctor);
                doctor.GetEntity().GetComponent<EmployeeComponent>().m_state.m_department = department;
            }
            foreach (EntityIDPointer<Entity> nurse in m_departmentPersistentData.m_nurses)
            {
                department.m_departmentPersistentData.m_nurses.Add(nurse);
                nurse.GetEntity().GetComponent<EmployeeComponent>().m_state.m_department = department;
            }
            foreach (EntityIDPointer<Entity> labSpecialist in m_departmentPersistentData.m_labSpecialists)
            {
                department.m_departmentPersistentData.m_labSpecialists.Add(labSpecialist);
                labSpecialist.GetEntity().GetComponent<EmployeeComponent>().m_state.m_department = department;
            }
            foreach (EntityIDPointer<Entity> civilianEmployee in m_departmentPersistentData.m_civilianEmployees)
            {
                department.m_departmentPersistentData.m_civilianEmployees.Add(civilianEmployee);
                civilianEmployee.GetEntity().GetComponent<EmployeeComponent>().m_state.m_department = department;
            }

            // The source lists are cleared only after all the copy loops have finished. Clearing
            // one inside its own foreach would throw.
            m_departmentPersistentData.m_objects.Clear();
            m_departmentPersistentData.m_rooms.Clear();
            m_departmentPersistentData.m_doctors.Clear();
            m_departmentPersistentData.m_nurses.Clear();
            m_departmentPersistentData.m_labSpecialists.Clear();
            m_departmentPersistentData.m_civilianEmployees.Clear();
        }

        /// <summary>
        /// Returns the live persistent object rather than a copy, so changes made through it affect
        /// this department.
        /// </summary>
        public override object GetPersistentData()
        {
            return m_departmentPersistentData;
        }

        /// <summary>
        /// The Contains guard keeps each object in the list at most once. The TileObject argument
        /// converts implicitly to the pointer element type for both the check and the Add.
        /// </summary>
        public void AddObject(TileObject tileObject)
        {
            if (!m_departmentPersistentData.m_objects.Contains(tileObject))
            {
                m_departmentPersistentData.m_objects.Add(tileObject);
            }
        }

        /// <summary>
        /// The Contains guard likewise keeps each room in the list at most once.
        /// </summary>
        public void AddRoom(Room room)
        {
            if (!m_departmentPersistentData.m_rooms.Contains(room))
            {
                m_departmentPersistentData.m_rooms.Add(room);
            }
        }

        /// <summary>
        /// Asking to remove an object that is not listed does nothing.
        /// </summary>
        public void RemoveObject(TileObject tileObject)
        {
            if (m_departmentPersistentData.m_objects.Contains(tileObject))
            {
                m_departmentPersistentData.m_objects.Remove(tileObject);
            }
        }

        /// <summary>
        /// As with objects, removing a room that is not listed does nothing.
        /// </summary>
        public void RemoveRoom(Room room)
        {
            if (m_departmentPersistentData.m_rooms.Contains(room))
            {
                m_departmentPersistentData.m_rooms.Remove(room);
            }
        }

        /// <summary>
        /// A character with a BehaviorPatient is looked up only in m_patients. Any other character
        /// is removed from every staff list that holds it, since AddCharacter can place one
        /// character in several lists. A warning is logged when no list held the character.
        /// </summary>
        public void RemoveCharacter(Entity character)
        {
            bool removed = false;
            if (character.GetComponent<BehaviorPatient>() != null)
            {
                if (m_departmentPersistentData.m_patients.Contains(character))
                {
                    m_departmentPersistentData.m_patients.Remove(character);
                    removed = true;
                }
            }
            else
            {
                if (m_departmentPersistentData.m_nurses.Contains(character))
                {
                    m_departmentPersistentData.m_nurses.Remove(character);
                    removed = true;
                }
                if (m_departmentPersistentData.m_doctors.Contains(character))
                {
                    m_departmentPersistentData.m_doctors.Remove(character);
                    removed = true;
                }
                if (m_departmentPersistentData.m_labSpecialists.Contains(character))
                {
                    m_departmentPersistentData.m_labSpecialists.Remove(character);
                    removed = true;
                }
                if (m_departmentPersistentData.m_civilianEmployees.Contains(character))
                {
                    m_departmentPersistentData.m_civilianEmployees.Remove(character);
                    removed = true;
                }
            }
            if (!removed)
            {
                LogWarning("Character not present in this department.");
            }

            // If the removed character was chief doctor, the chief slot is cleared. Every doctor
            // and nurse supervised by that character then loses the supervisor. Lab specialists
            // and civilian employees keep theirs.
            if (m_departmentPersistentData.m_chiefDoctor == character)
            {
                m_departmentPersistentData.m_chiefDoctor = null;
            }

            // These loops dereference each remaining doctor and nurse entity. They rely on the
            // lists holding only live pointers, which Validate ensures.
            foreach (EntityIDPointer<Entity> doctor in m_departmentPersistentData.m_doctors)
            {
                if (doctor.GetEntity().GetComponent<EmployeeComponent>().m_state.m_supervisor == character)
                {
                    doctor.GetEntity().GetComponent<EmployeeComponent>().m_state.m_supervisor = null;
                }
            }
            foreach (EntityIDPointer<Entity> nurse in m_departmentPersistentData.m_nurses)
            {
                if (nurse.GetEntity().GetComponent<EmployeeComponent>().m_state.m_supervisor == character)
                {
                    nurse.GetEntity().GetComponent<EmployeeComponent>().m_state.m_supervisor = null;
                }
            }
        }

        /// <summary>
        /// Each behavior is checked separately, so a character with more than one of these
        /// behaviors joins every matching list. A BehaviorJanitor places the character in
        /// m_civilianEmployees. A character with none of the four behaviors, a patient for example,
        /// is not added; patients come in through AddPatient. The Contains guards prevent
        /// duplicates.
        /// </summary>
        public void AddCharacter(Entity character)
        {
            if (character.GetComponent<BehaviorNurse>() != null)
            {
                if (!m_departmentPersistentData.m_nurses.Contains(character))
                {
                    m_departmentPersistentData.m_nurses.Add(character);
                }
            }
            if (character.GetComponent<BehaviorDoctor>() != null)
            {
                if (!m_departmentPersistentData.m_doctors.Contains(character))
                {
                    m_departmentPersistentData.m_doctors.Add(character);
                }
            }
            if (character.GetComponent<BehaviorLabSpecialist>() != null)
            {
                if (!m_departmentPersistentData.m_labSpecialists.Contains(character))
                {
                    m_departmentPersistentData.m_labSpecialists.Add(character);
                }
            }
            if (character.GetComponent<BehaviorJanitor>() != null)
            {
                if (!m_departmentPersistentData.m_civilianEmployees.Contains(character))
                {
                    m_departmentPersistentData.m_civilianEmployees.Add(character);
                }
            }
        }

        /// <summary>
        /// Runs the per-character mood reset over all four staff lists, then closes the day's
        /// statistics.
        /// </summary>
        public void OnDayStart()
        {
            foreach (EntityIDPointer<Entity> doctor in m_departmentPersistentData.m_doctors)
            {
                OnDayStart(doctor);
            }
            foreach (EntityIDPointer<Entity> nurse in m_departmentPersistentData.m_nurses)
            {
                OnDayStart(nurse);
            }
            foreach (EntityIDPointer<Entity> labSpecialist in m_departmentPersistentData.m_labSpecialists)
            {
                OnDayStart(labSpecialist);
            }
            foreach (EntityIDPointer<Entity> civilianEmployee in m_departmentPersistentData.m_civilianEmployees)
            {
                OnDayStart(civilianEmployee);
            }

            // prevStats is read before today's entry is appended, so Calculate compares today
            // against the last stored day and never against itself.
            DailyStatistics prevStats = GetPreviousStatistics();
            m_departmentPersistentData.m_todaysStatistics.Calculate(m_departmentPersistentData.m_departmentType.Entry, prevStats);

            // Pads the history before today's entry is appended, so that it holds at least
            // GetDay()-2 entries. Each placeholder is stamped with its list index as its day.
            // Example: GetDay() returns 6 and history holds 2 entries; placeholders with days 2
            // and 3 bring it to 4, and today's stats make it 5.
            while (m_departmentPersistentData.m_statistics.Count < DayTime.Instance.GetDay() - 2)
            {
                m_departmentPersistentData.m_statistics.Add(new DailyStatistics(m_departmentPersistentData.m_statistics.Count));
                Debug.LogWarning("Added missing statistics to history - was there an error over midnight?");
            }

            // The finished day's object moves into history as the same instance, and a fresh one
            // starts for the current day. The stretcher-shortage report flag is reset so the
            // shortage can be reported again.
            m_departmentPersistentData.m_statistics.Add(m_departmentPersistentData.m_todaysStatistics);
            m_departmentPersistentData.m_todaysStatistics = new DailyStatistics(DayTime.Instance.GetDay());
            m_departmentPersistentData.m_notEnoughStretchersReported = false;
        }

        /// <summary>
        /// Returns history entry GetDay()-2 when the list is long enough, and null when it is empty
        /// or too short. Example: with GetDay() returning 5, Count must be above 3, and index 3 is
        /// returned.
        /// </summary>
        public DailyStatistics GetPreviousStatistics()
        {
            return m_departmentPersistentData.m_statistics.Count > 0 && m_departmentPersistentData.m_statistics.Count > DayTime.Instance.GetDay() - 2 ? m_departmentPersistentData.m_statistics[DayTime.Instance.GetDay() - 2] : null;
        }

        /// <summary>
        /// Only characters whose behavior reports hidden are reset: mood goes to -1 and
        /// satisfaction is cleared. UpdateTotalSatisfaction runs last so the total reflects the
        /// reset values. Visible employees are left untouched.
        /// </summary>
        void OnDayStart(EntityIDPointer<Entity> character)
        {
            if (character.GetEntity().GetComponent<Behavior>().IsHidden())
            {
                character.GetEntity().GetComponent<MoodComponent>().Reset(-1f);
                character.GetEntity().GetComponent<MoodComponent>().ResetSatisfaction();
                character.GetEntity().GetComponent<MoodComponent>().UpdateTotalSatisfaction();
            }
        }

        /// <summary>
        /// Scans the required clinic rooms, then the shared ones, and returns true on the first
        /// entry whose room type matches. PayWages uses this to decide whether a salary counts as
        /// clinic wages or hospitalization wages.
        /// </summary>
        public static bool IsRoomClinicRoom(GameDBDepartment department, GameDBRoomType roomType)
        {
            if (department.RequiredRoomsClinic == null)
            {
                return false;
            }

            foreach (GameDBDepartmentRoomRequirement room in department.RequiredRoomsClinic)
            {
                if (room.RoomDatabaseEntryRef.Entry == roomType)
                {
                    return true;
                }
            }

            if (department.SharedRoomsClinic == null)
            {
                return false;
            }

            foreach (GameDBDepartmentRoomRequirement room in department.SharedRoomsClinic)
            {
                if (room.RoomDatabaseEntryRef.Entry == roomType)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Only the three income categories listed are recorded in today's statistics; any other
        /// category is only forwarded. Hospital.Pay runs for every category, so the department
        /// figures are a breakdown of money the hospital also receives.
        /// </summary>
        public void Pay(int amount, PaymentCategory category, Entity character)
        {
            switch (category)
            {
                case PaymentCategory.INSURANCE_CLINIC:
                    m_departmentPersistentData.m_todaysStatistics.m_incomeClinic += amount;
                    break;
                case PaymentCategory.INSURANCE_HOSPITALIZED:
                    m_departmentPersistentData.m_todaysStatistics.m_incomeHospitalization += amount;
                    break;
                case PaymentCategory.FOOD:
                    m_departmentPersistentData.m_todaysStatistics.m_incomeFood += amount;
                    break;
            }

            Hospital.Instance.Pay(amount, category);
        }

        /// <summary>
        /// Searches history linearly for an entry whose stored day equals the argument; the first
        /// match wins, and null means none was found. Today's statistics are not in the history
        /// until OnDayStart appends them.
        /// </summary>
        public DailyStatistics GetStatistics(int day)
        {
            foreach (DailyStatistics statistics in m_departmentPersistentData.m_statistics)
            {
                if (statistics.m_day == day)
                {
                    return statistics;
                }
            }
            return null;
        }

        /// <summary>
        /// The Contains guard keeps each patient in the list at most once.
        /// </summary>
        public void AddPatient(Entity patient)
        {
            if (!m_departmentPersistentData.m_patients.Contains(patient))
            {
                m_departmentPersistentData.m_patients.Add(patient);
            }
        }

        /// <summary>
        /// No guard is needed, since removing a patient that is not listed simply leaves the list
        /// unchanged.
        /// </summary>
        public void RemovePatient(Entity patient)
        {
            m_departmentPersistentData.m_patients.Remove(patient);
        }

        /// <summary>
        /// Reads the results of the last validation. No-diagnoses types need m_roomsValid from
        /// ValidateRooms and at least one lab specialist on any shift. That test comes before
        /// NoClinic, so a type with both flags can still accept outpatients. Other no-clinic types
        /// never do. All remaining types need the outpatient room flag and at least one day-shift
        /// outpatient doctor counted by ValidateOutpatients.
        /// </summary>
        public bool AcceptsOutpatients()
        {
            if (GetDepartmentType().NoDiagnoses)
            {
                return m_departmentPersistentData.m_roomsValid && m_departmentPersistentData.m_labSpecialists.Count > 0;
            }
            if (GetDepartmentType().NoClinic)
            {
                return false;
            }
            return m_departmentPersistentData.m_departmentValidity.m_outpatientRooms &&
                m_departmentPersistentData.m_departmentValidity.m_outpatientDoctors > 0;
        }

        /// <summary>
        /// No-diagnoses types use the same rooms-and-lab-specialist test as for outpatients. All
        /// other types must reach every staffing minimum of the department type, have valid
        /// inpatient rooms, and have enough stretchers. For surgeons, anesthesiologists and surgery
        /// nurses, only the day minimums are checked. Example: with MinHospitalizationNursesDay at
        /// 3 and two day nurses counted, the result is false whatever else holds.
        /// </summary>
        public bool AcceptsInpatients()
        {
            GameDBDepartment departmentType = GetDepartmentType();
            if (m_departmentPersistentData.m_departmentType.Entry.NoDiagnoses)
            {
                return m_departmentPersistentData.m_roomsValid && m_departmentPersistentData.m_labSpecialists.Count > 0;
            }

            return m_departmentPersistentData.m_departmentValidity.m_inpatientDoctorsDay >= departmentType.MinHospitalizationDoctorsDay &&
                m_departmentPersistentData.m_departmentValidity.m_inpatientDoctorsNight >= departmentType.MinHospitalizationDoctorNight &&
                m_departmentPersistentData.m_departmentValidity.m_inpatientNursesDay >= departmentType.MinHospitalizationNursesDay &&
                m_departmentPersistentData.m_departmentValidity.m_inpatientNursesNight >= departmentType.MinHospitalizationNursesNight &&
                m_departmentPersistentData.m_departmentValidity.m_surgeonsDay >= departmentType.MinSurgeonsDay &&
                m_departmentPersistentData.m_departmentValidity.m_anesthesiologistsDay >= departmentType.MinAnestezilogistDay &&
                m_departmentPersistentData.m_departmentValidity.m_surgeryNursesDay >= departmentType.MinSurgeryNurseDay &&
                m_departmentPersistentData.m_departmentValidity.m_inpatientRooms && m_departmentPersistentData.m_departmentValidity.m_inpatientStretcherCount >= departmentType.MinStretchers;
        }

        /// <summary>
        /// Can only lower m_roomsValid; ValidateRooms sets it to true beforehand, so a single unmet
        /// required type makes it false. Requirements with MinCount 0 are skipped, and any MinCount
        /// above 0 is met by a single suitable room. A room qualifies unless it is inaccessible,
        /// missing equipment or outdoors, so a room that only lacks staff still passes. Every
        /// listed room entity must resolve.
        /// </summary>
        private void CheckRoom(GameDBDepartmentRoomRequirement roomType)
        {
            if (roomType.MinCount > 0)
            {
                bool goodRoomFound = false;
                foreach (EntityIDPointer<Room> room in m_departmentPersistentData.m_rooms)
                {
                    if (roomType.RoomDatabaseEntryRef.Entry == room.GetEntity().m_roomPersistentData.m_roomType && room.GetEntity().m_roomPersistentData.m_valid != RoomValidity.INACCESSIBLE
                        && room.GetEntity().m_roomPersistentData.m_valid != RoomValidity.MISSING_EQUIPMENT && room.GetEntity().m_roomPersistentData.m_valid != RoomValidity.OUTDOORS)
                    {
                        goodRoomFound = true;
                        break;
                    }
                }
                if (!goodRoomFound)
                {
                    m_departmentPersistentData.m_roomsValid = false;
                }
            }
        }

        /// <summary>
        /// Drops dead room pointers first, so the loops below can dereference every room.
        /// m_roomsValid is then rebuilt from the type's required and shared clinic room lists.
        /// </summary>
        public void ValidateRooms()
        {
            CheckBrokenRooms();

            m_departmentPersistentData.m_roomsValid = true;
            if (GetDepartmentType().RequiredRoomsClinic != null)
            {
                foreach (GameDBDepartmentRoomRequirement roomType in GetDepartmentType().RequiredRoomsClinic)
                {
                    CheckRoom(roomType);
                }
            }

            if (GetDepartmentType().SharedRoomsClinic != null)
            {
                foreach (GameDBDepartmentRoomRequirement roomType in GetDepartmentType().SharedRoomsClinic)
                {
                    CheckRoom(roomType);
                }
            }

            // The last pass clears a room reservation held by a janitor whose own current room is
            // a different room, which frees this room to be reserved again. Reservations held by
            // other characters are left alone.
            foreach (EntityIDPointer<Room> room in m_departmentPersistentData.m_rooms)
            {
                Room roomComp = room.GetEntity();
                if (roomComp.m_roomPersistentData.m_reservedByCharacter != null)
                {
                    if (roomComp.m_roomPersistentData.m_reservedByCharacter.GetEntity().GetComponent<BehaviorJanitor>() != null && roomComp.m_roomPersistentData.m_reservedByCharacter.GetEntity().GetComponent<BehaviorJanitor>().m_state.m_room != roomComp)
                    {
                        roomComp.m_roomPersistentData.m_reservedByCharacter.GetEntity().LogError("Janitor has abandoned a room!");//added logerror here as it's not supposed to happen - if that happens we need to know its state & location for debugging purposes 
                        roomComp.m_roomPersistentData.m_reservedByCharacter = null; //this will fix the issue on a per frame basis
                    }
                }
            }
        }

        public void CheckBrokenRooms()
        {
            // Index loop with RemoveAt: i advances only when the room stays, so the entry that
            // slides into slot i after a removal is still checked.
            for (int i = 0; i < m_departmentPersistentData.m_rooms.Count; )
            {
                if (m_departmentPersistentData.m_rooms[i].GetEntity() == null)
                {
                    LogError("Removed a broken room");
                    m_departmentPersistentData.m_rooms.RemoveAt(i);
                }
                else
                {
                    ++i;
                }
            }
        }

        /// <summary>
        /// Every outpatient counter is zeroed first and then rebuilt, so staff who left or moved
        /// since the last run stop counting. An employee counts only with both a home room and a
        /// work desk, and any shift other than DAY goes to the night counter.
        /// </summary>
        public void ValidateOutpatients()
        {
            m_departmentPersistentData.m_departmentValidity.m_outpatientDoctors = 0;
            m_departmentPersistentData.m_departmentValidity.m_outpatientDoctorsNight = 0;
            m_departmentPersistentData.m_departmentValidity.m_advancedDiagnosesClinicDay = 0;
            m_departmentPersistentData.m_departmentValidity.m_advancedDiagnosesClinicNight = 0;
            m_departmentPersistentData.m_departmentValidity.m_receptionists = 0;
            m_departmentPersistentData.m_departmentValidity.m_receptionistsNight = 0;
            m_departmentPersistentData.m_departmentValidity.m_outpatientSpecialists = 0;
            m_departmentPersistentData.m_departmentValidity.m_outpatientSpecialistsNight = 0;
            m_departmentPersistentData.m_departmentValidity.m_technologistCountDay = 0;
            m_departmentPersistentData.m_departmentValidity.m_technologistCountNight = 0;
            m_departmentPersistentData.m_departmentValidity.m_advancedBiochemistsCountDay = 0;
            m_departmentPersistentData.m_departmentValidity.m_advancedBiochemistsCountNight = 0;
            m_departmentPersistentData.m_departmentValidity.m_janitorDay = 0;
            m_departmentPersistentData.m_departmentValidity.m_janitorNight = 0;

            // The room flag starts true. The first required or shared room type that has MinCount
            // above 0 and no room that is OK or only missing staff turns it false. The break ends
            // only the current list; the other list is still scanned but cannot set the flag back.
            // Unlike CheckRoom, room types are looked up here by their database ID string.
            m_departmentPersistentData.m_departmentValidity.m_outpatientRooms = true;
            if (m_departmentPersistentData.m_departmentType.Entry.RequiredRoomsClinic != null)
            {
                foreach (GameDBDepartmentRoomRequirement roomType in m_departmentPersistentData.m_departmentType.Entry.RequiredRoomsClinic)
                {
                    if (roomType.MinCount > 0 && GetRoomCountWithEquipment(roomType.RoomDatabaseEntryRef.Entry.DatabaseID.ToString()) == 0)
                    {
                        m_departmentPersistentData.m_departmentValidity.m_outpatientRooms = false;
                        break;
                    }
                }
            }
            if (m_departmentPersistentData.m_departmentType.Entry.SharedRoomsClinic != null)
            {
                foreach (GameDBDepartmentRoomRequirement roomType in m_departmentPersistentData.m_departmentType.Entry.SharedRoomsClinic)
                {
                    if (roomType.MinCount > 0 && GetRoomCountWithEquipment(roomType.RoomDatabaseEntryRef.Entry.DatabaseID.ToString()) == 0)
                    {
                        m_departmentPersistentData.m_departmentValidity.m_outpatientRooms = false;
                        break;
                    }
                }
            }

            GameDBSkill SKILL_LAB_SPECIALIST_SPEC_BIOCHEMISTRY = Database.Instance.GetEntry<GameDBSkill>("SKILL_LAB_SPECIALIST_SPEC_BIOCHEMISTRY");
            // No-diagnoses types: when the lab qualification is radiology, each lab specialist
            // with a home room and desk counts as an outpatient specialist for that shift.
            // Otherwise each such specialist counts as a technologist, and those with the
            // biochemistry skill also count as advanced biochemists. Example: two day-shift
            // specialists, one a biochemist, give a technologist day count of 2 and an advanced
            // day count of 1.
            if (m_departmentPersistentData.m_departmentType.Entry.NoDiagnoses)
            {
                if (m_departmentPersistentData.m_departmentType.Entry.LabQualification.Entry == Database.Instance.GetEntry<GameDBSkill>("SKILL_LAB_SPECIALIST_SPEC_RADIOLOGY"))
                {
                    foreach (EntityIDPointer<Entity> labSpecialist in m_departmentPersistentData.m_labSpecialists)
                    {
                        EmployeeComponent employeeComp = labSpecialist.GetEntity().GetComponent<EmployeeComponent>();
                        if (employeeComp.m_state.m_homeRoom != null && employeeComp.m_state.m_workDesk != null)
                        {
                            if (employeeComp.m_state.m_shift == Shift.DAY)
                            {
                                ++m_departmentPersistentData.m_departmentValidity.m_outpatientSpecialists;
                            }
                            else
                            {
                                ++m_departmentPersistentData.m_departmentValidity.m_outpatientSpecialistsNight;
                            }
                        }
                    }
                }
                else
                {
                    foreach (EntityIDPointer<Entity> labSpecialist in m_departmentPersistentData.m_labSpecialists)
                    {
                        EmployeeComponent employeeComp = labSpecialist.GetEntity().GetComponent<EmployeeComponent>();
                        if (employeeComp.m_state.m_homeRoom != null && employeeComp.m_state.m_workDesk != null)
                        {
                            if (employeeComp.m_state.m_shift == Shift.DAY)
                            {
                                ++m_departmentPersistentData.m_departmentValidity.m_technologistCountDay;
                                if (employeeComp.HasSkill(SKILL_LAB_SPECIALIST_SPEC_BIOCHEMISTRY))
                                {
                                    ++m_departmentPersistentData.m_departmentValidity.m_advancedBiochemistsCountDay;
                                }
                            }
                            else
                            {
                                ++m_departmentPersistentData.m_departmentValidity.m_technologistCountNight;
                                if (employeeComp.HasSkill(SKILL_LAB_SPECIALIST_SPEC_BIOCHEMISTRY))
                                {
                                    ++m_departmentPersistentData.m_departmentValidity.m_advancedBiochemistsCountNight;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Regular departments count a doctor only if the doctor's home-room type accepts
                // outpatients. Doctors with the advanced diagnosis skill also raise that shift's
                // advanced-diagnosis counter. Lab specialists are then counted as technologists
                // and biochemists, as in the non-radiology branch above.
                GameDBSkill SKILL_DOC_SPEC_ADVANCED_DIAGNOSIS = Database.Instance.GetEntry<GameDBSkill>("SKILL_DOC_SPEC_ADVANCED_DIAGNOSIS");
                foreach (EntityIDPointer<Entity> doctor in m_departmentPersistentData.m_doctors)
                {
                    EmployeeComponent employeeComp = doctor.GetEntity().GetComponent<EmployeeComponent>();
                    if (employeeComp.m_state.m_homeRoom != null && employeeComp.m_state.m_homeRoom.GetEntity().m_roomPersistentData.m_roomType.Entry.AcceptsOutpatients && employeeComp.m_state.m_workDesk != null)
                    {
                        if (employeeComp.m_state.m_shift == Shift.DAY)
                        {
                            ++m_departmentPersistentData.m_departmentValidity.m_outpatientDoctors;
                            if (employeeComp.HasSkill(SKILL_DOC_SPEC_ADVANCED_DIAGNOSIS))
                            {
                                ++m_departmentPersistentData.m_departmentValidity.m_advancedDiagnosesClinicDay;
                            }
                        }
                        else
                        {
                            ++m_departmentPersistentData.m_departmentValidity.m_outpatientDoctorsNight;
                            if (employeeComp.HasSkill(SKILL_DOC_SPEC_ADVANCED_DIAGNOSIS))
                            {
                                ++m_departmentPersistentData.m_departmentValidity.m_advancedDiagnosesClinicNight;
                            }
                        }
                    }
                }

                foreach (EntityIDPointer<Entity> labSpecialist in m_departmentPersistentData.m_labSpecialists)
                {
                    EmployeeComponent employeeComp = labSpecialist.GetEntity().GetComponent<EmployeeComponent>();
                    if (employeeComp.m_state.m_homeRoom != null && employeeComp.m_state.m_workDesk != null)
                    {
                        if (employeeComp.m_state.m_shift == Shift.DAY)
                        {
                            ++m_departmentPersistentData.m_departmentValidity.m_technologistCountDay;
                            if (employeeComp.HasSkill(SKILL_LAB_SPECIALIST_SPEC_BIOCHEMISTRY))
                            {
                                ++m_departmentPersistentData.m_departmentValidity.m_advancedBiochemistsCountDay;
                            }
                        }
                        else
                        {
                            ++m_departmentPersistentData.m_departmentValidity.m_technologistCountNight;
                            if (employeeComp.HasSkill(SKILL_LAB_SPECIALIST_SPEC_BIOCHEMISTRY))
                            {
                                ++m_departmentPersistentData.m_departmentValidity.m_advancedBiochemistsCountNight;
                            }
                        }
                    }
                }
            }

            // Receptionists are nurses whose home room is a reception room, who have a desk, and
            // who have the receptionist skill, looked up by ID string in their skill set. They are
            // split by shift.
            GameDBRoomType RECEPTION_ROOM_TYPE = Database.Instance.GetEntry<GameDBRoomType>("ROOM_TYPE_RECEPTION");
            foreach (EntityIDPointer<Entity> nurse in m_departmentPersistentData.m_nurses)
            {
                EmployeeComponent employeeComp = nurse.GetEntity().GetComponent<EmployeeComponent>();
                if (employeeComp.m_state.m_homeRoom != null && employeeComp.m_state.m_homeRoom.GetEntity().m_roomPersistentData.m_roomType.Entry == RECEPTION_ROOM_TYPE && employeeComp.m_state.m_workDesk != null)
                {
                    if (employeeComp.m_state.m_skillSet.HasSkill("SKILL_NURSE_SPEC_RECEPTIONIST"))
                    {
                        if (employeeComp.m_state.m_shift == Shift.DAY)
                        {
                            ++m_departmentPersistentData.m_departmentValidity.m_receptionists;  
                        }  
                        else
                        {
                            ++m_departmentPersistentData.m_departmentValidity.m_receptionistsNight;
                        }
                    }
                }
            }

            // Janitors are counted from civilian employees whose home room is a cleaning closet
            // and who have a desk; no skill is required. They are split by shift.
            GameDBRoomType CLEANING_CLOSET_ROOM_TYPE = Database.Instance.GetEntry<GameDBRoomType>("ROOM_TYPE_CLEANING_CLOSET");
            foreach (EntityIDPointer<Entity> civilianEmployee in m_departmentPersistentData.m_civilianEmployees)
            {
                EmployeeComponent employeeComp = civilianEmployee.GetEntity().GetComponent<EmployeeComponent>();
                if (employeeComp.m_state.m_homeRoom != null && employeeComp.m_state.m_homeRoom.GetEntity().m_roomPersistentData.m_roomType.Entry == CLEANING_CLOSET_ROOM_TYPE && employeeComp.m_state.m_workDesk != null)
                {
                    if (employeeComp.m_state.m_shift == Shift.DAY)
                    {
                        ++m_departmentPersistentData.m_departmentValidity.m_janitorDay;
                    }
                    else
                    {
                        ++m_departmentPersistentData.m_departmentValidity.m_janitorNight;
                    }
                }
            }
        }

        /// <summary>
        /// Types without a first doctor specialization return before anything is written, so their
        /// inpatient fields keep whatever values they already had. Otherwise, the room flag is
        /// rebuilt through CheckHospitalizationRoom, and staff are tallied into locals. All counts
        /// are written back together at the end, followed by the derived staffing booleans.
        /// </summary>
        public void ValidateInpatients()
        {
            if (GetDepartmentType().FirstDoctorSpecialization == null)
                return;
            GameDBRoomType ON_CALL_ROOM_TYPE = Database.Instance.GetEntry<GameDBRoomType>("ROOM_TYPE_ON_CALL_ROOM");
            GameDBDepartment EMERGENCY_DEPARTMENT = Database.Instance.GetEntry<GameDBDepartment>("DPT_EMERGENCY");
            GameDBRoomType NURSES_STATION_ROOM_TYPE = Database.Instance.GetEntry<GameDBRoomType>("ROOM_TYPE_NURSES_STATION");

            m_departmentPersistentData.m_departmentValidity.m_inpatientRooms = true;
            if (GetDepartmentType().RequiredRoomsHospitalization != null)
            {
                foreach (GameDBDepartmentRoomRequirement roomType in GetDepartmentType().RequiredRoomsHospitalization)
                {
                    CheckHospitalizationRoom(roomType);
                }
            }

            if (GetDepartmentType().SharedRoomsHospitalization != null)
            {
                foreach (GameDBDepartmentRoomRequirement roomType in GetDepartmentType().SharedRoomsHospitalization)
                {
                    CheckHospitalizationRoom(roomType);
                }
            }

            int doctorsDay = 0;
            int doctorsNight = 0;
            int nursesDay = 0;
            int nursesNight = 0;
            int surgeonsDay = 0;
            int surgeonsNight = 0;
            int anestesiologistsDay = 0;
            int anestesiologistsNight = 0;
            int cardioTechDay = 0;
            int cardioTechNight = 0;
            int usgTechDay = 0;
            int usgTechNight = 0;
            int neuroTechDay = 0;
            int neuroTechNight = 0;
            int surgeryAssistsDay = 0;
            int surgeryAssistsNight = 0;
            int advancedDiagnosesDay = 0;
            int advancedDiagnosesNight = 0;
            int specialistNursesDay = 0;
            int specialistNursesNight = 0;
            int surgeryNursesDay = 0;
            int surgeryNursesNight = 0;

            GameDBEmployeeRole surgeryRole = Database.Instance.GetEntry<GameDBEmployeeRole>("EMPL_ROLE_SURGERY");
            GameDBEmployeeRole anesthesiologyRole = Database.Instance.GetEntry<GameDBEmployeeRole>("EMPL_ROLE_SURGERY_ANESTHESIOLOGY");
            GameDBEmployeeRole surgeryAssistRole = Database.Instance.GetEntry<GameDBEmployeeRole>("EMPL_ROLE_SURGERY_ASSIST");
            GameDBSkill SKILL_DOC_SPEC_ADVANCED_DIAGNOSIS = Database.Instance.GetEntry<GameDBSkill>("SKILL_DOC_SPEC_ADVANCED_DIAGNOSIS");
            GameDBSkill SKILL_DOC_SPEC_ANESTHESIOLOGY = Database.Instance.GetEntry<GameDBSkill>("SKILL_DOC_SPEC_ANESTHESIOLOGY");
            GameDBSkill SKILL_NURSE_SPEC_CLINICAL_SPECIALIST = Database.Instance.GetEntry<GameDBSkill>("SKILL_NURSE_SPEC_CLINICAL_SPECIALIST");
            
            // A doctor counts only when not fired, working from an on-call room with a desk, and
            // holding the department's first specialization. A type whose MinDoctorLevel is 1
            // drops the specialization requirement.
            foreach (EntityIDPointer<Entity> doctor in m_departmentPersistentData.m_doctors)
            {
                EmployeeComponent employeeComp = doctor.GetEntity().GetComponent<EmployeeComponent>();
                if (!employeeComp.IsFired() && employeeComp.m_state.m_homeRoom != null && employeeComp.m_state.m_homeRoom.GetEntity().m_roomPersistentData.m_roomType == ON_CALL_ROOM_TYPE && employeeComp.m_state.m_workDesk != null)
                {
                    if (employeeComp.HasSkill(m_departmentPersistentData.m_departmentType.Entry.FirstDoctorSpecialization) || m_departmentPersistentData.m_departmentType.Entry.MinDoctorLevel == 1)
                    {
                        if (employeeComp.m_state.m_shift == Shift.DAY)
                        {
                            ++doctorsDay;
                            // A surgeon must have the type's surgery specialization skill and the
                            // surgery role, and is only counted when the type defines a surgery
                            // specialization. This count is independent of the anesthesiologist
                            // and assistant tests below.
                            if (GetDepartmentType().SurgerySpecialization != null && employeeComp.HasSkill(GetDepartmentType().SurgerySpecialization.Entry) && employeeComp.HasRole(surgeryRole))
                            {
                                ++surgeonsDay;
                            }
                            // The anesthesiologist and surgery-assistant tests form an if/else-if
                            // pair, so a doctor counted as anesthesiologist is never also counted
                            // as assistant. In the emergency department, the anesthesiology skill
                            // alone counts, without the role or a surgery specialization on the
                            // type.
                            if ((GetDepartmentType().SurgerySpecialization != null && employeeComp.HasSkill(SKILL_DOC_SPEC_ANESTHESIOLOGY) && employeeComp.HasRole(anesthesiologyRole)) ||
                                ((this.GetDepartmentType() == EMERGENCY_DEPARTMENT && employeeComp.m_state.m_homeRoom.GetEntity().m_roomPersistentData.m_roomType == ON_CALL_ROOM_TYPE) && employeeComp.HasSkill(SKILL_DOC_SPEC_ANESTHESIOLOGY)))
                            {
                                ++anestesiologistsDay;
                            } else if (GetDepartmentType().SurgerySpecialization != null && employeeComp.HasSkill(m_departmentPersistentData.m_departmentType.Entry.FirstDoctorSpecialization) && employeeComp.HasRole(surgeryAssistRole))
                            {
                                ++surgeryAssistsDay;
                            }
                            // The advanced diagnosis skill is counted for any qualifying doctor,
                            // whatever roles the doctor holds.
                            if (employeeComp.HasSkill(SKILL_DOC_SPEC_ADVANCED_DIAGNOSIS))
                            {
                                ++advancedDiagnosesDay;
                            }
                        }
                        else
                        {
                            // Night-shift doctors go through the same surgeon, anesthesiologist,
                            // assistant and advanced-diagnosis tests, feeding the night counters.
                            ++doctorsNight;
                            if (GetDepartmentType().SurgerySpecialization != null && employeeComp.HasSkill(GetDepartmentType().SurgerySpecialization.Entry) && employeeComp.HasRole(surgeryRole))
                            {
                                ++surgeonsNight;
                            }
                            if ((GetDepartmentType().SurgerySpecialization != null && employeeComp.HasSkill(Database.Instance.GetEntry<GameDBSkill>("SKILL_DOC_SPEC_ANESTHESIOLOGY")) && employeeComp.HasRole(anesthesiologyRole))
                                || ((this.GetDepartmentType() == EMERGENCY_DEPARTMENT &&
                                employeeComp.m_state.m_homeRoom.GetEntity().m_roomPersistentData.m_roomType == ON_CALL_ROOM_TYPE && employeeComp.HasSkill(SKILL_DOC_SPEC_ANESTHESIOLOGY))))
                            {
                                ++anestesiologistsNight;
                            }
                            else if (GetDepartmentType().SurgerySpecialization != null && employeeComp.HasSkill(m_departmentPersistentData.m_departmentType.Entry.FirstDoctorSpecialization) && employeeComp.HasRole(surgeryAssistRole))
                            {
                                ++surgeryAssistsNight;
                            }
                            if (employeeComp.HasSkill(SKILL_DOC_SPEC_ADVANCED_DIAGNOSIS))
                            {
                                ++advancedDiagnosesNight;
                            }
                        }
                    }
                }
            }

            // Nurses count when not fired, working from a nurses station with a desk. A surgery
            // nurse also needs the medical-surgery skill, the surgery-nurse role, and a type with
            // a surgery specialization. The clinical specialist skill is counted for any counted
            // nurse.
            GameDBEmployeeRole surgeryNurseRole = Database.Instance.GetEntry<GameDBEmployeeRole>("EMPL_ROLE_SURGERY_NURSE");
            foreach (EntityIDPointer<Entity> nurse in m_departmentPersistentData.m_nurses)
            {
                EmployeeComponent employeeComp = nurse.GetEntity().GetComponent<EmployeeComponent>();
                if (!employeeComp.IsFired() && employeeComp.m_state.m_homeRoom != null && employeeComp.m_state.m_homeRoom.GetEntity().m_roomPersistentData.m_roomType == NURSES_STATION_ROOM_TYPE && employeeComp.m_state.m_workDesk != null)
                {
                    if (employeeComp.m_state.m_shift == Shift.DAY)
                    {
                        ++nursesDay;
                        if (GetDepartmentType().SurgerySpecialization != null && employeeComp.HasSkill(Database.Instance.GetEntry<GameDBSkill>("SKILL_NURSE_SPEC_MEDICAL_SURGERY")) && employeeComp.HasRole(surgeryNurseRole))
                        {
                            ++surgeryNursesDay;
                        }
                        if (employeeComp.HasSkill(SKILL_NURSE_SPEC_CLINICAL_SPECIALIST))
                        {
                            ++specialistNursesDay;
                        }
                    }
                    else
                    {
                        ++nursesNight;
                        if (GetDepartmentType().SurgerySpecialization != null && employeeComp.HasSkill(Database.Instance.GetEntry<GameDBSkill>("SKILL_NURSE_SPEC_MEDICAL_SURGERY")) && employeeComp.HasRole(surgeryNurseRole))
                        {
                            ++surgeryNursesNight;
                        }
                        if (employeeComp.HasSkill(SKILL_NURSE_SPEC_CLINICAL_SPECIALIST))
                        {
                            ++specialistNursesNight;
                        }
                    }
                }
            }

            // Lab specialists need no particular home-room type to pass the first check, but they
            // are tallied only when the type has a surgery specialization. Each unit tag and skill
            // pair is tested separately, so a specialist whose room carries two unit tags and who
            // has both matching skills adds to both counters.
            foreach (EntityIDPointer<Entity> labSpecialist in m_departmentPersistentData.m_labSpecialists)
            {
                EmployeeComponent employeeComp = labSpecialist.GetEntity().GetComponent<EmployeeComponent>();
                if (!employeeComp.IsFired() && employeeComp.m_state.m_homeRoom != null && employeeComp.m_state.m_workDesk != null)
                {
                    if (employeeComp.m_state.m_shift == Shift.DAY)
                    {
                        if (GetDepartmentType().SurgerySpecialization != null)
                        {
                            if (employeeComp.m_state.m_homeRoom.GetEntity().m_roomPersistentData.m_roomType.Entry.HasTag("cardio_unit") && employeeComp.HasSkill(Database.Instance.GetEntry<GameDBSkill>("SKILL_LAB_SPECIALIST_SPEC_CARDIOLOGY")))
                            {
                                ++cardioTechDay;
                            }
                            if (employeeComp.m_state.m_homeRoom.GetEntity().m_roomPersistentData.m_roomType.Entry.HasTag("sonography_unit") && employeeComp.HasSkill(Database.Instance.GetEntry<GameDBSkill>("SKILL_LAB_SPECIALIST_SPEC_USG")))
                            {
                                ++usgTechDay;
                            }
                            if (employeeComp.m_state.m_homeRoom.GetEntity().m_roomPersistentData.m_roomType.Entry.HasTag("neurology_unit") && employeeComp.HasSkill(Database.Instance.GetEntry<GameDBSkill>("SKILL_LAB_SPECIALIST_SPEC_NEUROLOGY")))
                            {
                                ++neuroTechDay;
                            }
                        }
                    }
                    else
                    {
                        if (GetDepartmentType().SurgerySpecialization != null)
                        {
                            if (employeeComp.m_state.m_homeRoom.GetEntity().m_roomPersistentData.m_roomType.Entry.HasTag("cardio_unit") && employeeComp.HasSkill(Database.Instance.GetEntry<GameDBSkill>("SKILL_LAB_SPECIALIST_SPEC_CARDIOLOGY")))
                            {
                                ++cardioTechNight;
                            }
                            if (employeeComp.m_state.m_homeRoom.GetEntity().m_roomPersistentData.m_roomType.Entry.HasTag("sonography_unit") && employeeComp.HasSkill(Database.Instance.GetEntry<GameDBSkill>("SKILL_LAB_SPECIALIST_SPEC_USG")))
                            {
                                ++usgTechNight;
                            }
                            if (employeeComp.m_state.m_homeRoom.GetEntity().m_roomPersistentData.m_roomType.Entry.HasTag("neurology_unit") && employeeComp.HasSkill(Database.Instance.GetEntry<GameDBSkill>("SKILL_LAB_SPECIALIST_SPEC_NEUROLOGY")))
                            {
                                ++neuroTechNight;
                            }
                        }
                    }
                }
            }


            // All tallies are written to the validity record together, replacing the previous
            // values, including zeros.
            m_departmentPersistentData.m_departmentValidity.m_surgeonsDay = surgeonsDay;
            m_departmentPersistentData.m_departmentValidity.m_surgeonAssistCountDay = surgeryAssistsDay;
            m_departmentPersistentData.m_departmentValidity.m_surgeonsNight = surgeonsNight;
            m_departmentPersistentData.m_departmentValidity.m_surgeonAssistCountNight = surgeryAssistsNight;
            m_departmentPersistentData.m_departmentValidity.m_cardioTechnologistCountDay = cardioTechDay;
            m_departmentPersistentData.m_departmentValidity.m_cardioTechnologistCountNight = cardioTechNight;
            m_departmentPersistentData.m_departmentValidity.m_usgTechnologistCountDay = usgTechDay;
            m_departmentPersistentData.m_departmentValidity.m_usgTechnologistCountNight = usgTechNight;
            m_departmentPersistentData.m_departmentValidity.m_neuroTechnologistCountDay = neuroTechDay;
            m_departmentPersistentData.m_departmentValidity.m_neuroTechnologistCountNight = neuroTechNight;
            m_departmentPersistentData.m_departmentValidity.m_anesthesiologistsDay = anestesiologistsDay;
            m_departmentPersistentData.m_departmentValidity.m_anesthesiologistsNight = anestesiologistsNight;
            m_departmentPersistentData.m_departmentValidity.m_advancedDiagnosesDay = advancedDiagnosesDay;
            m_departmentPersistentData.m_departmentValidity.m_advancedDiagnosesNight = advancedDiagnosesNight;
            m_departmentPersistentData.m_departmentValidity.m_specialistNursesDay = specialistNursesDay;
            m_departmentPersistentData.m_departmentValidity.m_specialistNursesNight = specialistNursesNight;
            m_departmentPersistentData.m_departmentValidity.m_surgeryNursesDay = surgeryNursesDay;
            m_departmentPersistentData.m_departmentValidity.m_surgeryNursesNight = surgeryNursesNight;
            // The stretcher count is recomputed from the map on every validation by counting this
            // department's objects tagged for patient stretchers.
            m_departmentPersistentData.m_departmentValidity.m_inpatientStretcherCount = MapScriptInterface.Instance.CountObjectsWithTag(this, "stretcher_patient");
            m_departmentPersistentData.m_departmentValidity.m_inpatientDoctorsDay = doctorsDay;
            m_departmentPersistentData.m_departmentValidity.m_inpatientNursesDay = nursesDay;
            m_departmentPersistentData.m_departmentValidity.m_inpatientDoctorsNight = doctorsNight;
            m_departmentPersistentData.m_departmentValidity.m_inpatientNursesNight = nursesNight;

            // Day surgery staffing needs at least one surgeon, one assistant and one
            // anesthesiologist, the type's minimum number of day surgery nurses, and at least 3
            // day inpatient nurses. The night rule needs only one surgery nurse. Example: 1
            // surgeon, 1 assistant, 1 anesthesiologist, 1 surgery nurse (type minimum 1) and 2 day
            // nurses gives false, because fewer than 3 day nurses are counted.
            m_departmentPersistentData.m_departmentValidity.m_surgeryStaff = m_departmentPersistentData.m_departmentValidity.m_surgeonsDay >= 1 &&
                m_departmentPersistentData.m_departmentValidity.m_surgeonAssistCountDay >= 1 &&
                m_departmentPersistentData.m_departmentValidity.m_anesthesiologistsDay >= 1 &&
                m_departmentPersistentData.m_departmentValidity.m_surgeryNursesDay >= m_departmentPersistentData.m_departmentType.Entry.MinSurgeryNurseDay
                && m_departmentPersistentData.m_departmentValidity.m_inpatientNursesDay >= 3;
            m_departmentPersistentData.m_departmentValidity.m_surgeryStaffNight = m_departmentPersistentData.m_departmentValidity.m_surgeonsNight >= 1 &&
                m_departmentPersistentData.m_departmentValidity.m_surgeonAssistCountNight >= 1 &&
                m_departmentPersistentData.m_departmentValidity.m_anesthesiologistsNight >= 1 &&
                m_departmentPersistentData.m_departmentValidity.m_surgeryNursesNight >= 1
                && m_departmentPersistentData.m_departmentValidity.m_inpatientNursesNight >= 3;

            // Emergency and ICU need only one doctor and one nurse per shift. Other departments
            // need 3 day nurses. Example: 1 day doctor, 1 night doctor, 2 day nurses and 1 night
            // nurse make every staff flag true in the emergency department. Elsewhere,
            // m_inpatientStaff and m_inpatientStaffDay are false and only m_inpatientStaffNight is
            // true.
            GameDBDepartment ICU_DEPARTMENT = Database.Instance.GetEntry<GameDBDepartment>("DPT_ICU");
            if (m_departmentPersistentData.m_departmentType.Entry == EMERGENCY_DEPARTMENT || m_departmentPersistentData.m_departmentType.Entry == ICU_DEPARTMENT) {
                m_departmentPersistentData.m_departmentValidity.m_inpatientStaff = m_departmentPersistentData.m_departmentValidity.m_inpatientDoctorsDay >= 1 && m_departmentPersistentData.m_departmentValidity.m_inpatientDoctorsNight >= 1
                    && m_departmentPersistentData.m_departmentValidity.m_inpatientNursesDay >= 1 && m_departmentPersistentData.m_departmentValidity.m_inpatientNursesNight >= 1;
                m_departmentPersistentData.m_departmentValidity.m_inpatientStaffDay = m_departmentPersistentData.m_departmentValidity.m_inpatientDoctorsDay >= 1 && m_departmentPersistentData.m_departmentValidity.m_inpatientNursesDay >= 1;
                m_departmentPersistentData.m_departmentValidity.m_inpatientStaffNight = m_departmentPersistentData.m_departmentValidity.m_inpatientDoctorsNight >= 1 && m_departmentPersistentData.m_departmentValidity.m_inpatientNursesNight >= 1;
            } else {
                m_departmentPersistentData.m_departmentValidity.m_inpatientStaff = m_departmentPersistentData.m_departmentValidity.m_inpatientDoctorsDay >= 1 && m_departmentPersistentData.m_departmentValidity.m_inpatientDoctorsNight >= 1
                    && m_departmentPersistentData.m_departmentValidity.m_inpatientNursesDay >= 3 && m_departmentPersistentData.m_departmentValidity.m_inpatientNursesNight >= 1;
                m_departmentPersistentData.m_departmentValidity.m_inpatientStaffDay = m_departmentPersistentData.m_departmentValidity.m_inpatientDoctorsDay >= 1 && m_departmentPersistentData.m_departmentValidity.m_inpatientNursesDay >= 3;
                m_departmentPersistentData.m_departmentValidity.m_inpatientStaffNight = m_departmentPersistentData.m_departmentValidity.m_inpatientDoctorsNight >= 1 && m_departmentPersistentData.m_departmentValidity.m_inpatientNursesNight >= 1;
            }
        }

        /// <summary>
        /// Uses the same room acceptance rule as CheckRoom, but lowers m_inpatientRooms instead of
        /// m_roomsValid. ValidateInpatients sets the flag to true before calling it.
        /// </summary>
        private void CheckHospitalizationRoom(GameDBDepartmentRoomRequirement roomType)
        {
            if (roomType.MinCount > 0)
            {
                bool goodRoomFound = false;
                foreach (EntityIDPointer<Room> room in m_departmentPersistentData.m_rooms)
                {
                    if (roomType.RoomDatabaseEntryRef.Entry == room.GetEntity().m_roomPersistentData.m_roomType && room.GetEntity().m_roomPersistentData.m_valid != RoomValidity.INACCESSIBLE && room.GetEntity().m_roomPersistentData.m_valid != RoomValidity.MISSING_EQUIPMENT && room.GetEntity().m_roomPersistentData.m_valid != RoomValidity.OUTDOORS)
                    {
                        goodRoomFound = true;
                        break;
                    }
                }
                if (!goodRoomFound)
                {
                    m_departmentPersistentData.m_departmentValidity.m_inpatientRooms = false;
                }
            }
        }

        /// <summary>
        /// Returns true on the first live patient who is untreated, is in none of the excluded
        /// leaving or inactive states, and is not hospitalized. Returns false when there is no such
        /// patient or the list is empty.
        /// </summary>
        public bool HasAnyWaitingPatients()
        {
            foreach (EntityIDPointer<Entity> patient in m_departmentPersistentData.m_patients)
            {
                if (patient.GetEntity() != null)
                {
                    BehaviorPatient behaviorPatient = patient.GetEntity().GetComponent<BehaviorPatient>();
                    if (!behaviorPatient.HasBeenTreated() &&
                         behaviorPatient.m_state.m_patientState != PatientState.SpawnedFromDisabledInsurance &&
                        behaviorPatient.m_state.m_patientState != PatientState.DEPRECATED_KEEP_FOR_COMPATIBILITY && behaviorPatient.m_state.m_patientState != PatientState.Leaving && behaviorPatient.m_state.m_patientState != PatientState.Left)
                    {
                        HospitalizationComponent hospitalizationComponent = patient.GetEntity().GetComponent<HospitalizationComponent>();
                        if (!hospitalizationComponent.IsHospitalized())
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Rebuilds the cached flags read by the HasAny* getters. Most flags are cleared here;
        /// m_surgeryScheduledCACHED is cleared just before the ICU pass that first sets it. The
        /// flags are then set from three passes: this department's hospitalized patients, the ICU
        /// department's patients, and this department's planned surgeries.
        /// </summary>
        public void UpdateCodes()
        {
            m_criticalPatientsCACHED = false;
            m_hopitalizedWithScheduledProceduresCACHED = false;
            m_criticalSurgeryCACHED = false;
            m_criticalTraumaPatientsCACHED = false;
            m_criticalObservationPatientsCACHED = false;

            GameDBTreatment TRT_HOSPITALIZATION_TRAUMA = Database.Instance.GetEntry<GameDBTreatment>("TRT_HOSPITALIZATION_TRAUMA");
            GameDBTreatment TRT_HOSPITALIZATION_OBSERVATION = Database.Instance.GetEntry<GameDBTreatment>("TRT_HOSPITALIZATION_OBSERVATION");
            GameDBDepartment EMERGENCY_DEPT = Database.Instance.GetEntry<GameDBDepartment>("DPT_EMERGENCY");

            GameDBEmployeeRole EMPL_ROLE_SURGERY = Database.Instance.GetEntry<GameDBEmployeeRole>("EMPL_ROLE_SURGERY");
            GameDBEmployeeRole EMPL_ROLE_EXM_TRT = Database.Instance.GetEntry<GameDBEmployeeRole>("EMPL_ROLE_EXM_TRT");

            // Only the emergency department counts doctors. The tally covers doctors in the
            // needs-fulfilling or compatibility state who hold the surgery role or the
            // examination-and-treatment role. For any other department both counts stay 0, so the
            // trauma and observation flags below depend only on the patients.
            int numHospitalSurgeons = 0;
            int numHospitalExams = 0;
            if (GetDepartmentType() == EMERGENCY_DEPT)
            {
                foreach (EntityIDPointer<Entity> doctor in m_departmentPersistentData.m_doctors)
                {
                    Entity doctorEnt = doctor.GetEntity();
                    if (doctorEnt != null && (doctorEnt.GetComponent<BehaviorDoctor>().m_state.m_doctorState == DoctorState._DEPRECATED_KEEP_FOR_COMPATIBILITY || doctorEnt.GetComponent<BehaviorDoctor>().m_state.m_doctorState == DoctorState.FulfilingNeeds))
                    {
                        if (doctorEnt.GetComponent<EmployeeComponent>().HasRole(EMPL_ROLE_SURGERY))
                        {
                            ++numHospitalSurgeons;
                        }
                    }
                    if (doctorEnt != null && (doctorEnt.GetComponent<BehaviorDoctor>().m_state.m_doctorState == DoctorState._DEPRECATED_KEEP_FOR_COMPATIBILITY || doctorEnt.GetComponent<BehaviorDoctor>().m_state.m_doctorState == DoctorState.FulfilingNeeds))
                    {
                        if (doctorEnt.GetComponent<EmployeeComponent>().HasRole(EMPL_ROLE_EXM_TRT))
                        {
                            ++numHospitalExams;
                        }
                    }
                }
            }

            foreach (EntityIDPointer<Entity> patient in m_departmentPersistentData.m_patients)
            {
                if (patient.GetEntity() != null)
                {
                    ProcedureComponent procedureComponent = patient.GetEntity().GetComponent<ProcedureComponent>();
                    BehaviorPatient behaviorPatient = patient.GetEntity().GetComponent<BehaviorPatient>();
                    HospitalizationComponent hospitalizationComponent = patient.GetEntity().GetComponent<HospitalizationComponent>();

                    // Only hospitalized patients are examined in this pass; outpatients are
                    // ignored.
                    if (hospitalizationComponent.IsHospitalized())
                    {
                        // A patient with planned examinations or treatments, who is not already
                        // being examined, treated or transported to one, sets the
                        // scheduled-procedures flag.
                        if (procedureComponent.m_state.m_procedureQueue.m_plannedExaminationStates.Count > 0 || procedureComponent.m_state.m_procedureQueue.m_plannedTreatmentStates.Count > 0)
                        {
                            if (hospitalizationComponent.m_state.m_hospitalizationState != HospitalizationState.BeingExamined
                                && hospitalizationComponent.m_state.m_hospitalizationState != HospitalizationState.BeingTreated
                                && hospitalizationComponent.m_state.m_hospitalizationState != HospitalizationState.BeingTransportedToExamination
                                && hospitalizationComponent.m_state.m_hospitalizationState != HospitalizationState.BeingTransportedToTreatment)
                            {
                                m_hopitalizedWithScheduledProceduresCACHED = true;
                            }
                        }

                        // A patient waiting for stabilization, collapsing in bed, or on trauma
                        // hospitalization with a critical hidden symptom marks the department
                        // critical. With no counted surgeons or examiners, the trauma or
                        // observation flag is set too. The break then ends the whole loop, so
                        // later patients never reach the scheduled-procedures check.
                        if (hospitalizationComponent.m_state.m_hospitalizationState == HospitalizationState.WaitingForStabilization ||
                            hospitalizationComponent.m_state.m_hospitalizationState == HospitalizationState.CollapsingInBed ||
                            (hospitalizationComponent.m_state.m_hospitalizationTreatment.Entry == TRT_HOSPITALIZATION_TRAUMA && behaviorPatient.m_state.m_medicalCondition.HasCriticalHiddenSymptom()))
                        {
                            m_criticalPatientsCACHED = true;
                            if (hospitalizationComponent.m_state.m_hospitalizationTreatment.Entry == TRT_HOSPITALIZATION_TRAUMA && numHospitalSurgeons == 0)
                            {
                                m_criticalTraumaPatientsCACHED = true;
                            }
                            if (hospitalizationComponent.m_state.m_hospitalizationTreatment.Entry == TRT_HOSPITALIZATION_OBSERVATION && numHospitalExams == 0)
                            {
                                m_criticalObservationPatientsCACHED = true;
                            }
                            break;
                        }
                        else
                        {
                            // Patients whose worst known hazard is below High are
                            // not critical, and neither are patients who are already treated or
                            // still waiting for a bed.
                            if (behaviorPatient.HasBeenTreated() || behaviorPatient.m_state.m_medicalCondition.GetWorstKnownHazard(patient.GetEntity().GetComponent<ProcedureComponent>().m_state.m_procedureQueue) < SymptomHazard.High ||
                                hospitalizationComponent.m_state.m_hospitalizationState == HospitalizationState.WaitingForBed)
                            {
                                continue;
                            }
                            else if (hospitalizationComponent.m_state.m_hospitalizationState == HospitalizationState.WaitingForTransport || hospitalizationComponent.m_state.m_hospitalizationState == HospitalizationState.TransportedAway || behaviorPatient.m_state.m_patientState == PatientState.Left)
                            {
                                continue;
                            }
                            // A patient who reaches this line is critical. For trauma and
                            // observation patients, the extra flags are skipped when the queue
                            // holds only lab procedures, or holds only examinations that all name
                            // a detached department. Otherwise, the trauma flag is set when no
                            // surgeons were counted, or failing that the observation flag when no
                            // examiners were counted.
                            m_criticalPatientsCACHED = true;
                            if (hospitalizationComponent.m_state.m_hospitalizationTreatment.Entry == TRT_HOSPITALIZATION_TRAUMA || hospitalizationComponent.m_state.m_hospitalizationTreatment.Entry == TRT_HOSPITALIZATION_OBSERVATION)
                            {
                                if (procedureComponent.m_state.m_procedureQueue.m_plannedExaminationStates.Count == 0 && procedureComponent.m_state.m_procedureQueue.m_plannedTreatmentStates.Count == 0 && procedureComponent.m_state.m_procedureQueue.m_labProcedures.Count > 0)
                                {
                                    continue;
                                }
                                else if (procedureComponent.m_state.m_procedureQueue.m_plannedExaminationStates.Count > 0 && procedureComponent.m_state.m_procedureQueue.m_plannedTreatmentStates.Count == 0)
                                {
                                    bool allExaminationDetached = true;
                                    foreach (PlannedExaminationState examination in procedureComponent.m_state.m_procedureQueue.m_plannedExaminationStates)
                                    {
                                        if (examination.m_examination.Entry.Procedure.DetachedDepartmentRef == null)
                                        {
                                            allExaminationDetached = false;
                                            break;
                                        }
                                    }
                                    if (allExaminationDetached)
                                    {
                                        continue;
                                    }
                                }
                                if (hospitalizationComponent.m_state.m_hospitalizationTreatment.Entry == TRT_HOSPITALIZATION_TRAUMA && numHospitalSurgeons == 0)
                                {
                                    m_criticalTraumaPatientsCACHED = true;
                                }
                                else if (hospitalizationComponent.m_state.m_hospitalizationTreatment.Entry == TRT_HOSPITALIZATION_OBSERVATION && numHospitalExams == 0)
                                {
                                    m_criticalObservationPatientsCACHED = true;
                                }
                            }
                        }
                    }
                }
            }

            // The ICU department's patients can raise this department's flags. A high-hazard
            // patient whose treatment is surgery and whose diagnosed condition belongs to this
            // department type marks the department critical and schedules surgery. Patients who
            // have left or were sent away are skipped. No ICU department leaves
            // m_surgeryScheduledCACHED false at this point.
            Department icuDepartment = MapScriptInterface.Instance.GetDepartmentOfType(Database.Instance.GetEntry<GameDBDepartment>("DPT_ICU"));
            m_surgeryScheduledCACHED = false;
            if (icuDepartment != null)
            {
                foreach (EntityIDPointer<Entity> patient in icuDepartment.m_departmentPersistentData.m_patients)
                {
                    if (patient.GetEntity().GetComponent<BehaviorPatient>().m_state.m_patientState == PatientState.Left || patient.GetEntity().GetComponent<BehaviorPatient>().m_state.m_sentAway)
                    {
                        continue;
                    }

                    MedicalCondition diagnosedMedicalCondition = patient.GetEntity().GetComponent<BehaviorPatient>().m_state.m_medicalCondition;
                    GameDBTreatment diagnosedTreatment = diagnosedMedicalCondition.GetTreatment();
                    if (patient.GetEntity().GetComponent<BehaviorPatient>().GetWorstKnownHazard() == SymptomHazard.High && diagnosedTreatment != null && diagnosedTreatment.TreatmentType == TreatmentType.SURGERY && diagnosedMedicalCondition.m_diagnosedMedicalCondition != null && diagnosedMedicalCondition.m_diagnosedMedicalCondition.Entry.DepartmentRef.Entry == m_departmentPersistentData.m_departmentType.Entry)
                    {
                        m_criticalPatientsCACHED = true;
                        m_surgeryScheduledCACHED = true;
                    }

                    // A planned critical surgery for a condition belonging to this department sets
                    // the critical-surgery flag, independently of the hazard test above.
                    if (patient.GetEntity().GetComponent<BehaviorPatient>().HasCriticalSurgeryPlanned() && diagnosedMedicalCondition.m_diagnosedMedicalCondition != null && diagnosedMedicalCondition.m_diagnosedMedicalCondition.Entry.DepartmentRef.Entry == m_departmentPersistentData.m_departmentType.Entry)
                    {
                        m_criticalSurgeryCACHED = true;
                    }
                }
            }

            // The long-wait threshold is a tweakable value in in-game hours, converted to
            // real-time seconds because treatment wait times are compared in those units.
            float waitTimeS = DayTime.Instance.IngameTimeHoursToRealTimeSeconds(Database.Instance.GetEntry<GameDBTweakableFloat>("TWEAKABLE_LONG_WAIT_SURGERY_HOURS").Value);
            foreach (EntityIDPointer<Entity> patient in m_departmentPersistentData.m_patients)
            {
                if (patient.GetEntity() != null)
                {
                    ProcedureComponent procedureComponent = patient.GetEntity().GetComponent<ProcedureComponent>();
                    // Only the first planned treatment is checked. Patients with none, or whose
                    // first treatment is not surgery, are skipped.
                    if (procedureComponent.m_state.m_procedureQueue.m_plannedTreatmentStates.Count == 0)
                    {
                        continue;
                    }
                    else if (procedureComponent.m_state.m_procedureQueue.m_plannedTreatmentStates[0].m_treatment.Entry.TreatmentType != TreatmentType.SURGERY)
                    {
                        continue;
                    }

                    // Surgery counts as waiting once its wait time exceeds the threshold, or at
                    // once when it was skipped. Example: a threshold of 120 seconds and a wait of
                    // 150 seconds sets the flag.
                    if (procedureComponent.m_state.m_procedureQueue.m_plannedTreatmentStates[0].m_waitTime > waitTimeS || procedureComponent.m_state.m_procedureQueue.m_plannedTreatmentStates[0].m_skipped)
                    {
                        m_surgeryScheduledCACHED = true;
                    }
                    if (patient.GetEntity().GetComponent<BehaviorPatient>().HasCriticalSurgeryPlanned())
                    {
                        m_criticalSurgeryCACHED = true;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the value from the last UpdateCodes run; it does not rescan patients.
        /// </summary>
        public bool HasWaitingSurgery()
        {
            return m_surgeryScheduledCACHED;
        }

        /// <summary>
        /// Cached by UpdateCodes; critical patients can come from this department or from ICU
        /// patients with this department's diagnosis.
        /// </summary>
        public bool HasAnyCriticalPatients()
        {
            return m_criticalPatientsCACHED;
        }

        public bool HasAnyCriticalTraumaPatients()
        {
            return m_criticalTraumaPatientsCACHED;
        }

        public bool HasAnyCriticalObservationPatients()
        {
            return m_criticalObservationPatientsCACHED;
        }

        public bool HasAnyCriticalSurgeryScheduled()
        {
            return m_criticalSurgeryCACHED;
        }

        public bool HasAnyHospitalizedPatientsWithScheduledProcedures()
        {
            return m_hopitalizedWithScheduledProceduresCACHED;
        }

        /// <summary>
        /// Counts live patients in one of five waiting or wandering states. This differs from
        /// UpdateWaitingPatientsCount, which asks each patient whether it is in a waiting room.
        /// </summary>
        public int GetWaitingPatientCount()
        {
            int waitingCount = 0;
            foreach (EntityIDPointer<Entity> patient in m_departmentPersistentData.m_patients)
            {
                if (patient.GetEntity() != null)
                {
                    BehaviorPatient behaviorPatient = patient.GetEntity().GetComponent<BehaviorPatient>();
                    if (behaviorPatient.m_state.m_patientState == PatientState.WaitingGoingToChair || behaviorPatient.m_state.m_patientState == PatientState.WaitingSitting ||
                        behaviorPatient.m_state.m_patientState == PatientState.WaitingBeingCalled || behaviorPatient.m_state.m_patientState == PatientState.Wandering ||
                        behaviorPatient.m_state.m_patientState == PatientState.WaitingStandingIdle)
                    {
                        ++waitingCount;
                    }
                }
            }
            return waitingCount;
        }

        /// <summary>
        /// Counts patients already under hospitalization, and also patients who only have a
        /// hospitalization treatment requested, so the total can include patients not yet admitted.
        /// </summary>
        public int GetHospitalizedPatientCount()
        {
            int hospitalizedCount = 0;
            foreach (EntityIDPointer<Entity> patient in m_departmentPersistentData.m_patients)
            {
                if (patient.GetEntity() != null)
                {
                    BehaviorPatient behaviorPatient = patient.GetEntity().GetComponent<BehaviorPatient>();
                    if (behaviorPatient.m_state.m_patientState == PatientState.OverriddenByHospitalization || behaviorPatient.m_state.m_requestedHospitalizationTreatment != null)
                    {
                        ++hospitalizedCount;
                    }
                }
            }
            return hospitalizedCount;
        }

        /// <summary>
        /// Returns null only for an empty list. Otherwise, the starting candidate is the first
        /// patient, which is replaced only by a strictly higher known hazard, so ties keep the
        /// earlier patient. Example: hazards [None, High, High] return the second patient; if every
        /// patient is at None, the first is returned.
        /// </summary>
        public Entity GetMostCriticalPatient()
        {
            if (m_departmentPersistentData.m_patients.Count == 0)
            {
                return null;
            }

            SymptomHazard worstHazard = SymptomHazard.None;
            Entity characterToReturn = m_departmentPersistentData.m_patients[0].GetEntity();
            foreach (EntityIDPointer<Entity> patient in m_departmentPersistentData.m_patients)
            {
                if (patient.GetEntity() != null)
                {
                    BehaviorPatient behaviorPatient = patient.GetEntity().GetComponent<BehaviorPatient>();
                    SymptomHazard newHazard = behaviorPatient.GetWorstKnownHazard();
                    if (newHazard > worstHazard)
                    {
                        worstHazard = newHazard;
                        characterToReturn = behaviorPatient.m_entity;
                    }
                }
            }
            return characterToReturn;
        }

        /// <summary>
        /// Sums the first three needs of every staff member by position: slot 0 as staff hunger, 1
        /// as bladder, 2 as rest. Each employee's mood must list its needs in that order. Every
        /// list entry must resolve. The divisor is the combined size of all four staff lists.
        /// </summary>
        public Dictionary<GameDBNeed, float> GetAverageEmployeeNeeds()
        {
            float hungerStaff = 0f;
            float bladder = 0f;
            float rest = 0f;
            float satisfaction = 0f;

            foreach (EntityIDPointer<Entity> doctor in m_departmentPersistentData.m_doctors)
            {
                Mood mood = doctor.GetEntity().GetComponent<MoodComponent>().m_state;
                hungerStaff += mood.m_needs[0].m_currentValue;
                bladder += mood.m_needs[1].m_currentValue;
                rest += mood.m_needs[2].m_currentValue;
                satisfaction += doctor.GetEntity().GetComponent<MoodComponent>().GetTotalSatisfaction();
            }
            foreach (EntityIDPointer<Entity> nurse in m_departmentPersistentData.m_nurses)
            {
                Mood mood = nurse.GetEntity().GetComponent<MoodComponent>().m_state;
                hungerStaff += mood.m_needs[0].m_currentValue;
                bladder += mood.m_needs[1].m_currentValue;
                rest += mood.m_needs[2].m_currentValue;
                satisfaction += nurse.GetEntity().GetComponent<MoodComponent>().GetTotalSatisfaction();
            }
            foreach (EntityIDPointer<Entity> labSpec in m_departmentPersistentData.m_labSpecialists)
            {
                Mood mood = labSpec.GetEntity().GetComponent<MoodComponent>().m_state;
                hungerStaff += mood.m_needs[0].m_currentValue;
                bladder += mood.m_needs[1].m_currentValue;
                rest += mood.m_needs[2].m_currentValue;
                satisfaction += labSpec.GetEntity().GetComponent<MoodComponent>().GetTotalSatisfaction();
            }
            foreach (EntityIDPointer<Entity> civilianEmployee in m_departmentPersistentData.m_civilianEmployees)
            {
                Mood mood = civilianEmployee.GetEntity().GetComponent<MoodComponent>().m_state;
                hungerStaff += mood.m_needs[0].m_currentValue;
                bladder += mood.m_needs[1].m_currentValue;
                rest += mood.m_needs[2].m_currentValue;
                satisfaction += civilianEmployee.GetEntity().GetComponent<MoodComponent>().GetTotalSatisfaction();
            }

            int count = m_departmentPersistentData.m_doctors.Count + m_departmentPersistentData.m_nurses.Count + m_departmentPersistentData.m_labSpecialists.Count + m_departmentPersistentData.m_civilianEmployees.Count;
            return new Dictionary<GameDBNeed, float>
        {
            [Database.Instance.GetEntry<GameDBNeed>("NEED_HUNGER_STAFF")] = hungerStaff / count,
            [Database.Instance.GetEntry<GameDBNeed>("NEED_BLADDER")] = bladder / count,
            [Database.Instance.GetEntry<GameDBNeed>("NEED_REST")] = rest / count,
            [Database.Instance.GetEntry<GameDBNeed>("NEED_SATISFACTION")] = satisfaction / count
        };
        }

        /// <summary>
        /// Patient needs are read by position: slots 0 to 3 are summed as hunger, bladder, boredom
        /// and discomfort. Unlike GetAverageSatisfactionPatients, hidden patients are included
        /// here, and every patient entity must resolve.
        /// </summary>
        public Dictionary<GameDBNeed, float> GetAveragePatientNeeds()
        {
            float hunger = 0f;
            float bladder = 0f;
            float boredom = 0f;
            float discomfort = 0f;
            float satisfaction = 0f;

            foreach (EntityIDPointer<Entity> patient in m_departmentPersistentData.m_patients)
            {
                Mood mood = patient.GetEntity().GetComponent<MoodComponent>().m_state;
                hunger += mood.m_needs[0].m_currentValue;
                bladder += mood.m_needs[1].m_currentValue;
                boredom += mood.m_needs[2].m_currentValue;
                discomfort += mood.m_needs[3].m_currentValue;
                satisfaction += patient.GetEntity().GetComponent<MoodComponent>().GetTotalSatisfaction();
            }
            int count = m_departmentPersistentData.m_patients.Count;
            return new Dictionary<GameDBNeed, float>
        {
            [Database.Instance.GetEntry<GameDBNeed>("NEED_HUNGER_PATIENT")] = hunger / count,
            [Database.Instance.GetEntry<GameDBNeed>("NEED_BLADDER")] = bladder / count,
            [Database.Instance.GetEntry<GameDBNeed>("NEED_BOREDOM")] = boredom / count,
            [Database.Instance.GetEntry<GameDBNeed>("NEED_DISCOMFORT")] = discomfort / count,
            [Database.Instance.GetEntry<GameDBNeed>("NEED_SATISFACTION")] = satisfaction / count
        };
        }

        /// <summary>
        /// Returns the average total satisfaction divided by 100 across all four staff lists.
        /// Example: three staff summing to 240 give 240 / 300 = 0.8.
        /// </summary>
        public float GetAverageSatisfactionStaff()
        {
            float satisfaction = 0f;
            foreach (EntityIDPointer<Entity> doctor in m_departmentPersistentData.m_doctors)
            {
                satisfaction += doctor.GetEntity().GetComponent<MoodComponent>().GetTotalSatisfaction();
            }
            foreach (EntityIDPointer<Entity> nurse in m_departmentPersistentData.m_nurses)
            {
                satisfaction += nurse.GetEntity().GetComponent<MoodComponent>().GetTotalSatisfaction();

            }
            foreach (EntityIDPointer<Entity> labSpec in m_departmentPersistentData.m_labSpecialists)
            {
                satisfaction += labSpec.GetEntity().GetComponent<MoodComponent>().GetTotalSatisfaction();
            }
            foreach (EntityIDPointer<Entity> civilianEmployee in m_departmentPersistentData.m_civilianEmployees)
            {
                satisfaction += civilianEmployee.GetEntity().GetComponent<MoodComponent>().GetTotalSatisfaction();
            }
            int count = m_departmentPersistentData.m_doctors.Count + m_departmentPersistentData.m_nurses.Count + m_departmentPersistentData.m_labSpecialists.Count + m_departmentPersistentData.m_civilianEmployees.Count;
            return satisfaction / (100f * count);
        }

        /// <summary>
        /// Hidden patients are left out of both the sum and the count, so they do not affect the
        /// average.
        /// </summary>
        public float GetAverageSatisfactionPatients()
        {
            float satisfaction = 0f;
            int count = 0;
            foreach (EntityIDPointer<Entity> patient in m_departmentPersistentData.m_patients)
            {
                if (!patient.GetEntity().GetComponent<BehaviorPatient>().IsHidden())
                {
                    satisfaction += patient.GetEntity().GetComponent<MoodComponent>().GetTotalSatisfaction();
                    ++count;
                }
            }

            return satisfaction / (100f * count);
        }

        /// <summary>
        /// Counts hospitalized patients whose patient-hunger need is strictly above 80. The integer
        /// count is returned as a float.
        /// </summary>
        public float GetNumberOfHungryHospitalizedPatients()
        {
            int count = 0;
            foreach (EntityIDPointer<Entity> patient in m_departmentPersistentData.m_patients)
            {
                if (patient.GetEntity().GetComponent<HospitalizationComponent>().IsHospitalized() && patient.GetEntity().GetComponent<MoodComponent>().GetNeed("NEED_HUNGER_PATIENT").m_currentValue > 80f)
                {
                    ++count;
                }
            }
            return count;
        }

        /// <summary>
        /// Counts satisfaction modifiers across doctors, nurses and lab specialists; civilian
        /// employees are not included. The pairs are sorted by descending count, and because
        /// List.Sort is not stable, ties have no fixed order. Example: {A: 3, B: 5} becomes [B: 5,
        /// A: 3]. The returned list is the shared member buffer.
        /// </summary>
        public List<KeyValuePair<string, int>> GetModifiersStaff()
        {
            m_modifiersQuery.Clear();
            m_modifiersListQuery.Clear();
            foreach (EntityIDPointer<Entity> doctor in m_departmentPersistentData.m_doctors)
            {
                MoodComponent moodComponent = doctor.GetEntity().GetComponent<MoodComponent>();
                AddModifiers(moodComponent);
            }
            foreach (EntityIDPointer<Entity> nurse in m_departmentPersistentData.m_nurses)
            {
                MoodComponent moodComponent = nurse.GetEntity().GetComponent<MoodComponent>();
                AddModifiers(moodComponent);
            }
            foreach (EntityIDPointer<Entity> labSpec in m_departmentPersistentData.m_labSpecialists)
            {
                MoodComponent moodComponent = labSpec.GetEntity().GetComponent<MoodComponent>();
                AddModifiers(moodComponent);
            }
            m_modifiersListQuery.AddRange(m_modifiersQuery);
            m_modifiersListQuery.Sort((KeyValuePair<string, int> pair1, KeyValuePair<string, int> pair2) => -pair1.Value.CompareTo(pair2.Value));
            return m_modifiersListQuery;
        }

        /// <summary>
        /// Same as the staff version, but counts modifiers of visible patients only. It shares and
        /// overwrites the same buffers.
        /// </summary>
        public List<KeyValuePair<string, int>> GetModifiersPatients()
        {
            m_modifiersQuery.Clear();
            m_modifiersListQuery.Clear();
            foreach (EntityIDPointer<Entity> patient in m_departmentPersistentData.m_patients)
            {
                if (!patient.GetEntity().GetComponent<BehaviorPatient>().IsHidden())
                {
                    MoodComponent moodComponent = patient.GetEntity().GetComponent<MoodComponent>();
                    AddModifiers(moodComponent);
                }
            }
            m_modifiersListQuery.AddRange(m_modifiersQuery);
            m_modifiersListQuery.Sort((KeyValuePair<string, int> pair1, KeyValuePair<string, int> pair2) => -pair1.Value.CompareTo(pair2.Value));
            return m_modifiersListQuery;
        }

        /// <summary>
        /// Keys each modifier by its database ID string and counts occurrences across all the
        /// characters passed in during one query. A modifier listed twice on one character counts
        /// twice.
        /// </summary>
        void AddModifiers(MoodComponent moodComponent)
        {
            foreach (GameDBPointer<GameDBSatisfactionModifier> modifier in moodComponent.m_state.m_satisfactionModifiers)
            {
                if (!m_modifiersQuery.ContainsKey(modifier.Entry.DatabaseID.ToString()))
                {
                    m_modifiersQuery[modifier.Entry.DatabaseID.ToString()] = 1;
                }
                else
                {
                    ++m_modifiersQuery[modifier.Entry.DatabaseID.ToString()];
                }
            }
        }

        /// <summary>
        /// Averages the stored real-time waits and converts the average to in-game hours. A
        /// statistic is written only when its list is non-empty and the converted average is above
        /// 0; otherwise the existing value stays. Example: doctor waits of 30 and 90 seconds
        /// average 60 seconds before conversion.
        /// </summary>
        public void UpdateAverageWaitingTimes(DailyStatistics statistics)
        {
            float waitingTime = 0f;
            int count = 0;
            foreach (float time in m_departmentPersistentData.m_waitingTimesDoctors)
            {
                waitingTime += time;
                ++count;
            }

            if (count > 0)
            {
                float averageTimeToSeeDoctor = DayTime.Instance.RealTimeSecondsToIngameTimeHours(waitingTime / count);
                if (averageTimeToSeeDoctor > 0f)
                {
                    statistics.m_averageTimeToSeeDoctor = averageTimeToSeeDoctor;
                }
            }

            waitingTime = 0f;
            count = 0;
            foreach (float time in m_departmentPersistentData.m_waitingTimesSpecialists)
            {
                waitingTime += time;
                ++count;
            }

            if (count > 0)
            {
                float averageTimeToSeeSpecialist = DayTime.Instance.RealTimeSecondsToIngameTimeHours(waitingTime / count);
                if (averageTimeToSeeSpecialist > 0f)
                {
                    statistics.m_averageTimeToSeeSpecialist = averageTimeToSeeSpecialist;
                }
            }
        }

        /// <summary>
        /// The index refers to m_doctors and must be in range, otherwise List throws
        /// ArgumentOutOfRangeException. The chosen doctor becomes supervisor of every employee in
        /// the department, including the chief, and CheckBossModifiers runs right after each change
        /// so modifiers follow the new chief.
        /// </summary>
        public void SetChiefDoctor(int index)
        {
            m_departmentPersistentData.m_chiefDoctor = m_departmentPersistentData.m_doctors[index];
            foreach (EntityIDPointer<Entity> doctor in m_departmentPersistentData.m_doctors)
            {
                doctor.GetEntity().GetComponent<EmployeeComponent>().m_state.m_supervisor = m_departmentPersistentData.m_chiefDoctor;
                doctor.GetEntity().GetComponent<EmployeeComponent>().CheckBossModifiers();
            }
            foreach (EntityIDPointer<Entity> labSpec in m_departmentPersistentData.m_labSpecialists)
            {
                labSpec.GetEntity().GetComponent<EmployeeComponent>().m_state.m_supervisor = m_departmentPersistentData.m_chiefDoctor;
                labSpec.GetEntity().GetComponent<EmployeeComponent>().CheckBossModifiers();
            }
            foreach (EntityIDPointer<Entity> nurse in m_departmentPersistentData.m_nurses)
            {
                nurse.GetEntity().GetComponent<EmployeeComponent>().m_state.m_supervisor = m_departmentPersistentData.m_chiefDoctor;
                nurse.GetEntity().GetComponent<EmployeeComponent>().CheckBossModifiers();
            }
            foreach (EntityIDPointer<Entity> civilianEmployee in m_departmentPersistentData.m_civilianEmployees)
            {
                civilianEmployee.GetEntity().GetComponent<EmployeeComponent>().m_state.m_supervisor = m_departmentPersistentData.m_chiefDoctor;
                civilianEmployee.GetEntity().GetComponent<EmployeeComponent>().CheckBossModifiers();
            }

            // For the emergency department, the new chief is also made supervisor of the lab
            // specialists and civilian staff of the radiology and lab departments.
            GameDBDepartment EMERGENCY_DEPARTMENT = Database.Instance.GetEntry<GameDBDepartment>("DPT_EMERGENCY");
            if (m_departmentPersistentData.m_departmentType == EMERGENCY_DEPARTMENT)
            {
                GameDBDepartment radiology = Database.Instance.GetEntry<GameDBDepartment>("DPT_RADIOLOGY");
                GameDBDepartment labs = Database.Instance.GetEntry<GameDBDepartment>("DPT_LAB");
                SetNoDiagnosesDepatmentChiefDoctor(radiology);
                SetNoDiagnosesDepatmentChiefDoctor(labs);
            }
        }

        /// <summary>
        /// Points the other department's lab specialists and civilian employees at this
        /// department's chief and refreshes their boss modifiers. That department's own chief slot
        /// and its doctors and nurses are not changed.
        /// </summary>
        public void SetNoDiagnosesDepatmentChiefDoctor(GameDBDepartment department)
        {
            Department noDiagnosesDepartment = MapScriptInterface.Instance.GetDepartmentOfType(department);
            foreach (EntityIDPointer<Entity> labSpec in noDiagnosesDepartment.m_departmentPersistentData.m_labSpecialists)
            {
                labSpec.GetEntity().GetComponent<EmployeeComponent>().m_state.m_supervisor = m_departmentPersistentData.m_chiefDoctor;
                labSpec.GetEntity().GetComponent<EmployeeComponent>().CheckBossModifiers();
            }
            foreach (EntityIDPointer<Entity> civilianEmployee in noDiagnosesDepartment.m_departmentPersistentData.m_civilianEmployees)
            {
                civilianEmployee.GetEntity().GetComponent<EmployeeComponent>().m_state.m_supervisor = m_departmentPersistentData.m_chiefDoctor;
                civilianEmployee.GetEntity().GetComponent<EmployeeComponent>().CheckBossModifiers();
            }
        }

        /// <summary>
        /// Treats the staff lists as one sequence in the order doctors, nurses, lab specialists,
        /// janitors, limited to the lists the display type includes. Each skipped list's size is
        /// subtracted from the index. Example: ALL_EMPLOYEES with 2 doctors and 3 nurses maps index
        /// 4 to nurses[2]. NONE covers doctors only, and an index past the included lists returns
        /// null.
        /// </summary>
        public Entity GetCharacterOnIndex(int index, DisplayedCharacterType displayedCharacterType)
        {
            int tempIndex = index;
            if (displayedCharacterType == DisplayedCharacterType.ALL_EMPLOYEES || displayedCharacterType == DisplayedCharacterType.NONE || displayedCharacterType == DisplayedCharacterType.DOCTORS_NURSES)
            {
                if (tempIndex < m_departmentPersistentData.m_doctors.Count)
                {
                    return m_departmentPersistentData.m_doctors[tempIndex].GetEntity();
                }
                else
                {
                    tempIndex -= m_departmentPersistentData.m_doctors.Count;
                }
            }

            if (displayedCharacterType == DisplayedCharacterType.ALL_EMPLOYEES || displayedCharacterType == DisplayedCharacterType.NURSE || displayedCharacterType == DisplayedCharacterType.DOCTORS_NURSES)
            {
                if (tempIndex < m_departmentPersistentData.m_nurses.Count)
                {
                    return m_departmentPersistentData.m_nurses[tempIndex].GetEntity();
                }
                else
                {
                    tempIndex -= m_departmentPersistentData.m_nurses.Count;
                }
            }

            if (displayedCharacterType == DisplayedCharacterType.ALL_EMPLOYEES || displayedCharacterType == DisplayedCharacterType.LAB_SPECIALIST)
            {
                if (tempIndex < m_departmentPersistentData.m_labSpecialists.Count)
                {
                    return m_departmentPersistentData.m_labSpecialists[tempIndex].GetEntity();
                }
                else
                {
                    tempIndex -= m_departmentPersistentData.m_labSpecialists.Count;
                }
            }
            if (displayedCharacterType == DisplayedCharacterType.ALL_EMPLOYEES || displayedCharacterType == DisplayedCharacterType.JANITOR)
            {
                if (tempIndex < m_departmentPersistentData.m_civilianEmployees.Count)
                {
                    return m_departmentPersistentData.m_civilianEmployees[tempIndex].GetEntity();
                }
            }
            return null;
        }

        /// <summary>
        /// Recounts from scratch the patients that report being in a waiting room, and stores the
        /// result in persistent data. Every patient entity must resolve.
        /// </summary>
        public void UpdateWaitingPatientsCount()
        {
            m_departmentPersistentData.m_waitingPatientCount = 0;
            foreach (EntityIDPointer<Entity> patient in m_departmentPersistentData.m_patients)
            {
                if (patient.GetEntity().GetComponent<BehaviorPatient>().IsInWaitingRoom())
                {
                    ++m_departmentPersistentData.m_waitingPatientCount;
                }
            }
        }

        /// <summary>
        /// Counts rooms of the given type; with onlyValid set, only rooms whose validity is exactly
        /// OK are counted. Rooms whose entity is gone are skipped.
        /// </summary>
        public int GetRoomCount(string roomTypeDatabaseID, bool onlyValid=false)
        {
            GameDBRoomType roomType = Database.Instance.GetEntry<GameDBRoomType>(roomTypeDatabaseID);
            int numRooms = 0;
            foreach (EntityIDPointer<Room> room in m_departmentPersistentData.m_rooms)
            {
                if (room.GetEntity() != null && room.GetEntity().m_roomPersistentData.m_roomType == roomType)
                {
                    if (!onlyValid || room.GetEntity().m_roomPersistentData.m_valid == RoomValidity.OK)
                    {
                        ++numRooms;
                    }
                }
            }
            return numRooms;
        }

        /// <summary>
        /// Counts rooms that are OK or only missing staff, meaning their equipment is in place.
        /// ValidateOutpatients relies on this to check required clinic rooms.
        /// </summary>
        public int GetRoomCountWithEquipment(string roomTypeDatabaseID)
        {
            GameDBRoomType roomType = Database.Instance.GetEntry<GameDBRoomType>(roomTypeDatabaseID);
            int numRooms = 0;
            foreach (EntityIDPointer<Room> room in m_departmentPersistentData.m_rooms)
            {
                if (room.GetEntity() != null && room.GetEntity().m_roomPersistentData.m_roomType == roomType)
                {
                    if (room.GetEntity().m_roomPersistentData.m_valid == RoomValidity.OK || room.GetEntity().m_roomPersistentData.m_valid == RoomValidity.MISSING_STAFF)
                    {
                        ++numRooms;
                    }
                }
            }
            return numRooms;
        }

        /// <summary>
        /// Counts rooms whose type accepts outpatients, whatever their validity.
        /// </summary>
        public int GetOutpatientRoomCount()
        {
            int numRooms = 0;
            foreach (EntityIDPointer<Room> room in m_departmentPersistentData.m_rooms)
            {
                if (room.GetEntity() != null && room.GetEntity().m_roomPersistentData.m_roomType.Entry.AcceptsOutpatients)
                {
                    ++numRooms;
                }
            }
            return numRooms;
        }

        /// <summary>
        /// The room type is looked up once by ID. An object counts when it has the tag and stands
        /// on a tile whose room is of that type. Every object entity must resolve.
        /// </summary>
        public int GetObjectCount(string tag, string roomTypeDatabaseID)
        {
            GameDBRoomType roomType = Database.Instance.GetEntry<GameDBRoomType>(roomTypeDatabaseID);
            int numObjects = 0;
            // Each object is checked on its own floor only.
            foreach (Floor floor in Hospital.Instance.m_floors)
            {
                foreach (EntityIDPointer<TileObject> entityPtr in m_departmentPersistentData.m_objects)
                {
                    TileObject tileObject = entityPtr.GetEntity();
                    if (tileObject.HasTag(tag) && tileObject.GetFloorIndex() == floor.m_floorIndex)
                    {
                        if (floor.m_roomTiles[tileObject.m_state.m_position.m_x, tileObject.m_state.m_position.m_y] != null && floor.m_roomTiles[tileObject.m_state.m_position.m_x, tileObject.m_state.m_position.m_y].m_roomPersistentData.m_roomType == roomType)
                        {
                            ++numObjects;
                        }
                    }
                }
            }
            return numObjects;
        }

        /// <summary>
        /// Counts tagged objects standing inside a room that report themselves valid, whatever the
        /// room type.
        /// </summary>
        public int GetValidObjectCount(string tag)
        {
            int numObjects = 0;
            foreach (EntityIDPointer<TileObject> entityPtr in m_departmentPersistentData.m_objects)
            {
                TileObject tileObject = entityPtr.GetEntity();
                // Uses the object's own floor, as GetObjectCount does.
                Floor floor = Hospital.Instance.m_floors[tileObject.GetFloorIndex()];
                if (tileObject.HasTag(tag))
                {
                    if (floor.m_roomTiles[tileObject.m_state.m_position.m_x, tileObject.m_state.m_position.m_y] != null && tileObject.IsValid())
                    {
                        ++numObjects;
                    }
                }
            }
            return numObjects;
        }

        /// <summary>
        /// Matches rooms by tag instead of by type, and leaves out objects whose placement is
        /// missing a requirement.
        /// </summary>
        public int GetObjectCountByRoomTag(string tag, string roomTag)
        {
            int numObjects = 0;
            foreach (EntityIDPointer<TileObject> entityPtr in m_departmentPersistentData.m_objects)
            {
                TileObject tileObject = entityPtr.GetEntity();
                Floor floor = Hospital.Instance.m_floors[tileObject.GetFloorIndex()];
                if (tileObject.HasTag(tag))
                {
                    if (floor.m_roomTiles[tileObject.m_state.m_position.m_x, tileObject.m_state.m_position.m_y] != null && floor.m_roomTiles[tileObject.m_state.m_position.m_x, tileObject.m_state.m_position.m_y].m_roomPersistentData.m_roomType.Entry.HasTag(roomTag)
                        && tileObject.m_state.m_placementValidity != PlacementValidationResult.MISSING_REQUIREMENT)
                    {
                        ++numObjects;
                    }
                }
            }
            return numObjects;
        }

        /// <summary>
        /// Counts patients under hospitalization who have a bed, looking up the room at the bed's
        /// position and floor. Beds outside any room, or in rooms without the tag, are not counted.
        /// </summary>
        public int CountHospitalizedPatientsByRoomType(string roomTag)
        {
            int patientCount = 0;
            foreach (EntityIDPointer<Entity> patientEnt in m_departmentPersistentData.m_patients)
            {
                if (patientEnt.GetEntity().GetComponent<BehaviorPatient>().m_state.m_patientState == PatientState.OverriddenByHospitalization && patientEnt.GetEntity().GetComponent<HospitalizationComponent>().m_state.m_bed != null)
                {
                    TileObject bed = patientEnt.GetEntity().GetComponent<HospitalizationComponent>().m_state.m_bed.GetEntity();
                    Room room = MapScriptInterface.Instance.GetRoomAt(bed.m_state.m_position, bed.GetFloorIndex());
                    if (room != null && room.m_roomPersistentData.m_roomType.Entry.HasTag(roomTag))
                    {
                        ++patientCount;
                    }
                }
            }
            return patientCount;
        }

        /// <summary>
        /// Keeps the first patient with the strictly highest total satisfaction, so ties go to the
        /// earlier patient; an empty list returns null. Every patient entity must resolve.
        /// </summary>
        public Entity GetHappiestPatient()
        {
            float maxSatisfaction = float.MinValue;
            Entity happiestPatient = null;
            foreach (EntityIDPointer<Entity> patientEntityPtr in m_departmentPersistentData.m_patients)
            {
                Entity patientEntity = patientEntityPtr.GetEntity();
                MoodComponent moodComp = patientEntity.GetComponent<MoodComponent>();
                float patientTotalSatisfaction = moodComp.GetTotalSatisfaction();
                if (patientTotalSatisfaction > maxSatisfaction)
                {
                    maxSatisfaction = patientTotalSatisfaction;
                    happiestPatient = patientEntity;
                }
            }

            return happiestPatient;
        }

        /// <summary>
        /// Mirror of GetHappiestPatient: keeps the first patient with the strictly lowest total
        /// satisfaction, and returns null for an empty list.
        /// </summary>
        public Entity GetAngriestPatient()
        {
            float minSatisfaction = float.MaxValue;
            Entity angriestPatient = null;
            foreach (EntityIDPointer<Entity> patientEntityPtr in m_departmentPersistentData.m_patients)
            {
                Entity patientEntity = patientEntityPtr.GetEntity();
                MoodComponent moodComp = patientEntity.GetComponent<MoodComponent>();
                float patientTotalSatisfaction = moodComp.GetTotalSatisfaction();
                if (patientTotalSatisfaction < minSatisfaction)
                {
                    minSatisfaction = patientTotalSatisfaction;
                    angriestPatient = patientEntity;
                }
            }

            return angriestPatient;
        }

        /// <summary>
        /// Refreshes the workspace counts from the room and object counters above. Computer-tagged
        /// objects are counted per workplace room type, with lab workstations matched by room tag,
        /// and cleaning carts are counted in cleaning closets.
        /// </summary>
        public void UpdateWorkspaceStatistics()
        {
            m_workspaceStatistics.m_outpatientOfficeCount = GetOutpatientRoomCount();
            m_workspaceStatistics.m_onCallWorkspaceCount = GetObjectCount("pc", "ROOM_TYPE_ON_CALL_ROOM");
            m_workspaceStatistics.m_receptionWorkspaceCount = GetObjectCount("pc", "ROOM_TYPE_RECEPTION");
            m_workspaceStatistics.m_nursesStationWorkspaceCount = GetObjectCount("pc", "ROOM_TYPE_NURSES_STATION");
            m_workspaceStatistics.m_statlabWorkspaceCount = GetObjectCountByRoomTag("pc", "lab_specialist_workspace");
            m_workspaceStatistics.m_cleaningCartCount = GetObjectCount("cleaning", "ROOM_TYPE_CLEANING_CLOSET");
        }

        /// <summary>
        /// Builds a set of availability flags by OR-ing them onto UNKNOWN, so several problems can
        /// be reported at once. Staff checks use the inpatient doctor and nurse counts from the
        /// last ValidateInpatients run, and the equipment flag uses its room result.
        /// </summary>
        public ProcedureSceneAvailability CanHospitalize(GameDBProcedure procedure)
        {
            ProcedureSceneAvailability sceneAvailability = ProcedureSceneAvailability.UNKNOWN;
            if (m_departmentPersistentData.m_departmentValidity.m_inpatientDoctorsDay == 0 || m_departmentPersistentData.m_departmentValidity.m_inpatientNursesDay == 0)
            {
                sceneAvailability |= ProcedureSceneAvailability.STAFF_UNAVAILABLE;
            }
            if (m_departmentPersistentData.m_departmentValidity.m_inpatientDoctorsNight == 0 || m_departmentPersistentData.m_departmentValidity.m_inpatientNursesNight == 0)
            {
                sceneAvailability |= ProcedureSceneAvailability.STAFF_UNAVAILABLE_NIGHT;
            }
            if (!m_departmentPersistentData.m_departmentValidity.m_inpatientRooms)
            {
                sceneAvailability |= ProcedureSceneAvailability.EQUIPMENT_UNAVAILABLE;
            }

            // Only the procedure's first required room type is used, and the list must not be
            // empty. Intensive-care rooms are looked up in the ICU department, and trauma-center
            // rooms look for operating-table heads rather than hospitalization beds. If no free
            // object is found, NO_FREE_BED is added.
            GameDBRoomType roomType = procedure.RequiredRoomTypes[0].Entry;
            Department department = roomType == Database.Instance.GetEntry<GameDBRoomType>("ROOM_TYPE_INTENSIVE_CARE_UNIT") ? MapScriptInterface.Instance.GetDepartmentOfType(Database.Instance.GetEntry<GameDBDepartment>("DPT_ICU")) : this;
            string bedTag = roomType == Database.Instance.GetEntry<GameDBRoomType>("ROOM_TYPE_TRAUMA_CENTER") ? "operating_table_head" : "hospitalization";
            TileObject bed = MapScriptInterface.Instance.FindClosestFreeObjectWithTags(GLib.Vector2i.ZERO_VECTOR, 0,
                department, new string[] { bedTag }, AccessRights.PATIENT_PROCEDURE, roomType);
            if (bed == null)
            {
                sceneAvailability |= ProcedureSceneAvailability.NO_FREE_BED;
            }
            return sceneAvailability;
        }

        /// <summary>
        /// Closing or opening a department spreads the change to every one of its rooms. Rooms on
        /// every floor are then revalidated and dirtied, and every patient's examination list is
        /// dirtied, since other departments' routes and choices can depend on this one.
        /// </summary>
        public void SetClosed(bool closed)
        {
            m_departmentPersistentData.m_closed = closed;
            foreach (EntityIDPointer<Room> room in m_departmentPersistentData.m_rooms)
            {
                room.GetEntity().m_roomPersistentData.m_closed = closed;
            }
            foreach (Floor floor in Hospital.Instance.m_floors)
            {
                floor.ValidateRooms();
                floor.DirtyAllRooms();
            }
            Hospital.Instance.DirtyAllPatientExamintionLists();
        }

        public bool IsClosed()
        {
            return m_departmentPersistentData.m_closed;
        }

        public GameDBDepartment GetDepartmentType()
        {
            return m_departmentPersistentData.m_departmentType.Entry;
        }

        /// <summary>
        /// Uses today's live statistics when the day is today; otherwise history entry day-1 if
        /// present, or an empty object. Only the incomes are copied into a fresh result, so the
        /// stored statistics are not changed. Wages are copied negated, which makes the running
        /// profit a plain sum.
        /// </summary>
        public DailyStatistics GetComputedStatistics(int day)
        {
            DailyStatistics stats = day == DayTime.Instance.GetDay() ? m_departmentPersistentData.m_todaysStatistics : (m_departmentPersistentData.m_statistics.Count > day - 1 ? m_departmentPersistentData.m_statistics[day - 1] : new DailyStatistics());
            DailyStatistics finalStats = new DailyStatistics
            {
                m_incomeClinic = stats.m_incomeClinic,
                m_incomeFood = stats.m_incomeFood,
                m_incomeHospitalization = stats.m_incomeHospitalization
            };

            if (day == DayTime.Instance.GetDay())
            {
                finalStats.m_wagesClinic = -stats.m_wagesClinic;
                finalStats.m_wagesHospitalization = -stats.m_wagesHospitalization;
            }
            else if (m_departmentPersistentData.m_statistics.Count > 0 && DayTime.Instance.GetDay() >= 2)
            {
                DailyStatistics pastDayStats = m_departmentPersistentData.m_statistics.Count > day - 1 ? m_departmentPersistentData.m_statistics[day - 1] : new DailyStatistics();
                finalStats.m_wagesClinic = -pastDayStats.m_wagesClinic;
                finalStats.m_wagesHospitalization = -pastDayStats.m_wagesHospitalization;
            }

            // Example: clinic income 500, hospitalization income 300 and food 50, with wages of
            // 200 and 100 stored as -200 and -100, give 500 + 300 + 50 - 200 - 100 = 550.
            finalStats.m_runningProfit = finalStats.m_incomeClinic + finalStats.m_incomeHospitalization + finalStats.m_incomeFood + finalStats.m_wagesClinic + finalStats.m_wagesHospitalization;
            return finalStats;
        }

        /// <summary>
        /// Pays every employee in all four lists whose shift matches. Meant to be called once per
        /// shift, since each call adds the salaries again.
        /// </summary>
        public void PayWages(Shift shift)
        {
            foreach (EntityIDPointer<Entity> doctor in m_departmentPersistentData.m_doctors)
            {
                PayWages(doctor, shift);
            }
            foreach (EntityIDPointer<Entity> nurse in m_departmentPersistentData.m_nurses)
            {
                PayWages(nurse, shift);
            }
            foreach (EntityIDPointer<Entity> labSpec in m_departmentPersistentData.m_labSpecialists)
            {
                PayWages(labSpec, shift);
            }
            foreach (EntityIDPointer<Entity> civilianEmployee in m_departmentPersistentData.m_civilianEmployees)
            {
                PayWages(civilianEmployee, shift);
            }
        }

        /// <summary>
        /// An employee with a home room is booked under clinic or hospitalization wages, depending
        /// on whether that room type is a clinic room of this department. An employee without a
        /// home room is booked under clinic wages. The hospital is charged the salary in every
        /// case.
        /// </summary>
        void PayWages(EntityIDPointer<Entity> character, Shift shift)
        {
            EmployeeComponent employeeComponent = character.GetEntity().GetComponent<EmployeeComponent>();
            if (employeeComponent != null && employeeComponent.m_state.m_shift == shift)
            {
                if (employeeComponent.m_state.m_homeRoom != null)
                {
                    GameDBRoomType roomType = employeeComponent.m_state.m_homeRoom.GetEntity().m_roomPersistentData.m_roomType.Entry;
                    GameDBDepartment department = m_departmentPersistentData.m_departmentType.Entry;
                    if (IsRoomClinicRoom(department, roomType))
                    {
                        m_departmentPersistentData.m_todaysStatistics.m_wagesClinic += employeeComponent.m_state.m_salary;
                    }
                    else
                    {
                        m_departmentPersistentData.m_todaysStatistics.m_wagesHospitalization += employeeComponent.m_state.m_salary;
                    }
                }
                else
                {
                    m_departmentPersistentData.m_todaysStatistics.m_wagesClinic += employeeComponent.m_state.m_salary;
                }
                Hospital.Instance.Spend(employeeComponent.m_state.m_salary, ExpenseCategory.WAGES);
            }
        }

        /// <summary>
        /// ICU never has a clinic. Radiology needs outpatient specialists, other no-diagnoses types
        /// need day technologists, and all other departments need day outpatient doctors; every
        /// case also needs the outpatient room flag.
        /// </summary>
        public bool HasWorkingClinic()
        {
            GameDBDepartment ICU_DEPARTMENT = Database.Instance.GetEntry<GameDBDepartment>("DPT_ICU");
            if (m_departmentPersistentData.m_departmentType.Entry == ICU_DEPARTMENT)
            {
                return false;
            }

            bool hasClinic;
            if (m_departmentPersistentData.m_departmentType.Entry.NoDiagnoses)
            {
                GameDBDepartment RADIOLOGY_DEPARTMENT = Database.Instance.GetEntry<GameDBDepartment>("DPT_RADIOLOGY");
                if (m_departmentPersistentData.m_departmentType.Entry == RADIOLOGY_DEPARTMENT)
                {
                    hasClinic = m_departmentPersistentData.m_departmentValidity.m_outpatientRooms && m_departmentPersistentData.m_departmentValidity.m_outpatientSpecialists > 0;
                }
                else
                {
                    hasClinic = m_departmentPersistentData.m_departmentValidity.m_outpatientRooms && m_departmentPersistentData.m_departmentValidity.m_technologistCountDay > 0;
                }
            }
            else
            {
                hasClinic = m_departmentPersistentData.m_departmentValidity.m_outpatientRooms && m_departmentPersistentData.m_departmentValidity.m_outpatientDoctors > 0;
            }
            return hasClinic;
        }

        /// <summary>
        /// A night clinic requires a working day clinic plus at least one night-shift member of the
        /// same staff group that HasWorkingClinic checks.
        /// </summary>
        public bool HasWorkingNightClinic()
        {
            GameDBDepartment ICU_DEPARTMENT = Database.Instance.GetEntry<GameDBDepartment>("DPT_ICU");
            if (m_departmentPersistentData.m_departmentType.Entry == ICU_DEPARTMENT)
            {
                return false;
            }

            if (!HasWorkingClinic())
            {
                return false;
            }
            bool nightStaff;
            if (m_departmentPersistentData.m_departmentType.Entry.NoDiagnoses)
            {
                GameDBDepartment RADIOLOGY_DEPARTMENT = Database.Instance.GetEntry<GameDBDepartment>("DPT_RADIOLOGY");
                if (m_departmentPersistentData.m_departmentType.Entry == RADIOLOGY_DEPARTMENT)
                {
                    nightStaff = m_departmentPersistentData.m_departmentValidity.m_outpatientSpecialistsNight > 0;
                }
                else
                {
                    nightStaff = m_departmentPersistentData.m_departmentValidity.m_technologistCountNight > 0;
                }
            }
            else
            {
                nightStaff = m_departmentPersistentData.m_departmentValidity.m_outpatientDoctorsNight > 0;
            }
            return nightStaff;
        }

        /// <summary>
        /// No-diagnoses types never hospitalize. Emergency and ICU need inpatient staff, valid
        /// rooms and at least one stretcher. Every other department also needs the day surgery
        /// staff flag.
        /// </summary>
        public bool HasWorkingHospitalization()
        {
            GameDBDepartment EMERGENCY_DEPARTMENT = Database.Instance.GetEntry<GameDBDepartment>("DPT_EMERGENCY");
            GameDBDepartment ICU_DEPARTMENT = Database.Instance.GetEntry<GameDBDepartment>("DPT_ICU");
            if (m_departmentPersistentData.m_departmentType.Entry.NoDiagnoses)
            {
                return false;
            }
            if (m_departmentPersistentData.m_departmentType.Entry == EMERGENCY_DEPARTMENT || m_departmentPersistentData.m_departmentType.Entry == ICU_DEPARTMENT)
            {
                return m_departmentPersistentData.m_departmentValidity.m_inpatientStaff && m_departmentPersistentData.m_departmentValidity.m_inpatientRooms && m_departmentPersistentData.m_departmentValidity.m_inpatientStretcherCount > 0;
            }
            else
            {
                return m_departmentPersistentData.m_departmentValidity.m_inpatientStaff && m_departmentPersistentData.m_departmentValidity.m_inpatientRooms && m_departmentPersistentData.m_departmentValidity.m_surgeryStaff && m_departmentPersistentData.m_departmentValidity.m_inpatientStretcherCount > 0;
            }
        }

        /// <summary>
        /// The strictest readiness check: every clinic and hospitalization condition, the
        /// department open, a hospital-wide emergency night clinic, and at least one ambulance.
        /// </summary>
        public bool IsDepartmentEventFunctional()
        {
            return HasWorkingClinic() && HasWorkingNightClinic() && HasWorkingHospitalization() && AcceptsOutpatients()
                   && !IsClosed()
                   && Hospital.Instance.HasEmergencyNightClinic() && AcceptsInpatients() && AmbulanceManager.Instance.GetAmbulanceCount() > 0;
        }

        /// <summary>
        /// Same conditions as IsDepartmentEventFunctional without the ambulance check. Returns this
        /// department instead of a bool, and null when any check fails.
        /// </summary>
        public Department EventFunctionalDepartment()
        {
            if (HasWorkingClinic() && HasWorkingNightClinic() && HasWorkingHospitalization() && AcceptsOutpatients() && AcceptsInpatients() && !IsClosed() && Hospital.Instance.HasEmergencyNightClinic())
            {
                return this;
            }
            return null;
        }

        public void Unlock()
        {
            m_departmentPersistentData.m_locked = false;
        }

        public void UnlockHospitalization()
        {
            m_departmentPersistentData.m_hospitalizationLocked = false;
        }

        /// <summary>
        /// Re-locks only the flags whose type default is locked; it never unlocks anything.
        /// </summary>
        public void DEBUG_ResetUnlocks()
        {
            if (m_departmentPersistentData.m_departmentType.Entry.LockedByDefault)
            {
                m_departmentPersistentData.m_locked = true;
            }
            if (m_departmentPersistentData.m_departmentType.Entry.HospitalizationLockedByDefault)
            {
                m_departmentPersistentData.m_hospitalizationLocked = true;
            }
        }

        /// <summary>
        /// Locks both the department and its hospitalization, whatever the type defaults are.
        /// </summary>
        public void DEBUG_ForceLocks()
        {
            m_departmentPersistentData.m_locked = true;
            m_departmentPersistentData.m_hospitalizationLocked = true;
        }

        /// <summary>
        /// Indexes the dress-code dictionary directly, so a category with no entry throws
        /// KeyNotFoundException.
        /// </summary>
        public Color GetColorForCategory(DressCodeCategories category)
        {
            return MapEditorController.GetUnityColor(m_departmentPersistentData.m_dressCodes[category]);
        }

        /// <summary>
        /// Needs day inpatient staff, and either emergency/ICU status or day surgery staff, plus at
        /// least the type's minimum number of stretchers. Night staffing is not checked here.
        /// </summary>
        public bool HasHospitalizationStaff()
        {
            GameDBDepartment EMERGENCY_DEPARTMENT = Database.Instance.GetEntry<GameDBDepartment>("DPT_EMERGENCY");
            GameDBDepartment ICU_DEPARTMENT = Database.Instance.GetEntry<GameDBDepartment>("DPT_ICU");
            return m_departmentPersistentData.m_departmentValidity.m_inpatientStaffDay && ((m_departmentPersistentData.m_departmentType.Entry == EMERGENCY_DEPARTMENT || m_departmentPersistentData.m_departmentType.Entry == ICU_DEPARTMENT) || m_departmentPersistentData.m_departmentValidity.m_surgeryStaff)
                && m_departmentPersistentData.m_departmentValidity.m_inpatientStretcherCount >= m_departmentPersistentData.m_departmentType.Entry.MinStretchers;
        }

        /// <summary>
        /// Every WorkloadLevel value is first set to 0, so the returned dictionary has a key for
        /// each level even when no room falls into it. Each room that shows usage statistics then
        /// adds one to the level for its day or night usage percentage. Every room entity must
        /// resolve.
        /// </summary>
        public Dictionary<WorkloadLevel, int> GetWorkloadLevels(Shift shift)
        {
            m_workloadQuery.Clear();
            foreach (WorkloadLevel workloadLevel in (WorkloadLevel[])System.Enum.GetValues(typeof(WorkloadLevel)))
            {
                m_workloadQuery[workloadLevel] = 0;
            }
            foreach (EntityIDPointer<Room> room in m_departmentPersistentData.m_rooms)
            {
                Room roomComp = room.GetEntity();
                if (roomComp.ShowsUsageStatistics())
                {
                    if (shift == Shift.DAY)
                    {
                        ++m_workloadQuery[roomComp.GetWorkloadLevel(roomComp.GetUsageDayPercent())];
                    }
                    else
                    {
                        ++m_workloadQuery[roomComp.GetWorkloadLevel(roomComp.GetUsageNightPercent())];
                    }
                }
            }
            return m_workloadQuery;
        }
    }
}
