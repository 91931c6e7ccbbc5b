using GLib;
using System.Collections.Generic;

namespace Lopital
{
    public class Budget
    {
        public int m_currentBalance;
        public int m_loan;
    }

    public class HospitalConfiguration
    {
        public bool m_deathEnabled = true;
        public bool m_unlockAll;
        public bool m_freeBuilding;
    }

    public class HospitalPersistentData
    {
        public Budget m_budget = new Budget();
        public HospitalConfiguration m_hospitalConfiguration = new HospitalConfiguration();
        /// <summary>
        /// Today's hospital-wide figures; the all-time figures do not include today.
        /// </summary>
        public DailyStatistics m_dailyStatistics = new DailyStatistics(1);
        public DailyStatistics m_allTimeStatistics = new DailyStatistics();
        public List<DailyStatistics> m_statisticsHistory = new List<DailyStatistics>();
        /// <summary>
        /// The day and shift whose start has been handled.
        /// </summary>
        public int m_day = 1;
        /// <summary>
        /// A new game starts at night (DayTime.NEW_GAME_HOUR), so the first shift start is the day shift.
        /// </summary>
        public Shift m_shift = Shift.NIGHT;
        public int m_successfulEventsInARow;
        public List<EntityIDPointer<Entity>> m_controlledDoctors = new List<EntityIDPointer<Entity>>();
        /// <summary>
        /// The controlled doctor whose patients the doctor-mode panel lists; unset for none.
        /// </summary>
        public EntityIDPointer<Entity> m_selectedControlledDoctor;
        /// <summary>
        /// The side the player looks at the map from; NE shows the map as it is stored.
        /// </summary>
        public Direction m_rotation = Direction.NE;
        /// <summary>
        /// The hard-core options, each for all patients or only the player-controlled ones and
        /// those of controlled doctors; the level counts the options on (0 to 3).
        /// </summary>
        public bool m_diagnosePercentageAll;
        public bool m_diagnosePercentageControlled;
        public bool m_hiddenSymptomNumberAll;
        public bool m_hiddenSymptomNumberControlled;
        public bool m_pulsingHiddenSymptomAll;
        public bool m_pulsingHiddenSymptomControlled;
        public int m_hardCoreModelevel;
    }

    /// <summary>
    /// The running hospital: its floors, departments and characters. Each frame it updates every
    /// floor, starts shifts and days as the clock passes them, and keeps the departments' codes,
    /// counts and validity current.
    /// </summary>
    public class Hospital
    {
        public const float DEPARTMENT_UPDATE_PERIOD_SECONDS = 1f;

        private static Hospital sm_instance;

        public HospitalPersistentData m_state;
        public List<Floor> m_floors = new List<Floor>();
        public List<Department> m_departments = new List<Department>();
        public List<Entity> m_characters = new List<Entity>();
        public EntityIDPointer<Department> m_activeDepartment;
        /// <summary>
        /// The floor shown and edited.
        /// </summary>
        public int m_currentFloorIndex;

        private float m_departmentUpdateTimer;

        public static Hospital Instance
        {
            get { return sm_instance; }
        }

        public Hospital(HospitalPersistentData state)
        {
            m_state = state;
            sm_instance = this;
        }

        public Department GetActiveDepartment()
        {
            return m_activeDepartment.GetEntity();
        }

        public void SelectDepartment(int index)
        {
            m_activeDepartment = m_departments[index];
        }

        public Floor GetGroundFloor()
        {
            return m_floors[0];
        }

        public Floor GetCurrentFloor()
        {
            return m_floors[m_currentFloorIndex];
        }

        public void Update(float deltaTime)
        {
            if (DayTime.Instance.GetDay() != m_state.m_day)
            {
                m_state.m_day = DayTime.Instance.GetDay();
                OnDayStart();
            }
            if (DayTime.Instance.GetShift() != m_state.m_shift)
            {
                m_state.m_shift = DayTime.Instance.GetShift();
                OnShiftStart(m_state.m_shift);
            }

            m_departmentUpdateTimer -= deltaTime;
            if (m_departmentUpdateTimer <= 0f)
            {
                m_departmentUpdateTimer = DEPARTMENT_UPDATE_PERIOD_SECONDS;
                UpdateDepartments();
            }

            foreach (Floor floor in m_floors)
            {
                floor.Update(deltaTime);
            }
            foreach (Ambulance ambulance in AmbulanceManager.Instance.m_ambulances)
            {
                ambulance.Update(deltaTime);
            }
            GlobalEventManager.Instance.Update(deltaTime);
        }

        private void UpdateDepartments()
        {
            foreach (Floor floor in m_floors)
            {
                floor.ValidateRooms();
            }
            foreach (Department department in m_departments)
            {
                department.Validate();
                department.UpdateCodes();
                department.UpdateWaitingPatientsCount();
                department.UpdateWorkspaceStatistics();
                department.UpdateAverageWaitingTimes(department.m_departmentPersistentData.m_todaysStatistics);
                department.m_departmentPersistentData.m_todaysStatistics.UpdateRunningFigures(department);
            }
        }

        private void OnShiftStart(Shift shift)
        {
            foreach (Department department in m_departments)
            {
                department.PayWages(shift);
            }
            foreach (GlobalScript globalScript in GlobalEventManager.Instance.m_globalScripts)
            {
                globalScript.OnShiftStart(shift);
            }
        }

        /// <summary>
        /// Runs after the clock has moved to the new day: the insurance companies check the
        /// finished day, it goes into the history and the all-time figures, then the departments,
        /// staff and archive start the day, and the companies send the new day's patients.
        /// </summary>
        private void OnDayStart()
        {
            UpdateCurrentStatistics();
            m_state.m_dailyStatistics.Calculate(null, null);
            InsuranceManager.Instance.UpdateInsuranceCompanyRequirementsAndObjectives(InsuranceCheckMode.DAY_START);
            m_state.m_allTimeStatistics.Add(m_state.m_dailyStatistics);
            m_state.m_statisticsHistory.Add(m_state.m_dailyStatistics);
            m_state.m_dailyStatistics = new DailyStatistics(DayTime.Instance.GetDay());

            foreach (Department department in m_departments)
            {
                department.OnDayStart();
            }
            foreach (Entity character in m_characters)
            {
                EmployeeComponent employee = character.GetComponent<EmployeeComponent>();
                if (employee != null)
                {
                    employee.OnDayStart();
                }
            }
            ArchivedPatientManager.Instance.OnDayStart();
            InsuranceManager.Instance.OnDayStart();
        }

        /// <summary>
        /// The hospital's patient figures, incomes and wages for today are the sums of the
        /// departments' figures; its reputation is the mean of those of the departments that take
        /// patients.
        /// </summary>
        public void UpdateCurrentStatistics()
        {
            DailyStatistics sum = new DailyStatistics();
            int activeDepartments = 0;
            foreach (Department department in m_departments)
            {
                sum.Add(department.m_departmentPersistentData.m_todaysStatistics);
                if (department.AcceptsOutpatients() || department.AcceptsInpatients())
                {
                    sum.m_reputation += department.m_departmentPersistentData.m_todaysStatistics.m_reputation;
                    ++activeDepartments;
                }
            }
            DailyStatistics today = m_state.m_dailyStatistics;
            today.m_incomeClinic = sum.m_incomeClinic;
            today.m_incomeHospitalization = sum.m_incomeHospitalization;
            today.m_incomeFood = sum.m_incomeFood;
            today.m_wagesClinic = sum.m_wagesClinic;
            today.m_wagesHospitalization = sum.m_wagesHospitalization;
            today.m_reputation = activeDepartments > 0 ? sum.m_reputation / activeDepartments : 0f;
            today.m_treatedPatients = sum.m_treatedPatients;
            today.m_treatedAmbulancePatients = sum.m_treatedAmbulancePatients;
            today.m_untreatedPatients = sum.m_untreatedPatients;
            today.m_deadPatients = sum.m_deadPatients;
            today.CalculateTreatedPercentage();
        }

        public void Pay(int amount, PaymentCategory category)
        {
            m_state.m_budget.m_currentBalance += amount;
        }

        /// <summary>
        /// The balance may go below zero.
        /// </summary>
        public void Spend(int amount, ExpenseCategory category)
        {
            m_state.m_budget.m_currentBalance -= amount;
        }

        /// <summary>
        /// Takes the character out of the game: out of the hospital, its floor, its department,
        /// the bookmarks and the portraits, and destroys it.
        /// </summary>
        public void DismissCharacter(Entity character, bool isTestCharacter)
        {
            Department department = character.GetComponent<Behavior>().GetDepartment();
            if (department != null)
            {
                department.RemoveCharacter(character);
            }
            m_characters.Remove(character);
            ReleasePatients(character);
            foreach (Floor floor in m_floors)
            {
                floor.RemoveCharacter(character);
            }
            BookmarkedCharacterManager.Instance.RemoveCharacter(character);
            PortraitManager.Instance.DestroyPortraitGeometry(character);
            if (!isTestCharacter && character.GetComponent<BehaviorPatient>() != null)
            {
                ArchivedPatientManager.Instance.ArchivePatient(character);
            }
            character.Destroy();
        }

        /// <summary>
        /// A leaving employee lets go of every patient they serve, so each gets another.
        /// </summary>
        public void ReleasePatients(Entity employee)
        {
            foreach (Entity other in m_characters)
            {
                BehaviorPatient patient = other.GetComponent<BehaviorPatient>();
                if (patient == null)
                {
                    continue;
                }
                if (patient.m_state.m_doctor == employee)
                {
                    patient.SetDoctor(null);
                }
                if (patient.m_state.m_nurse == employee)
                {
                    patient.m_state.m_nurse = null;
                }
                if (patient.m_state.m_watchingNurse == employee)
                {
                    patient.m_state.m_watchingNurse = null;
                }
                if (patient.m_state.m_labSpecialist == employee)
                {
                    patient.m_state.m_labSpecialist = null;
                }
            }
        }

        public void ValidateDepartments()
        {
            foreach (Department department in m_departments)
            {
                department.Validate();
            }
        }

        public void DirtyAllPatientExamintionLists()
        {
            foreach (Entity character in m_characters)
            {
                ProcedureComponent procedureComponent = character.GetComponent<ProcedureComponent>();
                if (procedureComponent != null)
                {
                    procedureComponent.m_examinationAvailabilityDirty = true;
                }
            }
        }

        public bool HasAnyInpatientDepartment()
        {
            foreach (Department department in m_departments)
            {
                if (department.AcceptsInpatients())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A department that diagnoses and takes in patients of that mobility: immobile ones into
        /// hospital, the others in its clinic; null when there is none.
        /// </summary>
        public Department GetRandomDepartmentWithDiagnoses(PatientMobility mobility)
        {
            List<Department> departments = new List<Department>();
            foreach (Department department in m_departments)
            {
                if (!department.GetDepartmentType().NoDiagnoses && (mobility == PatientMobility.IMOBILE ? department.AcceptsInpatients() : department.AcceptsOutpatients()))
                {
                    departments.Add(department);
                }
            }
            return departments.Count > 0 ? departments[UnityEngine.Random.Range(0, departments.Count)] : null;
        }

        /// <summary>
        /// How many days in a row, back from today, made a profit; at the day start today is the
        /// day just finished.
        /// </summary>
        public int GetProfitDaysInARow()
        {
            if (m_state.m_dailyStatistics.m_profit <= 0)
            {
                return 0;
            }
            int days = 1;
            for (int i = m_state.m_statisticsHistory.Count - 1; i >= 0 && m_state.m_statisticsHistory[i].m_profit > 0; --i)
            {
                ++days;
            }
            return days;
        }

        /// <summary>
        /// The percentage of their patients the insurance companies send: 100 with no reputation,
        /// up to 200 with full reputation, plus the prestige bonuses the companies granted.
        /// </summary>
        public float GetPrestigePatientsModifier()
        {
            return GetPrestigePatientsModifier(m_state.m_dailyStatistics);
        }

        public float GetPrestigePatientsModifierLastDay()
        {
            return GetPrestigePatientsModifier(m_state.m_statisticsHistory.Count > 0 ? m_state.m_statisticsHistory[m_state.m_statisticsHistory.Count - 1] : m_state.m_dailyStatistics);
        }

        private static float GetPrestigePatientsModifier(DailyStatistics statistics)
        {
            float modifier = 100f * (1f + statistics.m_reputation);
            foreach (InsuranceCompany insuranceCompany in InsuranceManager.Instance.m_state.m_insuranceCompanies)
            {
                modifier += insuranceCompany.m_prestigeBonusPercent;
            }
            return modifier;
        }

        public bool HasEmergencyNightClinic()
        {
            Department emergency = MapScriptInterface.Instance.GetDepartmentOfType(Database.Instance.GetEntry<GameDBDepartment>("DPT_EMERGENCY"));
            return emergency != null && emergency.HasWorkingNightClinic();
        }

        /// <summary>
        /// The patients in the hospital whose doctor this is; with includePastPatients also those he
        /// has seen who now have another doctor, with includeLeaving those already sent home or away,
        /// and with includeHospitalized those staying in a ward.
        /// </summary>
        public PatientsOfADoctor GetPatientsOfADoctor(Entity doctor, bool includeLeaving, bool includePastPatients, bool includeHospitalized)
        {
            PatientsOfADoctor patients = new PatientsOfADoctor();
            foreach (Entity character in m_characters)
            {
                BehaviorPatient behavior = character.GetComponent<BehaviorPatient>();
                if (behavior == null
                    || (!includeLeaving && (behavior.m_state.m_sentHome || behavior.m_state.m_sentAway))
                    || (!includeHospitalized && character.GetComponent<HospitalizationComponent>().IsHospitalized()))
                {
                    continue;
                }
                if (behavior.m_state.m_doctor == doctor || (includePastPatients && behavior.m_state.m_pastDoctors.Contains(doctor)))
                {
                    patients.m_currentPatients.Add(character);
                }
            }
            return patients;
        }

        /// <summary>
        /// On Halloween the dead walk.
        /// </summary>
        public bool IsZombieTime()
        {
            return System.DateTime.Now.Month == 10 && System.DateTime.Now.Day == 31;
        }
    }
}
