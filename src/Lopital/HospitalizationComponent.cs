/*
 * Drives a hospitalized patient through a per-frame state machine. Update adds frame time to the
 * state, stay and step timers, drops a bed whose entity is gone, flags patients of a closed
 * department as sent away, and then calls the handler for m_state.m_hospitalizationState. InBed is
 * the hub: there SelectNextStep picks the next doctor, treatment, examination, placement or
 * release, while CheckNeeds, CheckForBed, CheckPatientPlacement and CheckHospitalizationPlace move
 * the patient between beds, rooms and departments. Every state change goes through SwitchState,
 * which zeroes the per-state timer that the half-hour and two-hour timeouts are measured against.
 * Saved data lives only in m_state, which GetPersistentData hands out, and Update expects
 * BehaviorPatient to be in OverriddenByHospitalization while a treatment is set.
 */
using System;
using System.Collections.Generic;
using GLib;
using UnityEngine;

namespace Lopital
{
    /// <summary>
    /// Component on a patient entity that takes over from BehaviorPatient for the length of a stay.
    /// It holds the treatment that defines the stay, the assigned bed and the flags for meals,
    /// medicine, stabilization and reporting, and acts on them once per Update call through the
    /// handlers below.
    /// </summary>
    public class HospitalizationComponent : GLib.Component
    {
        /// <summary>
        /// Saved state of the stay. Both constructors leave m_monitoringObjects non-null, because
        /// GetMonitored and StopMonitoring clear and iterate the list without checking it.
        /// </summary>
        public HospitalizationComponentPersistentData m_state;

        /// <summary>
        /// Random pause in seconds between SelectNextStep attempts in InBed and UnclearDiagnose. A
        /// new value in the 0.5 to 0.9 range is drawn after each attempt that found nothing to do;
        /// it starts at 0, so the first attempt is not delayed.
        /// </summary>
        public float m_updateDelay = 0;
        /// <summary>
        /// Seconds since the last step attempt. Update adds the frame time every frame, and a
        /// failed attempt or a Sleeping check resets it. Neither delay field is part of m_state, so
        /// both restart at 0 after loading.
        /// </summary>
        public float m_nextStepDelay = 0;

        /// <summary>
        /// Used for a patient without saved data: starts from a new state object and gives it an
        /// empty monitoring list.
        /// </summary>
        public HospitalizationComponent(GLib.Entity entity) : base(entity)
        {
            m_state = new HospitalizationComponentPersistentData();
            m_state.m_monitoringObjects = new List<EntityIDPointer<TileObject>>();
        }

        /// <summary>
        /// Restores a saved stay by taking the given state object as it is. Only a missing
        /// monitoring list is replaced, since the device code below needs a list to work on.
        /// </summary>
        public HospitalizationComponent(GLib.Entity entity, HospitalizationComponentPersistentData state) : base(entity)
        {
            m_state = state;
            if (m_state.m_monitoringObjects == null)
            {
                m_state.m_monitoringObjects = new List<EntityIDPointer<TileObject>>();
            }
        }

        /// <summary>
        /// The only place where the hospitalization state changes. Besides storing the new state it
        /// zeroes m_timeInState and the player-control waiting time, so every timeout below counts
        /// from the latest switch. This also happens when the new state equals the old one;
        /// CheckNeeds and the meal and free-time handlers use that to restart the InBed rest timer.
        /// </summary>
        public void SwitchState(HospitalizationState state)
        {
            if (WillCollapse())
            {
                m_entity.Log("Hospitalized character " + m_entity.Name + " switched to " + m_state.m_hospitalizationState);
            }

            m_state.m_hospitalizationState = state;
            m_state.m_timeInState = 0f;
            m_state.m_playerControlwaitingTime = 0f;

            if (SettingsManager.Instance.m_debugSettings.m_printStateChangesInBehaviors.m_value)
            {
                m_entity.Log("Hospitalized character " + m_entity.Name + " switched to " + m_state.m_hospitalizationState);
            }
        }

        /// <summary>
        /// Entry point for a patient who arrives collapsed. BehaviorPatient is parked in
        /// OverriddenByHospitalization first, which Update checks once a treatment is set. The
        /// Collapsing handler then waits for the running procedure to finish before moving to
        /// InBed.
        /// </summary>
        public void StartAsCollapsed()
        {
            m_entity.GetComponent<BehaviorPatient>().SwitchState(PatientState.OverriddenByHospitalization);
            SwitchState(HospitalizationState.Collapsing);
        }

        /// <summary>
        /// Per-frame driver. Timers are advanced before any handler runs, so the handler called at
        /// the end already sees this frame's time.
        /// </summary>
        public override void Update(float deltaTime)
        {
            // m_timeInState is what the per-state timeouts compare against, in real seconds.
            // m_checkUpTime grows in every state.
            m_state.m_timeInState += deltaTime;
            m_state.m_checkUpTime += deltaTime;
            // Stay time counts only while the patient is actually in the stay. Waits for a bed,
            // transport or stabilization, every stretcher trip and NoHospitalization are excluded,
            // so a patient stuck waiting does not use up the prescribed hours that
            // IsHospitalizationTimeOver checks.
            if (ShouldCoundHospitalizationTime())
            {
                m_state.m_elapsedHospitalizationTime += deltaTime;
            }

            m_nextStepDelay += deltaTime;

            // A bed pointer can outlive its entity when the bed is removed from the map. It is
            // cleared here, so later code that tests m_bed for null no longer sees a removed bed.
            if (m_state.m_bed != null && m_state.m_bed.GetEntity() == null)
            {
                m_state.m_bed = null;
                m_entity.LogError("Cleared deleted bed!");
            }

            // Closing a department does not move its patients directly. Only the sent-away flag is
            // set; handlers such as InBed, Sleeping and the waiting and blocked states check it
            // and request an ambulance.
            Department department = m_entity.GetComponent<BehaviorPatient>().GetDepartment();
            if (department != null && department.IsClosed())
            {
                m_entity.GetComponent<BehaviorPatient>().m_state.m_sentAway = true;
            }

            // Without a treatment, most handlers would dereference it, so only two states still
            // run: NoHospitalization keeps retrying placement while a bed is held, and
            // WaitingForTransport keeps looking for an ambulance. Every other state stays frozen
            // until a treatment is set again.
            if (m_state.m_hospitalizationTreatment == null)
            {
                if (m_state.m_hospitalizationState == HospitalizationState.NoHospitalization && m_state.m_bed != null)
                {
                    UpdateStateNoHospitalization();
                }
                else if (m_state.m_hospitalizationState == HospitalizationState.WaitingForTransport)
                {
                    UpdateStateWaitingForTransport();
                }

                return;
            }

            // Only a log entry: when BehaviorPatient is not suspended, both behaviors run, and the
            // frame continues anyway.
            if (m_entity.GetComponent<BehaviorPatient>().m_state.m_patientState != PatientState.OverriddenByHospitalization)
            {
                m_entity.LogError("Both HospitalizationComponent and BehaviorPatient active!");
            }

            // MoodComponent.KeepReset is called every frame for ICU and trauma stays and for
            // patients with an immobile symptom. This is the same group that CheckNeeds keeps from
            // walking to needs or free time.
            if (m_state.m_hospitalizationTreatment == Database.Instance.GetEntry<GameDBTreatment>("TRT_HOSPITALIZATION_ICU") ||
                m_state.m_hospitalizationTreatment == Database.Instance.GetEntry<GameDBTreatment>("TRT_HOSPITALIZATION_TRAUMA") ||
                m_entity.GetComponent<BehaviorPatient>().m_state.m_medicalCondition.HasImmobileSymptom())
            {
                m_entity.GetComponent<MoodComponent>().KeepReset();
            }

            // Dispatch on the current state. Handlers that take deltaTime use it for step
            // selection or for the wait time of planned procedures.
            switch (m_state.m_hospitalizationState)
            {
                case HospitalizationState.Idle:
                    {
                        UpdateStateIdle();
                        break;
                    }
                case HospitalizationState.GoingToBed:
                    {
                        UpdateStateGoingToBed();
                        break;
                    }
                case HospitalizationState.InBed:
                    {
                        UpdateStateInBed(deltaTime);
                        break;
                    }
                case HospitalizationState.FulfillingNeeds:
                    {
                        UpdateStateFulfillingNeeds();
                        break;
                    }
                case HospitalizationState.FillingFreeTime:
                    {
                        UpdateStateFulfillingFreeTime();
                        break;
                    }
                case HospitalizationState.FillingFreeTimeLying:
                    {
                        UpdateStateFulfillingFreeTimeLying();
                        break;
                    }
                case HospitalizationState.Sleeping:
                    {
                        UpdateStateSleeping(deltaTime);
                        break;
                    }
                case HospitalizationState.Eating:
                    {
                        UpdateStateEating();
                        break;
                    }
                case HospitalizationState.Interrupted:
                    {
                        UpdateStateInterrupted();
                        break;
                    }
                case HospitalizationState.BeingExamined:
                    {
                        UpdateStateBeingExamined();
                        break;
                    }
                case HospitalizationState.AfterExaminationCheck:
                    {
                        UpdateStateAfterExaminationCheck(deltaTime);
                        break;
                    }
                case HospitalizationState.BeingTransportedToExamination:
                    {
                        UpdateStateBeingTransportedToExamination();
                        break;
                    }
                case HospitalizationState.BeingTransportedFromExamination:
                    {
                        UpdateStateBeingTransportedFromExamination();
                        break;
                    }
                case HospitalizationState.BeingTreated:
                    {
                        UpdateStateBeingTreated();
                        break;
                    }
                case HospitalizationState.AfterTreatmentCheck:
                    {
                        UpdateStateAfterTreatmentCheck(deltaTime);
                        break;
                    }
                case HospitalizationState.DeliveredByAmbulance:
                    {
                        UpdateStateDeliveredByAmbulance(deltaTime);
                        break;
                    }
                case HospitalizationState.BeingTransportedFromAmbulance:
                    {
                        UpdateStateBeingTransportedFromAmbulance();
                        break;
                    }
                case HospitalizationState.BeingTransportedToTreatment:
                    {
                        UpdateStateBeingTransportedToTreatment();
                        break;
                    }
                case HospitalizationState.BeingTransportedFromTreatment:
                    {
                        UpdateStateBeingTransportedFromTreatment();
                        break;
                    }
                case HospitalizationState.BeingTransportedBackToRoom:
                    {
                        UpdateStateBeingTransportedBackToRoom();
                        break;
                    }
                case HospitalizationState.BlockedByAmbiguousResults:
                    {
                        UpdateStateBlockedByAmbiguousResults();
                        break;
                    }
                case HospitalizationState.BlockedByNoTreatment:
                    {
                        UpdateStateBlockedByNoTreatment();
                        break;
                    }
                case HospitalizationState.WaitingForBed:
                    {
                        UpdateStateWaitingForBed();
                        break;
                    }
                case HospitalizationState.FindNewBed:
                    {
                        UpdateStateFindingNewBed();
                        break;
                    }
                case HospitalizationState.Collapsing:
                    {
                        UpdateStateCollapsing();
                        break;
                    }
                case HospitalizationState.CollapsingInBed:
                    {
                        UpdateStateCollapsingInBed();
                        break;
                    }
                case HospitalizationState.WaitingForStabilization:
                    {
                        UpdateStateWaitingForStabilization();
                        break;
                    }
                case HospitalizationState.BeingStabilized:
                    {
                        UpdateStateBeingStabilized();
                        break;
                    }
                case HospitalizationState.WaitingForTransport:
                    {
                        UpdateStateWaitingForTransport();
                        break;
                    }
                case HospitalizationState.WaitingToBeReleased:
                    {
                        UpdateStateWaitinToBeReleased();
                        break;
                    }
                case HospitalizationState.WaitingForBedFix:
                    {
                        UpdateStateWaitingForBedFix();
                        break;
                    }
                case HospitalizationState.WaitingForRoomFix:
                    {
                        UpdateStateWaitingForRoomFix();
                        break;
                    }
                case HospitalizationState.NoHospitalization:
                    {
                        UpdateStateNoHospitalization();
                        break;
                    }
                // TransportedAway, Dead, AlmostDeadTransportedAway and AlmostDeadIdle have no
                // per-frame work, and none of the handlers here leaves them. TranspotedAway is the
                // public method that moves a patient to Idle.
                case HospitalizationState.TransportedAway:
                    break;
                case HospitalizationState.Leaving:
                    // Watchdog for a patient who should be walking out. If the patient still sits
                    // on an object one in-game hour after the switch to Leaving, they are taken
                    // out of bed and Leave is called.
                    if (m_state.m_timeInState > DayTime.Instance.IngameTimeHoursToRealTimeSeconds(1f) && m_entity.GetComponent<WalkComponent>().m_state.m_objectSittingOn != null)
                    {
                        m_entity.LogError("Patient stuck leaving, possibly in a deleted room.");
                        m_entity.GetComponent<WalkComponent>().GetReadyToLeaveBed();
                        m_entity.GetComponent<BehaviorPatient>().Leave(false, false, false);
                    }

                    break;
                case HospitalizationState.OverridenByNurseCheckUp:
                    {
                        // Watchdog for the nurse check-up override. The state is abandoned when
                        // the nurse pointer no longer resolves or that nurse reports free, and the
                        // patient returns to InBed without a nurse. While the check-up is still
                        // running, the shown reservation status is kept at NONE.
                        if (m_entity.GetComponent<BehaviorPatient>().m_state.m_nurse.GetEntity() == null ||
                            (m_entity.GetComponent<BehaviorPatient>().m_state.m_nurse.GetEntity() != null && m_entity.GetComponent<BehaviorPatient>().m_state.m_nurse.GetEntity().GetComponent<BehaviorNurse>().IsFree()))
                        {
                            m_entity.LogError("Patient stuck in nurse checkup for " + m_state.m_timeInState + " s, cleared.");
                            m_entity.GetComponent<BehaviorPatient>().m_state.m_nurse = null;
                            SwitchState(HospitalizationState.InBed);
                        }
                        else
                        {
                            m_state.m_procedureReservationStatus = ProcedureReservationStatus.NONE;
                        }

                        break;
                    }
                case HospitalizationState.OverridenByDoctorsRounds:
                    {
                        // Same watchdog for doctor's rounds. Besides a missing or free doctor, it
                        // also ends the override when the doctor is hidden or going home. Unlike
                        // the nurse cases, the doctor pointer is kept.
                        if (m_entity.GetComponent<BehaviorPatient>().m_state.m_doctor.GetEntity() == null ||
                            (m_entity.GetComponent<BehaviorPatient>().m_state.m_doctor.GetEntity() != null &&
                                (m_entity.GetComponent<BehaviorPatient>().m_state.m_doctor.GetEntity().GetComponent<BehaviorDoctor>().IsFree() ||
                                 m_entity.GetComponent<BehaviorPatient>().m_state.m_doctor.GetEntity().GetComponent<BehaviorDoctor>().IsHidden() ||
                                 m_entity.GetComponent<BehaviorPatient>().m_state.m_doctor.GetEntity().GetComponent<BehaviorDoctor>().m_state.m_doctorState == DoctorState.GoingHome)))
                        {
                            m_entity.LogError("Patient stuck in doctors rounds for " + m_state.m_timeInState + " s, cleared.");
                            SwitchState(HospitalizationState.InBed);
                        }
                        else
                        {
                            m_state.m_procedureReservationStatus = ProcedureReservationStatus.NONE;
                        }

                        break;
                    }
                case HospitalizationState.OverridenByMedicine:
                    {
                        // Medicine delivery gets a grace period of two in-game hours when the
                        // nurse pointer resolves to nothing. It ends at once when the assigned
                        // nurse reports free.
                        if ((m_entity.GetComponent<BehaviorPatient>().m_state.m_nurse.GetEntity() == null && m_state.m_timeInState > DayTime.Instance.IngameTimeHoursToRealTimeSeconds(2f)) ||
                            (m_entity.GetComponent<BehaviorPatient>().m_state.m_nurse.GetEntity() != null && m_entity.GetComponent<BehaviorPatient>().m_state.m_nurse.GetEntity().GetComponent<BehaviorNurse>().IsFree()))
                        {
                            m_entity.LogError("Patient stuck in medicine delivery for " + m_state.m_timeInState + " s, cleared.");
                            m_entity.GetComponent<BehaviorPatient>().m_state.m_nurse = null;
                            SwitchState(HospitalizationState.InBed);
                        }
                        else
                        {
                            m_state.m_procedureReservationStatus = ProcedureReservationStatus.NONE;
                        }

                        break;
                    }
                case HospitalizationState.Dead:
                    break;
                case HospitalizationState.AlmostDeadWaitingForTransport:
                    UpdateStateDeadWaitingForTransport();
                    break;
                case HospitalizationState.AlmostDeadTransportedAway:
                    break;
                case HospitalizationState.AlmostDeadIdle:
                    break;
                case HospitalizationState.UnclearDiagnose:
                    UpdateStateUnclearDiagnose(deltaTime);
                    break;
                // Every HospitalizationState value needs a case above; a new state without one
                // throws here on its first frame.
                default: throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Recovers a patient who has a bed but no activity. A patient that BehaviorPatient shows
        /// as collapsing is left alone. One away from the bed walks to it through GoingToBed, and
        /// one already in it goes straight to InBed. Without a bed nothing happens.
        /// </summary>
        private void UpdateStateIdle()
        {
            WalkComponent walkComponent = m_entity.GetComponent<WalkComponent>();

            if (m_state.m_bed != null)
            {
                if (m_entity.GetComponent<BehaviorPatient>().m_state.m_patientState == PatientState.Collapsing)
                {
                    m_entity.LogWarning("Collapsed patient is trying to break hospitalization!");
                    return;
                }

                if (!walkComponent.IsSittingOn(m_state.m_bed.GetEntity()))
                {
                    walkComponent.GoSit(m_state.m_bed.GetEntity());
                    SwitchState(HospitalizationState.GoingToBed);
                }
                else
                {
                    m_entity.LogWarning("Hospitalized patient is idle in bed!? Fixed.");
                    SwitchState(HospitalizationState.InBed);
                }
            }
        }

        /// <summary>
        /// Runs until the walk ends, then lays the patient down. Trauma patients stay uncovered and
        /// keep their clothes; everyone else is covered and changes into pajamas. The first rest
        /// period before CheckNeeds is drawn here.
        /// </summary>
        private void UpdateStateGoingToBed()
        {
            WalkComponent walkComponent = m_entity.GetComponent<WalkComponent>();

            if (!walkComponent.IsBusy())
            {
                GetCovered(m_state.m_hospitalizationTreatment == Database.Instance.GetEntry<GameDBTreatment>("TRT_HOSPITALIZATION_TRAUMA") ? LyingState.UNCOVERED : LyingState.COVERED);

                // Integer Random.Range excludes the upper bound, so the patient rests 25 to 44
                // real seconds in InBed before CheckNeeds looks for meals, needs or free time.
                m_state.m_sleepTime = UnityEngine.Random.Range(25, 45);
                ChangeToPajamas();

                m_entity.GetComponent<SpeechComponent>().SetBubble("BUBBLE_SLEEP", 5f);
                SwitchState(HospitalizationState.InBed);
            }
        }

        /// <summary>
        /// Main per-frame routine while the patient lies in bed. The checks are ordered by urgency,
        /// and each one that switches state returns: broken room or bed, pending stabilization,
        /// unclear department, sent away, observation release, ambiguous results, death, then
        /// collapse. After these, the time of day either sends the patient to sleep or lets
        /// SelectNextStep and CheckNeeds run at the throttled pace.
        /// </summary>
        private void UpdateStateInBed(float deltaTime)
        {
            CheckRoomSatisfactionBonuses();
            // Being in bed ends any wait for a bed shown in the status.
            m_state.m_bedWaitingStatus = BedWaitingStatus.NONE;

            // The comfort modifier follows the bed's tag every frame: it is added for a modern bed
            // and removed when the patient lies in any other bed or has none.
            if (m_state.m_bed != null && m_state.m_bed.GetEntity().HasTag("modern_hospital_bed"))
            {
                m_entity.GetComponent<MoodComponent>().AddSatisfactionModifier("SAT_MOD_BIG_COMFORT");
            }
            else if (m_entity.GetComponent<MoodComponent>().HasSatisfactionModifier("SAT_MOD_BIG_COMFORT"))
            {
                m_entity.GetComponent<MoodComponent>().RemoveSatisfactionModifier("SAT_MOD_BIG_COMFORT");
            }

            // Returns when IsRoomOrBedBroken has already sent the patient to a fix state or to
            // another bed.
            if (IsRoomOrBedBroken())
            {
                return;
            }

            // Stabilization flags left by a stretcher trip keep an ICU or trauma patient from
            // doing anything else until the stabilization wait is over.
            if (SafetyStabilizationCheck())
            {
                SwitchState(HospitalizationState.WaitingForStabilization);
                return;
            }

            if (m_state.m_unclearDepartmentReported)
            {
                SwitchState(HospitalizationState.UnclearDiagnose);
                return;
            }

            // Only a stretcher mover that has BehaviorParamedic is released. After that, any
            // procedure reservation is cancelled and the patient waits for an external ambulance.
            if (m_entity.GetComponent<BehaviorPatient>().m_state.m_sentAway)
            {
                if (m_entity.GetComponent<StretcherComponent>().m_state.m_movingCharacter != null &&
                    m_entity.GetComponent<StretcherComponent>().m_state.m_movingCharacter.GetEntity() != null &&
                    m_entity.GetComponent<StretcherComponent>().m_state.m_movingCharacter.GetEntity().GetComponent<BehaviorParamedic>() != null)
                {
                    m_entity.GetComponent<StretcherComponent>().ReleaseMovingCharacter();
                }

                m_entity.GetComponent<ProcedureComponent>().CancelReservation();
                SwitchState(HospitalizationState.WaitingForTransport);
                return;
            }

            // Repairs a stay whose procedures report no hospitalization level; see
            // DEBUG_HackfixInvalidHospitalization.
            DEBUG_HackfixInvalidHospitalization();

            // Observation patients whose remaining risk is low are released or handed to a clinic.
            // When ReleaseFromObservation returns false because no clinic works in the current
            // shift, the patient stays in bed and carries on through the rest of this routine.
            if (IsObservationOver())
            {
                if (ReleaseFromObservation())
                {
                    return;
                }

                // The missing-clinic notice names the department the patient belongs to. The flag
                // keeps it from being sent again every frame while the clinic stays missing.
                if (!m_state.m_cantReleaseFromObservationReported)
                {
                    Department department = MapScriptInterface.Instance.GetDepartmentOfType(m_entity.GetComponent<BehaviorPatient>().BelongsToDepartment());
                    NotificationManager.GetInstance().AddMessage(m_entity, "NOTIF_RELEASE_NO_CLINIC_ON_DEPARTMENT", StringTable.GetInstance().GetLocalizedText(department.GetDepartmentType()));
                    m_state.m_cantReleaseFromObservationReported = true;
                }
            }

            // Ambiguous results block the stay. The patient shows an unhappy bubble, the doctor's
            // current patient is cleared, and BlockedByAmbiguousResults then waits for new
            // examinations or a diagnosis.
            if (m_entity.GetComponent<BehaviorPatient>().m_state.m_medicalCondition.m_ambiguous)
            {
                m_entity.GetComponent<SpeechComponent>().SetBubble("BUBBLE_UNHAPPY", 5f);
                NotificationManager.GetInstance().AddMessage(m_entity, "NOTIF_AMBIGUOUS_DIAGNOSIS");

                if (m_entity.GetComponent<BehaviorPatient>().m_state.m_doctor != null)
                {
                    m_entity.GetComponent<BehaviorPatient>().m_state.m_doctor.GetEntity().GetComponent<BehaviorDoctor>().m_state.m_currentPatient = null; // Doctor shouldn't return result!!! No treatment plan could be made
                }

                SwitchState(HospitalizationState.BlockedByAmbiguousResults);
                return;
            }

            // A triggered death ends the stay before any collapse or scheduling logic. The patient
            // is first made ready to leave the bed, then Die clears the bed, the doctor link and
            // the department bookkeeping.
            if (m_entity.GetComponent<BehaviorPatient>().m_state.m_deathTriggered)
            {
                m_entity.GetComponent<WalkComponent>().GetReadyToLeaveBed();
                Die();
                return;
            }

            // Collapse checks wait until the patient has been 15 real seconds in the current
            // state, so a patient who has only just entered InBed is not collapsed in that same
            // moment. A collapse symptom is first turned into a collapse procedure, which
            // TryToCollapseInBed then tries to reserve and start.
            if (m_state.m_timeInState > 15f)
            {
                if (m_entity.GetComponent<BehaviorPatient>().m_state.m_collapseSymptom != null)
                {
                    m_entity.GetComponent<BehaviorPatient>().SetupCollapseProcedure(false);
                }

                if (m_entity.GetComponent<BehaviorPatient>().m_state.m_collapseProcedure != null)
                {
                    if (TryToCollapseInBed())
                    {
                        return;
                    }
                }
            }

            if (m_entity.GetComponent<BehaviorPatient>().m_state.m_sentAway)
            {
                return;
            }

            // Outside staff hours the daily meal, medicine and rounds flags are cleared on every
            // frame, so each staff day starts with them unset.
            if (!DayTime.Instance.IsOpenForStaff())
            {
                ResetFlags();
            }

            // At night every patient except trauma patients goes to sleep; trauma patients keep
            // scheduling procedures around the clock.
            if (!DayTime.Instance.IsOpenForStaff() && m_state.m_hospitalizationTreatment != Database.Instance.GetEntry<GameDBTreatment>("TRT_HOSPITALIZATION_TRAUMA"))
            {
                m_entity.GetComponent<SpeechComponent>().SetBubble("BUBBLE_SLEEP", 5f);
                SwitchState(HospitalizationState.Sleeping);
                return;
            }
            else
            {
                // Between the end of the morning pill round and the start of the evening one, a
                // received-medicine flag is cleared, so the evening round counts again. For
                // example, with a morning round ending at 10 and an evening round starting at 18,
                // the flag is cleared on any frame after 10 and before 18.
                if (DayTime.Instance.GetDayTimeHours() > Database.Instance.GetEntry<GameDBSchedule>("SCHEDULE_PATIENTS_PILLS_MORNING").EndTime &&
                    DayTime.Instance.GetDayTimeHours() < Database.Instance.GetEntry<GameDBSchedule>("SCHEDULE_PATIENTS_PILLS_EVENING").StartTime &&
                    m_state.m_medicineReceived)
                {
                    m_state.m_medicineReceived = false;
                }

                // Same idea for meals. In the gap after breakfast and the gap after lunch, a meal
                // that was eaten resets both meal flags, so the next meal can be served and eaten.
                if ((DayTime.Instance.GetDayTimeHours() > Database.Instance.GetEntry<GameDBSchedule>("SCHEDULE_HOSPITALIZED_PATIENTS_BREAKFAST").EndTime &&
                     DayTime.Instance.GetDayTimeHours() < Database.Instance.GetEntry<GameDBSchedule>("SCHEDULE_HOSPITALIZED_PATIENTS_LUNCH").StartTime) ||
                    (DayTime.Instance.GetDayTimeHours() > Database.Instance.GetEntry<GameDBSchedule>("SCHEDULE_HOSPITALIZED_PATIENTS_LUNCH").EndTime &&
                     DayTime.Instance.GetDayTimeHours() < Database.Instance.GetEntry<GameDBSchedule>("SCHEDULE_HOSPITALIZED_PATIENTS_DINNER").StartTime))
                {
                    if (m_state.m_lunchEaten)
                    {
                        m_state.m_lunchEaten = false;
                        m_state.m_lunchReady = false;
                    }
                }

                // Throttled step selection: SelectNextStep is tried only when the accumulated time
                // exceeds the random delay. A successful step leaves the accumulator running, so
                // the next try can come on the following frame. A failed one draws a new delay of
                // 0.5 to 0.9 s and restarts the count.
                if (m_nextStepDelay > m_updateDelay)
                {
                    if (!SelectNextStep(deltaTime))
                    {
                        m_updateDelay = UnityEngine.Random.Range(0.5f, 0.9f);
                        m_nextStepDelay = 0;

                        // Needs are checked only after a step attempt that found nothing. ICU and
                        // trauma patients skip them and stay in bed.
                        if (m_state.m_hospitalizationTreatment != Database.Instance.GetEntry<GameDBTreatment>("TRT_HOSPITALIZATION_ICU") &&
                            m_state.m_hospitalizationTreatment != Database.Instance.GetEntry<GameDBTreatment>("TRT_HOSPITALIZATION_TRAUMA"))
                        {
                            CheckNeeds();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True only for an observation stay with nothing pending: no reserved procedure, no
        /// surgery done, and no planned treatment or examination. The worst possible hazard then
        /// decides. Low ends observation outright, Medium ends it only when no symptom needs
        /// hospitalization, and any other value keeps the patient.
        /// </summary>
        private bool IsObservationOver()
        {
            if (m_state.m_hospitalizationTreatment != Database.Instance.GetEntry<GameDBTreatment>("TRT_HOSPITALIZATION_OBSERVATION"))
            {
                return false;
            }

            if (m_entity.GetComponent<ProcedureComponent>().m_state.m_reservedProcedureScript != null)
            {
                return false;
            }

            if (m_entity.GetComponent<ProcedureComponent>().DidPatientHaveSurgery())
            {
                return false;
            }

            if (!IsNothingPlanned())
            {
                return false;
            }

            BehaviorPatient behaviorPatient = m_entity.GetComponent<BehaviorPatient>();
            if (behaviorPatient.m_state.m_medicalCondition.GetWorstPossibleHazard() == SymptomHazard.Low ||
                (behaviorPatient.m_state.m_medicalCondition.GetWorstPossibleHazard() == SymptomHazard.Medium && !behaviorPatient.m_state.m_medicalCondition.AnySymptomNeedsHospitalization()))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Ends an observation stay and returns true when it acted. A treated patient is either
        /// handed to the player for release or sent home directly. An untreated one is passed to a
        /// clinic of their own department, which needs a working day or night clinic for the
        /// current shift. When that clinic is missing, false tells InBed to report it and keep the
        /// patient in bed.
        /// </summary>
        private bool ReleaseFromObservation()
        {
            BehaviorPatient behaviorPatient = m_entity.GetComponent<BehaviorPatient>();

            if (behaviorPatient.m_state.m_medicalCondition.HasBeenTreated(m_entity.GetComponent<ProcedureComponent>().m_state.m_procedureQueue))
            {
                if (behaviorPatient.GetControlMode() == PatientControlMode.PlayerControl)
                {
                    NotificationManager.GetInstance().AddMessage(m_entity, "NOTIF_CONTROLLED_HOSPITALIZATION_OVER");
                    SwitchState(HospitalizationState.WaitingToBeReleased);
                }
                else
                {
                    // ResetHospitalization runs before SendHome, which calls it again. The second
                    // call finds no treatment and records nothing, so the stay is logged once.
                    ResetHospitalization();

                    m_entity.GetComponent<WalkComponent>().GetReadyToLeaveBed();
                    m_entity.GetComponent<AnimModelComponent>().RevertToDefaultClothes();
                    // The bed is given up: its user is cleared and ownership is removed from every
                    // part of the composite bed it belongs to.
                    if (m_state.m_bed != null)
                    {
                        m_state.m_bed.GetEntity().User = null;
                        m_state.m_bed.GetEntity().m_state.m_compositeParent.GetEntity().SetOwnerToAllParts(null);
                    }

                    SendHome();
                    StopMonitoring();
                    SwitchState(HospitalizationState.Leaving);
                }
            }
            else
            {
                Department department = MapScriptInterface.Instance.GetDepartmentOfType(m_entity.GetComponent<BehaviorPatient>().BelongsToDepartment());
                if (DayTime.Instance.GetShift() == Shift.DAY && !department.HasWorkingClinic())
                {
                    return false;
                }

                if (DayTime.Instance.GetShift() == Shift.NIGHT && !department.HasWorkingNightClinic())
                {
                    return false;
                }

                // The patient leaves hospitalization care here. The department change and the walk
                // to the waiting room hand them back to the clinic flow, and the bed is released
                // as in the treated case.
                behaviorPatient.ChangeDepartment(department, false, false);

                ResetHospitalization();

                if (m_state.m_bed != null)
                {
                    m_state.m_bed.GetEntity().User = null;
                    m_state.m_bed.GetEntity().m_state.m_compositeParent.GetEntity().SetOwnerToAllParts(null);
                }

                m_entity.GetComponent<WalkComponent>().GetReadyToLeaveBed();
                m_entity.GetComponent<AnimModelComponent>().RevertToDefaultClothes();
                m_entity.GetComponent<BehaviorPatient>().GoToWaitingRoom();
            }

            return true;
        }

        private bool WillCollapse()
        {
            return m_entity.GetComponent<BehaviorPatient>().m_state.m_collapseSymptom != null || m_entity.GetComponent<BehaviorPatient>().m_state.m_collapseProcedure != null;
        }

        /// <summary>
        /// Clears the per-day flags for meals, medicine and doctor's rounds. InBed calls it on
        /// every frame outside staff hours.
        /// </summary>
        public void ResetFlags()
        {
            m_state.m_lunchReady = false;
            m_state.m_lunchEaten = false;
            m_state.m_medicineReceived = false;
            m_state.m_finishedDoctorsRounds = false;
        }

        /// <summary>
        /// Repairs a stay whose procedure queue reports no hospitalization level. When the first
        /// planned treatment is a hospitalization, it is moved from the planned list to the active
        /// list. Otherwise the stay is dropped: the treatment is reset and BehaviorPatient goes
        /// back to Idle. After that, Update finds no treatment and no longer runs the InBed
        /// handler.
        /// </summary>
        private void DEBUG_HackfixInvalidHospitalization()
        {
            if (m_entity.GetComponent<ProcedureComponent>().GetCurrentospitalizationLevel() == HospitalizationLevel.NONE)
            {
                m_entity.LogError("Patient was hospitalized without any treatment in procedures! RESET!");

                ProcedureComponent procedureComponent = m_entity.GetComponent<ProcedureComponent>();
                if (procedureComponent.m_state.m_procedureQueue.m_plannedTreatmentStates.Count > 0 &&
                    procedureComponent.m_state.m_procedureQueue.m_plannedTreatmentStates[0].m_treatment.Entry.TreatmentType == TreatmentType.HOSPITALIZATION)
                {
                    procedureComponent.m_state.m_procedureQueue.m_activeTreatmentStates.Add(new TreatmentState() { m_treatment = procedureComponent.m_state.m_procedureQueue.m_plannedTreatmentStates[0].m_treatment.Entry });
                    procedureComponent.m_state.m_procedureQueue.m_plannedTreatmentStates.RemoveAt(0);
                }
                else
                {
                    m_entity.GetComponent<WalkComponent>().GetReadyToLeaveBed();
                    ResetHospitalization();
                    m_entity.GetComponent<BehaviorPatient>().m_state.m_patientState = PatientState.Idle;
                }
            }
        }

        /// <summary>
        /// Records the stay that is ending, with its elapsed time converted from real seconds to
        /// in-game hours, and then drops the treatment. With no treatment set, nothing is recorded,
        /// so two calls in a row log a stay only once.
        /// </summary>
        private void ResetHospitalization()
        {
            if (m_state.m_hospitalizationTreatment != null)
            {
                m_entity.GetComponent<ProcedureComponent>().AddFinishedHospitalization(m_state.m_hospitalizationTreatment.Entry, DayTime.Instance.RealTimeSecondsToIngameTimeHours(m_state.m_elapsedHospitalizationTime));
            }

            m_state.m_hospitalizationTreatment = null;

            if (SettingsManager.Instance.m_debugSettings.m_printStateChangesInBehaviors.m_value)
            {
                m_entity.Log("Character " + m_entity.Name + " hospitalization treatment reset.");
            }
        }

        /// <summary>
        /// Picks the next action and returns true when one was started or the state changed, false
        /// when there was nothing to do yet. The order is a priority list: death, end of stay,
        /// doctor assignment and role, AI diagnosis, scheduled treatments, examinations, placement,
        /// preemptive examinations, doctor-planned treatment, then the outside-room and
        /// player-control cases. Callers treat false as "wait", and InBed then checks needs.
        /// </summary>
        private bool SelectNextStep(float deltaTime)
        {
            ProcedureComponent procedureComponent = m_entity.GetComponent<ProcedureComponent>();
            BehaviorPatient behaviorPatient = m_entity.GetComponent<BehaviorPatient>();

            // The shown reservation status is cleared first and set again only by the branch that
            // ends up waiting, so it reflects this attempt alone.
            m_state.m_procedureReservationStatus = ProcedureReservationStatus.NONE;

            if (behaviorPatient.m_state.m_deathTriggered)
            {
                m_entity.GetComponent<WalkComponent>().GetReadyToLeaveBed();
                Die();
                return true;
            }

            // When IsHospitalizationOver returns true, it has already started the release, the
            // placement or the wait for the player.
            if (IsHospitalizationOver())
            {
                return true;
            }

            // DOCTOR
            if (behaviorPatient.m_state.m_doctor == null ||
                behaviorPatient.m_state.m_doctor.GetEntity().GetComponent<EmployeeComponent>().m_state.m_shift != DayTime.Instance.GetShift())
            {
                // Reached when no doctor is set or the doctor works a shift other than the current
                // one. A doctor still treating this patient is freed first. Then the pointer is
                // cleared and ReserveDoctor looks for a new doctor; if none is found, no step can
                // be taken.
                if (behaviorPatient.m_state.m_doctor != null && behaviorPatient.m_state.m_doctor.GetEntity().GetComponent<BehaviorDoctor>().CurrentPatient == m_entity)
                {
                    behaviorPatient.m_state.m_doctor.GetEntity().GetComponent<BehaviorDoctor>().CurrentPatient = null;
                }

                m_entity.GetComponent<BehaviorPatient>().SetDoctor(null);
                ReserveDoctor(GetHospitalizationTreatment());

                if (m_entity.GetComponent<BehaviorPatient>().m_state.m_doctor == null)
                {
                    return false;
                }
            }

            // A doctor without a fitting role is replaced. CheckDoctorRole accepts any
            // examination-and-treatment doctor, and for trauma stays a surgeon as well. If no
            // replacement exists, the player is told which department has no doctor.
            if (behaviorPatient.m_state.m_doctor != null && !CheckDoctorRole(GetHospitalizationTreatment()))
            {
                m_entity.GetComponent<BehaviorPatient>().SetDoctor(null);
                ReserveDoctor(GetHospitalizationTreatment());
                if (m_entity.GetComponent<BehaviorPatient>().m_state.m_doctor == null)
                {
                    NotificationManager.GetInstance().AddMessage(m_entity, "NOTIF_NO_AVAILABLE_DOCTOR", StringTable.GetInstance().GetLocalizedText(m_entity.GetComponent<BehaviorPatient>().GetDepartment().m_departmentPersistentData.m_departmentType.Entry));
                    return false;
                }
            }

            // AI patients are diagnosed against the department's certainty threshold before any
            // treatment is looked at.
            if (behaviorPatient.GetControlMode() == PatientControlMode.AI)
            {
                TryToDiagnose();
            }

            // A High known hazard makes an AI patient plan all treatments for the condition at
            // once.
            if (behaviorPatient.GetWorstKnownHazard() == SymptomHazard.High && behaviorPatient.GetControlMode() == PatientControlMode.AI)
            {
                procedureComponent.PlanAllTreatments(behaviorPatient.m_state.m_medicalCondition, true, true);
            }

            // TREATMENT + STABILIZATION
            if (procedureComponent.m_state.m_procedureQueue.m_plannedTreatmentStates.Count > 0 && procedureComponent.m_state.m_procedureQueue.m_plannedTreatmentStates[0].m_treatment.Entry.TreatmentType != TreatmentType.HOSPITALIZATION)
            {
                // Reached when the first planned treatment is anything but the hospitalization
                // itself. Its result is the step's result, so examinations, placement and the
                // later branches wait until those treatments are done or skipped.
                return TryToStartScheduledTreatment(deltaTime);
            }

            // EXAMINATION
            if (procedureComponent.m_state.m_procedureQueue.m_plannedExaminationStates.Count == 0 &&
                behaviorPatient.m_state.m_medicalCondition.m_diagnosedMedicalCondition == null &&
                behaviorPatient.GetControlMode() == PatientControlMode.AI)
            {
                // Undiagnosed AI patients without planned examinations may schedule one, but they
                // give way to critical cases. Patients below High hazard on any stay other than
                // trauma or observation wait while the department has any critical patient. Trauma
                // and observation patients wait while the department has critical patients of
                // their own kind, unless they themselves carry a critical hidden symptom.
                if (behaviorPatient.GetWorstKnownHazard() < SymptomHazard.High && m_state.m_hospitalizationTreatment.Entry != Database.Instance.GetEntry<GameDBTreatment>("TRT_HOSPITALIZATION_TRAUMA") &&
                    m_state.m_hospitalizationTreatment.Entry != Database.Instance.GetEntry<GameDBTreatment>("TRT_HOSPITALIZATION_OBSERVATION") && behaviorPatient.GetDepartment().HasAnyCriticalPatients())
                {
                    return false;
                }

                if (behaviorPatient.GetWorstKnownHazard() < SymptomHazard.High && m_state.m_hospitalizationTreatment.Entry == Database.Instance.GetEntry<GameDBTreatment>("TRT_HOSPITALIZATION_TRAUMA") && behaviorPatient.GetDepartment().HasAnyCriticalTraumaPatients() && !behaviorPatient.m_state.m_medicalCondition.HasCriticalHiddenSymptom())
                {
                    return false;
                }

                if (behaviorPatient.GetWorstKnownHazard() < SymptomHazard.High && m_state.m_hospitalizationTreatment.Entry == Database.Instance.GetEntry<GameDBTreatment>("TRT_HOSPITALIZATION_OBSERVATION") && behaviorPatient.GetDepartment().HasAnyCriticalObservationPatients() && !behaviorPatient.m_state.m_medicalCondition.HasCriticalHiddenSymptom())
                {
                    return false;
                }

                if (behaviorPatient.TryToScheduleExamination(false))
                {
                    return true;
                }
            }

            // CHECK
            if (procedureComponent.m_state.m_procedureQueue.m_plannedExaminationStates.Count > 0)
            {
                // Any planned examination, whether scheduled just now or earlier, is worked on
                // before placement, preemptive examinations and treatments.
                return TryToStartScheduledExamination(deltaTime);
            }

            // PLACE
            // HOSPITALIZATION - TRAUMA
            if (behaviorPatient.GetControlMode() == PatientControlMode.AI && !m_state.m_oustideRoom && m_state.m_hospitalizationTreatment.Entry != Database.Instance.GetEntry<GameDBTreatment>("TRT_HOSPITALIZATION_ICU"))
            {
                // AI patients in their room, except on an ICU stay, are checked for a department
                // change or a better hospitalization level. CheckPatientPlacement returns true
                // when it moved or re-planned the patient.
                if (CheckPatientPlacement())
                {
                    return true;
                }
            }

            // PREEMPTIVE EXAMINATIONS
            if (!m_state.m_preemptiveExaminatioPlanned && behaviorPatient.GetControlMode() == PatientControlMode.AI)
            {
                if (behaviorPatient.GetWorstKnownHazard() < SymptomHazard.High && m_state.m_hospitalizationTreatment.Entry != Database.Instance.GetEntry<GameDBTreatment>("TRT_HOSPITALIZATION_TRAUMA") && behaviorPatient.GetDepartment().HasAnyCriticalPatients())
                {
                    return false;
                }

                // The flag is set before planning, so preemptive examinations are planned once
                // while it stays set, even if planning adds nothing. The critical-patient
                // condition just above can postpone that moment.
                m_state.m_preemptiveExaminatioPlanned = true;
                Room room = MapScriptInterface.Instance.GetRoomAt(m_entity.GetComponent<WalkComponent>());
                procedureComponent.PlanPreemptiveExaminationsForMedicalCondition(behaviorPatient.m_state.m_medicalCondition, behaviorPatient.m_state.m_department.GetEntity(), room, false);
            }

            // TREATMENT
            if (behaviorPatient.GetControlMode() == PatientControlMode.AI && !m_state.m_oustideRoom)
            {
                // DIAGNOSED TREATMENT
                if (DoctorPlannedTreatment())
                {
                    // DoctorPlannedTreatment returns true when the queue stayed empty after the
                    // doctor tried to plan, including when it entered BlockedByNoTreatment. When
                    // it planned treatments, it returns false, and the treatment branch near the
                    // top of this method starts them on the next call.
                    return true;
                }

                // UNCLEAR DIAGNOSIS REPORT
                if (!m_state.m_unclearDepartmentReported)
                {
                    if (behaviorPatient.DepartmentIsUnclear()) // Unclear new department
                    {
                        // An undiagnosed patient whose target department is unclear is reported
                        // after half an in-game hour in the current state. The report flag then
                        // sends InBed to UnclearDiagnose.
                        if (m_state.m_timeInState > DayTime.Instance.IngameTimeHoursToRealTimeSeconds(0.5f))
                        {
                            NotificationManager.GetInstance().AddMessage(m_entity, "NOTIF_UNCLEAR_DEPARTMENT_PATCH_1_1");
                            m_state.m_unclearDepartmentReported = true;
                        }
                    }
                }

                // For AI patients in their room the search ends here; the code below serves
                // patients outside their room or under player control.
                return false;
            }

            // GOING BACK TO ROOM WITH FINISHED EXAMINATION
            if (m_state.m_oustideRoom)
            {
                // A patient still away after an examination or treatment is taken back to their
                // bed.
                SendBackToRoom();
                return true;
            }

            if (procedureComponent.m_state.m_procedureQueue.m_labProcedures.Count > 0 && behaviorPatient.GetControlMode() == PatientControlMode.AI)
            {
                if (behaviorPatient.m_state.m_doctor != null)
                {
                    behaviorPatient.m_state.m_doctor.GetEntity().GetComponent<BehaviorDoctor>().CurrentPatient = null;
                }

                return false;
            }

            if (behaviorPatient.GetControlMode() != PatientControlMode.AI && procedureComponent.m_state.m_procedureQueue.m_plannedTreatmentStates.Count > 0 &&
                procedureComponent.m_state.m_procedureQueue.m_plannedTreatmentStates[0].m_treatment.Entry.TreatmentType == TreatmentType.HOSPITALIZATION)
            {
                // A player-controlled patient whose next planned treatment is a hospitalization is
                // placed by CheckHospitalizationPlace. The patient goes straight to an ICU bed
                // when the current stay is at ICU level.
                CheckHospitalizationPlace(m_state.m_hospitalizationTreatment.Entry.Procedure.HospitalizationLevel == HospitalizationLevel.ICU, false);
                return true;
            }

            // WAIT FOR PC
            if (behaviorPatient.GetControlMode() != PatientControlMode.AI && !behaviorPatient.m_state.m_waitingForPlayer && !behaviorPatient.HasBeenTreated())
            {
                // A player-controlled patient with nothing to do asks once for the player's
                // decision. Undiagnosed patients ask for a diagnosis, diagnosed ones for a
                // treatment; the message names the last procedure or, if there is none,
                // stabilization. m_waitingForPlayer keeps the message from repeating.
                if (behaviorPatient.m_state.m_medicalCondition.m_diagnosedMedicalCondition == null)
                {
                    if (m_entity.GetComponent<ProcedureComponent>().m_state.m_lastProcedureID != null)
                    {
                        NotificationManager.GetInstance().AddMessage(m_entity, "NOTIF_WAITING_FOR_PLAYER_DIAGNOSIS", StringTable.GetInstance().GetLocalizedText(m_entity.GetComponent<ProcedureComponent>().m_state.m_lastProcedureID));
                    }
                    else
                    {
                        NotificationManager.GetInstance().AddMessage(m_entity, "NOTIF_WAITING_FOR_PLAYER_DIAGNOSIS", StringTable.GetInstance().GetLocalizedText("STABILIZATION_TEXT"));
                    }
                }
                else
                {
                    if (m_entity.GetComponent<ProcedureComponent>().m_state.m_lastProcedureID != null)
                    {
                        NotificationManager.GetInstance().AddMessage(m_entity, "NOTIF_WAITING_FOR_PLAYER_TREATMENT", StringTable.GetInstance().GetLocalizedText(m_entity.GetComponent<ProcedureComponent>().m_state.m_lastProcedureID));
                    }
                    else
                    {
                        NotificationManager.GetInstance().AddMessage(m_entity, "NOTIF_WAITING_FOR_PLAYER_DIAGNOSIS", StringTable.GetInstance().GetLocalizedText("STABILIZATION_TEXT"));
                    }
                }

                m_entity.GetComponent<SpeechComponent>().SetBubble("BUBBLE_WAITING", -1f);
                behaviorPatient.m_state.m_waitingForPlayer = true;
            }
            else if (behaviorPatient.m_state.m_waitingForPlayer && behaviorPatient.m_state.m_sentHome)
            {
                // If the player sends the waiting patient home, the patient gets out of bed,
                // changes back into their own clothes and leaves at once.
                m_entity.GetComponent<WalkComponent>().GetReadyToLeaveBed();
                m_entity.GetComponent<AnimModelComponent>().RevertToDefaultClothes();
                behaviorPatient.Leave(false, false, false);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Decides what a patient resting in bed does next. A served lunch not yet eaten comes
        /// first. Otherwise nothing happens until m_sleepTime has passed, counted in real seconds
        /// since the last switch; with a value of 30, the first call after 30 seconds in InBed
        /// acts. Mobile patients then fulfil a need or start the walking free-time procedure.
        /// Immobile patients relieve a full bladder in bed or start the lying free-time procedure.
        /// </summary>
        private void CheckNeeds()
        {
            if (m_state.m_lunchReady && !m_state.m_lunchEaten)
            {
                m_entity.GetComponent<SpeechComponent>().SetBubble("BUBBLE_FOOD", -1f);
                m_state.m_procedureReservationStatus = ProcedureReservationStatus.NONE;
                SwitchState(HospitalizationState.Eating);
            }
            else if (m_state.m_timeInState > m_state.m_sleepTime)
            {
                m_entity.GetComponent<SpeechComponent>().HideBubble();

                if (IsAllowedToWalk())
                {
                    // When BehaviorPatient.CheckNeeds reports a need it handles, the blanket comes
                    // off and FulfillingNeeds waits for that procedure to end.
                    if (m_entity.GetComponent<BehaviorPatient>().CheckNeeds(AccessRights.PATIENT))
                    {
                        GetCovered(LyingState.UNCOVERED);
                        m_state.m_procedureReservationStatus = ProcedureReservationStatus.NONE;
                        SwitchState(HospitalizationState.FulfillingNeeds);
                    }
                    else
                    {
                        GameDBProcedure freetimePocedure = Database.Instance.GetEntry<GameDBProcedure>("CONTROL_PROCEDURE_HOSPITALZED_FREE_TIME");
                        // Free time starts only when the procedure is available with free
                        // equipment and free time is not disabled in the debug settings. Otherwise
                        // a new rest period is drawn and InBed restarts its timer.
                        if (m_entity.GetComponent<ProcedureComponent>().GetProcedureAvailabilty(freetimePocedure, m_entity, m_entity.GetComponent<BehaviorPatient>().m_state.m_department.GetEntity(), AccessRights.PATIENT, EquipmentListRules.ONLY_FREE)
                            == ProcedureSceneAvailability.AVAILABLE
                            && !SettingsManager.Instance.m_debugSettings.m_disableFreeTime.m_value)
                        {
                            GetCovered(LyingState.UNCOVERED);
                            m_entity.GetComponent<ProcedureComponent>().StartProcedure(freetimePocedure, m_entity, m_entity.GetComponent<BehaviorPatient>().m_state.m_department.GetEntity(), AccessRights.PATIENT, EquipmentListRules.ONLY_FREE);
                            m_state.m_procedureReservationStatus = ProcedureReservationStatus.NONE;
                            SwitchState(HospitalizationState.FillingFreeTime);
                        }
                        else
                        {
                            m_state.m_sleepTime = UnityEngine.Random.Range(25, 45);
                            m_entity.GetComponent<SpeechComponent>().SetBubble("BUBBLE_SLEEP", 5f);
                            SwitchState(HospitalizationState.InBed);
                            return;
                        }
                    }
                }
                else if (m_entity.GetComponent<MoodComponent>().GetNeed("NEED_BLADDER").m_currentValue > 80f)
                {
                    // An immobile patient whose bladder need is above 80 is handled without
                    // leaving the bed: a BLADDER_REDUCED message with value 100 goes to the
                    // patient's behavior, and a new rest period starts.
                    m_entity.GetComponent<SpeechComponent>().SetBubble("BUBBLE_WC", 5f);
                    m_entity.GetComponent<Behavior>().ReceiveMessage(new Message(Messages.BLADDER_REDUCED, 100f));
                    m_state.m_sleepTime = UnityEngine.Random.Range(25, 45);
                    SwitchState(HospitalizationState.InBed);
                }
                else
                {
                    GameDBProcedure freetimePocedure = Database.Instance.GetEntry<GameDBProcedure>("CONTROL_PROCEDURE_HOSPITALZED_LYING_FREE_TIME");
                    if (m_entity.GetComponent<ProcedureComponent>().GetProcedureAvailabilty(freetimePocedure, m_entity, m_entity.GetComponent<BehaviorPatient>().m_state.m_department.GetEntity(), AccessRights.PATIENT, EquipmentListRules.ONLY_FREE)
                        == ProcedureSceneAvailability.AVAILABLE
                        && !SettingsManager.Instance.m_debugSettings.m_disableFreeTime.m_value)
                    {
                        m_entity.GetComponent<ProcedureComponent>().StartProcedure(freetimePocedure, m_entity, m_entity.GetComponent<BehaviorPatient>().m_state.m_department.GetEntity(), AccessRights.PATIENT, EquipmentListRules.ONLY_FREE);
                        m_state.m_procedureReservationStatus = ProcedureReservationStatus.NONE;
                        SwitchState(HospitalizationState.FillingFreeTimeLying);
                    }
                    else
                    {
                        m_state.m_sleepTime = UnityEngine.Random.Range(25, 45);
                        m_entity.GetComponent<SpeechComponent>().SetBubble("BUBBLE_SLEEP", 5f);
                        SwitchState(HospitalizationState.InBed);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Waits until the examination procedure ends. A lab specialist still linked to the patient
        /// is freed at that point, with a warning in the log.
        /// </summary>
        public void UpdateStateBeingExamined()
        {
            m_state.m_procedureReservationStatus = ProcedureReservationStatus.NONE;

            if (!m_entity.GetComponent<ProcedureComponent>().IsBusy())
            {
                if (m_entity.GetComponent<BehaviorPatient>().m_state.m_labSpecialist != null)
                {
                    m_entity.GetComponent<BehaviorPatient>().FreeLabSpecialist();
                    m_entity.LogWarning("Hospitalized patient freed a lab specialist!");
                }

                SwitchState(HospitalizationState.AfterExaminationCheck);
            }
        }

        /// <summary>
        /// After an examination the patient is either still outside in the procedure room or back
        /// in their room. Outside, SelectNextStep may chain the next procedure right away, and the
        /// patient is sent back only when it finds none. Inside, InBed takes over.
        /// </summary>
        private void UpdateStateAfterExaminationCheck(float deltaTime)
        {
            if (m_entity.GetComponent<BehaviorPatient>().m_state.m_sentAway)
            {
                m_entity.GetComponent<ProcedureComponent>().CancelReservation();
                SwitchState(HospitalizationState.WaitingForTransport);
                return;
            }

            if (m_state.m_oustideRoom)
            {
                if (!SelectNextStep(deltaTime))
                {
                    SendBackToRoom();
                }
            }
            else
            {
                SwitchState(HospitalizationState.InBed); // Bed doesn't have to be available
            }
        }

        /// <summary>
        /// Waits for the treatment procedure to finish; the shown reservation status stays NONE
        /// meanwhile.
        /// </summary>
        private void UpdateStateBeingTreated()
        {
            m_state.m_procedureReservationStatus = ProcedureReservationStatus.NONE;

            if (!m_entity.GetComponent<ProcedureComponent>().IsBusy())
            {
                SwitchState(HospitalizationState.AfterTreatmentCheck);
            }
        }

        /// <summary>
        /// Mirrors the examination check. A sent-away patient waits for transport, one outside the
        /// room may chain the next procedure, and one in the room returns to InBed.
        /// </summary>
        private void UpdateStateAfterTreatmentCheck(float deltaTime)
        {
            if (m_entity.GetComponent<BehaviorPatient>().m_state.m_sentAway)
            {
                m_entity.GetComponent<ProcedureComponent>().CancelReservation();
                SwitchState(HospitalizationState.WaitingForTransport);
                return;
            }

            if (m_state.m_oustideRoom)
            {
                if (!SelectNextStep(deltaTime))
                {
                    SendBackToRoom();
                }
            }
            else
            {
                SwitchState(HospitalizationState.InBed); // Bed doesn't have to be available
            }
        }

        /// <summary>
        /// Stretcher trip to an examination. The room of the running procedure is marked as holding
        /// this lying patient on every frame. Once the stretcher is idle, the patient has arrived:
        /// nearby monitors are switched on and BeingExamined waits for the procedure.
        /// </summary>
        public void UpdateStateBeingTransportedToExamination()
        {
            m_state.m_procedureReservationStatus = ProcedureReservationStatus.NONE;
            MarkLyingPatient();
            if (m_entity.GetComponent<StretcherComponent>().IsIdle())
            {
                // Arriving ends any long wait, so a later long wait can be reported again.
                m_state.m_waitingForBedReported = false;
                GetMonitored();
                SwitchState(HospitalizationState.BeingExamined);
            }
        }

        /// <summary>
        /// Stretcher trip back from an examination. StabilizationCheck runs every frame, so an ICU
        /// or trauma patient gets the stabilization flag on the first frame and may start
        /// stabilization on later frames. On arrival the patient is dressed, monitored and marked
        /// as being in the room, and waits for stabilization if a flag is still set.
        /// </summary>
        public void UpdateStateBeingTransportedFromExamination()
        {
            m_state.m_procedureReservationStatus = ProcedureReservationStatus.NONE;
            StabilizationCheck();
            if (m_entity.GetComponent<StretcherComponent>().IsIdle())
            {
                m_state.m_waitingForBedReported = false;
                GetMonitored();
                ChangeToPajamas();

                // Clearing the outside flag lets IsRoomOrBedBroken and SelectNextStep treat the
                // patient as back in their room.
                m_state.m_oustideRoom = false;

                if (SafetyStabilizationCheck())
                {
                    SwitchState(HospitalizationState.WaitingForStabilization);
                }
                else
                {
                    SwitchState(HospitalizationState.InBed);
                }
            }
        }

        /// <summary>
        /// Patient dropped off by an ambulance. When the first planned treatment needs a place
        /// (anything but a prescription or receipt), the code searches a suitable room for a free
        /// transport point and requests a running stretcher trip to it. A hospitalization uses
        /// LEAVE_STRETCHER, any other treatment RETURN_STRETCHER. All other patients go through
        /// SelectNextStep.
        /// </summary>
        private void UpdateStateDeliveredByAmbulance(float deltaTime)
        {
            ProcedureComponent procedureComponent = m_entity.GetComponent<ProcedureComponent>();

            if (procedureComponent.m_state.m_procedureQueue.m_plannedTreatmentStates.Count > 0 &&
                procedureComponent.m_state.m_procedureQueue.m_plannedTreatmentStates[0].m_treatment.Entry.TreatmentType != TreatmentType.PRESCRIPTION &&
                procedureComponent.m_state.m_procedureQueue.m_plannedTreatmentStates[0].m_treatment.Entry.TreatmentType != TreatmentType.RECEIPT)
            {
                Room room = MapScriptInterface.Instance.FindRoomForTreatment(procedureComponent.m_state.m_procedureQueue.m_plannedTreatmentStates[0].m_treatment.Entry, m_entity.GetComponent<BehaviorPatient>().m_state.m_department.GetEntity(), true);
                TileObject bed = MapScriptInterface.Instance.FindClosestFreeObjectWithTags(m_entity, m_entity, m_entity.GetComponent<WalkComponent>().GetCurrentTile(), room, new string[] { "transport_point" }, AccessRights.STAFF);

                StretcherUse stretcherUse = procedureComponent.m_state.m_procedureQueue.m_plannedTreatmentStates[0].m_treatment.Entry.TreatmentType == TreatmentType.HOSPITALIZATION ? StretcherUse.LEAVE_STRETCHER : StretcherUse.RETURN_STRETCHER;
                if (bed != null && m_entity.GetComponent<StretcherComponent>().SetDestination(bed, LyingState.UNCOVERED, stretcherUse, BedReservation.FREE_BED, null, MovementType.RUNNING))
                {
                    // The transport point is stored as the patient's bed, and a doctor is reserved
                    // for the coming stay.
                    m_state.m_bed = bed;
                    ReserveDoctor(GetHospitalizationTreatment());
                    SwitchState(HospitalizationState.BeingTransportedFromAmbulance);
                }

                // A wait longer than two in-game hours is reported once. The state timer restarts,
                // and m_waitingForBedReported blocks repeats until a later arrival clears it.
                if (m_state.m_timeInState > DayTime.Instance.IngameTimeHoursToRealTimeSeconds(2f) && !m_state.m_waitingForBedReported)
                {
                    m_state.m_timeInState = 0;
                    NotificationManager.GetInstance().AddMessage(m_entity, "NOTIF_LONG_WAIT_FOR_BED", StringTable.GetInstance().GetLocalizedText(m_state.m_hospitalizationTreatment.Entry.DatabaseID.ToString()));
                    m_state.m_waitingForBedReported = true;
                }
            }
            else
            {
                SelectNextStep(deltaTime);
            }
        }

        /// <summary>
        /// Ambulance patient on the stretcher. Reaching the stored bed ends the trip in InBed.
        /// While no procedure is reserved, the first planned treatment, unless it is a
        /// hospitalization, is reserved in a suitable room and started, the queue is advanced with
        /// index 0, and the trip continues as BeingTransportedToTreatment.
        /// </summary>
        public void UpdateStateBeingTransportedFromAmbulance()
        {
            if (m_state.m_bed.GetEntity() != null && m_entity.GetComponent<WalkComponent>().IsSittingOn(m_state.m_bed.GetEntity()))
            {
                SwitchState(HospitalizationState.InBed);
            }
            else if (m_entity.GetComponent<ProcedureComponent>().m_state.m_reservedProcedureScript == null)
            {
                ProcedureComponent procedureComponent = m_entity.GetComponent<ProcedureComponent>();

                if (procedureComponent.m_state.m_procedureQueue.m_plannedTreatmentStates.Count == 0)
                {
                    return;
                }

                if (procedureComponent.m_state.m_procedureQueue.m_plannedTreatmentStates[0].m_treatment.Entry.TreatmentType == TreatmentType.HOSPITALIZATION)
                {
                    return;
                }

                Room room = MapScriptInterface.Instance.FindRoomForTreatment(procedureComponent.m_state.m_procedureQueue.m_plannedTreatmentStates[0].m_treatment.Entry, m_entity.GetComponent<BehaviorPatient>().m_state.m_department.GetEntity(), true);

                if (ReserveSceneForTreatment(room, m_entity.GetComponent<BehaviorPatient>().m_state.m_department.GetEntity(), procedureComponent.m_state.m_procedureQueue.m_plannedTreatmentStates[0].m_treatment.Entry, 0, true))
                {
                    m_entity.GetComponent<ProcedureComponent>().StartReservedTreatment(m_entity.GetComponent<ProcedureComponent>().m_state.m_procedureQueue.m_plannedTreatmentStates[0].m_treatment.Entry);
                    this.m_entity.GetComponent<ProcedureComponent>().SwitchToNextTreatment(0);
                    SwitchState(HospitalizationState.BeingTransportedToTreatment);
                }
            }
        }

        /// <summary>
        /// Stretcher trip to a treatment. When the stretcher waits with the patient, the treatment
        /// begins only once its procedure script reports ready, and the mover is released then.
        /// When the stretcher is idle instead, a paramedic mover is released and BeingTreated waits
        /// for the procedure.
        /// </summary>
        public void UpdateStateBeingTransportedToTreatment()
        {
            m_state.m_procedureReservationStatus = ProcedureReservationStatus.NONE;
            MarkLyingPatient();
            if (m_entity.GetComponent<StretcherComponent>().IsWaitingWithPatient())
            {
                ProcedureComponent procedureComponent = m_entity.GetComponent<ProcedureComponent>();
                if (procedureComponent.m_state.m_currentProcedureScript != null && procedureComponent.m_state.m_currentProcedureScript.GetEntity().IsReady())
                {
                    m_entity.GetComponent<StretcherComponent>().ReleaseMovingCharacter();
                    m_state.m_waitingForBedReported = false;
                    GetMonitored();
                    SwitchState(HospitalizationState.BeingTreated);
                }
            }
            else if (m_entity.GetComponent<StretcherComponent>().IsIdle())
            {
                if (m_entity.GetComponent<StretcherComponent>().m_state.m_movingCharacter != null &&
                    m_entity.GetComponent<StretcherComponent>().m_state.m_movingCharacter.GetEntity().GetComponent<BehaviorParamedic>() != null)
                {
                    m_entity.GetComponent<StretcherComponent>().ReleaseMovingCharacter();
                }

                m_state.m_waitingForBedReported = false;
                SwitchState(HospitalizationState.BeingTreated);
            }
        }

        /// <summary>
        /// Return trip after a treatment, with the same steps as after an examination, including
        /// the stabilization check on every frame.
        /// </summary>
        public void UpdateStateBeingTransportedFromTreatment()
        {
            m_state.m_procedureReservationStatus = ProcedureReservationStatus.NONE;
            StabilizationCheck();
            if (m_entity.GetComponent<StretcherComponent>().IsIdle())
            {
                ChangeToPajamas();
                GetMonitored();
                m_state.m_oustideRoom = false;

                m_state.m_waitingForBedReported = false;
                if (SafetyStabilizationCheck())
                {
                    SwitchState(HospitalizationState.WaitingForStabilization);
                }
                else
                {
                    SwitchState(HospitalizationState.InBed);
                }
            }
        }

        /// <summary>
        /// Stretcher trip to the patient's own bed. The room under the patient is marked with this
        /// lying patient on every frame. On arrival the visited-emergency flag is set when the
        /// patient's department is the emergency department, and stabilization is checked as on the
        /// other return trips.
        /// </summary>
        public void UpdateStateBeingTransportedBackToRoom()
        {
            m_state.m_procedureReservationStatus = ProcedureReservationStatus.NONE;

            Room room = MapScriptInterface.Instance.GetRoomAt(m_entity.GetComponent<WalkComponent>());
            if (room != null)
            {
                room.m_roomPersistentData.m_currentLyingPatient = m_entity;
            }

            StabilizationCheck();
            if (m_entity.GetComponent<StretcherComponent>().IsIdle())
            {
                ChangeToPajamas();
                GetMonitored();
                m_state.m_oustideRoom = false;
                m_state.m_waitingForBedReported = false;

                GameDBDepartment emergencyDepartmentType = Database.Instance.GetEntry<GameDBDepartment>("DPT_EMERGENCY");
                if (m_entity.GetComponent<BehaviorPatient>().GetDepartment().m_departmentPersistentData.m_departmentType.Entry == emergencyDepartmentType)
                {
                    m_state.m_visitedEmergency = true;
                }

                if (SafetyStabilizationCheck())
                {
                    SwitchState(HospitalizationState.WaitingForStabilization);
                }
                else
                {
                    SwitchState(HospitalizationState.InBed);
                }
            }
        }

        /// <summary>
        /// Waits for the need procedure to end. The patient then walks back through GoingToBed, or
        /// goes straight to InBed when already lying in the bed.
        /// </summary>
        private void UpdateStateFulfillingNeeds()
        {
            if (!m_entity.GetComponent<ProcedureComponent>().IsBusy())
            {
                if (!m_entity.GetComponent<WalkComponent>().IsSittingOn(m_state.m_bed.GetEntity()))
                {
                    m_entity.GetComponent<WalkComponent>().GoSit(m_state.m_bed.GetEntity());
                    SwitchState(HospitalizationState.GoingToBed);
                }
                else
                {
                    SwitchState(HospitalizationState.InBed);
                }
            }
        }

        /// <summary>
        /// Same return path for the walking free-time procedure.
        /// </summary>
        private void UpdateStateFulfillingFreeTime()
        {
            if (!m_entity.GetComponent<ProcedureComponent>().IsBusy())
            {
                if (!m_entity.GetComponent<WalkComponent>().IsSittingOn(m_state.m_bed.GetEntity()))
                {
                    m_entity.GetComponent<WalkComponent>().GoSit(m_state.m_bed.GetEntity());
                    SwitchState(HospitalizationState.GoingToBed);
                }
                else
                {
                    SwitchState(HospitalizationState.InBed);
                }
            }
        }

        /// <summary>
        /// Lying free time ends in place: a new rest of 25 to 44 seconds is drawn and InBed
        /// restarts its timer.
        /// </summary>
        private void UpdateStateFulfillingFreeTimeLying()
        {
            if (!m_entity.GetComponent<ProcedureComponent>().IsBusy())
            {
                m_entity.GetComponent<SpeechComponent>().SetBubble("BUBBLE_SLEEP", 5f);
                m_state.m_sleepTime = UnityEngine.Random.Range(25, 45);
                SwitchState(HospitalizationState.InBed);
            }
        }

        /// <summary>
        /// Night routine. The usual checks run first: sent away, death, unclear department,
        /// collapse, then broken room or bed. Every 2 real seconds SelectNextStep is tried, and if
        /// it starts anything the patient gets the rough-night modifier. On the frames between
        /// tries, the start of staff hours wakes the patient.
        /// </summary>
        private void UpdateStateSleeping(float deltaTime)
        {
            if (m_entity.GetComponent<BehaviorPatient>().m_state.m_sentAway)
            {
                m_entity.GetComponent<ProcedureComponent>().CancelReservation();
                SwitchState(HospitalizationState.WaitingForTransport);
                return;
            }

            BehaviorPatient behaviorPatient = m_entity.GetComponent<BehaviorPatient>();
            if (behaviorPatient.m_state.m_deathTriggered)
            {
                m_entity.GetComponent<WalkComponent>().GetReadyToLeaveBed();
                Die();
                return;
            }
            
            if (m_state.m_unclearDepartmentReported)
            {
                SwitchState(HospitalizationState.UnclearDiagnose);
                return;
            }
            
            if (m_entity.GetComponent<BehaviorPatient>().m_state.m_collapseSymptom != null)
            {
                m_entity.GetComponent<BehaviorPatient>().SetupCollapseProcedure(false);
            }

            if (m_entity.GetComponent<BehaviorPatient>().m_state.m_collapseProcedure != null)
            {
                if (TryToCollapseInBed())
                {
                    return;
                }
            }

            if (IsRoomOrBedBroken())
            {
                return;
            }

            // The accumulator is reset on each try here, so the wake-up check below runs on every
            // frame except the one that tries a step.
            if (m_nextStepDelay > 2f)
            {
                m_nextStepDelay = 0f;
                if (SelectNextStep(deltaTime))
                {
                    m_entity.GetComponent<MoodComponent>().AddSatisfactionModifier("SAT_MOD_ROUGH_NIGHT");
                }
            }
            else
            {
                if (DayTime.Instance.IsOpenForStaff())
                {
                    // A short wake-up rest of 1 to 4 seconds (the integer range excludes 5) lets
                    // the patient check needs soon after InBed takes over.
                    m_state.m_sleepTime = UnityEngine.Random.Range(1, 5);
                    SwitchState(HospitalizationState.InBed);
                }
            }
        }

        /// <summary>
        /// Eating takes 5 real seconds. Then the meal counts as eaten, the tray in the bed's first
        /// slot is forced to frame 0, a HUNGER_REDUCED message with value 100 goes to the behavior,
        /// and a new rest period starts.
        /// </summary>
        private void UpdateStateEating()
        {
            if (m_state.m_timeInState > 5f)
            {
                m_state.m_lunchEaten = true;
                m_entity.GetComponent<SpeechComponent>().HideBubble();

                TileObject foodTray = m_state.m_bed.GetEntity().GetConnectedSlotObject(0);
                if (foodTray != null)
                {
                    m_state.m_bed.GetEntity().GetConnectedSlotObject(0).GetComponent<AnimatedObjectComponent>().ForceFrame(0);
                }

                m_entity.GetComponent<Behavior>().ReceiveMessage(new Message(Messages.HUNGER_REDUCED, 100f));

                m_state.m_sleepTime = UnityEngine.Random.Range(25, 45);

                SwitchState(HospitalizationState.InBed);
            }
        }

        /// <summary>
        /// An interrupted patient goes back to BeingExamined, which waits for the procedure to end.
        /// </summary>
        private void UpdateStateInterrupted()
        {
            SwitchState(HospitalizationState.BeingExamined);
        }

        /// <summary>
        /// Blocked by ambiguous results. Newly planned examinations or a diagnosis lift the block
        /// and return the patient to InBed. Otherwise, after half an in-game hour in this state,
        /// the patient is marked sent away, and the next frame moves them to WaitingForTransport.
        /// </summary>
        private void UpdateStateBlockedByAmbiguousResults()
        {
            if (m_entity.GetComponent<ProcedureComponent>().m_state.m_procedureQueue.m_plannedExaminationStates.Count > 0)
            {
                m_entity.GetComponent<BehaviorPatient>().m_state.m_medicalCondition.m_ambiguous = false;
                SwitchState(HospitalizationState.InBed);
                return;
            }

            if (m_entity.GetComponent<BehaviorPatient>().m_state.m_sentAway)
            {
                m_entity.GetComponent<ProcedureComponent>().CancelReservation();
                SwitchState(HospitalizationState.WaitingForTransport);
                return;
            }

            if (m_entity.GetComponent<BehaviorPatient>().m_state.m_medicalCondition.m_diagnosedMedicalCondition != null)
            {
                m_entity.GetComponent<BehaviorPatient>().m_state.m_medicalCondition.m_ambiguous = false;
                SwitchState(HospitalizationState.InBed);
                return;
            }

            // Hospitalization time shouldn't count here - no ElapsedHospitalizationTime increment
            if (m_state.m_timeInState > DayTime.Instance.IngameTimeHoursToRealTimeSeconds(0.5f))
            {
                m_entity.GetComponent<BehaviorPatient>().m_state.m_sentAway = true;
                NotificationManager.GetInstance().AddMessage(m_entity, "NOTIF_NO_TREATMENT_TAKEN_AWAY");
            }
        }

        /// <summary>
        /// Blocked because no treatment can be done. Each frame checks the first listed treatment
        /// of the diagnosed main symptom, and once it is available the patient returns to InBed.
        /// After half an in-game hour without it, the patient is marked sent away.
        /// </summary>
        private void UpdateStateBlockedByNoTreatment()
        {
            if (m_entity.GetComponent<BehaviorPatient>().m_state.m_sentAway)
            {
                m_entity.GetComponent<ProcedureComponent>().CancelReservation();
                SwitchState(HospitalizationState.WaitingForTransport);
                return;
            }

            ProcedureComponent procedureComponent = m_entity.GetComponent<ProcedureComponent>();
            BehaviorPatient behaviorPatient = m_entity.GetComponent<BehaviorPatient>();
            if (behaviorPatient.m_state.m_medicalCondition.m_diagnosedMedicalCondition != null)
            {
                GameDBSymptom mainSymptom = behaviorPatient.m_state.m_medicalCondition.m_diagnosedMedicalCondition.Entry.GetMainSymptom();
                GameDBTreatment treatment = mainSymptom.Treatments[0].Entry;
                if (ProcedureScene.IsProcedureAvailable(procedureComponent.m_treatmentAvailability[treatment]))
                {
                    SwitchState(HospitalizationState.InBed);
                    return;
                }
            }

            // Hospitalization time shouldn't count here - no ElapsedHospitalizationTime increment
            if (m_state.m_timeInState > DayTime.Instance.IngameTimeHoursToRealTimeSeconds(0.5f))
            {
                m_entity.GetComponent<BehaviorPatient>().m_state.m_sentAway = true;
                NotificationManager.GetInstance().AddMessage(m_entity, "NOTIF_NO_TREATMENT_TAKEN_AWAY");
            }
        }

        /// <summary>
        /// Waits for the collapse procedure started at admission; InBed takes over afterwards.
        /// </summary>
        private void UpdateStateCollapsing()
        {
            if (!m_entity.GetComponent<ProcedureComponent>().IsBusy())
            {
                SwitchState(HospitalizationState.InBed);
            }
        }

        /// <summary>
        /// Waits for the in-bed collapse procedure started by TryToCollapseInBed.
        /// </summary>
        private void UpdateStateCollapsingInBed()
        {
            if (!m_entity.GetComponent<ProcedureComponent>().IsBusy())
            {
                SwitchState(HospitalizationState.InBed);
            }
        }

        /// <summary>
        /// Once no collapse symptom is active, the patient's collapse count raises the insurance
        /// record of most survived collapses if it is higher. Hospital statistics and insurance
        /// objectives are then refreshed at once.
        /// </summary>
        public void CheckSurvivedCollapseCount()
        {
            var behaviorPatient = m_entity.GetComponent<BehaviorPatient>();
            if (!behaviorPatient.m_state.m_medicalCondition.HasActiveCollapseSymptom())
            {
                if (behaviorPatient.m_state.m_collapseCount > InsuranceManager.Instance.m_state.m_maxSurvivedCollapses)
                {
                    InsuranceManager.Instance.m_state.m_maxSurvivedCollapses = behaviorPatient.m_state.m_collapseCount;
                }

                Hospital.Instance.UpdateCurrentStatistics();
                InsuranceManager.Instance.UpdateInsuranceCompanyRequirementsAndObjectives(InsuranceCheckMode.IMMEDIATE);
            }
        }

        /// <summary>
        /// Waits for ICU or trauma stabilization. A sent-away patient leaves only while no
        /// procedure runs. Each time two in-game hours of waiting pass, a notification is sent and
        /// the timer restarts, so the notice repeats. SafetyStabilizationCheck returning false
        /// leads to InBed, and StabilizationProcedureCheck returning true leads to BeingStabilized.
        /// </summary>
        private void UpdateStateWaitingForStabilization()
        {
            if (m_entity.GetComponent<BehaviorPatient>().m_state.m_sentAway && !m_entity.GetComponent<ProcedureComponent>().IsBusy())
            {
                m_entity.GetComponent<ProcedureComponent>().CancelReservation();
                SwitchState(HospitalizationState.WaitingForTransport);
                return;
            }

            if (m_state.m_timeInState > DayTime.Instance.IngameTimeHoursToRealTimeSeconds(2f))
            {
                m_state.m_timeInState = 0;
                NotificationManager.GetInstance().AddMessage(m_entity, "NOTIF_LONG_WAIT_FOR_TREATMENT", StringTable.GetInstance().GetLocalizedText("STABILIZATION_TEXT"));
            }

            if (!SafetyStabilizationCheck())
            {
                SwitchState(HospitalizationState.InBed);
            }

            if (StabilizationProcedureCheck())
            {
                SwitchState(HospitalizationState.BeingStabilized);
            }
        }

        /// <summary>
        /// Waits for the stabilization procedure; InBed then runs SafetyStabilizationCheck again.
        /// </summary>
        private void UpdateStateBeingStabilized()
        {
            if (!m_entity.GetComponent<ProcedureComponent>().IsBusy())
            {
                SwitchState(HospitalizationState.InBed);
            }
        }

        /// <summary>
        /// Hands the patient to the first free external ambulance by storing the patient in it,
        /// then waits in TransportedAway, which has no per-frame work. Without a free ambulance,
        /// the check repeats next frame.
        /// </summary>
        private void UpdateStateWaitingForTransport()
        {
            Ambulance freeAmbulance = AmbulanceManager.Instance.GetFreeExternalAmbulance();
            if (freeAmbulance != null)
            {
                m_entity.GetComponent<SpeechComponent>().HideBubble();
                freeAmbulance.m_state.m_patient = m_entity;
                SwitchState(HospitalizationState.TransportedAway);
            }
        }

        /// <summary>
        /// Treated player-controlled patient waiting to be released. Death and collapse still
        /// apply. Any newly planned procedure returns the patient to InBed with the unreleased
        /// modifier. An AI-controlled patient, or one the player sent home, is sent home with the
        /// going-home modifier.
        /// </summary>
        private void UpdateStateWaitinToBeReleased()
        {
            if (m_entity.GetComponent<BehaviorPatient>().m_state.m_deathTriggered)
            {
                m_entity.GetComponent<WalkComponent>().GetReadyToLeaveBed();
                Die();
                return;
            }
            
            if (m_entity.GetComponent<BehaviorPatient>().m_state.m_collapseSymptom != null)
            {
                m_entity.GetComponent<BehaviorPatient>().SetupCollapseProcedure(false);
            }

            if (m_entity.GetComponent<BehaviorPatient>().m_state.m_collapseProcedure != null)
            {
                if (TryToCollapseInBed())
                {
                    return;
                }
            }

            if (!IsNothingPlanned())
            {
                m_entity.GetComponent<MoodComponent>().AddSatisfactionModifier("SAT_MOD_UNRELEASED");
                SwitchState(HospitalizationState.InBed);
            }

            if (m_entity.GetComponent<BehaviorPatient>().GetControlMode() == PatientControlMode.AI || m_entity.GetComponent<BehaviorPatient>().m_state.m_sentHome)
            {
                m_entity.GetComponent<MoodComponent>().AddSatisfactionModifier("SAT_MOD_GOING_HOME");
                SendHome();
                SwitchState(HospitalizationState.Leaving);
            }
        }

        /// <summary>
        /// The bed became unusable. A repair returns the patient to InBed. After half an in-game
        /// hour, FreeDepartmentBedCheck looks for another bed, first in the current room and then
        /// in the department. The patient is sent away only when the department has no valid room
        /// of the required type.
        /// </summary>
        private void UpdateStateWaitingForBedFix()
        {
            if (!IsPatientBedBroken())
            {
                SwitchState(HospitalizationState.InBed);
            }
            else if (m_state.m_timeInState > DayTime.Instance.IngameTimeHoursToRealTimeSeconds(0.5f))
            {
                if (FreeDepartmentBedCheck(RoomBedCheck.CURRENT_ROOM))
                {
                    return;
                }

                NotificationManager.GetInstance().AddMessage(m_entity, "NOTIF_HOSPITALIZED_PATIENT_BROKEN_BED_TAKEN_AWAY");
                m_entity.GetComponent<ProcedureComponent>().CancelReservation();
                m_entity.GetComponent<BehaviorPatient>().m_state.m_sentAway = true;
                SwitchState(HospitalizationState.WaitingForTransport);
            }
        }

        /// <summary>
        /// The room is unusable or the patient is outside any room. Same timeout, but the bed
        /// search is not limited to the current room first.
        /// </summary>
        private void UpdateStateWaitingForRoomFix()
        {
            if (!IsPatientRoomBroken())
            {
                SwitchState(HospitalizationState.InBed);
            }
            else if (m_state.m_timeInState > DayTime.Instance.IngameTimeHoursToRealTimeSeconds(0.5f))
            {
                if (FreeDepartmentBedCheck(RoomBedCheck.ANY_ROOM))
                {
                    return;
                }

                NotificationManager.GetInstance().AddMessage(m_entity, "NOTIF_HOSPITALIZED_PATIENT_NO_ROOM_TAKEN_AWAY");
                m_entity.GetComponent<ProcedureComponent>().CancelReservation();
                m_entity.GetComponent<BehaviorPatient>().m_state.m_sentAway = true;
                SwitchState(HospitalizationState.WaitingForTransport);
            }
        }

        /// <summary>
        /// Same ambulance hand-over for a patient who died while death is disabled; the patient
        /// then stays in AlmostDeadTransportedAway.
        /// </summary>
        private void UpdateStateDeadWaitingForTransport()
        {
            Ambulance freeAmbulance = AmbulanceManager.Instance.GetFreeExternalAmbulance();
            if (freeAmbulance != null)
            {
                freeAmbulance.m_state.m_patient = m_entity;
                SwitchState(HospitalizationState.AlmostDeadTransportedAway);
            }
        }

        private void UpdateStateDeadTransportedAway()
        {
        }

        /// <summary>
        /// True when the set doctor can run this stay. Any doctor with the
        /// examination-and-treatment role qualifies, and for a trauma stay a surgeon does too. A
        /// doctor pointer that resolves to nothing gives false.
        /// </summary>
        public bool CheckDoctorRole(GameDBTreatment hospitalizationTreatment)
        {
            GLib.Entity doctor = m_entity.GetComponent<BehaviorPatient>().m_state.m_doctor.GetEntity();
            if (doctor != null)
            {
                if (hospitalizationTreatment == Database.Instance.GetEntry<GameDBTreatment>("TRT_HOSPITALIZATION_TRAUMA") && doctor.GetComponent<EmployeeComponent>().HasRole(Database.Instance.GetEntry<GameDBEmployeeRole>("EMPL_ROLE_SURGERY")))
                {
                    return true;
                }

                if (doctor.GetComponent<EmployeeComponent>().HasRole(Database.Instance.GetEntry<GameDBEmployeeRole>("EMPL_ROLE_EXM_TRT")))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Finds a doctor only when none resolves. The role is examination-and-treatment, or
        /// surgery for trauma stays. Doctors assigned to the on-call room type in the patient's
        /// department are searched twice, first with the boolean argument true and then false, and
        /// one is picked at random. If the chosen doctor is player-controlled, both planned queues
        /// are emptied and the held reservations are rechecked against them.
        /// </summary>
        public void ReserveDoctor(GameDBTreatment hospitalizationTreatment)
        {
            GLib.Entity doctor = m_entity.GetComponent<BehaviorPatient>().m_state.m_doctor.GetEntity();

            if (doctor == null)
            {
                GameDBEmployeeRole employeeRole = Database.Instance.GetEntry<GameDBEmployeeRole>("EMPL_ROLE_EXM_TRT");
                if (hospitalizationTreatment == Database.Instance.GetEntry<GameDBTreatment>("TRT_HOSPITALIZATION_TRAUMA"))
                {
                    employeeRole = Database.Instance.GetEntry<GameDBEmployeeRole>("EMPL_ROLE_SURGERY");
                }

                List<EntityIDPointer<GLib.Entity>> doctors = MapScriptInterface.Instance.FindDoctorsAssignedToARoomType(Database.Instance.GetEntry<GameDBRoomType>("ROOM_TYPE_ON_CALL_ROOM"), m_entity, true, m_entity.GetComponent<BehaviorPatient>().m_state.m_department.GetEntity(),
                                                                                                                    employeeRole, 2);
                if (doctors.Count > 0)
                {
                    // Integer Random.Range excludes the maximum, so the index stays between 0 and
                    // Count-1.
                    m_entity.GetComponent<BehaviorPatient>().SetDoctor(doctors[UnityEngine.Random.Range(0, doctors.Count)].GetEntity());
                }

                if (m_entity.GetComponent<BehaviorPatient>().m_state.m_doctor == null)
                {
                    doctors = MapScriptInterface.Instance.FindDoctorsAssignedToARoomType(Database.Instance.GetEntry<GameDBRoomType>("ROOM_TYPE_ON_CALL_ROOM"), m_entity, false, m_entity.GetComponent<BehaviorPatient>().m_state.m_department.GetEntity(),
                                                                                         employeeRole, 2);
                    if (doctors.Count > 0)
                    {
                        m_entity.GetComponent<BehaviorPatient>().SetDoctor(doctors[UnityEngine.Random.Range(0, doctors.Count)].GetEntity());
                    }
                }

                if (m_entity.GetComponent<BehaviorPatient>().m_state.m_doctor == null)
                {
                    m_entity.LogWarning("No doctor available for hospitalized patient at all!");
                }
                else if (m_entity.GetComponent<BehaviorPatient>().m_state.m_doctor.GetEntity().GetComponent<BehaviorDoctor>().m_state.m_controlled)
                {
                    m_entity.GetComponent<ProcedureComponent>().m_state.m_procedureQueue.m_plannedExaminationStates.Clear();
                    m_entity.GetComponent<ProcedureComponent>().m_state.m_procedureQueue.m_plannedTreatmentStates.Clear();

                    CheckReservedTreatment();
                    CheckReservedExamination();
                }
            }
        }

        /// <summary>
        /// Diagnoses a patient who is undiagnosed and not under player control, once a doctor
        /// resolves, using the department's certainty threshold.
        /// </summary>
        public void TryToDiagnose()
        {
            BehaviorPatient behaviorPatient = m_entity.GetComponent<BehaviorPatient>();

            if (behaviorPatient.m_state.m_medicalCondition.m_diagnosedMedicalCondition == null && behaviorPatient.GetControlMode() != PatientControlMode.PlayerControl &&
                m_entity.GetComponent<BehaviorPatient>().m_state.m_doctor.GetEntity() != null)
            {
                behaviorPatient.Diagnose(behaviorPatient.GetDepartment().m_departmentPersistentData.m_thresholdOfCertainty, false);
            }
        }

        /// <summary>
        /// Tries to start one planned treatment and returns true when the patient moved to
        /// BeingTreated or BeingTransportedToTreatment. Each call first adds the frame time to
        /// every planned treatment's wait. It then scans the queue twice: the Reserved pass only
        /// uses a reservation the patient already holds, and the Unreserved pass may make a new
        /// one. Within a pass, the scan goes past an entry only when that entry has waited at least
        /// the skip time.
        /// </summary>
        public bool TryToStartScheduledTreatment(float deltaTime)
        {
            ProcedureComponent procedureComponent = m_entity.GetComponent<ProcedureComponent>();
            BehaviorPatient behaviorPatient = m_entity.GetComponent<BehaviorPatient>();

            // A held reservation that no longer matches a planned treatment, or whose script has
            // fired employees, is dropped before the scan.
            CheckReservedTreatment();

            foreach (PlannedTreatmentState plannedTreatmentState in procedureComponent.m_state.m_procedureQueue.m_plannedTreatmentStates)
            {
                plannedTreatmentState.m_waitTime += deltaTime;
            }

            // Look for any reserved treatment, if it's still available, then try to do an unreserved one. When there are reserved treatments, don't do any reservations or transports
            foreach (ProcedureEvaluation procedureEvaluation in new ProcedureEvaluation[] {ProcedureEvaluation.Reserved, ProcedureEvaluation.Unreserved})
            {
                int procedureIndex = -1;
                foreach (PlannedTreatmentState treatmentState in procedureComponent.m_state.m_procedureQueue.m_plannedTreatmentStates)
                {
                    GameDBTreatment treatment = treatmentState.m_treatment.Entry;
                    procedureIndex++;
                    // Prescriptions, receipts and hospitalization need the patient's doctor
                    // instead of a room reservation. They start only while the patient is in their
                    // room and the doctor is free; otherwise the entry is marked as waiting for
                    // treatment staff.
                    if (treatment.TreatmentType == TreatmentType.PRESCRIPTION || treatment.TreatmentType == TreatmentType.RECEIPT || treatment.TreatmentType == TreatmentType.HOSPITALIZATION)
                    {
                        if (behaviorPatient.m_state.m_doctor == null)
                        {
                            ReserveDoctor(GetHospitalizationTreatment());
                        }

                        if (behaviorPatient.m_state.m_doctor == null)
                        {
                            return false;
                        }

                        if (!m_state.m_oustideRoom && behaviorPatient.m_state.m_doctor.GetEntity().GetComponent<BehaviorDoctor>().IsFree())
                        {
                            // Observation stays use only free equipment; every other stay may use
                            // any equipment.
                            EquipmentListRules equipmentListRules = m_state.m_hospitalizationTreatment.Entry == Database.Instance.GetEntry<GameDBTreatment>("TRT_HOSPITALIZATION_OBSERVATION") ? EquipmentListRules.ONLY_FREE : EquipmentListRules.ANY;
                            if (behaviorPatient.TryToStartScheduledTreatment(equipmentListRules, procedureIndex))
                            {
                                // Starting an entry other than the first marks the one before it
                                // as skipped.
                                if (procedureIndex > 0)
                                {
                                    procedureComponent.m_state.m_procedureQueue.m_plannedTreatmentStates[procedureIndex - 1].m_skipped = true;
                                }

                                behaviorPatient.m_state.m_waitingForPlayer = false;
                                SwitchState(HospitalizationState.BeingTreated);
                                return true;
                            }
                        }
                        else
                        {
                            // Waiting entries keep their status, and the scan moves on only under
                            // the skip rule at the end of the loop.
                            procedureComponent.m_state.m_procedureQueue.m_plannedTreatmentStates[procedureIndex].m_reservationStatus = ProcedureReservationStatus.WAITING_FOR_STAFF_TRT;
                        }
                    }
                    else
                    {
                        // The department that must supply the treatment: the procedure's detached
                        // department if it names one, otherwise the patient's own. A surgery for
                        // an ICU patient goes to the department of the diagnosed condition
                        // instead.
                        Department departmentToCheck = treatment.Procedure.DetachedDepartmentRef == null ? behaviorPatient.GetDepartment() : MapScriptInterface.Instance.GetDepartmentOfType(treatment.Procedure.DetachedDepartmentRef.Entry);

                        if (treatment.TreatmentType == TreatmentType.SURGERY && behaviorPatient.GetDepartment().GetDepartmentType() == Database.Instance.GetEntry<GameDBDepartment>("DPT_ICU"))
                        {
                            departmentToCheck = MapScriptInterface.Instance.GetDepartmentOfType(behaviorPatient.m_state.m_medicalCondition.m_diagnosedMedicalCondition.Entry.DepartmentRef.Entry);
                        }

                        if (departmentToCheck != null)
                        {
                            // A non-critical surgery waits while the department has critical
                            // surgeries scheduled. The continue skips the skip-time test below, so
                            // the next entry is examined at once.
                            if (treatment.TreatmentType == TreatmentType.SURGERY && !behaviorPatient.HasCriticalSurgeryPlanned() && behaviorPatient.GetDepartment().HasAnyCriticalSurgeryScheduled())
                            {
                                m_state.m_procedureReservationStatus = ProcedureReservationStatus.WAITING_FOR_CRITICAL_PATIENTS;
                                procedureComponent.m_state.m_procedureQueue.m_plannedTreatmentStates[procedureIndex].m_reservationStatus = m_state.m_procedureReservationStatus;
                                continue;
                            }

                            // Check availability
                            WalkComponent walkComponent = m_entity.GetComponent<WalkComponent>();
                            // The current room is passed on only if it can host this treatment;
                            // otherwise null is passed.
                            Room room = MapScriptInterface.Instance.GetRoomAt(walkComponent.GetCurrentTile(), walkComponent.GetFloorIndex());
                            Room treatmentRoom = MapScriptInterface.Instance.IsRoomValidForTreatment(room, treatment) ? room : null;

                            bool hasReservation;
                            if (procedureEvaluation == ProcedureEvaluation.Reserved)
                            {
                                // In the Reserved pass, an entry counts only when the held script
                                // belongs to this very treatment.
                                hasReservation = procedureComponent.m_state.m_reservedProcedureScript.GetEntity() != null && procedureComponent.m_state.m_reservedProcedureScript.GetEntity().m_stateData.m_treatment.Entry == treatment;
                            }
                            else
                            {
                                // A new reservation is made only when none is held, and only the
                                // first entry writes the patient's own status when the reservation
                                // fails.
                                hasReservation = procedureComponent.m_state.m_reservedProcedureScript.GetEntity() == null && ReserveSceneForTreatment(treatmentRoom, departmentToCheck, treatment, procedureIndex, procedureIndex == 0);
                            }

                            if (hasReservation)
                            {
                                // Assuming room availability here
                                if (treatmentRoom == MapScriptInterface.Instance.GetRoomAt(walkComponent))
                                {
                                    // The treatment room is the current room, so the treatment
                                    // starts in place and the queue is advanced with this entry's
                                    // index.
                                    procedureComponent.StartReservedTreatment(treatment);
                                    m_entity.GetComponent<SpeechComponent>().HideBubble();
                                    behaviorPatient.m_state.m_waitingForPlayer = false;
                                    procedureComponent.SwitchToNextTreatment(procedureIndex);
                                    if (procedureIndex > 0)
                                    {
                                        procedureComponent.m_state.m_procedureQueue.m_plannedTreatmentStates[procedureIndex - 1].m_skipped = true;
                                    }

                                    SwitchState(HospitalizationState.BeingTreated);
                                    return true;
                                }
                                else if (GetTransportedToProcedure())
                                {
                                    // Otherwise the patient is taken by stretcher to the reserved
                                    // room's transport point and counts as outside their room
                                    // until a return trip clears the flag.
                                    procedureComponent.StartReservedTreatment(treatment);
                                    m_entity.GetComponent<SpeechComponent>().HideBubble();
                                    behaviorPatient.m_state.m_waitingForPlayer = false;
                                    m_entity.GetComponent<ProcedureComponent>().SwitchToNextTreatment(procedureIndex);
                                    if (procedureIndex > 0)
                                    {
                                        procedureComponent.m_state.m_procedureQueue.m_plannedTreatmentStates[procedureIndex - 1].m_skipped = true;
                                    }
                                    m_state.m_oustideRoom = true;
                                    SwitchState(HospitalizationState.BeingTransportedToTreatment);
                                    return true;
                                }
                                else
                                {
                                    // Assuming we're waiting for a free stretcher
                                    m_state.m_procedureReservationStatus = treatment.TreatmentType == TreatmentType.SURGERY ? ProcedureReservationStatus.WAITING_FOR_TRANSPORT_SURG : ProcedureReservationStatus.WAITING_FOR_TRANSPORT_TRT;
                                    procedureComponent.m_state.m_procedureQueue.m_plannedTreatmentStates[procedureIndex].m_reservationStatus = m_state.m_procedureReservationStatus;

                                    // Every two in-game hours of waiting for a stretcher, a notice
                                    // is sent and the timer restarts.
                                    if (m_state.m_timeInState > DayTime.Instance.IngameTimeHoursToRealTimeSeconds(2f))
                                    {
                                        m_state.m_timeInState = 0;
                                        NotificationManager.GetInstance().AddMessage(m_entity, "NOTIF_LONG_WAIT_FOR_TRANSPORT");
                                    }
                                }
                            }
                            else
                            {
                                // With no reservation, a long wait for this treatment is reported
                                // once until m_waitingForBedReported is cleared by a later
                                // arrival.
                                if (m_state.m_timeInState > DayTime.Instance.IngameTimeHoursToRealTimeSeconds(2f) && !m_state.m_waitingForBedReported)
                                {
                                    m_state.m_timeInState = 0;
                                    m_state.m_waitingForBedReported = true;
                                    NotificationManager.GetInstance().AddMessage(m_entity, "NOTIF_LONG_WAIT_FOR_TREATMENT", StringTable.GetInstance().GetLocalizedText(treatment.DatabaseID.ToString()));
                                }
                            }
                        }
                        else
                        {
                            // No department can supply the treatment; the player is told on every
                            // attempt that reaches this entry.
                            NotificationManager.GetInstance().AddMessage(m_entity, "NOTIF_NO_TREATMENT", StringTable.GetInstance().GetLocalizedText(treatment.DatabaseID.ToString()));
                        }
                    }

                    // Skip rule: the scan moves to the next planned treatment only when this one
                    // has waited at least PROCEDURE_SKIP_TIME_HOURS, converted to real seconds.
                    // For example, with a skip time of 1 in-game hour, a first entry that has
                    // waited half an hour ends the pass. Once it has waited over an hour, the
                    // second entry may start, and the first is then marked skipped.
                    if (treatmentState.m_waitTime < DayTime.Instance.IngameTimeHoursToRealTimeSeconds(Database.Instance.GetEntry<GameDBTweakableFloat>("PROCEDURE_SKIP_TIME_HOURS").Value))
                    {
                        break;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Examination counterpart of TryToStartScheduledTreatment, with the same two passes, wait
        /// times and skip rule. Observation-type examinations need no room and only go through the
        /// skip test. Unlike treatments, a reservation that is waiting for a stretcher ends the
        /// call with false at once.
        /// </summary>
        public bool TryToStartScheduledExamination(float deltaTime)
        {
            ProcedureComponent procedureComponent = m_entity.GetComponent<ProcedureComponent>();
            BehaviorPatient behaviorPatient = m_entity.GetComponent<BehaviorPatient>();

            CheckReservedExamination();

            foreach (PlannedExaminationState plannedExaminationState in procedureComponent.m_state.m_procedureQueue.m_plannedExaminationStates)
            {
                plannedExaminationState.m_waitTime += deltaTime;
            }

            // Look for any reserved examination, if it's still available, then try to do an unreserved one. When there are reserved examinations, don't do any reservations or transports
            foreach (ProcedureEvaluation procedureEvaluation in new ProcedureEvaluation[] {ProcedureEvaluation.Reserved, ProcedureEvaluation.Unreserved})
            {
                int procedureIndex = -1;
                foreach (PlannedExaminationState examinationState in procedureComponent.m_state.m_procedureQueue.m_plannedExaminationStates)
                {
                    procedureIndex++;

                    GameDBExamination examination = examinationState.m_examination.Entry;

                    if (examination.ExaminationType != ExaminationType.OBSERVATION)
                    {
                        WalkComponent walkComponent = m_entity.GetComponent<WalkComponent>();

                        // In the Reserved pass an entry counts only if the held script is for this
                        // very examination.
                        bool hasReservation = procedureEvaluation == ProcedureEvaluation.Reserved &&
                                              procedureComponent.m_state.m_reservedProcedureScript.GetEntity() != null &&
                                              procedureComponent.m_state.m_reservedProcedureScript.GetEntity().m_stateData.m_examination.Entry == examination;

                        Room room = MapScriptInterface.Instance.GetRoomAt(walkComponent.GetCurrentTile(), walkComponent.GetFloorIndex());
                        Room examinationRoom = MapScriptInterface.Instance.IsRoomValidForExamination(room, examination) ? room : null;

                        // The Unreserved pass reserves only when no script is held. It uses the
                        // detached department when the procedure names one, otherwise the
                        // patient's own.
                        if (!hasReservation && procedureEvaluation == ProcedureEvaluation.Unreserved)
                        {
                            Department departmentToCheck = examination.Procedure.DetachedDepartmentRef == null ? behaviorPatient.m_state.m_department.GetEntity() : MapScriptInterface.Instance.GetDepartmentOfType(examination.Procedure.DetachedDepartmentRef.Entry);
                            hasReservation = procedureComponent.m_state.m_reservedProcedureScript.GetEntity() == null && ReserveSceneForExamination(examinationRoom, departmentToCheck, examination, procedureIndex == 0, procedureIndex);
                        }

                        if (hasReservation)
                        {
                            // Assuming room availability here
                            if (examinationRoom == MapScriptInterface.Instance.GetRoomAt(walkComponent))
                            {
                                procedureComponent.StartReservedExamination(examination, m_entity);
                                m_entity.GetComponent<SpeechComponent>().HideBubble();
                                behaviorPatient.m_state.m_waitingForPlayer = false;
                                // The started examination is removed from the planned list, and
                                // the method returns right after, so the loop over that list does
                                // not continue after the change. The previous entry keeps its
                                // index minus one and is marked skipped.
                                procedureComponent.m_state.m_procedureQueue.m_plannedExaminationStates.RemoveAt(procedureIndex);
                                if (procedureIndex > 0)
                                {
                                    procedureComponent.m_state.m_procedureQueue.m_plannedExaminationStates[procedureIndex - 1].m_skipped = true;
                                }

                                // A nurse watching the patient is told the procedure is over.
                                ReleaseWatchingNurse();

                                SwitchState(HospitalizationState.BeingExamined);
                                return true;
                            }
                            else if (GetTransportedToProcedure())
                            {
                                procedureComponent.StartReservedExamination(examination, m_entity);
                                m_state.m_oustideRoom = true;
                                m_entity.GetComponent<SpeechComponent>().HideBubble();
                                behaviorPatient.m_state.m_waitingForPlayer = false;
                                procedureComponent.m_state.m_procedureQueue.m_plannedExaminationStates.RemoveAt(procedureIndex);
                                if (procedureIndex > 0)
                                {
                                    procedureComponent.m_state.m_procedureQueue.m_plannedExaminationStates[procedureIndex - 1].m_skipped = true;
                                }

                                ReleaseWatchingNurse();
                                // Monitors in the ward are switched off before the patient is
                                // wheeled away.
                                StopMonitoring();

                                SwitchState(HospitalizationState.BeingTransportedToExamination);
                                return true;
                            }
                            else
                            {
                                m_state.m_procedureReservationStatus = ProcedureReservationStatus.WAITING_FOR_TRANSPORT_EXM;
                                procedureComponent.m_state.m_procedureQueue.m_plannedExaminationStates[procedureIndex].m_reservationStatus = ProcedureReservationStatus.WAITING_FOR_TRANSPORT_EXM;

                                if (m_state.m_timeInState > DayTime.Instance.IngameTimeHoursToRealTimeSeconds(2f) && !m_state.m_waitingForBedReported)
                                {
                                    m_state.m_timeInState = 0;
                                    NotificationManager.GetInstance().AddMessage(m_entity, "NOTIF_LONG_WAIT_FOR_EXAMINATION", StringTable.GetInstance().GetLocalizedText(examination.DatabaseID.ToString()));
                                    m_state.m_waitingForBedReported = true;
                                }

                                return false;
                            }
                        }
                        else
                        {
                            if (m_state.m_timeInState > DayTime.Instance.IngameTimeHoursToRealTimeSeconds(2f) && !m_state.m_waitingForBedReported)
                            {
                                m_state.m_timeInState = 0;
                                m_state.m_waitingForBedReported = true;
                                NotificationManager.GetInstance().AddMessage(m_entity, "NOTIF_LONG_WAIT_FOR_EXAMINATION", StringTable.GetInstance().GetLocalizedText(examination.DatabaseID.ToString()));
                            }
                        }
                    }

                    if (examinationState.m_waitTime < DayTime.Instance.IngameTimeHoursToRealTimeSeconds(Database.Instance.GetEntry<GameDBTweakableFloat>("PROCEDURE_SKIP_TIME_HOURS").Value))
                    {
                        break;
                    }
                }
            }

            if (!IsHospitalized())
            {
                m_entity.LogWarning("Patient is not hospitalized, but he should be - OBSERVATION");
            }

            return false;
        }

        /// <summary>
        /// Sends NURSE_FINISHED_PROCEDURE to the watching nurse and clears the link.
        /// </summary>
        private void ReleaseWatchingNurse()
        {
            BehaviorPatient behaviorPatient = m_entity.GetComponent<BehaviorPatient>();

            if (behaviorPatient.m_state.m_watchingNurse != null)
            {
                behaviorPatient.m_state.m_watchingNurse.GetEntity().GetComponent<BehaviorNurse>().ReceiveMessage(new Message(Messages.NURSE_FINISHED_PROCEDURE));
                behaviorPatient.m_state.m_watchingNurse = null;
            }
        }

        /// <summary>
        /// Asks the doctor to plan treatments once the patient is diagnosed and no examination is
        /// planned. Returns false when the condition is already treated or when treatments were
        /// planned, so SelectNextStep starts them on its next call. Returns true when the queue
        /// stayed empty; if there is also no active or planned treatment for the main symptom, the
        /// player is told and the patient is blocked.
        /// </summary>
        public bool DoctorPlannedTreatment()
        {
            ProcedureComponent procedureComponent = m_entity.GetComponent<ProcedureComponent>();
            BehaviorPatient behaviorPatient = m_entity.GetComponent<BehaviorPatient>();

            if (behaviorPatient.m_state.m_medicalCondition.m_diagnosedMedicalCondition != null && procedureComponent.m_state.m_procedureQueue.m_plannedExaminationStates.Count == 0)
            {
                behaviorPatient.TryToScheduleTreatments();

                // The doctor didn't plan new treatments
                if (behaviorPatient.m_state.m_medicalCondition.HasBeenTreated(procedureComponent.m_state.m_procedureQueue))
                {
                    return false;
                }

                if (procedureComponent.m_state.m_procedureQueue.m_plannedTreatmentStates.Count == 0)
                {
                    GameDBSymptom diagnosedSymptom = behaviorPatient.m_state.m_medicalCondition.m_diagnosedMedicalCondition.Entry.GetMainSymptom();

                    // Can't schedule a treatment!
                    if (!procedureComponent.HasTreatmentForSymptom(diagnosedSymptom) && !procedureComponent.HasPlannedTreatmentForSymptom(diagnosedSymptom))
                    {
                        NotificationManager.GetInstance().AddMessage(m_entity, "NOTIF_NO_TREATMENT", StringTable.GetInstance().GetLocalizedText(diagnosedSymptom.Treatments[0].Entry.DatabaseID.ToString()));
                        SwitchState(HospitalizationState.BlockedByNoTreatment);
                    }

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Ends the stay when the condition is treated, the prescribed time is over, the patient is
        /// in their room and nothing is planned. Release waits for the release hours, except for
        /// trauma. An ICU stay moves on to placement, a player-controlled patient waits for the
        /// player, and any other patient is sent home. Returns true when one of these happened.
        /// </summary>
        public bool IsHospitalizationOver()
        {
            ProcedureComponent procedureComponent = m_entity.GetComponent<ProcedureComponent>();
            BehaviorPatient behaviorPatient = m_entity.GetComponent<BehaviorPatient>();

            if (behaviorPatient.m_state.m_medicalCondition.HasBeenTreated(procedureComponent.m_state.m_procedureQueue) && IsHospitalizationTimeOver() && !m_state.m_oustideRoom && IsNothingPlanned())
            {
                if (DayTime.Instance.IsOpenForReleasingPatients() || m_state.m_hospitalizationTreatment.Entry == Database.Instance.GetEntry<GameDBTreatment>("TRT_HOSPITALIZATION_TRAUMA"))
                {
                    m_entity.GetComponent<SpeechComponent>().HideBubble();

                    if (m_state.m_hospitalizationTreatment.Entry == Database.Instance.GetEntry<GameDBTreatment>("TRT_HOSPITALIZATION_ICU"))
                    {
                        // The treatment is reset before placement, so the finished ICU stay is
                        // recorded and placement chooses the next stay afresh; the empty treatment
                        // reads as no entry there.
                        ResetHospitalization();
                        if (m_entity.GetComponent<BehaviorPatient>().IsBookmarked() || m_entity.GetComponent<BehaviorPatient>().GetControlMode() == PatientControlMode.PlayerControl)
                        {
                            NotificationManager.GetInstance().AddMessage(m_entity, "NOTIF_ICU_HOSPITALIZATION_OVER");
                        }

                        return CheckPatientPlacement();
                    }

                    if (behaviorPatient.GetControlMode() == PatientControlMode.PlayerControl)
                    {
                        NotificationManager.GetInstance().AddMessage(m_entity, "NOTIF_CONTROLLED_HOSPITALIZATION_OVER");
                        SwitchState(HospitalizationState.WaitingToBeReleased);
                    }
                    else
                    {
                        SendHome();
                        StopMonitoring();
                        SwitchState(HospitalizationState.Leaving);
                    }

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Brings an outside patient back. A patient already in the bed goes straight to InBed;
        /// otherwise a stretcher trip to the bed is requested with the stay's lying state. If
        /// neither works and the bed now has another owner, only a warning is logged, and a later
        /// call tries again.
        /// </summary>
        private void SendBackToRoom()
        {
            if (m_state.m_bed != null && m_entity.GetComponent<WalkComponent>().IsSittingOn(m_state.m_bed.GetEntity()))
            {
                m_state.m_oustideRoom = false;
                SwitchState(HospitalizationState.InBed);
            }
            else if (m_state.m_bed != null && m_entity.GetComponent<StretcherComponent>().SetDestination(m_state.m_bed.GetEntity(), CheckLyingstate(), StretcherUse.RETURN_STRETCHER, BedReservation.FREE_BED, null, MovementType.WALKING))
            {
                StopMonitoring();
                SwitchState(HospitalizationState.BeingTransportedBackToRoom);
            }
            else if (m_state.m_bed != null && m_state.m_bed.GetEntity().Owner != m_entity)
            {
                m_entity.LogWarning("Who stole my bed");
            }
        }

        /// <summary>
        /// Final release. The stay is recorded, the department receives the insurance payment when
        /// the patient pays, and department, doctor, player and hospital statistics are updated. A
        /// patient sent home by the player does not count as treated for the department. The bed,
        /// visitor and requested hospitalization are released, clothes reverted and monitors
        /// switched off before BehaviorPatient.Leave is called last.
        /// </summary>
        private void SendHome()
        {
            BehaviorPatient behaviorPatient = m_entity.GetComponent<BehaviorPatient>();

            ResetHospitalization();

            if (behaviorPatient.ShouldPatientPay())
            {
                behaviorPatient.GetDepartment().Pay(behaviorPatient.GetInsurancePayment(true), PaymentCategory.INSURANCE_HOSPITALIZED, m_entity);
                m_entity.GetComponent<GLib.SoundSourceComponent>().PlaySoundEvent("SFX_ENV_PATIENT_PAYS", GLib.SoundEventCategory.SFX, 1f, 0f, true, false);

                if (SettingsManager.Instance.m_gameSettings.m_showPaymentsInGame.m_value)
                {
                    NotificationManager.GetInstance().AddFloatingIngameNotification(m_entity, "$" + behaviorPatient.GetInsurancePayment(false), new UnityEngine.Color(0.5f, 1f, 0.5f));
                }
            }

            // The department's treated count skips patients the player sent home, but the
            // released-from-hospitalization count below includes them.
            if (!m_entity.GetComponent<BehaviorPatient>().m_state.m_sentHome)
            {
                behaviorPatient.m_state.m_department.GetEntity().m_departmentPersistentData.m_todaysStatistics.m_treatedPatients += 1;
            }

            m_entity.GetComponent<BehaviorPatient>().m_state.m_department.GetEntity().m_departmentPersistentData.m_todaysStatistics.m_hospitalizationReleased += 1;

            if (m_entity.GetComponent<BehaviorPatient>().m_state.m_doctor.GetEntity() != null)
            {
                BehaviorDoctor doctorBehavior = m_entity.GetComponent<BehaviorPatient>().m_state.m_doctor.GetEntity().GetComponent<BehaviorDoctor>();
                doctorBehavior.m_state.m_todaysStatistics.m_treated++;
                doctorBehavior.m_state.m_allTimeStatisics.m_treated++;
            }

            PlayerStatistics.Instance.IncrementStatistic("STAT_TREATED", 1);

            if (behaviorPatient.m_state.m_fromAmbulance)
            {
                behaviorPatient.m_state.m_department.GetEntity().m_departmentPersistentData.m_todaysStatistics.m_treatedAmbulancePatients++;
            }

            Hospital.Instance.UpdateCurrentStatistics();
            InsuranceManager.Instance.UpdateInsuranceCompanyRequirementsAndObjectives(InsuranceCheckMode.IMMEDIATE);

            m_entity.GetComponent<MoodComponent>().AddSatisfactionModifier("SAT_MOD_PATIENT_CURED");

            if (behaviorPatient.m_state.m_doctor.GetEntity() != null)
            {
                behaviorPatient.m_state.m_doctor.GetEntity().GetComponent<BehaviorDoctor>().ReceiveMessage(new Message(Messages.PATIENT_RELEASED));
            }

            if (behaviorPatient.m_state.m_bookmarked)
            {
                NotificationManager.GetInstance().AddMessage(m_entity, "NOTIF_FAVORITE_PATIENT_TREATED");
            }

            m_entity.GetComponent<ProcedureComponent>().FinishIntravenousTreatments();

            m_entity.GetComponent<WalkComponent>().GetReadyToLeaveBed();

            if (m_state.m_bed != null)
            {
                m_state.m_bed.GetEntity().User = null;
                m_state.m_bed.GetEntity().m_state.m_compositeParent.GetEntity().SetOwnerToAllParts(null);
            }

            if (behaviorPatient.m_state.m_visitor != null)
            {
                behaviorPatient.m_state.m_visitor.GetEntity().GetComponent<BehaviorVisitor>().Finish();
                behaviorPatient.m_state.m_visitor = null;
            }

            behaviorPatient.m_state.m_requestedHospitalizationTreatment = null;

            m_entity.GetComponent<AnimModelComponent>().RevertToDefaultClothes();
            StopMonitoring();
            behaviorPatient.Leave(false, false, true);
        }

        /// <summary>
        /// Called when the patient was taken away untreated. The stay is recorded and counted as
        /// untreated for the department and the doctor, a visitor is dismissed, and the patient
        /// returns to Idle with no treatment.
        /// </summary>
        public void TranspotedAway()
        {
            ResetHospitalization();
            m_entity.GetComponent<BehaviorPatient>().m_state.m_department.GetEntity().m_departmentPersistentData.m_todaysStatistics.m_untreatedPatients += 1;
            m_entity.GetComponent<BehaviorPatient>().m_state.m_department.GetEntity().m_departmentPersistentData.m_todaysStatistics.m_hospitalizationUntreated += 1;

            if (m_entity.GetComponent<BehaviorPatient>().m_state.m_doctor.GetEntity() != null)
            {
                BehaviorDoctor doctorBehavior = m_entity.GetComponent<BehaviorPatient>().m_state.m_doctor.GetEntity().GetComponent<BehaviorDoctor>();
                doctorBehavior.m_state.m_todaysStatistics.m_untreated++;
                doctorBehavior.m_state.m_allTimeStatisics.m_untreated++;
            }

            m_entity.GetComponent<BehaviorPatient>().m_state.m_untreated = true;

            if (m_entity.GetComponent<BehaviorPatient>().m_state.m_visitor != null)
            {
                m_entity.GetComponent<BehaviorPatient>().m_state.m_visitor.GetEntity().GetComponent<BehaviorVisitor>().Finish();
                m_entity.GetComponent<BehaviorPatient>().m_state.m_visitor = null;
            }

            m_entity.GetComponent<BehaviorPatient>().m_state.m_requestedHospitalizationTreatment = null;

            SwitchState(HospitalizationState.Idle);
        }

        /// <summary>
        /// Chooses and plans the stay treatment, then starts the trip to a bed. With checkICUbed an
        /// ICU stay is forced. Otherwise a low-risk observation patient is released from
        /// hospitalization at once, and a level is derived from the event state, the known hazard,
        /// mobility and whether the department is emergency. A hospitalization already at the head
        /// of the queue wins over both. Returns true when a stay was planned or the observation
        /// patient released.
        /// </summary>
        public bool CheckHospitalizationPlace(bool checkICUbed, bool playerControlledDepartmentChange = false)
        {
            ProcedureComponent procedureComponent = m_entity.GetComponent<ProcedureComponent>();
            WalkComponent walkComponent = m_entity.GetComponent<WalkComponent>();
            BehaviorPatient behaviorPatient = m_entity.GetComponent<BehaviorPatient>();

            GameDBTreatment hospitalizationTreatment;
            bool treatmentplanned = false;

            // Calculated in event - after event is over return back to ward/observation
            if (checkICUbed)
            {
                hospitalizationTreatment = Database.Instance.GetEntry<GameDBTreatment>("TRT_HOSPITALIZATION_ICU");
                SetHospitalized(hospitalizationTreatment, null);
                procedureComponent.PlanHospitalization(hospitalizationTreatment, false, false);
                // The stay clock restarts with the ICU duration, and the planned hospitalization
                // is moved to the front of the queue. With it at the front, SelectNextStep does
                // not take another entry as the next treatment.
                m_state.m_elapsedHospitalizationTime = 0f;
                m_state.m_prescribedHospitalizationTime = hospitalizationTreatment.DurationHours;
                procedureComponent.ForcePlannedHospitalizationToFront();
                treatmentplanned = true;
            }
            else
            {
                // An observation patient whose worst possible hazard is Low needs no stay. The
                // treatment is reset, the bed given up, and BehaviorPatient resumes in Idle; true
                // is returned without a bed search.
                if (m_state.m_hospitalizationTreatment.Entry == Database.Instance.GetEntry<GameDBTreatment>("TRT_HOSPITALIZATION_OBSERVATION") && m_entity.GetComponent<BehaviorPatient>().m_state.m_medicalCondition.GetWorstPossibleHazard() == SymptomHazard.Low)
                {
                    ResetHospitalization();

                    m_entity.GetComponent<WalkComponent>().GetReadyToLeaveBed();
                    m_entity.GetComponent<AnimModelComponent>().RevertToDefaultClothes();
                    if (m_state.m_bed != null)
                    {
                        m_state.m_bed.GetEntity().User = null;
                        m_state.m_bed.GetEntity().m_state.m_compositeParent.GetEntity().SetOwnerToAllParts(null);
                    }

                    m_entity.GetComponent<BehaviorPatient>().m_state.m_patientState = PatientState.Idle;
                    return true;
                }

                GameDBDepartment emergencyDepartmentType = Database.Instance.GetEntry<GameDBDepartment>("DPT_EMERGENCY");
                // Level choice: calm, mobile patients get observation in emergency and a normal
                // ward elsewhere. Patients in an event, with a High known hazard or with an
                // immobile symptom get trauma in emergency and high priority elsewhere.
                bool emergencyDepartment = m_entity.GetComponent<BehaviorPatient>().GetDepartment().GetDepartmentType() == emergencyDepartmentType;

                if (m_entity.GetComponent<BehaviorPatient>().m_state.m_eventState == PatientEventState.NONE &&
                    m_entity.GetComponent<BehaviorPatient>().GetWorstKnownHazard() < SymptomHazard.High &&
                    !m_entity.GetComponent<BehaviorPatient>().m_state.m_medicalCondition.HasImmobileSymptom())
                {
                    if (emergencyDepartment)
                    {
                        hospitalizationTreatment = Database.Instance.GetEntry<GameDBTreatment>("TRT_HOSPITALIZATION_OBSERVATION");
                    }
                    else
                    {
                        hospitalizationTreatment = Database.Instance.GetEntry<GameDBTreatment>("TRT_HOSPITALIZATION_NORMAL");
                    }
                }
                else
                {
                    if (emergencyDepartment)
                    {
                        hospitalizationTreatment = Database.Instance.GetEntry<GameDBTreatment>("TRT_HOSPITALIZATION_TRAUMA");
                    }
                    else
                    {
                        hospitalizationTreatment = Database.Instance.GetEntry<GameDBTreatment>("TRT_HOSPITALIZATION_HIGH_PRIORITY");
                    }
                }

                if (emergencyDepartment)
                {
                    // An emergency patient lying in another department's room is put on
                    // observation in the emergency department.
                    if (IsPatientOnWrongDepartment())
                    {
                        SetHospitalized(Database.Instance.GetEntry<GameDBTreatment>("TRT_HOSPITALIZATION_OBSERVATION"), null);
                        procedureComponent.PlanHospitalization(Database.Instance.GetEntry<GameDBTreatment>("TRT_HOSPITALIZATION_OBSERVATION"), false, false);
                        m_state.m_elapsedHospitalizationTime = 0f;
                        m_state.m_prescribedHospitalizationTime = Database.Instance.GetEntry<GameDBTreatment>("TRT_HOSPITALIZATION_OBSERVATION").DurationHours;
                        procedureComponent.ForcePlannedHospitalizationToFront();
                        treatmentplanned = true;
                    }
                }

                // Stay tied to the patient's surgery, or null when there is none; both branches
                // below check for null before comparing levels.
                GameDBTreatment surgeryHospitalizationTreatment = procedureComponent.GetSurgeryHospitalizationTreatment();

                // Calculated on ward/emcenter during the hospitalization
                if (m_state.m_hospitalizationTreatment == null || (hospitalizationTreatment.Procedure.HospitalizationLevel > m_state.m_hospitalizationTreatment.Entry.Procedure.HospitalizationLevel && (surgeryHospitalizationTreatment == null || hospitalizationTreatment.Procedure.HospitalizationLevel > surgeryHospitalizationTreatment.Procedure.HospitalizationLevel)))
                {
                    // The chosen level replaces the current stay only when it is higher, by
                    // HospitalizationLevel enum order, than both the current level and the
                    // surgery's level. Otherwise a surgery level above the current one is used.
                    SetHospitalized(hospitalizationTreatment, null);
                    procedureComponent.PlanHospitalization(hospitalizationTreatment, false, false);
                    m_state.m_elapsedHospitalizationTime = 0f;
                    m_state.m_prescribedHospitalizationTime = hospitalizationTreatment.DurationHours;
                    procedureComponent.ForcePlannedHospitalizationToFront();
                    treatmentplanned = true;
                }
                // Recalculated after surgery for more precise check
                else if (m_state.m_hospitalizationTreatment == null || (surgeryHospitalizationTreatment != null && surgeryHospitalizationTreatment.Procedure.HospitalizationLevel > m_state.m_hospitalizationTreatment.Entry.Procedure.HospitalizationLevel))
                {
                    SetHospitalized(surgeryHospitalizationTreatment, null);
                    procedureComponent.PlanHospitalization(surgeryHospitalizationTreatment, false, false);
                    m_state.m_elapsedHospitalizationTime = 0f;
                    m_state.m_prescribedHospitalizationTime = hospitalizationTreatment.DurationHours;
                    procedureComponent.ForcePlannedHospitalizationToFront();
                    treatmentplanned = true;
                }
            }

            // Check hospitalization doesn't work if a treatment is planned:
            if (procedureComponent.m_state.m_procedureQueue.m_plannedTreatmentStates.Count > 0 && procedureComponent.m_state.m_procedureQueue.m_plannedTreatmentStates[0].m_treatment.Entry.TreatmentType == TreatmentType.HOSPITALIZATION)
            {
                // The queued hospitalization becomes the current stay with its own duration,
                // whichever branch ran above.
                GameDBTreatment plannedHospitalizationTreatment = procedureComponent.m_state.m_procedureQueue.m_plannedTreatmentStates[0].m_treatment.Entry;
                SetHospitalized(plannedHospitalizationTreatment, null);
                m_state.m_elapsedHospitalizationTime = 0f;
                m_state.m_prescribedHospitalizationTime = plannedHospitalizationTreatment.DurationHours;
                treatmentplanned = true;
            }

            if (behaviorPatient.m_state.m_doctor == null)
            {
                ReserveDoctor(GetHospitalizationTreatment());
            }

            // A department change made by the player restarts the stay clock with the chosen
            // treatment's duration.
            if (playerControlledDepartmentChange && behaviorPatient.GetControlMode() == PatientControlMode.PlayerControl)
            {
                m_state.m_elapsedHospitalizationTime = 0f;
                m_state.m_prescribedHospitalizationTime = hospitalizationTreatment.DurationHours;
                treatmentplanned = true;
            }

            // Likewise, an AI patient lying in the wrong department's room restarts the clock.
            if (!playerControlledDepartmentChange && IsPatientOnWrongDepartment() && behaviorPatient.GetControlMode() != PatientControlMode.PlayerControl)
            {
                m_state.m_elapsedHospitalizationTime = 0f;
                m_state.m_prescribedHospitalizationTime = hospitalizationTreatment.DurationHours;
                treatmentplanned = true;
            }

            // With a stay planned, the patient either leaves by stretcher now or waits in
            // WaitingForBed, which keeps calling CheckForBed.
            if (treatmentplanned)
            {
                if (CheckForBed() == CheckForBedResult.TRANSPORTED_TO_BED)
                {
                    SwitchState(HospitalizationState.BeingTransportedBackToRoom);
                }
                else
                {
                    SwitchState(HospitalizationState.WaitingForBed);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Looks for a bed and starts the trip. With no planned treatment and no stay, there is
        /// nothing to look for. A bed in the current room is tried first only when m_roomBedCheck
        /// is CURRENT_ROOM. After that, the closest free bed in a room of the stay's first required
        /// room type in the department is used. A bed found without a stretcher gives NO_TRANSPORT.
        /// </summary>
        private CheckForBedResult CheckForBed()
        {
            ProcedureComponent procedureComponent = m_entity.GetComponent<ProcedureComponent>();

            if (procedureComponent.m_state.m_procedureQueue.m_plannedTreatmentStates.Count == 0 && m_state.m_hospitalizationTreatment == null)
            {
                m_state.m_bedWaitingStatus = BedWaitingStatus.WAITING_FOR_BED;
                return CheckForBedResult.NO_BED;
            }

            WalkComponent walkComponent = m_entity.GetComponent<WalkComponent>();
            BehaviorPatient behaviorPatient = m_entity.GetComponent<BehaviorPatient>();

            TileObject bed = null;
            if (m_state.m_roomBedCheck == RoomBedCheck.CURRENT_ROOM)
            {
                // Searches from the patient's tile with staff access for a free object tagged for
                // hospitalization.
                bed = MapScriptInterface.Instance.FindClosestFreeObjectWithTags(m_entity, m_entity, m_entity.GetComponent<WalkComponent>().GetCurrentTile(), MapScriptInterface.Instance.GetRoomAt(m_entity.GetComponent<WalkComponent>()), new string[] { "hospitalization" }, AccessRights.STAFF);
            }

            if (bed == null)
            {
                bed = MapScriptInterface.Instance.FindClosestFreeObjectWithTags(walkComponent.GetCurrentTile(), walkComponent.GetFloorIndex(), behaviorPatient.GetDepartment(), new string[] { "hospitalization" }, AccessRights.STAFF, m_state.m_hospitalizationTreatment.Entry.Procedure.RequiredRoomTypes[0].Entry);
            }

            if (bed == null)
            {
                m_state.m_bedWaitingStatus = BedWaitingStatus.WAITING_FOR_BED;
                return CheckForBedResult.NO_BED;
            }

            if (m_entity.GetComponent<WalkComponent>().IsSittingOn(bed))
            {
                return CheckForBedResult.ALREADY_IN_BED;
            }

            // Trauma patients travel uncovered and everyone else covered; the stretcher runs.
            if (m_entity.GetComponent<StretcherComponent>().SetDestination(bed, m_state.m_hospitalizationTreatment == Database.Instance.GetEntry<GameDBTreatment>("TRT_HOSPITALIZATION_TRAUMA") ? LyingState.UNCOVERED : LyingState.COVERED, StretcherUse.RETURN_STRETCHER, BedReservation.FREE_BED, null, MovementType.RUNNING))
            {
                m_state.m_bedWaitingStatus = BedWaitingStatus.NONE;
                SwitchBed(bed);
                // After one current-room attempt, the scope goes back to the whole department.
                m_state.m_roomBedCheck = RoomBedCheck.ANY_ROOM;
                return CheckForBedResult.TRANSPORTED_TO_BED;
            }
            else
            {
                m_state.m_bedWaitingStatus = BedWaitingStatus.WAITING_FOR_TRANSPORT_TO_BED;
                return CheckForBedResult.NO_TRANSPORT;
            }
        }

        /// <summary>
        /// Waits for a bed. Sent-away patients go to transport, a started trip goes to
        /// BeingTransportedBackToRoom, and a patient already in a free bed goes to InBed. After two
        /// in-game hours the wait is reported once, naming either the missing bed or the missing
        /// transport.
        /// </summary>
        private void UpdateStateWaitingForBed()
        {
            if (m_entity.GetComponent<BehaviorPatient>().m_state.m_sentAway)
            {
                m_state.m_bedWaitingStatus = BedWaitingStatus.NONE;
                m_entity.GetComponent<ProcedureComponent>().CancelReservation();
                SwitchState(HospitalizationState.WaitingForTransport);
                return;
            }

            CheckForBedResult result = CheckForBed();
            if (result == CheckForBedResult.TRANSPORTED_TO_BED)
            {
                SwitchState(HospitalizationState.BeingTransportedBackToRoom);
                return;
            }
            else if (result == CheckForBedResult.ALREADY_IN_BED)
            {
                SwitchState(HospitalizationState.InBed);
                return;
            }
            else if (m_state.m_timeInState > DayTime.Instance.IngameTimeHoursToRealTimeSeconds(2f) && !m_state.m_waitingForBedReported)
            {
                m_state.m_timeInState = 0f;
                if (result == CheckForBedResult.NO_BED)
                {
                    NotificationManager.GetInstance().AddMessage(m_entity, "NOTIF_LONG_WAIT_FOR_BED", StringTable.GetInstance().GetLocalizedText(m_state.m_hospitalizationTreatment.Entry.DatabaseID.ToString()));
                }
                else
                {
                    NotificationManager.GetInstance().AddMessage(m_entity, "NOTIF_LONG_WAIT_FOR_TRANSPORT", StringTable.GetInstance().GetLocalizedText(m_state.m_hospitalizationTreatment.Entry.DatabaseID.ToString()));
                }

                m_state.m_waitingForBedReported = true;
            }
        }

        /// <summary>
        /// Moves the patient to a new ward after a change of stay. Ward and treatment follow the
        /// known hazard and mobility, as in CheckHospitalizationPlace outside emergency. A free bed
        /// reached by stretcher becomes the patient's bed, and the treatment is set together with
        /// it.
        /// </summary>
        private void UpdateStateFindingNewBed()
        {
            if (m_entity.GetComponent<BehaviorPatient>().m_state.m_sentAway)
            {
                m_entity.GetComponent<ProcedureComponent>().CancelReservation();
                SwitchState(HospitalizationState.WaitingForTransport);
                return;
            }

            WalkComponent walkComponent = m_entity.GetComponent<WalkComponent>();
            BehaviorPatient behaviorPatient = m_entity.GetComponent<BehaviorPatient>();
            GameDBRoomType roomType;
            GameDBTreatment hospitalizationTreatment;

            if (m_entity.GetComponent<BehaviorPatient>().GetWorstKnownHazard() < SymptomHazard.High && !m_entity.GetComponent<BehaviorPatient>().m_state.m_medicalCondition.HasImmobileSymptom())
            {
                roomType = Database.Instance.GetEntry<GameDBRoomType>("ROOM_TYPE_INPATIENT_WARD");
                hospitalizationTreatment = Database.Instance.GetEntry<GameDBTreatment>("TRT_HOSPITALIZATION_NORMAL");
            }
            else
            {
                roomType = Database.Instance.GetEntry<GameDBRoomType>("ROOM_TYPE_HIGH_PRIORITY_INPATIENT_WARD");
                hospitalizationTreatment = Database.Instance.GetEntry<GameDBTreatment>("TRT_HOSPITALIZATION_HIGH_PRIORITY");
            }

            TileObject freeBed = MapScriptInterface.Instance.FindClosestFreeObjectWithTags(walkComponent.GetCurrentTile(), walkComponent.GetFloorIndex(), behaviorPatient.GetDepartment(), new string[] { "hospitalization" }, AccessRights.STAFF, roomType);

            if (freeBed != null && m_entity.GetComponent<StretcherComponent>().SetDestination(freeBed, LyingState.COVERED, StretcherUse.RETURN_STRETCHER, BedReservation.FREE_BED, null, MovementType.WALKING))
            {
                SwitchBed(freeBed);
                SetHospitalized(hospitalizationTreatment, freeBed);
                SwitchState(HospitalizationState.BeingTransportedBackToRoom);
            }

            if (m_state.m_timeInState > DayTime.Instance.IngameTimeHoursToRealTimeSeconds(2f) && !m_state.m_waitingForBedReported)
            {
                m_state.m_timeInState = 0;
                NotificationManager.GetInstance().AddMessage(m_entity, "NOTIF_LONG_WAIT_FOR_BED", StringTable.GetInstance().GetLocalizedText(m_state.m_hospitalizationTreatment.Entry.DatabaseID.ToString()));
                m_state.m_waitingForBedReported = true;
            }
        }

        /// <summary>
        /// Makes the given bed the patient's own. An old bed that was deleted is only logged; an
        /// old bed with an owner has ownership removed from every part of its composite. The new
        /// bed must not be null.
        /// </summary>
        public void SwitchBed(TileObject bed)
        {
            if (m_state.m_bed != null && !m_state.m_bed.CheckEntity())
            {
                UnityEngine.Debug.LogWarning("Current bed got deleted!");
            }
            else if (m_state.m_bed != null && m_state.m_bed.GetEntity().Owner != null)
            {
                m_state.m_bed.GetEntity().m_state.m_compositeParent.GetEntity().SetOwnerToAllParts(null);
            }
            m_entity.GetComponent<HospitalizationComponent>().m_state.m_bed = bed;
            bed.Owner = m_entity;
        }

        /// <summary>
        /// Requests a stretcher to the transport point of the reserved procedure's first equipment.
        /// On success the procedure room is marked as owned by this patient. The bed reservation
        /// depends on whether the patient leaves from the bed's own room.
        /// </summary>
        private bool GetTransportedToProcedure()
        {
            TileObject transportPoint = m_entity.GetComponent<ProcedureComponent>().m_state.m_reservedProcedureScript.GetEntity().GetEquipment(0).GetPartWithTag("transport_point");
            if (transportPoint != null && m_entity.GetComponent<StretcherComponent>().SetDestination(transportPoint, LyingState.UNCOVERED, StretcherUse.RETURN_STRETCHER, CheckBedReservation(), null, MovementType.WALKING))
            {
                MarkReservedRoomProcedureOwner();
                return true;
            }

            return false;
        }

        /// <summary>
        /// KEEP_BED_RESERVED only when the patient is in the same room as their bed; a bed that no
        /// longer resolves, or any other room, gives FREE_BED.
        /// </summary>
        private BedReservation CheckBedReservation()
        {
            BedReservation bedReservation = BedReservation.KEEP_BED_RESERVED;

            if (m_state.m_bed.GetEntity() != null)
            {
                Room currentRoom = MapScriptInterface.Instance.GetRoomAt(m_entity.GetComponent<WalkComponent>());
                Room roomWhereTheBedIs = MapScriptInterface.Instance.GetRoomAt(m_state.m_bed.GetEntity().m_state.m_position, m_state.m_bed.GetEntity().GetFloorIndex());
                if (currentRoom == roomWhereTheBedIs)
                {
                    bedReservation = BedReservation.KEEP_BED_RESERVED;
                }
                else
                {
                    bedReservation = BedReservation.FREE_BED;
                }
            }
            else
            {
                bedReservation = BedReservation.FREE_BED;
            }

            return bedReservation;
        }

        /// <summary>
        /// Reserves an examination scene; an already held reservation counts as success. On
        /// failure, and only with fillReservationState, the status shows a wait for a room when
        /// units are busy or uncooperative, or a wait for staff when they are offline. The result
        /// is tested bit by bit with &amp;.
        /// </summary>
        private bool ReserveSceneForExamination(Room room, Department department, GameDBExamination examination, bool fillReservationState, int examinationIndex)
        {
            if (m_entity.GetComponent<ProcedureComponent>().m_state.m_reservedProcedureScript != null)
            {
                MarkReservedRoomProcedureOwner();
                return true;
            }

            ProcedureSceneAvailability result = m_entity.GetComponent<ProcedureComponent>().ReserveExamination(examination, m_entity, department, room, AccessRights.PATIENT_PROCEDURE);
            if (result == ProcedureSceneAvailability.AVAILABLE)
            {
                MarkReservedRoomProcedureOwner();
                return true;
            }

            if (fillReservationState)
            {
                if ((result & ProcedureSceneAvailability.NOT_AVAILABLE_UNITS_BUSY) > 0 ||
                    (result & ProcedureSceneAvailability.NOT_AVAILABLE_UNITS_UNCOOPERATIVE) > 0)
                {
                    m_state.m_procedureReservationStatus = ProcedureReservationStatus.WAITING_FOR_ROOM_EXM;
                    m_entity.GetComponent<ProcedureComponent>().m_state.m_procedureQueue.m_plannedExaminationStates[examinationIndex].m_reservationStatus = ProcedureReservationStatus.WAITING_FOR_ROOM_EXM;
                }
                else if ((result & ProcedureSceneAvailability.NOT_AVAILABLE_UNITS_OFFLINE) > 0) // Was not available and no waiting for it
                {
                    m_state.m_procedureReservationStatus = ProcedureReservationStatus.WAITING_FOR_STAFF_EXM;
                    m_entity.GetComponent<ProcedureComponent>().m_state.m_procedureQueue.m_plannedExaminationStates[examinationIndex].m_reservationStatus = ProcedureReservationStatus.WAITING_FOR_STAFF_EXM;
                }
            }

            return false;
        }

        /// <summary>
        /// Treatment counterpart. On a busy, uncooperative or offline result, the status of the
        /// planned entry at treatmentIndex is written every time, and the patient's own status only
        /// with fillReservationState. Surgeries get their own waiting values.
        /// </summary>
        private bool ReserveSceneForTreatment(Room room, Department department, GameDBTreatment treatment, int treatmentIndex, bool fillReservationState)
        {
            if (m_entity.GetComponent<ProcedureComponent>().m_state.m_reservedProcedureScript.GetEntity() != null)
            {
                MarkReservedRoomProcedureOwner();
                return true;
            }

            ProcedureSceneAvailability result = m_entity.GetComponent<ProcedureComponent>().ReserveTreatment(treatment, m_entity, department, room, AccessRights.PATIENT_PROCEDURE);
            if (result == ProcedureSceneAvailability.AVAILABLE)
            {
                MarkReservedRoomProcedureOwner();
                return true;
            }

            if ((result & ProcedureSceneAvailability.NOT_AVAILABLE_UNITS_BUSY) > 0 ||
                (result & ProcedureSceneAvailability.NOT_AVAILABLE_UNITS_UNCOOPERATIVE) > 0)
            {
                ProcedureReservationStatus trtReservationState = treatment.TreatmentType == TreatmentType.SURGERY ? ProcedureReservationStatus.WAITING_FOR_ROOM_SURG : ProcedureReservationStatus.WAITING_FOR_ROOM_TRT;
                if (fillReservationState)
                {
                    m_state.m_procedureReservationStatus = trtReservationState;
                }

                m_entity.GetComponent<ProcedureComponent>().m_state.m_procedureQueue.m_plannedTreatmentStates[treatmentIndex].m_reservationStatus = trtReservationState;
            }
            else if ((result & ProcedureSceneAvailability.NOT_AVAILABLE_UNITS_OFFLINE) > 0) // Was not available and no waiting for it
            {
                ProcedureReservationStatus trtReservationState = treatment.TreatmentType == TreatmentType.SURGERY ? ProcedureReservationStatus.WAITING_FOR_STAFF_SURG : ProcedureReservationStatus.WAITING_FOR_STAFF_TRT;
                if (fillReservationState)
                {
                    m_state.m_procedureReservationStatus = trtReservationState;
                }

                m_entity.GetComponent<ProcedureComponent>().m_state.m_procedureQueue.m_plannedTreatmentStates[treatmentIndex].m_reservationStatus = trtReservationState;
            }

            return false;
        }

        /// <summary>
        /// Marks the reserved procedure's room as owned by this patient, if the room resolves.
        /// </summary>
        private void MarkReservedRoomProcedureOwner()
        {
            Room procedureRoom = m_entity.GetComponent<ProcedureComponent>().m_state.m_reservedProcedureScript.GetEntity().m_stateData.m_procedureScene.m_room.GetEntity();
            if (procedureRoom != null)
            {
                procedureRoom.m_roomPersistentData.m_currentProcedureOwner = m_entity;
            }
        }

        /// <summary>
        /// Marks the room of the running procedure as holding this lying patient; both trips to
        /// procedures call it on every frame.
        /// </summary>
        private void MarkLyingPatient()
        {
            ProcedureScript procedureScript = m_entity.GetComponent<ProcedureComponent>().m_state.m_currentProcedureScript.GetEntity();
            if (procedureScript != null)
            {
                Room procedureRoom = procedureScript.m_stateData.m_procedureScene.m_room.GetEntity();
                if (procedureRoom != null)
                {
                    procedureRoom.m_roomPersistentData.m_currentLyingPatient = m_entity;
                }
            }
        }

        /// <summary>
        /// Returns the live state object, so saving sees the current values.
        /// </summary>
        public override object GetPersistentData()
        {
            return m_state;
        }

        /// <summary>
        /// Decides whether the patient must move to another department. An ICU stay still within
        /// its prescribed time stays put. Otherwise, a patient whose department differs from the
        /// one they belong to is sent to the least busy department of that type. A surgery that
        /// needs ICU sends a non-ICU patient to the ICU department. Without a department change,
        /// CheckHospitalizationPlace plans the stay in place.
        /// </summary>
        public bool CheckPatientPlacement()
        {
            GameDBDepartment belongsTo = m_entity.GetComponent<BehaviorPatient>().BelongsToDepartment();
            ProcedureComponent procedureComponent = m_entity.GetComponent<ProcedureComponent>();
            GameDBTreatment surgeryHospitalizationTreatment = procedureComponent.GetSurgeryHospitalizationTreatment();

            Department departmentToWorkAt = null;
            BehaviorPatient behaviorPatient = m_entity.GetComponent<BehaviorPatient>();

            bool treatmentPlaned = false;

            // If the patient has to change department, and the time of hospitalization is not over, wait in bed
            // If the patient doesn't have to change department and it's in idle state after the available hospitalization, free the bed and leave
            if (!(m_state.m_hospitalizationTreatment.Entry == Database.Instance.GetEntry<GameDBTreatment>("TRT_HOSPITALIZATION_ICU") &&
                  DayTime.Instance.RealTimeSecondsToIngameTimeHours(m_state.m_elapsedHospitalizationTime) <= m_state.m_prescribedHospitalizationTime))
            {
                // Example: an ICU stay prescribed for 24 hours with 10 in-game hours elapsed skips
                // this block, so no department change is looked for. At 24.5 hours the ICU patient
                // may be moved to the department they belong to.
                if (belongsTo != m_entity.GetComponent<BehaviorPatient>().GetDepartment().m_departmentPersistentData.m_departmentType.Entry)
                {
                    departmentToWorkAt = MapScriptInterface.Instance.GetLeastBusyDepartmentOfType(belongsTo);
                }
            }

            if (surgeryHospitalizationTreatment != null && m_state.m_hospitalizationTreatment.Entry != Database.Instance.GetEntry<GameDBTreatment>("TRT_HOSPITALIZATION_ICU") &&
                surgeryHospitalizationTreatment == Database.Instance.GetEntry<GameDBTreatment>("TRT_HOSPITALIZATION_ICU"))
            {
                departmentToWorkAt = MapScriptInterface.Instance.GetDepartmentOfType(Database.Instance.GetEntry<GameDBDepartment>("DPT_ICU"));
                treatmentPlaned = true;
            }

            // The target department must run hospitalization. If it does not, the player is told
            // once, on entering NoHospitalization, and false is returned.
            if (departmentToWorkAt != null)
            {
                if (departmentToWorkAt.HasWorkingHospitalization())
                {
                    m_entity.Log("Department changed to " + departmentToWorkAt.GetDepartmentType().DatabaseID);
                    behaviorPatient.ChangeDepartment(departmentToWorkAt, true);
                    return true;
                }
                else
                {
                    if (m_state.m_hospitalizationState != HospitalizationState.NoHospitalization)
                    {
                        NotificationManager.GetInstance().AddMessage(m_entity, "NOTIF_NO_HOSPITALIZATION_ON_DEPARTMENT", StringTable.GetInstance().GetLocalizedText(departmentToWorkAt.GetDepartmentType()));
                        SwitchState(HospitalizationState.NoHospitalization);
                    }

                    return false;
                }
            }
            else // A same department transport if there's a treatment planned - hospitalization planning if not
            {
                // treatmentPlaned is true here only when a surgery needs ICU but no ICU department
                // was found, which makes CheckHospitalizationPlace force an ICU stay.
                if (CheckHospitalizationPlace(treatmentPlaned))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Patient without a place. Sent-away or sent-home patients wait for transport. Otherwise
        /// placement is retried every frame, and once it still fails after half an in-game hour in
        /// this state, the patient is sent away.
        /// </summary>
        public void UpdateStateNoHospitalization()
        {
            if (m_entity.GetComponent<BehaviorPatient>().m_state.m_sentAway || m_entity.GetComponent<BehaviorPatient>().m_state.m_sentHome)
            {
                m_entity.GetComponent<ProcedureComponent>().CancelReservation();
                SwitchState(HospitalizationState.WaitingForTransport);
                return;
            }

            if (!CheckPatientPlacement() && m_state.m_timeInState > DayTime.Instance.IngameTimeHoursToRealTimeSeconds(0.5f))
            {
                NotificationManager.GetInstance().AddMessage(m_entity, "NOTIF_NO_TREATMENT_TAKEN_AWAY");
                m_entity.GetComponent<BehaviorPatient>().m_state.m_sentAway = true;
                m_entity.GetComponent<ProcedureComponent>().CancelReservation();
                SwitchState(HospitalizationState.WaitingForTransport);
            }
        }

        /// <summary>
        /// Unclear department. A diagnosis clears the report and returns the patient to InBed. The
        /// usual sent-away, death, collapse and broken room checks follow. After half an in-game
        /// hour the patient is sent away, and until then throttled SelectNextStep calls may still
        /// find a step.
        /// </summary>
        public void UpdateStateUnclearDiagnose(float deltaTime)
        {
            if (m_entity.GetComponent<BehaviorPatient>().m_state.m_medicalCondition.m_diagnosedMedicalCondition != null)
            {
                m_state.m_unclearDepartmentReported = false;
                SwitchState(HospitalizationState.InBed);
                return;
            }
            
            if (m_entity.GetComponent<BehaviorPatient>().m_state.m_sentAway)
            {
                m_entity.GetComponent<ProcedureComponent>().CancelReservation();
                SwitchState(HospitalizationState.WaitingForTransport);
                return;
            }
            
            BehaviorPatient behaviorPatient = m_entity.GetComponent<BehaviorPatient>();
            if (behaviorPatient.m_state.m_deathTriggered)
            {
                m_entity.GetComponent<WalkComponent>().GetReadyToLeaveBed();
                Die();
                return;
            }
            
            if (m_entity.GetComponent<BehaviorPatient>().m_state.m_collapseSymptom != null)
            {
                m_entity.GetComponent<BehaviorPatient>().SetupCollapseProcedure(false);
            }

            if (m_entity.GetComponent<BehaviorPatient>().m_state.m_collapseProcedure != null)
            {
                if (TryToCollapseInBed())
                {
                    return;
                }
            }

            if (IsRoomOrBedBroken())
            {
                return;
            }

            if (m_state.m_timeInState > DayTime.Instance.IngameTimeHoursToRealTimeSeconds(0.5f))
            {
                NotificationManager.GetInstance().AddMessage(m_entity, "NOTIF_UNCLEAR_DEPARTMENT_TAKEN_AWAY");
                m_entity.GetComponent<BehaviorPatient>().m_state.m_sentAway = true;
                m_entity.GetComponent<ProcedureComponent>().CancelReservation();
                SwitchState(HospitalizationState.WaitingForTransport);
            }
            
            if (m_nextStepDelay > m_updateDelay)
            {
                if (!SelectNextStep(deltaTime))
                {
                    m_updateDelay = UnityEngine.Random.Range(0.5f, 0.9f);
                    m_nextStepDelay = 0;
                }
            }
        }

        /// <summary>
        /// Sets the treatment that defines the stay. Planned hospitalizations are cancelled first,
        /// and a different previous stay is recorded with its elapsed time. ICU stays move the
        /// patient to the ICU department, and observation or trauma stays to emergency. Symptoms
        /// are suppressed for the new treatment, and the bed is replaced only when one is given.
        /// </summary>
        public void SetHospitalized(GameDBTreatment treatment, TileObject bed)
        {
            m_entity.GetComponent<ProcedureComponent>().CancelPlannedHospitalizations();

            if (m_state.m_hospitalizationTreatment != null && (GameDBTreatment)m_state.m_hospitalizationTreatment != treatment)
            {
                m_entity.GetComponent<ProcedureComponent>().AddFinishedHospitalization(m_state.m_hospitalizationTreatment.Entry, DayTime.Instance.RealTimeSecondsToIngameTimeHours(m_state.m_elapsedHospitalizationTime));
            }

            if (treatment.Procedure.HospitalizationLevel == HospitalizationLevel.ICU)
            {
                m_entity.GetComponent<BehaviorPatient>().ChangeDepartment(MapScriptInterface.Instance.GetDepartmentOfType(Database.Instance.GetEntry<GameDBDepartment>("DPT_ICU")), false);
            }
            else if (treatment.Procedure.HospitalizationLevel == HospitalizationLevel.OBSERVATION || treatment.Procedure.HospitalizationLevel == HospitalizationLevel.TRAUMA)
            {
                m_entity.GetComponent<BehaviorPatient>().ChangeDepartment(MapScriptInterface.Instance.GetDepartmentOfType(Database.Instance.GetEntry<GameDBDepartment>("DPT_EMERGENCY")), false);
            }

            m_state.m_hospitalizationTreatment = treatment;

            if (SettingsManager.Instance.m_debugSettings.m_printStateChangesInBehaviors.m_value)
            {
                m_entity.Log("Character " + m_entity.Name + " hospitalization treatment set to " + treatment.DatabaseID);
            }

            m_entity.GetComponent<ProcedureComponent>().SuppressSymptoms(treatment);

            if (bed != null)
            {
                m_state.m_bed = bed;
            }
        }

        public bool IsInOwnBed()
        {
            return m_entity.GetComponent<WalkComponent>().IsSittingOn(m_state.m_bed.GetEntity());
        }

        private void CheckVisitor()
        {
            if (m_entity.GetComponent<BehaviorPatient>().m_state.m_visitor == null)
            {
                GLib.Entity visitor = LopitalEntityFactory.CreateVisitorForPatient(m_entity, Hospital.Instance.GetGroundFloor(), MapScriptInterface.Instance.GetRandomSpawnPosition());
                Hospital.Instance.GetGroundFloor().AddCharacter(visitor);
                m_entity.GetComponent<BehaviorPatient>().m_state.m_visitor = visitor;

                m_entity.LogWarning("Visitor spawned!");
            }
        }

        public bool IsHospitalized()
        {
            return m_state.m_hospitalizationTreatment.Entry != null;
        }

        /// <summary>
        /// Two-step stabilization entry used on return trips. When no flag is set yet, the call
        /// sets the ICU or trauma flag from the stay. Once a flag is set, each call tries to start
        /// the stabilization procedure.
        /// </summary>
        public void StabilizationCheck()
        {
            if (m_state.m_icuStabilization || m_state.m_traumaStabilization)
            {
                StabilizationProcedureCheck();
                return;
            }

            if (m_state.m_hospitalizationTreatment.Entry == Database.Instance.GetEntry<GameDBTreatment>("TRT_HOSPITALIZATION_ICU"))
            {
                m_state.m_icuStabilization = true;
            }
            else if (m_state.m_hospitalizationTreatment.Entry == Database.Instance.GetEntry<GameDBTreatment>("TRT_HOSPITALIZATION_TRAUMA"))
            {
                m_state.m_traumaStabilization = true;
            }
        }

        /// <summary>
        /// Starts stabilization in the bed's room when a flag is set and the procedure is available
        /// with any equipment. Returns true when it started, when no stabilization is needed, or
        /// while another procedure runs; false only when stabilization is needed but unavailable.
        /// With both flags set, the trauma procedure is used.
        /// </summary>
        public bool StabilizationProcedureCheck()
        {
            if (!m_entity.GetComponent<ProcedureComponent>().IsBusy())
            {
                GameDBProcedure stabilization = null;
                if (m_state.m_icuStabilization)
                {
                    stabilization = Database.Instance.GetEntry<GameDBProcedure>("CONTROL_PROCEDURE_ICU_STABILIZATION");
                }

                if (m_state.m_traumaStabilization)
                {
                    stabilization = Database.Instance.GetEntry<GameDBProcedure>("CONTROL_PROCEDURE_TRAUMA_STABILIZATION");
                }

                if (stabilization != null)
                {
                    if (m_entity.GetComponent<ProcedureComponent>().GetProcedureAvailabilty(stabilization, m_entity, m_entity.GetComponent<BehaviorPatient>().GetDepartment(), MapScriptInterface.Instance.GetRoomAt(m_state.m_bed.GetEntity().m_state.m_position, m_state.m_bed.GetEntity().GetFloorIndex()), AccessRights.STAFF, EquipmentListRules.ANY)
                        == ProcedureSceneAvailability.AVAILABLE)
                    {
                        m_entity.GetComponent<ProcedureComponent>().StartProcedure(stabilization, m_entity, m_entity.GetComponent<BehaviorPatient>().GetDepartment(), MapScriptInterface.Instance.GetRoomAt(m_state.m_bed.GetEntity().m_state.m_position, m_state.m_bed.GetEntity().GetFloorIndex()), AccessRights.STAFF, EquipmentListRules.ANY);
                        m_entity.GetComponent<BehaviorPatient>().GetDepartment().m_departmentPersistentData.m_todaysStatistics.m_stabilizations++;
                        return true;
                    }

                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// True while a stabilization flag matches the current stay. Any mismatch clears both
        /// flags, so a flag left from an earlier ICU or trauma stay does not hold back a later one.
        /// </summary>
        public bool SafetyStabilizationCheck()
        {
            if (m_state.m_icuStabilization && m_state.m_hospitalizationTreatment.Entry == Database.Instance.GetEntry<GameDBTreatment>("TRT_HOSPITALIZATION_ICU"))
            {
                return true;
            }

            if (m_state.m_traumaStabilization && m_state.m_hospitalizationTreatment.Entry == Database.Instance.GetEntry<GameDBTreatment>("TRT_HOSPITALIZATION_TRAUMA"))
            {
                return true;
            }

            m_state.m_traumaStabilization = false;
            m_state.m_icuStabilization = false;
            return false;
        }

        public bool IsAllowedToWalk()
        {
            return !m_entity.GetComponent<BehaviorPatient>().m_state.m_medicalCondition.HasImmobileSymptom();
        }

        public bool IsHospitalizedSleeping()
        {
            return m_state.m_hospitalizationState == HospitalizationState.Sleeping;
        }

        /// <summary>
        /// Tries to collapse the patient in bed. Any held reservation is cancelled first, whether
        /// or not the collapse procedure can then be reserved. On success the player is told with a
        /// message chosen by bookmark and stay type, the collapse procedure starts, the department
        /// and patient counters grow, and CollapsingInBed waits for the procedure.
        /// </summary>
        public bool TryToCollapseInBed()
        {
            ProcedureComponent procedureComponent = m_entity.GetComponent<ProcedureComponent>();
            BehaviorPatient behaviorPatient = m_entity.GetComponent<BehaviorPatient>();

            procedureComponent.CancelReservation();

            if (procedureComponent.ReserveProcedure(behaviorPatient.m_state.m_collapseProcedure.Entry, m_entity, behaviorPatient.GetDepartment(), null, AccessRights.PATIENT_PROCEDURE, behaviorPatient.m_state.m_collapseProcedure.Entry.DatabaseID.ToString()) == ProcedureSceneAvailability.AVAILABLE)
            {
                m_entity.GetComponent<SpeechComponent>().SetBubble("BUBBLE_COLLAPSE", 5f);

                if (m_entity.GetComponent<BehaviorPatient>().m_state.m_bookmarked)
                {
                    NotificationManager.GetInstance().AddMessage(m_entity, "NOTIF_FAVORITE_PATIENT_COLLAPSING");
                }
                else if (m_state.m_hospitalizationTreatment.Entry == Database.Instance.GetEntry<GameDBTreatment>("TRT_HOSPITALIZATION_HIGH_PRIORITY") ||
                         m_state.m_hospitalizationTreatment.Entry == Database.Instance.GetEntry<GameDBTreatment>("TRT_HOSPITALIZATION_ICU") || m_state.m_hospitalizationTreatment.Entry == Database.Instance.GetEntry<GameDBTreatment>("TRT_HOSPITALIZATION_TRAUMA"))
                {
                    NotificationManager.GetInstance().AddMessage(m_entity, "NOTIF_MONITORED_PATIENT_COLLAPSING");
                }
                else
                {
                    NotificationManager.GetInstance().AddMessage(m_entity, "NOTIF_PATIENT_COLLAPSING");
                }

                m_entity.GetComponent<ProcedureComponent>().StartReservedProcedure(m_entity.GetComponent<BehaviorPatient>().m_state.m_collapseProcedure.Entry, m_entity);
                m_state.m_procedureReservationStatus = ProcedureReservationStatus.NONE;
                m_entity.GetComponent<BehaviorPatient>().m_state.m_department.GetEntity().m_departmentPersistentData.m_todaysStatistics.m_hospitalizationCollapsed++;
                m_entity.GetComponent<BehaviorPatient>().m_state.m_collapseCount++;

                SwitchState(HospitalizationState.CollapsingInBed);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Called when the stay changes. An observation patient whose worst possible hazard is
        /// below Medium leaves the bed and returns to BehaviorPatient with no treatment; anyone
        /// else looks for a new bed.
        /// </summary>
        public void HospitalizationChange()
        {
            if (m_state.m_hospitalizationTreatment.Entry == Database.Instance.GetEntry<GameDBTreatment>("TRT_HOSPITALIZATION_OBSERVATION") && m_entity.GetComponent<BehaviorPatient>().m_state.m_medicalCondition.GetWorstPossibleHazard() < SymptomHazard.Medium)
            {
                m_entity.GetComponent<WalkComponent>().GetReadyToLeaveBed();
                m_entity.GetComponent<BehaviorPatient>().m_state.m_patientState = PatientState.Idle;
                ResetHospitalization();
            }
            else
            {
                SwitchState(HospitalizationState.FindNewBed);
            }
        }

        /// <summary>
        /// Reacts to a newly active symptom at once for bookmarked patients and for high-priority
        /// or ICU stays. Other patients wait for their next regular step.
        /// </summary>
        public void ActivatedSymptomCheck(float deltaTime)
        {
            if (m_entity.GetComponent<BehaviorPatient>().m_state.m_bookmarked)
            {
                PlanTheNextStep(deltaTime);
            }
            else if (m_state.m_hospitalizationTreatment.Entry == Database.Instance.GetEntry<GameDBTreatment>("TRT_HOSPITALIZATION_HIGH_PRIORITY") ||
                     m_state.m_hospitalizationTreatment.Entry == Database.Instance.GetEntry<GameDBTreatment>("TRT_HOSPITALIZATION_ICU"))
            {
                PlanTheNextStep(deltaTime);
            }
        }

        /// <summary>
        /// A free patient takes the next step directly; a busy one only gets preemptive
        /// examinations and all treatments planned for later.
        /// </summary>
        private void PlanTheNextStep(float deltaTime)
        {
            if (IsFree())
            {
                SelectNextStep(deltaTime);
            }
            else
            {
                ProcedureComponent procedureComponent = m_entity.GetComponent<ProcedureComponent>();
                Room room = MapScriptInterface.Instance.GetRoomAt(m_entity.GetComponent<WalkComponent>());
                procedureComponent.PlanPreemptiveExaminationsForMedicalCondition(m_entity.GetComponent<BehaviorPatient>().m_state.m_medicalCondition, m_entity.GetComponent<BehaviorPatient>().m_state.m_department.GetEntity(), room, true);
                m_entity.GetComponent<ProcedureComponent>().PlanAllTreatments(m_entity.GetComponent<BehaviorPatient>().m_state.m_medicalCondition, true, false);
            }
        }

        /// <summary>
        /// Free means able to start a step: lying in bed, eating or sleeping.
        /// </summary>
        public bool IsFree()
        {
            return m_state.m_hospitalizationState == HospitalizationState.InBed || m_state.m_hospitalizationState == HospitalizationState.Eating || m_state.m_hospitalizationState == HospitalizationState.Sleeping;
        }
        
        /// <summary>
        /// Value per stay type: 0.5 for ICU, 0.75 for high priority and 1 for anything else.
        /// </summary>
        public float CheckUpTime()
        {
            if (m_state.m_hospitalizationTreatment.Entry == Database.Instance.GetEntry<GameDBTreatment>("TRT_HOSPITALIZATION_ICU"))
            {
                return 0.5f;
            }
            
            if (m_state.m_hospitalizationTreatment == Database.Instance.GetEntry<GameDBTreatment>("TRT_HOSPITALIZATION_HIGH_PRIORITY"))
            {
                return 0.75f;
            }

            return 1;
        }

        /// <summary>
        /// Monitored only for ICU or high-priority stays while the patient is free.
        /// </summary>
        public bool IsMonitored()
        {
            return (m_state.m_hospitalizationTreatment.Entry == Database.Instance.GetEntry<GameDBTreatment>("TRT_HOSPITALIZATION_ICU") || m_state.m_hospitalizationTreatment.Entry == Database.Instance.GetEntry<GameDBTreatment>("TRT_HOSPITALIZATION_HIGH_PRIORITY")) && IsFree();
        }

        /// <summary>
        /// The listed states are waits and stretcher trips; Update adds stay time only when this
        /// returns true.
        /// </summary>
        public bool ShouldCoundHospitalizationTime()
        {
            return m_state.m_hospitalizationState != HospitalizationState.WaitingForTransport &&
                   m_state.m_hospitalizationState != HospitalizationState.WaitingForBed &&
                   m_state.m_hospitalizationState != HospitalizationState.WaitingForStabilization &&
                   m_state.m_hospitalizationState != HospitalizationState.BeingTransportedFromAmbulance &&
                   m_state.m_hospitalizationState != HospitalizationState.BeingTransportedFromExamination &&
                   m_state.m_hospitalizationState != HospitalizationState.BeingTransportedFromTreatment &&
                   m_state.m_hospitalizationState != HospitalizationState.BeingTransportedToExamination &&
                   m_state.m_hospitalizationState != HospitalizationState.BeingTransportedToTreatment &&
                   m_state.m_hospitalizationState != HospitalizationState.BeingTransportedBackToRoom &&
                   !(m_state.m_hospitalizationState == HospitalizationState.NoHospitalization);
        }

        /// <summary>
        /// Ends the patient's life. Reservations and the doctor link are released, the bed is
        /// cleared, the department drops the patient and counts them as untreated, and the last
        /// collapse symptom is marked as fatal. With death enabled, the patient becomes Dead and
        /// either fades out or, in zombie time, walks off with a changed skin color. Without it,
        /// the case is lost and an ambulance is awaited. Each past doctor scores the patient.
        /// </summary>
        public void Die()
        {
            m_entity.GetComponent<ProcedureComponent>().CancelReservation();

            if (m_entity.GetComponent<BehaviorPatient>().m_state.m_doctor.GetEntity() != null)
            {
                BehaviorDoctor doctor = m_entity.GetComponent<BehaviorPatient>().m_state.m_doctor.GetEntity().GetComponent<BehaviorDoctor>();
                if (doctor != null && doctor.CurrentPatient == m_entity)
                {
                    doctor.CurrentPatient = null;
                    m_entity.GetComponent<BehaviorPatient>().SetDoctor(null);
                }
            }

            if (m_state.m_bed != null)
            {
                m_state.m_bed.GetEntity().User = null;
                m_state.m_bed.GetEntity().m_state.m_compositeParent.GetEntity().SetOwnerToAllParts(null);
            }

            if (m_entity.GetComponent<BehaviorPatient>().m_state.m_department != null)
            {
                Department dept = m_entity.GetComponent<BehaviorPatient>().m_state.m_department.GetEntity();
                dept.RemovePatient(m_entity);
                dept.m_departmentPersistentData.m_todaysStatistics.m_untreatedPatients++;
                m_entity.GetComponent<BehaviorPatient>().CountDeadPatient();
                m_entity.GetComponent<BehaviorPatient>().m_state.m_untreated = true;
            }

            m_entity.GetComponent<BehaviorPatient>().m_state.m_medicalCondition.GetLastCollapseSymptom().m_killedPatient = true;
            m_entity.GetComponent<SpeechComponent>().HideBubble();
            InsuranceManager.Instance.UpdateInsuranceCompanyRequirementsAndObjectives(InsuranceCheckMode.IMMEDIATE);

            if (Hospital.Instance.m_state.m_hospitalConfiguration.m_deathEnabled)
            {
                NotificationManager.GetInstance().AddMessage(m_entity, "NOTIF_PATIENT_DIED");

                if (Hospital.Instance.IsZombieTime())
                {
                    m_entity.GetComponent<WalkComponent>().GetReadyToLeaveBed();
                    m_entity.GetComponent<WalkComponent>().SetDestination(MapScriptInterface.Instance.GetRandomSpawnPosition(), 0, MovementType.WALKING);
                    m_entity.GetComponent<AnimModelComponent>().m_state.m_colorSkin = new UnityEngine.Vector3(0.3f, 0.4f, m_entity.GetComponent<AnimModelComponent>().m_state.m_colorSkin.z);
                }
                else
                {
                    m_entity.GetComponent<AnimModelComponent>().FadeOut(20);
                }

                if (m_entity.GetComponent<BehaviorPatient>().m_state.m_eventState == PatientEventState.ACTIVE)
                {
                    m_entity.GetComponent<BehaviorPatient>().m_state.m_eventState = PatientEventState.HOSPITAL_FINISHED;
                }

                SwitchState(HospitalizationState.Dead);
            }
            else
            {
                NotificationManager.GetInstance().AddMessage(m_entity, "NOTIF_LOST_CASE");
                SwitchState(HospitalizationState.AlmostDeadWaitingForTransport);
            }

            BehaviorPatient behaviorPatient = m_entity.GetComponent<BehaviorPatient>();
            foreach (var doctorID in behaviorPatient.m_state.m_pastDoctors)
            {
                if (doctorID.GetEntity() != null)
                {
                    // Satisfaction and discomfort are capped at 100: a total satisfaction of 130
                    // is passed as 100, while 70 stays 70.
                    doctorID.GetEntity().GetComponent<BehaviorDoctor>().AddPatientScore(Math.Min(100, m_entity.GetComponent<MoodComponent>().GetTotalSatisfaction()), Math.Min(100, m_entity.GetComponent<MoodComponent>().GetTotalDiscomfort()),
                        behaviorPatient.m_state.m_collapseCount, behaviorPatient.m_state.m_medicalCondition.m_wrongDiagnoses == null ? 0 : behaviorPatient.m_state.m_medicalCondition.m_wrongDiagnoses.Count, true);
                }
            }
        }

        /// <summary>
        /// Shows the blanket on the bed. Only the first two parts of the bed's composite are
        /// switched, to frame 1 when covered and frame 0 when not. Only covering also plays a lying
        /// animation, with the oxygen variant when the mask flag is set.
        /// </summary>
        public void GetCovered(LyingState lyingState)
        {
            int index = 0;
            foreach (var part in m_state.m_bed.GetEntity().m_state.m_compositeParent.GetEntity().m_compositeObjectPersistentData.m_parts)
            {
                if (index < 2)
                {
                    part.GetEntity().GetComponent<AnimatedObjectComponent>().ForceFrame(lyingState == LyingState.COVERED ? 1 : 0);
                }

                index++;
            }

            if (lyingState == LyingState.COVERED)
            {
                if (m_state.m_oxygenMask)
                {
                    m_entity.GetComponent<AnimModelComponent>().PlayLyingAnimation("lie_bed_idle_head_oxygen", true);
                }
                else
                {
                    m_entity.GetComponent<AnimModelComponent>().PlayLyingAnimation("lie_bed_idle_head", true);
                }
            }
        }

        private LyingState CheckLyingstate()
        {
            return m_state.m_hospitalizationTreatment.Entry == Database.Instance.GetEntry<GameDBTreatment>("TRT_HOSPITALIZATION_TRAUMA") ? LyingState.UNCOVERED : LyingState.COVERED;
        }

        /// <summary>
        /// Compares the elapsed time in in-game hours with the prescribed hours. The stay is over
        /// only after them, so 24 hours prescribed and exactly 24 elapsed is not over yet.
        /// </summary>
        private bool IsHospitalizationTimeOver()
        {
            return DayTime.Instance.RealTimeSecondsToIngameTimeHours(m_state.m_elapsedHospitalizationTime) > m_state.m_prescribedHospitalizationTime;
        }

        private bool IsNothingPlanned()
        {
            ProcedureComponent procedureComponent = m_entity.GetComponent<ProcedureComponent>();
            return procedureComponent.m_state.m_procedureQueue.m_plannedTreatmentStates.Count == 0 && procedureComponent.m_state.m_procedureQueue.m_plannedExaminationStates.Count == 0;
        }

        private bool IsOnObservation()
        {
            return m_state.m_hospitalizationTreatment.Entry == Database.Instance.GetEntry<GameDBTreatment>("TRT_HOSPITALIZATION_OBSERVATION");
        }

        /// <summary>
        /// Reads the stay's treatment entry, giving null when no treatment is set.
        /// </summary>
        public GameDBTreatment GetHospitalizationTreatment()
        {
            if (m_state.m_hospitalizationTreatment == null)
            {
                return null;
            }

            return m_state.m_hospitalizationTreatment.Entry;
        }

        /// <summary>
        /// Looks for a new bed after a room or bed failure. The given scope is stored for
        /// CheckForBed, which runs only when the department has a valid room of the stay's first
        /// required type. Returns true whenever such a room exists, after starting a trip or moving
        /// to WaitingForBed with a notice. False leaves the caller to send the patient away.
        /// </summary>
        private bool FreeDepartmentBedCheck(RoomBedCheck roomBedCheck)
        {
            m_state.m_roomBedCheck = roomBedCheck;
            BehaviorPatient behaviorPatient = m_entity.GetComponent<BehaviorPatient>();
            Department department = behaviorPatient.GetDepartment();
            Room room = MapScriptInterface.Instance.FindValidRoomWithType(m_state.m_hospitalizationTreatment.Entry.Procedure.RequiredRoomTypes[0].Entry, department);
            if (room != null)
            {
                CheckForBedResult result = CheckForBed();
                if (result == CheckForBedResult.TRANSPORTED_TO_BED)
                {
                    if (m_state.m_roomBedCheck == RoomBedCheck.CURRENT_ROOM)
                    {
                        // The notice depends on scope and outcome: a bed or room transfer when the
                        // trip started, a wait for transport when a bed was found without a
                        // stretcher, and a wait for a bed otherwise.
                        NotificationManager.GetInstance().AddMessage(m_entity, "NOTIF_HOSPITALIZED_PATIENT_BED_TRANSFER");
                    }
                    else if (m_state.m_roomBedCheck == RoomBedCheck.ANY_ROOM)
                    {
                        NotificationManager.GetInstance().AddMessage(m_entity, "NOTIF_HOSPITALIZED_PATIENT_ROOM_TRANSFER", StringTable.GetInstance().GetLocalizedText(room.m_roomPersistentData.m_roomType.Entry.DatabaseID.ToString()));
                    }

                    SwitchState(HospitalizationState.BeingTransportedBackToRoom);
                }
                else
                {
                    if (result == CheckForBedResult.NO_TRANSPORT)
                    {
                        if (m_state.m_roomBedCheck == RoomBedCheck.CURRENT_ROOM)
                        {
                            NotificationManager.GetInstance().AddMessage(m_entity, "NOTIF_HOSPITALIZED_PATIENT_ROOM_NO_TRANSFER_NEW_BED_WAIT");
                        }
                        else if (m_state.m_roomBedCheck == RoomBedCheck.ANY_ROOM)
                        {
                            NotificationManager.GetInstance().AddMessage(m_entity, "NOTIF_HOSPITALIZED_PATIENT_ROOM_NO_TRANSFER_BED_WAIT", StringTable.GetInstance().GetLocalizedText(room.m_roomPersistentData.m_roomType.Entry.DatabaseID.ToString()));
                        }
                    }
                    else
                    {
                        if (m_state.m_roomBedCheck == RoomBedCheck.CURRENT_ROOM)
                        {
                            NotificationManager.GetInstance().AddMessage(m_entity, "NOTIF_HOSPITALIZED_PATIENT_ROOM_TRANSFER_NEW_BED_WAIT", StringTable.GetInstance().GetLocalizedText(room.m_roomPersistentData.m_roomType.Entry.DatabaseID.ToString()));
                        }
                        else if (m_state.m_roomBedCheck == RoomBedCheck.ANY_ROOM)
                        {
                            NotificationManager.GetInstance().AddMessage(m_entity, "NOTIF_HOSPITALIZED_PATIENT_ROOM_TRANSFER_BED_WAIT", StringTable.GetInstance().GetLocalizedText(room.m_roomPersistentData.m_roomType.Entry.DatabaseID.ToString()));
                        }
                    }

                    m_state.m_procedureReservationStatus = ProcedureReservationStatus.NONE;
                    SwitchState(HospitalizationState.WaitingForBed);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Trauma patients keep their own clothes.
        /// </summary>
        private void ChangeToPajamas()
        {
            if (GetHospitalizationTreatment() != Database.Instance.GetEntry<GameDBTreatment>("TRT_HOSPITALIZATION_TRAUMA"))
            {
                m_entity.GetComponent<AnimModelComponent>().ForceClothingStyle(new string[] {"CLTHSTL_MALE_PAJAMAS", "CLTHSTL_FEMALE_PAJAMAS"}, null);
            }
        }

        /// <summary>
        /// Switches on monitoring devices next to the patient for any stay above normal level. A
        /// device counts only within a Manhattan distance of 3 tiles. A qualifying heart monitor
        /// replaces the list. Life support and a ventilator are added in an ICU room, but they are
        /// looked up only when the room has a heart monitor.
        /// </summary>
        public void GetMonitored()
        {
            if (m_state.m_hospitalizationTreatment == null)
            {
                return;
            }

            if (m_state.m_hospitalizationTreatment.Entry.Procedure.HospitalizationLevel != HospitalizationLevel.NORMAL)
            {
                Vector2i pos = m_entity.GetComponent<WalkComponent>().GetCurrentTile();
                Room room = MapScriptInterface.Instance.GetRoomAt(m_entity.GetComponent<WalkComponent>());
                if (room == null)
                {
                    m_entity.LogWarning("Patient is not in a room when checking for heart monitors");
                    return;
                }

                #region Heart monitoring

                TileObject heartMonitor = MapScriptInterface.Instance.FindClosestObjectWithTags(pos, room, new string[] { "heart_monitoring" });
                if (heartMonitor != null)
                {
                    // Example: a patient at (10,5) and a monitor at (12,6) are 2+1 = 3 apart, so
                    // the monitor qualifies; one at (13,6) is 4 apart and is left off.
                    int dist = Math.Abs(pos.m_x - heartMonitor.m_state.m_position.m_x) + Math.Abs(pos.m_y - heartMonitor.m_state.m_position.m_y);
                    if (dist <= 3)
                    {
                        heartMonitor.GetComponent<AnimatedObjectComponent>().ForceFrame(1);
                        m_state.m_monitoringObjects.Clear();
                        m_state.m_monitoringObjects.Add(heartMonitor);
                    }

                    #region ICU device

                    if (room.m_roomPersistentData.m_roomType == Database.Instance.GetEntry<GameDBRoomType>("ROOM_TYPE_INTENSIVE_CARE_UNIT"))
                    {
                        TileObject lifeSupport = MapScriptInterface.Instance.FindClosestObjectWithTags(pos, room, new string[] { "life_support" });
                        if (lifeSupport != null)
                        {
                            int lifeSupportDist = Math.Abs(pos.m_x - lifeSupport.m_state.m_position.m_x) + Math.Abs(pos.m_y - lifeSupport.m_state.m_position.m_y);
                            if (lifeSupportDist <= 3)
                            {
                                lifeSupport.GetComponent<AnimatedObjectComponent>().ForceFrame(1);
                                m_state.m_monitoringObjects.Add(lifeSupport);
                            }
                        }

                        TileObject ventilator = MapScriptInterface.Instance.FindClosestObjectWithTags(pos, room, new string[] { "mechanical_ventilator" });
                        if (ventilator != null)
                        {
                            int ventilatorDist = Math.Abs(pos.m_x - ventilator.m_state.m_position.m_x) + Math.Abs(pos.m_y - ventilator.m_state.m_position.m_y);
                            if (ventilatorDist <= 3)
                            {
                                ventilator.GetComponent<AnimatedObjectComponent>().ForceFrame(1);
                                m_state.m_monitoringObjects.Add(ventilator);
                            }
                        }
                    }

                    #endregion
                }

                #endregion
            }
        }

        /// <summary>
        /// Switches every remembered device back to frame 0 and forgets them all; devices that no
        /// longer resolve are skipped.
        /// </summary>
        public void StopMonitoring()
        {
            foreach (var monitoringObject in m_state.m_monitoringObjects)
            {
                if (monitoringObject.GetEntity() != null)
                {
                    monitoringObject.GetEntity().GetComponent<AnimatedObjectComponent>().ForceFrame(0);
                }
            }

            m_state.m_monitoringObjects.Clear();
        }

        /// <summary>
        /// Sets the environment modifier from decorations in the patient's room, swapping nice and
        /// ugly. Trauma center rooms, and being outside any room, leave both modifiers unchanged.
        /// </summary>
        private void CheckRoomSatisfactionBonuses()
        {
            Room room = MapScriptInterface.Instance.GetRoomAt(m_entity.GetComponent<WalkComponent>());
            if (room != null && room.m_roomPersistentData.m_roomType != Database.Instance.GetEntry<GameDBRoomType>("ROOM_TYPE_TRAUMA_CENTER"))
            {
                TileObject decoration = MapScriptInterface.Instance.FindClosestFreeObjectWithTag(m_entity, null, m_entity.GetComponent<GridComponent>().GetGridPosition(), room, "decoration", AccessRights.PATIENT, false);
                if (decoration != null)
                {
                    if (m_entity.GetComponent<MoodComponent>().HasSatisfactionModifier("SAT_MOD_UGLY_ENVIRONMENT"))
                    {
                        m_entity.GetComponent<MoodComponent>().RemoveSatisfactionModifier("SAT_MOD_UGLY_ENVIRONMENT");
                    }

                    m_entity.GetComponent<MoodComponent>().AddSatisfactionModifier("SAT_MOD_NICE_ENVIRONMENT");
                }
                else
                {
                    if (m_entity.GetComponent<MoodComponent>().HasSatisfactionModifier("SAT_MOD_NICE_ENVIRONMENT"))
                    {
                        m_entity.GetComponent<MoodComponent>().RemoveSatisfactionModifier("SAT_MOD_NICE_ENVIRONMENT");
                    }

                    m_entity.GetComponent<MoodComponent>().AddSatisfactionModifier("SAT_MOD_UGLY_ENVIRONMENT");
                }
            }
        }

        /// <summary>
        /// These six stretcher-trip states are the same ones that ShouldCoundHospitalizationTime
        /// excludes from stay time.
        /// </summary>
        public bool IsBeingTransported()
        {
            return m_state.m_hospitalizationState == HospitalizationState.BeingTransportedBackToRoom ||
                   m_state.m_hospitalizationState == HospitalizationState.BeingTransportedToExamination ||
                   m_state.m_hospitalizationState == HospitalizationState.BeingTransportedToTreatment ||
                   m_state.m_hospitalizationState == HospitalizationState.BeingTransportedFromAmbulance ||
                   m_state.m_hospitalizationState == HospitalizationState.BeingTransportedFromExamination ||
                   m_state.m_hospitalizationState == HospitalizationState.BeingTransportedFromTreatment;
        }

        public bool IsBeingStabilized()
        {
            return m_state.m_hospitalizationState == HospitalizationState.WaitingForStabilization || m_state.m_hospitalizationState == HospitalizationState.BeingStabilized;
        }

        /// <summary>
        /// Drops a held reservation that matches no planned examination. The match is checked only
        /// when the reserved script has no fired employees; a script with fired employees is kept
        /// here.
        /// </summary>
        private void CheckReservedExamination()
        {
            ProcedureComponent procedureComponent = m_entity.GetComponent<ProcedureComponent>();
            if (procedureComponent.m_state.m_reservedProcedureScript != null)
            {
                bool foundReservation = false;

                if (!procedureComponent.m_state.m_reservedProcedureScript.GetEntity().HasAnyFiredEmployees())
                {
                    foreach (PlannedExaminationState plannedExaminationState in procedureComponent.m_state.m_procedureQueue.m_plannedExaminationStates)
                    {
                        if (m_entity.GetComponent<ProcedureComponent>().m_state.m_reservedProcedureScript != null && m_entity.GetComponent<ProcedureComponent>().m_state.m_reservedProcedureScript.GetEntity().m_stateData.m_examination == (GameDBPointer<GameDBExamination>)plannedExaminationState.m_examination.Entry)
                        {
                            foundReservation = true;
                        }
                    }

                    if (!foundReservation)
                    {
                        m_entity.LogWarning("Reserved script was invalid, releasing " + m_entity.GetComponent<ProcedureComponent>().m_state.m_reservedProcedureScript);
                        m_entity.GetComponent<ProcedureComponent>().CancelReservation();
                    }
                }
            }
        }

        /// <summary>
        /// Drops a held reservation that matches no planned treatment. A script with fired
        /// employees, or a non-critical surgery while the department has critical surgeries
        /// scheduled, also counts as no match and is cancelled.
        /// </summary>
        private void CheckReservedTreatment()
        {
            ProcedureComponent procedureComponent = m_entity.GetComponent<ProcedureComponent>();
            BehaviorPatient behaviorPatient = m_entity.GetComponent<BehaviorPatient>();

            if (procedureComponent.m_state.m_reservedProcedureScript != null)
            {
                bool foundReservation = false;

                if (!procedureComponent.m_state.m_reservedProcedureScript.GetEntity().HasAnyFiredEmployees())
                {
                    foreach (PlannedTreatmentState plannedTreatmentState in procedureComponent.m_state.m_procedureQueue.m_plannedTreatmentStates)
                    {
                        if (m_entity.GetComponent<ProcedureComponent>().m_state.m_reservedProcedureScript != null && m_entity.GetComponent<ProcedureComponent>().m_state.m_reservedProcedureScript.GetEntity().m_stateData.m_treatment == (GameDBPointer<GameDBTreatment>)plannedTreatmentState.m_treatment.Entry)
                        {
                            if (plannedTreatmentState.m_treatment.Entry.TreatmentType == TreatmentType.SURGERY && !behaviorPatient.HasCriticalSurgeryPlanned() && behaviorPatient.GetDepartment().HasAnyCriticalSurgeryScheduled())
                            {
                                m_entity.LogWarning("Reserved surgery will be cancelled because of more critical patients.");
                            }
                            else
                            {
                                foundReservation = true;
                            }
                        }
                    }
                }

                if (!foundReservation)
                {
                    m_entity.LogWarning("Reserved script was invalid, releasing " + m_entity.GetComponent<ProcedureComponent>().m_state.m_reservedProcedureScript);
                    m_entity.GetComponent<ProcedureComponent>().CancelReservation();
                }
            }
        }

        /// <summary>
        /// Broken means the bed still exists but reports itself invalid; a missing or deleted bed
        /// does not count as broken.
        /// </summary>
        private bool IsPatientBedBroken()
        {
            return m_state.m_bed != null && m_state.m_bed.GetEntity() != null && !m_state.m_bed.GetEntity().IsValid();
        }

        /// <summary>
        /// The room counts as fine only when the patient is in a room of the stay's first required
        /// type whose equipment is in order.
        /// </summary>
        private bool IsPatientRoomBroken()
        {
            GameDBRoomType roomType = m_state.m_hospitalizationTreatment.Entry.Procedure.RequiredRoomTypes[0].Entry;
            Room currentRoom = MapScriptInterface.Instance.GetRoomAt(m_entity.GetComponent<WalkComponent>());
            if (currentRoom != null && currentRoom.GetEquipmentOk() && roomType == currentRoom.m_roomPersistentData.m_roomType)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checked only while the patient is in their room. With no room at all, any department bed
        /// is tried first, then the patient waits for a room fix. Broken room equipment also leads
        /// to a room fix wait, and a broken bed to a bed fix wait. Returns true when the state
        /// changed, so the caller stops.
        /// </summary>
        private bool IsRoomOrBedBroken()
        {
            if (!m_state.m_oustideRoom)
            {
                Room currentRoom = MapScriptInterface.Instance.GetRoomAt(m_entity.GetComponent<WalkComponent>());
                if (currentRoom == null)
                {
                    if (FreeDepartmentBedCheck(RoomBedCheck.ANY_ROOM))
                    {
                        return true;
                    }

                    NotificationManager.GetInstance().AddMessage(m_entity, "NOTIF_HOSPITALIZED_PATIENT_NO_ROOM");
                    m_state.m_procedureReservationStatus = ProcedureReservationStatus.NONE;
                    SwitchState(HospitalizationState.WaitingForRoomFix);
                    return true;
                }

                if (!currentRoom.GetEquipmentOk())
                {
                    NotificationManager.GetInstance().AddMessage(m_entity, "NOTIF_HOSPITALIZED_PATIENT_BROKEN_ROOM", StringTable.GetInstance().GetLocalizedText(currentRoom.m_roomPersistentData.m_roomType.Entry.DatabaseID.ToString()));
                    m_state.m_procedureReservationStatus = ProcedureReservationStatus.NONE;
                    SwitchState(HospitalizationState.WaitingForRoomFix);
                    return true;
                }

                if (IsPatientBedBroken())
                {
                    NotificationManager.GetInstance().AddMessage(m_entity, "NOTIF_HOSPITALIZED_PATIENT_BROKEN_BED");
                    m_state.m_procedureReservationStatus = ProcedureReservationStatus.NONE;
                    SwitchState(HospitalizationState.WaitingForBedFix);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True when a patient lying in bed or sleeping is in a room of another department and a
        /// diagnosis does not tie the three together. No diagnosis, or a department they belong to
        /// that differs from either the patient's or the room's department, counts as wrong.
        /// </summary>
        private bool IsPatientOnWrongDepartment()
        {
            var behaviorPatient = m_entity.GetComponent<BehaviorPatient>();
            Department currentDepartment = behaviorPatient.GetDepartment();
            Room currentRoom = MapScriptInterface.Instance.GetRoomAt(m_entity.GetComponent<WalkComponent>());

            if (currentRoom != null)
            {
                EntityIDPointer<Department> roomDept = currentRoom.m_roomPersistentData.m_department;
                GameDBPointer<GameDBMedicalCondition> diagnosedCondition = behaviorPatient.m_state.m_medicalCondition.m_diagnosedMedicalCondition;
                GameDBDepartment belongsTo = m_entity.GetComponent<BehaviorPatient>().BelongsToDepartment();

                if ((m_state.m_hospitalizationState == HospitalizationState.InBed || m_state.m_hospitalizationState == HospitalizationState.Sleeping) &&
                    currentDepartment != roomDept &&
                    (diagnosedCondition == null || belongsTo != currentDepartment.GetDepartmentType() || belongsTo != roomDept.GetEntity().GetDepartmentType()))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
