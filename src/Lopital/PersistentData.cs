using GLib;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Lopital
{
    /// <summary>
    /// The figures of one day, of a department or of the whole hospital. Wages are stored as
    /// positive amounts.
    /// </summary>
    public class DailyStatistics
    {
        public int m_day;
        public int m_incomeClinic;
        public int m_incomeHospitalization;
        public int m_incomeFood;
        public int m_wagesClinic;
        public int m_wagesHospitalization;
        public int m_runningProfit;
        public int m_profit;
        public int m_treatedPatients;
        public int m_treatedAmbulancePatients;
        public int m_untreatedPatients;
        public int m_deadPatients;
        public int m_hospitalizationReleased;
        public int m_hospitalizationUntreated;
        public int m_hospitalizationCollapsed;
        public int m_clinicTreated;
        public int m_clinicHospitalized;
        public int m_clinicCollapsed;
        public int m_clinicUntreated;
        public int m_sentToOtherDepartment;
        public int m_examinations;
        public int m_treatments;
        public int m_surgeries;
        public int m_stabilizations;
        public int m_treatedPercentage;
        /// <summary>
        /// 0 to 1.
        /// </summary>
        public float m_reputation;
        public int m_successfullEvents;
        public int m_failedEvents;
        /// <summary>
        /// Figures of player-controlled doctors; -1 in m_deadControlledPatients marks a day from
        /// before the objective that counts them started.
        /// </summary>
        public int m_controlledDoctorPatients;
        public int m_deadControlledPatients;
        public int m_treatedInternModePatients;
        public int m_treatedResidentModePatients;
        public int m_treatedHardCoreModePatients;
        public float m_averageTimeToSeeDoctor;
        public float m_averageTimeToSeeSpecialist;
        public float m_averageSatisfactionStaff;
        public float m_averageSatisfactionPatients;

        public DailyStatistics()
        {
        }

        public DailyStatistics(int day)
        {
            m_day = day;
        }

        /// <summary>
        /// Finishes the day: the profit is the incomes less the wages. Nothing here depends on the
        /// department type or the day before, so both may be null.
        /// </summary>
        public void Calculate(GameDBDepartment departmentType, DailyStatistics previousStatistics)
        {
            m_profit = m_incomeClinic + m_incomeHospitalization + m_incomeFood - m_wagesClinic - m_wagesHospitalization;
            m_runningProfit = m_profit;
            CalculateTreatedPercentage();
        }

        /// <summary>
        /// Today's figures of a department as the day goes on: the profit so far, the average
        /// satisfaction of its staff and of its visible patients (0 with nobody), and the
        /// reputation, the mean of the share of patients treated and their satisfaction. All three
        /// are fractions from 0 to 1.
        /// </summary>
        public void UpdateRunningFigures(Department department)
        {
            Calculate(department.GetDepartmentType(), null);
            float staff = department.GetAverageSatisfactionStaff();
            float patients = department.GetAverageSatisfactionPatients();
            m_averageSatisfactionStaff = float.IsNaN(staff) ? 0f : staff;
            m_averageSatisfactionPatients = float.IsNaN(patients) ? 0f : patients;
            m_reputation = (m_treatedPercentage / 100f + m_averageSatisfactionPatients) / 2f;
        }

        /// <summary>
        /// The share of the patients who left treated, of all who left treated, untreated or dead.
        /// </summary>
        public void CalculateTreatedPercentage()
        {
            int patients = m_treatedPatients + m_untreatedPatients + m_deadPatients;
            m_treatedPercentage = patients > 0 ? 100 * m_treatedPatients / patients : 0;
        }

        public void Add(DailyStatistics statistics)
        {
            m_incomeClinic += statistics.m_incomeClinic;
            m_incomeHospitalization += statistics.m_incomeHospitalization;
            m_incomeFood += statistics.m_incomeFood;
            m_wagesClinic += statistics.m_wagesClinic;
            m_wagesHospitalization += statistics.m_wagesHospitalization;
            m_profit += statistics.m_profit;
            m_treatedPatients += statistics.m_treatedPatients;
            m_treatedAmbulancePatients += statistics.m_treatedAmbulancePatients;
            m_untreatedPatients += statistics.m_untreatedPatients;
            m_deadPatients += statistics.m_deadPatients;
            m_hospitalizationReleased += statistics.m_hospitalizationReleased;
            m_hospitalizationUntreated += statistics.m_hospitalizationUntreated;
            m_hospitalizationCollapsed += statistics.m_hospitalizationCollapsed;
            m_examinations += statistics.m_examinations;
            m_treatments += statistics.m_treatments;
            m_surgeries += statistics.m_surgeries;
            m_stabilizations += statistics.m_stabilizations;
        }
    }

    public class DressCode
    {
        public DressCodeCategories m_category;
        public GameDBPointer<GameDBColor> m_color;
    }

    /// <summary>
    /// The clothes colour of each staff category; a category not chosen yet wears the colour of
    /// the same index in the default colour set.
    /// </summary>
    public class DressCodes
    {
        public List<DressCode> m_dressCodes = new List<DressCode>();

        public GameDBColor this[DressCodeCategories category]
        {
            get
            {
                foreach (DressCode dressCode in m_dressCodes)
                {
                    if (dressCode.m_category == category)
                    {
                        return dressCode.m_color.Entry;
                    }
                }
                return Database.Instance.GetEntry<GameDBColorSet>("COLOR_SET_DEFAULT").Colors[(int)category];
            }
        }
    }

    public class DepartmentValidity
    {
        public int m_outpatientDoctors;
        public int m_outpatientDoctorsNight;
        public int m_advancedDiagnosesClinicDay;
        public int m_advancedDiagnosesClinicNight;
        public int m_receptionists;
        public int m_receptionistsNight;
        public int m_outpatientSpecialists;
        public int m_outpatientSpecialistsNight;
        public int m_technologistCountDay;
        public int m_technologistCountNight;
        public int m_advancedBiochemistsCountDay;
        public int m_advancedBiochemistsCountNight;
        public int m_janitorDay;
        public int m_janitorNight;
        public int m_surgeonsDay;
        public int m_surgeonsNight;
        public int m_surgeonAssistCountDay;
        public int m_surgeonAssistCountNight;
        public int m_anesthesiologistsDay;
        public int m_anesthesiologistsNight;
        public int m_surgeryNursesDay;
        public int m_surgeryNursesNight;
        public int m_cardioTechnologistCountDay;
        public int m_cardioTechnologistCountNight;
        public int m_usgTechnologistCountDay;
        public int m_usgTechnologistCountNight;
        public int m_neuroTechnologistCountDay;
        public int m_neuroTechnologistCountNight;
        public int m_advancedDiagnosesDay;
        public int m_advancedDiagnosesNight;
        public int m_specialistNursesDay;
        public int m_specialistNursesNight;
        public int m_inpatientDoctorsDay;
        public int m_inpatientDoctorsNight;
        public int m_inpatientNursesDay;
        public int m_inpatientNursesNight;
        public int m_inpatientStretcherCount;
        public bool m_outpatientRooms;
        public bool m_inpatientRooms;
        public bool m_surgeryStaff;
        public bool m_surgeryStaffNight;
        public bool m_inpatientStaff;
        public bool m_inpatientStaffDay;
        public bool m_inpatientStaffNight;
    }

    /// <summary>
    /// Recounted from the map, not saved.
    /// </summary>
    public struct DepartmentWorkspaceStatistics
    {
        public int m_outpatientOfficeCount;
        public int m_onCallWorkspaceCount;
        public int m_receptionWorkspaceCount;
        public int m_nursesStationWorkspaceCount;
        public int m_statlabWorkspaceCount;
        public int m_xrayWorkspaceCount;
        public int m_cleaningCartCount;
    }

    public class DepartmentPersistentData
    {
        public GameDBPointer<GameDBDepartment> m_departmentType;
        public bool m_locked;
        public bool m_hospitalizationLocked;
        public bool m_closed;
        public bool m_roomsValid;
        public bool m_notEnoughStretchersReported;
        public DailyStatistics m_todaysStatistics = new DailyStatistics(DayTime.Instance.GetDay());
        public List<DailyStatistics> m_statistics = new List<DailyStatistics>();
        public List<EntityIDPointer<TileObject>> m_objects = new List<EntityIDPointer<TileObject>>();
        public List<EntityIDPointer<Room>> m_rooms = new List<EntityIDPointer<Room>>();
        public List<EntityIDPointer<Entity>> m_doctors = new List<EntityIDPointer<Entity>>();
        public List<EntityIDPointer<Entity>> m_nurses = new List<EntityIDPointer<Entity>>();
        public List<EntityIDPointer<Entity>> m_labSpecialists = new List<EntityIDPointer<Entity>>();
        public List<EntityIDPointer<Entity>> m_civilianEmployees = new List<EntityIDPointer<Entity>>();
        public List<EntityIDPointer<Entity>> m_patients = new List<EntityIDPointer<Entity>>();
        public EntityIDPointer<Entity> m_chiefDoctor;
        public DepartmentValidity m_departmentValidity = new DepartmentValidity();
        /// <summary>
        /// Real seconds patients waited to see a doctor or a specialist.
        /// </summary>
        public List<float> m_waitingTimesDoctors = new List<float>();
        public List<float> m_waitingTimesSpecialists = new List<float>();
        public int m_waitingPatientCount;
        /// <summary>
        /// How sure (0, 50 or 100) the department's doctors must be before they diagnose.
        /// </summary>
        public int m_thresholdOfCertainty = 50;
        public DressCodes m_dressCodes = new DressCodes();
        public int m_createdDepartmentDoctors;
    }

    public class GlobalScriptPersistentData
    {
        public string m_scriptName;
        public string m_state;
        public float m_timeInState;
        public List<float> m_params = new List<float>();
        public List<GlobalScriptObjective> m_objectives = new List<GlobalScriptObjective>();
        public List<EntityIDPointer<Entity>> m_characters = new List<EntityIDPointer<Entity>>();
        public GameDBPointer<GameDBEvent> m_event;
        public int m_variationIndex;
    }

    [XmlInclude(typeof(ObjectivePlaceRoom))]
    [XmlInclude(typeof(ObjectiveCurePatient))]
    [XmlInclude(typeof(ObjectiveCurePatients))]
    public abstract class GlobalScriptObjective
    {
        public abstract bool IsCompleted();
    }

    /// <summary>
    /// Done once a room of the type has been placed.
    /// </summary>
    public class ObjectivePlaceRoom : GlobalScriptObjective
    {
        public GameDBPointer<GameDBRoomType> m_roomType;
        public bool m_finished;

        public override bool IsCompleted()
        {
            return m_finished;
        }
    }

    /// <summary>
    /// Done once the patient has been treated for the condition he actually has.
    /// </summary>
    public class ObjectiveCurePatient : GlobalScriptObjective
    {
        public EntityIDPointer<Entity> m_patient;

        public ObjectiveCurePatient()
        {
        }

        public ObjectiveCurePatient(Entity patient)
        {
            m_patient = patient;
        }

        public override bool IsCompleted()
        {
            return IsCured(m_patient);
        }

        /// <summary>
        /// A patient who no longer exists is not cured.
        /// </summary>
        public static bool IsCured(EntityIDPointer<Entity> patient)
        {
            Entity entity = patient.GetEntity();
            return entity != null && entity.GetComponent<BehaviorPatient>().HasBeenCorrectlyTreated();
        }
    }

    /// <summary>
    /// Done once every patient of the list has been treated for the condition he actually has.
    /// </summary>
    public class ObjectiveCurePatients : GlobalScriptObjective
    {
        public List<EntityIDPointer<Entity>> m_patients;

        public ObjectiveCurePatients()
        {
        }

        public ObjectiveCurePatients(List<EntityIDPointer<Entity>> patients)
        {
            m_patients = new List<EntityIDPointer<Entity>>(patients);
        }

        public override bool IsCompleted()
        {
            foreach (EntityIDPointer<Entity> patient in m_patients)
            {
                if (!ObjectiveCurePatient.IsCured(patient))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
