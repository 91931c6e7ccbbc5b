/*
 * Declares shared enumerations with no logic of their own. Most are ordered sets of states,
 * results and categories that take implicit int values from zero. Three of them, PrefabComponents,
 * ProcedureSceneAvailability and RoomValidity, are marked Flags, and their members are single bits
 * meant to be combined with bitwise OR. Any stored or compared number depends on declaration
 * order, and the inline index comments in NurseState and PatientState mark those numbers.
 */
using System;
using UnityEngine;

namespace Lopital
{
    public enum LyingInteractionPositions
    {
        LEFT,
        LEFT_BOTTOM,
        RIGHT,
        RIGHT_BOTTOM,
        COLLAPSED_LEFT,
        COLLAPSE_RIGHT,
        HEAD
    }

    public enum LyingState
    {
        UNCOVERED,
        COVERED
    }

    public enum MedicalConditionChange
    {
        None,
        SymptomActivated,
        Collapse,
        DeathTriggered
    }

    public enum MovementResult
    {
        NONE,
        NEXT_SEGMENT,
        DESTINATION,
        BLOCKED
    }

    public enum MovementType
    {
        WALKING,
        RUNNING
    }

    public enum NotificationLevel
    {
        /// <summary>
        /// NOT_SET is 0, so an unassigned field or a default value of this type reads as NOT_SET.
        /// That is distinct from NONE, which is 1.
        /// </summary>
        NOT_SET,
        NONE,
        LOG,
        POPUP
    }

    public enum NotificationPauseState
    {
        GAME_RUNNING,
        GAME_PAUSED,
        GAME_PAUSED_BY_POPUP
    }

    public enum NurseState
    {
        Idle, //0
        FinishedProcedure,
        FinishedProcedureWaitWithPatient,
        GoingToWorkplace,
        DeliveringFood,
        PatientCheckUp, //5
        DeliveringMedicine,
        FulfillingNeeds,
        FillingFreeTime,
        OverridenByProcedureScript,
        OverridenGoingToStretcher, //10
        OverridenMovingStretcher,
        OverridenReturningStretcher,
        OverridenReservedForProcedure,
        GoingHome,
        AtHome, //15
        Commuting,
        FiredAtHome, //17
    }

    public enum ParamedicState
    {
        Idle,
        OverridenGoingToStretcher,
        OverridenMovingStretcher,
        OverridenReturningStretcher
    }

    public enum PatientControlMode
    {
        AI,
        PlayerControl
    }

    public enum PatientEventState
    {
        NONE,
        ACTIVE,
        HOSPITAL_FINISHED,
        EVENT_FINISHED
    }

    public enum PatientState
    {
        Spawned, //0
        SpawnedFromDisabledInsurance,
        Idle,
        GoingToReception,
        GoingToReceptionist,
        ExaminedAtReception, //5
        FindQueueMachine,
        GoToQueueMachine,
        UseQueueMachine,
        Wandering,
        GoingToWaitingRoom, //10
        WaitingGoingToChair,
        WaitingSitting,
        WaitingStandingIdle,
        WaitingBeingCalled,
        FulfillingNeeds, //15
        GoingToDoctor,
        BeingExamined,
        GoingToTreatment,
        BeingTreated,
        BlockedByAmbiguousResults, //20
        BlockedByComplicatedDiagnosis,
        BlockedByNoTreatment,
        Leaving,
        Left,
        OverriddenByHospitalization, //25
        GoingToStatLab,
        ReservingAmbulance,
        WaitingForAmbulance,
        DeliveredByAmbulance,
        GoingToCollapse, //30
        Collapsing,
        Dead, //32
        /// <summary>
        /// This member takes 33, one past Dead. It stays the last value, so the earlier numbers are
        /// unchanged.
        /// </summary>
        DEPRECATED_KEEP_FOR_COMPATIBILITY
    }

    /// <summary>
    /// The int base type is stated explicitly but matches the default. The members run from 0 for
    /// INSURANCE_CLINIC to 5 for BUILDING_REFUNDS.
    /// </summary>
    public enum PaymentCategory : int
    {
        INSURANCE_CLINIC,
        INSURANCE_HOSPITALIZED,
        FOOD,
        INSURANCE_OBJECTIVES,
        EVENTS,
        BUILDING_REFUNDS
    }

    public enum PlacementValidationResult
    {
        ALLOWED,
        NOT_ALLOWED_BLOCKED,
        NOT_ALLOWED_BLOCKED_ALREADY_PLACED,
        NOT_ALLOWED_BLOCKING_NEIGHBOURS,
        NOT_ALLOWED_ATTACHMENT_NO_PARENT,
        NOT_ALLOWED_ATTACHMENT_WRONG_PARENT,
        NOT_ALLOWED_NO_ACCESS,
        NOT_ALLOWED_NO_WALL,
        NOT_ALLOWED_ONLY_INDOORS,
        NOT_ALLOWED_ONLY_OUTDOORS,
        NOT_ALLOWED_ONLY_GROUND_FLOOR,
        NOT_ALLOWED_LOCKED_AREA,
        NOT_ALLOWED_ROOF,
        NOT_ALLOWED_TOO_CLOSE,
        /// <summary>
        /// Results named ALLOWED are not contiguous. ALLOWED is 0, while ALLOWED_ROOM through
        /// ALLOWED_ADDS_FOUNDATIONS are 14 to 17, so no single numeric range covers all of them.
        /// CONNECTED ends the list at 29.
        /// </summary>
        ALLOWED_ROOM,
        ALLOWED_CROPS_ROOM,
        ALLOWED_NOT_ACCESSIBLE,
        ALLOWED_ADDS_FOUNDATIONS,
        MISSING_REQUIREMENT,
        SIZE_REQUIREMENT_NOT_MATCHED,
        NOT_ALLOWED_BLOCKED_ROOM,
        NOT_ALLOWED_AT_DEPARTMENT,
        NOT_ALLOWED_LOCKED_INSURANCE,
        NOT_ALLOWED_LIMIT_REACHED,
        NOT_ALLOWED_IN_MIDAIR,
        MOVE_NOT_ALLOWED_IN_USE,
        MOVE_NOT_ALLOWED_CUTS_OBJECT,
        MOVE_NOT_ALLOWED_CONTAINS_SPECIAL_OBJECTS,
        MOVE_NOT_ALLOWED_LOCKED_AREA,
        CONNECTED
    }

    /// <summary>
    /// Each member is a separate bit, so WALLS | DOORS is 6 and all five together are 31. No member
    /// is zero, so an empty set has no name.
    /// </summary>
    [Flags]
    public enum PrefabComponents
    {
        OBJECTS = 1,
        WALLS = 2,
        DOORS = 4,
        FLOORS = 8,
        ROOMS = 16
    }

    public enum ProcedureReservationStatus
    {
        NONE,
        /// <summary>
        /// Members come in groups of three for EXM, TRT and SURG. The ROOM group is 1 to 3, STAFF
        /// is 4 to 6 and TRANSPORT is 7 to 9, followed by WAITING_FOR_CRITICAL_PATIENTS at 10.
        /// </summary>
        WAITING_FOR_ROOM_EXM,
        WAITING_FOR_ROOM_TRT,
        WAITING_FOR_ROOM_SURG,

        WAITING_FOR_STAFF_EXM,
        WAITING_FOR_STAFF_TRT,
        WAITING_FOR_STAFF_SURG,

        WAITING_FOR_TRANSPORT_EXM,
        WAITING_FOR_TRANSPORT_TRT,
        WAITING_FOR_TRANSPORT_SURG,

        WAITING_FOR_CRITICAL_PATIENTS
    }

    [System.Flags]
    public enum ProcedureSceneAvailability
    {
        /// <summary>
        /// A new member must take the next free power of two, currently 33554432, to avoid
        /// overlapping an existing bit.
        /// </summary>
        UNKNOWN = 1,
        /// <summary>
        /// UNKNOWN and AVAILABLE are bits like every other member rather than zero. A combined
        /// value such as AVAILABLE | STAFF_BUSY (6) is therefore representable, and testing for one
        /// reason needs a mask or HasFlag rather than equality.
        /// </summary>
        AVAILABLE = 2,
        STAFF_BUSY = 4,
        STAFF_NOT_QUALIFIED = 8,
        STAFF_UNAVAILABLE = 16,
        STAFF_UNAVAILABLE_LAB = 32,
        EQUIPMENT_BUSY = 64,
        EQUIPMENT_UNAVAILABLE = 128,
        NO_ROOM = 256,
        DOCTOR_CAN_NOT_PRESCRIBE = 512,
        EMERGENCY_NO_SURGERY = 1024,
        STAFF_UNAVAILABLE_NIGHT = 2048,
        NO_FREE_BED = 4096,
        PATIENT_CAN_NOT_TALK = 8192,
        ALREADY_HOSPITALIZED = 16384,
        REQUIRED_HOSPITALIZATION_UNAVAILABLE = 32768,
        EMERGENCY_NO_HOSPITALIZATION = 65536,
        ONLY_CLINIC = 131072,
        NOT_AVAILABLE_DEPARTMENT = 262144,
        ICU_ONLY_AFTER_DIAGNOSIS = 524288,
        TREATMENT_HOSPITALIZATION_UNAVAILABLE = 1048576,
        NOT_PRESCRIBABLE_DEPARTMENT = 2097152,
        NOT_AVAILABLE_UNITS_BUSY = 4194304,
        NOT_AVAILABLE_UNITS_UNCOOPERATIVE = 8388608,
        NOT_AVAILABLE_UNITS_OFFLINE = 16777216
    }

    public enum ProcedureSceneType
    {
        QUERY,
        INSTANTIATION
    }

    public enum RoomBedCheck
    {
        ANY_ROOM,
        CURRENT_ROOM
    }

    [System.Flags]
    public enum RoomValidity
    {
        /// <summary>
        /// OK is a bit, not zero, so a value such as OK | MISSING_STAFF (5) can exist. An equality
        /// test against OK and a bit test for OK give different answers on it.
        /// </summary>
        OK = 1,
        MISSING_EQUIPMENT = 2,
        MISSING_STAFF = 4,
        INACCESSIBLE = 8,
        DEPARTMENT_CLOSED = 16,
        INACCESSIBLE_PATIENTS = 32,
        OUTDOORS = 64
    }

    public enum Shift
    {
        DAY,
        NIGHT,
        /// <summary>
        /// ANY is a third value, 2, and not the bitwise union of DAY (0) and NIGHT (1).
        /// </summary>
        ANY
    }

    public enum TreatmentPlanningMode
    {
        SEQUENCE,
        ALL_SYMPTOMS
    }
}
