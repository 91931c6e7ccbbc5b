/*
 * Tests insurance companies and the global events they unlock, by driving InsuranceManager,
 * GlobalEventManager and the day clock on fresh games. Companies are read by index from
 * InsuranceManager's state. Where rooms and staff don't matter, a department's clinic validity is
 * set directly. Events either start by themselves once event staff are at work, or are created by
 * reflection and activated by hand. Days are crossed by putting the clock just before midnight and
 * running frames. That day-start work sends daily patients, pays passed objectives and checks
 * prestige objectives. The budget, notifications and event counters are then compared with fixed
 * expected values.
 */
using GLib;
using Lopital;
using Xunit;

public class InsuranceTests
{
    /// <summary>
    /// Finds the emergency through its database entry rather than a list index.
    /// </summary>
    private static Department Emergency()
    {
        return MapScriptInterface.Instance.GetDepartmentOfType(Database.Instance.GetEntry<GameDBDepartment>("DPT_EMERGENCY"));
    }

    private static InsuranceCompany Company(int index)
    {
        // Index 0 is the general company checked throughout; index 1 becomes available once
        // neurology's clinic opens.
        return InsuranceManager.Instance.m_state.m_insuranceCompanies[index];
    }

    /// <summary>
    /// Sets the two validity values the outpatient check depends on: valid rooms, and a doctor
    /// count of one or zero. Nothing is built or hired.
    /// </summary>
    private static void OpenClinic(Department department, bool open)
    {
        department.m_departmentPersistentData.m_departmentValidity.m_outpatientRooms = open;
        department.m_departmentPersistentData.m_departmentValidity.m_outpatientDoctors = open ? 1 : 0;
    }

    /// <summary>
    /// A doctor and a nurse on each shift at the office, the nurses' station and the on-call
    /// room, and the morning played until they are at work: the emergency can take an event in.
    /// </summary>
    private static void HireEventStaffAndPlayToTheMorning()
    {
        foreach (string shift in new[] { "DAY", "NIGHT" })
        {
            // The shift is set first, so each of the three desk hires below goes to that shift.
            Program.Run("set HiringManager.Instance.m_shift " + shift);
            foreach (int desk in new[] { 8, 10, 12 })
            {
                Program.Run("set HiringManager.Instance.m_workspace Hospital.Instance.m_departments[0].m_departmentPersistentData.m_objects[" + desk + "]");
                // Hires through console commands, because the candidate list is reached through a
                // path expression. Desk 10 gets a nurse and the other two desks get doctors.
                Program.Run("call HiringManager.Instance.HireCharacter HiringManager.Instance.m_availableCharacters[0].Value.m_available" + (desk == 10 ? "NormalNurses" : "NormalDoctors") + "[0]");
            }
        }
        // At the fixed 1/30 s step, 1900 frames are a little over 63 seconds of real time.
        Program.Run("frames 1900");
    }

    private static void PlayPastMidnight()
    {
        // Twenty frames from 23.99 h carry the clock into the next day; the day-start test checks
        // that the day is then 2.
        DayTime.Instance.m_state.m_hours = 23.99f;
        Program.Run("frames 20");
    }

    [Fact]
    public void UnlockedEventsStartByThemselvesAndAgainOnlyAfterTheCooldown()
    {
        Game.Start();
        HireEventStaffAndPlayToTheMorning();
        // Staff at work are not enough on their own; no event starts before events are unlocked.
        Assert.Empty(GlobalEventManager.Instance.m_globalScripts);

        InsuranceManager.Instance.m_state.m_eventsUnlocked = true;
        Program.Run("frames 2");
        // Within two frames of unlocking, one event is running and has spawned characters.
        GlobalScript script = Assert.Single(GlobalEventManager.Instance.m_globalScripts);
        Assert.Contains(NotificationManager.GetInstance().m_notifications, n => n.m_localizationID == "NOTIF_EVENT_START");
        Assert.NotEmpty(script.m_stateData.m_characters);

        // Setting the time in state to 24 in-game hours, converted to real seconds, makes the
        // event run out on the next frame.
        script.m_stateData.m_timeInState = DayTime.Instance.IngameTimeHoursToRealTimeSeconds(24f);
        Program.Run("frames 1");
        float endHour = DayTime.Instance.GetDayTimeHours();
        PlayPastMidnight();
        PlayPastMidnight();
        // Two midnights later, the clock is put 0.05 h before the hour the event ended. After 30
        // frames only the finished script is listed; after 30 more a second one has been added.
        // The finished script stays in the list, which is why the count reaches 2.
        DayTime.Instance.m_state.m_hours = endHour - 0.05f;
        Program.Run("frames 30");
        Assert.Single(GlobalEventManager.Instance.m_globalScripts);
        Program.Run("frames 30");
        Assert.Equal(2, GlobalEventManager.Instance.m_globalScripts.Count);
    }

    [Fact]
    public void ASingleUnlockedEventStartsWithTheScriptItsEntryNames()
    {
        Game.Start();
        HireEventStaffAndPlayToTheMorning();
        // Unlocking a single event entry starts that event on the next frame, with the script
        // class its entry names.
        InsuranceManager.Instance.UnlockEvent(Database.Instance.GetEntry<GameDBEvent>("EVENT_NATURAL_DISASTER"));
        Program.Run("frames 1");

        GlobalScript script = Assert.Single(GlobalEventManager.Instance.m_globalScripts);
        Assert.IsType<EventScriptNaturalDisaster>(script);
        Assert.Equal("EVENT_NATURAL_DISASTER", script.m_stateData.m_event.Entry.DatabaseID);
    }

    [Fact]
    public void TheTriggerStartsOneEventOnly()
    {
        Game.Start();
        HireEventStaffAndPlayToTheMorning();
        TutorialController.Instance.m_state.m_randomEventTrigger = true;
        Program.Run("frames 1");
        GlobalScript script = Assert.Single(GlobalEventManager.Instance.m_globalScripts);
        // The trigger starts one event and records that it has fired.
        Assert.True(TutorialController.Instance.m_state.m_randomEventTriggered);

        script.m_stateData.m_timeInState = DayTime.Instance.IngameTimeHoursToRealTimeSeconds(24f);
        Program.Run("frames 1");
        PlayPastMidnight();
        PlayPastMidnight();
        PlayPastMidnight();
        // Even after the event ends and three midnights pass, no second event follows.
        Assert.Single(GlobalEventManager.Instance.m_globalScripts);
    }

    [Fact]
    public void DayStartSendsTheDailyPatientsAndPaysTheMetObjective()
    {
        Game.Start();
        Entity doctor = HiringManager.Instance.m_availableCharacters[Emergency().GetDepartmentType()].m_availableNormalDoctors[0];
        HiringManager.Instance.m_workspace = MapScriptInterface.Instance.GetCenterObjectAt(new Vector2i(12, 2), 0);
        HiringManager.Instance.m_shift = Shift.DAY;
        HiringManager.Instance.HireCharacter(doctor);
        // The home room is set to the office room by hand, and the department is validated so the
        // clinic counts as open before the day rolls.
        doctor.GetComponent<EmployeeComponent>().m_state.m_homeRoom = MapScriptInterface.Instance.GetRoomAt(new Vector2i(12, 2), 0);
        Emergency().Validate();
        DayTime.Instance.m_state.m_hours = 23.99f;
        int balance = Hospital.Instance.m_state.m_budget.m_currentBalance;

        Program.Run("frames 20");
        Assert.Equal(2, DayTime.Instance.GetDay());
        // On day 2, company 0 has generated 6 outpatients and company 1 none. Only the first
        // objective is passed, and it pays 5000 and posts a notification.
        Assert.Equal(6, Company(0).DEBUG_CountGeneratedOutpatients());
        Assert.Equal(0, Company(1).DEBUG_CountGeneratedOutpatients());
        Assert.Equal(new[] { true, false, false, false }, Company(0).m_objectivesPassed);
        Assert.Equal(balance + 5000, Hospital.Instance.m_state.m_budget.m_currentBalance);
        Assert.Contains(NotificationManager.GetInstance().m_notifications, n => n.m_localizationID == "NOTIF_OBJECTIVE_PASSED");
    }

    [Fact]
    public void AmbulancePatientsWithNoAmbulanceComeAsWalkInsBesideTodaysWalkIns()
    {
        Game.Start();
        HireEventStaffAndPlayToTheMorning();
        Assert.True(Emergency().AcceptsInpatients());
        PlayPastMidnight();
        // At the next day start, company 0's generated outpatient and immobile counts match the
        // numbers spawned today, and at least one immobile patient arrives.
        Assert.Equal(Company(0).m_patientsSpawnedToday, Company(0).DEBUG_CountGeneratedOutpatients());
        Assert.Equal(Company(0).m_immobileSpawnedToday, Company(0).DEBUG_CountGeneratedImmobile());
        Assert.True(Company(0).m_immobileSpawnedToday > 0);
    }

    [Fact]
    public void RequirementsLatchAndAnnounceTheCompanyOnce()
    {
        Game.Start();
        Department neurology = MapScriptInterface.Instance.GetDepartmentOfType(Database.Instance.GetEntry<GameDBDepartment>("DPT_NEUROLOGY"));
        OpenClinic(neurology, true);
        InsuranceManager.Instance.UpdateInsuranceCompanyRequirementsAndObjectives(InsuranceCheckMode.IMMEDIATE);
        OpenClinic(neurology, false);
        // Opening and then closing neurology's clinic leaves company 1 available. It is not
        // contracted, and its availability is announced only once.
        InsuranceManager.Instance.UpdateInsuranceCompanyRequirementsAndObjectives(InsuranceCheckMode.IMMEDIATE);

        Assert.True(Company(1).IsAvailable());
        Assert.False(Company(1).IsContracted());
        Assert.Single(NotificationManager.GetInstance().m_notifications, n => n.m_localizationID == "NOTIF_INSUR_COMPANY_NOW_AVLBL");
        // The general company is always available: contracted once its requirement passed.
        Assert.True(Company(0).IsContracted());
    }

    [Fact]
    public void ObjectivesPassInOrderUpToTheFirstUnmetOne()
    {
        Game.Start();
        Hospital.Instance.m_state.m_allTimeStatistics.m_treatedPatients = 20;
        Hospital.Instance.m_state.m_dailyStatistics.m_treatedPatients = 10;
        InsuranceManager.Instance.UpdateInsuranceCompanyRequirementsAndObjectives(InsuranceCheckMode.IMMEDIATE);
        // Treated-patient statistics alone pass nothing while no clinic accepts patients.
        Assert.Equal(0, Company(0).m_activeObjective);

        OpenClinic(Emergency(), true);
        InsuranceManager.Instance.UpdateInsuranceCompanyRequirementsAndObjectives(InsuranceCheckMode.IMMEDIATE);
        // The prestige objective is checked at day start only.
        Assert.Equal(3, Company(0).m_activeObjective);
        // Three objectives pass in one check. Together they bring the balance to 105000, unlock
        // the company's extra patients and unlock neurology.
        Assert.Equal(105000, Hospital.Instance.m_state.m_budget.m_currentBalance);
        Assert.True(Company(0).m_unlockedExtraPatients);
        Assert.False(MapScriptInterface.Instance.GetDepartmentOfType(Database.Instance.GetEntry<GameDBDepartment>("DPT_NEUROLOGY")).m_departmentPersistentData.m_locked);

        // The hospital's prestige is the mean of the departments that take patients: the
        // emergency's alone here.
        Emergency().m_departmentPersistentData.m_todaysStatistics.m_reputation = 0.6f;
        // The statistics are recomputed before the DAY_START check, so the new reputation is
        // included in the hospital's prestige.
        Hospital.Instance.UpdateCurrentStatistics();
        InsuranceManager.Instance.UpdateInsuranceCompanyRequirementsAndObjectives(InsuranceCheckMode.DAY_START);
        Assert.Equal(4, Company(0).m_activeObjective);
    }

    [Fact]
    public void UntreatedPatientComesBackOnlyWhenMisdiagnosed()
    {
        Game.Start();
        GameDBInsuranceCompany general = Database.Instance.GetEntry<GameDBInsuranceCompany>("IN_COM_GENERAL");
        Entity[] patients = new Entity[2];
        for (int i = 0; i < 2; i++)
        {
            patients[i] = LopitalEntityFactory.CreateCharacterPatient(Hospital.Instance.GetGroundFloor(), new Vector2i(3, 0), Database.Instance.GetEntry<GameDBMedicalCondition>("DIAG_FLU"), PatientMobility.MOBILE, general);
            Hospital.Instance.GetGroundFloor().AddCharacter(patients[i]);
            Company(0).AddSpawnedPatient(patients[i]);
            // Both flu patients of the general company leave untreated.
            patients[i].GetComponent<BehaviorPatient>().Leave(false, true, false);
        }
        BehaviorPatient misdiagnosed = patients[0].GetComponent<BehaviorPatient>();
        // Only the first patient's diagnosis is made wrong.
        misdiagnosed.m_state.m_medicalCondition.m_diagnosedMedicalCondition = Database.Instance.GetEntry<GameDBMedicalCondition>("DIAG_MIGRAINE");

        // Recycling respawns the misdiagnosed patient with its diagnosis cleared and the wrong one
        // recorded. It destroys the correctly diagnosed patient, so the company is left with one
        // patient.
        Company(0).RecyclePatients();
        Assert.Equal(PatientState.Spawned, misdiagnosed.m_state.m_patientState);
        Assert.False(misdiagnosed.m_state.m_untreated);
        Assert.True(misdiagnosed.m_state.m_medicalCondition.m_diagnosedMedicalCondition == null);
        Assert.Single(misdiagnosed.m_state.m_medicalCondition.m_wrongDiagnoses);
        Assert.Null(Entity.GetEntityByID(patients[1].GetEntityID()));
        Assert.Equal(1, Company(0).DEBUG_CountPatients());
    }

    [Theory]
    [InlineData("EventScriptCrash", "EVENT_CRASH", 4)]
    [InlineData("EventScriptNaturalDisaster", "EVENT_NATURAL_DISASTER", 5)]
    [InlineData("EventScriptPandemic", "EVENT_PANDEMIC", 6)]
    public void EventSpawnsItsPatientsAndFailsWhenTimeRunsOut(string scriptName, string eventID, int patientCount)
    {
        Game.Start();
        // No department can take an event in on a new game.
        Assert.Null(GlobalEventManager.Instance.StartEvent(scriptName, eventID));
        // The script is created by reflection from its class name in the Lopital namespace. It is
        // given its event entry and listed before Activate.
        GlobalScript script = (GlobalScript)System.Activator.CreateInstance(typeof(GlobalScript).Assembly.GetType("Lopital." + scriptName));
        script.m_stateData.m_event = Database.Instance.GetEntry<GameDBEvent>(eventID);
        GlobalEventManager.Instance.m_globalScripts.Add(script);
        script.Activate();
        // Activating the script spawns the event's patients: 4 for a crash, 5 for a natural
        // disaster, 6 for a pandemic.
        Assert.Equal(patientCount, script.m_stateData.m_characters.Count);
        Assert.Contains(NotificationManager.GetInstance().m_notifications, n => n.m_localizationID == "NOTIF_EVENT_START");

        script.m_stateData.m_timeInState = DayTime.Instance.IngameTimeHoursToRealTimeSeconds(24f);
        Program.Run("frames 1");
        // After running out of time, the script is idle, the balance is 99500 and its first
        // patient is marked finished.
        Assert.True(script.IsIdle());
        Assert.Equal(99500, Hospital.Instance.m_state.m_budget.m_currentBalance);
        Assert.Equal(PatientEventState.EVENT_FINISHED, script.m_stateData.m_characters[0].GetEntity().GetComponent<BehaviorPatient>().m_state.m_eventState);
    }

    [Fact]
    public void EventWithNoAvailableConditionSucceedsAndPaysTheStreak()
    {
        Game.Start();
        // Locking the emergency leaves the crash no condition to use, so it spawns no one.
        Emergency().m_departmentPersistentData.m_locked = true;
        EventScriptCrash script = new EventScriptCrash();
        script.m_stateData.m_event = Database.Instance.GetEntry<GameDBEvent>("EVENT_CRASH");
        GlobalEventManager.Instance.m_globalScripts.Add(script);
        script.Activate();
        Program.Run("frames 1");

        Assert.True(script.IsIdle());
        Assert.Empty(script.m_stateData.m_characters);
        // After one frame the empty event counts as a success: the balance is 101000, and both the
        // per-type success count and the success streak are 1.
        Assert.Equal(101000, Hospital.Instance.m_state.m_budget.m_currentBalance);
        Assert.Equal(1, InsuranceManager.Instance.m_state.m_successfulEventsOfType["EVENT_CRASH"]);
        Assert.Equal(1, InsuranceManager.Instance.m_state.m_successfulEventsInARow);
    }
}
