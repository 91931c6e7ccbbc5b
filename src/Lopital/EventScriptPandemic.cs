/*
 * Runs a random event that brings a wave of mobile patients, all tracked by one shared
 * ObjectiveCurePatients objective. Activate announces the event, spawns the patients with
 * staggered visit times into m_stateData.m_characters, adds the objective and enters ACTIVE.
 * ScriptUpdate accumulates m_timeInState and, while ACTIVE, ends the event on timeout, a death, a
 * sent-away patient, a wrongly treated patient leaving, or objective completion. The ending pays
 * or charges money, updates streaks and statistics, marks patients finished and switches to IDLE.
 */
using System.Collections.Generic;
using GLib;
using UnityEngine;

namespace Lopital
{
    public class EventScriptPandemic : GlobalScript
    {
        public const string STATE_ACTIVE = "ACTIVE";
        public const string STATE_IDLE = "IDLE";
        private const int EVENT_ICON = 889; //icon id in spritelibrary

        public EventScriptPandemic()
        {
        }

        public override void Activate()
        {
			//notification about the start of an event is based on flag m_randomEventNotification, notification is not shown if flag is set to false
			if(!TutorialController.Instance.m_state.m_randomEventNotification)
				NotificationManager.GetInstance().AddMessage(null, "NOTIF_EVENT_START", StringTable.GetInstance().GetLocalizedText(m_stateData.m_event.Entry.Variations[m_stateData.m_variationIndex].DescriptionLocID), string.Empty, EVENT_ICON);
			else
			{
				// Clearing these flags means a later Activate shows the start notification unless
				// m_randomEventNotification is set again.
				TutorialController.Instance.m_state.m_randomEventTrigger = false;
        		TutorialController.Instance.m_state.m_randomEventTriggered = false;
				TutorialController.Instance.m_state.m_randomEventNotification = false;
			}
			
            Floor groundFloor = Hospital.Instance.GetGroundFloor();
			
			List<GameDBMedicalCondition> sortedConditions = new List<GameDBMedicalCondition>();
			foreach(GameDBMedicalCondition condition in m_stateData.m_event.Entry.Variations[m_stateData.m_variationIndex].MedicalConditions)
			{
				sortedConditions.Add(condition);
			}
			// Spawning uses only the list SortAvailableMedicalConditions returns; when it is empty
			// no patients are created.
			List<GameDBMedicalCondition> conditions = TutorialController.Instance.SortAvailableMedicalConditions(sortedConditions);
			
			if (conditions.Count > 0)
			{
				for (int i = 0; i < m_stateData.m_event.Entry.Variations[m_stateData.m_variationIndex].PatientCount; i++)
				{
					Vector2i entrancePos = MapScriptInterface.Instance.GetRandomSpawnPosition();

					// Random.Range with ints excludes its upper bound, so with four conditions the
					// index is 0 to 3.
					Entity patient = LopitalEntityFactory.CreateCharacterPatient(groundFloor, entrancePos, conditions[Random.Range(0, conditions.Count)], PatientMobility.MOBILE, Database.Instance.GetEntry<GameDBInsuranceCompany>("IN_COM_CAMPAIGN"));
					// Each visit time is the current hour plus (index + random 0..2) * 0.016; at
					// hour 8 with i = 1 and a roll of 2 it is 8 + 3 * 0.016 = 8.048, so arrivals
					// spread out but may coincide.
					patient.GetComponent<BehaviorPatient>().m_state.m_fVisitTime = DayTime.Instance.GetDayTimeHours() + (i + Random.Range(0, 3)) * 0.016f;
					patient.GetComponent<BehaviorPatient>().m_state.m_eventState = PatientEventState.ACTIVE;
					patient.GetComponent<BehaviorPatient>().m_state.m_fromLevel = true;
					groundFloor.AddCharacter(patient);

					m_stateData.m_characters.Add(patient);
				}
			}
			// Added even when no patient was spawned, so after this line the objective list is
			// never empty.
			m_stateData.m_objectives.Add(new ObjectiveCurePatients(m_stateData.m_characters));
            // SwitchState zeroes m_timeInState, so the duration is measured from activation.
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
			// DurationHours is converted to real seconds to compare with the deltaTime sum;
			// evaluation stops at the first check that returns true.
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
				
					// The failure amount is spent, not paid, and shown as the notification text.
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
				// The cooldown is the current day-time hour plus the tweakable, for example 9 + 24
				// = 33.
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
        /// Returns true only for a patient not correctly treated who is already Leaving or Left.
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
        /// Remaining time is the converted duration minus elapsed real seconds, turned back into
        /// hours; it is negative once the duration has passed.
        /// </summary>
        public override float GetRemainingTimeHours()
        {
            float duration = DayTime.Instance.IngameTimeHoursToRealTimeSeconds(m_stateData.m_event.Entry.Variations[m_stateData.m_variationIndex].DurationHours);
            float remainingTime = duration - m_stateData.m_timeInState;
            return DayTime.Instance.RealTimeSecondsToIngameTimeHours(remainingTime);
        }
    }

}
