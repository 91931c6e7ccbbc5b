/*
 * Lab specialist behaviour built around a saved state record that holds the work state, the
 * patient being served and the bookmark flag. Patients read and clear CurrentPatient to claim and
 * release the specialist.
 */
using GLib;

namespace Lopital
{
    public class BehaviorLabSpecialistStateData
    {
        public LabSpecialistState m_labSpecialistState;
        /// <summary>
        /// Assigning an Entity through CurrentPatient stores it here, so the pointer type must
        /// accept an implicit conversion from Entity.
        /// </summary>
        public EntityIDPointer<Entity> m_currentPatient;
        public bool m_bookmarked;
    }

    public class BehaviorLabSpecialist : Behavior
    {
        public BehaviorLabSpecialistStateData m_state;

        public BehaviorLabSpecialist( Entity parent ) : base( parent )
        {
            m_state = new BehaviorLabSpecialistStateData();
        }

        public BehaviorLabSpecialist( Entity parent, BehaviorLabSpecialistStateData state ) : base( parent )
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
            return "lab_specialist_workspace";
        }

        public override bool ShouldMoveToNewWorkspace()
        {
            // Passing null means a specialist may move only when idle and serving nobody.
            return IsFree( null );
        }

        // idle, and busy with nobody or only with the given patient
        public bool IsFree( Entity patient )
        {
            // An idle specialist counts as free for patient p when her current patient is nobody
            // or p itself. IsFree(null) is therefore true only while no patient is held.
            return m_state.m_labSpecialistState == LabSpecialistState.Idle && ( CurrentPatient == null || CurrentPatient == patient );
        }

        // standing at the workplace, not on the way to it
        public bool IsAtWorkplace( EmployeeComponent employee )
        {
            WalkComponent walk = GetComponent<WalkComponent>();
            // All three must hold: the walk has ended, and both the tile and the floor equal the
            // employee's stored workplace.
            return !walk.IsBusy() && walk.GetCurrentTile() == employee.m_state.m_workPlacePosition && walk.GetFloorIndex() == employee.m_state.m_workPlaceFloorIndex;
        }
    }
}
