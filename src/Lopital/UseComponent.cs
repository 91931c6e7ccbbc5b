/*
 * Runs a character's use of a TileObject. ReserveObject marks the object's User and stores it,
 * Activate switches to USING and resets the timer, and Update ends a SINGLE_USE once USE_TIME
 * seconds have passed. Only SINGLE_USE is ended by this component; in any other mode the state
 * stays USING and IsBusy stays true.
 */
using GLib;

namespace Lopital
{
    public class UseComponentStateData
    {
        public UseComponentState m_useState;
        public UseComponentMode m_mode;
        public EntityIDPointer<TileObject> m_object;
        public float m_timeInState;
    }

    /// <summary>
    /// A patient's use of an object (e.g. taking a ticket at the queue machine). The object is
    /// reserved first; a single use takes USE_TIME seconds and frees the object.
    /// </summary>
    public class UseComponent : GLib.Component
    {
        public const float USE_TIME = 2.0f;

        public UseComponentStateData m_state;

        public UseComponent( Entity parent ) : base( parent )
        {
            m_state = new UseComponentStateData();
        }

        public UseComponent( Entity parent, UseComponentStateData state ) : base( parent )
        {
            m_state = state;
        }

        public override object GetPersistentData()
        {
            return m_state;
        }

        public override void Update( float deltaTime )
        {
            if( m_state.m_useState == UseComponentState.USING && m_state.m_mode == UseComponentMode.SINGLE_USE )
            {
                m_state.m_timeInState += deltaTime;
                // Time builds up across frames: with 0.5 s frames, the use ends on the fourth
                // update.
                if( m_state.m_timeInState >= USE_TIME )
                {
                    TileObject usedObject = m_state.m_object.GetEntity();
                    // The object is freed only if this entity is still its user, so a later
                    // claimant keeps it.
                    if( usedObject != null && usedObject.User == m_entity )
                    {
                        usedObject.User = null;
                    }
                    m_state.m_object = null;
                    m_state.m_useState = UseComponentState.IDLE;
                }
            }
        }

        /// <summary>
        /// usedObject is dereferenced, so it must not be null; Update relies on the stored m_object
        /// to free the object again.
        /// </summary>
        public void ReserveObject( TileObject usedObject )
        {
            usedObject.User = m_entity;
            m_state.m_object = usedObject;
        }

        public void Activate( UseComponentMode mode )
        {
            m_state.m_mode = mode;
            m_state.m_useState = UseComponentState.USING;
            // The timer restarts at every activation, so calling Activate again during a use
            // lengthens it.
            m_state.m_timeInState = 0.0f;
        }

        public bool IsBusy()
        {
            return m_state.m_useState != UseComponentState.IDLE;
        }
    }
}
