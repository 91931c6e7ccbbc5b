/*
 * Keeps a pool of generated job candidates for each department type and turns a chosen candidate
 * into an employee of the active department. Reset builds one AvailableCharacters for every
 * department entry in the database, with a list for each of the sixteen kinds in
 * sm_characterTypes; GenerateAvailableCharacters tops each list up through CreateCharacter.
 * CreateCharacter maps the kind to one of four occupations, which decides the level range,
 * qualification and behavior, then adds the kind's specialization, hidden perks and the standard
 * character components. HireCharacter reads m_workspace and m_shift, so the caller sets them
 * before hiring.
 */
using GLib;
using System.Collections.Generic;
using UnityEngine;

namespace Lopital
{
    /// <summary>
    /// The candidates the hiring agency offers for one department, a list for each kind of
    /// employee.
    /// </summary>
    public class AvailableCharacters
    {
        public List<Entity> m_availableNormalDoctors = new List<Entity>();
        public List<Entity> m_availableDoctorsWithInterns = new List<Entity>();
        public List<Entity> m_availableSurgeons = new List<Entity>();
        public List<Entity> m_availableAnesteziologists = new List<Entity>();
        public List<Entity> m_availableAdvancedDiagnoses = new List<Entity>();
        public List<Entity> m_availableNormalNurses = new List<Entity>();
        public List<Entity> m_availableReceptionists = new List<Entity>();
        public List<Entity> m_availableSurgeryNurses = new List<Entity>();
        public List<Entity> m_availableSpecialistNurses = new List<Entity>();
        public List<Entity> m_availableTechnologists = new List<Entity>();
        public List<Entity> m_availableAdvancedBiochemists = new List<Entity>();
        public List<Entity> m_availableUSGTechnologists = new List<Entity>();
        public List<Entity> m_availableCardiologists = new List<Entity>();
        public List<Entity> m_availableNeurologists = new List<Entity>();
        public List<Entity> m_availableRadiologists = new List<Entity>();
        public List<Entity> m_availableNormalJanitors = new List<Entity>();

        /// <summary>
        /// Maps each of the sixteen hireable kinds to its own list. CharacterDoctor serves both as
        /// a kind and as an occupation.
        /// </summary>
        public List<Entity> GetCharacters(LopitalTypes characterType)
        {
            switch (characterType)
            {
                case LopitalTypes.CharacterDoctor: return m_availableNormalDoctors;
                case LopitalTypes.CharacterDoctorWithInterns: return m_availableDoctorsWithInterns;
                case LopitalTypes.CharacterSurgeon: return m_availableSurgeons;
                case LopitalTypes.CharacterAnesteziologist: return m_availableAnesteziologists;
                case LopitalTypes.CharacterAdvancedDiagnoses: return m_availableAdvancedDiagnoses;
                case LopitalTypes.CharacterNurse: return m_availableNormalNurses;
                case LopitalTypes.CharacterReceptionist: return m_availableReceptionists;
                case LopitalTypes.CharacterSurgeryNurse: return m_availableSurgeryNurses;
                case LopitalTypes.CharacterSpecialistNurse: return m_availableSpecialistNurses;
                case LopitalTypes.CharacterTechnologist: return m_availableTechnologists;
                case LopitalTypes.CharacterAdvancedBiochemist: return m_availableAdvancedBiochemists;
                case LopitalTypes.CharacterUSGTechnologist: return m_availableUSGTechnologists;
                case LopitalTypes.CharacterCardiolog: return m_availableCardiologists;
                case LopitalTypes.CharacterNeurolog: return m_availableNeurologists;
                case LopitalTypes.CharacterRadiolog: return m_availableRadiologists;
                case LopitalTypes.CharacterJanitor: return m_availableNormalJanitors;
                // Any type outside this switch, CharacterLabSpecialist among them, has no list and
                // gets null.
                default: return null;
            }
        }
    }

    /// <summary>
    /// The hiring agency: a pool of generated candidates for every department type, and the
    /// workspace and shift the player is hiring for.
    /// </summary>
    public class HiringManager
    {
        /// <summary>
        /// The size each candidate list is filled to. With 16 kinds, a department type starts with
        /// 64 candidates, and Reset creates that many for every department type in the database.
        /// </summary>
        public const int AVAILABLE_CHARACTER_COUNT = 4;

        /// <summary>
        /// Must name the same kinds as AvailableCharacters.GetCharacters: Reset fills a list for
        /// each entry and HireCharacter searches each one, so a kind missing from that switch would
        /// get a null list.
        /// </summary>
        private static readonly LopitalTypes[] sm_characterTypes =
        {
            LopitalTypes.CharacterDoctor, LopitalTypes.CharacterDoctorWithInterns, LopitalTypes.CharacterSurgeon,
            LopitalTypes.CharacterAnesteziologist, LopitalTypes.CharacterAdvancedDiagnoses, LopitalTypes.CharacterNurse,
            LopitalTypes.CharacterReceptionist, LopitalTypes.CharacterSurgeryNurse, LopitalTypes.CharacterSpecialistNurse,
            LopitalTypes.CharacterTechnologist, LopitalTypes.CharacterAdvancedBiochemist, LopitalTypes.CharacterUSGTechnologist,
            LopitalTypes.CharacterCardiolog, LopitalTypes.CharacterNeurolog, LopitalTypes.CharacterRadiolog,
            LopitalTypes.CharacterJanitor
        };

        private static HiringManager sm_instance;
        public static HiringManager Instance
        {
            get
            {
                if (sm_instance == null)
                {
                    sm_instance = new HiringManager();
                }
                return sm_instance;
            }
        }

        /// <summary>
        /// The workspace the hired employee will take, unset when hiring for none.
        /// </summary>
        public EntityIDPointer<TileObject> m_workspace;
        /// <summary>
        /// The shift given to the next hired employee, used both as his shift and in SetWorkplace.
        /// </summary>
        public Shift m_shift;
        /// <summary>
        /// Keyed by the department's database entry, not by the Department object, so two
        /// departments of the same type draw from one shared pool.
        /// </summary>
        public Dictionary<GameDBDepartment, AvailableCharacters> m_availableCharacters = new Dictionary<GameDBDepartment, AvailableCharacters>();

        /// <summary>
        /// An employee hired with no workspace, until the player places him.
        /// </summary>
        public Entity HiredCharacter { get; set; }

        /// <summary>
        /// New pools of candidates for a new game, for every department type of the database.
        /// </summary>
        public void Reset()
        {
            m_workspace = null;
            HiredCharacter = null;
            // A new dictionary replaces the old one. The previous candidate entities are not
            // destroyed here, unlike in DestroyAvailableCharacters, which also removes their
            // portrait geometry.
            m_availableCharacters = new Dictionary<GameDBDepartment, AvailableCharacters>();
            foreach (GameDBDepartment department in Database.Instance.GetEntries<GameDBDepartment>())
            {
                AvailableCharacters availableCharacters = new AvailableCharacters();
                foreach (LopitalTypes characterType in sm_characterTypes)
                {
                    // newGame is true for every list built here.
                    GenerateAvailableCharacters(availableCharacters, department, characterType, true);
                }
                m_availableCharacters[department] = availableCharacters;
            }
        }

        /// <summary>
        /// Fills the list of that kind of employee up to AVAILABLE_CHARACTER_COUNT candidates; those
        /// of a new game (newGame) and of a reroll are made alike.
        /// </summary>
        public void GenerateAvailableCharacters(AvailableCharacters availableCharacters, GameDBDepartment department, LopitalTypes characterType, bool newGame)
        {
            List<Entity> characters = availableCharacters.GetCharacters(characterType);
            // Only tops the list up, so existing candidates keep their place. After one hire a
            // list of 3 gets 1 new candidate, a list emptied by DestroyAvailableCharacters gets 4,
            // and a full list gets none.
            while (characters.Count < AVAILABLE_CHARACTER_COUNT)
            {
                characters.Add(CreateCharacter(department, characterType));
            }
        }

        /// <summary>
        /// Removes each candidate's portrait geometry before destroying the entity, then empties
        /// the list so that a later GenerateAvailableCharacters call refills it with 4 new
        /// candidates.
        /// </summary>
        public void DestroyAvailableCharacters(AvailableCharacters availableCharacters, LopitalTypes characterType, bool newGame)
        {
            List<Entity> characters = availableCharacters.GetCharacters(characterType);
            foreach (Entity character in characters)
            {
                PortraitManager.Instance.DestroyPortraitGeometry(character);
                character.Destroy();
            }
            characters.Clear();
        }

        /// <summary>
        /// The candidate joins the active department and walks in from the street; he takes
        /// m_workspace on m_shift, or waits in HiredCharacter to be placed when there is none.
        /// </summary>
        public void HireCharacter(Entity character)
        {
            // The candidate is removed from the pool of the active department's type, so the
            // active department must be the one the player is hiring for.
            Department department = Hospital.Instance.GetActiveDepartment();
            // Removal is tried in all sixteen lists because the kind the candidate was generated
            // as is not recorded here. List.Remove simply returns false for the lists that do not
            // hold him.
            foreach (LopitalTypes characterType in sm_characterTypes)
            {
                m_availableCharacters[department.GetDepartmentType()].GetCharacters(characterType).Remove(character);
            }

            EmployeeComponent employee = character.GetComponent<EmployeeComponent>();
            employee.m_state.m_department = department;
            employee.m_state.m_shift = m_shift;
            // The start day is the current game day, which counts from 1.
            employee.m_state.m_startDay = DayTime.Instance.GetDay();
            department.AddCharacter(character);
            employee.SwitchDressCodeColors(department);

            // The walk position and the grid position are both set to the same random spawn tile
            // before the ground floor takes him, so the two positions agree from the start.
            Vector2i entrance = MapScriptInterface.Instance.GetRandomSpawnPosition();
            character.GetComponent<WalkComponent>().m_state.m_currentPosition = entrance;
            character.GetComponent<GridComponent>().SetGridPosition(entrance);
            Hospital.Instance.GetGroundFloor().AddCharacter(character);

            // With a workspace, he gets its default use tile and floor index. Otherwise
            // HiredCharacter holds him, replacing any employee it held before.
            TileObject workspace = m_workspace.GetEntity();
            if (workspace != null)
            {
                employee.SetWorkplace(workspace.GetDefaultUseTile(), workspace.GetFloorIndex(), m_shift, workspace);
            }
            else
            {
                HiredCharacter = character;
            }
        }

        /// <summary>
        /// A candidate of a random gender and name, level, salary and hidden perks, with the
        /// qualification of his occupation and the specialization that kind of employee has.
        /// </summary>
        private static Entity CreateCharacter(GameDBDepartment department, LopitalTypes characterType)
        {
            // The occupation chooses the entity type, level range, qualification and behavior. The
            // kind only names the entity and chooses the specialization.
            LopitalTypes occupationType = GetOccupationType(characterType);
            Entity character = new Entity(characterType.ToString(), (uint)occupationType);

            CharacterPersonalInfoComponent personalInfo = LopitalEntityFactory.AddRandomPersonalInfo(character);

            EmployeeComponent employee = new EmployeeComponent(character);
            // Doctors roll a level from 1 to 5 and others from 1 to 3. Integer Random.Range
            // excludes its upper bound, hence maxLevel + 1.
            int maxLevel = occupationType == LopitalTypes.CharacterDoctor ? 5 : 3;
            employee.m_state.m_level = Random.Range(1, maxLevel + 1);
            employee.m_state.m_hiredLevel = employee.m_state.m_level;
            // A random fraction kept with the hire data. Float Random.Range can return both 0 and
            // 1.
            employee.m_state.m_hiredSalaryRandomization = Random.Range(0.0f, 1.0f);
            employee.m_state.m_employeeType = occupationType;
            character.AddComponent(employee);

            switch (occupationType)
            {
                case LopitalTypes.CharacterDoctor:
                    personalInfo.m_personalInfo.m_occupation = Database.Instance.GetEntry<GameDBOccupation>("OCCUPATION_DOCTOR");
                    // The qualification's strength equals the rolled level, and the same holds in
                    // every case below, so a level 4 doctor starts with general medicine at 4.
                    employee.m_state.m_skillSet.m_qualifications.Add(new Skill(Database.Instance.GetEntry<GameDBSkill>("SKILL_DOC_QUALIF_GENERAL_MEDICINE"), employee.m_state.m_level));
                    character.AddComponent(new BehaviorDoctor(character));
                    break;
                case LopitalTypes.CharacterNurse:
                    personalInfo.m_personalInfo.m_occupation = Database.Instance.GetEntry<GameDBOccupation>("OCCUPATION_NURSE");
                    employee.m_state.m_skillSet.m_qualifications.Add(new Skill(Database.Instance.GetEntry<GameDBSkill>("SKILL_NURSE_QUALIF_PATIENT_CARE"), employee.m_state.m_level));
                    character.AddComponent(new BehaviorNurse(character));
                    break;
                case LopitalTypes.CharacterLabSpecialist:
                    personalInfo.m_personalInfo.m_occupation = Database.Instance.GetEntry<GameDBOccupation>("OCCUPATION_LAB_SPECIALIST");
                    employee.m_state.m_skillSet.m_qualifications.Add(new Skill(Database.Instance.GetEntry<GameDBSkill>("SKILL_LAB_SPECIALIST_QUALIF_SCIENCE_EDUCATION"), employee.m_state.m_level));
                    character.AddComponent(new BehaviorLabSpecialist(character));
                    break;
                // Only janitors reach this case: GetOccupationType returns just the four
                // occupations, and the other three have cases of their own.
                default:
                    personalInfo.m_personalInfo.m_occupation = Database.Instance.GetEntry<GameDBOccupation>("OCCUPATION_JANITOR");
                    employee.m_state.m_skillSet.m_qualifications.Add(new Skill(Database.Instance.GetEntry<GameDBSkill>("SKILL_JANITOR_QUALIF_EFFICIENCY"), employee.m_state.m_level));
                    character.AddComponent(new BehaviorJanitor(character));
                    break;
            }
            GameDBSkill specialization = GetSpecialization(department, characterType);
            // A null specialization, as for plain nurses and janitors or a department entry with
            // none, leaves m_specialization1 unset. One that HasSkill already reports is not added
            // again. Otherwise the specialization starts at strength 1.0.
            if (specialization != null && !employee.m_state.m_skillSet.HasSkill(specialization))
            {
                employee.m_state.m_skillSet.m_specialization1 = new Skill(specialization, 1.0f);
            }

            PerkComponent perks = new PerkComponent(character);
            // A copy of the database's perk list, so removing drawn perks leaves the database
            // unchanged.
            List<GameDBPerk> allPerks = new List<GameDBPerk>(Database.Instance.GetEntries<GameDBPerk>());
            // Random.Range(0, 3) gives 0, 1 or 2 perks. Each drawn perk is removed from the copy,
            // so no perk is given twice.
            for (int i = Random.Range(0, 3); i > 0; i--)
            {
                GameDBPerk perk = allPerks[Random.Range(0, allPerks.Count)];
                allPerks.Remove(perk);
                perks.m_perkSet.m_perks.Add(new PerkEntry { m_perk = perk, m_hidden = true });
            }
            character.AddComponent(perks);

            character.AddComponent(new MoodComponent(character));
            character.AddComponent(new WalkComponent(character));
            character.AddComponent(new GridComponent(character));
            character.AddComponent(new SpeechComponent(character));
            character.AddComponent(new AnimModelComponent(character));
            // Called last, after the level, skills and perks are in place.
            employee.ComputeSalary();
            return character;
        }

        /// <summary>
        /// The sixteen kinds fall into four occupations: five doctor kinds, four nurse kinds, the
        /// janitor, and every other type, including the six lab kinds, as lab specialist.
        /// </summary>
        private static LopitalTypes GetOccupationType(LopitalTypes characterType)
        {
            switch (characterType)
            {
                case LopitalTypes.CharacterDoctor:
                case LopitalTypes.CharacterDoctorWithInterns:
                case LopitalTypes.CharacterSurgeon:
                case LopitalTypes.CharacterAnesteziologist:
                case LopitalTypes.CharacterAdvancedDiagnoses:
                    return LopitalTypes.CharacterDoctor;
                case LopitalTypes.CharacterNurse:
                case LopitalTypes.CharacterReceptionist:
                case LopitalTypes.CharacterSurgeryNurse:
                case LopitalTypes.CharacterSpecialistNurse:
                    return LopitalTypes.CharacterNurse;
                case LopitalTypes.CharacterJanitor:
                    return LopitalTypes.CharacterJanitor;
                default:
                    return LopitalTypes.CharacterLabSpecialist;
            }
        }

        /// <summary>
        /// Doctors bring the department's doctor specialization (surgeons its surgery one), and
        /// technologists its lab qualification; the other kinds have a fixed specialization, and
        /// plain nurses and janitors none.
        /// </summary>
        private static GameDBSkill GetSpecialization(GameDBDepartment department, LopitalTypes characterType)
        {
            // Department-dependent kinds take their skill from the department entry. For example,
            // a surgeon hired for a department gets its SurgerySpecialization, while a
            // receptionist gets the same skill in every department.
            switch (characterType)
            {
                case LopitalTypes.CharacterDoctor:
                case LopitalTypes.CharacterDoctorWithInterns:
                    return department.FirstDoctorSpecialization;
                case LopitalTypes.CharacterSurgeon:
                    return department.SurgerySpecialization;
                case LopitalTypes.CharacterTechnologist:
                    return department.LabQualification;
                case LopitalTypes.CharacterAnesteziologist: return Database.Instance.GetEntry<GameDBSkill>("SKILL_DOC_SPEC_ANESTHESIOLOGY");
                case LopitalTypes.CharacterAdvancedDiagnoses: return Database.Instance.GetEntry<GameDBSkill>("SKILL_DOC_SPEC_ADVANCED_DIAGNOSIS");
                case LopitalTypes.CharacterReceptionist: return Database.Instance.GetEntry<GameDBSkill>("SKILL_NURSE_SPEC_RECEPTIONIST");
                case LopitalTypes.CharacterSurgeryNurse: return Database.Instance.GetEntry<GameDBSkill>("SKILL_NURSE_SPEC_MEDICAL_SURGERY");
                case LopitalTypes.CharacterSpecialistNurse: return Database.Instance.GetEntry<GameDBSkill>("SKILL_NURSE_SPEC_CLINICAL_SPECIALIST");
                case LopitalTypes.CharacterAdvancedBiochemist: return Database.Instance.GetEntry<GameDBSkill>("SKILL_LAB_SPECIALIST_SPEC_BIOCHEMISTRY");
                case LopitalTypes.CharacterUSGTechnologist: return Database.Instance.GetEntry<GameDBSkill>("SKILL_LAB_SPECIALIST_SPEC_USG");
                case LopitalTypes.CharacterCardiolog: return Database.Instance.GetEntry<GameDBSkill>("SKILL_LAB_SPECIALIST_SPEC_CARDIOLOGY");
                case LopitalTypes.CharacterNeurolog: return Database.Instance.GetEntry<GameDBSkill>("SKILL_LAB_SPECIALIST_SPEC_NEUROLOGY");
                case LopitalTypes.CharacterRadiolog: return Database.Instance.GetEntry<GameDBSkill>("SKILL_LAB_SPECIALIST_SPEC_RADIOLOGY");
                default: return null;
            }
        }
    }
}
