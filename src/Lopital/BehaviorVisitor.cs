/*
 * Drives a patient's visitor along one fixed exit path: Finish marks the shared state finished and
 * sends the walker to a random spawn position, and each later Update dismisses the character once
 * the walk component is no longer busy. The state object is what gets saved and handed back to the
 * second constructor, so the finished and bookmark flags survive a reload.
 */
using GLib;

namespace Lopital
{
    public class BehaviorVisitorStateData
    {
        public bool m_finished;
        public bool m_bookmarked;
    }

    /// <summary>
    /// A patient's visitor; once finished, the visitor walks out and leaves the hospital.
    /// </summary>
    public class BehaviorVisitor : Behavior
    {
        public BehaviorVisitorStateData m_state;

        public BehaviorVisitor( Entity parent ) : base( parent )
        {
            m_state = new BehaviorVisitorStateData();
        }

        /// <summary>
        /// Keeps the given state object itself, so later flag changes write into that object.
        /// </summary>
        public BehaviorVisitor( Entity parent, BehaviorVisitorStateData state ) : base( parent )
        {
            m_state = state;
        }

        public override object GetPersistentData()
        {
            return m_state;
        }

        public override void Update( float deltaTime )
        {
            if( m_state.m_finished && !GetComponent<WalkComponent>().IsBusy() )
            {
                Hospital.Instance.DismissCharacter( m_entity, false );
            }
        }

        public override Department GetDepartment()
        {
            return null;
        }

        public override bool IsHidden()
        {
            return false;
        }

        public override bool IsBookmarked()
        {
            return m_state.m_bookmarked;
        }

        public void Finish()
        {
            m_state.m_finished = true;
            GetComponent<WalkComponent>().SetDestination( MapScriptInterface.Instance.GetRandomSpawnPosition(), 0, MovementType.WALKING );
        }
    }
}
