using GLib;

namespace Lopital
{
    public class LabProcedureStateData
    {
        public LabProcedureState m_labProcedureState;
        public float m_timeInState;
        /// <summary>
        /// The sampling examination; its LabTestingExaminationRef is the test run on the sample.
        /// </summary>
        public GameDBPointer<GameDBExamination> m_examination;
        /// <summary>
        /// Null until the sample is delivered to a stat lab.
        /// </summary>
        public EntityIDPointer<Room> m_statLab;
        public EntityIDPointer<Entity> m_patient;
    }

    /// <summary>
    /// A patient's sample on its way: carried to a stat lab, tested there for the testing
    /// examination's duration, and its results collected by the patient.
    /// </summary>
    public class LabProcedure : Entity
    {
        public LabProcedureStateData m_state;

        public LabProcedure(LabProcedureStateData state) : base("LabProcedure", (uint)LopitalTypes.LabProcedure)
        {
            m_state = state;
        }

        public override object GetPersistentData()
        {
            return m_state;
        }

        public void SwitchState(LabProcedureState state)
        {
            m_state.m_labProcedureState = state;
            m_state.m_timeInState = 0f;
        }

        public override void Update(float deltaTime)
        {
            m_state.m_timeInState += deltaTime;

            if (m_state.m_labProcedureState == LabProcedureState.DeliveredToStatLab &&
                m_state.m_timeInState >= DayTime.Instance.IngameTimeHoursToRealTimeSeconds(m_state.m_examination.Entry.LabTestingExaminationRef.Entry.Procedure.DurationHours))
            {
                SwitchState(LabProcedureState.ResultsReady);
            }
        }
    }
}
