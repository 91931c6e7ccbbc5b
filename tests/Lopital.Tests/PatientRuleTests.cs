/*
 * Checks the emergency's rules for arriving patients and for bed allocation, using patients built
 * by LopitalEntityFactory as the game builds them. Arrive puts each new patient on the ground
 * floor at tile (3, 0). Frames advance through Program.Run, and RunUntil steps one frame at a time
 * up to a limit before asserting its condition. AssertSentAwayWith checks three marks of a patient
 * who was turned away: the Leaving state, the sent-away flag, and a notification with the given ID
 * that points at him.
 */
using System;
using GLib;
using Lopital;
using UnityEngine;
using Xunit;

public class PatientRuleTests
{
    private static Department Emergency()
    {
        return MapScriptInterface.Instance.GetDepartmentOfType(Database.Instance.GetEntry<GameDBDepartment>("DPT_EMERGENCY"));
    }

    /// <summary>
    /// A patient of the emergency made as the game makes them, who comes in now.
    /// </summary>
    private static BehaviorPatient Arrive(string condition)
    {
        Entity patient = LopitalEntityFactory.CreateCharacterPatient(Hospital.Instance.GetGroundFloor(), new Vector2i(3, 0),
            Database.Instance.GetEntry<GameDBMedicalCondition>(condition), PatientMobility.MOBILE, null);
        Hospital.Instance.GetGroundFloor().AddCharacter(patient);
        return patient.GetComponent<BehaviorPatient>();
    }

    private static void RunUntil(Func<bool> done, int maxFrames)
    {
        // Stops as soon as done holds. The final assert checks it once more, so reaching maxFrames
        // (for example 300) without the condition fails the test.
        for (int i = 0; i < maxFrames && !done(); ++i)
        {
            Program.Run("frames 1");
        }
        Assert.True(done());
    }

    private static void AssertSentAwayWith(BehaviorPatient patient, string notification)
    {
        Assert.Equal(PatientState.Leaving, patient.m_state.m_patientState);
        Assert.True(patient.m_state.m_sentAway);
        // The notification must both carry the given localization ID and point to this patient's
        // entity; a matching notice about someone else does not count.
        Assert.Contains(NotificationManager.GetInstance().m_notifications, n => n.m_localizationID == notification && n.m_entity == patient.m_entity);
    }

    [Fact]
    public void ArrivalNeedsAWorkingClinicAndAWaitingRoomAndSkipsTheTicketWhenNoMachineIsFree()
    {
        Game.Start(3);
        DayTime.Instance.m_state.m_hours = 8f;
        // No doctor is hired yet, so the emergency does not work and the first patient is sent
        // away within two frames.
        BehaviorPatient noClinic = Arrive("DIAG_FLU");
        Program.Run("frames 2");
        AssertSentAwayWith(noClinic, "NOTIF_DEPARTMENT_NOT_WORKING");

        // HireCharacter reads the workspace and the shift, so the desk at tile (12, 2) and the day
        // shift are set before the doctor is hired.
        HiringManager.Instance.m_workspace = MapScriptInterface.Instance.GetCenterObjectAt(new Vector2i(12, 2), 0);
        HiringManager.Instance.m_shift = Shift.DAY;
        HiringManager.Instance.HireCharacter(HiringManager.Instance.m_availableCharacters[Emergency().GetDepartmentType()].m_availableNormalDoctors[0]);
        Program.Run("frames 40");
        // Validate runs after 40 frames have passed with the hired doctor.
        Emergency().Validate();

        // The first takes the only queue machine; the second goes to wait without a ticket.
        BehaviorPatient ticket = Arrive("DIAG_FLU"), noTicket = Arrive("DIAG_FLU");
        Program.Run("frames 2");
        // The first patient heads for the queue machine, while the second goes straight to a
        // chair.
        Assert.Equal(PatientState.GoToQueueMachine, ticket.m_state.m_patientState);
        Assert.Equal(PatientState.WaitingGoingToChair, noTicket.m_state.m_patientState);
        // The ticket holder is sent off, so only the patient without a ticket remains.
        ticket.Leave(false, true, false);

        // The waiting room is taken off the map while the patient walks to a chair.
        Room waitingRoom = noTicket.m_state.m_waitingRoom.GetEntity();
        // The room is removed from the floor's room list and then destroyed, so the patient is
        // left walking toward a room that no longer exists.
        Hospital.Instance.GetGroundFloor().m_rooms.Remove(waitingRoom);
        waitingRoom.Destroy();
        RunUntil(() => noTicket.m_state.m_patientState == PatientState.Leaving, 300);
        // m_usedQueueMachine stays false, confirming that he skipped the ticket.
        Assert.False(noTicket.m_state.m_usedQueueMachine);
        AssertSentAwayWith(noTicket, "NOTIF_NO_WAITING_ROOM");
    }

    [Fact]
    public void PatientWaitsWhileEveryBedIsTakenAndGetsTheBedThatFrees()
    {
        Game.Start(3);
        DayTime.Instance.m_state.m_hours = 8f;
        // The ward has three beds.
        BehaviorPatient[] patients = new BehaviorPatient[4];
        for (int i = 0; i < patients.Length; i++)
        {
            patients[i] = Arrive("DIAG_CONCUSSION");
            // Setting the diagnosis directly lets TryToScheduleTreatments plan the concussion
            // treatment with no examinations. Every start must succeed, including the fourth,
            // which is put to wait for a bed.
            patients[i].m_state.m_medicalCondition.m_diagnosedMedicalCondition = Database.Instance.GetEntry<GameDBMedicalCondition>("DIAG_CONCUSSION");
            patients[i].TryToScheduleTreatments();
            Assert.True(patients[i].TryToStartScheduledTreatment(EquipmentListRules.ANY, 0));
        }
        // patients[3] is the fourth patient, who finds all three beds taken.
        HospitalizationComponent waiting = patients[3].GetComponent<HospitalizationComponent>();
        Assert.Equal(HospitalizationState.WaitingForBed, waiting.m_state.m_hospitalizationState);
        Assert.Equal(BedWaitingStatus.WAITING_FOR_BED, waiting.m_state.m_bedWaitingStatus);

        // The first one gets his painkillers, so his observation ends and his bed frees.
        patients[0].GetComponent<ProcedureComponent>().SwitchToNextTreatment(0);
        // The first patient's bed is kept so the test can check that this very bed passes to the
        // waiting patient.
        TileObject bed = patients[0].GetComponent<HospitalizationComponent>().m_state.m_bed.GetEntity();
        float deltaTime = Time.deltaTime;
        // A 0.5-second step reaches the end of the observation in fewer frames: 500 frames cover
        // 250 seconds. The finally block restores the global step even when RunUntil's assertion
        // throws.
        Time.deltaTime = 0.5f;
        try
        {
            RunUntil(() => waiting.m_state.m_bedWaitingStatus != BedWaitingStatus.WAITING_FOR_BED, 500);
        }
        finally
        {
            Time.deltaTime = deltaTime;
        }
        Assert.Equal(PatientState.Leaving, patients[0].m_state.m_patientState);
        // Once a bed is freed, the waiting patient is being transported to it, and the first
        // patient is leaving.
        Assert.Equal(HospitalizationState.BeingTransportedBackToRoom, waiting.m_state.m_hospitalizationState);
        Assert.Same(bed, waiting.m_state.m_bed.GetEntity());
    }
}
