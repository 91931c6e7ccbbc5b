/*
 * Numbers kinds of game entities on a uint base. Character kinds count up from 1, and the other
 * kinds sit at fixed values from 64 upward, leaving gaps between the ranges.
 */
namespace Lopital
{
    public enum LopitalTypes : uint
    {
        CharacterPatient = 1,
        CharacterDoctor,
        CharacterDoctorWithInterns,
        CharacterSurgeon,
        CharacterAnesteziologist,
        CharacterAdvancedDiagnoses,
        CharacterNurse,
        CharacterReceptionist,
        CharacterSurgeryNurse,
        CharacterSpecialistNurse,
        CharacterJanitor,
        CharacterPedestrian,
        CharacterTestScript,
        CharacterLabSpecialist,
        CharacterTechnologist,
        CharacterUSGTechnologist,
        CharacterAdvancedBiochemist,
        CharacterNeurolog,
        CharacterCardiolog,
        CharacterRadiolog,
        CharacterParamedic,
        CharacterVisitor,
        /// <summary>
        /// CharacterLast takes 23, one past CharacterVisitor. Character members added here must
        /// stay below 64, or they would share a value with Door.
        /// </summary>
        CharacterLast,

        Door = 64,
        Room = 65,
        Department = 66,
        TileObject = 72,
        CompositeObject = 73,
        PrefabInstance = 74,

        ProcedureScript = 96,
        EventScript = 97,

        Ambulance = 98,

        LabProcedure = 99
    }
}
