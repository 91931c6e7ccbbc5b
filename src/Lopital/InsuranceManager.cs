using GLib;
using System.Collections.Generic;

namespace Lopital
{
    /// <summary>
    /// The insurance companies, the hospital-wide counters their requirements and objectives are
    /// checked against, and what their rewards unlocked. Saved with the game.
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
        public List<InsuranceCompany> m_insuranceCompanies = new List<InsuranceCompany>();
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

        /// <summary>
        /// A new game: every company of the database, with nothing passed yet; an always available
        /// company with no requirements is contracted at once, as no requirement check will ever
        /// make it available.
        /// </summary>
        public void Reset()
        {
            m_state = new InsuranceManagerPersistentData();
            foreach (GameDBInsuranceCompany gameDBInsuranceCompany in Database.Instance.GetEntries<GameDBInsuranceCompany>())
            {
                InsuranceCompany insuranceCompany = new InsuranceCompany(gameDBInsuranceCompany);
                insuranceCompany.SetContracted(gameDBInsuranceCompany.AlwaysAvailable && insuranceCompany.IsAvailable());
                m_state.m_insuranceCompanies.Add(insuranceCompany);
            }
        }

        /// <summary>
        /// Every company's requirements; the objectives of the contracted ones.
        /// </summary>
        public void UpdateInsuranceCompanyRequirementsAndObjectives(InsuranceCheckMode insuranceCheckMode)
        {
            foreach (InsuranceCompany insuranceCompany in m_state.m_insuranceCompanies)
            {
                insuranceCompany.CheckRequirements(insuranceCheckMode);
                if (insuranceCompany.IsContracted())
                {
                    insuranceCompany.CheckObjectives(insuranceCheckMode);
                }
            }
        }

        /// <summary>
        /// After the day start's requirement and objective checks: today's patient counts, the
        /// patients of yesterday who come back, and today's new patients. The counts come first,
        /// as recycling reads them.
        /// </summary>
        public void OnDayStart()
        {
            foreach (InsuranceCompany insuranceCompany in m_state.m_insuranceCompanies)
            {
                insuranceCompany.CalculatePatientCounts(true);
                insuranceCompany.RecyclePatients();
                insuranceCompany.RespawnPatients();
            }
        }

        /// <summary>
        /// Today's patients again, for the rest of the day, e.g. after a department reopened.
        /// </summary>
        public void SpawnPatients(bool yesterdaysPrestige)
        {
            foreach (InsuranceCompany insuranceCompany in m_state.m_insuranceCompanies)
            {
                insuranceCompany.CalculatePatientCounts(yesterdaysPrestige);
                insuranceCompany.RespawnPatients();
            }
        }

        /// <summary>
        /// The patient came in: his insurance company, if he has one, tracks him from now on.
        /// </summary>
        public void OnPatientSpawned(Entity patient)
        {
            GameDBInsuranceCompany gameDBInsuranceCompany = patient.GetComponent<CharacterPersonalInfoComponent>().m_personalInfo.m_insuranceCompany.Entry;
            foreach (InsuranceCompany insuranceCompany in m_state.m_insuranceCompanies)
            {
                if (insuranceCompany.m_gameDBInsuranceCompany == gameDBInsuranceCompany)
                {
                    insuranceCompany.OnPatientSpawned(patient);
                }
            }
        }

        /// <summary>
        /// A room type is locked while some company's objective has unlocking it as its reward and
        /// it has not been unlocked yet.
        /// </summary>
        public bool IsRoomLocked(GameDBRoomType roomType)
        {
            if (m_state.m_unlockedRooms.Contains(roomType))
            {
                return false;
            }
            foreach (GameDBInsuranceCompany gameDBInsuranceCompany in Database.Instance.GetEntries<GameDBInsuranceCompany>())
            {
                if (gameDBInsuranceCompany.Objectives != null)
                {
                    foreach (GameDBInsuranceCompanyObjective objective in gameDBInsuranceCompany.Objectives)
                    {
                        if (objective.Reward.RewardType == InsuranceCompanyReward.UNLOCK_ROOM && objective.Reward.RewardParam == roomType.DatabaseID)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        public void UnlockRoom(GameDBRoomType roomType)
        {
            if (!m_state.m_unlockedRooms.Contains(roomType))
            {
                m_state.m_unlockedRooms.Add(roomType);
            }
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
