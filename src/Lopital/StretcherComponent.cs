using GLib;

namespace Lopital
{
    public class StretcherComponentStateData
    {
        public StretcherComponentState m_stretcherState;
        public StretcherUse m_stretcherUse;
        public EntityIDPointer<Entity> m_movingCharacter;
    }

    /// <summary>
    /// Carries a lying patient to a bed or a transport point. The patient is moved at the
    /// requested pace and laid on the target; with WAIT_WITH_PATIENT_RETURN_STRETCHER the
    /// transport then waits with the patient until the moving character is released.
    /// </summary>
    public class StretcherComponent : GLib.Component
    {
        public StretcherComponentStateData m_state;

        public StretcherComponent( Entity parent ) : base( parent )
        {
            m_state = new StretcherComponentStateData();
        }

        public StretcherComponent( Entity parent, StretcherComponentStateData state ) : base( parent )
        {
            m_state = state;
        }

        public override object GetPersistentData()
        {
            return m_state;
        }

        public override void Update( float deltaTime )
        {
            if( m_state.m_stretcherState == StretcherComponentState.MovingToBed && !m_entity.GetComponent<WalkComponent>().IsBusy() )
            {
                m_state.m_stretcherState = m_state.m_stretcherUse == StretcherUse.WAIT_WITH_PATIENT_RETURN_STRETCHER ? StretcherComponentState.WaitingOnStretcher : StretcherComponentState.Idle;
            }
        }

        // false when there is no target to carry the patient to
        public bool SetDestination( TileObject target, LyingState lyingState, StretcherUse stretcherUse, BedReservation bedReservation, TileObject stretcher, MovementType movementType )
        {
            if( target == null )
            {
                return false;
            }

            m_state.m_stretcherUse = stretcherUse;
            m_state.m_stretcherState = StretcherComponentState.MovingToBed;
            m_entity.GetComponent<WalkComponent>().GoSit( target, movementType );
            return true;
        }

        public bool IsIdle()
        {
            return m_state.m_stretcherState == StretcherComponentState.Idle;
        }

        public bool IsWaitingWithPatient()
        {
            return m_state.m_stretcherState == StretcherComponentState.WaitingOnStretcher;
        }

        public void ReleaseMovingCharacter()
        {
            m_state.m_movingCharacter = null;
            m_state.m_stretcherState = StretcherComponentState.Idle;
        }
    }
}
