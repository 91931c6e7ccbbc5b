/*
 * Janitor behaviour that only carries a saved state object. The one-argument constructor creates a
 * fresh object and the other takes loaded data; the same object is returned for saving and
 * supplies the bookmark flag.
 */
using GLib;

namespace Lopital
{
    public class BehaviorJanitor : Behavior
    {
        public BehaviorJanitorStateData m_state;

        public BehaviorJanitor( Entity parent ) : base( parent )
        {
            m_state = new BehaviorJanitorStateData();
        }

        public BehaviorJanitor( Entity parent, BehaviorJanitorStateData state ) : base( parent )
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
            return "janitor_workspace";
        }
    }
}
