using System;
using System.Collections.Generic;

namespace Lopital
{
    public enum GlobalEventType
    {
        PATIENTS_TREATED,
        FUNCTIONAL_CLINIC_AT_DEPARTMENT,
        FUNCTIONAL_HOSPITALIZATION_AT_DEPARTMENT,
        HOSPITALIZED_PATIENTS_TREATED,
        GAME_MODE_PROFIT_MADE,
        GAME_MODE_MONEY_RETURNED,
        GAME_MODE_INSURANCE_OBJECTIVE_FINISHED,
        CHARACTER_SELECTED_PATIENT,
        CHARACTER_SELECTED_DOCTOR,
        CHARACTER_SELECTED_NURSE,
        CHARACTER_SELECTED_LAB_SPECIALIST,
        GAME_MODE_HIRING_CARD_OPENED,
        GAME_MODE_PREFAB_PLACED,
        GAME_MODE_ROOM_SELECTED,
        GAME_MODE_HARD_CORE_MODE_SELECTED
    }

    /// <summary>
    /// Something that happened in the game, told to every running global script.
    /// </summary>
    public class GlobalEvent
    {
        public GlobalEventType m_eventType;
        public string m_databaseID;
        public GameDBDepartment m_department;
        /// <summary>
        /// The character the event is about (a selected character).
        /// </summary>
        public GLib.EntityIDPointer<GLib.Entity> m_entity;
    }

    public class GlobalEventManager
    {
        private static GlobalEventManager sm_instance;
        public static GlobalEventManager Instance
        {
            get
            {
                if (sm_instance == null)
                {
                    sm_instance = new GlobalEventManager();
                }
                return sm_instance;
            }
        }

        /// <summary>
        /// The global scripts running now; each is told every event.
        /// </summary>
        public List<GlobalScript> m_globalScripts = new List<GlobalScript>();

        public void OnGlobalEvent(GlobalEvent globalEvent)
        {
            foreach (GlobalScript globalScript in m_globalScripts)
            {
                globalScript.OnGlobalEvent(globalEvent);
            }
        }

        /// <summary>
        /// Starts the event with the script of that class (GlobalScript.m_stateData.m_scriptName)
        /// in a random variation, when a department can take an event in; returns the script, or
        /// null when none can.
        /// </summary>
        public GlobalScript StartEvent(string scriptName, string eventID)
        {
            foreach (Department department in Hospital.Instance.m_departments)
            {
                if (department.EventFunctionalDepartment() != null)
                {
                    GlobalScript globalScript = (GlobalScript)Activator.CreateInstance(typeof(GlobalScript).Assembly.GetType(typeof(GlobalScript).Namespace + "." + scriptName));
                    GameDBEvent gameDBEvent = Database.Instance.GetEntry<GameDBEvent>(eventID);
                    globalScript.m_stateData.m_event = gameDBEvent;
                    globalScript.m_stateData.m_variationIndex = UnityEngine.Random.Range(0, gameDBEvent.Variations.Length);
                    m_globalScripts.Add(globalScript);
                    globalScript.Activate();
                    return globalScript;
                }
            }
            return null;
        }

        /// <summary>
        /// Every frame of a running game: the running scripts; then, when events are unlocked or
        /// the trigger asks for one, no script is active and the cooldown has passed, one of the
        /// unlocked events starts with the script its entry names.
        /// </summary>
        public void Update(float deltaTime)
        {
            foreach (GlobalScript globalScript in m_globalScripts)
            {
                globalScript.ScriptUpdate(deltaTime);
            }
            InsuranceManagerPersistentData insurance = InsuranceManager.Instance.m_state;
            TutorialControllerPersistentData tutorial = TutorialController.Instance.m_state;
            // The cooldown is an hour of today that may be past 24: at midnight it comes a day nearer.
            if (DayTime.Instance.GetDayTimeHours() < DayTime.Instance.RealTimeSecondsToIngameTimeHours(deltaTime))
            {
                tutorial.m_randomEventCooldownTime -= 24f;
            }
            if (!m_globalScripts.TrueForAll(globalScript => globalScript.IsIdle()) || DayTime.Instance.GetDayTimeHours() < tutorial.m_randomEventCooldownTime)
            {
                return;
            }
            // Unlocking events or the random events, or the trigger, opens every event; a single
            // unlocked event opens itself.
            List<GameDBEvent> events = insurance.m_eventsUnlocked || insurance.m_randomEventsUnlocked || (tutorial.m_randomEventTrigger && !tutorial.m_randomEventTriggered) ?
                new List<GameDBEvent>(Database.Instance.GetEntries<GameDBEvent>()) : insurance.m_unlockedEvents.ConvertAll(unlockedEvent => unlockedEvent.Entry);
            if (events.Count > 0)
            {
                GameDBEvent gameDBEvent = events[UnityEngine.Random.Range(0, events.Count)];
                if (StartEvent(gameDBEvent.ScriptName, gameDBEvent.DatabaseID) != null)
                {
                    tutorial.m_randomEventTriggered = tutorial.m_randomEventTrigger;
                }
            }
        }
    }
}
