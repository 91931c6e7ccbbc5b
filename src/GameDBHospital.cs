using System;
using Lopital;

/// <summary>
/// A department type: the rooms its clinic and its hospitalization need, the staff it must have
/// on each shift, and the skills its doctors and technologists bring.
/// </summary>
public class GameDBDepartment : DatabaseEntry
{
    public bool LockedByDefault;
    public bool HospitalizationLockedByDefault;
    public bool NoDiagnoses;
    public bool NoClinic;

    public GameDBDepartmentRoomRequirement[] RequiredRoomsClinic;
    public GameDBDepartmentRoomRequirement[] SharedRoomsClinic;
    public GameDBDepartmentRoomRequirement[] RequiredRoomsHospitalization;
    public GameDBDepartmentRoomRequirement[] SharedRoomsHospitalization;

    public DatabaseEntryRef<GameDBSkill> FirstDoctorSpecialization;
    public DatabaseEntryRef<GameDBSkill> SurgerySpecialization;
    public DatabaseEntryRef<GameDBSkill> LabQualification;

    public int MinHospitalizationDoctorsDay;
    public int MinHospitalizationDoctorNight;
    public int MinHospitalizationNursesDay;
    public int MinHospitalizationNursesNight;
    public int MinSurgeonsDay;
    public int MinAnestezilogistDay;
    public int MinSurgeryNurseDay;
    public int MinStretchers;
    public int MinDoctorLevel;
    public int MinClinicnDoctorsDay;
    public int MinClinicnTechnologistDay;

    public bool RecommendedCardiologist;
    public bool RecommendedUSGTechnlogist;
    public bool RecommendedNeurologist;

    public int IconID;
    public int DiagnosisRoleIcon;
    public int PrefabButtonIndex;
    public string PrefabTag;
    public GameDBAssetRef CustomIcon_0_BigAssetRef;
    public GameDBAssetRef CustomIcon_1_DarkBackgroundAssetRef;
    public GameDBAssetRef CustomIcon_2_LightBackgroundAssetRef;
    public GameDBAssetRef CustomIcon_3_GrayedOutAssetRef;
    public GameDBAssetRef CustomIcon_6_SmallLightBackgroundAssetRef;
}

/// <summary>
/// A room a department uses; MinCount 0 makes it optional.
/// </summary>
public class GameDBDepartmentRoomRequirement
{
    public int MinCount;
    public DatabaseEntryRef<GameDBRoomType> RoomDatabaseEntryRef;
}

public class GameDBRoomType : DatabaseEntry
{
    public bool AcceptsOutpatients;
    public string[] Tags;
    public string[] BuildingModeFilterTags;
    public int IconIndex;

    public bool HasTag(string tag)
    {
        return Tags != null && Array.IndexOf(Tags, tag) >= 0;
    }
}

public class GameDBSkill : DatabaseEntry
{
    public string AbbreviationLocID;
    public int IconIndex;
    public GameDBAssetRef CustomIconAssetRef;
    public GameDBAssetRef CustomIconLightBackgroundAssetRef;
}

/// <summary>
/// A duty an employee may be given; FlagBit is its bit in the employee's role mask. Any one of
/// the required skills is enough.
/// </summary>
public class GameDBEmployeeRole : DatabaseEntry
{
    public uint FlagBit;
    public DatabaseEntryRef<GameDBOccupation>[] AllowedOccupations;
    public DatabaseEntryRef<GameDBSkill>[] RequiredSkills;
    public bool NoSkillRequiredOnEmergency;
    public bool OnlyHospitalization;
    public bool OnlyClinic;
    public bool OnlySpecializedDepartments;
    public bool BlockedOnICU;
    public bool AlwaysChecked;
    public int Icon;
    public bool DoubleRole;
    public int EmergencyIcon;
}

public class GameDBOccupation : DatabaseEntry
{
    public int SalaryBase;
    public int SalaryPerLevel;
    public int SalaryHiredExtraPerLevelMin;
    public int SalaryHiredExtraPerLevelMax;
}

/// <summary>
/// What a treatment or examination needs: the rooms (the first one is where a hospitalization
/// takes place), the room tags and skill of a lab test, the department that performs it
/// when it is not the patient's own, how many game hours it takes and the skills (any one of
/// them) it trains.
/// </summary>
public class GameDBProcedure : DatabaseEntry
{
    public HospitalizationLevel HospitalizationLevel;
    public DatabaseEntryRef<GameDBDepartment> DetachedDepartmentRef;
    public DatabaseEntryRef<GameDBRoomType>[] RequiredRoomTypes;
    public string[] RequiredRoomTags;
    public DatabaseEntryRef<GameDBSkill> RequiredStatLabQualificationRef;
    public DatabaseEntryRef<GameDBDepartment> FallbackLabDepartmentRef;
    public float DurationHours;
    public DatabaseEntryRef<GameDBSkill>[] RequiredSkills;
}

public class GameDBTreatment : DatabaseEntry
{
    public TreatmentType TreatmentType;
    public GameDBProcedure Procedure;
    public float DurationHours;
    public DatabaseEntryRef<GameDBTreatment> HospitalizationTreatmentRef;
    public int IconIndex;
    public GameDBAssetRef CustomIconBigAssetRef;
}

public class GameDBExamination : DatabaseEntry
{
    public GameDBProcedure Procedure;
    public ExaminationType ExaminationType;
    public DatabaseEntryRef<GameDBExamination> LabTestingExaminationRef;
    public int IconIndex;
    public GameDBAssetRef CustomIconBigAssetRef;
    public GameDBAssetRef CustomIconSmallAssetRef;
}

/// <summary>
/// A diagnosis: its department, its symptoms (the first one is the main symptom, whose
/// treatment cures it) and what the insurer pays for it.
/// </summary>
public class GameDBMedicalCondition : DatabaseEntry
{
    public DatabaseEntryRef<GameDBDepartment> DepartmentRef;
    public GameDBMedicalConditionSymptom[] Symptoms;
    public int IconIndex;
    public GameDBAssetRef CustomIconBigAssetRef;
    public int InsurancePayment;

    public GameDBSymptom GetMainSymptom()
    {
        return Symptoms[0].GameDBSymptomRef.Entry;
    }
}

public class GameDBMedicalConditionSymptom
{
    public DatabaseEntryRef<GameDBSymptom> GameDBSymptomRef;
}

public class GameDBSymptom : DatabaseEntry
{
    public DatabaseEntryRef<GameDBTreatment>[] Treatments;
    public SymptomHazard Hazard;
    public PatientMobility PatientMobility;
    public DatabaseEntryRef<GameDBExamination>[] Examinations;
    public DatabaseEntryRef<GameDBProcedure> CollapseProcedureRef;
    public int IconIndex;
    public GameDBAssetRef CustomIconSmallAssetRef;
}
