
/*
 * Declares the states of a lab procedure and of a lab specialist, plus a two-value evaluation enum
 * visible only inside the assembly. All of them number their members implicitly from zero in
 * declaration order.
 */
namespace Lopital
{
    internal enum ProcedureEvaluation
    {
        Reserved,
        Unreserved
    }

    public enum LabProcedureState
    {
        SamplingFinished,
        SampleBeingDelivered,
        DeliveredToStatLab,

        ReadyForTesting,
        ReservedForTesting,

        BeingTested,
        ResultsReady,

        ProcessingResults,
        Finished
    }

    public enum LabSpecialistState
    {
        Idle,
        GoingToWorkplace,
        FulfillingNeeds,
        FillingFreeTime,
        OverridenByProcedureScript,
        GoingHome,
        AtHome,
        Commuting,
        FiredAtHome,

        /// <summary>
        /// The numbering runs straight through the blank-line groups. OverridenReservedForProcedure
        /// is 9 and StoppedUsingEquipment is 22.
        /// </summary>
        OverridenReservedForProcedure,
        GoingForSample,
        GoingForSampleFromHospitalizedPatient,
        TakingSample,
        ProcessingSampleFromPatient,
        GoingToStoreSampleFromPatient,
        StoringSampleFromPatient,
        SampleFromPatientStored,
        ReturningWithSample,
        StartWritingNotes,
        StopWritingNotes,

        GoingToEquipment,
        UsingEquipment,
        StoppedUsingEquipment
    }
}
