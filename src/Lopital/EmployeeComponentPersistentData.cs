using System.Collections.Generic;
using GLib;

namespace Lopital
{
    /// <summary>
    /// Saved state of an employee: level and pay, roles, the people above and below, the
    /// workplace and the employment status. EmployeeComponent fills the defaults.
    /// </summary>
    public class EmployeeComponentPersistentData
    {
        public float m_efficiency;
        public int m_level;
        public int m_points;
        public int m_salary;
        public int m_hiredLevel;
        public float m_hiredSalaryRandomization;
        public bool m_leveledUpAfterHire;
        public uint m_allowedRolesFlags;
        public LopitalTypes m_employeeType;
        public SkillSet m_skillSet = new SkillSet();

        public List<EntityIDPointer<Entity>> m_supervisedEmployees;
        public EntityIDPointer<Entity> m_supervisor;

        public Vector2i m_workPlacePosition;
        public int m_workPlaceFloorIndex;
        public EntityIDPointer<TileObject> m_workDesk;
        public EntityIDPointer<Room> m_homeRoom;
        public Shift m_shift;
        public EntityIDPointer<Department> m_department;
        public bool m_noWorkSpaceReported;
        public bool m_noWorkSpaceForLongTime;
        public float m_noWorkSpaceTimeCounter;
        public float m_commuteTime;

        public bool m_fired;
        public EntityIDPointer<Entity> m_reservedByPatient;
        public string m_reservedForProcedureLocID;
        public bool m_playerCreatedCharacter;
        /// <summary>
        /// The day he was hired.
        /// </summary>
        public int m_startDay;
    }
}
