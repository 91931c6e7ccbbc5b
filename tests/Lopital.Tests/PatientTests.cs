/*
 * Plays whole patient visits in the emergency and checks medical-condition rules on their own.
 * WalkIn starts a game at 8 o'clock and places a day-shift doctor at the desk on tile (12, 2)
 * using Staff and Character. It then builds a patient component by component and hands him to the
 * emergency. RunUntil advances frames in half-second steps until the patient reaches a chosen
 * state. LeftWaiting causes a collapse by moving the only doctor to the night shift, and two tests
 * branch from there. The last tests call diagnosis and treatment scheduling directly on a bare
 * Patient that has no walk or grid components.
 */
using GLib;
using Lopital;
using UnityEngine;
using Xunit;

public class PatientTests
{
    private static Department Emergency()
    {
        return MapScriptInterface.Instance.GetDepartmentOfType(Database.Instance.GetEntry<GameDBDepartment>("DPT_EMERGENCY"));
    }

    /// <summary>
    /// Gives a character the minimum it needs to move on the map: a walk position on the tile,
    /// grid, mood and speech components. The character is then added to the ground floor.
    /// </summary>
    private static Entity Character(string name, LopitalTypes type, Vector2i tile)
    {
        Entity character = new Entity(name, (uint)type);
        WalkComponent walk = new WalkComponent(character);
        walk.m_state.m_currentPosition = tile;
        character.AddComponent(walk);
        character.AddComponent(new GridComponent(character));
        character.AddComponent(new MoodComponent(character));
        character.AddComponent(new SpeechComponent(character));
        Hospital.Instance.GetGroundFloor().AddCharacter(character);
        return character;
    }

    /// <summary>
    /// A day-shift employee of the emergency working at the desk on the tile.
    /// </summary>
    private static Entity Staff(LopitalTypes type, string occupation, System.Func<Entity, Behavior> behavior, Vector2i desk)
    {
        // The employee stands one tile below the desk; for the desk at (12, 2) that is (12, 3).
        Entity staff = Character(occupation, type, desk + new Vector2i(0, 1));
        EmployeeComponent employee = new EmployeeComponent(staff);
        employee.m_state.m_shift = Shift.DAY;
        employee.m_state.m_department = Emergency();
        // The home room and the work desk are both looked up at the desk tile on floor 0.
        employee.m_state.m_homeRoom = MapScriptInterface.Instance.GetRoomAt(desk, 0);
        employee.m_state.m_workDesk = MapScriptInterface.Instance.GetCenterObjectAt(desk, 0);
        staff.AddComponent(employee);
        CharacterPersonalInfoComponent info = new CharacterPersonalInfoComponent(staff);
        info.m_personalInfo.m_occupation = Database.Instance.GetEntry<GameDBOccupation>(occupation);
        staff.AddComponent(info);
        staff.AddComponent(new PerkComponent(staff));
        // The behavior factory lets the same setup build a doctor or a lab specialist, for example
        // with e => new BehaviorDoctor(e).
        staff.AddComponent(behavior(staff));
        Emergency().AddCharacter(staff);
        return staff;
    }

    /// <summary>
    /// The emergency at 8 in the morning with a doctor in the office, and a patient with the
    /// condition who comes in now.
    /// </summary>
    private static BehaviorPatient WalkIn(string condition)
    {
        Game.Start(2);
        DayTime.Instance.m_state.m_hours = 8f;
        Staff(LopitalTypes.CharacterDoctor, "OCCUPATION_DOCTOR", e => new BehaviorDoctor(e), new Vector2i(12, 2));
        // Validate runs only after the doctor has been added to the department.
        Emergency().Validate();

        Entity patient = Character("Patient", LopitalTypes.CharacterPatient, new Vector2i(3, 0));
        BehaviorPatient behavior = new BehaviorPatient(patient);
        behavior.m_state.m_medicalCondition = new MedicalCondition(Database.Instance.GetEntry<GameDBMedicalCondition>(condition));
        behavior.m_state.m_department = Emergency();
        // A visit time of 8 equals the current hour, so the patient comes in right away.
        behavior.m_state.m_fVisitTime = 8f;
        foreach (GLib.Component component in new GLib.Component[] { behavior, new HospitalizationComponent(patient), new ProcedureComponent(patient), new UseComponent(patient),
            new StretcherComponent(patient), new AnimModelComponent(patient), new SoundSourceComponent(patient), new CharacterPersonalInfoComponent(patient) })
        {
            patient.AddComponent(component);
        }
        // AddPatient registers the fully assembled patient with the emergency.
        Emergency().AddPatient(patient);
        return behavior;
    }

    private static void RunUntilLeft(BehaviorPatient patient)
    {
        RunUntil(patient, PatientState.Left);
    }

    private static void RunUntil(BehaviorPatient patient, PatientState state)
    {
        float deltaTime = Time.deltaTime;
        // Each frame advances 0.5 seconds, so the limit of 1000 frames covers 500 seconds. The
        // previous step is restored in finally even if a frame throws.
        Time.deltaTime = 0.5f;
        try
        {
            for (int i = 0; i < 1000 && patient.m_state.m_patientState != state; ++i)
            {
                Program.Run("frames 1");
            }
        }
        finally
        {
            Time.deltaTime = deltaTime;
        }
        // If 1000 frames pass without the patient reaching the state, this assert fails.
        Assert.Equal(state, patient.m_state.m_patientState);
    }

    /// <summary>
    /// An arrhythmia patient left waiting, his doctor moved to the night shift, until he collapses.
    /// </summary>
    private static BehaviorPatient LeftWaiting()
    {
        BehaviorPatient patient = WalkIn("DIAG_ARRHYTHMIA");
        RunUntil(patient, PatientState.GoToQueueMachine);
        // Once the patient is heading to the queue machine, the only doctor is switched to the
        // night shift, leaving the patient unseen until he collapses.
        LogisticsUIController.SwitchShift(Emergency().m_departmentPersistentData.m_doctors[0].GetEntity(), Shift.NIGHT);
        RunUntil(patient, PatientState.Collapsing);
        // The collapse reveals the first symptom and is counted once, both on the patient and in
        // today's clinic statistics.
        Assert.False(patient.m_state.m_medicalCondition.m_symptoms[0].m_hidden);
        Assert.Equal(1, patient.m_state.m_collapseCount);
        Assert.Equal(1, Emergency().m_departmentPersistentData.m_todaysStatistics.m_clinicCollapsed);
        return patient;
    }

    [Fact]
    public void CollapseHandledByAFreeDoctorIsSurvivedOnceTreated()
    {
        BehaviorPatient patient = LeftWaiting();
        // Switching the doctor back to the day shift provides a free doctor for the collapse. The
        // patient then leaves treated, and insurance records one survived collapse.
        LogisticsUIController.SwitchShift(Emergency().m_departmentPersistentData.m_doctors[0].GetEntity(), Shift.DAY);
        RunUntilLeft(patient);
        Assert.False(patient.m_state.m_untreated);
        Assert.Equal(1, InsuranceManager.Instance.m_state.m_maxSurvivedCollapses);
    }

    [Fact]
    public void CollapseWithNoDoctorToHandleItKillsThePatient()
    {
        BehaviorPatient patient = LeftWaiting();
        // Without the doctor's return, the collapse runs on to death. That produces the died
        // notification and leaves the survived-collapse count at 0.
        RunUntil(patient, PatientState.Dead);
        Assert.Equal(1, Emergency().m_departmentPersistentData.m_todaysStatistics.m_deadPatients);
        Assert.Contains(NotificationManager.GetInstance().m_notifications, n => n.m_localizationID == "NOTIF_PATIENT_DIED");
        Assert.Equal(0, InsuranceManager.Instance.m_state.m_maxSurvivedCollapses);
    }

    [Fact]
    public void TreatedArrhythmiaDoesNotCollapse()
    {
        // With the doctor available from the start, the arrhythmia patient leaves with no collapse
        // and no active collapse symptom.
        BehaviorPatient patient = WalkIn("DIAG_ARRHYTHMIA");
        RunUntilLeft(patient);
        Assert.Equal(0, patient.m_state.m_collapseCount);
        Assert.False(patient.m_state.m_medicalCondition.HasActiveCollapseSymptom());
    }

    [Fact]
    public void CollapseSymptomShowsItselfThenCollapsesThenKillsUnlessSuppressed()
    {
        Game.Start();
        MedicalCondition condition = new MedicalCondition(Database.Instance.GetEntry<GameDBMedicalCondition>("DIAG_ARRHYTHMIA"));
        // hour is the real time, in seconds, of one in-game hour. The first hour activates the
        // symptom and the second brings a collapse caused by m_symptoms[0]. With the flag then set
        // to true, half an hour changes nothing and the next half hour triggers death. Once the
        // symptom is suppressed, a full hour passes with no change.
        float hour = DayTime.Instance.IngameTimeHoursToRealTimeSeconds(1f);
        Symptom symptom;
        Assert.Equal(MedicalConditionChange.SymptomActivated, condition.Update(hour, false, out symptom));
        Assert.Equal(MedicalConditionChange.Collapse, condition.Update(hour, false, out symptom));
        Assert.Same(condition.m_symptoms[0], symptom);
        Assert.Equal(MedicalConditionChange.None, condition.Update(hour / 2f, true, out symptom));
        Assert.Equal(MedicalConditionChange.DeathTriggered, condition.Update(hour / 2f, true, out symptom));
        condition.m_symptoms[0].m_suppressed = true;
        Assert.Equal(MedicalConditionChange.None, condition.Update(hour, true, out symptom));
    }

    [Fact]
    public void WalkInIsExaminedDiagnosedTreatedAndPays()
    {
        BehaviorPatient patient = WalkIn("DIAG_FLU");
        RunUntilLeft(patient);
        Assert.Equal("DIAG_FLU", patient.m_state.m_medicalCondition.m_diagnosedMedicalCondition.Entry.DatabaseID);
        Assert.False(patient.m_state.m_untreated);
        // A flu visit that is examined, diagnosed and treated adds 150 to today's clinic income.
        Assert.Equal(150, Emergency().m_departmentPersistentData.m_todaysStatistics.m_incomeClinic);
    }

    [Fact]
    public void HospitalizationPrescribedInTheOfficeEndsInRelease()
    {
        BehaviorPatient patient = WalkIn("DIAG_CONCUSSION");
        RunUntilLeft(patient);
        // The hospitalized concussion patient counts as one release and adds 300 to
        // hospitalization income.
        Assert.Equal(1, Emergency().m_departmentPersistentData.m_todaysStatistics.m_hospitalizationReleased);
        Assert.Equal(300, Emergency().m_departmentPersistentData.m_todaysStatistics.m_incomeHospitalization);
    }

    [Fact]
    public void SampleIsCarriedToTheStatLabAndItsResultsRuleOutADiagnosis()
    {
        BehaviorPatient patient = WalkIn("DIAG_MIGRAINE");
        // With the certainty threshold at 100, the test expects the blood analysis to be finished
        // before migraine is diagnosed.
        Emergency().m_departmentPersistentData.m_thresholdOfCertainty = 100;
        // The lab specialist works at the desk on (25, 2) with the work place at (25, 3), and is
        // given the science-education qualification.
        Entity specialist = Staff(LopitalTypes.CharacterLabSpecialist, "OCCUPATION_LAB_SPECIALIST", e => new BehaviorLabSpecialist(e), new Vector2i(25, 2));
        EmployeeComponent employee = specialist.GetComponent<EmployeeComponent>();
        employee.m_state.m_skillSet.m_qualifications.Add(new Skill(Database.Instance.GetEntry<GameDBSkill>("SKILL_LAB_SPECIALIST_QUALIF_SCIENCE_EDUCATION"), 1f));
        employee.m_state.m_workPlacePosition = new Vector2i(25, 3);
        RunUntilLeft(patient);
        Assert.Contains(patient.GetComponent<ProcedureComponent>().m_state.m_procedureQueue.m_finishedExaminations, e => e.m_examination.Entry.DatabaseID == "EXM_BLOOD_ANALYSIS");
        Assert.Equal("DIAG_MIGRAINE", patient.m_state.m_medicalCondition.m_diagnosedMedicalCondition.Entry.DatabaseID);
    }

    [Fact]
    public void SampleNoLabSpecialistCanTakeDoesNotKeepThePatientFromTheDoctor()
    {
        BehaviorPatient patient = WalkIn("DIAG_MIGRAINE");
        Emergency().m_departmentPersistentData.m_thresholdOfCertainty = 100;
        // With no lab specialist, the patient is called, sits down again while a sample still
        // waits for delivery, and is then called once more.
        RunUntil(patient, PatientState.WaitingBeingCalled);
        RunUntil(patient, PatientState.WaitingSitting);
        Assert.NotNull(patient.GetComponent<ProcedureComponent>().m_state.m_procedureQueue.GetFirstLabSampleToDeliver());
        RunUntil(patient, PatientState.WaitingBeingCalled);
    }

    private static Entity Patient(string condition)
    {
        // This bare patient has no walk or grid component, so it is never placed on the map.
        Entity patient = new Entity("Patient", (uint)LopitalTypes.CharacterPatient);
        BehaviorPatient behavior = new BehaviorPatient(patient);
        behavior.m_state.m_medicalCondition = new MedicalCondition(Database.Instance.GetEntry<GameDBMedicalCondition>(condition));
        patient.AddComponent(behavior);
        patient.AddComponent(new ProcedureComponent(patient));
        patient.AddComponent(new HospitalizationComponent(patient));
        return patient;
    }

    [Fact]
    public void ExaminationFindsTheHiddenSymptomAndTheDiagnosisFollows()
    {
        Game.Start();
        BehaviorPatient patient = Patient("DIAG_FLU").GetComponent<BehaviorPatient>();
        // Symptoms are resolved first, so the diagnosis works only from what the patient complains
        // about.
        patient.m_state.m_medicalCondition.ResolveComplainedAboutSymptoms();

        // Headache alone fits four diagnoses, migraine best, below full certainty.
        patient.Diagnose(100, false);
        Assert.True(patient.m_state.m_medicalCondition.m_diagnosedMedicalCondition == null);
        Assert.Equal("DIAG_MIGRAINE", patient.m_state.m_medicalCondition.m_possibleDiagnoses[0].m_diagnosis.Entry.DatabaseID);

        // Passing true plans the physical examination as the first planned examination.
        Assert.True(patient.TryToScheduleExamination(true));
        ProcedureQueue queue = patient.GetComponent<ProcedureComponent>().m_state.m_procedureQueue;
        GameDBExamination examination = queue.m_plannedExaminationStates[0].m_examination.Entry;
        Assert.Equal("EXM_PHYSICAL", examination.DatabaseID);

        // The physical examination reveals exactly one hidden symptom, and with it the diagnosis
        // reaches flu at a certainty of 100.
        Assert.Equal(1, patient.m_state.m_medicalCondition.RevealSymptoms(examination));
        patient.Diagnose(100, false);
        Assert.Equal("DIAG_FLU", patient.m_state.m_medicalCondition.m_diagnosedMedicalCondition.Entry.DatabaseID);
    }

    [Fact]
    public void TreatedOnceEveryDiagnosedSymptomGotItsTreatment()
    {
        Game.Start();
        BehaviorPatient patient = Patient("DIAG_FLU").GetComponent<BehaviorPatient>();
        ProcedureComponent procedures = patient.GetComponent<ProcedureComponent>();
        // The diagnosis is set directly, so scheduling plans flu's two treatments. The patient
        // counts as treated only after the second switch.
        patient.m_state.m_medicalCondition.m_diagnosedMedicalCondition = Database.Instance.GetEntry<GameDBMedicalCondition>("DIAG_FLU");

        patient.TryToScheduleTreatments();
        Assert.Equal(2, procedures.m_state.m_procedureQueue.m_plannedTreatmentStates.Count);
        procedures.SwitchToNextTreatment(0);
        Assert.False(patient.HasBeenTreated());
        procedures.SwitchToNextTreatment(0);
        Assert.True(patient.HasBeenTreated());
    }
}
