/*
 * Tracks one insurance company's state in the hospital game: whether its entry requirements are
 * met, which of its ordered objectives is active, what rewards those objectives grant, and how
 * many outpatient and immobile patients it sends each day. Requirement and objective checks share
 * IsRequirementPassed, which reads hospital, department and InsuranceManager statistics.
 * CheckObjectives advances m_activeObjective, pays rewards through ProcessReward and zeroes the
 * next objective's counters in ResetTracking. Daily spawning runs CalculatePatientCounts to size
 * the day, then RespawnOutpatients and RespawnImmobilePatients fill the generated slots, while
 * OnPatientSpawned and RecyclePatients move patients into and out of m_patients. Methods reading
 * Entry need m_gameDBInsuranceCompany set first.
 */
using System;
using System.Collections.Generic;

using GLib;
using UnityEngine;

namespace Lopital
{
    /// <summary>
    /// All state sits in public fields, so other code can read and change counters and slot lists
    /// directly; the methods below assume the flag lists stay aligned with the database entry's
    /// Requirements and Objectives arrays.
    /// </summary>
    public class InsuranceCompany
    {
        /// <summary>
        /// Reference to this company's database entry; nearly every method dereferences its Entry,
        /// so an instance made with the parameterless constructor must have this assigned before
        /// use.
        /// </summary>
        public GameDBPointer<GameDBInsuranceCompany> m_gameDBInsuranceCompany;
        /// <summary>
        /// Outpatients to generate for the current day, written by CalculatePatientCounts and used
        /// both as the slot count and as the loop bound in RespawnOutpatients.
        /// </summary>
        public int m_patientsSpawnedToday;
        /// <summary>
        /// Immobile patients to generate for the day; besides sizing RespawnImmobilePatients, a
        /// value of 0 makes RecyclePatients drop leftover immobile patients that are not under
        /// hospitalization.
        /// </summary>
        public int m_immobileSpawnedToday;
        /// <summary>
        /// One flag per database requirement, in the same order as Entry.Requirements. Flags only
        /// ever flip to true in CheckRequirements, and IsAvailable needs all of them true.
        /// </summary>
        public List<bool> m_requirementsPassed;
        /// <summary>
        /// One flag per objective, in the same order as Entry.Objectives; EnsureReqirements pads it
        /// with false when the entry lists more objectives than this list holds.
        /// </summary>
        public List<bool> m_objectivesPassed;
        /// <summary>
        /// Index of the first objective not yet passed. Objectives are completed strictly in order,
        /// and a value equal to Objectives.Length means every objective is done.
        /// </summary>
        public int m_activeObjective;
        /// <summary>
        /// Gates patient generation: while false, CalculatePatientCounts sets both daily base
        /// counts to 0 and RecyclePatients drops leftover immobile patients not under
        /// hospitalization.
        /// </summary>
        public bool m_isContracted = false;
        public bool m_hidden = false;

        /// <summary>
        /// Set by the MORE_MOBILE_PATIENTS reward; CalculatePatientCounts then adds
        /// UnlockedExtraPatientsPerDay to the base count, unless an override count is active.
        /// </summary>
        public bool m_unlockedExtraPatients = false;
        /// <summary>
        /// Set by the MORE_IMMOBILE_PATIENTS reward; CalculatePatientCounts then adds
        /// UnlockedExtraImmobilePerDay to the immobile base count, unless an override is active.
        /// </summary>
        public bool m_unlockedExtraImmobilePatients = false;

        /// <summary>
        /// Override set by SET_MOBILE_PATIENT_COUNT. When above 0 it replaces PatientsPerDay plus
        /// any extras; for example 6 gives a base of 6 before prestige scaling.
        /// </summary>
        public int m_currentPatients = 0;
        /// <summary>
        /// Immobile counterpart of m_currentPatients, set by SET_IMMOBILE_PATIENT_COUNT; 0 means
        /// the entry's ImmobilePerDay plus extras is used.
        /// </summary>
        public int m_currentImmobilePatients = 0;

        /// <summary>
        /// Percentage granted by the PRESTIGE_BONUS reward; UpdateBonuses zeroes it when
        /// m_prestigeBonusDaysLeft reaches exactly 0.
        /// </summary>
        public int m_prestigeBonusPercent;
        /// <summary>
        /// Day counter for the prestige bonus, decremented once per DAY_START objective check; it
        /// keeps going below 0 after the bonus ends.
        /// </summary>
        public int m_prestigeBonusDaysLeft;

        /// <summary>
        /// Patients that have actually spawned for this company. Slots are appended, emptied in
        /// place by DismissPatient and ClearSlot, and never removed from the list.
        /// </summary>
        public List<PatientSpawnSlot> m_patients = new List<PatientSpawnSlot>();
        /// <summary>
        /// Patients generated for today's outpatient schedule but not yet spawned; OnPatientSpawned
        /// detaches them once they appear. Index i holds the i-th scheduled arrival.
        /// </summary>
        public List<PatientSpawnSlot> m_patientsSpawnedOutpatients = new List<PatientSpawnSlot>();
        /// <summary>
        /// Generated immobile patients awaiting spawn, indexed like m_patientsSpawnedOutpatients;
        /// the list only grows, so spare slots past today's count stay empty.
        /// </summary>
        public List<PatientSpawnSlot> m_patientsSpawnedImmobile = new List<PatientSpawnSlot>();

        /// <summary>
        /// The three level constants are matched against a requirement's ConditionDatabaseID in
        /// ResetTracking and in the two doctor-mode counting helpers; any other value matches none
        /// of them.
        /// </summary>
        private const string HARDCORE_LEVEL_1 = "EASY_MODE";
        private const string HARDCORE_LEVEL_2 = "MEDIUM_MODE";
        private const string HARDCORE_LEVEL_3 = "HARDCORE_MODE";

        #region Setting
        /// <summary>
        /// Leaves both flag lists null; EnsureReqirements builds them lazily on the first call that
        /// needs them.
        /// </summary>
        public InsuranceCompany()
        {
        }

        /// <summary>
        /// Builds the requirement and objective flag lists right away, sized from the entry and all
        /// false.
        /// </summary>
        public InsuranceCompany(GameDBInsuranceCompany gameDBInsuranceCompany)
        {
            m_gameDBInsuranceCompany = gameDBInsuranceCompany;
            EnsureReqirements();
        }

        public bool IsContracted()
        {
            return m_isContracted;
        }

        /// <summary>
        /// Only sets the flag; patient counts change on the next CalculatePatientCounts call.
        /// </summary>
        public void SetContracted(bool contracted)
        {
            m_isContracted = contracted;
        }

        public void SetHidden(bool hidden)
        {
            m_hidden = hidden;
        }
        #endregion

        #region Requirements
        /// <summary>
        /// Returns true only when every requirement flag is set; with no requirements in the entry
        /// the list is empty and the company counts as available.
        /// </summary>
        public bool IsAvailable()
        {
            // Rebuilds the flags first so a list emptied by a reset, or never created, is sized
            // before the loop reads it.
            EnsureReqirements();

            foreach (bool requirementPassed in m_requirementsPassed)
            {
                if (!requirementPassed)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Makes both flag lists match the entry. Requirement flags are recreated only when the
        /// list is null or empty, so saved true values survive; objective flags are created when
        /// null and padded with false up to the objective count, but never shortened.
        /// </summary>
        void EnsureReqirements()
        {
            // An empty list counts as uninitialised: if the entry has no requirements it stays
            // empty and is rebuilt, again empty, on every call.
            if (m_requirementsPassed == null || m_requirementsPassed.Count == 0)
            {
                m_requirementsPassed = new List<bool>();

                if(m_gameDBInsuranceCompany.Entry.Requirements != null)
                {
                    for (int i = 0; i < m_gameDBInsuranceCompany.Entry.Requirements.Length; ++i)
                    {
                        m_requirementsPassed.Add(false);
                    }
                }
            }

            if (m_objectivesPassed == null)
            {
                m_objectivesPassed = new List<bool>();
            }

            // Padding starts at the current count, so with 2 saved flags and 4 objectives, indices
            // 2 and 3 are added as false and the first two keep their values.
            if (m_gameDBInsuranceCompany.Entry.Objectives != null)
            {
                if (m_objectivesPassed.Count < m_gameDBInsuranceCompany.Entry.Objectives.Length)
                {
                    for (int i = m_objectivesPassed.Count; i < m_gameDBInsuranceCompany.Entry.Objectives.Length; ++i)
                    {
                        m_objectivesPassed.Add(false);
                    }
                }
            }
        }

        /// <summary>
        /// Clears all progress: every requirement and objective flag goes back to false and the
        /// first objective becomes active. Counters kept in InsuranceManager or in departments are
        /// left as they are.
        /// </summary>
        public void ResetRequirementsAndObjectives()
        {
            m_requirementsPassed = new List<bool>();
            m_objectivesPassed = new List<bool>();
            m_activeObjective = 0;
            EnsureReqirements();
        }

        /// <summary>
        /// Evaluates every requirement in the given mode and latches those that pass, so a
        /// requirement met once stays met even if its statistic later drops. Side effects happen
        /// only on the transition from unavailable to available.
        /// </summary>
        public void CheckRequirements(InsuranceCheckMode insuranceCheckMode)
        {
            // With no requirements the company is already available through IsAvailable, so there
            // is nothing to check or announce.
            if (m_gameDBInsuranceCompany.Entry.Requirements == null)
            {
                return;
            }

            EnsureReqirements();

            // Taken before any flag changes, so the block below runs only on the call where the
            // last missing requirement becomes met.
            bool wasAvailable = IsAvailable();

            int requirementIndex = 0;
            foreach (GameDBInsuranceCompanyRequirement requirement in m_gameDBInsuranceCompany.Entry.Requirements)
            {
                bool requirementPassed = IsRequirementPassed(requirement, insuranceCheckMode);
                // Flags are never cleared here; a failing check leaves an earlier pass intact.
                if (requirementPassed)
                {
                    m_requirementsPassed[requirementIndex] = true;
                }

                ++requirementIndex;
            }

            if (!wasAvailable)
            {
                if (IsAvailable())
                {
                    // AlwaysAvailable companies are contracted at once and their patient counts
                    // computed from yesterday's prestige; other companies only announce that they
                    // can now be contracted.
                    if(m_gameDBInsuranceCompany.Entry.AlwaysAvailable == true)
                    {
                        m_isContracted = true;
                        CalculatePatientCounts(true);
                    }
                    else
                    {
                        NotificationManager.GetInstance().AddMessage(null, "NOTIF_INSUR_COMPANY_NOW_AVLBL", StringTable.GetInstance().GetLocalizedText(m_gameDBInsuranceCompany.Entry.NameLocID), string.Empty, 0, 0, 0, 0, null);
                    }

                    // Sent on the becoming-available transition in both cases above.
                    AnalyticsManager.Instance.CreateEvent("game.InsuranceAvailable", "game.InsuranceCompanyID", m_gameDBInsuranceCompany.Entry.DatabaseID.ToString());
                }
            }
        }

        /// <summary>
        /// Advances the objective chain: tests the active objective and, on a pass, records it,
        /// notifies, pays the reward, moves to the next objective and resets that one's counters,
        /// repeating until one fails or all are done.
        /// </summary>
        public void CheckObjectives(InsuranceCheckMode insuranceCheckMode)
        {
            if (m_gameDBInsuranceCompany.Entry.Objectives == null)
            {
                return;
            }

            EnsureReqirements();

            // Bonus days tick down before the completion check, so a prestige bonus keeps counting
            // down after the last objective is passed.
            if (insuranceCheckMode == InsuranceCheckMode.DAY_START)
            {
                UpdateBonuses();
            }
            
            // All objectives are done; nothing is left to test.
            if (m_activeObjective >= m_gameDBInsuranceCompany.Entry.Objectives.Length)
            {
                return;
            }

            GameDBInsuranceCompanyObjective objective = m_gameDBInsuranceCompany.Entry.Objectives[m_activeObjective];

            // Starts true so the first objective is tested; it turns false on the first failure,
            // which ends the loop. Several objectives can pass in one call: if objectives 2 and 3
            // are both met and 3 is not a counter type reset below, both rewards are paid and the
            // active index ends at 4.
            bool loopedObjective = true;
            while (!m_objectivesPassed[m_activeObjective] && loopedObjective)
            {
                bool requirementPassed = IsRequirementPassed(objective.Requirement, insuranceCheckMode);
                if (requirementPassed)
                {
                    m_objectivesPassed[m_activeObjective] = true;

                    AnalyticsManager.Instance.CreateEvent("game.InsuranceObjectivePassed", "game.InsuranceCompanyID", m_gameDBInsuranceCompany.Entry.DatabaseID.ToString(), "game.InsuranceObjectiveIndex", m_activeObjective.ToString());

                    // Objectives whose reward is NONE pass silently, without a notification.
                    if (objective.Reward.RewardType != InsuranceCompanyReward.NONE)
                    {
                        // The requirement text is built before the reward is applied and before
                        // the index moves, so it describes the objective just passed.
                        NotificationManager.GetInstance().AddMessage(null, "NOTIF_OBJECTIVE_PASSED", GetRequirementLocalizedText(objective.Requirement) + "!\n" + StringTable.GetInstance().GetLocalizedText("REWARD") + ": " + GetRewardLocalizedText(objective.Reward), string.Empty, m_gameDBInsuranceCompany.Entry.IconIndex, 0, 0, 0, null);
                    }

                    // The reward runs before the index moves and before the next objective's
                    // counters are reset.
                    ProcessReward(objective.Reward, insuranceCheckMode);
                    
                    ++m_activeObjective;
                    // Leaving m_activeObjective equal to Objectives.Length marks the chain as
                    // finished for later calls.
                    if (m_activeObjective >= m_gameDBInsuranceCompany.Entry.Objectives.Length)
                    {
                        break;
                    }

                    objective = m_gameDBInsuranceCompany.Entry.Objectives[m_activeObjective];
                    // Counters used by the new objective are zeroed before its first test, so
                    // progress made toward it earlier does not count. For the counter types
                    // handled in ResetTracking the freshly zeroed value normally fails that test
                    // on the next pass, and the chain stops there.
                    ResetTracking(objective);
                }
                else
                {
                    loopedObjective = false;
                }
            }
        }

        /// <summary>
        /// Called once per DAY_START check. Clears the percent only on the exact step from 1 to 0:
        /// a bonus with 3 days left reads 2, 1, 0 over the next three day starts and is removed on
        /// the last.
        /// </summary>
        private void UpdateBonuses()
        {
            m_prestigeBonusDaysLeft--;
            if(m_prestigeBonusDaysLeft == 0)
            {
                m_prestigeBonusPercent = 0;
            }
        }

        /// <summary>
        /// Zeroes the statistic that the given objective will be measured against, so only progress
        /// made after it becomes active counts. Types not listed keep their counters, and the
        /// doctor-mode types are reset only while the tweakable entry checked below exists.
        /// </summary>
        private void ResetTracking(GameDBInsuranceCompanyObjective objective)
        {
            if (objective.Requirement.ConditionType == InsuranceCompanyConditionType.SUCCESSFUL_EVENTS_IN_ROW)
            {
                InsuranceManager.Instance.m_state.m_successfulEventsInARow = 0;
            }
            else if (objective.Requirement.ConditionType == InsuranceCompanyConditionType.SUCCESSFUL_EVENTS_OF_TYPE)
            {
                InsuranceManager.Instance.m_state.m_successfulEventsOfType.Clear();
            }
            else if (objective.Requirement.ConditionType == InsuranceCompanyConditionType.SAVE_PATIENT_AFTER_COLLAPSES)
            {
                InsuranceManager.Instance.m_state.m_maxSurvivedCollapses = 0;
            }
            else if (objective.Requirement.ConditionType == InsuranceCompanyConditionType.PERFORM_SURGERY)
            {
                InsuranceManager.Instance.m_state.m_surgeries = 0;
            }
            else if (Database.Instance.GetEntry<GameDBTweakableInt>("DLC_DOC_MODE_MODE_ENABLED") != null)
            {
                if (objective.Requirement.ConditionType == InsuranceCompanyConditionType.CREATED_DOCTORS)
                {
                    InsuranceManager.Instance.m_state.m_createdDoctors = 0;
                }
                else if (objective.Requirement.ConditionType == InsuranceCompanyConditionType.CREATED_DOCTORS_AT_DEPARTMENT)
                {
                    // The lookup yields null when no department of that type is on the map; then
                    // nothing is reset.
                    GameDBDepartment departmentReferenced = Database.Instance.GetEntry<GameDBDepartment>(objective.Requirement.ConditionDatabaseID);
                    Department department = MapScriptInterface.Instance.GetDepartmentOfType(departmentReferenced);

                    if (department != null)
                    {
                        department.m_departmentPersistentData.m_createdDepartmentDoctors = 0;
                    }
                }
                else if (objective.Requirement.ConditionType == InsuranceCompanyConditionType.TREATED_PATIENTS_WITH_INTERN_MODE_AT_DEPARTMENT ||
                         objective.Requirement.ConditionType == InsuranceCompanyConditionType.TREATED_PATIENTS_WITH_RESIDENT_MODE_AT_DEPARTMENT ||
                         objective.Requirement.ConditionType == InsuranceCompanyConditionType.TREATED_PATIENTS_WITH_SPECIALIST_MODE_AT_DEPARTMENT)
                {
                    GameDBDepartment departmentReferenced = Database.Instance.GetEntry<GameDBDepartment>(objective.Requirement.ConditionDatabaseID);
                    Department department = MapScriptInterface.Instance.GetDepartmentOfType(departmentReferenced);

                    if (department != null)
                    {
                        // All three mode counters are zeroed, whichever of the three types the
                        // objective uses, for today and for every history entry, because the
                        // per-department counting helpers sum history plus today.
                        department.m_departmentPersistentData.m_todaysStatistics.m_treatedInternModePatients = 0;
                        department.m_departmentPersistentData.m_todaysStatistics.m_treatedResidentModePatients = 0;
                        department.m_departmentPersistentData.m_todaysStatistics.m_treatedHardCoreModePatients = 0;

                        for (int i = department.m_departmentPersistentData.m_statistics.Count - 1; i >= 0; --i)
                        {
                            department.m_departmentPersistentData.m_statistics[i].m_treatedInternModePatients = 0;
                            department.m_departmentPersistentData.m_statistics[i].m_treatedResidentModePatients = 0;
                            department.m_departmentPersistentData.m_statistics[i].m_treatedHardCoreModePatients = 0;
                        }
                    }
                }
                else if (objective.Requirement.ConditionType == InsuranceCompanyConditionType.TREATED_CONTROLLED_PATIENTS_AT_DEPARTMENT)
                {
                    GameDBDepartment departmentReferenced = Database.Instance.GetEntry<GameDBDepartment>(objective.Requirement.ConditionDatabaseID);
                    Department department = MapScriptInterface.Instance.GetDepartmentOfType(departmentReferenced);

                    if (department != null)
                    {
                        // Clears today's value and every history value, matching
                        // GetDoctorControlledPatientsOnDepartment, which sums both.
                        department.m_departmentPersistentData.m_todaysStatistics.m_controlledDoctorPatients = 0;

                        for (int i = department.m_departmentPersistentData.m_statistics.Count - 1; i >= 0; --i)
                        {
                            department.m_departmentPersistentData.m_statistics[i].m_controlledDoctorPatients = 0;
                        }
                    }
                }
                else if (objective.Requirement.ConditionType == InsuranceCompanyConditionType.NO_DEAD_CONTROLLED_PATIENTS_DAYS)
                {
                    // Restarts the no-death streak for every department, not only the one the
                    // objective names.
                    ResetControlledDeadPatients();
                }
                else if (objective.Requirement.ConditionType == InsuranceCompanyConditionType.TREATED_CONTROLLED_DOCTORS_PATIENTS_AT_ANY_SPECIALIZED_DEPARTMENT)
                {
                    // The skip test below defines a specialized department: it has a clinic, a
                    // first doctor specialization, and is not the emergency department. The same
                    // test appears in several checks and helpers and must stay identical for
                    // counts and resets to agree.
                    GameDBDepartment emergencyDepartment = Database.Instance.GetEntry<GameDBDepartment>("DPT_EMERGENCY");

                    foreach (Department department in Hospital.Instance.m_departments)
                    {
                        GameDBDepartment departmentType = department.GetDepartmentType();

                        if (departmentType.NoClinic || departmentType.FirstDoctorSpecialization == null || departmentType == emergencyDepartment)
                        {
                            continue;
                        }

                        // Only today's counter for the chosen level is cleared, since
                        // GetTreatedControlledDoctorsPatientsSpecializedDepartments reads nothing
                        // but today's statistics.
                        if (objective.Requirement.ConditionDatabaseID == HARDCORE_LEVEL_1)
                        {
                            department.m_departmentPersistentData.m_todaysStatistics.m_treatedInternModePatients = 0;
                        }
                        else if (objective.Requirement.ConditionDatabaseID == HARDCORE_LEVEL_2)
                        {
                            department.m_departmentPersistentData.m_todaysStatistics.m_treatedResidentModePatients = 0;
                        }
                        else if (objective.Requirement.ConditionDatabaseID == HARDCORE_LEVEL_3)
                        {
                            department.m_departmentPersistentData.m_todaysStatistics.m_treatedHardCoreModePatients = 0;
                        }
                    }
                }
                else if (objective.Requirement.ConditionType == InsuranceCompanyConditionType.CORRECTLY_DIAGNOSED_CONTROLLED_DOCTORS_PATIENTS)
                {
                    // Correct-diagnosis counters live in InsuranceManager, one per level; an
                    // unrecognised ConditionDatabaseID resets none of them.
                    if (objective.Requirement.ConditionDatabaseID == HARDCORE_LEVEL_1)
                    {
                        InsuranceManager.Instance.m_state.m_controlledDoctorsCorrectDiagnosesHardcoreMode1 = 0;
                    }
                    else if (objective.Requirement.ConditionDatabaseID == HARDCORE_LEVEL_2)
                    {
                        InsuranceManager.Instance.m_state.m_controlledDoctorsCorrectDiagnosesHardcoreMode2 = 0;
                    }
                    else if (objective.Requirement.ConditionDatabaseID == HARDCORE_LEVEL_3)
                    {
                        InsuranceManager.Instance.m_state.m_controlledDoctorsCorrectDiagnosesHardcoreMode3 = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Tests one requirement against live game state and returns whether it is met now. Several
        /// types apply only when insuranceCheckMode is DAY_START; in any other mode their branch is
        /// skipped, no later branch matches, and the result is false. Some passing branches also
        /// raise a GlobalEvent, on every call that passes.
        /// </summary>
        bool IsRequirementPassed(GameDBInsuranceCompanyRequirement requirement, InsuranceCheckMode insuranceCheckMode)
        {
            bool passed = false;
            if (requirement.ConditionType == InsuranceCompanyConditionType.TREATMENT_SUCCESS_RATE 
                && insuranceCheckMode == InsuranceCheckMode.DAY_START)
            {
                // Compared against the daily statistics, so at day start it reflects the day just
                // ended.
                if (Hospital.Instance.m_state.m_dailyStatistics.m_treatedPercentage >= requirement.ConditionValue)
                {
                    Debug.Log("Passed treated percentage, currently: " + Hospital.Instance.m_state.m_dailyStatistics.m_treatedPercentage);
                    passed = true;
                }
            }
            else if (requirement.ConditionType == InsuranceCompanyConditionType.TREATED_PATIENTS)
            {
                // Counts all-time plus today: with 480 treated before today and 25 today, a
                // requirement of 500 passes.
                int totalTreatedPatients = Hospital.Instance.m_state.m_allTimeStatistics.m_treatedPatients + Hospital.Instance.m_state.m_dailyStatistics.m_treatedPatients;
                if (totalTreatedPatients >= requirement.ConditionValue)
                {
                    passed = true;
                }
            }
            else if(requirement.ConditionType == InsuranceCompanyConditionType.TREATED_PATIENTS_PER_DAY_AT_DEPARTMENT)
            {
                GameDBDepartment departmentReferenced = Database.Instance.GetEntry<GameDBDepartment>(requirement.ConditionDatabaseID);
                Department department = MapScriptInterface.Instance.GetDepartmentOfType(departmentReferenced);

                if (department != null)
                {
                    // Only today's count for that department is used; a missing department never
                    // passes.
                    int patientsTreatedToday = department.m_departmentPersistentData.m_todaysStatistics.m_treatedPatients;
                    if (patientsTreatedToday >= requirement.ConditionValue)
                    {
                        passed = true;
                    }
                }
            }
            else if (requirement.ConditionType == InsuranceCompanyConditionType.TREATED_PATIENTS_PER_DAY)
            {
                int todayTreatedPatients = Hospital.Instance.m_state.m_dailyStatistics.m_treatedPatients;
                if (todayTreatedPatients >= requirement.ConditionValue)
                {
                    GlobalEventManager.Instance.OnGlobalEvent(new GlobalEvent
                    {
                        m_eventType = GlobalEventType.PATIENTS_TREATED,
                        m_databaseID = requirement.ConditionType.ToString()
                    });

                    passed = true;
                }
            }
            else if (requirement.ConditionType == InsuranceCompanyConditionType.WORKING_ROOMS)
            {
                foreach (Department department in Hospital.Instance.m_departments)
                {
                    // One department must reach the room count on its own; rooms spread over
                    // several departments are not summed.
                    if (department.GetRoomCount(requirement.ConditionDatabaseID, true) >= requirement.ConditionValue)
                    {
                        passed = true;
                        break;
                    }
                }
            }
            else if (requirement.ConditionType == InsuranceCompanyConditionType.WORKING_CLINIC_AT_DEPARTMENT)
            {   
                GameDBDepartment departmentReferenced = Database.Instance.GetEntry<GameDBDepartment>(requirement.ConditionDatabaseID);
                Department department = MapScriptInterface.Instance.GetDepartmentOfType(departmentReferenced);

                // Passes as soon as the department accepts outpatients; ConditionValue is not
                // used.
                if(department != null && department.AcceptsOutpatients())
                {
                    GlobalEventManager.Instance.OnGlobalEvent(new GlobalEvent
                    {
                        m_eventType = GlobalEventType.FUNCTIONAL_CLINIC_AT_DEPARTMENT,
                        m_department = department.GetDepartmentType()
                    });

                    passed = true;
                }
            }
            else if (requirement.ConditionType == InsuranceCompanyConditionType.WORKING_HOSPITALIZATION_AT_DEPARTMENT)
            {
                GameDBDepartment departmentReferenced = Database.Instance.GetEntry<GameDBDepartment>(requirement.ConditionDatabaseID);
                Department department = MapScriptInterface.Instance.GetDepartmentOfType(departmentReferenced);

                // Same as the clinic check but for inpatients; ConditionValue is again not used.
                if (department != null && department.AcceptsInpatients())
                {
                    GlobalEventManager.Instance.OnGlobalEvent(new GlobalEvent
                    {
                        m_eventType = GlobalEventType.FUNCTIONAL_HOSPITALIZATION_AT_DEPARTMENT,
                        m_department = department.GetDepartmentType()
                    });

                    passed = true;
                }
            }
            else if (requirement.ConditionType == InsuranceCompanyConditionType.PRESTIGE
                    && insuranceCheckMode == InsuranceCheckMode.DAY_START)
            {
                // The comparison is strict: a reputation of 0.75 gives 75 and passes a requirement
                // of 70, while a value of exactly 70 does not.
                DailyStatistics dayStatistic = Hospital.Instance.m_state.m_dailyStatistics;
                // Mulpiplying by 100 because reputation is a value between 0.0-1.0
                if (dayStatistic.m_reputation * 100f > requirement.ConditionValue)
                    return true;
            }
            else if (requirement.ConditionType == InsuranceCompanyConditionType.PRESTIGE_AT_DEPARTMENT
                    && insuranceCheckMode == InsuranceCheckMode.DAY_START)
            {
                GameDBDepartment departmentReferenced = Database.Instance.GetEntry<GameDBDepartment>(requirement.ConditionDatabaseID);
                Department department = MapScriptInterface.Instance.GetDepartmentOfType(departmentReferenced);
                // Same strict percentage test on the named department's reputation for today; no
                // department means no pass.
                if (department != null && department.m_departmentPersistentData.m_todaysStatistics.m_reputation * 100f > requirement.ConditionValue)
                    return true;
            }
            else if (requirement.ConditionType == InsuranceCompanyConditionType.TREATED_IMMOBILE_PATIENTS)
            {
                // Counts ambulance patients, all-time plus today, in the same way as
                // TREATED_PATIENTS.
                int totalTreatedPatients = Hospital.Instance.m_state.m_allTimeStatistics.m_treatedAmbulancePatients + Hospital.Instance.m_state.m_dailyStatistics.m_treatedAmbulancePatients;
                if (totalTreatedPatients >= requirement.ConditionValue)
                {
                    GlobalEventManager.Instance.OnGlobalEvent(new GlobalEvent
                    {
                        m_eventType = GlobalEventType.HOSPITALIZED_PATIENTS_TREATED
                    });

                    passed = true;
                }
            }
            else if (requirement.ConditionType == InsuranceCompanyConditionType.NUMBER_OF_AMBULANCES)
            {
                // Compares the current ambulance count, so selling ambulances later does not undo
                // an objective already latched.
                if(AmbulanceManager.Instance.GetAmbulanceCount() >= requirement.ConditionValue)
                {
                    passed = true;
                }
            }
            else if (requirement.ConditionType == InsuranceCompanyConditionType.BALANCE)
            {
                if (Hospital.Instance.m_state.m_budget.m_currentBalance >= requirement.ConditionValue)
                {
                    passed = true;
                }
            }
            else if (requirement.ConditionType == InsuranceCompanyConditionType.PROFITABLE_DAYS
                    && insuranceCheckMode == InsuranceCheckMode.DAY_START)
            {
                // The streak length comes from Hospital.GetProfitDaysInARow; passing raises the
                // profit event.
                int profitableDaysInARow = Hospital.Instance.GetProfitDaysInARow();
                if (profitableDaysInARow >= requirement.ConditionValue)
                {
                    GlobalEventManager.Instance.OnGlobalEvent(new GlobalEvent
                    {
                        m_eventType = GlobalEventType.GAME_MODE_PROFIT_MADE
                    });

                    passed = true;
                }
            }
            else if (requirement.ConditionType == InsuranceCompanyConditionType.PROFIT_PER_DAY_AT_DEPARTMENT
                    && insuranceCheckMode == InsuranceCheckMode.DAY_START)
            {
                 GameDBDepartment departmentReferenced = Database.Instance.GetEntry<GameDBDepartment>(requirement.ConditionDatabaseID);
                 Department department = MapScriptInterface.Instance.GetDepartmentOfType(departmentReferenced);
                 // Today's running profit of the named department must reach ConditionValue.
                 if (department != null && department.m_departmentPersistentData.m_todaysStatistics.m_runningProfit >= requirement.ConditionValue)
                    return true;
            }
            else if (requirement.ConditionType == InsuranceCompanyConditionType.BANK_BALANCE)
            {
                // Passes only when the loan is exactly 0; ConditionValue plays no part.
                if (Hospital.Instance.m_state.m_budget.m_loan == 0)
                {
                    GlobalEventManager.Instance.OnGlobalEvent(new GlobalEvent
                    {
                        m_eventType = GlobalEventType.GAME_MODE_MONEY_RETURNED
                    });

                    passed = true;
                }
            }
            else if (requirement.ConditionType == InsuranceCompanyConditionType.WORKING_CLINIC_AT_ANY_SPECIALIZED_DEPARTMENT)
            {
                // Any single specialized department accepting outpatients is enough; departments
                // failing the skip test never count.
                GameDBDepartment emergencyDepartment = Database.Instance.GetEntry<GameDBDepartment>("DPT_EMERGENCY");

                foreach (Department department in Hospital.Instance.m_departments)
                {
                    GameDBDepartment departmentType = department.GetDepartmentType();

                    if (departmentType.NoClinic || departmentType.FirstDoctorSpecialization == null || departmentType == emergencyDepartment)
                    {
                        continue;
                    }

                    if (department.AcceptsOutpatients())
                        return true;
                }
            }
            else if (requirement.ConditionType == InsuranceCompanyConditionType.WORKING_HOSPITALIZATION_AT_ANY_SPECIALIZED_DEPARTMENT)
            {
                // Same as the clinic variant above, but an inpatient-accepting specialized
                // department is needed.
                GameDBDepartment emergencyDepartment = Database.Instance.GetEntry<GameDBDepartment>("DPT_EMERGENCY");

                foreach (Department department in Hospital.Instance.m_departments)
                {
                    GameDBDepartment departmentType = department.GetDepartmentType();

                    if (departmentType.NoClinic || departmentType.FirstDoctorSpecialization == null || departmentType == emergencyDepartment)
                    {
                        continue;
                    }

                    if (department.AcceptsInpatients())
                        return true;
                }
            }
            else if (requirement.ConditionType == InsuranceCompanyConditionType.SAVE_PATIENT_AFTER_COLLAPSES)
            {
                // Reads the InsuranceManager counter that ResetTracking zeroes when this objective
                // becomes active.
                if (InsuranceManager.Instance.m_state.m_maxSurvivedCollapses >= requirement.ConditionValue)
                    return true;
            }
            else if (requirement.ConditionType == InsuranceCompanyConditionType.PERFORM_SURGERY)
            {
                // Surgery count since this objective became active, because ResetTracking zeroes
                // it at that point.
                if (InsuranceManager.Instance.m_state.m_surgeries >= requirement.ConditionValue)
                    return true;
            }
            else if (requirement.ConditionType == InsuranceCompanyConditionType.PRESTIGE_AT_ANY_SPECIALIZED_DEPARTMENT
                    && insuranceCheckMode == InsuranceCheckMode.DAY_START)
            {
                GameDBDepartment emergencyDepartment = Database.Instance.GetEntry<GameDBDepartment>("DPT_EMERGENCY");

                foreach (Department department in Hospital.Instance.m_departments)
                {
                    GameDBDepartment departmentType = department.GetDepartmentType();

                    if (departmentType.NoClinic || departmentType.FirstDoctorSpecialization == null || departmentType == emergencyDepartment)
                    {
                        continue;
                    }

                    // Passes when any single specialized department's reputation percentage is
                    // strictly above ConditionValue.
                    if (department.m_departmentPersistentData.m_todaysStatistics.m_reputation * 100f > requirement.ConditionValue)
                        return true;
                }
            }
            else if (requirement.ConditionType == InsuranceCompanyConditionType.TREATED_PATIENTS_PER_DAY_AT_ANY_SPECIALIZED_DEPARTMENT)
            {
                GameDBDepartment emergencyDepartment = Database.Instance.GetEntry<GameDBDepartment>("DPT_EMERGENCY");

                foreach (Department department in Hospital.Instance.m_departments)
                {
                    GameDBDepartment departmentType = department.GetDepartmentType();

                    if (departmentType.NoClinic || departmentType.FirstDoctorSpecialization == null || departmentType == emergencyDepartment)
                    {
                        continue;
                    }

                    // Any one specialized department reaching the count passes; counts are not
                    // summed across departments.
                    int patientsTreatedToday = department.m_departmentPersistentData.m_todaysStatistics.m_treatedPatients;
                    if (patientsTreatedToday >= requirement.ConditionValue)
                    {
                        passed = true;
                    }
                }
            }
            else if (requirement.ConditionType == InsuranceCompanyConditionType.SUCCESSFUL_EVENTS_OF_TYPE)
            {
                // An event type with no entry yet reads as 0.
                int successfulEventsOfType = InsuranceManager.Instance.m_state.m_successfulEventsOfType[requirement.ConditionDatabaseID];
                if (successfulEventsOfType >= requirement.ConditionValue)
                {
                    return true;
                }
            }
            else if (requirement.ConditionType == InsuranceCompanyConditionType.SUCCESSFUL_EVENTS_IN_ROW)
            {
                // The in-a-row counter is kept by InsuranceManager and zeroed by ResetTracking
                // when this objective becomes active.
                if (InsuranceManager.Instance.m_state.m_successfulEventsInARow >= requirement.ConditionValue)
                {
                    return true;
                }
            }
            else if (requirement.ConditionType == InsuranceCompanyConditionType.NUMBER_OF_FULLY_WORKING_DEPARTMENTS)
            {
                // Counts departments working in every way their type allows: a type without a
                // clinic needs inpatients, a type without a first doctor specialization needs
                // outpatients, and any other needs both. Three such departments pass a requirement
                // of 3.
                int totalFullyFunctioningDepartments = 0;

                foreach (Department department in Hospital.Instance.m_departments)
                {
                    GameDBDepartment departmentType = department.m_departmentPersistentData.m_departmentType.Entry;
                    if (departmentType.NoClinic)
                    {
                        if (department.AcceptsInpatients())
                        {
                            ++totalFullyFunctioningDepartments;
                        }
                    }
                    else if (departmentType.FirstDoctorSpecialization == null)
                    {
                        if (department.AcceptsOutpatients())
                        {
                            ++totalFullyFunctioningDepartments;
                        }
                    }
                    else if (department.AcceptsInpatients() && department.AcceptsOutpatients())
                    {
                        ++totalFullyFunctioningDepartments;
                    }
                }
                return totalFullyFunctioningDepartments >= requirement.ConditionValue;
            }
            else if (requirement.ConditionType == InsuranceCompanyConditionType.NO_PATIENTS_SENT_AWAY_OR_WENT_AWAY_DAYS
                    && insuranceCheckMode == InsuranceCheckMode.DAY_START)
            {
                // Streak of past days without sent-away patients from
                // GetDaysWithNoSentAwayPatients; today must also be clean or the streak is 0.
                return requirement.ConditionValue <= GetDaysWithNoSentAwayPatients();
            }
            else if (requirement.ConditionType == InsuranceCompanyConditionType.NO_DEAD_PATIENTS_DAYS
                    && insuranceCheckMode == InsuranceCheckMode.DAY_START)
            {
                // Same streak rule for dead patients, taken from GetDaysWithNoDeadPatients.
                return requirement.ConditionValue <= GetDaysWithNoDeadPatients();
            }
            else if (Database.Instance.GetEntry<GameDBTweakableInt>("DLC_DOC_MODE_MODE_ENABLED") != null)
            {
                // DOCTOR MODE
                if (requirement.ConditionType == InsuranceCompanyConditionType.CREATED_DOCTORS && 
                    InsuranceManager.Instance.m_state.m_createdDoctors == requirement.ConditionValue)
                {
                    // Created doctors must equal ConditionValue exactly rather than merely reach
                    // it, so one more than the target does not pass.
                    passed = true;
                    GlobalEventManager.Instance.OnGlobalEvent(new GlobalEvent
                    {
                        m_eventType = GlobalEventType.GAME_MODE_INSURANCE_OBJECTIVE_FINISHED,
                        m_databaseID = requirement.ConditionType.ToString()
                    });
                }
                if (requirement.ConditionType == InsuranceCompanyConditionType.CREATED_DOCTORS_AT_DEPARTMENT)
                {
                    GameDBDepartment departmentReferenced = Database.Instance.GetEntry<GameDBDepartment>(requirement.ConditionDatabaseID);
                    Department department = MapScriptInterface.Instance.GetDepartmentOfType(departmentReferenced);

                    // The department-level created-doctor count must also equal ConditionValue
                    // exactly.
                    if (department != null && department.m_departmentPersistentData.m_createdDepartmentDoctors == requirement.ConditionValue)
                    {
                        passed = true;
                        GlobalEventManager.Instance.OnGlobalEvent(new GlobalEvent
                        {
                            m_eventType = GlobalEventType.GAME_MODE_INSURANCE_OBJECTIVE_FINISHED,
                            m_databaseID = requirement.ConditionType.ToString()
                        });
                    }
                }
                else if (requirement.ConditionType == InsuranceCompanyConditionType.TREATED_PATIENTS_WITH_INTERN_MODE_AT_DEPARTMENT)
                {
                    GameDBDepartment departmentReferenced = Database.Instance.GetEntry<GameDBDepartment>(requirement.ConditionDatabaseID);
                    Department department = MapScriptInterface.Instance.GetDepartmentOfType(departmentReferenced);

                    if (department != null)
                    {
                        // History plus today, with only positive history entries counted.
                        int totalTreatedPatients = GetPatientsTreatedWithInternModeOnDepartment(department);

                        if (totalTreatedPatients >= requirement.ConditionValue)
                        {
                            passed = true;
                            GlobalEventManager.Instance.OnGlobalEvent(new GlobalEvent
                            {
                                m_eventType = GlobalEventType.GAME_MODE_INSURANCE_OBJECTIVE_FINISHED,
                                m_databaseID = requirement.ConditionType.ToString()
                            });
                        }
                    }
                }
                else if (requirement.ConditionType == InsuranceCompanyConditionType.TREATED_PATIENTS_WITH_RESIDENT_MODE_AT_DEPARTMENT)
                {
                    GameDBDepartment departmentReferenced = Database.Instance.GetEntry<GameDBDepartment>(requirement.ConditionDatabaseID);
                    Department department = MapScriptInterface.Instance.GetDepartmentOfType(departmentReferenced);

                    if (department != null)
                    {
                        int totalTreatedPatients = GetPatientsTreatedWithResidentModeOnDepartment(department);

                        // Unlike the intern check, the resident and specialist checks raise no
                        // GlobalEvent when they pass.
                        if (totalTreatedPatients >= requirement.ConditionValue)
                        {
                            passed = true;
                        }
                    }
                }
                else if (requirement.ConditionType == InsuranceCompanyConditionType.TREATED_PATIENTS_WITH_SPECIALIST_MODE_AT_DEPARTMENT)
                {
                    GameDBDepartment departmentReferenced = Database.Instance.GetEntry<GameDBDepartment>(requirement.ConditionDatabaseID);
                    Department department = MapScriptInterface.Instance.GetDepartmentOfType(departmentReferenced);

                    if (department != null)
                    {
                        int totalTreatedPatients = GetPatientsTreatedWithHardCoreModeOnDepartment(department);

                        if (totalTreatedPatients >= requirement.ConditionValue)
                        {
                            passed = true;
                        }
                    }
                }
                else if (requirement.ConditionType == InsuranceCompanyConditionType.TREATED_CONTROLLED_PATIENTS_AT_DEPARTMENT)
                {
                    GameDBDepartment departmentReferenced = Database.Instance.GetEntry<GameDBDepartment>(requirement.ConditionDatabaseID);
                    Department department = MapScriptInterface.Instance.GetDepartmentOfType(departmentReferenced);

                    if (department != null)
                    {
                        int totalTreatedPatients = GetDoctorControlledPatientsOnDepartment(department);

                        if (totalTreatedPatients >= requirement.ConditionValue)
                        {
                            passed = true;
                        }
                    }
                }
                else if (requirement.ConditionType == InsuranceCompanyConditionType.REACHED_CERTAIN_LEVEL_WITH_CREATED_CHARACTER)
                {
                    // ConditionDatabaseID names the occupation;
                    // GetMaxReachedLevelWithCreatedCharacter returns 0 for any occupation it does
                    // not recognise.
                    int maxReachedLevelWithCreatedCharacter = GetMaxReachedLevelWithCreatedCharacter(requirement.ConditionDatabaseID);
                    if (maxReachedLevelWithCreatedCharacter >= requirement.ConditionValue)
                    {
                        passed = true;
                    }
                }
                else if (requirement.ConditionType == InsuranceCompanyConditionType.NO_DEAD_CONTROLLED_PATIENTS_DAYS)
                {
                    GameDBDepartment departmentReferenced = Database.Instance.GetEntry<GameDBDepartment>(requirement.ConditionDatabaseID);
                    Department department = MapScriptInterface.Instance.GetDepartmentOfType(departmentReferenced);

                    if (department != null)
                    {
                        // Needs a controlled doctor working in the department, otherwise the
                        // streak reads 0.
                        int daysWithNoDeadControlledPatients = GetDaysWithNoDeadControlledPatients(department);
                        if (daysWithNoDeadControlledPatients >= requirement.ConditionValue)
                        {
                            passed = true;
                        }
                    }
                }
                else if (requirement.ConditionType == InsuranceCompanyConditionType.TREATED_CONTROLLED_DOCTORS_PATIENTS_AT_ANY_SPECIALIZED_DEPARTMENT)
                {
                    // ConditionDatabaseID selects which level's today counter is summed over
                    // specialized departments.
                    if (GetTreatedControlledDoctorsPatientsSpecializedDepartments(requirement.ConditionDatabaseID) >= requirement.ConditionValue)
                    {
                        passed = true;
                    }
                }
                else if (requirement.ConditionType == InsuranceCompanyConditionType.CORRECTLY_DIAGNOSED_CONTROLLED_DOCTORS_PATIENTS)
                {
                    // An unrecognised level returns -1, which fails any requirement of 0 or more.
                    if (GetDiagnosedControlledDoctorsPatients(requirement.ConditionDatabaseID) >= requirement.ConditionValue)
                    {
                        passed = true;
                    }
                }
                else if (requirement.ConditionType == InsuranceCompanyConditionType.REACHED_DOCTORS_RATING)
                {
                    // Passes when any controlled doctor's average patient score reaches
                    // ConditionValue; pointers whose entity no longer resolves are skipped.
                    foreach (EntityIDPointer<Entity> doctor in Hospital.Instance.m_state.m_controlledDoctors)
                    {
                        if (doctor.GetEntity() != null && doctor.GetEntity().GetComponent<BehaviorDoctor>().GetAveragePatientScore() >= requirement.ConditionValue)
                        {
                            passed = true;
                            break;
                        }
                    }
                }
            }
            return passed;
        }

        /// <summary>
        /// Sums, over specialized departments only, today's count of patients treated in the chosen
        /// level; history is not included. Example: two qualifying departments with 3 and 4
        /// MEDIUM_MODE patients today give 7 for that level.
        /// </summary>
        private static int GetTreatedControlledDoctorsPatientsSpecializedDepartments(string hardcoreModeLevel)
        {
            int totalTreatedPatients = 0;

            GameDBDepartment emergencyDepartment = Database.Instance.GetEntry<GameDBDepartment>("DPT_EMERGENCY");

            foreach (Department department in Hospital.Instance.m_departments)
            {
                GameDBDepartment departmentType = department.GetDepartmentType();

                if (departmentType.NoClinic || departmentType.FirstDoctorSpecialization == null || departmentType == emergencyDepartment)
                {
                    continue;
                }

                if (hardcoreModeLevel == HARDCORE_LEVEL_1)
                {
                    totalTreatedPatients += department.m_departmentPersistentData.m_todaysStatistics.m_treatedInternModePatients;
                }
                else if (hardcoreModeLevel == HARDCORE_LEVEL_2)
                {
                    totalTreatedPatients += department.m_departmentPersistentData.m_todaysStatistics.m_treatedResidentModePatients;
                }
                else if (hardcoreModeLevel == HARDCORE_LEVEL_3)
                {
                    totalTreatedPatients += department.m_departmentPersistentData.m_todaysStatistics.m_treatedHardCoreModePatients;
                }
            }
            return totalTreatedPatients;
        }

        /// <summary>
        /// Maps a level constant to its InsuranceManager counter and returns -1 for anything else.
        /// </summary>
        private static int GetDiagnosedControlledDoctorsPatients(string hardcoreModeLevel)
        {
            if (hardcoreModeLevel == HARDCORE_LEVEL_1)
            {
                return InsuranceManager.Instance.m_state.m_controlledDoctorsCorrectDiagnosesHardcoreMode1;
            }
            else if (hardcoreModeLevel == HARDCORE_LEVEL_2)
            {
                return InsuranceManager.Instance.m_state.m_controlledDoctorsCorrectDiagnosesHardcoreMode2; 
            }
            else if (hardcoreModeLevel == HARDCORE_LEVEL_3)
            {
                return InsuranceManager.Instance.m_state.m_controlledDoctorsCorrectDiagnosesHardcoreMode3;
            }
            return -1;
        }

        /// <summary>
        /// Length of the streak of days without untreated patients. It is 0 if today already has
        /// any; otherwise history is walked from the newest entry back, counting clean days until
        /// one with untreated patients. History 2, 0, 0 (oldest first) with a clean today gives 2,
        /// since today itself is not counted.
        /// </summary>
        private static int GetDaysWithNoSentAwayPatients()
        {
            int daysWithNoSentAwayPatients = 0;
            if (Hospital.Instance.m_state.m_dailyStatistics.m_untreatedPatients == 0)
            {
                for (int index = Hospital.Instance.m_state.m_statisticsHistory.Count - 1; index >= 0; --index)
                {
                    if (Hospital.Instance.m_state.m_statisticsHistory[index].m_untreatedPatients > 0)
                    {
                        return daysWithNoSentAwayPatients;
                    }
                    ++daysWithNoSentAwayPatients;
                }
            }
            return daysWithNoSentAwayPatients;
        }

        /// <summary>
        /// Same streak logic as GetDaysWithNoSentAwayPatients, applied to dead patients.
        /// </summary>
        private static int GetDaysWithNoDeadPatients()
        {
            int daysWithNoDeadPatients = 0;
            if (Hospital.Instance.m_state.m_dailyStatistics.m_deadPatients == 0)
            {
                for (int index = Hospital.Instance.m_state.m_statisticsHistory.Count - 1; index >= 0; --index)
                {
                    if (Hospital.Instance.m_state.m_statisticsHistory[index].m_deadPatients > 0)
                    {
                        return daysWithNoDeadPatients;
                    }
                    ++daysWithNoDeadPatients;
                }
            }
            return daysWithNoDeadPatients;
        }

        /// <summary>
        /// Streak of history entries with no dead controlled patients in this department. Today
        /// must be 0 and a controlled doctor must work here; history is then walked newest first
        /// and stops at any nonzero entry, including the -1 that ResetControlledDeadPatients
        /// writes, so right after a reset the streak is 0.
        /// </summary>
        public static int GetDaysWithNoDeadControlledPatients(Department department)
        {
            int daysWithNoDeadControlledPatientsEntries = 0;
            if (department.m_departmentPersistentData.m_todaysStatistics.m_deadControlledPatients == 0 && CheckControlledDoctors(department))
            {
                for (int index = department.m_departmentPersistentData.m_statistics.Count - 1; index >= 0; --index)
                {
                    if (department.m_departmentPersistentData.m_statistics[index].m_deadControlledPatients != 0)
                    {
                        return daysWithNoDeadControlledPatientsEntries;
                    }
                    ++daysWithNoDeadControlledPatientsEntries;
                }
            }
            return daysWithNoDeadControlledPatientsEntries;
        }

        /// <summary>
        /// Sums positive history entries and adds today's value; after ResetTracking all of them
        /// are 0, so the total restarts from 0.
        /// </summary>
        private static int GetPatientsTreatedWithInternModeOnDepartment(Department department)
        {
            int totalTreatedPatients = 0;
            for (int index = department.m_departmentPersistentData.m_statistics.Count - 1; index >= 0; --index)
            {
                if (department.m_departmentPersistentData.m_statistics[index].m_treatedInternModePatients > 0)
                {
                    totalTreatedPatients += department.m_departmentPersistentData.m_statistics[index].m_treatedInternModePatients;
                }
            }
            return totalTreatedPatients + department.m_departmentPersistentData.m_todaysStatistics.m_treatedInternModePatients;
        }

        /// <summary>
        /// Resident-mode counterpart of the intern sum, with the same rule of positive history plus
        /// today.
        /// </summary>
        private static int GetPatientsTreatedWithResidentModeOnDepartment(Department department)
        {
            int totalTreatedPatients = 0;
            for (int index = department.m_departmentPersistentData.m_statistics.Count - 1; index >= 0; --index)
            {
                if (department.m_departmentPersistentData.m_statistics[index].m_treatedResidentModePatients > 0)
                {
                    totalTreatedPatients += department.m_departmentPersistentData.m_statistics[index].m_treatedResidentModePatients;
                }
            }
            return totalTreatedPatients + department.m_departmentPersistentData.m_todaysStatistics.m_treatedResidentModePatients;
        }

        /// <summary>
        /// Specialist-mode sum, read from the hard-core counters, with the same history-plus-today
        /// rule.
        /// </summary>
        private static int GetPatientsTreatedWithHardCoreModeOnDepartment(Department department)
        {
            int totalTreatedPatients = 0;
            for (int index = department.m_departmentPersistentData.m_statistics.Count - 1; index >= 0; --index)
            {
                if (department.m_departmentPersistentData.m_statistics[index].m_treatedHardCoreModePatients > 0)
                {
                    totalTreatedPatients += department.m_departmentPersistentData.m_statistics[index].m_treatedHardCoreModePatients;
                }
            }
            return totalTreatedPatients + department.m_departmentPersistentData.m_todaysStatistics.m_treatedHardCoreModePatients;
        }
       
        /// <summary>
        /// Sums controlled-doctor patients the same way, history plus today.
        /// </summary>
        private static int GetDoctorControlledPatientsOnDepartment(Department department)
        {
            int totalTreatedPatients = 0;
            for (int index = department.m_departmentPersistentData.m_statistics.Count - 1; index >= 0; --index)
            {
                if (department.m_departmentPersistentData.m_statistics[index].m_controlledDoctorPatients > 0)
                {
                    totalTreatedPatients += department.m_departmentPersistentData.m_statistics[index].m_controlledDoctorPatients;
                }
            }
            return totalTreatedPatients + department.m_departmentPersistentData.m_todaysStatistics.m_controlledDoctorPatients;
        }

        /// <summary>
        /// Highest level among player-created employees of the given occupation; characters without
        /// an EmployeeComponent are ignored. Recognised values are DOCTOR, NURSE, LAB_SPECIALIST
        /// and JANITOR, each identified by its behavior component, and any other value returns 0.
        /// </summary>
        private static int GetMaxReachedLevelWithCreatedCharacter(string characterType)
        {
            int maxReachedLevelWithCreatedCharacter = 0;
            foreach (Entity charachter in Hospital.Instance.m_characters)
            {
                if (charachter.GetComponent<EmployeeComponent>() != null)
                {
                    if (charachter.GetComponent<EmployeeComponent>().m_state.m_playerCreatedCharacter)
                    {
                        if (characterType == "DOCTOR")
                        {
                            if (charachter.GetComponent<BehaviorDoctor>() != null)
                            {
                                if (charachter.GetComponent<EmployeeComponent>().m_state.m_level > maxReachedLevelWithCreatedCharacter)
                                {
                                    maxReachedLevelWithCreatedCharacter = charachter.GetComponent<EmployeeComponent>().m_state.m_level;
                                }
                            }
                        }
                        else if (characterType == "NURSE")
                        {
                            if (charachter.GetComponent<BehaviorNurse>() != null)
                            {
                                if (charachter.GetComponent<EmployeeComponent>().m_state.m_level > maxReachedLevelWithCreatedCharacter)
                                {
                                    maxReachedLevelWithCreatedCharacter = charachter.GetComponent<EmployeeComponent>().m_state.m_level;
                                }
                            }
                        }
                        else if (characterType == "LAB_SPECIALIST")
                        {
                            if (charachter.GetComponent<BehaviorLabSpecialist>() != null)
                            {
                                if (charachter.GetComponent<EmployeeComponent>().m_state.m_level > maxReachedLevelWithCreatedCharacter)
                                {
                                    maxReachedLevelWithCreatedCharacter = charachter.GetComponent<EmployeeComponent>().m_state.m_level;
                                }
                            }
                        }
                        else if (characterType == "JANITOR")
                        {
                            if (charachter.GetComponent<BehaviorJanitor>() != null)
                            {
                                if (charachter.GetComponent<EmployeeComponent>().m_state.m_level > maxReachedLevelWithCreatedCharacter)
                                {
                                    maxReachedLevelWithCreatedCharacter = charachter.GetComponent<EmployeeComponent>().m_state.m_level;
                                }
                            }
                        }
                    }
                }
            }
            return maxReachedLevelWithCreatedCharacter;
        }

        /// <summary>
        /// True when at least one controlled doctor's behavior reports this department. Each
        /// controlled-doctor pointer must resolve to an entity with a Behavior component.
        /// </summary>
        public static bool CheckControlledDoctors(Department department)
        {
            if (Hospital.Instance.m_state.m_controlledDoctors.Count > 0)
            { 
                foreach (EntityIDPointer<Entity> doctor in Hospital.Instance.m_state.m_controlledDoctors)
                {
                    if (doctor.GetEntity().GetComponent<Behavior>().GetDepartment() == department)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Restarts every no-dead-controlled-patients streak. Today's department counters become 0,
        /// which counts as clean, while every history entry becomes -1, which
        /// GetDaysWithNoDeadControlledPatients treats as a break; the hospital-wide daily value is
        /// set to -1.
        /// </summary>
        public static void ResetControlledDeadPatients()
        {
            Hospital.Instance.m_state.m_dailyStatistics.m_deadControlledPatients = -1;
            foreach (Department department in Hospital.Instance.m_departments)
            {
                if (department != null)
                {
                    department.m_departmentPersistentData.m_todaysStatistics.m_deadControlledPatients = 0;
                    for (int i = department.m_departmentPersistentData.m_statistics.Count - 1; i >= 0; i--)
                    {
                        department.m_departmentPersistentData.m_statistics[i].m_deadControlledPatients = -1;
                    }
                }
            }
        }

        /// <summary>
        /// Gives each player-created employee the points on its main qualification; employees not
        /// created by the player get nothing.
        /// </summary>
        public static void AddExperiencePointToCreatedCharacters(int experiencePoints)
        {
            if (Hospital.Instance.m_characters.Count > 0)
            {
                foreach (Entity character in Hospital.Instance.m_characters)
                {
                    if (character.GetComponent<EmployeeComponent>() != null)
                    {
                        if (character.GetComponent<EmployeeComponent>().m_state.m_playerCreatedCharacter)
                        {
                            character.GetComponent<EmployeeComponent>().AddSkillPointsToMainQualification(experiencePoints);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds the points to every controlled doctor; each pointer must resolve to an entity with
        /// an EmployeeComponent.
        /// </summary>
        public static void AddExperiencePointToPlayerControlledDoctors(int experiencePoints)
        {
            if (Hospital.Instance.m_state.m_controlledDoctors.Count > 0)
            {
                foreach (EntityIDPointer<Entity> doctor in Hospital.Instance.m_state.m_controlledDoctors)
                {
                    doctor.GetEntity().GetComponent<EmployeeComponent>().AddSkillPointsToMainQualification(experiencePoints);
                }
            }
        }

        /// <summary>
        /// Builds the localized text for a requirement, keyed by the condition type name with
        /// ConditionValue and, for some types, a localized entry name as arguments. Counter types
        /// append live progress as current/target, so 3 surgeries of 5 gives ': 3/5'. Types without
        /// a branch, and doctor-mode types when the tweakable entry is absent, yield
        /// UNKNOWN_REQUIREMENT.
        /// </summary>
        public static string GetRequirementLocalizedText(GameDBInsuranceCompanyRequirement requirement)
        {
            if (requirement.ConditionType == InsuranceCompanyConditionType.TREATMENT_SUCCESS_RATE ||
                requirement.ConditionType == InsuranceCompanyConditionType.REACHED_DOCTORS_RATING)
            {
                // Percentage types pass the value with a % sign appended, so 80 becomes 80%.
                return StringTable.GetInstance().GetLocalizedText(requirement.ConditionType.ToString(), requirement.ConditionValue + "%");
            }
            if (requirement.ConditionType == InsuranceCompanyConditionType.TREATED_PATIENTS ||
                requirement.ConditionType == InsuranceCompanyConditionType.TREATED_PATIENTS_PER_DAY ||
                requirement.ConditionType == InsuranceCompanyConditionType.TREATED_IMMOBILE_PATIENTS ||
                requirement.ConditionType == InsuranceCompanyConditionType.NUMBER_OF_AMBULANCES ||
                requirement.ConditionType == InsuranceCompanyConditionType.BALANCE ||
                requirement.ConditionType == InsuranceCompanyConditionType.PROFITABLE_DAYS ||
                requirement.ConditionType == InsuranceCompanyConditionType.BANK_BALANCE ||
                requirement.ConditionType == InsuranceCompanyConditionType.PRESTIGE ||
                requirement.ConditionType == InsuranceCompanyConditionType.SAVE_PATIENT_AFTER_COLLAPSES ||
                requirement.ConditionType == InsuranceCompanyConditionType.TREATED_PATIENTS_PER_DAY_AT_ANY_SPECIALIZED_DEPARTMENT||
                requirement.ConditionType == InsuranceCompanyConditionType.NUMBER_OF_FULLY_WORKING_DEPARTMENTS)
            {
                return StringTable.GetInstance().GetLocalizedText(requirement.ConditionType.ToString(), requirement.ConditionValue.ToString());
            }
            if (requirement.ConditionType == InsuranceCompanyConditionType.SUCCESSFUL_EVENTS_IN_ROW)
            {
                return StringTable.GetInstance().GetLocalizedText(requirement.ConditionType.ToString(), requirement.ConditionValue.ToString()) + 
                ": " + InsuranceManager.Instance.m_state.m_successfulEventsInARow + "/" + requirement.ConditionValue;
            }
            if (requirement.ConditionType == InsuranceCompanyConditionType.PERFORM_SURGERY)
            {
                return StringTable.GetInstance().GetLocalizedText(requirement.ConditionType.ToString(), requirement.ConditionValue.ToString()) +
                ": " + InsuranceManager.Instance.m_state.m_surgeries + "/" + requirement.ConditionValue;
            }
            if (requirement.ConditionType == InsuranceCompanyConditionType.NO_PATIENTS_SENT_AWAY_OR_WENT_AWAY_DAYS)
            {
                return StringTable.GetInstance().GetLocalizedText(requirement.ConditionType.ToString(), requirement.ConditionValue.ToString()) +
                ": " + GetDaysWithNoSentAwayPatients() + "/" + requirement.ConditionValue;
            }
            if (requirement.ConditionType == InsuranceCompanyConditionType.NO_DEAD_PATIENTS_DAYS)
            {
                return StringTable.GetInstance().GetLocalizedText(requirement.ConditionType.ToString(), requirement.ConditionValue.ToString()) + 
                ": " + GetDaysWithNoDeadPatients() + "/" + requirement.ConditionValue;
            }
            if (requirement.ConditionType == InsuranceCompanyConditionType.TREATED_PATIENTS_PER_DAY_AT_DEPARTMENT ||
                requirement.ConditionType == InsuranceCompanyConditionType.PRESTIGE_AT_DEPARTMENT ||
                requirement.ConditionType == InsuranceCompanyConditionType.PROFIT_PER_DAY_AT_DEPARTMENT)
            {
                // Department-based types pass the value and the department's localized name as two
                // arguments.
                string departmentLocalizedName = StringTable.GetInstance().GetLocalizedText(Database.Instance.GetEntry<GameDBDepartment>(requirement.ConditionDatabaseID));
                return StringTable.GetInstance().GetLocalizedText(requirement.ConditionType.ToString(), requirement.ConditionValue.ToString(), departmentLocalizedName);
            }
            if (requirement.ConditionType == InsuranceCompanyConditionType.PRESTIGE_AT_ANY_SPECIALIZED_DEPARTMENT)
            {
                return StringTable.GetInstance().GetLocalizedText(requirement.ConditionType.ToString(), requirement.ConditionValue + "%");
            }
            if (requirement.ConditionType == InsuranceCompanyConditionType.WORKING_ROOMS)
            {
                string entryLocalizedNameID = StringTable.GetInstance().GetLocalizedText(Database.Instance.GetEntry<GameDBRoomType>(requirement.ConditionDatabaseID));
                return StringTable.GetInstance().GetLocalizedText(requirement.ConditionType.ToString(), requirement.ConditionValue.ToString(), entryLocalizedNameID);
            }
            if (requirement.ConditionType == InsuranceCompanyConditionType.WORKING_CLINIC_AT_DEPARTMENT ||
                requirement.ConditionType == InsuranceCompanyConditionType.WORKING_HOSPITALIZATION_AT_DEPARTMENT)
            {
                string entryLocalizedNameID = StringTable.GetInstance().GetLocalizedText(Database.Instance.GetEntry<GameDBDepartment>(requirement.ConditionDatabaseID));
                return StringTable.GetInstance().GetLocalizedText(requirement.ConditionType.ToString(), entryLocalizedNameID);
            }
            if (requirement.ConditionType == InsuranceCompanyConditionType.SUCCESSFUL_EVENTS_OF_TYPE)
            {
                string entryLocalizedNameID = StringTable.GetInstance().GetLocalizedText(Database.Instance.GetEntry<GameDBEvent>(requirement.ConditionDatabaseID));
                // Progress is read from the same dictionary as IsRequirementPassed, so the shown
                // count matches the check.
                int successfulEventsOfType = InsuranceManager.Instance.m_state.m_successfulEventsOfType[requirement.ConditionDatabaseID];
                return StringTable.GetInstance().GetLocalizedText(requirement.ConditionType.ToString(), requirement.ConditionValue.ToString(), entryLocalizedNameID) +
                ": " + successfulEventsOfType + "/" + requirement.ConditionValue;
            }
            if (requirement.ConditionType == InsuranceCompanyConditionType.WORKING_CLINIC_AT_ANY_SPECIALIZED_DEPARTMENT ||
                requirement.ConditionType == InsuranceCompanyConditionType.WORKING_HOSPITALIZATION_AT_ANY_SPECIALIZED_DEPARTMENT)
            {
                return StringTable.GetInstance().GetLocalizedText(requirement.ConditionType.ToString());
            }
            if (Database.Instance.GetEntry<GameDBTweakableInt>("DLC_DOC_MODE_MODE_ENABLED") != null)
            {
                if (requirement.ConditionType == InsuranceCompanyConditionType.CREATED_DOCTORS)
                {
                    return StringTable.GetInstance().GetLocalizedText(requirement.ConditionType.ToString(), requirement.ConditionValue.ToString()) + 
                    ": " + InsuranceManager.Instance.m_state.m_createdDoctors + "/" + requirement.ConditionValue;
                }
                if (requirement.ConditionType == InsuranceCompanyConditionType.CREATED_DOCTORS_AT_DEPARTMENT)
                {
                    GameDBDepartment departmentReferenced = Database.Instance.GetEntry<GameDBDepartment>(requirement.ConditionDatabaseID);
                    // The department is dereferenced for its progress count, so one of that type
                    // must exist on the map.
                    Department department = MapScriptInterface.Instance.GetDepartmentOfType(departmentReferenced);
                    string entryLocalizedNameID = StringTable.GetInstance().GetLocalizedText(departmentReferenced);
                    return StringTable.GetInstance().GetLocalizedText(requirement.ConditionType.ToString(), requirement.ConditionValue.ToString(), entryLocalizedNameID) +
                    ": " + department.m_departmentPersistentData.m_createdDepartmentDoctors + "/" + requirement.ConditionValue;
                }
                if (requirement.ConditionType == InsuranceCompanyConditionType.TREATED_PATIENTS_WITH_INTERN_MODE_AT_DEPARTMENT)
                {
                    GameDBDepartment departmentReferenced = Database.Instance.GetEntry<GameDBDepartment>(requirement.ConditionDatabaseID);
                    Department department = MapScriptInterface.Instance.GetDepartmentOfType(departmentReferenced);
                    string entryLocalizedNameID = StringTable.GetInstance().GetLocalizedText(departmentReferenced);
                    return StringTable.GetInstance().GetLocalizedText(requirement.ConditionType.ToString(), requirement.ConditionValue.ToString(), entryLocalizedNameID) +
                    ": " + GetPatientsTreatedWithInternModeOnDepartment(department) + "/" + requirement.ConditionValue;
                }
                if (requirement.ConditionType == InsuranceCompanyConditionType.TREATED_PATIENTS_WITH_RESIDENT_MODE_AT_DEPARTMENT)
                {
                    GameDBDepartment departmentReferenced = Database.Instance.GetEntry<GameDBDepartment>(requirement.ConditionDatabaseID);
                    Department department = MapScriptInterface.Instance.GetDepartmentOfType(departmentReferenced);
                    string entryLocalizedNameID = StringTable.GetInstance().GetLocalizedText(departmentReferenced);
                    return StringTable.GetInstance().GetLocalizedText(requirement.ConditionType.ToString(), requirement.ConditionValue.ToString(), entryLocalizedNameID) +
                    ": " + GetPatientsTreatedWithResidentModeOnDepartment(department) + "/" + requirement.ConditionValue;
                }
                if (requirement.ConditionType == InsuranceCompanyConditionType.TREATED_PATIENTS_WITH_SPECIALIST_MODE_AT_DEPARTMENT)
                {
                    GameDBDepartment departmentReferenced = Database.Instance.GetEntry<GameDBDepartment>(requirement.ConditionDatabaseID);
                    Department department = MapScriptInterface.Instance.GetDepartmentOfType(departmentReferenced);
                    string entryLocalizedNameID = StringTable.GetInstance().GetLocalizedText(departmentReferenced);
                    return StringTable.GetInstance().GetLocalizedText(requirement.ConditionType.ToString(), requirement.ConditionValue.ToString(), entryLocalizedNameID) +
                    ": " + GetPatientsTreatedWithHardCoreModeOnDepartment(department) + "/" + requirement.ConditionValue;
                }
                if (requirement.ConditionType == InsuranceCompanyConditionType.TREATED_CONTROLLED_PATIENTS_AT_DEPARTMENT)
                {
                    GameDBDepartment departmentReferenced = Database.Instance.GetEntry<GameDBDepartment>(requirement.ConditionDatabaseID);
                    Department department = MapScriptInterface.Instance.GetDepartmentOfType(departmentReferenced);
                    string entryLocalizedNameID = StringTable.GetInstance().GetLocalizedText(departmentReferenced);
                    return StringTable.GetInstance().GetLocalizedText(requirement.ConditionType.ToString(), requirement.ConditionValue.ToString(), entryLocalizedNameID) +
                    ": " + GetDoctorControlledPatientsOnDepartment(department) + "/" + requirement.ConditionValue;
                }
                if (requirement.ConditionType == InsuranceCompanyConditionType.REACHED_CERTAIN_LEVEL_WITH_CREATED_CHARACTER)
                {
                    // The level text key is formed from the occupation, _LEVEL_ and the value, and
                    // the occupation name from the OCCUPATION_ prefix.
                    return StringTable.GetInstance().GetLocalizedText(requirement.ConditionType.ToString(),
                        StringTable.GetInstance().GetLocalizedText(requirement.ConditionDatabaseID + "_LEVEL_" + requirement.ConditionValue),
                        StringTable.GetInstance().GetLocalizedText("OCCUPATION_" + requirement.ConditionDatabaseID));
                }
                if (requirement.ConditionType == InsuranceCompanyConditionType.NO_DEAD_CONTROLLED_PATIENTS_DAYS)
                {
                    GameDBDepartment departmentReferenced = Database.Instance.GetEntry<GameDBDepartment>(requirement.ConditionDatabaseID);
                    Department department = MapScriptInterface.Instance.GetDepartmentOfType(departmentReferenced);
                    string entryLocalizedNameID = StringTable.GetInstance().GetLocalizedText(departmentReferenced);
                    return StringTable.GetInstance().GetLocalizedText(requirement.ConditionType.ToString(), requirement.ConditionValue.ToString(), entryLocalizedNameID) +
                       ": " + GetDaysWithNoDeadControlledPatients(department) + "/" + requirement.ConditionValue;
                }
                if (requirement.ConditionType == InsuranceCompanyConditionType.CORRECTLY_DIAGNOSED_CONTROLLED_DOCTORS_PATIENTS)
                {
                    return StringTable.GetInstance().GetLocalizedText(requirement.ConditionType.ToString(), StringTable.GetInstance().GetLocalizedText(requirement.ConditionDatabaseID)) +
                    ": " + GetDiagnosedControlledDoctorsPatients(requirement.ConditionDatabaseID) + "/" + requirement.ConditionValue;
                }
                if (requirement.ConditionType == InsuranceCompanyConditionType.TREATED_CONTROLLED_DOCTORS_PATIENTS_AT_ANY_SPECIALIZED_DEPARTMENT)
                {
                    return StringTable.GetInstance().GetLocalizedText(requirement.ConditionType.ToString(), StringTable.GetInstance().GetLocalizedText(requirement.ConditionDatabaseID)) +
                    ": " + GetTreatedControlledDoctorsPatientsSpecializedDepartments(requirement.ConditionDatabaseID) + "/" + requirement.ConditionValue;
                }
            }
            
            return "UNKNOWN_REQUIREMENT";
        }

        /// <summary>
        /// Localized description of a reward, keyed by the reward type name. It is an instance
        /// method because the extra-patient rewards show this company's per-day extras rather than
        /// RewardParam. Unhandled types return UNKNOWN_REWARD.
        /// </summary>
        public string GetRewardLocalizedText(GameDBInsuranceCompanyReward reward)
        {
            switch (reward.RewardType)
            {
                case InsuranceCompanyReward.UNLOCK_ROOM:
                    string roomName = StringTable.GetInstance().GetLocalizedText(Database.Instance.GetEntry<GameDBRoomType>(reward.RewardParam));
                    return StringTable.GetInstance().GetLocalizedText(reward.RewardType.ToString(), roomName);

                case InsuranceCompanyReward.UNLOCK_DEPARTMENT:
                    string departmentName = StringTable.GetInstance().GetLocalizedText(Database.Instance.GetEntry<GameDBDepartment>(reward.RewardParam));
                    return StringTable.GetInstance().GetLocalizedText(reward.RewardType.ToString(), departmentName);

                case InsuranceCompanyReward.UNLOCK_DEPARTMENT_HOSPITALIZATION:
                    string hospitalizedDepartmentName = StringTable.GetInstance().GetLocalizedText(Database.Instance.GetEntry<GameDBDepartment>(reward.RewardParam));
                    return StringTable.GetInstance().GetLocalizedText(reward.RewardType.ToString(), hospitalizedDepartmentName);

                case InsuranceCompanyReward.MONEY_GRANT:
                    return StringTable.GetInstance().GetLocalizedText(reward.RewardType.ToString(), reward.RewardParam);
                case InsuranceCompanyReward.GET_GREAT_INTERNS:
                    return StringTable.GetInstance().GetLocalizedText(reward.RewardType.ToString(), reward.RewardParam);
                case InsuranceCompanyReward.MORE_MOBILE_PATIENTS:
                    int extraPatientsPerDay = m_gameDBInsuranceCompany.Entry.UnlockedExtraPatientsPerDay;
                    return StringTable.GetInstance().GetLocalizedText(reward.RewardType.ToString(), extraPatientsPerDay.ToString());

                case InsuranceCompanyReward.MORE_IMMOBILE_PATIENTS:
                    int extraImmobilePerDay = m_gameDBInsuranceCompany.Entry.UnlockedExtraImmobilePerDay;
                    return StringTable.GetInstance().GetLocalizedText(reward.RewardType.ToString(), extraImmobilePerDay.ToString());
  
                case InsuranceCompanyReward.UNLOCK_EVENT:
                    string eventName = StringTable.GetInstance().GetLocalizedText(Database.Instance.GetEntry<GameDBEvent>(reward.RewardParam));
                    return StringTable.GetInstance().GetLocalizedText(reward.RewardType.ToString(), eventName);
                case InsuranceCompanyReward.SET_MOBILE_PATIENT_COUNT:
                    return StringTable.GetInstance().GetLocalizedText(reward.RewardType.ToString(), reward.RewardParam);
                case InsuranceCompanyReward.SET_IMMOBILE_PATIENT_COUNT:
                    return StringTable.GetInstance().GetLocalizedText(reward.RewardType.ToString(), reward.RewardParam);
                case InsuranceCompanyReward.PRESTIGE_BONUS:
                    // The prestige bonus text gets the percent with a % sign and the duration.
                    return StringTable.GetInstance().GetLocalizedText(reward.RewardType.ToString(), reward.RewardParam + "%", reward.RewardDuration);
                // These reward types take no parameter in their text.
                case InsuranceCompanyReward.NONE:
                case InsuranceCompanyReward.UNLOCK_AMBULANCES:
                case InsuranceCompanyReward.FINISH_DEMO:
                case InsuranceCompanyReward.UNLOCK_ALL_HOSPITALIZATIONS:
                case InsuranceCompanyReward.UNLOCK_EVENTS:
                case InsuranceCompanyReward.UNLOCK_RANDOM_EVENTS:
                    return StringTable.GetInstance().GetLocalizedText(reward.RewardType.ToString());
                case InsuranceCompanyReward.EXPERIENCE_POINTS_FOR_CREATED_CHARACTERS:
                    return StringTable.GetInstance().GetLocalizedText(reward.RewardType.ToString(), reward.RewardParam);
                case InsuranceCompanyReward.EXPERIENCE_POINTS_FOR_CONTROLLED_DOCTORS:
                    return StringTable.GetInstance().GetLocalizedText(reward.RewardType.ToString(), reward.RewardParam);
                default:
                    return "UNKNOWN_REWARD";
            }
        }
        
        /// <summary>
        /// Applies a passed objective's reward. Numeric rewards store their amount in RewardParam
        /// as a string read with int.Parse, which throws on text that is not a whole number. Types
        /// not listed, such as FINISH_DEMO, do nothing here.
        /// </summary>
        void ProcessReward(GameDBInsuranceCompanyReward reward, InsuranceCheckMode insuranceCheckMode)
        {
            switch (reward.RewardType)
            {
                case InsuranceCompanyReward.UNLOCK_ROOM:

                    InsuranceManager.Instance.UnlockRoom(Database.Instance.GetEntry<GameDBRoomType>(reward.RewardParam));
                    break;

                case InsuranceCompanyReward.UNLOCK_DEPARTMENT:
                    // A department of this type must exist on the map, because Unlock is called on
                    // the lookup result directly.
                    GameDBDepartment departmentReferenced = Database.Instance.GetEntry<GameDBDepartment>(reward.RewardParam);
                    Department department = MapScriptInterface.Instance.GetDepartmentOfType(departmentReferenced);
                    department.Unlock();
                    break;

                case InsuranceCompanyReward.UNLOCK_DEPARTMENT_HOSPITALIZATION:
                    GameDBDepartment hospitalizedDepartmentReferenced = Database.Instance.GetEntry<GameDBDepartment>(reward.RewardParam);
                    Department hospitalizedDepartment = MapScriptInterface.Instance.GetDepartmentOfType(hospitalizedDepartmentReferenced);

                    hospitalizedDepartment.UnlockHospitalization();
                    break;

                case InsuranceCompanyReward.MONEY_GRANT:
                    // At day start the grant is also added to the daily profit figure so the day's
                    // statistics include it; at other times only the payment is made.
                    Hospital.Instance.Pay(int.Parse(reward.RewardParam), PaymentCategory.INSURANCE_OBJECTIVES);
                    if (insuranceCheckMode == InsuranceCheckMode.DAY_START)
                    {
                        Hospital.Instance.m_state.m_dailyStatistics.m_profit += int.Parse(reward.RewardParam);
                    }
                    break;
                case InsuranceCompanyReward.MORE_IMMOBILE_PATIENTS:
                    // Takes effect at once: counts are recomputed with yesterday's prestige and
                    // the generated immobile patients are dismissed and regenerated with the new
                    // count.
                    m_unlockedExtraImmobilePatients = true;

                    CalculatePatientCounts(true);
                    RespawnImmobilePatients();
                    break;
                case InsuranceCompanyReward.MORE_MOBILE_PATIENTS:
                    // Takes effect only on the next CalculatePatientCounts call.
                    m_unlockedExtraPatients = true;
                    break;

                case InsuranceCompanyReward.UNLOCK_AMBULANCES:
                    InsuranceManager.Instance.m_state.m_ambulancesUnlocked = true;
                    break;

                case InsuranceCompanyReward.UNLOCK_EVENT:
                    InsuranceManager.Instance.UnlockEvent(Database.Instance.GetEntry<GameDBEvent>(reward.RewardParam));
                    break;
                case InsuranceCompanyReward.GET_GREAT_INTERNS:
                    InsuranceManager.Instance.m_state.m_rewardedGreatInterns += int.Parse(reward.RewardParam);
                    break;
                case InsuranceCompanyReward.PRESTIGE_BONUS:
                    // Keeps the longer of the remaining and new duration while the percent is
                    // replaced: 2 days left plus a new 5-day 10% bonus gives 5 days at 10%. A
                    // negative leftover counter always loses to the new duration.
                    m_prestigeBonusDaysLeft = Math.Max(m_prestigeBonusDaysLeft, int.Parse(reward.RewardDuration));
                    m_prestigeBonusPercent = int.Parse(reward.RewardParam);
                    break;
                case InsuranceCompanyReward.UNLOCK_ALL_HOSPITALIZATIONS:
                    foreach (Department hospitalDepartment in Hospital.Instance.m_departments)
                    {
                        hospitalDepartment.UnlockHospitalization();
                    }
                    break;
                case InsuranceCompanyReward.SET_MOBILE_PATIENT_COUNT:
                    // A value above 0 overrides the base count in CalculatePatientCounts; 0
                    // restores the entry's default.
                    m_currentPatients = int.Parse(reward.RewardParam);
                    break;
                case InsuranceCompanyReward.SET_IMMOBILE_PATIENT_COUNT:
                    m_currentImmobilePatients = int.Parse(reward.RewardParam);
                    break;

                case InsuranceCompanyReward.UNLOCK_EVENTS:
                    InsuranceManager.Instance.m_state.m_eventsUnlocked = true;
                    break;

                case InsuranceCompanyReward.UNLOCK_RANDOM_EVENTS:
                    InsuranceManager.Instance.m_state.m_randomEventsUnlocked = true;
                    break;

                case InsuranceCompanyReward.EXPERIENCE_POINTS_FOR_CREATED_CHARACTERS:
                    AddExperiencePointToCreatedCharacters(int.Parse(reward.RewardParam));
                    break;

                case InsuranceCompanyReward.EXPERIENCE_POINTS_FOR_CONTROLLED_DOCTORS:
                    AddExperiencePointToPlayerControlledDoctors(int.Parse(reward.RewardParam));
                    break;

                case InsuranceCompanyReward.NONE:
                    break;
            }
        }
        #endregion

        #region Spawn

        /// <summary>
        /// Decides for each tracked patient whether it leaves this company's list or returns.
        /// Checks run in order and the first match wins: event patients are kept, forceDelete drops
        /// the rest, then finished, sent-away, ambulance-reserving, dead, unwanted immobile and
        /// wrong-insurance patients are dismissed. Patients that left after a wrong diagnosis or
        /// with lab work pending come back as new arrivals, other leavers are dismissed, and the
        /// rest stay.
        /// </summary>
        public void RecyclePatients(bool forceDelete = false)
        {
            foreach (PatientSpawnSlot slot in m_patients)
            {
                // A pointer failing CheckEntity is emptied without dismissing anything.
                if (slot.m_patient != null && !slot.m_patient.CheckEntity())
                {
                    slot.m_patient = null;
                    continue;
                }

                if (slot.m_patient != null && slot.m_patient.GetEntity() != null)
                {
                    Entity patient = slot.m_patient.GetEntity();
                    BehaviorPatient bp = patient.GetComponent<BehaviorPatient>();
                    if (bp != null)
                    {

                        //don't remove event patient
                        if (bp.m_state.m_eventState == PatientEventState.ACTIVE)
                        {
                            continue;
                        }

                        // change the event patient state back to event finished state
                        // as the next day the event is finished
                        if (bp.m_state.m_eventState ==  PatientEventState.HOSPITAL_FINISHED)
                        {
                            bp.m_state.m_eventState = PatientEventState.EVENT_FINISHED;
                            continue;
                        }

                        // forceDelete still spares event patients, because those checks come
                        // first.
                        if (forceDelete)
                        {
                            ClearSlot(slot);
                            continue;
                        }

                        ProcedureComponent procedure = patient.GetComponent<ProcedureComponent>();
                        // && binds tighter than ||: either not busy, correctly treated and not
                        // overridden by hospitalization, or sent away and not overridden. Such a
                        // patient then goes if it was sent away or home, or has no lab procedures
                        // queued; otherwise the later checks still apply.
                        if (!procedure.IsBusy() && bp.HasBeenCorrectlyTreated() && bp.m_state.m_patientState != PatientState.OverriddenByHospitalization ||
                            (bp.m_state.m_sentAway && bp.m_state.m_patientState != PatientState.OverriddenByHospitalization))
                        {
                            if ((bp.m_state.m_sentAway || bp.m_state.m_sentHome) || procedure.m_state.m_procedureQueue.m_labProcedures.Count == 0)
                            {
                                ClearSlot(slot);
                                continue;
                            }
                        }

                        if (bp.m_state.m_patientState == PatientState.ReservingAmbulance)
                        {
                            ClearSlot(slot);
                            continue;
                        }

                        if (bp.GetComponent<HospitalizationComponent>().m_state.m_hospitalizationState == HospitalizationState.Dead ||
                            bp.GetComponent<HospitalizationComponent>().m_state.m_hospitalizationState == HospitalizationState.AlmostDeadIdle)
                        {
                            ClearSlot(slot);
                            continue;
                        }

                        // Reads m_immobileSpawnedToday, so the result depends on whether the day's
                        // counts were already computed. Immobile patients overridden by
                        // hospitalization skip this check.
                        if (bp.m_state.m_medicalCondition.HasImmobileSymptom())
                        {
                            if (bp.m_state.m_patientState != PatientState.OverriddenByHospitalization)
                            {
                                if (!m_isContracted || m_immobileSpawnedToday == 0)
                                {
                                    bp.m_entity.LogWarning("Immobile patient from last day won't come back.");
                                    ClearSlot(slot);
                                    continue;
                                }
                            }
                        }

                        // A patient whose personal info names another company is dropped from this
                        // one.
                        if (bp.m_entity.GetComponent<CharacterPersonalInfoComponent>().m_personalInfo.m_insuranceCompany.Entry != m_gameDBInsuranceCompany.Entry)
                        {
                            bp.m_entity.LogWarning("Wrong insurance");
                            ClearSlot(slot);
                            continue;
                        }

                        if (bp.m_state.m_patientState == PatientState.Left)
                        {
                            // Only patients in the Left state are considered for a return.
                            if (bp.m_state.m_eventState == PatientEventState.EVENT_FINISHED)
                            {
                                ClearSlot(slot);
                            }
                            else if (bp.HasBeenIncorrectlyDiagnosed() || procedure.m_state.m_procedureQueue.m_labProcedures.Count > 0)
                            {
                                if (bp.HasBeenIncorrectlyDiagnosed())
                                {
                                    bp.m_state.m_medicalCondition.UpdateWrongDiagnosis();
                                }

                                // The department's patient list is repaired before the patient
                                // re-enters, so department-level handling finds it.
                                Department department = bp.GetDepartment();

                                if (department != null)
                                {
                                    if (!department.m_departmentPersistentData.m_patients.Contains(patient))
                                    {
                                        patient.LogWarning("Patient detached from their department!!! (Fixing)");
                                        department.m_departmentPersistentData.m_patients.Add(patient);
                                    }
                                }

                                // Mood is reset and recomputed so the returning visit starts from
                                // fresh values.
                                patient.GetComponent<MoodComponent>().ResetDiscomfort();
                                patient.GetComponent<MoodComponent>().ResetSatisfaction();
                                patient.GetComponent<MoodComponent>().UpdateSymptomDiscomfortModifiers();
                                patient.GetComponent<MoodComponent>().UpdateTotalSatisfaction();

                                // Returning patients arrive between 8.25 and 9.75 in day hours,
                                // unlike generated ones whose time comes from GetVisitTime.
                                bp.m_state.m_fVisitTime = UnityEngine.Random.Range(8.25f, 9.75f);
                                patient.GetComponent<BehaviorPatient>().SwitchState(PatientState.Spawned);
                                bp.m_state.m_untreated = false;
                            }
                            else
                            {
                                ClearSlot(slot);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Empties a slot, first removing its patient from its department and dismissing it from
        /// the hospital when the entity still exists; a pointer to an already deleted entity only
        /// logs a warning. The slot object stays in its list.
        /// </summary>
        void ClearSlot(PatientSpawnSlot slot)
        {
            if (slot.m_patient != null && slot.m_patient.GetEntity() == null)
            {
                Debug.LogWarning("A spaw slot in" + m_gameDBInsuranceCompany.Entry.DatabaseID + " had an already deleted patient!");
            }
            else
            {
                Department department = slot.m_patient.GetEntity().GetComponent<BehaviorPatient>().GetDepartment();
                if (department != null)
                {
                    department.RemovePatient(slot.m_patient.GetEntity());
                }

                Hospital.Instance.DismissCharacter(slot.m_patient.GetEntity(), false);
            }
            slot.m_patient = null;
        }

        /// <summary>
        /// Returns a visit time in day hours for the index-th of totalPatients patients. Smooth
        /// spreading covers the day in equal steps; otherwise the first half arrives from 8 over
        /// two hours and the second half either from 10 over five hours or, with night outpatient
        /// doctors, across the whole day. Callers pass integers, so halves can be fractional, and
        /// the respawn loops never call this with 0 patients.
        /// </summary>
        float GetVisitTime(float patientIndex, float totalPatients, bool smoothDistribution, Department department)
        {
            if (smoothDistribution)
            {
                // Example: 11 patients give steps of 2 hours, so index 3 arrives between 7 and
                // 8.5.
                float diff = (24f - 2f) / totalPatients;

                return 1f + patientIndex * diff + UnityEngine.Random.Range(0.0f, diff * 0.75f);
            }
            else
            {
                // With 10 patients, indices 0 to 4 form the first half.
                if (patientIndex < (totalPatients / 2f))
                {
                    // Steps of 0.4 hours for 10 patients, so index 2 arrives between 8.8 and 9.05.
                    float diff = 2f / (totalPatients / 2f);
                    return 8f + patientIndex * diff + UnityEngine.Random.Range(0.0f, 0.25f); // spread over 2 hours
                }
                else
                {
                    float endTime = 15f;
                    float diff;

                    // The department is read only here; it is the referral department or the
                    // emergency department chosen by AddGeneratedPatient.
                    if (department.m_departmentPersistentData.m_departmentValidity.m_outpatientDoctorsNight > 0)
                    {
                        // Index 7 of 10: steps of 4.4 hours, 2 steps past the half, so between 8.8
                        // and 10.7.
                        diff = (24f - 2f) / (totalPatients / 2f);
                        return (patientIndex - totalPatients / 2f) * diff + UnityEngine.Random.Range(0.0f, 1.9f);
                    }
                    else
                    {
                        // Index 7 of 10: steps of 1 hour, so between 12 and 12.25.
                        diff = (endTime - 10f) / (totalPatients / 2f);
                        return 10f + (patientIndex - totalPatients / 2f) * diff + UnityEngine.Random.Range(0.0f, 0.25f); // spread over 5 hours
                    }
                }
            }
        }

        /// <summary>
        /// Sets today's generated patient counts: base count or override, prestige scaling when the
        /// entry has no per-day increase, then a linear per-day increase. Example: PatientsPerDay
        /// 10 with 4 unlocked extras and a prestige modifier of 80 gives (int)(14 * 0.8) = 11.
        /// yesterdaysPrestige selects the last-day modifier instead of the current one.
        /// </summary>
        public void CalculatePatientCounts(bool yesterdaysPrestige)
        {
            GameDBInsuranceCompany insuranceCompany = m_gameDBInsuranceCompany.Entry;
            if (!m_isContracted)
            {
                m_patientsSpawnedToday = 0;
                m_immobileSpawnedToday = 0;
            }
            else
            {
                // A positive override replaces base plus extras entirely.
                m_patientsSpawnedToday = m_currentPatients > 0 ? m_currentPatients : insuranceCompany.PatientsPerDay + (m_unlockedExtraPatients ? insuranceCompany.UnlockedExtraPatientsPerDay : 0);
                m_immobileSpawnedToday = m_currentImmobilePatients > 0 ? m_currentImmobilePatients : insuranceCompany.ImmobilePerDay + (m_unlockedExtraImmobilePatients ? insuranceCompany.UnlockedExtraImmobilePerDay : 0);
            }

            // Without a department able to diagnose immobile patients none are generated, and the
            // per-day increase below is skipped too.
            Department targetDepartment = Hospital.Instance.GetRandomDepartmentWithDiagnoses(PatientMobility.IMOBILE);
            if (targetDepartment == null)
            {
                m_immobileSpawnedToday = 0;
            }

            // On day 1, or with no DayTime instance, the modifier is 100 and leaves counts
            // unchanged.
            float prestigeModifier = (DayTime.Instance == null || DayTime.Instance.GetDay() == 1) ? 100 : (yesterdaysPrestige ? Hospital.Instance.GetPrestigePatientsModifierLastDay() : Hospital.Instance.GetPrestigePatientsModifier());

            if (insuranceCompany.PatientsPerDayIncrease == 0)
            {
                // The integer cast truncates: 14 at 85% is 11.9, which becomes 11.
                m_patientsSpawnedToday = (int)((m_patientsSpawnedToday) * prestigeModifier / 100f);
            }

            if (insuranceCompany.ImmobilePerDayIncrease == 0)
            {
                m_immobileSpawnedToday = (int)((m_immobileSpawnedToday) * prestigeModifier / 100f);
            }

            if (DayTime.Instance != null)
            {
                // The increase grows with the day number: 2 per day on day 5 adds 10. Counts that
                // have an increase are never prestige-scaled.
                if (insuranceCompany.PatientsPerDayIncrease > 0)
                {
                    m_patientsSpawnedToday += insuranceCompany.PatientsPerDayIncrease * DayTime.Instance.GetDay();
                }

                if (insuranceCompany.ImmobilePerDayIncrease > 0 && targetDepartment != null)
                {
                    m_immobileSpawnedToday += insuranceCompany.ImmobilePerDayIncrease * DayTime.Instance.GetDay();
                }
            }
        }

        /// <summary>
        /// Regenerates both groups for today; run it after CalculatePatientCounts so the loop
        /// bounds are current.
        /// </summary>
        public void RespawnPatients()
        {
            RespawnOutpatients();
            RespawnImmobilePatients();
        }

        /// <summary>
        /// Dismisses every still unspawned generated outpatient, grows the slot list to today's
        /// count and generates one patient per index with the clustered visit schedule.
        /// </summary>
        public void RespawnOutpatients()
        {
            foreach (PatientSpawnSlot slot in m_patientsSpawnedOutpatients)
            {
                if (slot.m_patient != null)
                {
                    ClearSlot(slot);
                }
            }

            while (m_patientsSpawnedOutpatients.Count < m_patientsSpawnedToday)
            {
                m_patientsSpawnedOutpatients.Add(new PatientSpawnSlot());
            }

            for (int i = 0; i < m_patientsSpawnedToday; i++)
            {
                AddGeneratedPatient(i, m_patientsSpawnedToday, PatientMobility.MOBILE, false);
            }
        }

        /// <summary>
        /// Same as RespawnOutpatients for immobile patients, but with the smooth whole-day
        /// schedule.
        /// </summary>
        public void RespawnImmobilePatients()
        {
            foreach (PatientSpawnSlot slot in m_patientsSpawnedImmobile)
            {
                if (slot.m_patient != null)
                {
                    ClearSlot(slot);
                }
            }

            // Slots are grown before indexing; a demoted immobile patient keeps his slot here.
            while (m_patientsSpawnedImmobile.Count < m_immobileSpawnedToday)
            {
                m_patientsSpawnedImmobile.Add(new PatientSpawnSlot());
            }

            for (int i = 0; i < m_immobileSpawnedToday; i++)
            {
                AddGeneratedPatient(i, m_immobileSpawnedToday, PatientMobility.IMOBILE, true);
            }
        }

        /// <summary>
        /// Creates one patient for slot index, sets its visit time, referral, state and insurance,
        /// and places it on the ground floor. The slot list for the requested mobility must already
        /// hold more than index entries.
        /// </summary>
        void AddGeneratedPatient(int index, int totalPatients, PatientMobility mobility, bool smoothDistribution)
        {
            Floor groundFloor = Hospital.Instance.GetGroundFloor();
            Vector2i randomSpawnPosition = MapScriptInterface.Instance.GetRandomSpawnPosition();

            Entity newGeneratedPatient = null;

            PatientMobility realMobility = mobility;
            // An immobile request becomes mobile when there is no ambulance or no inpatient
            // department.
            if (mobility == PatientMobility.IMOBILE)
            {
                 if (AmbulanceManager.Instance.GetAmbulanceCount() == 0 || !Hospital.Instance.HasAnyInpatientDepartment())
                 {
                    Debug.LogWarning("Newly spawned patient should be mobile!");
                    realMobility = PatientMobility.MOBILE;
                 }
            }

            // The slot is chosen by the mobility that was requested, so a demoted patient keeps
            // the immobile slot of his index.
            PatientSpawnSlot slot = mobility == PatientMobility.MOBILE ? m_patientsSpawnedOutpatients[index] : m_patientsSpawnedImmobile[index];

            newGeneratedPatient = LopitalEntityFactory.CreateCharacterPatient(groundFloor, randomSpawnPosition, realMobility);

            BehaviorPatient patientBehavior = newGeneratedPatient.GetComponent<BehaviorPatient>();

            if (realMobility == PatientMobility.MOBILE && patientBehavior.m_state.m_medicalCondition.HasImmobileSymptom())
            {
                Debug.LogWarning("Newly spawned patient should be mobile! " + patientBehavior.m_state.m_medicalCondition.m_gameDBMedicalCondition.Entry.DatabaseID);
            }

            // Determine if the patient comes with a referral from the beginning
            GameDBDepartment emergencyDepartment = Database.Instance.GetEntry<GameDBDepartment>("DPT_EMERGENCY");
            // Only mobile patients can arrive referred, and never ones whose condition belongs to
            // the emergency department. Random.Range with integer bounds excludes the top, giving
            // 0 to 99, so with a tweakable value of 20 the draw must exceed 80.
            if (realMobility == PatientMobility.MOBILE && UnityEngine.Random.Range(0, 100) > 100 - Database.Instance.GetEntry<GameDBTweakableInt>("CLINIC_REFERRAL_PATIENTS_PERCENT").Value
              && patientBehavior.m_state.m_medicalCondition.m_gameDBMedicalCondition.Entry.DepartmentRef.Entry != emergencyDepartment)
            {
                // A referred patient skips reception: symptoms are resolved, diagnoses updated,
                // and it is moved to its condition's department.
                patientBehavior.m_state.m_fromReferral = true;
                patientBehavior.ResolveComplainedAboutSymptoms();
                patientBehavior.m_state.m_medicalCondition.UpdatePossibleDiagnoses(newGeneratedPatient, true);

                // Send the patient to the department of their medical condition
                Department correctDepartment = MapScriptInterface.Instance.GetDepartmentOfType(patientBehavior.m_state.m_medicalCondition.m_gameDBMedicalCondition.Entry.DepartmentRef.Entry);
                patientBehavior.ChangeDepartment(correctDepartment, false, false);
                patientBehavior.GetComponent<BehaviorPatient>().m_state.m_finishedAtReception = false;

                newGeneratedPatient.GetComponent<BehaviorPatient>().m_state.m_fVisitTime = GetVisitTime(index, totalPatients, smoothDistribution, correctDepartment);
            }
            else
            {
                Department departmentEmergency = MapScriptInterface.Instance.GetDepartmentOfType(Database.Instance.GetEntry<GameDBDepartment>("DPT_EMERGENCY"));
                newGeneratedPatient.GetComponent<BehaviorPatient>().m_state.m_fVisitTime = GetVisitTime(index, totalPatients, smoothDistribution, departmentEmergency);
            }

            // Marked Spawned while still sitting in its generated slot; OnPatientSpawned later
            // moves it into m_patients.
            newGeneratedPatient.GetComponent<BehaviorPatient>().m_state.m_patientState = PatientState.Spawned;
            // assign insurance company
            newGeneratedPatient.GetComponent<CharacterPersonalInfoComponent>().m_personalInfo.m_insuranceCompany = m_gameDBInsuranceCompany.Entry;

            // store the generated newGeneratedPatient
            slot.m_patient = newGeneratedPatient;

            // Spawn the newGeneratedPatient
            groundFloor.AddCharacter(newGeneratedPatient);
        }

        /// <summary>
        /// Moves a patient from the generated slots into m_patients: it is detached from any
        /// outpatient or immobile slot and added to tracking unless already present.
        /// </summary>
        public void OnPatientSpawned(Entity patient)
        {
            // Find the patient in generated list
            foreach (PatientSpawnSlot slot in m_patientsSpawnedOutpatients)
            {
                if (slot.m_patient == patient)
                {
                    // Detach from the structure
                    slot.m_patient = null;
                }
            }

            foreach (PatientSpawnSlot slot in m_patientsSpawnedImmobile)
            {
                if (slot.m_patient == patient)
                {
                    // Detach from the structure
                    slot.m_patient = null;
                }
            }

            bool alreadyTracked = false;
            foreach (PatientSpawnSlot slot in m_patients)
            {
                if (slot.m_patient == patient)
                {
                    alreadyTracked = true;
                }
            }

            if (!alreadyTracked)
            {
                AddSpawnedPatient(patient);
            }
        }

        /// <summary>
        /// Appends a new slot for the patient; empty slots are not reused, so m_patients grows by
        /// one per new patient. A patient already present only logs a warning.
        /// </summary>
        public void AddSpawnedPatient(Entity patientCharacter)
        {
            foreach (PatientSpawnSlot slot in m_patients)
            {
                if (slot.m_patient == patientCharacter)
                {
                    patientCharacter.LogWarning("Patient already tracked in " + m_gameDBInsuranceCompany.Entry.DatabaseID);
                    return;
                }
            }

            m_patients.Add(new PatientSpawnSlot());

            PatientSpawnSlot patientSlot = m_patients[m_patients.Count - 1];
            patientSlot.m_patient = patientCharacter;
        }

        /// <summary>
        /// Empties every m_patients slot holding this patient without dismissing it from the
        /// hospital; the slot itself stays in the list.
        /// </summary>
        public void DismissPatient(Entity patientCharacter)
        {
            // Find the patient in generated list
            foreach (PatientSpawnSlot slot in m_patients)
            {
                if (slot.m_patient != null && slot.m_patient == patientCharacter)
                {
                    slot.m_patient = null;
                }
            }
        }

        /// <summary>
        /// Counts generated outpatients still waiting to spawn.
        /// </summary>
        public int DEBUG_CountGeneratedOutpatients()
        {
            int generatedPatients = 0;
            foreach (PatientSpawnSlot slot in m_patientsSpawnedOutpatients)
            {
                if (slot.m_patient != null)
                {
                    ++generatedPatients;
                }
            }
            return generatedPatients;
        }

        /// <summary>
        /// Counts generated immobile patients still waiting to spawn.
        /// </summary>
        public int DEBUG_CountGeneratedImmobile()
        {
            int generatedImmobilePatients = 0;
            foreach (PatientSpawnSlot slot in m_patientsSpawnedImmobile)
            {
                if (slot.m_patient != null)
                {
                    ++generatedImmobilePatients;
                }
            }
            return generatedImmobilePatients;
        }

        /// <summary>
        /// Counts non-empty tracking slots, which can be fewer than m_patients.Count because
        /// emptied slots stay in the list.
        /// </summary>
        public int DEBUG_CountPatients()
        {
            int trackedPatients = 0;
            foreach (PatientSpawnSlot slot in m_patients)
            {
                if (slot.m_patient != null)
                {
                    ++trackedPatients;
                }
            }
            return trackedPatients;
        }

        #endregion
    }
}
