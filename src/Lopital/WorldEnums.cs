/*
 * Enumerations shared by the world code: patient hospitalization, doctor and janitor states,
 * access rights, bed and equipment rules, messages, displayed character filters, expense and
 * dress-code categories, and ambulance state. None gives explicit values, so each member's number
 * is its position from 0, and the first member is the default of an unset field.
 */
namespace Lopital
{
    /// <summary>
    /// The first value is the state of a fresh patient, who is not hospitalized.
    /// </summary>
    public enum HospitalizationState
    {
        /// <summary>
        /// As member 0, this is what a new HospitalizationState field holds.
        /// </summary>
        NoHospitalization,
        Idle,
        GoingToBed,
        InBed,
        FulfillingNeeds,
        FillingFreeTime,
        FillingFreeTimeLying,
        Sleeping,
        Eating,
        Interrupted,
        BeingExamined,
        AfterExaminationCheck,
        BeingTreated,
        AfterTreatmentCheck,
        BeingTransportedToExamination,
        BeingTransportedFromExamination,
        BeingTransportedToTreatment,
        BeingTransportedFromTreatment,
        BeingTransportedBackToRoom,
        DeliveredByAmbulance,
        BeingTransportedFromAmbulance,
        BlockedByAmbiguousResults,
        BlockedByNoTreatment,
        UnclearDiagnose,
        WaitingForBed,
        FindNewBed,
        WaitingForBedFix,
        WaitingForRoomFix,
        Collapsing,
        CollapsingInBed,
        WaitingForStabilization,
        BeingStabilized,
        WaitingForTransport,
        TransportedAway,
        WaitingToBeReleased,
        Leaving,
        OverridenByNurseCheckUp,
        OverridenByDoctorsRounds,
        OverridenByMedicine,
        Dead,
        AlmostDeadWaitingForTransport,
        AlmostDeadTransportedAway,
        AlmostDeadIdle
    }

    /// <summary>
    /// The names are also the keys DOCTOR_STATE_name of the string table.
    /// </summary>
    public enum DoctorState
    {
        /// <summary>
        /// Idle is 0, so an unset DoctorState reads as Idle.
        /// </summary>
        Idle,
        GoingHome,
        FulfilingNeeds,
        DoctorsRounds,
        OverridenByProcedureScript,
        OverridenReservedForProcedure,
        _DEPRECATED_KEEP_FOR_COMPATIBILITY
    }

    public enum AccessRights
    {
        STAFF,
        PATIENT,
        PATIENT_PROCEDURE
    }

    public enum EquipmentListRules
    {
        ONLY_FREE,
        ANY
    }

    /// <summary>
    /// StretcherComponent.SetDestination takes one of these as a parameter.
    /// </summary>
    public enum BedReservation
    {
        FREE_BED,
        KEEP_BED_RESERVED
    }

    public enum BedWaitingStatus
    {
        /// <summary>
        /// NONE is 0, the default of an unset field.
        /// </summary>
        NONE,
        WAITING_FOR_BED,
        WAITING_FOR_TRANSPORT_TO_BED
    }

    public enum CheckForBedResult
    {
        /// <summary>
        /// NO_BED is 0, the default of an unset result.
        /// </summary>
        NO_BED,
        ALREADY_IN_BED,
        TRANSPORTED_TO_BED,
        NO_TRANSPORT
    }

    public enum Messages
    {
        BLADDER_REDUCED,
        HUNGER_REDUCED,
        NURSE_FINISHED_PROCEDURE,
        PATIENT_RELEASED
    }

    public enum DisplayedCharacterType
    {
        /// <summary>
        /// NONE is 0, so an unset filter shows no character type.
        /// </summary>
        NONE,
        DOCTOR,
        NURSE,
        LAB_SPECIALIST,
        JANITOR,
        PATIENT,
        ALL_EMPLOYEES,
        DOCTOR_CLINIC,
        DOCTOR_HOSPITALIZATION,
        DOCTORS_NURSES
    }

    public enum ExpenseCategory
    {
        WAGES,
        BUILDING,
        EVENTS,
        HIRING_AGENCY
    }

    public enum DressCodeCategories
    {
        DRESS_CODE_DOCTORS_CLINIC,
        DRESS_CODE_DOCTORS_ON_CALL,
        DRESS_CODE_NURSES,
        DRESS_CODE_TECHNOLOGISTS,
        DRESS_CODE_JANITORS
    }

    /// <summary>
    /// With a single member, every AmbulanceState value is Idle.
    /// </summary>
    public enum AmbulanceState
    {
        Idle
    }

    /// <summary>
    /// The names are also the keys JANITOR_STATE_name of the string table.
    /// </summary>
    public enum BehaviorJanitorState
    {
        /// <summary>
        /// The only member, so every value of this type is Idle.
        /// </summary>
        Idle
    }
}
