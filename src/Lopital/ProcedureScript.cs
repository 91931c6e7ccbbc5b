using System.Collections.Generic;
using GLib;

namespace Lopital
{
    /// <summary>
    /// A reserved script waits for its start; a started one waits for the walking patient, then
    /// runs for the procedure's duration.
    /// </summary>
    public enum ProcedureScriptState
    {
        Reserved,
        GoingToPlace,
        Running,
        Finished
    }

    /// <summary>
    /// Where and with whom a procedure takes place.
    /// </summary>
    public class ProcedureScene
    {
        public EntityIDPointer<Room> m_room;
        public EntityIDPointer<Entity> m_patient;
        public EntityIDPointer<Entity> m_doctor;
        public EntityIDPointer<Entity> m_nurse;
        public EntityIDPointer<Entity> m_labSpecialist;
        public List<EntityIDPointer<TileObject>> m_equipment = new List<EntityIDPointer<TileObject>>();
        /// <summary>
        /// The tile the patient walks to; ZERO_VECTOR means the patient stays where they are.
        /// </summary>
        public Vector2i m_patientTile;

        public static bool IsProcedureAvailable(ProcedureSceneAvailability availability)
        {
            return availability == ProcedureSceneAvailability.AVAILABLE;
        }
    }

    public class ProcedureScriptStateData
    {
        public ProcedureScriptState m_scriptState;
        public float m_timeInState;
        /// <summary>
        /// Staff of a reserved script are marked busy with the patient until the script ends.
        /// </summary>
        public bool m_reservedStaff;
        public GameDBPointer<GameDBProcedure> m_procedure;
        public GameDBPointer<GameDBTreatment> m_treatment;
        public GameDBPointer<GameDBExamination> m_examination;
        public GameDBPointer<GameDBNeed> m_need;
        public ProcedureScene m_procedureScene;
    }

    /// <summary>
    /// The running scene of one procedure: it brings the patient to the place, takes the
    /// procedure's duration, applies its result to the patient and releases what it held.
    /// </summary>
    public class ProcedureScript : Entity
    {
        public ProcedureScriptStateData m_stateData;

        public ProcedureScript(ProcedureScriptStateData stateData) : base("ProcedureScript", (uint)LopitalTypes.ProcedureScript)
        {
            m_stateData = stateData;
        }

        public override object GetPersistentData()
        {
            return m_stateData;
        }

        public bool IsReady()
        {
            return m_stateData.m_scriptState == ProcedureScriptState.Running || m_stateData.m_scriptState == ProcedureScriptState.Finished;
        }

        public bool IsFinished()
        {
            return m_stateData.m_scriptState == ProcedureScriptState.Finished;
        }

        public bool HasAnyFiredEmployees()
        {
            foreach (EntityIDPointer<Entity> staff in new EntityIDPointer<Entity>[] { m_stateData.m_procedureScene.m_doctor, m_stateData.m_procedureScene.m_nurse, m_stateData.m_procedureScene.m_labSpecialist })
            {
                if (!staff.CheckEntity() || (staff.GetEntity() != null && staff.GetEntity().GetComponent<EmployeeComponent>().IsFired()))
                {
                    return true;
                }
            }
            return false;
        }

        public TileObject GetEquipment(int index)
        {
            return index < m_stateData.m_procedureScene.m_equipment.Count ? m_stateData.m_procedureScene.m_equipment[index].GetEntity() : null;
        }

        public void Start()
        {
            Entity patient = m_stateData.m_procedureScene.m_patient.GetEntity();
            Room room = m_stateData.m_procedureScene.m_room.GetEntity();
            WalkComponent walkComponent = patient.GetComponent<WalkComponent>();

            // A reserved script is reached by stretcher; otherwise the patient walks over unless
            // already in the room.
            if (!m_stateData.m_reservedStaff && room != null && m_stateData.m_procedureScene.m_patientTile != Vector2i.ZERO_VECTOR && MapScriptInterface.Instance.GetRoomAt(walkComponent) != room)
            {
                walkComponent.SetDestination(m_stateData.m_procedureScene.m_patientTile, room.GetFloorIndex(), MovementType.WALKING);
                SwitchState(ProcedureScriptState.GoingToPlace);
            }
            else
            {
                SwitchState(ProcedureScriptState.Running);
            }
        }

        public override void Update(float deltaTime)
        {
            m_stateData.m_timeInState += deltaTime;

            switch (m_stateData.m_scriptState)
            {
                case ProcedureScriptState.GoingToPlace:
                    if (!m_stateData.m_procedureScene.m_patient.GetEntity().GetComponent<WalkComponent>().IsBusy())
                    {
                        SwitchState(ProcedureScriptState.Running);
                    }
                    break;
                case ProcedureScriptState.Running:
                    // The performer's efficiency (and a hangover's) stretches the duration; a
                    // procedure that needs a skill trains the performer in it.
                    EmployeeComponent performer = GetPerformer();
                    float timeMultiplier = performer != null ? performer.GetEfficiencyTimeMultiplier() / performer.m_state.m_efficiency : 1f;
                    if (m_stateData.m_timeInState >= DayTime.Instance.IngameTimeHoursToRealTimeSeconds(m_stateData.m_procedure.Entry.DurationHours) * timeMultiplier)
                    {
                        ApplyResult();
                        if (performer != null && m_stateData.m_procedure.Entry.RequiredSkills != null)
                        {
                            performer.AddPointsToAnyApplicableSkillLevel(m_stateData.m_procedure.Entry.RequiredSkills, Database.Instance.GetEntry<GameDBTweakableInt>("TWEAKABLE_PROCEDURE_TRAINING_POINTS").Value);
                        }
                        Release();
                        SwitchState(ProcedureScriptState.Finished);
                    }
                    break;
            }
        }

        /// <summary>
        /// The employee who performs the procedure: the doctor, else the lab specialist, else the
        /// nurse; null when none is left.
        /// </summary>
        private EmployeeComponent GetPerformer()
        {
            Entity staff = m_stateData.m_procedureScene.m_doctor.GetEntity() ?? m_stateData.m_procedureScene.m_labSpecialist.GetEntity() ?? m_stateData.m_procedureScene.m_nurse.GetEntity();
            return staff != null ? staff.GetComponent<EmployeeComponent>() : null;
        }

        private void SwitchState(ProcedureScriptState state)
        {
            m_stateData.m_scriptState = state;
            m_stateData.m_timeInState = 0f;
            SetStaffState(state);
        }

        /// <summary>
        /// The scene's staff take no other patient while the script has them: reserved for the
        /// procedure and its patient while it waits for the patient, busy with it while it runs,
        /// and idle again, with the reservation cleared, once it is finished.
        /// </summary>
        public void SetStaffState(ProcedureScriptState state)
        {
            ProcedureScene scene = m_stateData.m_procedureScene;
            bool finished = state == ProcedureScriptState.Finished;
            bool running = state == ProcedureScriptState.Running;
            foreach (EntityIDPointer<Entity> staff in new EntityIDPointer<Entity>[] { scene.m_doctor, scene.m_nurse, scene.m_labSpecialist })
            {
                if (staff.GetEntity() != null)
                {
                    staff.GetEntity().GetComponent<EmployeeComponent>().SetReserved(finished ? null : m_stateData.m_procedure.Entry.DatabaseID.ToString(), finished ? null : scene.m_patient.GetEntity());
                }
            }

            if (scene.m_doctor.GetEntity() != null)
            {
                scene.m_doctor.GetEntity().GetComponent<BehaviorDoctor>().m_state.m_doctorState = finished ? DoctorState.Idle : running ? DoctorState.OverridenByProcedureScript : DoctorState.OverridenReservedForProcedure;
            }
            if (scene.m_nurse.GetEntity() != null)
            {
                scene.m_nurse.GetEntity().GetComponent<BehaviorNurse>().m_state.m_nurseState = finished ? NurseState.Idle : running ? NurseState.OverridenByProcedureScript : NurseState.OverridenReservedForProcedure;
            }
            if (scene.m_labSpecialist.GetEntity() != null)
            {
                scene.m_labSpecialist.GetEntity().GetComponent<BehaviorLabSpecialist>().m_state.m_labSpecialistState = finished ? LabSpecialistState.Idle : running ? LabSpecialistState.OverridenByProcedureScript : LabSpecialistState.OverridenReservedForProcedure;
            }
        }

        /// <summary>
        /// Frees the equipment and the staff; for a reserved script, the staff are no longer busy
        /// with the patient.
        /// </summary>
        public void Release()
        {
            Entity patient = m_stateData.m_procedureScene.m_patient.GetEntity();
            SetStaffState(ProcedureScriptState.Finished);
            foreach (EntityIDPointer<TileObject> equipment in m_stateData.m_procedureScene.m_equipment)
            {
                if (equipment.GetEntity() != null && equipment.GetEntity().User == patient)
                {
                    equipment.GetEntity().User = null;
                }
            }

            if (m_stateData.m_reservedStaff)
            {
                Entity doctor = m_stateData.m_procedureScene.m_doctor.GetEntity();
                if (doctor != null && doctor.GetComponent<BehaviorDoctor>().CurrentPatient == patient)
                {
                    doctor.GetComponent<BehaviorDoctor>().CurrentPatient = null;
                }

                Entity labSpecialist = m_stateData.m_procedureScene.m_labSpecialist.GetEntity();
                if (labSpecialist != null && labSpecialist.GetComponent<BehaviorLabSpecialist>().CurrentPatient == patient)
                {
                    labSpecialist.GetComponent<BehaviorLabSpecialist>().CurrentPatient = null;
                }
            }
        }

        private void ApplyResult()
        {
            Entity patient = m_stateData.m_procedureScene.m_patient.GetEntity();
            BehaviorPatient behaviorPatient = patient.GetComponent<BehaviorPatient>();
            ProcedureQueue queue = patient.GetComponent<ProcedureComponent>().m_state.m_procedureQueue;
            MedicalCondition medicalCondition = behaviorPatient.m_state.m_medicalCondition;
            Department department = behaviorPatient.GetDepartment();

            if (m_stateData.m_examination != null)
            {
                // A sampling examination leaves a sample to be tested in a stat lab; what it finds
                // is known with the results.
                GameDBExamination examination = m_stateData.m_examination.Entry;
                bool sampling = examination.LabTestingExaminationRef != null;
                queue.m_finishedExaminations.Add(new ExaminationState() { m_examination = examination, m_discoveredSymptoms = sampling ? 0 : medicalCondition.RevealSymptoms(examination) });
                queue.m_activeExamination = null;
                medicalCondition.UpdatePossibleDiagnoses(patient, false);
                behaviorPatient.m_examinationsDirty = true;

                if (sampling)
                {
                    LabProcedure labProcedure = new LabProcedure(new LabProcedureStateData() { m_examination = examination, m_patient = patient });
                    queue.m_labProcedures.Add(labProcedure);
                }

                if (department != null)
                {
                    department.m_departmentPersistentData.m_todaysStatistics.m_examinations++;
                }
            }

            if (m_stateData.m_treatment != null)
            {
                GameDBTreatment treatment = m_stateData.m_treatment.Entry;
                medicalCondition.TreatSymptoms(treatment);
                queue.m_activeTreatmentStates.RemoveAll(t => t.m_treatment == treatment);
                queue.m_finishedTreatmentStates.Add(new TreatmentState() { m_treatment = treatment });
                if (behaviorPatient.m_state.m_collapseCount > 0)
                {
                    patient.GetComponent<HospitalizationComponent>().CheckSurvivedCollapseCount();
                }

                if (department != null)
                {
                    if (treatment.TreatmentType == TreatmentType.SURGERY)
                    {
                        department.m_departmentPersistentData.m_todaysStatistics.m_surgeries++;
                        InsuranceManager.Instance.m_state.m_surgeries++;
                    }
                    else
                    {
                        department.m_departmentPersistentData.m_todaysStatistics.m_treatments++;
                    }
                }
            }

            // The collapse is handled: the patient survives it, and its symptom gets worse anew.
            if (behaviorPatient.m_state.m_collapseProcedure != null && behaviorPatient.m_state.m_collapseProcedure.Entry == m_stateData.m_procedure.Entry)
            {
                behaviorPatient.m_state.m_collapseProcedure = null;
                foreach (Symptom symptom in medicalCondition.m_symptoms)
                {
                    if (symptom.m_symptom.Entry.CollapseProcedureRef != null && symptom.m_symptom.Entry.CollapseProcedureRef.Entry == m_stateData.m_procedure.Entry)
                    {
                        symptom.m_worseningTime = 0f;
                    }
                }
            }

            if (m_stateData.m_need != null)
            {
                patient.GetComponent<MoodComponent>().GetNeed(m_stateData.m_need.Entry.DatabaseID.ToString()).m_currentValue = 0f;
            }
        }
    }
}
