using GLib;

namespace Lopital
{
    public class DoctorStatistics
    {
        public int m_treated;
        public int m_untreated;
    }

    public class BehaviorDoctorStateData
    {
        public DoctorState m_doctorState;
        public EntityIDPointer<Entity> m_currentPatient;
        public bool m_controlled;
        public bool m_bookmarked;
        public DoctorStatistics m_todaysStatistics = new DoctorStatistics();
        public DoctorStatistics m_allTimeStatisics = new DoctorStatistics();
        public float m_patientScoreSum;
        public int m_patientScoreCount;
        public EntityIDPointer<Entity> m_roundsPatient;
        public Vector2i m_reservedTile;
        public float m_timeInState;
    }

    public class BehaviorDoctor : Behavior
    {
        // game hours a doctor stays at a patient's bed on rounds
        public const float ROUNDS_VISIT_HOURS = 0.25f;

        public BehaviorDoctorStateData m_state;

        public BehaviorDoctor( Entity parent ) : base( parent )
        {
            m_state = new BehaviorDoctorStateData();
        }

        public BehaviorDoctor( Entity parent, BehaviorDoctorStateData state ) : base( parent )
        {
            m_state = state;
        }

        public Entity CurrentPatient
        {
            get { return m_state.m_currentPatient.GetEntity(); }
            set { m_state.m_currentPatient = value; }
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
            return "doctor_workspace";
        }

        public override bool ShouldMoveToNewWorkspace()
        {
            return IsFree();
        }

        public override void ReceiveMessage( Message message )
        {
            if( message.m_messageID == Messages.PATIENT_RELEASED )
            {
                CurrentPatient = null;
            }
        }

        // idle, and busy with nobody or only with the given patient
        public bool IsFree( Entity patient = null )
        {
            return m_state.m_doctorState == DoctorState.Idle && ( CurrentPatient == null || CurrentPatient == patient );
        }

        /// <summary>
        /// During the day a free doctor on shift does rounds: one by one he sees each hospitalized
        /// patient in bed whose doctor he is and who has not had rounds today, holding the patient
        /// (OverridenByDoctorsRounds) while he walks to the bed and stays there, and marks the
        /// rounds finished. Idle again, he walks back to his workplace.
        /// </summary>
        public override void Update( float deltaTime )
        {
            base.Update( deltaTime );
            m_state.m_timeInState += deltaTime;

            if( m_state.m_doctorState == DoctorState.DoctorsRounds )
            {
                UpdateStateDoctorsRounds();
            }
            else if( IsFree() && !GetComponent<WalkComponent>().IsBusy() && !GetComponent<EmployeeComponent>().IsFired() && !IsHidden() && DayTime.Instance.IsOpenForStaff() )
            {
                GoToNextPatientOnRounds();
            }
        }

        private void GoToNextPatientOnRounds()
        {
            foreach( EntityIDPointer<Entity> pointer in GetDepartment().m_departmentPersistentData.m_patients )
            {
                Entity patient = pointer.GetEntity();
                HospitalizationComponent hospitalization = patient == null ? null : patient.GetComponent<HospitalizationComponent>();
                if( hospitalization != null && hospitalization.IsHospitalized() && hospitalization.m_state.m_bed.GetEntity() != null && hospitalization.IsFree()
                    && !hospitalization.m_state.m_finishedDoctorsRounds && patient.GetComponent<BehaviorPatient>().m_state.m_doctor == m_entity )
                {
                    TileObject bed = hospitalization.m_state.m_bed.GetEntity();
                    m_state.m_roundsPatient = patient;
                    hospitalization.SwitchState( HospitalizationState.OverridenByDoctorsRounds );
                    m_state.m_reservedTile = MapScriptInterface.Instance.FindClosestTileToCollapseOn( bed.GetDefaultUseTile(), bed.GetFloorIndex() );
                    MapScriptInterface.Instance.ReserveTile( m_state.m_reservedTile, m_entity, bed.GetFloorIndex() );
                    GetComponent<WalkComponent>().SetDestination( m_state.m_reservedTile, bed.GetFloorIndex(), MovementType.WALKING );
                    m_state.m_doctorState = DoctorState.DoctorsRounds;
                    m_state.m_timeInState = 0.0f;
                    return;
                }
            }
        }

        /// <summary>
        /// At the bed for ROUNDS_VISIT_HOURS, then the patient's rounds are finished; a patient
        /// taken out of the rounds, or a doctor fired or off shift, ends the visit undone.
        /// </summary>
        private void UpdateStateDoctorsRounds()
        {
            Entity patient = m_state.m_roundsPatient.GetEntity();
            HospitalizationComponent hospitalization = patient == null ? null : patient.GetComponent<HospitalizationComponent>();
            bool held = hospitalization != null && hospitalization.m_state.m_hospitalizationState == HospitalizationState.OverridenByDoctorsRounds;
            if( held && !GetComponent<EmployeeComponent>().IsFired() && !IsHidden() )
            {
                if( GetComponent<WalkComponent>().IsBusy() )
                {
                    m_state.m_timeInState = 0.0f;
                    return;
                }
                if( m_state.m_timeInState < DayTime.Instance.IngameTimeHoursToRealTimeSeconds( ROUNDS_VISIT_HOURS ) )
                {
                    return;
                }
                hospitalization.m_state.m_finishedDoctorsRounds = true;
            }

            if( held )
            {
                hospitalization.SwitchState( HospitalizationState.InBed );
            }
            m_state.m_roundsPatient = null;
            MapScriptInterface.Instance.FreeTile( m_state.m_reservedTile, GetComponent<WalkComponent>().GetFloorIndex() );
            m_state.m_reservedTile = Vector2i.ZERO_VECTOR;
            m_state.m_doctorState = DoctorState.Idle;
        }

        /// <summary>
        /// Records how one patient fared: satisfaction less discomfort, 20 off for each collapse
        /// and each wrong diagnosis, 0 for a death; 0 to 100.
        /// </summary>
        public void AddPatientScore( float satisfaction, float discomfort, int collapses, int wrongDiagnoses, bool died )
        {
            float score = died ? 0.0f : System.Math.Clamp( satisfaction - discomfort - 20.0f * ( collapses + wrongDiagnoses ), 0.0f, 100.0f );
            m_state.m_patientScoreSum += score;
            m_state.m_patientScoreCount++;
        }

        // 0 until a patient has been scored
        public float GetAveragePatientScore()
        {
            return m_state.m_patientScoreCount > 0 ? m_state.m_patientScoreSum / m_state.m_patientScoreCount : 0.0f;
        }
    }
}
