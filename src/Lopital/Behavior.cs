using GLib;

namespace Lopital
{
    public class Message
    {
        public Messages m_messageID;
        public float m_amount;

        public Message( Messages messageID )
        {
            m_messageID = messageID;
        }

        public Message( Messages messageID, float amount )
        {
            m_messageID = messageID;
            m_amount = amount;
        }
    }

    /// <summary>
    /// The AI of a character; every character has exactly one.
    /// </summary>
    public abstract class Behavior : GLib.Component
    {
        // seconds between two checks of an employee's workplace and mood modifiers
        public const float EMPLOYEE_CHECK_INTERVAL = 1.0f;

        private float m_employeeCheckTimer;
        private bool m_leaving;

        public Behavior( Entity parent ) : base( parent )
        {
        }

        // an employee's department; a patient's behaviour tells its own
        public virtual Department GetDepartment()
        {
            return GetComponent<EmployeeComponent>().m_state.m_department.GetEntity();
        }

        // off the map: an employee is at home while his shift is off
        public virtual bool IsHidden()
        {
            return GetComponent<EmployeeComponent>().m_state.m_shift != DayTime.Instance.GetShift();
        }

        public override void Update( float deltaTime )
        {
            UpdateEmployee( deltaTime );
        }

        public abstract bool IsBookmarked();

        public virtual void ReceiveMessage( Message message )
        {
        }

        // the room tag of the desks this profession works at
        public virtual string GetWorkspaceRoomTag()
        {
            return null;
        }

        // false while busy, so a new desk does not interrupt the current action
        public virtual bool ShouldMoveToNewWorkspace()
        {
            return true;
        }

        /// <summary>
        /// The part every employee's behaviour shares: a fired employee lets go of his patients,
        /// walks out and leaves the hospital; otherwise the workplace and mood modifiers are
        /// checked every EMPLOYEE_CHECK_INTERVAL seconds and an idle employee walks back to the
        /// workplace.
        /// </summary>
        protected void UpdateEmployee( float deltaTime )
        {
            EmployeeComponent employee = GetComponent<EmployeeComponent>();
            WalkComponent walk = GetComponent<WalkComponent>();

            if( employee.IsFired() )
            {
                if( !m_leaving )
                {
                    m_leaving = true;
                    employee.ResetWorkspace( true );
                    Hospital.Instance.ReleasePatients( m_entity );
                    walk.SetDestination( MapScriptInterface.Instance.GetRandomSpawnPosition(), 0, MovementType.WALKING );
                }
                else if( !walk.IsBusy() )
                {
                    Hospital.Instance.DismissCharacter( m_entity, false );
                }
                return;
            }

            m_employeeCheckTimer += deltaTime;
            if( m_employeeCheckTimer < EMPLOYEE_CHECK_INTERVAL || IsHidden() )
            {
                return;
            }
            m_employeeCheckTimer = 0.0f;

            employee.FindWorkplace();
            employee.CheckChiefNodiagnoseDepartment();
            employee.CheckBossModifiers();
            employee.CheckMoodModifiers( IsBookmarked() );
            employee.CheckRoomSatisfactionBonuses();

            if( ShouldMoveToNewWorkspace() && !walk.IsBusy() && employee.m_state.m_workPlacePosition != Vector2i.ZERO_VECTOR
                && ( walk.GetCurrentTile() != employee.m_state.m_workPlacePosition || walk.GetFloorIndex() != employee.m_state.m_workPlaceFloorIndex ) )
            {
                walk.SetDestination( employee.m_state.m_workPlacePosition, employee.m_state.m_workPlaceFloorIndex, MovementType.WALKING );
            }
        }
    }
}
