/*
 * Tests employee rules in the emergency department: desk choice, shift partners, salary with the
 * loyal perk, levelling, boss modifiers, firing, department transfer and dress codes. Staff are
 * made in two ways. Staff builds an entity by hand from its components and registers it with the
 * emergency and the ground floor. Hire drives the HiringManager through script commands, as the
 * hiring panel does. Tests that need the simulation step frames in fixed batches or through
 * RunUntil, which uses half-second frames and fails if its condition is not met within 5000
 * frames.
 */
using System;
using System.Linq;
using GLib;
using Lopital;
using UnityEngine;
using Xunit;

public class StaffTests
{
    /// <summary>
    /// Finds the emergency by its department type entry, not by its place in the hospital's
    /// department list.
    /// </summary>
    private static Department Emergency()
    {
        return MapScriptInterface.Instance.GetDepartmentOfType(Database.Instance.GetEntry<GameDBDepartment>("DPT_EMERGENCY"));
    }

    // an employee of the emergency on the current shift, standing on the given tile
    private static Entity Staff(LopitalTypes type, Func<Entity, Behavior> behavior, string occupation, int x, int y)
    {
        Entity entity = new Entity(type.ToString(), (uint)type);
        EmployeeComponent employee = new EmployeeComponent(entity);
        employee.m_state.m_shift = DayTime.Instance.GetShift();
        employee.m_state.m_department = Emergency();
        entity.AddComponent(employee);
        entity.AddComponent(behavior(entity));
        entity.AddComponent(new MoodComponent(entity));
        WalkComponent walk = new WalkComponent(entity);
        walk.m_state.m_currentPosition = new Vector2i(x, y);
        entity.AddComponent(walk);
        entity.AddComponent(new GridComponent(entity));
        entity.AddComponent(new SpeechComponent(entity));
        entity.AddComponent(new AnimModelComponent(entity));
        CharacterPersonalInfoComponent info = new CharacterPersonalInfoComponent(entity);
        info.m_personalInfo.m_occupation = Database.Instance.GetEntry<GameDBOccupation>(occupation);
        entity.AddComponent(info);
        entity.AddComponent(new PerkComponent(entity));
        // Registered with both the department and the ground floor; the firing test later checks
        // that the character leaves the hospital and the department's doctor list.
        Emergency().AddCharacter(entity);
        Hospital.Instance.GetGroundFloor().AddCharacter(entity);
        return entity;
    }

    /// <summary>
    /// By default the doctor stands on tile (12, 6); the boss test places a second doctor at (3,
    /// 8).
    /// </summary>
    private static Entity Doctor(int x = 12, int y = 6)
    {
        return Staff(LopitalTypes.CharacterDoctor, e => new BehaviorDoctor(e), "OCCUPATION_DOCTOR", x, y);
    }

    /// <summary>
    /// Perks added here are hidden, which lets the loyal test see the perk revealed after
    /// levelling.
    /// </summary>
    private static void AddPerk(Entity character, string perkID)
    {
        character.GetComponent<PerkComponent>().m_perkSet.m_perks.Add(new PerkEntry { m_perk = Database.Instance.GetEntry<GameDBPerk>(perkID), m_hidden = true });
    }

    [Fact]
    public void DoctorTakesTheFreeOfficeDeskAndWalksToIt()
    {
        Game.Start(2);
        EmployeeComponent employee = Doctor().GetComponent<EmployeeComponent>();
        // 120 frames give the doctor time to take the desk at (12, 2) and walk to its use tile.
        Program.Run("frames 120");
        TileObject desk = employee.m_state.m_workDesk.GetEntity();
        Assert.Equal(new Vector2i(12, 2), desk.m_state.m_position);
        Assert.Equal("ROOM_TYPE_DOCTORS_OFFICE", employee.GetHomeRoomType().DatabaseID);
        Assert.Equal(desk.GetDefaultUseTile(), employee.GetComponent<WalkComponent>().GetCurrentTile());
    }

    [Fact]
    public void DoctorsSharingADeskAreEachOthersShiftPartners()
    {
        Game.Start(2);
        TileObject desk = MapScriptInterface.Instance.GetCenterObjectAt(new Vector2i(12, 2), 0);
        EmployeeComponent day = Doctor().GetComponent<EmployeeComponent>();
        EmployeeComponent night = Doctor().GetComponent<EmployeeComponent>();
        // Same desk, same use tile and same 0 argument, but opposite shifts; that pairing is what
        // the partner lookup below finds in both directions.
        day.SetWorkplace(desk.GetDefaultUseTile(), 0, Shift.DAY, desk);
        night.SetWorkplace(desk.GetDefaultUseTile(), 0, Shift.NIGHT, desk);
        Assert.Same(night.m_entity, day.GetOppositeShiftEmployee());
        Assert.Same(day.m_entity, night.GetOppositeShiftEmployee());
    }

    [Fact]
    public void LoyalDoctorLevelledAfterHireEarnsLessAndShowsThePerk()
    {
        Game.Start(2);
        Entity doctor = Doctor();
        AddPerk(doctor, "PERK_LOYAL");
        EmployeeComponent employee = doctor.GetComponent<EmployeeComponent>();
        employee.m_state.m_level = 3;
        // Worked figures: level 3 with no level-up after hire gives 100 + 60 = 160. Once
        // m_leveledUpAfterHire is set, the same level gives 148, so the level part drops from 60
        // to 48, a fifth less.
        employee.ComputeSalary();
        Assert.Equal(100 + 60, employee.m_state.m_salary);
        employee.m_state.m_leveledUpAfterHire = true;
        employee.ComputeSalary();
        Assert.Equal(100 + 48, employee.m_state.m_salary);
        // The level-up with the loyal perk reveals it, so it is no longer hidden.
        Assert.False(doctor.GetComponent<PerkComponent>().m_perkSet.HasHiddenPerk("PERK_LOYAL"));
    }

    [Fact]
    public void DoctorLevellingUpLearnsASpecializationAndIsAnnounced()
    {
        Game.Start(2);
        EmployeeComponent employee = Doctor().GetComponent<EmployeeComponent>();
        // 450 points take the doctor to level 2 with 50 points left over.
        employee.AddExperiencePoints(450);
        Assert.Equal(2, employee.m_state.m_level);
        Assert.Equal(50, employee.m_state.m_points);
        // Only the ID prefix is checked, so any doctor specialization passes.
        Assert.StartsWith("SKILL_DOC_SPEC_", employee.m_state.m_skillSet.m_specialization1.m_gameDBSkill.Entry.DatabaseID);
        // FindLast takes the newest notification about this entity.
        Assert.Equal("NOTIF_CHARACTER_LEVELED_UP_FIRST_SPECIALIZATION", NotificationManager.GetInstance().m_notifications.FindLast(n => n.m_entity == employee.m_entity).m_localizationID);
    }

    [Fact]
    public void GoodBossRaisesSatisfactionAndEfficiency()
    {
        Game.Start(2);
        Entity boss = Doctor(3, 8);
        AddPerk(boss, "PERK_GOOD_BOSS");
        EmployeeComponent employee = Doctor().GetComponent<EmployeeComponent>();
        MoodComponent mood = employee.GetComponent<MoodComponent>();
        // Without a supervisor the check adds the no-boss modifier; the satisfaction read here is
        // the baseline for the sums below.
        employee.CheckBossModifiers();
        float withoutBoss = mood.GetTotalSatisfaction();
        Assert.True(mood.HasSatisfactionModifier("SAT_MOD_NO_BOSS"));

        employee.m_state.m_supervisor = boss;
        // Called twice to show that the check replaces the boss modifier rather than stacking it:
        // exactly one modifier, the good-boss one, remains.
        employee.CheckBossModifiers();
        employee.CheckBossModifiers();
        Assert.Equal("SAT_MOD_GOOD_BOSS", Assert.Single(mood.m_state.m_satisfactionModifiers).m_databaseID);
        // Worked figures: compared with the no-boss state, the good boss adds 5 + 10 = 15
        // satisfaction.
        Assert.Equal(withoutBoss + 5 + 10, mood.GetTotalSatisfaction());
        // The efficiency multiplier is 100 / (satisfaction × 0.5 + 50 + 5), checked to 4 decimals;
        // a satisfaction of 50, for example, would give 100 / 80 = 1.25.
        Assert.Equal(100f / (mood.GetTotalSatisfaction() * 0.5f + 50f + 5f), employee.GetEfficiencyTimeMultiplier(), 4);
    }

    [Fact]
    public void FiredEmployeeWalksOutAndLeavesTheHospital()
    {
        Game.Start(2);
        Entity doctor = Doctor();
        // Firing sets the speech bubble and the fired modifier at once, before any frame runs.
        doctor.GetComponent<EmployeeComponent>().GetFired();
        Assert.Equal("BUBBLE_FIRED", doctor.GetComponent<SpeechComponent>().m_state.m_bubbleID);
        Assert.True(doctor.GetComponent<MoodComponent>().HasSatisfactionModifier("SAT_MOD_FIRED"));
        // 900 frames are allowed for the walk out before the doctor must be gone from the hospital
        // and the department.
        Program.Run("frames 900");
        Assert.DoesNotContain(doctor, Hospital.Instance.m_characters);
        Assert.DoesNotContain(doctor, Emergency().m_departmentPersistentData.m_doctors);
    }

    [Fact]
    public void NurseMovedToAnotherDepartmentWearsItsDressCode()
    {
        Game.Start(2);
        Entity nurse = Staff(LopitalTypes.CharacterNurse, e => new BehaviorNurse(e), "OCCUPATION_NURSE", 12, 6);
        // Any department other than the emergency works; Find takes the first one.
        Department other = Hospital.Instance.m_departments.Find(d => d != Emergency());
        nurse.GetComponent<EmployeeComponent>().SwitchDepartment(other);
        GameDBColor color = other.m_departmentPersistentData.m_dressCodes[DressCodeCategories.DRESS_CODE_NURSES];
        Assert.Contains(nurse, other.m_departmentPersistentData.m_nurses);
        // Only the green channel of the coat colour is compared, as a float.
        Assert.Equal((float)color.G, nurse.GetComponent<AnimModelComponent>().m_state.m_clothes.m_colorClothesCoat.y);
    }

    // the first candidate of that list hired to the emergency's object of that index, as the
    // hiring panel does
    private static Entity Hire(string shift, int desk, string candidates)
    {
        // The shift and workspace are set before HireCharacter runs, since the hire takes them
        // from the manager.
        Program.Run("set HiringManager.Instance.m_shift " + shift);
        Program.Run("set HiringManager.Instance.m_workspace Hospital.Instance.m_departments[0].m_departmentPersistentData.m_objects[" + desk + "]");
        Program.Run("call HiringManager.Instance.HireCharacter HiringManager.Instance.m_availableCharacters[0].Value." + candidates + "[0]");
        // Concat puts nurses after doctors, so Last gives the newest nurse if any nurse is listed,
        // otherwise the newest doctor. The tests hire nurses after the doctors they need to keep.
        return Emergency().m_departmentPersistentData.m_doctors.Concat(Emergency().m_departmentPersistentData.m_nurses).Last().GetEntity();
    }

    // half-second frames until the condition holds
    private static void RunUntil(Func<bool> done)
    {
        // The frame time set here stays for the rest of the test; 5000 frames at 0.5 seconds bound
        // the wait at 2500 seconds of real time.
        Time.deltaTime = 0.5f;
        for (int i = 0; i < 5000 && !done(); ++i)
        {
            Program.Run("frames 1");
        }
        // Fails the test if the frame limit was reached before the condition held.
        Assert.True(done());
    }

    [Fact]
    public void FiredOnCallDoctorLetsGoOfHisHospitalizedPatient()
    {
        Game.Start(3);
        Hire("DAY", 8, "m_availableNormalDoctors");
        Entity doctor = Hire("NIGHT", 12, "m_availableNormalDoctors");
        Hire("NIGHT", 10, "m_availableNormalNurses");
        BehaviorPatient patient = null;
        // The assignment inside the lambda keeps the found patient for the asserts below; the loop
        // stops at the first patient whose doctor is the night hire at object 12.
        RunUntil(() => (patient = Hospital.Instance.m_characters.Select(c => c.GetComponent<BehaviorPatient>()).FirstOrDefault(p => p != null && p.m_state.m_doctor == doctor)) != null);
        Assert.True(patient.GetComponent<HospitalizationComponent>().IsHospitalized());
        doctor.GetComponent<EmployeeComponent>().GetFired();
        RunUntil(() => !Hospital.Instance.m_characters.Contains(doctor));
        // After the doctor has left, 120 more frames pass before the patient's doctor link is
        // checked.
        Program.Run("frames 120");
        Assert.True(patient.m_state.m_doctor == null);
    }

    [Fact]
    public void FiredDoctorCallingAPatientLetsGoOfHimAsHeLeaves()
    {
        Game.Start(3);
        Entity doctor = Hire("DAY", 8, "m_availableNormalDoctors");
        RunUntil(() => doctor.GetComponent<BehaviorDoctor>().CurrentPatient != null);
        BehaviorPatient patient = doctor.GetComponent<BehaviorDoctor>().CurrentPatient.GetComponent<BehaviorPatient>();
        // The patient is still being called, not yet in the office, when the doctor is fired.
        Assert.Equal(PatientState.WaitingBeingCalled, patient.m_state.m_patientState);
        doctor.GetComponent<EmployeeComponent>().GetFired();
        Program.Run("frames 1");
        // One frame later the doctor is still in the hospital walking out, yet the patient is
        // already released.
        Assert.Contains(doctor, Hospital.Instance.m_characters);
        Assert.True(patient.m_state.m_doctor == null);
    }

    [Fact]
    public void OfficeDoctorIsReservedForTheCallHeldByTheExaminationAndThenIdle()
    {
        Game.Start(3);
        Entity doctor = Hire("DAY", 8, "m_availableNormalDoctors");
        BehaviorDoctor behavior = doctor.GetComponent<BehaviorDoctor>();
        EmployeeComponent employee = doctor.GetComponent<EmployeeComponent>();
        RunUntil(() => behavior.m_state.m_doctorState == DoctorState.OverridenReservedForProcedure);
        string patient = behavior.CurrentPatient.GetComponent<CharacterPersonalInfoComponent>().m_personalInfo.GetFullName();
        // The reservation text starts with a space. It names the call first, then the office
        // visit, and is empty once the doctor is idle again.
        Assert.Equal(" Calling the patient - " + patient, employee.GetReservationText());
        RunUntil(() => employee.GetReservationText() == " Office visit - " + patient);
        Assert.Equal(DoctorState.OverridenByProcedureScript, behavior.m_state.m_doctorState);
        RunUntil(() => behavior.m_state.m_doctorState == DoctorState.Idle);
        Assert.Equal("", employee.GetReservationText());
    }

    [Fact]
    public void OfficeDoctorTrainsInHisExaminationsSkillAndAHangoverSlowsThem()
    {
        // Index 0 holds the hour for full efficiency, index 1 the hour for half efficiency.
        float[] firstExaminationHour = new float[2];
        foreach (float efficiency in new float[] { 1f, 0.5f })
        {
            Game.Start(3);
            EmployeeComponent doctor = Hire("DAY", 8, "m_availableNormalDoctors").GetComponent<EmployeeComponent>();
            Skill medicine = doctor.m_state.m_skillSet.GetSkill(Database.Instance.GetEntry<GameDBSkill>("SKILL_DOC_QUALIF_GENERAL_MEDICINE"));
            float level = medicine.m_level;
            // Efficiency is changed only after 6:30 on day 2, so the examination counted below is
            // one from that day.
            RunUntil(() => DayTime.Instance.GetDay() == 2 && DayTime.Instance.GetDayTimeHours() > 6.5f);
            doctor.m_state.m_efficiency = efficiency;
            RunUntil(() => Emergency().m_departmentPersistentData.m_todaysStatistics.m_examinations > 0);
            firstExaminationHour[efficiency == 1f ? 0 : 1] = DayTime.Instance.GetDayTimeHours();
            Assert.True(doctor.m_state.m_points > 0);
            Assert.True(medicine.m_level > level);
        }
        // At half efficiency the first examination of that day finishes later.
        Assert.True(firstExaminationHour[1] > firstExaminationHour[0]);
    }

    [Fact]
    public void HiredDoctorWearsTheDepartmentsDressCodeAtOnce()
    {
        Game.Start(3);
        Entity doctor = Hire("DAY", 8, "m_availableNormalDoctors");
        GameDBColor color = Emergency().m_departmentPersistentData.m_dressCodes[DressCodeCategories.DRESS_CODE_DOCTORS_CLINIC];
        // All three channels of the clinic doctors' dress code are on the coat right after hiring,
        // before any frame runs.
        Assert.Equal(new Vector3(color.R, color.G, color.B), doctor.GetComponent<AnimModelComponent>().m_state.m_clothes.m_colorClothesCoat);
    }
}
