/*
 * Stores an ambulance's state as public fields with no logic: ID pointers to a paramedic, a
 * patient and an ambulance object, plus position, orientation, timers and counters.
 */
namespace Lopital
{
	using GLib;

	public class AmbulancePersistentData
	{
		public EntityIDPointer<Entity> m_paramedic;
		public EntityIDPointer<Entity> m_patient;
		public EntityIDPointer<CompositeObject> m_ambulanceObject;
		public Vector2i m_parkingPosition;
		public Vector2f m_position;
		public Direction m_orientation;
		public AmbulanceState m_state;
		public float m_speed;
		public float m_missionTime;
		public float m_timeInState;
		public bool m_external;
		public bool m_stopped;
		public int m_callCount;
		public int m_maintenanceCost;
	}
}
