/*
 * Declares four enums of states and choices. Each member takes an implicit int from zero in
 * declaration order, so inserting or reordering members renumbers every member after it.
 */
using UnityEngine;

namespace Lopital
{
    public enum SlideComponentState
    {
        Idle,
        SlidingIn,
        IdleIn,
        SlidingOut
    }

    public enum StretcherComponentState
    {
        Idle,

        MovingCharacterWalkingToStretcher,
        MovingCharacterBringingStretcher,
        MovingToStretcher,
        WaitingOnStretcherToBeCovered,
        WaitingOnStretcher,

        MovingCharacterWalkingToPatient,
        MovingCharacterWalkingWithPatient,
        WaitingOnStretcherToBeUncovered,
        MovingToBed,

        /// <summary>
        /// The blank lines only group members. The numbering runs on unbroken, so CoveringPatient
        /// is 10 and ReleasingMovingCharacter is 11.
        /// </summary>
        CoveringPatient,
        ReleasingMovingCharacter
    }

    public enum StretcherUse
    {
        RETURN_STRETCHER,
        WAIT_WITH_PATIENT_RETURN_STRETCHER,
        LEAVE_STRETCHER,
        DESTROY_STRETCHER
    }

    public enum WalkState
    {
        Idle,
        DestinationSet,
        LookingForPath,
        LookingForPathFallback,
        NoPath,
        StandingUp,
        Walking,
        SittingDown,
        ChangingFloor,
        LeavingElevator
    }

}
