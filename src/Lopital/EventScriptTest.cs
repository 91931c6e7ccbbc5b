/*
 * Test event that spawns mobile patients from the variation's conditions, gives them one shared
 * cure objective and switches to IDLE once that objective is complete. It has no timer, failure
 * path, rewards or notifications.
 */
using GLib;
using UnityEngine;

namespace Lopital
{
    public class EventScriptTest : GlobalScript
    {
        public const string STATE_ACTIVE = "ACTIVE";
        public const string STATE_IDLE = "IDLE";
        public EventScriptTest()
        {
        }

        public override void Activate()
        {
            Floor groundFloor = Hospital.Instance.GetGroundFloor();

            for (int i = 0; i < m_stateData.m_event.Entry.Variations[m_stateData.m_variationIndex].PatientCount; i++)
            {
                Vector2i entrancePos = MapScriptInterface.Instance.GetRandomSpawnPosition();

                // Conditions come straight from the variation's MedicalConditions array without
                // SortAvailableMedicalConditions, and the insurance company argument is null.
                Entity patient = LopitalEntityFactory.CreateCharacterPatient(groundFloor, entrancePos, m_stateData.m_event.Entry.Variations[m_stateData.m_variationIndex].MedicalConditions[Random.Range(0,m_stateData.m_event.Entry.Variations[m_stateData.m_variationIndex].MedicalConditions.Length)].Entry, PatientMobility.MOBILE, null);
                patient.GetComponent<BehaviorPatient>().m_state.m_fVisitTime = DayTime.Instance.GetDayTimeHours() + (i + Random.Range(0,3)) * 0.016f;
                groundFloor.AddCharacter(patient);

                m_stateData.m_characters.Add(patient);
            }
			m_stateData.m_objectives.Add(new ObjectiveCurePatients(m_stateData.m_characters));
            SwitchState(STATE_ACTIVE);
        }

        public override void ScriptUpdate(float deltaTime)
        {
            if (m_stateData.m_state == STATE_ACTIVE)
            {
                // m_timeInState is never advanced here, so the event stays ACTIVE until the
                // objective completes.
                if(ObjectivesComplete())
                {
                    UnityEngine.Debug.Log("EventScriptTest complete!");
                    SwitchState(STATE_IDLE);
                }
            }
        }

        public override bool IsIdle()
        {
            return (m_stateData.m_state == STATE_IDLE);
        }

    }
}
