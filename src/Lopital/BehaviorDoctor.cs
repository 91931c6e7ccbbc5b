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
    }

    public class BehaviorDoctor : Behavior
    {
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
