/*
 * Runs a patient's procedures in three stages: FindScene picks staff, room, equipment and the
 * patient's tile, CreateScript claims them for a new script, and Run makes that script current and
 * starts it. Reservations split this path: a Reserve* call stores a claimed script in
 * m_reservedProcedureScript, and a later StartReserved* call runs it. Update ticks the current
 * script every frame, destroys it when it finishes, and ticks the patient's lab procedures.
 * Planning methods edit the ProcedureQueue's planned, active and finished treatment lists and its
 * planned examinations. The examinations on offer are cached with two dirty flags: planning or
 * cancelling sets the first, and relisting clears it and sets the second.
 */
using System.Collections.Generic;
using System.Linq;
using GLib;

namespace Lopital
{
    /// <summary>
    /// The saved form of the component; GetPersistentData returns this object, so every field here
    /// is what persists.
    /// </summary>
    public class ProcedureComponentStateData
    {
        /// <summary>
        /// Holds planned examinations, planned, active and finished treatments, the active
        /// examination and the running lab procedures.
        /// </summary>
        public ProcedureQueue m_procedureQueue = new ProcedureQueue();
        /// <summary>
        /// A script made by a Reserve* call whose staff and equipment CreateScript has already
        /// claimed; it waits here until a StartReserved* call runs it or CancelReservation destroys
        /// it.
        /// </summary>
        public EntityIDPointer<ProcedureScript> m_reservedProcedureScript;
        /// <summary>
        /// The running script; Update ticks it and clears it when it finishes, and IsBusy reads it.
        /// </summary>
        public EntityIDPointer<ProcedureScript> m_currentProcedureScript;
        /// <summary>
        /// The string-table key of the last started procedure; null before the first.
        /// </summary>
        public string m_lastProcedureID;
    }

    /// <summary>
    /// A patient's procedures: plans them, finds a scene (staff, room, equipment) for them,
    /// reserves and runs their scripts and drives the patient's lab samples.
    /// </summary>
    public class ProcedureComponent : GLib.Component
    {
        public ProcedureComponentStateData m_state;
        /// <summary>
        /// ReserveTreatment writes each call's result here without the unit bits, replacing the
        /// earlier result for the same treatment.
        /// </summary>
        public FakeMap<GameDBTreatment, ProcedureSceneAvailability> m_treatmentAvailability = new FakeMap<GameDBTreatment, ProcedureSceneAvailability>();
        /// <summary>
        /// The examinations on offer, in the order the examinations panel lists them, with whether
        /// each can be done now.
        /// </summary>
        public FakeMap<GameDBExamination, ProcedureSceneAvailability> m_examinationAvailability = new FakeMap<GameDBExamination, ProcedureSceneAvailability>();
        /// <summary>
        /// Set when the examinations on offer must be listed again.
        /// </summary>
        public bool m_examinationAvailabilityDirty;
        /// <summary>
        /// Set when the examinations on offer were listed again, for the panel to show them.
        /// </summary>
        public bool m_examinationAvailabilityUIDirty;

        /// <summary>
        /// Used for a new patient: the state starts empty.
        /// </summary>
        public ProcedureComponent(Entity entity) : base(entity)
        {
            m_state = new ProcedureComponentStateData();
        }

        /// <summary>
        /// Used when loading: the component keeps this state object as its own, so changes through
        /// either reference are shared.
        /// </summary>
        public ProcedureComponent(Entity entity, ProcedureComponentStateData state) : base(entity)
        {
            m_state = state;
        }

        public override object GetPersistentData()
        {
            return m_state;
        }

        public override void Update(float deltaTime)
        {
            // Only one script runs at a time; a reserved script is not ticked until it is started.
            ProcedureScript script = m_state.m_currentProcedureScript.GetEntity();
            if (script != null)
            {
                script.Update(deltaTime);
                if (script.IsFinished())
                {
                    // The pointer is cleared before Destroy, so from this frame IsBusy returns
                    // false and IsPatientInSurgery no longer sees the script.
                    m_state.m_currentProcedureScript = null;
                    script.Destroy();
                }
            }

            // Iterates a copy of the list, so the list can change during a lab procedure's update
            // without breaking the loop.
            foreach (EntityIDPointer<LabProcedure> labProcedure in m_state.m_procedureQueue.m_labProcedures.ToArray())
            {
                // Entries whose entity is gone are skipped here; CheckLabProcedures removes them
                // from the list.
                if (labProcedure.GetEntity() != null)
                {
                    labProcedure.GetEntity().Update(deltaTime);
                }
            }
        }

        /// <summary>
        /// True only while a started script exists; a reservation alone does not make the patient
        /// busy.
        /// </summary>
        public bool IsBusy()
        {
            return m_state.m_currentProcedureScript.GetEntity() != null;
        }

        /// <summary>
        /// Releases, then destroys, the reserved script; the pointer is cleared even when the
        /// script was already gone.
        /// </summary>
        public void CancelReservation()
        {
            ProcedureScript script = m_state.m_reservedProcedureScript.GetEntity();
            if (script != null)
            {
                script.Release();
                script.Destroy();
            }
            m_state.m_reservedProcedureScript = null;
        }

        #region Scenes

        /// <summary>
        /// The staff is the given one; the room is the given one, else the staff's office, else a
        /// valid room of the procedure's room type (in the patient's department unless given),
        /// else the patient's room. A problem is reported as one flag; with needsEquipment a free
        /// transport point is required.
        /// </summary>
        private ProcedureSceneAvailability FindScene(GameDBProcedure procedure, Entity patient, Department department, Room room, Entity doctor, Entity nurse, Entity labSpecialist, AccessRights accessRights, bool needsEquipment, out ProcedureScene scene)
        {
            // The nurse is copied into the scene but never checked below; only the doctor and the
            // lab specialist are tested.
            scene = new ProcedureScene() { m_patient = patient, m_doctor = doctor, m_nurse = nurse, m_labSpecialist = labSpecialist };
            // With no department given, the patient's own department is used for the room search.
            department = department ?? patient.GetComponent<BehaviorPatient>().GetDepartment();

            // The doctor comes first, so when both are given and room is null the doctor's home
            // room is taken; the lab specialist's home room is tried only if the doctor's is null.
            foreach (Entity staff in new Entity[] { doctor, labSpecialist })
            {
                if (staff == null)
                {
                    continue;
                }

                // A fired staff member makes the whole scene fail at once, before any room is
                // looked at.
                if (staff.GetComponent<EmployeeComponent>().IsFired())
                {
                    return ProcedureSceneAvailability.STAFF_UNAVAILABLE;
                }

                // A staff member that is not free for this patient also yields STAFF_UNAVAILABLE,
                // the same flag as a fired one.
                if ((staff.GetComponent<BehaviorDoctor>() != null && !staff.GetComponent<BehaviorDoctor>().IsFree(patient)) ||
                    (staff.GetComponent<BehaviorLabSpecialist>() != null && !staff.GetComponent<BehaviorLabSpecialist>().IsFree(patient)))
                {
                    return ProcedureSceneAvailability.STAFF_UNAVAILABLE;
                }

                if (room == null)
                {
                    room = staff.GetComponent<EmployeeComponent>().m_state.m_homeRoom.GetEntity();
                }
            }

            // Only the first required room type is searched. Example: a procedure requiring types
            // [A, B] with no staff room given looks only for a valid room of type A in the
            // department.
            if (room == null && procedure.RequiredRoomTypes != null && procedure.RequiredRoomTypes.Length > 0)
            {
                room = MapScriptInterface.Instance.FindValidRoomWithType(procedure.RequiredRoomTypes[0].Entry, department);
            }
            else if (room == null && !needsEquipment)
            {
                room = MapScriptInterface.Instance.GetRoomAt(patient.GetComponent<WalkComponent>());
            }

            if (room == null)
            {
                return ProcedureSceneAvailability.NO_ROOM;
            }
            scene.m_room = room;

            // The nearest free transport point to the patient's grid position inside the chosen
            // room; the patient is passed as the user that would take it.
            TileObject equipment = MapScriptInterface.Instance.FindClosestFreeObjectWithTag(patient, null, patient.GetComponent<GridComponent>().GetGridPosition(), room, "transport_point", accessRights);
            if (equipment != null)
            {
                scene.m_equipment.Add(equipment);
                // The patient is placed on the equipment's use position, so the scene and the
                // equipment agree on where the procedure happens.
                scene.m_patientTile = equipment.GetDefaultUsePosition();
            }
            else if (needsEquipment)
            {
                // Without a free transport point this fails only when equipment is required;
                // otherwise the patient gets a random free tile in the room.
                return ProcedureSceneAvailability.EQUIPMENT_BUSY;
            }
            else
            {
                scene.m_patientTile = MapScriptInterface.Instance.GetRandomFreePosition(room, accessRights);
            }

            // On failure the scene is left partly filled; callers use it only when the result is
            // AVAILABLE.
            return ProcedureSceneAvailability.AVAILABLE;
        }

        /// <summary>
        /// The staff a patient-side procedure needs: the lab specialist for a lab examination,
        /// otherwise the patient's doctor; none for a hospitalization.
        /// </summary>
        private void GetStaff(GameDBExamination examination, GameDBTreatment treatment, out Entity doctor, out Entity labSpecialist)
        {
            // The staff comes from this component's own patient, not from the patient argument
            // that the reserve methods pass to FindScene.
            BehaviorPatient behaviorPatient = GetComponent<BehaviorPatient>();
            doctor = null;
            labSpecialist = null;

            // A lab examination is one whose procedure names room tags; it takes the patient's
            // assigned lab specialist, else one found by FindLabSpecialist.
            if (examination != null && examination.Procedure.RequiredRoomTags != null && examination.Procedure.RequiredRoomTags.Length > 0)
            {
                labSpecialist = behaviorPatient.m_state.m_labSpecialist.GetEntity() ?? behaviorPatient.FindLabSpecialist(examination, true);
            }
            else if (treatment == null || treatment.TreatmentType != TreatmentType.HOSPITALIZATION)
            {
                doctor = behaviorPatient.m_state.m_doctor.GetEntity();
            }
        }

        /// <summary>
        /// A reservation's problem also carries the unit bits the hospitalization reads: busy staff
        /// or equipment, a missing room, missing staff.
        /// </summary>
        private static ProcedureSceneAvailability AddUnitBits(ProcedureSceneAvailability result)
        {
            // Values are compared exactly, so AVAILABLE, or a value that already carries a unit
            // bit, is returned unchanged. Example: NO_ROOM comes back as NO_ROOM |
            // NOT_AVAILABLE_UNITS_UNCOOPERATIVE.
            if (result == ProcedureSceneAvailability.STAFF_BUSY || result == ProcedureSceneAvailability.EQUIPMENT_BUSY)
            {
                return result | ProcedureSceneAvailability.NOT_AVAILABLE_UNITS_BUSY;
            }
            if (result == ProcedureSceneAvailability.NO_ROOM)
            {
                return result | ProcedureSceneAvailability.NOT_AVAILABLE_UNITS_UNCOOPERATIVE;
            }
            if (result == ProcedureSceneAvailability.STAFF_UNAVAILABLE)
            {
                return result | ProcedureSceneAvailability.NOT_AVAILABLE_UNITS_OFFLINE;
            }
            return result;
        }

        /// <summary>
        /// Claims the scene for this patient: the script starts in the Reserved staff state and
        /// each piece of equipment gets this entity as its user.
        /// </summary>
        private ProcedureScript CreateScript(GameDBProcedure procedure, ProcedureScene scene, bool reservedStaff)
        {
            ProcedureScript script = new ProcedureScript(new ProcedureScriptStateData() { m_procedure = procedure, m_procedureScene = scene, m_reservedStaff = reservedStaff });
            script.SetStaffState(ProcedureScriptState.Reserved);

            foreach (EntityIDPointer<TileObject> equipment in scene.m_equipment)
            {
                equipment.GetEntity().User = m_entity;
            }

            // Only reservations bind staff: the doctor's or lab specialist's CurrentPatient
            // becomes this entity, which the assigned-staff StartProcedure overload checks to
            // choose the lab specialist.
            if (reservedStaff)
            {
                if (scene.m_doctor.GetEntity() != null)
                {
                    scene.m_doctor.GetEntity().GetComponent<BehaviorDoctor>().CurrentPatient = m_entity;
                }
                if (scene.m_labSpecialist.GetEntity() != null)
                {
                    scene.m_labSpecialist.GetEntity().GetComponent<BehaviorLabSpecialist>().CurrentPatient = m_entity;
                }
            }
            return script;
        }

        /// <summary>
        /// The script becomes current before Start is called, so IsBusy is already true while it
        /// starts; the ID is kept for whatever reads the last procedure.
        /// </summary>
        private ProcedureScript Run(ProcedureScript script, string procedureID)
        {
            m_state.m_currentProcedureScript = script;
            m_state.m_lastProcedureID = procedureID;
            script.Start();
            return script;
        }

        /// <summary>
        /// Used by the start methods that take any scene result; a failed scene is logged and null
        /// is returned, so callers must check before using the script.
        /// </summary>
        private ProcedureScript Run(GameDBProcedure procedure, ProcedureSceneAvailability availability, ProcedureScene scene)
        {
            if (availability != ProcedureSceneAvailability.AVAILABLE)
            {
                m_entity.LogError("Procedure " + procedure.DatabaseID + " started without a scene: " + availability);
                return null;
            }
            // The procedure's database ID becomes the recorded procedure ID.
            return Run(CreateScript(procedure, scene, false), procedure.DatabaseID.ToString());
        }

        #endregion

        #region Availability and start

        /// <summary>
        /// Checks only; the scene is thrown away and nothing is claimed. No staff is given, so the
        /// room is a valid room of the first required type, else the patient's current room.
        /// </summary>
        public ProcedureSceneAvailability GetProcedureAvailabilty(GameDBProcedure procedure, Entity patient, Department department, AccessRights accessRights, EquipmentListRules equipmentListRules)
        {
            ProcedureScene scene;
            return FindScene(procedure, patient, department, null, null, null, null, accessRights, false, out scene);
        }

        /// <summary>
        /// With a room given the room search is skipped, but a transport point is still looked for
        /// inside that room.
        /// </summary>
        public ProcedureSceneAvailability GetProcedureAvailabilty(GameDBProcedure procedure, Entity patient, Department department, Room room, AccessRights accessRights, EquipmentListRules equipmentListRules)
        {
            ProcedureScene scene;
            return FindScene(procedure, patient, department, room, null, null, null, accessRights, false, out scene);
        }

        /// <summary>
        /// The doctor is checked for being fired or busy and, without a room, supplies the home
        /// room; the department is the patient's.
        /// </summary>
        public ProcedureSceneAvailability GetProcedureAvailabilty(GameDBProcedure procedure, Entity patient, Entity doctor, AccessRights accessRights, Room room)
        {
            ProcedureScene scene;
            return FindScene(procedure, patient, null, room, doctor, null, null, accessRights, false, out scene);
        }

        /// <summary>
        /// Nothing is returned; a missing scene is only logged.
        /// </summary>
        public void StartProcedure(GameDBProcedure procedure, Entity patient, Department department, AccessRights accessRights, EquipmentListRules equipmentListRules)
        {
            ProcedureScene scene;
            Run(procedure, FindScene(procedure, patient, department, null, null, null, null, accessRights, false, out scene), scene);
        }

        /// <summary>
        /// As the overload without a room, but the scene uses the given room.
        /// </summary>
        public void StartProcedure(GameDBProcedure procedure, Entity patient, Department department, Room room, AccessRights accessRights, EquipmentListRules equipmentListRules)
        {
            ProcedureScene scene;
            Run(procedure, FindScene(procedure, patient, department, room, null, null, null, accessRights, false, out scene), scene);
        }

        /// <summary>
        /// A procedure with the patient's assigned staff: the lab specialist busy with the patient,
        /// otherwise the doctor.
        /// </summary>
        public void StartProcedure(GameDBProcedure procedure, Entity patient, Department department, AccessRights accessRights)
        {
            BehaviorPatient behaviorPatient = patient.GetComponent<BehaviorPatient>();
            Entity labSpecialist = behaviorPatient.m_state.m_labSpecialist.GetEntity();
            // The lab specialist is chosen only while it is bound to this patient; otherwise the
            // patient's doctor is used, even when that doctor is null.
            if (labSpecialist != null && labSpecialist.GetComponent<BehaviorLabSpecialist>().CurrentPatient == patient)
            {
                // The call goes to the staff overload, which passes no department, so FindScene
                // falls back to the patient's own department.
                StartProcedure(procedure, patient, null, null, labSpecialist, accessRights);
            }
            else
            {
                StartProcedure(procedure, patient, behaviorPatient.m_state.m_doctor.GetEntity(), null, null, accessRights);
            }
        }

        /// <summary>
        /// Starts with exactly the staff given; the room comes from the first given staff's home
        /// room or the procedure's room type.
        /// </summary>
        public void StartProcedure(GameDBProcedure procedure, Entity patient, Entity doctor, Entity nurse, Entity labSpecialist, AccessRights accessRights)
        {
            ProcedureScene scene;
            Run(procedure, FindScene(procedure, patient, null, null, doctor, nurse, labSpecialist, accessRights, false, out scene), scene);
        }

        /// <summary>
        /// Runs an examination now with the given staff; false when it has no scene.
        /// </summary>
        public bool StartExamination(GameDBExamination examination, Entity doctor, Entity labSpecialist)
        {
            ProcedureScene scene;
            // The patient is always this component's entity, and equipment is not required, so a
            // room without a free transport point still gives a random patient tile.
            if (FindScene(examination.Procedure, m_entity, null, null, doctor, null, labSpecialist, AccessRights.PATIENT_PROCEDURE, false, out scene) != ProcedureSceneAvailability.AVAILABLE)
            {
                return false;
            }
            // m_examination is set on the script after Run has started it.
            ProcedureScript script = Run(CreateScript(examination.Procedure, scene, false), examination.DatabaseID.ToString());
            script.m_stateData.m_examination = examination;
            // Marks the examination as the one in progress in the queue.
            m_state.m_procedureQueue.m_activeExamination = examination;
            return true;
        }

        /// <summary>
        /// Gives a treatment where the patient is, with the given doctor; false when it has no
        /// scene.
        /// </summary>
        public bool StartTreatment(GameDBTreatment treatment, Entity doctor, Room room)
        {
            ProcedureScene scene;
            // With room null the doctor's home room, then the procedure's room type, then the
            // patient's current room are tried in that order.
            if (FindScene(treatment.Procedure, m_entity, null, room, doctor, null, null, AccessRights.PATIENT_PROCEDURE, false, out scene) != ProcedureSceneAvailability.AVAILABLE)
            {
                return false;
            }
            ProcedureScript script = Run(CreateScript(treatment.Procedure, scene, false), treatment.DatabaseID.ToString());
            script.m_stateData.m_treatment = treatment;
            return true;
        }

        /// <summary>
        /// A procedure that fulfils the need; the need is reset when it finishes.
        /// </summary>
        public void StartNeedProcedure(GameDBNeed need, Department department, AccessRights accessRights)
        {
            ProcedureScene scene;
            GameDBProcedure procedure = need.ProcedureRef.Entry;
            // Run returns null when no scene was found, so the need is attached only to a script
            // that actually started.
            ProcedureScript script = Run(procedure, FindScene(procedure, m_entity, department, null, null, null, null, accessRights, false, out scene), scene);
            if (script != null)
            {
                script.m_stateData.m_need = need;
            }
        }

        #endregion

        #region Examinations on offer

        /// <summary>
        /// The examinations that can discover a hidden symptom of the diagnosis (when diagnosed)
        /// or of a possible diagnosis, and are not done, planned or running; each once.
        /// </summary>
        public List<GameDBExamination> GetAllExaminationsForMedicalCondition(MedicalCondition medicalCondition, bool diagnosed)
        {
            List<GameDBExamination> examinations = new List<GameDBExamination>();
            // When diagnosed only the diagnosed condition is searched; otherwise every possible
            // diagnosis is.
            IEnumerable<GameDBMedicalCondition> conditions = diagnosed ? new[] { medicalCondition.m_diagnosedMedicalCondition.Entry } : medicalCondition.m_possibleDiagnoses.Select(p => p.m_diagnosis.Entry);
            foreach (GameDBMedicalCondition condition in conditions)
            {
                foreach (var conditionSymptom in condition.Symptoms)
                {
                    GameDBSymptom gameDBSymptom = conditionSymptom.GameDBSymptomRef.Entry;
                    // Symptoms the patient already knows about need no examination to discover
                    // them, so they are skipped.
                    if (medicalCondition.IsKnown(gameDBSymptom) || gameDBSymptom.Examinations == null)
                    {
                        continue;
                    }

                    foreach (var examinationRef in gameDBSymptom.Examinations)
                    {
                        // Contains keeps each examination once, in order of first occurrence.
                        // Example: two possible diagnoses sharing a hidden symptom S examined by E
                        // give E a single entry.
                        if (!examinations.Contains(examinationRef.Entry) && !m_state.m_procedureQueue.IsExaminationDoneOrPlanned(examinationRef.Entry))
                        {
                            examinations.Add(examinationRef.Entry);
                        }
                    }
                }
            }
            return examinations;
        }

        /// <summary>
        /// Lists the examinations on offer again in m_examinationAvailability, each with whether its
        /// staff (the patient's doctor, or a lab specialist) and room can take it now. Every
        /// examination is evaluated, whatever the limit.
        /// </summary>
        public void UpdateAllExaminationsForMedicalCondition(MedicalCondition medicalCondition, int limit)
        {
            // The map is rebuilt from scratch, so an examination that was planned since the last
            // update drops out of the listing.
            m_examinationAvailability.Clear();
            // The patient counts as diagnosed exactly when a diagnosed condition is set.
            foreach (GameDBExamination examination in GetAllExaminationsForMedicalCondition(medicalCondition, medicalCondition.m_diagnosedMedicalCondition != null))
            {
                Entity doctor;
                Entity labSpecialist;
                ProcedureScene scene;
                // Staff is chosen per examination, so lab examinations and doctor examinations in
                // the same list are checked against different people.
                GetStaff(examination, null, out doctor, out labSpecialist);
                // Only the availability is stored; the scene found here is discarded and nothing
                // is claimed.
                m_examinationAvailability.Put(examination, FindScene(examination.Procedure, m_entity, null, null, doctor, null, labSpecialist, AccessRights.PATIENT_PROCEDURE, false, out scene));
            }
            // Cleared here and set again by PlanExamination and CancelPlannedExamination, so the
            // owner knows when to call this method again.
            m_examinationAvailabilityDirty = false;
            m_examinationAvailabilityUIDirty = true;
        }

        /// <summary>
        /// The player plans the examination at that place of m_examinationAvailability for a
        /// player-controlled patient.
        /// </summary>
        public void PlanExamination(int index)
        {
            if (GetComponent<BehaviorPatient>().GetControlMode() == PatientControlMode.PlayerControl)
            {
                // The index refers to the listing made by the last update; setting the dirty flag
                // makes the next update drop the now planned examination from the offer.
                m_state.m_procedureQueue.m_plannedExaminationStates.Add(new PlannedExaminationState() { m_examination = m_examinationAvailability.m_keys[index] });
                m_examinationAvailabilityDirty = true;
            }
        }

        /// <summary>
        /// The player takes back the planned examination at that place for a player-controlled
        /// patient.
        /// </summary>
        public void CancelPlannedExamination(int index)
        {
            if (GetComponent<BehaviorPatient>().GetControlMode() == PatientControlMode.PlayerControl)
            {
                // Unlike PlanExamination, this index refers to the planned examinations list, not
                // to the examinations on offer.
                m_state.m_procedureQueue.m_plannedExaminationStates.RemoveAt(index);
                m_examinationAvailabilityDirty = true;
            }
        }

        /// <summary>
        /// Drops the lab procedures that are over.
        /// </summary>
        public void CheckLabProcedures()
        {
            // An entry whose entity is gone counts as over.
            m_state.m_procedureQueue.m_labProcedures.RemoveAll(labProcedure => labProcedure.GetEntity() == null);
        }

        #endregion

        #region Reservations

        public ProcedureSceneAvailability ReserveExamination(GameDBExamination examination, Entity patient, Department department, Room room, AccessRights accessRights)
        {
            Entity doctor;
            Entity labSpecialist;
            // Staff comes from this component's own patient, as GetStaff reads it.
            GetStaff(examination, null, out doctor, out labSpecialist);
            if (doctor == null && labSpecialist == null)
            {
                // Returned directly, already carrying the offline unit bit, so FindScene is not
                // called.
                return ProcedureSceneAvailability.STAFF_UNAVAILABLE | ProcedureSceneAvailability.NOT_AVAILABLE_UNITS_OFFLINE;
            }

            ProcedureScene scene;
            // needsEquipment is true only when no room was given. Example: no room gives the lab
            // specialist's home room, and the reservation then fails with EQUIPMENT_BUSY if it has
            // no free transport point.
            ProcedureSceneAvailability result = FindScene(examination.Procedure, patient, department, room, doctor, null, labSpecialist, accessRights, room == null, out scene);
            if (result == ProcedureSceneAvailability.AVAILABLE)
            {
                // reservedStaff is true, so the staff becomes bound to this patient and later
                // checks see it as taken.
                ProcedureScript script = CreateScript(examination.Procedure, scene, true);
                script.m_stateData.m_examination = examination;
                m_state.m_reservedProcedureScript = script;
            }
            // The stored reservation is unaffected; only the returned value carries the extra unit
            // bit.
            return AddUnitBits(result);
        }

        public ProcedureSceneAvailability ReserveTreatment(GameDBTreatment treatment, Entity patient, Department department, Room room, AccessRights accessRights)
        {
            Entity doctor;
            Entity labSpecialist;
            // For a hospitalization doctor stays null, which makes the result below
            // STAFF_UNAVAILABLE whatever the scene search found.
            GetStaff(null, treatment, out doctor, out labSpecialist);
            if (room == null)
            {
                // The room is chosen before FindScene, so the staff's home room is never used for
                // a treatment reservation.
                room = MapScriptInterface.Instance.FindRoomForTreatment(treatment, department, true);
            }

            ProcedureScene scene;
            // Equipment is required exactly when the treatment room differs from the room the
            // patient stands in, so a treatment given on the spot can use a random free tile.
            ProcedureSceneAvailability result = FindScene(treatment.Procedure, patient, department, room, doctor, null, null, accessRights, room != MapScriptInterface.Instance.GetRoomAt(patient.GetComponent<WalkComponent>()), out scene);
            // A missing doctor overrides even an AVAILABLE scene, and no script is reserved then.
            if (doctor == null)
            {
                result = ProcedureSceneAvailability.STAFF_UNAVAILABLE;
            }
            else if (result == ProcedureSceneAvailability.AVAILABLE)
            {
                ProcedureScript script = CreateScript(treatment.Procedure, scene, true);
                script.m_stateData.m_treatment = treatment;
                m_state.m_reservedProcedureScript = script;
            }
            // The stored result has no unit bits; only the returned one is passed through
            // AddUnitBits.
            m_treatmentAvailability.Put(treatment, result);
            return AddUnitBits(result);
        }

        /// <summary>
        /// A procedure where the patient is, with the patient's doctor.
        /// </summary>
        public ProcedureSceneAvailability ReserveProcedure(GameDBProcedure procedure, Entity patient, Department department, Room room, AccessRights accessRights, string locID)
        {
            Entity doctor;
            Entity labSpecialist;
            // With neither examination nor treatment given, GetStaff returns only the patient's
            // doctor.
            GetStaff(null, null, out doctor, out labSpecialist);
            if (doctor == null)
            {
                return ProcedureSceneAvailability.STAFF_UNAVAILABLE | ProcedureSceneAvailability.NOT_AVAILABLE_UNITS_OFFLINE;
            }

            ProcedureScene scene;
            // With no room given the patient's current room is used, and no transport point is
            // required.
            ProcedureSceneAvailability result = FindScene(procedure, patient, department, room ?? MapScriptInterface.Instance.GetRoomAt(patient.GetComponent<WalkComponent>()), doctor, null, null, accessRights, false, out scene);
            if (result == ProcedureSceneAvailability.AVAILABLE)
            {
                m_state.m_reservedProcedureScript = CreateScript(procedure, scene, true);
                // Stored at reservation time so that StartReservedProcedure, which passes no ID,
                // runs under this locID; a failed reservation leaves the previous ID in place.
                m_state.m_lastProcedureID = locID;
            }
            return AddUnitBits(result);
        }

        private void StartReserved(string procedureID)
        {
            ProcedureScript script = m_state.m_reservedProcedureScript.GetEntity();
            // The reservation is cleared before the null check, so a stale pointer is dropped even
            // when nothing can be started.
            m_state.m_reservedProcedureScript = null;
            if (script == null)
            {
                m_entity.LogError("Starting a reserved procedure without a reservation!");
                return;
            }
            // A null procedureID falls back to the last stored ID. Example: ReserveProcedure with
            // locID "x" followed by StartReservedProcedure runs the script with ID "x".
            Run(script, procedureID ?? m_state.m_lastProcedureID);
        }

        public void StartReservedExamination(GameDBExamination examination, Entity patient)
        {
            // Set before StartReserved, so it is recorded even when no reservation exists and only
            // an error is logged.
            m_state.m_procedureQueue.m_activeExamination = examination;
            StartReserved(examination.DatabaseID.ToString());
        }

        public void StartReservedTreatment(GameDBTreatment treatment)
        {
            StartReserved(treatment.DatabaseID.ToString());
        }

        public void StartReservedProcedure(GameDBProcedure procedure, Entity patient)
        {
            StartReserved(null);
        }

        #endregion

        #region Planning

        public void SwitchToNextTreatment(int plannedIndex)
        {
            // Moves the planned treatment at that index into the active treatments; an index out
            // of range throws, as List indexing does.
            m_state.m_procedureQueue.m_activeTreatmentStates.Add(new TreatmentState() { m_treatment = m_state.m_procedureQueue.m_plannedTreatmentStates[plannedIndex].m_treatment.Entry });
            m_state.m_procedureQueue.m_plannedTreatmentStates.RemoveAt(plannedIndex);
        }

        private bool IsTreatmentGivenOrPlanned(GameDBTreatment treatment)
        {
            foreach (PlannedTreatmentState plannedTreatmentState in m_state.m_procedureQueue.m_plannedTreatmentStates)
            {
                if (plannedTreatmentState.m_treatment == treatment)
                {
                    return true;
                }
            }
            // A treatment counts once it is planned, active or finished.
            return m_state.m_procedureQueue.m_activeTreatmentStates.Exists(t => t.m_treatment == treatment) || m_state.m_procedureQueue.m_finishedTreatmentStates.Exists(t => t.m_treatment == treatment);
        }

        /// <summary>
        /// Plans the first treatment of every discovered, untreated symptom that has none given or
        /// planned yet. Hospitalizations are left out for a patient already in hospital.
        /// </summary>
        public void PlanAllTreatments(MedicalCondition medicalCondition, bool onlyKnown, bool toFront)
        {
            // Read once before the loop; hospitalizations are skipped only when the patient is
            // already in hospital.
            bool hospitalized = GetComponent<HospitalizationComponent>().IsHospitalized();
            int index = 0;
            foreach (Symptom symptom in medicalCondition.m_symptoms)
            {
                GameDBSymptom gameDBSymptom = symptom.m_symptom.Entry;
                // A symptom is skipped when it is hidden and only known ones are wanted, inactive,
                // has no treatment, or already has a treatment given or planned. Planning inside
                // this loop lets a later symptom that the new treatment treats be skipped too.
                if ((onlyKnown && symptom.m_hidden) || !symptom.m_active || gameDBSymptom.Treatments == null || gameDBSymptom.Treatments.Length == 0 ||
                    HasTreatmentForSymptom(gameDBSymptom) || HasPlannedTreatmentForSymptom(gameDBSymptom))
                {
                    continue;
                }

                // Only a symptom's first listed treatment is ever planned.
                GameDBTreatment treatment = gameDBSymptom.Treatments[0].Entry;
                if (hospitalized && treatment.TreatmentType == TreatmentType.HOSPITALIZATION)
                {
                    continue;
                }

                // With toFront, index++ keeps the new treatments in symptom order ahead of the
                // older ones. Example: symptoms A and B planned before existing [T] give [A, B,
                // T]; without toFront they are appended as [T, A, B].
                m_state.m_procedureQueue.m_plannedTreatmentStates.Insert(toFront ? index++ : m_state.m_procedureQueue.m_plannedTreatmentStates.Count, new PlannedTreatmentState() { m_treatment = treatment });
            }
        }

        /// <summary>
        /// Plans the examinations that could discover a hidden symptom of Medium or High hazard of
        /// any possible diagnosis.
        /// </summary>
        public void PlanPreemptiveExaminationsForMedicalCondition(MedicalCondition medicalCondition, Department department, Room room, bool toFront)
        {
            // Same insertion scheme as PlanAllTreatments: index keeps the new examinations in
            // order at the front.
            int index = 0;
            foreach (PossibleDiagnosis possibleDiagnosis in medicalCondition.m_possibleDiagnoses)
            {
                foreach (var conditionSymptom in possibleDiagnosis.m_diagnosis.Entry.Symptoms)
                {
                    GameDBSymptom gameDBSymptom = conditionSymptom.GameDBSymptomRef.Entry;
                    // Low-hazard symptoms, symptoms already known and symptoms with no
                    // examinations are skipped.
                    if (gameDBSymptom.Hazard < SymptomHazard.Medium || medicalCondition.IsKnown(gameDBSymptom) || gameDBSymptom.Examinations == null)
                    {
                        continue;
                    }

                    foreach (var examinationRef in gameDBSymptom.Examinations)
                    {
                        // Checked for each examination, so one already done or planned is not
                        // planned again.
                        if (!m_state.m_procedureQueue.IsExaminationDoneOrPlanned(examinationRef.Entry))
                        {
                            m_state.m_procedureQueue.m_plannedExaminationStates.Insert(toFront ? index++ : m_state.m_procedureQueue.m_plannedExaminationStates.Count, new PlannedExaminationState() { m_examination = examinationRef.Entry });
                        }
                    }
                }
            }
        }

        public void PlanHospitalization(GameDBTreatment treatment, bool toFront, bool onlyIfNotPlanned)
        {
            // With onlyIfNotPlanned the treatment is skipped when it is planned, active or
            // finished; otherwise it is always added, even twice.
            if (onlyIfNotPlanned && IsTreatmentGivenOrPlanned(treatment))
            {
                return;
            }
            // toFront puts it first; otherwise it goes last.
            m_state.m_procedureQueue.m_plannedTreatmentStates.Insert(toFront ? 0 : m_state.m_procedureQueue.m_plannedTreatmentStates.Count, new PlannedTreatmentState() { m_treatment = treatment });
        }

        public void ForcePlannedHospitalizationToFront()
        {
            List<PlannedTreatmentState> planned = m_state.m_procedureQueue.m_plannedTreatmentStates;
            // Only the first hospitalization found moves; index 0 means it is already first and -1
            // means there is none, so both leave the list unchanged.
            int index = planned.FindIndex(p => p.m_treatment.Entry.TreatmentType == TreatmentType.HOSPITALIZATION);
            if (index > 0)
            {
                PlannedTreatmentState hospitalization = planned[index];
                planned.RemoveAt(index);
                planned.Insert(0, hospitalization);
            }
        }

        public void CancelPlannedHospitalizations()
        {
            // Removes every planned hospitalization; active or finished stays are untouched.
            m_state.m_procedureQueue.m_plannedTreatmentStates.RemoveAll(p => p.m_treatment.Entry.TreatmentType == TreatmentType.HOSPITALIZATION);
        }

        /// <summary>
        /// The stay leaves the active treatments; the symptoms it was given for are treated.
        /// </summary>
        public void AddFinishedHospitalization(GameDBTreatment treatment, float hours)
        {
            // Every active entry for this treatment is removed, and a single finished entry with
            // its hours is added.
            m_state.m_procedureQueue.m_activeTreatmentStates.RemoveAll(t => t.m_treatment == treatment);
            m_state.m_procedureQueue.m_finishedTreatmentStates.Add(new TreatmentState() { m_treatment = treatment, m_hours = hours });
            GetComponent<BehaviorPatient>().m_state.m_medicalCondition.TreatSymptoms(treatment);
        }

        /// <summary>
        /// The treatment becomes active, and the active symptoms it treats stop getting worse.
        /// </summary>
        public void SuppressSymptoms(GameDBTreatment treatment)
        {
            // The treatment is added to the active list only once, however often this is called.
            if (!m_state.m_procedureQueue.m_activeTreatmentStates.Exists(t => t.m_treatment == treatment))
            {
                m_state.m_procedureQueue.m_activeTreatmentStates.Add(new TreatmentState() { m_treatment = treatment });
            }

            foreach (Symptom symptom in GetComponent<BehaviorPatient>().m_state.m_medicalCondition.m_symptoms)
            {
                // Only active symptoms that this treatment treats are suppressed; inactive ones
                // keep their state.
                if (symptom.m_active && MedicalCondition.IsTreatedBy(symptom.m_symptom.Entry, treatment))
                {
                    symptom.m_suppressed = true;
                }
            }
        }

        /// <summary>
        /// The level of the last active hospitalization treatment; NONE without one.
        /// </summary>
        public HospitalizationLevel GetCurrentospitalizationLevel()
        {
            HospitalizationLevel level = HospitalizationLevel.NONE;
            // Every active treatment is scanned, so with several active hospitalizations the last
            // one in the list sets the level.
            foreach (TreatmentState treatmentState in m_state.m_procedureQueue.m_activeTreatmentStates)
            {
                if (treatmentState.m_treatment.Entry.TreatmentType == TreatmentType.HOSPITALIZATION)
                {
                    level = treatmentState.m_treatment.Entry.Procedure.HospitalizationLevel;
                }
            }
            return level;
        }

        /// <summary>
        /// The stay required by a planned or given surgery; null without one.
        /// </summary>
        public GameDBTreatment GetSurgeryHospitalizationTreatment()
        {
            // Planned surgeries are searched first, then active and then finished ones; the first
            // surgery with a hospitalization wins.
            foreach (PlannedTreatmentState plannedTreatmentState in m_state.m_procedureQueue.m_plannedTreatmentStates)
            {
                if (plannedTreatmentState.m_treatment.Entry.TreatmentType == TreatmentType.SURGERY && plannedTreatmentState.m_treatment.Entry.HospitalizationTreatmentRef != null)
                {
                    return plannedTreatmentState.m_treatment.Entry.HospitalizationTreatmentRef.Entry;
                }
            }
            foreach (TreatmentState treatmentState in m_state.m_procedureQueue.m_activeTreatmentStates.Concat(m_state.m_procedureQueue.m_finishedTreatmentStates))
            {
                if (treatmentState.m_treatment.Entry.TreatmentType == TreatmentType.SURGERY && treatmentState.m_treatment.Entry.HospitalizationTreatmentRef != null)
                {
                    return treatmentState.m_treatment.Entry.HospitalizationTreatmentRef.Entry;
                }
            }
            return null;
        }

        /// <summary>
        /// The procedure running on the patient now is a surgery.
        /// </summary>
        public bool IsPatientInSurgery()
        {
            ProcedureScript script = m_state.m_currentProcedureScript.GetEntity();
            // Scripts started without a treatment have a null treatment entry and so never count
            // as surgery.
            return script != null && script.m_stateData.m_treatment.Entry != null && script.m_stateData.m_treatment.Entry.TreatmentType == TreatmentType.SURGERY;
        }

        public bool DidPatientHaveSurgery()
        {
            // Only finished surgeries count; one that is running is reported by
            // IsPatientInSurgery.
            return m_state.m_procedureQueue.m_finishedTreatmentStates.Exists(t => t.m_treatment.Entry.TreatmentType == TreatmentType.SURGERY);
        }

        public bool HasTreatmentForSymptom(GameDBSymptom symptom)
        {
            // Active and finished treatments both count as given; planned ones are checked by
            // HasPlannedTreatmentForSymptom.
            return MedicalCondition.IsGiven(symptom, m_state.m_procedureQueue.m_activeTreatmentStates) || MedicalCondition.IsGiven(symptom, m_state.m_procedureQueue.m_finishedTreatmentStates);
        }

        public bool HasPlannedTreatmentForSymptom(GameDBSymptom symptom)
        {
            // True when any planned treatment treats the symptom, as IsTreatedBy judges.
            return m_state.m_procedureQueue.m_plannedTreatmentStates.Exists(p => MedicalCondition.IsTreatedBy(symptom, p.m_treatment.Entry));
        }

        /// <summary>
        /// At release the treatments still running (medication given in hospital) are done.
        /// </summary>
        public void FinishIntravenousTreatments()
        {
            // The symptoms of every active treatment are treated first, then all active entries
            // move to the finished list and the active list is emptied.
            foreach (TreatmentState treatmentState in m_state.m_procedureQueue.m_activeTreatmentStates)
            {
                GetComponent<BehaviorPatient>().m_state.m_medicalCondition.TreatSymptoms(treatmentState.m_treatment.Entry);
            }
            m_state.m_procedureQueue.m_finishedTreatmentStates.AddRange(m_state.m_procedureQueue.m_activeTreatmentStates);
            m_state.m_procedureQueue.m_activeTreatmentStates.Clear();
            // The collapse check runs only for a patient who collapsed at least once.
            if (GetComponent<BehaviorPatient>().m_state.m_collapseCount > 0)
            {
                GetComponent<HospitalizationComponent>().CheckSurvivedCollapseCount();
            }
        }

        #endregion
    }
}
