/*
 * Declares the enumerations that database entries and game logic share: treatment kinds,
 * hospitalization levels, examination kinds, symptom hazards, patient mobility, and the
 * conditions, rewards and check timing of insurance objectives. No member has an explicit value,
 * so each member's number is its position counted from 0.
 */
namespace Lopital
{
    public enum TreatmentType
    {
        HOSPITALIZATION,
        PRESCRIPTION,
        RECEIPT,
        SURGERY
    }

    /// <summary>
    /// Ordered from no stay to the severest one; a higher level needs a better equipped room.
    /// </summary>
    public enum HospitalizationLevel
    {
        /// <summary>
        /// NONE is 0 and ICU is 5. The declaration order is the severity order, so a new level must
        /// go in its place by severity, and every later level's number then grows by one.
        /// </summary>
        NONE,
        OBSERVATION,
        NORMAL,
        HIGH_PRIORITY,
        TRAUMA,
        ICU
    }

    /// <summary>
    /// An observation needs no room of its own; a procedure is done in a room by its staff.
    /// </summary>
    public enum ExaminationType
    {
        PROCEDURE,
        OBSERVATION
    }

    /// <summary>
    /// The values 0 to 4 matter: codes and icons are computed from them.
    /// </summary>
    public enum SymptomHazard
    {
        /// <summary>
        /// Unknown is 0 and High is 4. Inserting a member anywhere but the end would move the
        /// numbers that codes and icons are computed from.
        /// </summary>
        Unknown,
        None,
        Low,
        Medium,
        High
    }

    public enum PatientMobility
    {
        /// <summary>
        /// ANY comes first, so it is 0 and the default value of an unset field of this type.
        /// </summary>
        ANY,
        MOBILE,
        IMOBILE,
        INTUBATED
    }

    public enum InsuranceCompanyConditionType
    {
        /// <summary>
        /// Each member's number is its position in this list, so appending a new condition kind
        /// keeps the numbers of the existing kinds, while inserting one shifts every kind after it.
        /// </summary>
        TREATMENT_SUCCESS_RATE,
        TREATED_PATIENTS,
        TREATED_PATIENTS_PER_DAY,
        TREATED_PATIENTS_PER_DAY_AT_DEPARTMENT,
        WORKING_ROOMS,
        WORKING_CLINIC_AT_DEPARTMENT,
        WORKING_HOSPITALIZATION_AT_DEPARTMENT,
        PRESTIGE,
        PRESTIGE_AT_DEPARTMENT,
        TREATED_IMMOBILE_PATIENTS,
        NUMBER_OF_AMBULANCES,
        BALANCE,
        PROFITABLE_DAYS,
        PROFIT_PER_DAY_AT_DEPARTMENT,
        BANK_BALANCE,
        WORKING_CLINIC_AT_ANY_SPECIALIZED_DEPARTMENT,
        WORKING_HOSPITALIZATION_AT_ANY_SPECIALIZED_DEPARTMENT,
        SAVE_PATIENT_AFTER_COLLAPSES,
        PERFORM_SURGERY,
        PRESTIGE_AT_ANY_SPECIALIZED_DEPARTMENT,
        TREATED_PATIENTS_PER_DAY_AT_ANY_SPECIALIZED_DEPARTMENT,
        SUCCESSFUL_EVENTS_OF_TYPE,
        SUCCESSFUL_EVENTS_IN_ROW,
        NUMBER_OF_FULLY_WORKING_DEPARTMENTS,
        NO_PATIENTS_SENT_AWAY_OR_WENT_AWAY_DAYS,
        NO_DEAD_PATIENTS_DAYS,
        CREATED_DOCTORS,
        CREATED_DOCTORS_AT_DEPARTMENT,
        TREATED_PATIENTS_WITH_INTERN_MODE_AT_DEPARTMENT,
        TREATED_PATIENTS_WITH_RESIDENT_MODE_AT_DEPARTMENT,
        TREATED_PATIENTS_WITH_SPECIALIST_MODE_AT_DEPARTMENT,
        TREATED_CONTROLLED_PATIENTS_AT_DEPARTMENT,
        REACHED_CERTAIN_LEVEL_WITH_CREATED_CHARACTER,
        NO_DEAD_CONTROLLED_PATIENTS_DAYS,
        TREATED_CONTROLLED_DOCTORS_PATIENTS_AT_ANY_SPECIALIZED_DEPARTMENT,
        CORRECTLY_DIAGNOSED_CONTROLLED_DOCTORS_PATIENTS,
        REACHED_DOCTORS_RATING
    }

    public enum InsuranceCompanyReward
    {
        /// <summary>
        /// NONE is 0, so an unset reward field reads as no reward.
        /// </summary>
        NONE,
        UNLOCK_ROOM,
        UNLOCK_DEPARTMENT,
        UNLOCK_DEPARTMENT_HOSPITALIZATION,
        MONEY_GRANT,
        GET_GREAT_INTERNS,
        MORE_MOBILE_PATIENTS,
        MORE_IMMOBILE_PATIENTS,
        UNLOCK_EVENT,
        SET_MOBILE_PATIENT_COUNT,
        SET_IMMOBILE_PATIENT_COUNT,
        PRESTIGE_BONUS,
        UNLOCK_AMBULANCES,
        FINISH_DEMO,
        UNLOCK_ALL_HOSPITALIZATIONS,
        UNLOCK_EVENTS,
        UNLOCK_RANDOM_EVENTS,
        EXPERIENCE_POINTS_FOR_CREATED_CHARACTERS,
        EXPERIENCE_POINTS_FOR_CONTROLLED_DOCTORS
    }

    public enum InsuranceCheckMode
    {
        /// <summary>
        /// DAY_START is 0, so a field of this type that is never set means a check at day start.
        /// </summary>
        DAY_START,
        IMMEDIATE
    }
}
