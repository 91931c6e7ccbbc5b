using GLib;

namespace Lopital
{
    public class BehaviorNurseStateData
    {
        public NurseState m_nurseState;
        public EntityIDPointer<Entity> m_currentPatient;
        public bool m_bookmarked;
        public Vector2i m_reservedTile;
        public float m_timeInState;
    }

    public class BehaviorNurse : Behavior
    {
        // game hours a nurse stays at a bed to serve a meal or medicine or to check on the patient
        public const float PATIENT_CARE_HOURS = 0.1f;

        public BehaviorNurseStateData m_state;

        public BehaviorNurse( Entity parent ) : base( parent )
        {
            m_state = new BehaviorNurseStateData();
        }

        public BehaviorNurse( Entity parent, BehaviorNurseStateData state ) : base( parent )
        {
            m_state = state;
        }

        public override object GetPersistentData()
        {
            return m_state;
        }

        public override bool IsBookmarked()
        {
            return m_state.m_bookmarked;
        }

        public override string GetWorkspaceRoomTag()
        {
            return "nurse_workspace";
        }

        public override bool ShouldMoveToNewWorkspace()
        {
            return IsFree();
        }

        public override void ReceiveMessage( Message message )
        {
            if( message.m_messageID == Messages.NURSE_FINISHED_PROCEDURE )
            {
                m_state.m_currentPatient = null;
                m_state.m_nurseState = NurseState.Idle;
            }
        }

        public bool IsFree()
        {
            return m_state.m_nurseState == NurseState.Idle && m_state.m_currentPatient.GetEntity() == null;
        }

        /// <summary>
        /// A nurse on shift at a nurses' station serves the department's hospitalized patients in
        /// bed: their meal in each meal window, their medicine in each pill window, and a check-up
        /// whenever the patient's check-up interval has passed. She holds the patient (m_nurse and
        /// the override state) while she walks to the bed and stays there, sets the flag when done,
        /// then goes on to the next patient or back to her workplace.
        /// </summary>
        public override void Update( float deltaTime )
        {
            base.Update( deltaTime );
            m_state.m_timeInState += deltaTime;

            EmployeeComponent employee = GetComponent<EmployeeComponent>();
            WalkComponent walk = GetComponent<WalkComponent>();

            switch( m_state.m_nurseState )
            {
                case NurseState.Idle:
                    if( IsFree() && !walk.IsBusy() && !employee.IsFired() && !IsHidden() && employee.m_state.m_homeRoom.GetEntity() != null
                        && employee.m_state.m_homeRoom.GetEntity().m_roomPersistentData.m_roomType == Database.Instance.GetEntry<GameDBRoomType>( "ROOM_TYPE_NURSES_STATION" ) )
                    {
                        GoToNextPatient();
                    }
                    break;
                case NurseState.GoingToWorkplace:
                    if( !walk.IsBusy() || employee.IsFired() || IsHidden() )
                    {
                        SwitchState( NurseState.Idle );
                    }
                    break;
                case NurseState.DeliveringFood:
                case NurseState.DeliveringMedicine:
                case NurseState.PatientCheckUp:
                    UpdateStateCare( employee, walk );
                    break;
            }
        }

        private void SwitchState( NurseState state )
        {
            m_state.m_nurseState = state;
            m_state.m_timeInState = 0.0f;
        }

        // the first patient of the department waiting for her care; false when there is none
        private bool GoToNextPatient()
        {
            foreach( EntityIDPointer<Entity> patient in GetDepartment().m_departmentPersistentData.m_patients )
            {
                NurseState care = GetCareNeeded( patient.GetEntity() );
                if( care != NurseState.Idle )
                {
                    StartCare( patient.GetEntity(), care );
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// What a hospitalized patient, not with another nurse, waits for now: DeliveringFood (the
        /// meal goes on the bed's tray, eaten when the patient is back in bed), or, only while the
        /// patient rests in bed, DeliveringMedicine or PatientCheckUp; Idle for nothing. ICU and
        /// trauma patients have no needs, so they get no meals.
        /// </summary>
        private NurseState GetCareNeeded( Entity patient )
        {
            HospitalizationComponent hospitalization = patient == null ? null : patient.GetComponent<HospitalizationComponent>();
            if( hospitalization == null || !hospitalization.IsHospitalized() || hospitalization.m_state.m_bed.GetEntity() == null
                || patient.GetComponent<BehaviorPatient>().m_state.m_nurse.GetEntity() != null )
            {
                return NurseState.Idle;
            }

            GameDBTreatment treatment = hospitalization.GetHospitalizationTreatment();
            if( !hospitalization.m_state.m_lunchReady && treatment != Database.Instance.GetEntry<GameDBTreatment>( "TRT_HOSPITALIZATION_ICU" )
                && treatment != Database.Instance.GetEntry<GameDBTreatment>( "TRT_HOSPITALIZATION_TRAUMA" )
                && IsScheduled( "SCHEDULE_HOSPITALIZED_PATIENTS_BREAKFAST", "SCHEDULE_HOSPITALIZED_PATIENTS_LUNCH", "SCHEDULE_HOSPITALIZED_PATIENTS_DINNER" ) )
            {
                return NurseState.DeliveringFood;
            }
            if( !hospitalization.IsFree() )
            {
                return NurseState.Idle;
            }
            if( !hospitalization.m_state.m_medicineReceived && IsScheduled( "SCHEDULE_PATIENTS_PILLS_MORNING", "SCHEDULE_PATIENTS_PILLS_EVENING" ) )
            {
                return NurseState.DeliveringMedicine;
            }
            if( DayTime.Instance.RealTimeSecondsToIngameTimeHours( hospitalization.m_state.m_checkUpTime ) > hospitalization.CheckUpTime() )
            {
                return NurseState.PatientCheckUp;
            }
            return NurseState.Idle;
        }

        // the time of day is in one of the schedules
        private static bool IsScheduled( params string[] scheduleIDs )
        {
            float hours = DayTime.Instance.GetDayTimeHours();
            foreach( string scheduleID in scheduleIDs )
            {
                GameDBSchedule schedule = Database.Instance.GetEntry<GameDBSchedule>( scheduleID );
                if( hours >= schedule.StartTime && hours < schedule.EndTime )
                {
                    return true;
                }
            }
            return false;
        }

        // holds the patient and walks to a free tile beside the bed, kept for her while she is there
        private void StartCare( Entity patient, NurseState care )
        {
            HospitalizationComponent hospitalization = patient.GetComponent<HospitalizationComponent>();
            TileObject bed = hospitalization.m_state.m_bed.GetEntity();

            m_state.m_currentPatient = patient;
            patient.GetComponent<BehaviorPatient>().m_state.m_nurse = m_entity;
            if( care == NurseState.DeliveringMedicine )
            {
                hospitalization.SwitchState( HospitalizationState.OverridenByMedicine );
            }
            else if( care == NurseState.PatientCheckUp )
            {
                hospitalization.SwitchState( HospitalizationState.OverridenByNurseCheckUp );
            }

            m_state.m_reservedTile = MapScriptInterface.Instance.FindClosestTileToCollapseOn( bed.GetDefaultUseTile(), bed.GetFloorIndex() );
            MapScriptInterface.Instance.ReserveTile( m_state.m_reservedTile, m_entity, bed.GetFloorIndex() );
            GetComponent<WalkComponent>().SetDestination( m_state.m_reservedTile, bed.GetFloorIndex(), MovementType.WALKING );
            SwitchState( care );
        }

        /// <summary>
        /// At the bed for PATIENT_CARE_HOURS: the meal is ready (on the bed's food tray), the
        /// medicine received or the check-up done. A patient who left the bed or the hospital, a
        /// nurse fired or off shift, ends the care undone.
        /// </summary>
        private void UpdateStateCare( EmployeeComponent employee, WalkComponent walk )
        {
            Entity patient = m_state.m_currentPatient.GetEntity();
            HospitalizationComponent hospitalization = patient == null ? null : patient.GetComponent<HospitalizationComponent>();
            HospitalizationState heldState = m_state.m_nurseState == NurseState.DeliveringMedicine ? HospitalizationState.OverridenByMedicine : HospitalizationState.OverridenByNurseCheckUp;
            if( hospitalization == null || !hospitalization.IsHospitalized() || hospitalization.m_state.m_bed.GetEntity() == null || employee.IsFired() || IsHidden()
                || ( m_state.m_nurseState != NurseState.DeliveringFood && hospitalization.m_state.m_hospitalizationState != heldState ) )
            {
                FinishCare();
                return;
            }

            if( walk.IsBusy() )
            {
                m_state.m_timeInState = 0.0f;
                return;
            }
            if( m_state.m_timeInState < DayTime.Instance.IngameTimeHoursToRealTimeSeconds( PATIENT_CARE_HOURS ) )
            {
                return;
            }

            if( m_state.m_nurseState == NurseState.DeliveringFood )
            {
                hospitalization.m_state.m_lunchReady = true;
                TileObject foodTray = hospitalization.m_state.m_bed.GetEntity().GetConnectedSlotObject( 0 );
                if( foodTray != null )
                {
                    foodTray.GetComponent<AnimatedObjectComponent>().ForceFrame( 1 );
                }
            }
            else if( m_state.m_nurseState == NurseState.DeliveringMedicine )
            {
                hospitalization.m_state.m_medicineReceived = true;
            }
            else
            {
                hospitalization.m_state.m_checkUpTime = 0.0f;
            }

            FinishCare();
            if( !GoToNextPatient() )
            {
                walk.SetDestination( employee.m_state.m_workPlacePosition, employee.m_state.m_workPlaceFloorIndex, MovementType.WALKING );
                SwitchState( NurseState.GoingToWorkplace );
            }
        }

        /// <summary>
        /// Lets the patient go back to rest, frees the tile and leaves the nurse idle. After the
        /// evening medicine a patient not on trauma care goes straight back to sleep, where InBed
        /// would send him at night, so that InBed's night reset of the flags does not undo it.
        /// </summary>
        private void FinishCare()
        {
            Entity patient = m_state.m_currentPatient.GetEntity();
            if( patient != null )
            {
                BehaviorPatient behaviorPatient = patient.GetComponent<BehaviorPatient>();
                HospitalizationComponent hospitalization = patient.GetComponent<HospitalizationComponent>();
                if( behaviorPatient.m_state.m_nurse == m_entity )
                {
                    behaviorPatient.m_state.m_nurse = null;
                }
                if( hospitalization.m_state.m_hospitalizationState == HospitalizationState.OverridenByMedicine && !DayTime.Instance.IsOpenForStaff()
                    && hospitalization.GetHospitalizationTreatment() != Database.Instance.GetEntry<GameDBTreatment>( "TRT_HOSPITALIZATION_TRAUMA" ) )
                {
                    hospitalization.SwitchState( HospitalizationState.Sleeping );
                }
                else if( hospitalization.m_state.m_hospitalizationState == HospitalizationState.OverridenByMedicine || hospitalization.m_state.m_hospitalizationState == HospitalizationState.OverridenByNurseCheckUp )
                {
                    hospitalization.SwitchState( HospitalizationState.InBed );
                }
            }

            m_state.m_currentPatient = null;
            if( m_state.m_reservedTile != Vector2i.ZERO_VECTOR )
            {
                MapScriptInterface.Instance.FreeTile( m_state.m_reservedTile, GetComponent<WalkComponent>().GetFloorIndex() );
                m_state.m_reservedTile = Vector2i.ZERO_VECTOR;
            }
            SwitchState( NurseState.Idle );
        }
    }
}
