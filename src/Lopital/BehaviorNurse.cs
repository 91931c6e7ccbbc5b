using GLib;

namespace Lopital
{
    public class BehaviorNurseStateData
    {
        public NurseState m_nurseState;
        public EntityIDPointer<Entity> m_currentPatient;
        public bool m_bookmarked;
    }

    public class BehaviorNurse : Behavior
    {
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
    }
}
