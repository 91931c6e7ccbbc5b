using GLib;
using System.Collections.Generic;

namespace Lopital
{
    /// <summary>
    /// The hospital-wide counters the insurance requirements and objectives are checked against,
    /// and what their rewards unlocked. Saved with the game.
    /// </summary>
    public class InsuranceManagerPersistentData
    {
        public int m_successfulEventsInARow;
        public FakeMap<string, int> m_successfulEventsOfType = new FakeMap<string, int>();
        public int m_maxSurvivedCollapses;
        public int m_surgeries;
        public int m_createdDoctors;
        public int m_rewardedGreatInterns;
        public int m_controlledDoctorsCorrectDiagnosesHardcoreMode1;
        public int m_controlledDoctorsCorrectDiagnosesHardcoreMode2;
        public int m_controlledDoctorsCorrectDiagnosesHardcoreMode3;
        public bool m_ambulancesUnlocked;
        public bool m_eventsUnlocked;
        public bool m_randomEventsUnlocked;
        public List<GameDBPointer<GameDBRoomType>> m_unlockedRooms = new List<GameDBPointer<GameDBRoomType>>();
        public List<GameDBPointer<GameDBEvent>> m_unlockedEvents = new List<GameDBPointer<GameDBEvent>>();
    }

    public class InsuranceManager
    {
        private static InsuranceManager sm_instance;
        public static InsuranceManager Instance
        {
            get
            {
                if (sm_instance == null)
                {
                    sm_instance = new InsuranceManager();
                }
                return sm_instance;
            }
        }

        public InsuranceManagerPersistentData m_state = new InsuranceManagerPersistentData();

        public void UpdateInsuranceCompanyRequirementsAndObjectives(InsuranceCheckMode insuranceCheckMode)
        {
        }

        public void UnlockRoom(GameDBRoomType roomType)
        {
            if (!m_state.m_unlockedRooms.Contains(roomType))
            {
                m_state.m_unlockedRooms.Add(roomType);
            }
        }

        /// <summary>
        /// A room type locked by default stays locked until a reward unlocks it.
        /// </summary>
        public bool IsRoomLocked(GameDBRoomType roomType)
        {
            return roomType.LockedByDefault && !m_state.m_unlockedRooms.Contains(roomType);
        }

        public void UnlockEvent(GameDBEvent gameDBEvent)
        {
            if (!m_state.m_unlockedEvents.Contains(gameDBEvent))
            {
                m_state.m_unlockedEvents.Add(gameDBEvent);
            }
        }
    }
}
