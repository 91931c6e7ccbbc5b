using GLib;

namespace Lopital
{
    /// <summary>
    /// Base class for all global scripts. The idea is to add entity of this class to 'Floor.m_oEntities' and then wait for it to gain acces to the 'Floor'
    /// </summary>
    public class GlobalScript : Entity
    {
        // parameters
        public GlobalScriptPersistentData m_stateData;

        /// <summary>
        /// Every script shares the entity name passed here; the concrete type is told apart by
        /// m_scriptName.
        /// </summary>
        public GlobalScript() : base("EventScript")
        {
            m_stateData = new GlobalScriptPersistentData();
            // store the derived class name so we could recreate it while loading
            m_stateData.m_scriptName = GetType().Name;
        }
        
        /// <summary>
        /// The whole state object is what gets saved, so any state the script needs after loading
        /// must live in m_stateData.
        /// </summary>
        public override object GetPersistentData()
        {
            return m_stateData;
        }

        /// <summary>
        /// Gets called every frame as long as this script exists (only during level scenes)
        /// </summary>
        /// <param name="deltaTime">Time since last frame</param>
        public virtual void ScriptUpdate(float deltaTime)
        {
        }

        public virtual void Activate()
        {
        }

        public float GetParam(int index)
        {
            // No bounds check; the index must lie inside m_params.
            return m_stateData.m_params[index];
        }

        public void SetParam(int index, float value)
        {
            m_stateData.m_params[index] = value;
        }

        public virtual bool IsIdle()
        {
            return true;
        }

        /// <summary>
        /// Prints new state, only if print setting is enabled
        /// </summary>
        /// <param name="state"></param>
        protected void SwitchState(string state)
        {
            if (SettingsManager.Instance.m_debugSettings.m_printStateChangesInProcedures.m_value)
                Log("EventScript " + GetType() + ": new state " + state);

            // Clearing the timer here is what makes every state's duration start at the switch.
            m_stateData.m_timeInState = 0.0f;
            m_stateData.m_state = state;
        }
		
		/// <summary>
		/// Marks a matching place-room objective done only if that room type is not outside the
		/// active department.
		/// </summary>
		public void ObjectiveRoomsCheck(string roomTypeName)
		{
			foreach (GlobalScriptObjective objective in m_stateData.m_objectives)
            {
                if (objective is ObjectivePlaceRoom)
                {
					ObjectivePlaceRoom placeRoom = (ObjectivePlaceRoom)objective;
					if(placeRoom.m_roomType.Entry.DatabaseID.ToString() == roomTypeName && !MapScriptInterface.Instance.IsRoomOutside(placeRoom.m_roomType.Entry, MapScriptInterface.Instance.GetActiveDepartment()))
						placeRoom.m_finished = true;
				}
            }
		}
		
        /// <summary>
        /// Returns true for an empty objective list, so a script with no objectives counts as
        /// complete.
        /// </summary>
        public bool ObjectivesComplete()
        {
            foreach (GlobalScriptObjective objective in m_stateData.m_objectives)
            {
                if (!objective.IsCompleted())
                {
                    return false;
                }
            }

            return true;
        }
		
		public bool CustomObjectiveComplete(GlobalScriptObjective objective)
        {
			if(objective.IsCompleted())
				return true;

            return false;
        }
		
		public virtual void OnGlobalEvent(GlobalEvent globalEvent)
		{
		}
		
		public virtual void OnShiftStart(Shift shift)
		{
		}
		
		public virtual float GetRemainingTimeHours()
		{
			return 0.0f;
		}
    }
}
