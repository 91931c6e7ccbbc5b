using Lopital;

/// <summary>
/// An insurance company: the requirements that make it available, the patients it sends each
/// day, and the objectives it sets one after another, each with a reward.
/// </summary>
public class GameDBInsuranceCompany : DatabaseEntry
{
    public GameDBInsuranceCompanyRequirement[] Requirements;
    public GameDBInsuranceCompanyObjective[] Objectives;
    public bool AlwaysAvailable;
    public string NameLocID;
    public int IconIndex;
    public int PatientsPerDay;
    public int ImmobilePerDay;
    public int UnlockedExtraPatientsPerDay;
    public int UnlockedExtraImmobilePerDay;
    public int PatientsPerDayIncrease;
    public int ImmobilePerDayIncrease;
}

/// <summary>
/// A condition of the given type reaching ConditionValue; ConditionDatabaseID names the
/// department, room type or event it is about, when it is about one.
/// </summary>
public class GameDBInsuranceCompanyRequirement
{
    public InsuranceCompanyConditionType ConditionType;
    public int ConditionValue;
    public string ConditionDatabaseID;
}

public class GameDBInsuranceCompanyObjective
{
    public GameDBInsuranceCompanyRequirement Requirement;
    public GameDBInsuranceCompanyReward Reward;
}

public class GameDBInsuranceCompanyReward
{
    public InsuranceCompanyReward RewardType;
    public string RewardParam;
    public string RewardDuration;
}

/// <summary>
/// A special event; one of its variations is played each time.
/// </summary>
public class GameDBEvent : DatabaseEntry
{
    public string ScriptName;
    public GameDBEventVariation[] Variations;
}

public class GameDBEventVariation
{
    public string DescriptionLocID;
    public DatabaseEntryRef<GameDBMedicalCondition>[] MedicalConditions;
    public DatabaseEntryRef<GameDBMedicalCondition>[] MedicalConditionsDisaster;
    public int PatientCount;
    public int PatientCountDisaster;
    public float DurationHours;
}
