/*
 * Moves a character over a grid by whole tiles and seats it when it arrives. SetDestination or
 * GoSit sets the target tile and floor and stands the character up first. Update then advances it
 * one tile per step time, claims the pending seat on arrival, and copies the position to the
 * GridComponent. The floor index changes at once, and only the tile position is stepped.
 */
using GLib;

namespace Lopital
{
    public class WalkComponentStateData
    {
        public WalkState m_walkState;
        public Vector2i m_currentPosition;
        public int m_floorIndex;
        public Vector2i m_destination;
        public MovementType m_movementType;
        public float m_stepTime;
        public EntityIDPointer<TileObject> m_objectSittingOn;
        public EntityIDPointer<TileObject> m_objectToSitOn;
    }

    /// <summary>
    /// Moves a character tile by tile (diagonal steps allowed) straight to its destination, and
    /// seats it on a chair or bed. A floor change happens at the start of the walk.
    /// </summary>
    public class WalkComponent : GLib.Component
    {
        // tiles per second
        public const float WALKING_SPEED = 2.0f;
        /// <summary>
        /// A step lasts 1 / speed: 0.5 s when walking and 0.25 s when running.
        /// </summary>
        public const float RUNNING_SPEED = 4.0f;

        public WalkComponentStateData m_state;

        public WalkComponent( Entity parent ) : base( parent )
        {
            m_state = new WalkComponentStateData();
        }

        public WalkComponent( Entity parent, WalkComponentStateData state ) : base( parent )
        {
            m_state = state;
        }

        public int Floor
        {
            get { return m_state.m_floorIndex; }
        }

        public override object GetPersistentData()
        {
            return m_state;
        }

        public override void Update( float deltaTime )
        {
            if( m_state.m_walkState == WalkState.Walking )
            {
                m_state.m_stepTime += deltaTime;
                float stepDuration = 1.0f / ( m_state.m_movementType == MovementType.RUNNING ? RUNNING_SPEED : WALKING_SPEED );
                // The loop lets a long frame take several steps: walking with deltaTime 1.1 gives
                // two steps and leaves 0.1 s. Time left at arrival stays stored until the next
                // SetDestination resets it.
                while( m_state.m_stepTime >= stepDuration && m_state.m_currentPosition != m_state.m_destination )
                {
                    m_state.m_stepTime -= stepDuration;
                    // Sign on each axis moves diagonally while both coordinates differ and
                    // straight after: from (0,0) to (3,1) the steps are (1,1), (2,1), (3,1).
                    Vector2i step = new Vector2i( System.Math.Sign( m_state.m_destination.m_x - m_state.m_currentPosition.m_x ), System.Math.Sign( m_state.m_destination.m_y - m_state.m_currentPosition.m_y ) );
                    m_state.m_currentPosition = m_state.m_currentPosition + step;
                }

                // A destination equal to the current tile counts as reached on the next update,
                // without a step; the seat is claimed without checking its current User.
                if( m_state.m_currentPosition == m_state.m_destination )
                {
                    TileObject seat = m_state.m_objectToSitOn.GetEntity();
                    m_state.m_objectToSitOn = null;
                    if( seat != null )
                    {
                        seat.User = m_entity;
                        m_state.m_objectSittingOn = seat;
                    }
                    m_state.m_walkState = WalkState.Idle;
                }
            }

            // This runs in every state, not just while walking, so the grid always mirrors the
            // stored position.
            GridComponent grid = m_entity.GetComponent<GridComponent>();
            if( grid != null )
            {
                grid.SetGridPosition( m_state.m_currentPosition );
            }
        }

        public Vector2i GetCurrentTile()
        {
            return m_state.m_currentPosition;
        }

        public Vector2i GetDestinationTile()
        {
            // While idle, the stored destination may be stale, so the current tile is reported.
            return IsBusy() ? m_state.m_destination : m_state.m_currentPosition;
        }

        public int GetFloorIndex()
        {
            return m_state.m_floorIndex;
        }

        public void SetDestination( Vector2i tile, int floorIndex, MovementType movementType )
        {
            // Standing up first frees the current seat, and the pending seat is cleared, so a
            // plain move never sits down; GoSit must therefore set its seat after this call.
            GetReadyToLeaveBed();
            m_state.m_objectToSitOn = null;
            m_state.m_destination = tile;
            m_state.m_floorIndex = floorIndex;
            m_state.m_movementType = movementType;
            m_state.m_stepTime = 0.0f;
            m_state.m_walkState = WalkState.Walking;
        }

        public bool IsBusy()
        {
            return m_state.m_walkState != WalkState.Idle;
        }

        // walks to the seat's use tile and sits (or lies) on it
        public void GoSit( TileObject seat, MovementType movementType = MovementType.WALKING )
        {
            SetDestination( seat.GetDefaultUseTile(), seat.GetFloorIndex(), movementType );
            m_state.m_objectToSitOn = seat;
        }

        public bool IsSitting()
        {
            // The pointer is resolved, so a seat whose entity is gone counts as not sitting.
            return m_state.m_objectSittingOn.GetEntity() != null;
        }

        public bool IsSittingOn( TileObject seat )
        {
            return seat != null && m_state.m_objectSittingOn == seat;
        }

        // stands up and frees the seat or bed
        public void GetReadyToLeaveBed()
        {
            TileObject seat = m_state.m_objectSittingOn.GetEntity();
            // The seat is freed only if this character is still its user, so someone who took it
            // since keeps it.
            if( seat != null && seat.User == m_entity )
            {
                seat.User = null;
            }
            m_state.m_objectSittingOn = null;
        }
    }
}
