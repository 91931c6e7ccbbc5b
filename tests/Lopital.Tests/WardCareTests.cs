/*
 * Follows a concussion patient from arrival into a ward bed of the emergency and checks the ward
 * routine around him. That routine covers meals, morning medicine, doctor's rounds and nurse
 * check-ups. Other tests cover what happens with no nurse on shift or when the nurse is fired.
 * PatientInBed hires directly through HiringManager, and Run steps single frames while recording
 * the patient's hospitalization state after each one. Tests can therefore assert states passed on
 * the way, not only the final one. Both helpers bound their waits by a frame count and fail the
 * test if the condition is never met.
 */
using System;
using System.Collections.Generic;
using GLib;
using Lopital;
using UnityEngine;
using Xunit;

/// <summary>
/// The ward nurse and the on-call doctor care for the patients hospitalized in the emergency.
/// </summary>
public class WardCareTests
{
    private static Department Emergency()
    {
        return MapScriptInterface.Instance.GetDepartmentOfType(Database.Instance.GetEntry<GameDBDepartment>("DPT_EMERGENCY"));
    }

    /// <summary>
    /// Sets the shift and workspace on the manager before hiring, since the hire takes them from
    /// there; pool picks the candidate list of the emergency, and its first candidate is hired.
    /// </summary>
    private static void Hire(int workspace, Shift shift, Func<AvailableCharacters, List<Entity>> pool)
    {
        HiringManager.Instance.m_shift = shift;
        HiringManager.Instance.m_workspace = Emergency().m_departmentPersistentData.m_objects[workspace];
        HiringManager.Instance.HireCharacter(pool(HiringManager.Instance.m_availableCharacters[Emergency().GetDepartmentType()])[0]);
    }

    /// <summary>
    /// A new game with a doctor in the office, an on-call doctor and the nurses hired on the
    /// shifts given, and a concussion patient coming in after seven, run until he lies in a ward bed.
    /// </summary>
    private static HospitalizationComponent PatientInBed(params Shift[] nurses)
    {
        Game.Start(3);
        // Half-second frames, set before any frame runs, for the whole scenario.
        Time.deltaTime = 0.5f;
        Hire(8, Shift.DAY, c => c.m_availableNormalDoctors);
        Hire(12, Shift.DAY, c => c.m_availableNormalDoctors);
        foreach (Shift shift in nurses)
        {
            Hire(10, shift, c => c.m_availableNormalNurses);
        }
        Program.Run("frames 70");
        Entity patient = LopitalEntityFactory.CreateCharacterPatient(Hospital.Instance.GetGroundFloor(), new Vector2i(3, 0),
            Database.Instance.GetEntry<GameDBMedicalCondition>("DIAG_CONCUSSION"), PatientMobility.MOBILE, null);
        Hospital.Instance.GetGroundFloor().AddCharacter(patient);
        HospitalizationComponent hospitalization = patient.GetComponent<HospitalizationComponent>();
        // Up to 600 frames for the patient to be seen, admitted and lie down.
        Run(hospitalization, () => hospitalization.m_state.m_hospitalizationState == HospitalizationState.InBed, 600);
        return hospitalization;
    }

    // runs frames until done; the patient's hospitalization states on the way
    private static List<HospitalizationState> Run(HospitalizationComponent patient, Func<bool> done, int maxFrames)
    {
        List<HospitalizationState> states = new List<HospitalizationState>();
        for (int i = 0; i < maxFrames && !done(); ++i)
        {
            Program.Run("frames 1");
            // The state is recorded after each frame, so the state before the first frame is not
            // in the list.
            states.Add(patient.m_state.m_hospitalizationState);
        }
        Assert.True(done());
        return states;
    }

    [Fact]
    public void NurseServesTheMealInItsWindowAndThePatientEatsIt()
    {
        HospitalizationComponent patient = PatientInBed(Shift.DAY);
        List<HospitalizationState> states = Run(patient, () => patient.m_state.m_lunchEaten, 1500);
        Assert.Contains(HospitalizationState.Eating, states);
        Assert.True(patient.m_state.m_lunchReady);
        // Lunch was eaten while the clock was between 7 and 20 hours.
        Assert.InRange(DayTime.Instance.GetDayTimeHours(), 7f, 20f);
    }

    [Fact]
    public void NurseGivesTheMorningMedicineInThePillWindow()
    {
        HospitalizationComponent patient = PatientInBed(Shift.DAY);
        List<HospitalizationState> states = Run(patient, () => patient.m_state.m_medicineReceived, 300);
        Assert.Contains(HospitalizationState.OverridenByMedicine, states);
        // The medicine was received between 8 and 9 hours.
        Assert.InRange(DayTime.Instance.GetDayTimeHours(), 8f, 9f);
    }

    [Fact]
    public void NurseChecksOnThePatientAndTheDoctorDoesRounds()
    {
        HospitalizationComponent patient = PatientInBed(Shift.DAY);
        Assert.Contains(HospitalizationState.OverridenByDoctorsRounds, Run(patient, () => patient.m_state.m_finishedDoctorsRounds, 300));
        Run(patient, () => patient.m_state.m_hospitalizationState == HospitalizationState.OverridenByNurseCheckUp, 300);
        Run(patient, () => patient.m_state.m_hospitalizationState == HospitalizationState.InBed, 100);
        Assert.Null(patient.GetComponent<BehaviorPatient>().m_state.m_nurse.GetEntity());
        // Less than half an in-game hour of check-up time has built up, so the check-up just
        // finished reset it.
        Assert.True(DayTime.Instance.RealTimeSecondsToIngameTimeHours(patient.m_state.m_checkUpTime) < 0.5f);
    }

    [Fact]
    public void WithoutANurseOnShiftThePatientWaitsForMealsAndCheckUps()
    {
        HospitalizationComponent patient = PatientInBed(Shift.NIGHT);
        // Runs to just past 12:30 with only a night nurse hired, so no lunch is readied and no
        // check-up starts.
        List<HospitalizationState> states = Run(patient, () => DayTime.Instance.GetDayTimeHours() > 12.5f, 600);
        Assert.False(patient.m_state.m_lunchReady);
        Assert.DoesNotContain(HospitalizationState.OverridenByNurseCheckUp, states);
    }

    [Fact]
    public void AFiredNurseLeavesTheCheckUpUndoneAndThePatientBackAtRest()
    {
        HospitalizationComponent patient = PatientInBed(Shift.DAY);
        Run(patient, () => patient.m_state.m_hospitalizationState == HospitalizationState.OverridenByNurseCheckUp, 300);
        Entity nurse = patient.GetComponent<BehaviorPatient>().m_state.m_nurse.GetEntity();
        nurse.GetComponent<EmployeeComponent>().GetFired();
        Program.Run("frames 1");
        // One frame after the firing, the patient and the nurse are both free and no longer
        // linked.
        Assert.True(patient.IsFree());
        Assert.Null(patient.GetComponent<BehaviorPatient>().m_state.m_nurse.GetEntity());
        Assert.True(nurse.GetComponent<BehaviorNurse>().IsFree());
        // The check-up time was not reset, so it already exceeds CheckUpTime.
        Assert.True(DayTime.Instance.RealTimeSecondsToIngameTimeHours(patient.m_state.m_checkUpTime) > patient.CheckUpTime());
    }
}
