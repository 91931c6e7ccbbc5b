/*
 * Runs a patient's visit as a state machine: Update reads m_state.m_patientState each frame, and
 * most states wait for the walk or procedure component to finish before calling the step that
 * moves them on. Examinations and treatments are planned into the ProcedureComponent queue and
 * always taken from its front, so an office step returns without changing state and runs again
 * once the started procedure ends. Doctors and lab specialists are linked through their
 * CurrentPatient, and ReleaseDoctor and FreeLabSpecialist clear that link only while it still
 * points at this patient. Leave and the collapse path both give back the waiting-room queue place,
 * the reserved tile and the chair.
 */
using GLib;

namespace Lopital
{
    /// <summary>
    /// The patient's day: arrival at the visit time, the ticket, the waiting room, the calls to the
    /// doctor and the lab, diagnosis, treatment or hospitalization, payment and leaving.
    /// </summary>
    public partial class BehaviorPatient : Behavior
    {
        /// <summary>
        /// Everything that is saved. GetPersistentData returns it, and a loaded object replaces it
        /// through the second constructor.
        /// </summary>
        public BehaviorPatientStateData m_state;
        /// <summary>
        /// Set to true whenever diagnoses or examination results change, and only ever set in this
        /// class. It is not in the saved state, so it starts false after loading.
        /// </summary>
        public bool m_examinationsDirty;

        // the hour of the last update, to notice midnight while waiting for the visit time
        private float m_lastDayTimeHours;

        public BehaviorPatient(Entity entity) : base(entity)
        {
            m_state = new BehaviorPatientStateData();
        }

        /// <summary>
        /// The loaded state is used as given, including its current state and time in state.
        /// </summary>
        public BehaviorPatient(Entity entity, BehaviorPatientStateData state) : base(entity)
        {
            m_state = state;
        }

        public override object GetPersistentData()
        {
            return m_state;
        }

        /// <summary>
        /// Every state change goes through here, so m_timeInState always counts from the latest
        /// switch.
        /// </summary>
        public void SwitchState(PatientState state)
        {
            m_state.m_patientState = state;
            m_state.m_timeInState = 0f;

            if (SettingsManager.Instance.m_debugSettings.m_printStateChangesInBehaviors.m_value)
            {
                m_entity.Log("Patient " + m_entity.Name + " switched to " + state);
            }
        }

        public override void Update(float deltaTime)
        {
            // Time is added before the switch, so a state handler already sees this frame's time.
            m_state.m_timeInState += deltaTime;

            // States without a case, such as Left, Dead and SpawnedFromDisabledInsurance, do
            // nothing here.
            switch (m_state.m_patientState)
            {
                case PatientState.Spawned:
                    UpdateStateSpawned();
                    break;
                case PatientState.Idle:
                    // A patient who has become idle and already has all treatments is paid for and
                    // sent home; otherwise he goes back to wait.
                    if (HasBeenTreated())
                    {
                        FinishTreatment();
                    }
                    else
                    {
                        GoToWaitingRoom();
                    }
                    break;
                case PatientState.FindQueueMachine:
                    UpdateStateFindQueueMachine();
                    break;
                case PatientState.GoToQueueMachine:
                    UpdateStateGoingToQueueMachine();
                    break;
                case PatientState.UseQueueMachine:
                    UpdateStateUsingQueueMachine();
                    break;
                case PatientState.GoingToWaitingRoom:
                case PatientState.WaitingGoingToChair:
                    // Once the walk ends, a seated patient waits sitting. If he holds a chair but
                    // is not sitting, it is treated as lost; with no chair he waits standing.
                    if (!GetComponent<WalkComponent>().IsBusy())
                    {
                        if (GetComponent<WalkComponent>().IsSitting())
                        {
                            SwitchState(PatientState.WaitingSitting);
                        }
                        else if (m_state.m_chair != null)
                        {
                            // The chair was taken on the way.
                            m_state.m_chair = null;
                            // The failed seat is recorded before GoToWaitingRoom is called again
                            // with the chair cleared.
                            m_state.m_triedToSitAndFailed = true;
                            GoToWaitingRoom();
                        }
                        else
                        {
                            SwitchState(PatientState.WaitingStandingIdle);
                        }
                    }
                    break;
                case PatientState.WaitingSitting:
                case PatientState.WaitingStandingIdle:
                case PatientState.Wandering:
                    // Both totals grow by the frame time in every waiting state, Wandering
                    // included.
                    m_state.m_waitingTime += deltaTime;
                    m_state.m_continuousWaitingTime += deltaTime;
                    UpdateWaitingTimeModifiers();
                    UpdateMedicalCondition(deltaTime);
                    // A collapse symptom found by UpdateMedicalCondition in this same frame takes
                    // priority; the break skips looking for staff.
                    if (m_state.m_collapseSymptom != null)
                    {
                        GoToCollapse();
                        break;
                    }
                    FindDoctorOrLabSpecialist();
                    break;
                case PatientState.WaitingBeingCalled:
                    // GoToOffice started the call procedure; the office step runs only after it,
                    // and after each later examination, has ended.
                    if (!GetComponent<ProcedureComponent>().IsBusy())
                    {
                        UpdateStateWithStaff();
                    }
                    break;
                case PatientState.GoingToStatLab:
                    if (!GetComponent<ProcedureComponent>().IsBusy())
                    {
                        UpdateStateAtStatLab();
                    }
                    break;
                // The condition keeps moving while the patient walks to the collapse tile, and he
                // goes down on arrival.
                case PatientState.GoingToCollapse:
                    UpdateMedicalCondition(deltaTime);
                    if (!GetComponent<WalkComponent>().IsBusy())
                    {
                        Collapse();
                    }
                    break;
                case PatientState.Collapsing:
                    // While the collapse procedure runs, the condition is frozen; it moves on only
                    // between procedures.
                    if (!GetComponent<ProcedureComponent>().IsBusy())
                    {
                        UpdateMedicalCondition(deltaTime);
                        UpdateStateCollapsing();
                    }
                    break;
                case PatientState.OverriddenByHospitalization:
                    // In hospital the condition advances here only outside the two collapse
                    // states, and not once the patient is no longer hospitalized.
                    HospitalizationState hospitalizationState = GetComponent<HospitalizationComponent>().m_state.m_hospitalizationState;
                    if (GetComponent<HospitalizationComponent>().IsHospitalized() && hospitalizationState != HospitalizationState.CollapsingInBed && hospitalizationState != HospitalizationState.Collapsing)
                    {
                        UpdateMedicalCondition(deltaTime);
                    }
                    break;
                case PatientState.Leaving:
                    // Left makes IsHidden true, so a walked-out patient disappears only after the
                    // walk to the spawn position ends.
                    if (!GetComponent<WalkComponent>().IsBusy())
                    {
                        SwitchState(PatientState.Left);
                    }
                    break;
            }
        }

        /// <summary>
        /// The patient enters once the visit time has come; a time past 24 waits for midnight first.
        /// At the door the complained-about symptoms are told.
        /// </summary>
        private void UpdateStateSpawned()
        {
            float hours = DayTime.Instance.GetDayTimeHours();
            // Example: a visit time of 26 means 02:00 tomorrow. While the clock rises from 22.5 to
            // 23.9 nothing changes. When it wraps from 23.9 to 0.1, the hour drops below the last
            // one and the time becomes 2.
            if (m_state.m_fVisitTime >= 24f && hours < m_lastDayTimeHours)
            {
                m_state.m_fVisitTime -= 24f;
            }
            // Kept every frame so the next frame can see the wrap. It is not saved, so after
            // loading it starts at 0.
            m_lastDayTimeHours = hours;

            // Only a visit time already moved into today can match; with the example above, the
            // patient enters once the clock reaches 2.
            if (m_state.m_fVisitTime < 24f && hours >= m_state.m_fVisitTime)
            {
                // The told symptoms are resolved first, and then the possible diagnoses are
                // recomputed, before the insurance is told of the patient.
                m_state.m_medicalCondition.ResolveComplainedAboutSymptoms();
                m_state.m_medicalCondition.UpdatePossibleDiagnoses(m_entity, false);
                InsuranceManager.Instance.OnPatientSpawned(m_entity);
                SwitchState(PatientState.FindQueueMachine);
            }
        }

        /// <summary>
        /// In the office of the doctor or lab specialist who called the patient, once the walk and
        /// any procedure are over: examine, diagnose, treat, and send on.
        /// </summary>
        private void UpdateStateWithStaff()
        {
            ProcedureComponent procedureComponent = GetComponent<ProcedureComponent>();
            ProcedureQueue queue = procedureComponent.m_state.m_procedureQueue;
            Room waitingRoom = m_state.m_waitingRoom.GetEntity();

            // Arrived: the ticket display and the waiting queue are free for the next patient.
            if (waitingRoom != null)
            {
                // The display is cleared only when this patient is still its user, so the next
                // patient's call is not lost.
                TileObject queueObject = waitingRoom.GetFirstObjectWithTag("queue_next", GetComponent<WalkComponent>().Floor);
                if (queueObject != null && queueObject.User == m_entity)
                {
                    queueObject.User = null;
                }
                waitingRoom.DequeueCharacter(m_entity);
            }
            // The seat is no longer held once the patient is in the office.
            m_state.m_chair = null;

            Entity labSpecialist = m_state.m_labSpecialist.GetEntity();
            // The lab path comes first, but only while the specialist still holds this patient.
            if (labSpecialist != null && labSpecialist.GetComponent<BehaviorLabSpecialist>().CurrentPatient == m_entity)
            {
                // The front examination must be a lab one and must start. It leaves the queue only
                // after a successful start.
                if (queue.m_plannedExaminationStates.Count > 0 && IsLabExamination(queue.m_plannedExaminationStates[0].m_examination.Entry) &&
                    procedureComponent.StartExamination(queue.m_plannedExaminationStates[0].m_examination.Entry, null, labSpecialist))
                {
                    queue.m_plannedExaminationStates.RemoveAt(0);
                    // The state stays WaitingBeingCalled, so this method runs again once the
                    // examination procedure ends.
                    return;
                }

                // With no lab examination to start, the specialist is let go and the patient
                // returns to wait.
                FreeLabSpecialist();
                GoToWaitingRoom();
                return;
            }

            Entity doctor = m_state.m_doctor.GetEntity();
            // A doctor who has gone sends the patient back to the waiting room, where he is looked
            // for again.
            if (doctor == null)
            {
                GoToWaitingRoom();
                return;
            }

            if (queue.m_plannedExaminationStates.Count > 0)
            {
                GameDBExamination examination = queue.m_plannedExaminationStates[0].m_examination.Entry;
                // An office examination is run with the doctor; the same return brings the patient
                // back here after it.
                if (!IsLabExamination(examination) && procedureComponent.StartExamination(examination, doctor, null))
                {
                    queue.m_plannedExaminationStates.RemoveAt(0);
                    return;
                }

                // A lab examination is waited for in the waiting room.
                ReleaseDoctor();
                GoToWaitingRoom();
                return;
            }

            // Under player control nothing is diagnosed or treated here. Each frame returns, and
            // only the sent-home flag makes the patient leave, counted as untreated but not sent
            // away.
            if (GetControlMode() != PatientControlMode.AI)
            {
                if (m_state.m_sentHome)
                {
                    ReleaseDoctor();
                    Leave(false, false, false);
                }
                return;
            }

            if (m_state.m_medicalCondition.m_diagnosedMedicalCondition == null)
            {
                // The department's threshold decides whether the current evidence is enough.
                Diagnose(GetDepartment().m_departmentPersistentData.m_thresholdOfCertainty, false);
            }

            if (m_state.m_medicalCondition.m_diagnosedMedicalCondition == null)
            {
                // One new examination is planned at the end of an empty list, so the next call
                // starts it from the front.
                if (TryToScheduleExamination(true))
                {
                    return;
                }

                // Lab results still to come are waited for in the waiting room.
                if (queue.m_labProcedures.Count > 0)
                {
                    ReleaseDoctor();
                    GoToWaitingRoom();
                    return;
                }

                // Nothing left to examine: the best guess is taken.
                Diagnose(0, true);
                // A forced diagnosis is taken whenever a possible diagnosis exists, so this is
                // null only when none is left. The patient then leaves sent away and untreated.
                if (m_state.m_medicalCondition.m_diagnosedMedicalCondition == null)
                {
                    ReleaseDoctor();
                    Leave(true, false, false);
                    return;
                }
            }

            // Treatments are planned from the diagnosis, and then only the front one is tried.
            TryToScheduleTreatments();
            if (queue.m_plannedTreatmentStates.Count > 0)
            {
                // Success keeps the state, so later calls start the next treatments; a
                // hospitalization switches the state away. Failure names the front treatment in
                // the notice and sends the patient away untreated.
                if (!TryToStartScheduledTreatment(EquipmentListRules.ANY, 0))
                {
                    NotificationManager.GetInstance().AddMessage(m_entity, "NOTIF_NO_TREATMENT", StringTable.GetInstance().GetLocalizedText(queue.m_plannedTreatmentStates[0].m_treatment.Entry.DatabaseID.ToString()));
                    ReleaseDoctor();
                    Leave(true, false, false);
                }
                return;
            }

            // Reached only when diagnosed with no examination or treatment left planned.
            FinishTreatment();
        }

        /// <summary>
        /// The sample was handed over, or the results were collected.
        /// </summary>
        private void UpdateStateAtStatLab()
        {
            // One action per visit: the first pending sample is handed over, or else the first
            // ready result is collected.
            ProcedureQueue queue = GetComponent<ProcedureComponent>().m_state.m_procedureQueue;
            LabProcedure sample = queue.GetFirstLabSampleToDeliver();
            if (sample != null)
            {
                // The lab specialist must still be set here, because the sample is assigned to his
                // home room.
                sample.m_state.m_statLab = m_state.m_labSpecialist.GetEntity().GetComponent<EmployeeComponent>().m_state.m_homeRoom.GetEntity();
                sample.SwitchState(LabProcedureState.DeliveredToStatLab);
            }
            else
            {
                LabProcedure results = queue.GetFirstLabProcedureWithResultReady();
                if (results != null)
                {
                    // The finding is recorded under the examination's lab-testing examination,
                    // with the symptoms revealed by the sample's own examination.
                    GameDBExamination testing = results.m_state.m_examination.Entry.LabTestingExaminationRef.Entry;
                    queue.m_finishedExaminations.Add(new ExaminationState() { m_examination = testing, m_discoveredSymptoms = m_state.m_medicalCondition.RevealSymptoms(results.m_state.m_examination.Entry) });
                    m_state.m_medicalCondition.UpdatePossibleDiagnoses(m_entity, false);
                    m_examinationsDirty = true;
                    // The result is finished, taken off the patient's lab list and destroyed, in
                    // that order.
                    results.SwitchState(LabProcedureState.Finished);
                    queue.m_labProcedures.Remove(results);
                    results.Destroy();
                }
            }

            // Each visit ends the same way, even when there was nothing to hand over or collect.
            FreeLabSpecialist();
            GoToWaitingRoom();
        }

        /// <summary>
        /// Cured in the clinic: the insurance pays and the patient goes home.
        /// </summary>
        private void FinishTreatment()
        {
            Department department = GetDepartment();
            // A patient sent away or sent home by the player gives no insurance money, but still
            // counts as treated.
            if (ShouldPatientPay())
            {
                department.Pay(GetInsurancePayment(true), PaymentCategory.INSURANCE_CLINIC, m_entity);
            }
            department.m_departmentPersistentData.m_todaysStatistics.m_treatedPatients++;
            department.m_departmentPersistentData.m_todaysStatistics.m_clinicTreated++;

            if (m_state.m_doctor.GetEntity() != null)
            {
                // The doctor's counts are read before ReleaseDoctor; the doctor pointer itself is
                // kept.
                m_state.m_doctor.GetEntity().GetComponent<BehaviorDoctor>().m_state.m_todaysStatistics.m_treated++;
                m_state.m_doctor.GetEntity().GetComponent<BehaviorDoctor>().m_state.m_allTimeStatisics.m_treated++;
            }

            GetComponent<MoodComponent>().AddSatisfactionModifier("SAT_MOD_PATIENT_CURED");
            ReleaseDoctor();
            // These flags make Leave count the patient as cured and make him walk out.
            Leave(false, false, true);
        }

        private void ReleaseDoctor()
        {
            Entity doctor = m_state.m_doctor.GetEntity();
            // Only the doctor's link is cleared, and only while it still points at this patient;
            // m_doctor stays set.
            if (doctor != null && doctor.GetComponent<BehaviorDoctor>().CurrentPatient == m_entity)
            {
                doctor.GetComponent<BehaviorDoctor>().CurrentPatient = null;
            }
        }

        private static bool IsLabExamination(GameDBExamination examination)
        {
            // A procedure that requires room tags marks a lab examination; null or empty tags mean
            // one the doctor does in the office.
            return examination.Procedure.RequiredRoomTags != null && examination.Procedure.RequiredRoomTags.Length > 0;
        }

        /// <summary>
        /// The patient walks out. sentAway: turned away untreated; immediately: gone without
        /// walking; cured: the visit ended with the treatment.
        /// </summary>
        public void Leave(bool sentAway, bool immediately, bool cured)
        {
            // Flags, statistics and player-control times are handled only on the first call; the
            // cleanup below runs on every call.
            if (m_state.m_patientState != PatientState.Leaving && m_state.m_patientState != PatientState.Left)
            {
                if (sentAway)
                {
                    m_state.m_sentAway = true;
                }

                // A clinic patient is also counted as clinic-untreated; a hospitalized one is
                // counted only in the overall total. Example: FinishTreatment passes cured true,
                // so nothing is counted.
                if (!cured)
                {
                    m_state.m_untreated = true;
                    if (GetDepartment() != null)
                    {
                        GetDepartment().m_departmentPersistentData.m_todaysStatistics.m_untreatedPatients++;
                        if (m_state.m_patientState != PatientState.OverriddenByHospitalization)
                        {
                            GetDepartment().m_departmentPersistentData.m_todaysStatistics.m_clinicUntreated++;
                        }
                    }
                }

                if (GetControlMode() == PatientControlMode.PlayerControl)
                {
                    CheckPlayerControlTimes(m_state.m_shownInControlledUITime);
                }
            }

            // Any reservation, lab specialist, queue place, reserved tile and seat are all given
            // back before the patient goes.
            GetComponent<ProcedureComponent>().CancelReservation();
            FreeLabSpecialist();
            if (m_state.m_waitingRoom.GetEntity() != null)
            {
                m_state.m_waitingRoom.GetEntity().DequeueCharacter(m_entity);
            }
            if (m_state.m_reservedWaitingRoomTile != Vector2i.ZERO_VECTOR)
            {
                MapScriptInterface.Instance.FreeTile(m_state.m_reservedWaitingRoomTile, GetComponent<WalkComponent>().GetFloorIndex());
                m_state.m_reservedWaitingRoomTile = Vector2i.ZERO_VECTOR;
            }
            m_state.m_chair = null;

            // Gone at once: the patient is hidden from this frame, without walking out.
            if (immediately)
            {
                SwitchState(PatientState.Left);
                return;
            }

            // The walk always goes to a random spawn position on floor 0; Update turns Leaving
            // into Left when it ends.
            GetComponent<WalkComponent>().SetDestination(MapScriptInterface.Instance.GetRandomSpawnPosition(), 0, MovementType.WALKING);
            SwitchState(PatientState.Leaving);
        }

        public void SetDoctor(Entity doctor)
        {
            // A null doctor clears the current one without touching the history.
            m_state.m_doctor = doctor;
            // The doctor is added to the history unless Contains already finds him there.
            if (doctor != null && !m_state.m_pastDoctors.Contains(doctor))
            {
                m_state.m_pastDoctors.Add(doctor);
            }
        }

        public bool CheckDoctorValid()
        {
            return m_state.m_doctor.CheckEntity();
        }

        /// <summary>
        /// Unlike ReleaseDoctor, this also drops the patient's own pointer, so
        /// CheckScheduledExamination can look for a specialist again.
        /// </summary>
        public void FreeLabSpecialist()
        {
            Entity labSpecialist = m_state.m_labSpecialist.GetEntity();
            if (labSpecialist != null && labSpecialist.GetComponent<BehaviorLabSpecialist>().CurrentPatient == m_entity)
            {
                labSpecialist.GetComponent<BehaviorLabSpecialist>().CurrentPatient = null;
            }
            m_state.m_labSpecialist = null;
        }

        /// <summary>
        /// A lab examination next in line gets a lab specialist, busy or not; one nobody in the
        /// hospital can do is dropped.
        /// </summary>
        public void CheckScheduledExamination()
        {
            // The planned list must not be empty, since its front entry is read.
            GameDBExamination examination = GetComponent<ProcedureComponent>().m_state.m_procedureQueue.m_plannedExaminationStates[0].m_examination.Entry;
            // Office examinations need no specialist, and a patient who already has one keeps him.
            if (!IsLabExamination(examination) || m_state.m_labSpecialist != null)
            {
                return;
            }

            m_state.m_labSpecialist = FindLabSpecialist(examination, false);
            // With nobody to do it, the examination is dropped from the front of the list so the
            // next one can be tried.
            if (m_state.m_labSpecialist == null)
            {
                NotificationManager.GetInstance().AddMessage(m_entity, "NOTIF_NO_TREATMENT", StringTable.GetInstance().GetLocalizedText(examination.DatabaseID.ToString()));
                GetComponent<ProcedureComponent>().m_state.m_procedureQueue.m_plannedExaminationStates.RemoveAt(0);
            }
        }

        public void GoToOffice()
        {
            // The call procedure is started with the patient's lab specialist, which may be null.
            // The waiting-room tile is then freed, and Update waits in WaitingBeingCalled until
            // the procedure ends.
            GetComponent<ProcedureComponent>().StartProcedure(Database.Instance.GetEntry<GameDBProcedure>("CONTROL_PROCEDURE_CALL_PATIENT"), m_entity, null, null, m_state.m_labSpecialist.GetEntity(), AccessRights.PATIENT_PROCEDURE);

            if (m_state.m_reservedWaitingRoomTile != Vector2i.ZERO_VECTOR)
            {
                MapScriptInterface.Instance.FreeTile(m_state.m_reservedWaitingRoomTile, GetComponent<WalkComponent>().GetFloorIndex());
                m_state.m_reservedWaitingRoomTile = Vector2i.ZERO_VECTOR;
            }

            SwitchState(PatientState.WaitingBeingCalled);
        }

        /// <summary>
        /// Moves the patient to another department; a hospitalized one then gets a stay there.
        /// </summary>
        public void ChangeDepartment(Department department, bool hospitalized, bool playerControlled = false)
        {
            // The patient always leaves the old department's list, but moving within the same
            // department is not counted as a transfer.
            if (m_state.m_department.GetEntity() != null)
            {
                m_state.m_department.GetEntity().RemovePatient(m_entity);
                if (department != m_state.m_department.GetEntity())
                {
                    m_state.m_department.GetEntity().m_departmentPersistentData.m_todaysStatistics.m_sentToOtherDepartment++;
                }
            }

            m_state.m_department = department;
            // A null department leaves the patient without one, and no hospital place is looked
            // for.
            if (department == null)
            {
                return;
            }
            department.AddPatient(m_entity);

            if (hospitalized)
            {
                GetComponent<HospitalizationComponent>().CheckHospitalizationPlace(false, playerControlled);
            }
        }

        public GameDBDepartment BelongsToDepartment()
        {
            if (m_state.m_medicalCondition.m_diagnosedMedicalCondition != null)
            {
                // The diagnosis is preferred, so a misdiagnosed patient is routed by his diagnosis
                // and not by his real condition.
                return m_state.m_medicalCondition.m_diagnosedMedicalCondition.Entry.DepartmentRef.Entry;
            }
            return m_state.m_medicalCondition.m_gameDBMedicalCondition.Entry.DepartmentRef.Entry;
        }

        /// <summary>
        /// Undiagnosed, and the possible diagnoses belong to different departments.
        /// </summary>
        public bool DepartmentIsUnclear()
        {
            if (m_state.m_medicalCondition.m_diagnosedMedicalCondition != null)
            {
                return false;
            }

            foreach (PossibleDiagnosis possibleDiagnosis in m_state.m_medicalCondition.m_possibleDiagnoses)
            {
                // Each possible diagnosis is compared with the first one. An empty list, or one
                // whose entries all share one department, gives false.
                if (possibleDiagnosis.m_diagnosis.Entry.DepartmentRef.Entry != m_state.m_medicalCondition.m_possibleDiagnoses[0].m_diagnosis.Entry.DepartmentRef.Entry)
                {
                    return true;
                }
            }
            return false;
        }

        public PatientControlMode GetControlMode()
        {
            return m_state.m_controlMode;
        }

        public SymptomHazard GetWorstKnownHazard()
        {
            return m_state.m_medicalCondition.GetWorstKnownHazard(null);
        }

        public bool HasBeenTreated()
        {
            return m_state.m_medicalCondition.HasBeenTreated(GetComponent<ProcedureComponent>().m_state.m_procedureQueue);
        }

        /// <summary>
        /// Treated, and for the condition the patient actually has.
        /// </summary>
        public bool HasBeenCorrectlyTreated()
        {
            return HasBeenTreated() && !HasBeenIncorrectlyDiagnosed();
        }

        public bool HasBeenIncorrectlyDiagnosed()
        {
            // An undiagnosed patient never counts as incorrectly diagnosed.
            return m_state.m_medicalCondition.m_diagnosedMedicalCondition != null && m_state.m_medicalCondition.m_diagnosedMedicalCondition != m_state.m_medicalCondition.m_gameDBMedicalCondition;
        }

        public void ResolveComplainedAboutSymptoms()
        {
            m_state.m_medicalCondition.ResolveComplainedAboutSymptoms();
        }

        /// <summary>
        /// A surgery is planned for a known symptom of High hazard.
        /// </summary>
        public bool HasCriticalSurgeryPlanned()
        {
            foreach (PlannedTreatmentState plannedTreatmentState in GetComponent<ProcedureComponent>().m_state.m_procedureQueue.m_plannedTreatmentStates)
            {
                if (plannedTreatmentState.m_treatment.Entry.TreatmentType != TreatmentType.SURGERY)
                {
                    continue;
                }

                foreach (Symptom symptom in m_state.m_medicalCondition.m_symptoms)
                {
                    // Only symptoms that are visible and active count, and the planned surgery
                    // must treat that symptom.
                    if (!symptom.m_hidden && symptom.m_active && symptom.m_symptom.Entry.Hazard == SymptomHazard.High && MedicalCondition.IsTreatedBy(symptom.m_symptom.Entry, plannedTreatmentState.m_treatment.Entry))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public bool IsInWaitingRoom()
        {
            // GoingToWaitingRoom is not included; the patient counts only once he has reached the
            // room.
            return m_state.m_patientState == PatientState.WaitingGoingToChair || m_state.m_patientState == PatientState.WaitingSitting ||
                   m_state.m_patientState == PatientState.WaitingStandingIdle || m_state.m_patientState == PatientState.Wandering;
        }

        /// <summary>
        /// Waiting for the clinic: in the waiting room or being called from it.
        /// </summary>
        public bool IsWaiting()
        {
            return IsInWaitingRoom() || m_state.m_patientState == PatientState.WaitingBeingCalled;
        }

        public string GetStateDescription()
        {
            // The key is built from the enum name; for example, Collapsing gives
            // PATIENT_STATE_Collapsing.
            return StringTable.GetInstance().GetLocalizedText("PATIENT_STATE_" + m_state.m_patientState);
        }

        /// <summary>
        /// Plans an examination that can discover a hidden symptom of the likeliest possible
        /// diagnoses; with preferOffice one the doctor does himself comes first.
        /// </summary>
        public bool TryToScheduleExamination(bool preferOffice)
        {
            ProcedureQueue queue = GetComponent<ProcedureComponent>().m_state.m_procedureQueue;
            GameDBExamination found = null;

            // Diagnoses and their symptoms are scanned in list order. Symptoms that are already
            // known, or that have no examinations, are skipped.
            foreach (PossibleDiagnosis possibleDiagnosis in m_state.m_medicalCondition.m_possibleDiagnoses)
            {
                foreach (var conditionSymptom in possibleDiagnosis.m_diagnosis.Entry.Symptoms)
                {
                    GameDBSymptom symptom = conditionSymptom.GameDBSymptomRef.Entry;
                    if (m_state.m_medicalCondition.IsKnown(symptom) || symptom.Examinations == null)
                    {
                        continue;
                    }

                    foreach (var examinationRef in symptom.Examinations)
                    {
                        GameDBExamination examination = examinationRef.Entry;
                        // The first examination not yet done or planned is kept. With
                        // preferOffice, a later office examination replaces a kept lab one;
                        // example: lab X then office Y gives Y, and nothing replaces an office one
                        // once found.
                        if (!queue.IsExaminationDoneOrPlanned(examination) && (found == null || (preferOffice && IsLabExamination(found) && !IsLabExamination(examination))))
                        {
                            found = examination;
                        }
                    }
                }
            }

            if (found == null)
            {
                return false;
            }
            // At most one examination is added per call, at the end of the list.
            queue.m_plannedExaminationStates.Add(new PlannedExaminationState() { m_examination = found });
            return true;
        }

        /// <summary>
        /// Plans the first treatment of every symptom of the diagnosis that has none given or
        /// planned; a stay is not planned again for a patient in hospital.
        /// </summary>
        public void TryToScheduleTreatments()
        {
            if (m_state.m_medicalCondition.m_diagnosedMedicalCondition == null)
            {
                return;
            }

            ProcedureComponent procedureComponent = GetComponent<ProcedureComponent>();
            foreach (var conditionSymptom in m_state.m_medicalCondition.m_diagnosedMedicalCondition.Entry.Symptoms)
            {
                GameDBSymptom symptom = conditionSymptom.GameDBSymptomRef.Entry;
                // Symptoms with no treatments, or with one already given or planned, are left
                // alone, so repeated calls do not plan a treatment for the same symptom twice.
                if (symptom.Treatments == null || symptom.Treatments.Length == 0 || procedureComponent.HasTreatmentForSymptom(symptom) || procedureComponent.HasPlannedTreatmentForSymptom(symptom))
                {
                    continue;
                }

                // Only the first listed treatment of a symptom is ever planned.
                GameDBTreatment treatment = symptom.Treatments[0].Entry;
                if (treatment.TreatmentType == TreatmentType.HOSPITALIZATION && GetComponent<HospitalizationComponent>().IsHospitalized())
                {
                    continue;
                }
                procedureComponent.m_state.m_procedureQueue.m_plannedTreatmentStates.Add(new PlannedTreatmentState() { m_treatment = treatment });
            }
        }

        /// <summary>
        /// Starts the planned treatment where the patient is: a prescription or receipt from the
        /// doctor, a stay in hospital, or for a surgery first the hospitalization it needs.
        /// </summary>
        public bool TryToStartScheduledTreatment(EquipmentListRules equipmentListRules, int queueIndex)
        {
            ProcedureComponent procedureComponent = GetComponent<ProcedureComponent>();
            HospitalizationComponent hospitalizationComponent = GetComponent<HospitalizationComponent>();
            // queueIndex must be within the planned treatment list.
            GameDBTreatment treatment = procedureComponent.m_state.m_procedureQueue.m_plannedTreatmentStates[queueIndex].m_treatment.Entry;

            if (treatment.TreatmentType == TreatmentType.PRESCRIPTION || treatment.TreatmentType == TreatmentType.RECEIPT)
            {
                // Prescriptions and receipts run with the doctor in the room where the patient
                // stands. The treatment moves on only after a successful start.
                if (!procedureComponent.StartTreatment(treatment, m_state.m_doctor.GetEntity(), MapScriptInterface.Instance.GetRoomAt(GetComponent<WalkComponent>())))
                {
                    return false;
                }
                procedureComponent.SwitchToNextTreatment(queueIndex);
                return true;
            }

            // In hospital only a new hospitalization is accepted: it replaces the stay and
            // restarts the clock with the treatment's DurationHours. Anything else returns false.
            if (hospitalizationComponent.IsHospitalized())
            {
                if (treatment.TreatmentType != TreatmentType.HOSPITALIZATION)
                {
                    return false;
                }
                procedureComponent.SwitchToNextTreatment(queueIndex);
                hospitalizationComponent.SetHospitalized(treatment, null);
                hospitalizationComponent.m_state.m_elapsedHospitalizationTime = 0f;
                hospitalizationComponent.m_state.m_prescribedHospitalizationTime = treatment.DurationHours;
                return true;
            }

            // From the clinic into hospital; a surgery stays planned for the ward to run.
            if (treatment.TreatmentType == TreatmentType.HOSPITALIZATION)
            {
                procedureComponent.SwitchToNextTreatment(queueIndex);
                m_state.m_requestedHospitalizationTreatment = treatment;
            }
            else
            {
                // The stay comes from the procedure component, while the surgery entry itself
                // remains in the list.
                m_state.m_requestedHospitalizationTreatment = procedureComponent.GetSurgeryHospitalizationTreatment();
            }

            // From here the hospitalization component takes over, and the doctor is free for the
            // next patient.
            GetDepartment().m_departmentPersistentData.m_todaysStatistics.m_clinicHospitalized++;
            ReleaseDoctor();
            SwitchState(PatientState.OverriddenByHospitalization);
            hospitalizationComponent.CheckHospitalizationPlace(false);
            return true;
        }

        /// <summary>
        /// The likeliest possible diagnosis is taken once its share reaches the threshold; force
        /// takes it in any case.
        /// </summary>
        public void Diagnose(int thresholdOfCertainty, bool force)
        {
            MedicalCondition medicalCondition = m_state.m_medicalCondition;
            // The list is recomputed first, so its first entry is the one judged.
            medicalCondition.UpdatePossibleDiagnoses(m_entity, false);

            // Example: with a threshold of 70 and a top probability of 65 nothing is taken, while
            // force takes it anyway. An empty list never gives a diagnosis.
            if (medicalCondition.m_possibleDiagnoses.Count > 0 && (force || medicalCondition.m_possibleDiagnoses[0].m_probability >= thresholdOfCertainty))
            {
                medicalCondition.m_diagnosedMedicalCondition = medicalCondition.m_possibleDiagnoses[0].m_diagnosis.Entry;
                m_examinationsDirty = true;
            }
        }

        public void SetupCollapseProcedure(bool keepSymptom)
        {
            // A collapse symptom must be set. Clearing it, when keepSymptom is false, stops the
            // waiting states from starting the collapse again.
            m_state.m_collapseProcedure = m_state.m_collapseSymptom.m_symptom.Entry.CollapseProcedureRef.Entry;
            if (!keepSymptom)
            {
                m_state.m_collapseSymptom = null;
            }
        }

        /// <summary>
        /// The condition moves on (MedicalCondition.Update): a symptom that shows itself is known
        /// and, in hospital, reacted to; a collapse is left to the patient's state or the
        /// hospitalization; a death is triggered.
        /// </summary>
        private void UpdateMedicalCondition(float deltaTime)
        {
            Symptom symptom;
            // The second argument is true while a collapse is pending or its procedure is set.
            switch (m_state.m_medicalCondition.Update(deltaTime, m_state.m_collapseSymptom != null || m_state.m_collapseProcedure != null, out symptom))
            {
                case MedicalConditionChange.SymptomActivated:
                    m_state.m_medicalCondition.UpdatePossibleDiagnoses(m_entity, false);
                    m_examinationsDirty = true;
                    if (GetComponent<HospitalizationComponent>().IsHospitalized())
                    {
                        GetComponent<HospitalizationComponent>().ActivatedSymptomCheck(deltaTime);
                    }
                    break;
                case MedicalConditionChange.Collapse:
                    // The waiting states read this and call GoToCollapse on the same frame.
                    m_state.m_collapseSymptom = symptom;
                    break;
                case MedicalConditionChange.DeathTriggered:
                    // The flag only marks the death; UpdateStateCollapsing carries it out.
                    m_state.m_deathTriggered = true;
                    break;
            }
        }

        /// <summary>
        /// A waiting outpatient gives up his place, seat and tile and goes down on the free tile
        /// closest to the middle of the waiting room.
        /// </summary>
        private void GoToCollapse()
        {
            // This must come first, because it needs the collapse symptom and then clears it.
            SetupCollapseProcedure(false);
            WalkComponent walkComponent = GetComponent<WalkComponent>();
            Room waitingRoom = m_state.m_waitingRoom.GetEntity();
            // The room centre is read before the room pointer is cleared below. Without a room,
            // the patient goes down near the tile where he stands.
            Vector2i near = waitingRoom != null ? waitingRoom.GetCenter().ToVector2i() : walkComponent.GetCurrentTile();
            if (waitingRoom != null)
            {
                waitingRoom.DequeueCharacter(m_entity);
                m_state.m_waitingRoom = null;
            }
            if (m_state.m_reservedWaitingRoomTile != Vector2i.ZERO_VECTOR)
            {
                MapScriptInterface.Instance.FreeTile(m_state.m_reservedWaitingRoomTile, walkComponent.GetFloorIndex());
                m_state.m_reservedWaitingRoomTile = Vector2i.ZERO_VECTOR;
            }
            m_state.m_chair = null;

            walkComponent.SetDestination(MapScriptInterface.Instance.FindClosestTileToCollapseOn(near, walkComponent.GetFloorIndex()), walkComponent.GetFloorIndex(), MovementType.WALKING);
            SwitchState(PatientState.GoingToCollapse);
        }

        private void Collapse()
        {
            GetComponent<SpeechComponent>().SetBubble("BUBBLE_COLLAPSE", 5f);
            // Bookmarked patients get their own notice.
            NotificationManager.GetInstance().AddMessage(m_entity, m_state.m_bookmarked ? "NOTIF_FAVORITE_PATIENT_COLLAPSING" : "NOTIF_PATIENT_COLLAPSING");
            GetDepartment().m_departmentPersistentData.m_todaysStatistics.m_clinicCollapsed++;
            m_state.m_collapseCount++;
            SwitchState(PatientState.Collapsing);
        }

        /// <summary>
        /// The collapsed outpatient dies once death is triggered; otherwise a free doctor of the
        /// clinic performs the collapse procedure where he lies, and after it he waits again.
        /// </summary>
        private void UpdateStateCollapsing()
        {
            // A triggered death takes priority over any treatment of the collapse.
            if (m_state.m_deathTriggered)
            {
                GetComponent<HospitalizationComponent>().Die();
                SwitchState(PatientState.Dead);
                return;
            }

            // With no collapse procedure left, the patient gets up and returns to wait.
            if (m_state.m_collapseProcedure == null)
            {
                GoToWaitingRoom();
                return;
            }

            // A new clinic doctor is looked for when the current one is gone or is not free for
            // this patient.
            if (m_state.m_doctor.GetEntity() == null || !m_state.m_doctor.GetEntity().GetComponent<BehaviorDoctor>().IsFree(m_entity))
            {
                FindClinicDoctor();
            }

            ProcedureComponent procedureComponent = GetComponent<ProcedureComponent>();
            // If the scene is not available now, the state stays Collapsing and the reservation is
            // tried again on a later frame.
            if (procedureComponent.ReserveProcedure(m_state.m_collapseProcedure.Entry, m_entity, GetDepartment(), null, AccessRights.PATIENT_PROCEDURE, m_state.m_collapseProcedure.Entry.DatabaseID.ToString()) == ProcedureSceneAvailability.AVAILABLE)
            {
                procedureComponent.StartReservedProcedure(m_state.m_collapseProcedure.Entry, m_entity);
            }
        }

        /// <summary>
        /// A need above 80 is fulfilled by its procedure when one is available now.
        /// </summary>
        public bool CheckNeeds(AccessRights accessRights)
        {
            ProcedureComponent procedureComponent = GetComponent<ProcedureComponent>();
            // Needs are checked in list order, and the first need above 80 with a procedure that
            // can run on free equipment is started; at most one per call.
            foreach (Need need in GetComponent<MoodComponent>().m_state.m_needs)
            {
                GameDBNeed gameDBNeed = need.m_need.Entry;
                if (need.m_currentValue > 80f && gameDBNeed.ProcedureRef != null &&
                    procedureComponent.GetProcedureAvailabilty(gameDBNeed.ProcedureRef.Entry, m_entity, GetDepartment(), accessRights, EquipmentListRules.ONLY_FREE) == ProcedureSceneAvailability.AVAILABLE)
                {
                    procedureComponent.StartNeedProcedure(gameDBNeed, GetDepartment(), accessRights);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The insurance pays for a visit that was not cut short by the player.
        /// </summary>
        public bool ShouldPatientPay()
        {
            return !m_state.m_sentAway && !m_state.m_sentHome;
        }

        /// <summary>
        /// What the insurance pays for the diagnosed condition (the actual one if undiagnosed).
        /// </summary>
        public int GetInsurancePayment(bool forPayment)
        {
            // Like BelongsToDepartment, a misdiagnosed patient is paid for at the rate of the
            // diagnosed condition.
            GameDBPointer<GameDBMedicalCondition> condition = m_state.m_medicalCondition.m_diagnosedMedicalCondition != null ? m_state.m_medicalCondition.m_diagnosedMedicalCondition : m_state.m_medicalCondition.m_gameDBMedicalCondition;
            return condition.Entry.InsurancePayment;
        }

        public void CountDeadPatient()
        {
            // The patient must still belong to a department.
            GetDepartment().m_departmentPersistentData.m_todaysStatistics.m_deadPatients++;
        }

        public override Department GetDepartment()
        {
            return m_state.m_department.GetEntity();
        }

        public override bool IsHidden()
        {
            // A patient is hidden before arrival and after leaving.
            return m_state.m_patientState == PatientState.Spawned || m_state.m_patientState == PatientState.SpawnedFromDisabledInsurance || m_state.m_patientState == PatientState.Left;
        }

        public override bool IsBookmarked()
        {
            return m_state.m_bookmarked;
        }

        public override void ReceiveMessage(Message message)
        {
            // Only the bladder and hunger messages change a need; any other message is ignored.
            string needID = message.m_messageID == Messages.BLADDER_REDUCED ? "NEED_BLADDER" : message.m_messageID == Messages.HUNGER_REDUCED ? "NEED_HUNGER_PATIENT" : null;
            if (needID != null)
            {
                Need need = GetComponent<MoodComponent>().GetNeed(needID);
                // Example: with hunger at 90, an amount of 30 leaves 60, while an amount of 100
                // stops at 0 and never goes negative.
                need.m_currentValue = System.Math.Max(0f, need.m_currentValue - message.m_amount);
            }
        }

        public AccessRights GetAccessRights()
        {
            return AccessRights.PATIENT;
        }
    }
}
