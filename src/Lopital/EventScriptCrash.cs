/*
 * Runs a random hospital event that puts a batch of immobile patients on the ground floor, each
 * with its own cure objective. Activate announces the event, spawns the patients into
 * m_stateData.m_characters with one ObjectiveCurePatient each, and enters ACTIVE. ScriptUpdate
 * then accumulates frame time and, while ACTIVE, ends the event on timeout, a death, a sent-away
 * patient, a wrongly treated patient leaving, or completion of every objective. The ending settles
 * money, streaks and statistics once, marks the patients finished and switches to IDLE.
 */
using GLib;
using UnityEngine;
using System.Collections.Generic;

namespace Lopital
{
    public class EventScriptCrash : GlobalScript
    {
        public const string STATE_ACTIVE = "ACTIVE";
        public const string STATE_IDLE = "IDLE";
        private const int EVENT_ICON = 889; //icon id in spritelibrary

        public EventScriptCrash()
        {            
        }      


        public override void Activate()
        {
			//notification about the start of an event is based on flag m_randomEventNotification, notification is not shown if flag is set to false
			if(!TutorialController.Instance.m_state.m_randomEventNotification)
            	NotificationManager.GetInstance().AddMessage(null, "NOTIF_EVENT_START", StringTable.GetInstance().GetLocalizedText(m_stateData.m_event.Entry.Variations[m_stateData.m_variationIndex].DescriptionLocID), string.Empty, EVENT_ICON);
			else
			{
				// With m_randomEventNotification cleared, a later Activate takes the notification
				// branch above unless the flag is set again.
				TutorialController.Instance.m_state.m_randomEventTrigger = false;
        		TutorialController.Instance.m_state.m_randomEventTriggered = false;
				TutorialController.Instance.m_state.m_randomEventNotification = false;
			}
            Floor groundFloor = Hospital.Instance.GetGroundFloor();
			
			//create ill patients affected by the event
			List<GameDBMedicalCondition> sortedConditionsInside = new List<GameDBMedicalCondition>();
			// The variation's conditions are copied into a fresh list before
			// SortAvailableMedicalConditions runs, and only the list it returns is used for
			// spawning.
			foreach(GameDBMedicalCondition condition in m_stateData.m_event.Entry.Variations[m_stateData.m_variationIndex].MedicalConditions)
			{
				sortedConditionsInside.Add(condition);
			}
			List<GameDBMedicalCondition> conditionsInside = TutorialController.Instance.SortAvailableMedicalConditions(sortedConditionsInside);
			
			// With an empty result no patients and no objectives are created, so
			// ObjectivesComplete, which returns true for an empty list, ends the event as a
			// success on the first ACTIVE update.
			if (conditionsInside.Count > 0)
			{
				for (int i = 0; i < m_stateData.m_event.Entry.Variations[m_stateData.m_variationIndex].PatientCount; i++)
				{
					Vector2i entrancePos = MapScriptInterface.Instance.GetRandomSpawnPosition();

					// Random.Range with int arguments excludes the upper bound, so with three
					// conditions each patient gets index 0, 1 or 2.
					Entity patient = LopitalEntityFactory.CreateCharacterPatient(groundFloor, entrancePos, conditionsInside[Random.Range(0, conditionsInside.Count)], PatientMobility.IMOBILE, Database.Instance.GetEntry<GameDBInsuranceCompany>("IN_COM_CAMPAIGN"));
					patient.GetComponent<BehaviorPatient>().m_state.m_eventState = PatientEventState.ACTIVE;
					patient.GetComponent<BehaviorPatient>().m_state.m_fromLevel = true;
					groundFloor.AddCharacter(patient);

					// Each patient goes both into m_characters, which the end checks scan, and
					// into its own ObjectiveCurePatient, so success needs each of these objectives
					// to report completed.
					m_stateData.m_characters.Add(patient);
					m_stateData.m_objectives.Add(new ObjectiveCurePatient(patient));


				}
			}
            // SwitchState also zeroes m_timeInState, so the event duration is measured from here.
            SwitchState(STATE_ACTIVE);
        }

        public override void ScriptUpdate(float deltaTime)
        {
            m_stateData.m_timeInState += deltaTime;

            if (m_stateData.m_state == STATE_ACTIVE)
            {
                UpdateStateActive();
            }
        }

        private void UpdateStateActive()
        {
			
			// DurationHours is converted to real seconds because m_timeInState sums frame
			// deltaTime values; the || chain stops at the first check that holds.
			if(m_stateData.m_timeInState > DayTime.Instance.IngameTimeHoursToRealTimeSeconds(m_stateData.m_event.Entry.Variations[m_stateData.m_variationIndex].DurationHours) || CheckDeadPatients() || CheckSentAwayPatients() || CheckMisdiagnosedPatients() || ObjectivesComplete())
			{
				
				//check objectives
				if(m_stateData.m_state == STATE_ACTIVE && ObjectivesComplete())//SUCCESS
				{
					Hospital.Instance.m_state.m_dailyStatistics.m_successfullEvents++;
					
					Hospital.Instance.m_state.m_successfulEventsInARow++;				
				
					// The indexer reads an event type with no counter yet as 0.
					int eventTypeCounter = InsuranceManager.Instance.m_state.m_successfulEventsOfType[m_stateData.m_event.Entry.DatabaseID.ToString()];
					InsuranceManager.Instance.m_state.m_successfulEventsOfType.Put(m_stateData.m_event.Entry.DatabaseID.ToString(), eventTypeCounter + 1);
					InsuranceManager.Instance.m_state.m_successfulEventsInARow++;
				  
					//money reward
					int reward = Hospital.Instance.m_state.m_successfulEventsInARow * Database.Instance.GetEntry<GameDBTweakableInt>("TWEAKABLE_EVENT_MONEY_MULTIPLIER").Value * Database.Instance.GetEntry<GameDBTweakableInt>("TWEAKABLE_SUCCESSFUL_EVENT_MONEY_REWARD").Value;
					Hospital.Instance.Pay(reward, PaymentCategory.EVENTS);
					string rewardInfoText = StringTable.GetInstance().GetLocalizedText("EVENT_SUCCESSFUL_TEXT", Hospital.Instance.m_state.m_successfulEventsInARow.ToString(), reward.ToString());
							
					NotificationManager.GetInstance().AddMessage(null, "NOTIF_EVENT_SUCCESSFUL", rewardInfoText, string.Empty, EVENT_ICON);
				}
				else //FAILURE
				{
					Hospital.Instance.m_state.m_dailyStatistics.m_failedEvents++;
				
					Hospital.Instance.m_state.m_successfulEventsInARow = 0;
					InsuranceManager.Instance.m_state.m_successfulEventsInARow = 0;
				
					// On failure the tweakable amount is spent rather than paid, and its number is
					// passed as the notification text.
					int reward = Database.Instance.GetEntry<GameDBTweakableInt>("TWEAKABLE_FAILED_EVENT_MONEY_REWARD").Value;
					Hospital.Instance.Spend(reward, ExpenseCategory.EVENTS);

					NotificationManager.GetInstance().AddMessage(null, "NOTIF_EVENT_FAILED", reward.ToString(), string.Empty, EVENT_ICON);
				}
				
				foreach (EntityIDPointer<Entity> entityId in m_stateData.m_characters)
                {
					if(entityId.GetEntity() != null)
					{
						entityId.GetEntity().GetComponent<BehaviorPatient>().m_state.m_eventState = PatientEventState.EVENT_FINISHED;
					}
				}
				m_stateData.m_objectives.Clear(); //we remove all objectives
				// Stores a cooldown in day-time hours: the current hour plus the tweakable value,
				// for example 10 + 24 = 34.
				TutorialController.Instance.m_state.m_randomEventCooldownTime = DayTime.Instance.GetDayTimeHours() + Database.Instance.GetEntry<GameDBTweakableInt>("TWEAKABLE_RANDOM_EVENT_PROBABILITY").Value;
                SwitchState(STATE_IDLE);
            }
        }
		
		private bool CheckDeadPatients()
		{
			
			foreach (EntityIDPointer<Entity> entityId in m_stateData.m_characters)
            {
                if (entityId.GetEntity() != null && entityId.GetEntity().GetComponent<BehaviorPatient>().m_state.m_deathTriggered)
                {
                    return true;
                }
            }
			return false;
		}
		
		private bool CheckSentAwayPatients()
        {
            foreach (EntityIDPointer<Entity> entityId in m_stateData.m_characters)
            {
                if (entityId.GetEntity() != null && entityId.GetEntity().GetComponent<BehaviorPatient>().m_state.m_sentAway)
                {
                    return true;
                }
            }
			return false;
        }

        /// <summary>
        /// A patient counts only when not correctly treated and already Leaving or Left; one still
        /// in treatment does not end the event.
        /// </summary>
        private bool CheckMisdiagnosedPatients()
		{
			foreach (EntityIDPointer<Entity> entityId in m_stateData.m_characters)
            {
                if (entityId.GetEntity() != null && !entityId.GetEntity().GetComponent<BehaviorPatient>().HasBeenCorrectlyTreated())
                {
					if(entityId.GetEntity().GetComponent<BehaviorPatient>().m_state.m_patientState == PatientState.Leaving || entityId.GetEntity().GetComponent<BehaviorPatient>().m_state.m_patientState == PatientState.Left)
						return true;
                }
            }
			return false;
		}

        public override bool IsIdle()
        {
            return (m_stateData.m_state == STATE_IDLE);
        }
		
        /// <summary>
        /// Converts the duration to real seconds, subtracts the elapsed time and converts back, so
        /// the result goes negative once m_timeInState passes the duration.
        /// </summary>
        public override float GetRemainingTimeHours()
        {
            float duration = DayTime.Instance.IngameTimeHoursToRealTimeSeconds(m_stateData.m_event.Entry.Variations[m_stateData.m_variationIndex].DurationHours);
            float remainingTime = duration - m_stateData.m_timeInState;
            return DayTime.Instance.RealTimeSecondsToIngameTimeHours(remainingTime);
        }
    }

}
