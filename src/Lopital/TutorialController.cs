using System.Collections.Generic;

namespace Lopital
{
    /// <summary>
    /// Saved with the game: the random events' start notice and cooldown.
    /// </summary>
    public class TutorialControllerPersistentData
    {
        /// <summary>
        /// True when the next event starts without its notice; the event then clears the trigger
        /// flags.
        /// </summary>
        public bool m_randomEventNotification;
        public bool m_randomEventTrigger;
        public bool m_randomEventTriggered;
        /// <summary>
        /// The hour of day after which the next random event may come; it may be past 24.
        /// </summary>
        public float m_randomEventCooldownTime;
    }

    public class TutorialController
    {
        private static TutorialController sm_instance;
        public static TutorialController Instance
        {
            get
            {
                if (sm_instance == null)
                {
                    sm_instance = new TutorialController();
                }
                return sm_instance;
            }
        }

        public TutorialControllerPersistentData m_state = new TutorialControllerPersistentData();

        /// <summary>
        /// The conditions of the list whose department is in the hospital and unlocked, in the
        /// list's order; possibly none.
        /// </summary>
        public List<GameDBMedicalCondition> SortAvailableMedicalConditions(List<GameDBMedicalCondition> conditions)
        {
            List<GameDBMedicalCondition> available = new List<GameDBMedicalCondition>();
            foreach (GameDBMedicalCondition condition in conditions)
            {
                Department department = MapScriptInterface.Instance.GetDepartmentOfType(condition.DepartmentRef.Entry);
                if (department != null && !department.m_departmentPersistentData.m_locked)
                {
                    available.Add(condition);
                }
            }
            return available;
        }
    }
}
