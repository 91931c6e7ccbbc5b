/*
 * Paramedic behaviour reduced to its saved state. BehaviorParamedicStateData carries the paramedic
 * state and bookmark flag; it is created empty or taken from loaded data, returned for saving and
 * read for bookmarking.
 */
using GLib;

namespace Lopital
{
    public class BehaviorParamedicStateData
    {
        public ParamedicState m_paramedicState;
        public bool m_bookmarked;
    }

    public class BehaviorParamedic : Behavior
    {
        public BehaviorParamedicStateData m_state;

        public BehaviorParamedic( Entity parent ) : base( parent )
        {
            m_state = new BehaviorParamedicStateData();
        }

        public BehaviorParamedic( Entity parent, BehaviorParamedicStateData state ) : base( parent )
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
    }
}
