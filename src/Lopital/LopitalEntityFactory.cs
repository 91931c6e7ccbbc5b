using GLib;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace Lopital
{
    /// <summary>
    /// A component's class and its persistent data, written as XML of the data's own class.
    /// </summary>
    public class ComponentSave
    {
        public string m_componentType;
        public string m_stateType;
        public string m_stateXml;
    }

    public class EntitySave
    {
        public string m_name;
        public uint m_type;
        public uint m_entityID;
        /// <summary>
        /// The class of an entity that has persistent data of its own (a room, an object, a
        /// department...) and that data; null for a plain entity.
        /// </summary>
        public string m_entityClass;
        public string m_stateType;
        public string m_stateXml;
        public List<ComponentSave> m_components = new List<ComponentSave>();

        public EntitySave()
        {
        }

        public EntitySave(Entity entity)
        {
            m_name = entity.Name;
            m_type = entity.Type;
            m_entityID = entity.GetEntityID();
            object entityState = entity.GetPersistentData();
            if (entityState != null)
            {
                m_entityClass = entity.GetType().FullName;
                m_stateType = entityState.GetType().FullName;
                m_stateXml = ToXml(entityState);
            }
            foreach (Component component in entity.m_components)
            {
                ComponentSave componentSave = new ComponentSave();
                componentSave.m_componentType = component.GetType().FullName;
                object state = component.GetPersistentData();
                if (state != null)
                {
                    componentSave.m_stateType = state.GetType().FullName;
                    componentSave.m_stateXml = ToXml(state);
                }
                m_components.Add(componentSave);
            }
        }

        private static string ToXml(object state)
        {
            StringWriter writer = new StringWriter();
            new XmlSerializer(state.GetType()).Serialize(writer, state);
            return writer.ToString();
        }
    }

    public class EntityListSave
    {
        public List<EntitySave> m_entities = new List<EntitySave>();
    }

    public static class LopitalEntityFactory
    {
        /// <summary>
        /// A new entity with the saved components, each built from its saved data by its
        /// (Entity, data) constructor, or by its (Entity) constructor when it saved none. An
        /// entity with data of its own is built by its class's (data) constructor.
        /// </summary>
        private static Entity CreateEntity(EntitySave save)
        {
            Entity entity = save.m_entityClass == null ? new Entity(save.m_name, save.m_type) : (Entity)Activator.CreateInstance(FindType(save.m_entityClass), FromXml(save.m_stateType, save.m_stateXml));
            entity.Name = save.m_name;
            entity.Type = save.m_type;
            foreach (ComponentSave componentSave in save.m_components)
            {
                Type componentType = FindType(componentSave.m_componentType);
                object component;
                if (componentSave.m_stateType == null)
                {
                    component = Activator.CreateInstance(componentType, entity);
                }
                else
                {
                    component = Activator.CreateInstance(componentType, entity, FromXml(componentSave.m_stateType, componentSave.m_stateXml));
                }
                entity.AddComponent((Component)component);
            }
            return entity;
        }

        /// <summary>
        /// A class the save names; one the game lacks fails the load.
        /// </summary>
        private static Type FindType(string name)
        {
            return typeof(LopitalEntityFactory).Assembly.GetType(name, true);
        }

        private static object FromXml(string stateType, string stateXml)
        {
            return new XmlSerializer(FindType(stateType)).Deserialize(new StringReader(stateXml));
        }

        /// <summary>
        /// The entity as saved, under its saved ID, so saved pointers to it resolve again.
        /// </summary>
        public static Entity LoadEntity(EntitySave save, Floor floor)
        {
            Entity entity = CreateEntity(save);
            entity.SetEntityID(save.m_entityID);
            return entity;
        }

        /// <summary>
        /// A copy of the patient under a new ID, kept for the records; it is on no floor.
        /// </summary>
        public static Entity CreateArchivedPatient(Entity patient)
        {
            return CreateEntity(new EntitySave(patient));
        }

        /// <summary>
        /// A patient with a random condition of that mobility among the available ones
        /// (TutorialController.SortAvailableMedicalConditions), with no insurance company yet.
        /// </summary>
        public static Entity CreateCharacterPatient(Floor floor, Vector2i spawn, PatientMobility mobility)
        {
            List<GameDBMedicalCondition> conditions = new List<GameDBMedicalCondition>();
            foreach (GameDBMedicalCondition condition in Database.Instance.GetEntries<GameDBMedicalCondition>())
            {
                if (new MedicalCondition(condition).HasImmobileSymptom() == (mobility == PatientMobility.IMOBILE))
                {
                    conditions.Add(condition);
                }
            }
            conditions = TutorialController.Instance.SortAvailableMedicalConditions(conditions);
            return CreateCharacterPatient(floor, spawn, conditions[UnityEngine.Random.Range(0, conditions.Count)], mobility, null);
        }

        /// <summary>
        /// A patient of the emergency standing at the spawn tile, who comes in now (m_fVisitTime);
        /// the caller puts him on the floor. The insurance company may be null.
        /// </summary>
        public static Entity CreateCharacterPatient(Floor floor, Vector2i spawn, GameDBMedicalCondition condition, PatientMobility mobility, GameDBInsuranceCompany insuranceCompany)
        {
            Entity patient = new Entity("Patient", (uint)LopitalTypes.CharacterPatient);

            CharacterPersonalInfoComponent personalInfo = AddRandomPersonalInfo(patient);
            personalInfo.m_personalInfo.m_insuranceCompany = insuranceCompany;

            BehaviorPatient behavior = new BehaviorPatient(patient);
            behavior.m_state.m_medicalCondition = new MedicalCondition(condition);
            behavior.m_state.m_department = MapScriptInterface.Instance.GetDepartmentOfType(Database.Instance.GetEntry<GameDBDepartment>("DPT_EMERGENCY"));
            behavior.m_state.m_fVisitTime = DayTime.Instance.GetDayTimeHours();
            patient.AddComponent(behavior);

            AddWalkAndGrid(patient, floor, spawn);

            patient.AddComponent(new HospitalizationComponent(patient));
            patient.AddComponent(new ProcedureComponent(patient));
            patient.AddComponent(new MoodComponent(patient));
            patient.AddComponent(new UseComponent(patient));
            patient.AddComponent(new StretcherComponent(patient));
            patient.AddComponent(new SpeechComponent(patient));
            patient.AddComponent(new AnimModelComponent(patient));
            patient.AddComponent(new PerkComponent(patient));
            patient.AddComponent(new SoundSourceComponent(patient));

            behavior.GetDepartment().AddPatient(patient);
            return patient;
        }

        public static Entity CreateVisitorForPatient(Entity patient, Floor floor, Vector2i spawn)
        {
            Entity visitor = new Entity("Visitor", (uint)LopitalTypes.CharacterVisitor);
            visitor.AddComponent(new BehaviorVisitor(visitor));
            AddWalkAndGrid(visitor, floor, spawn);
            return visitor;
        }

        /// <summary>
        /// A person of a random gender of the database, with a first and last name of that gender.
        /// </summary>
        public static CharacterPersonalInfoComponent AddRandomPersonalInfo(Entity character)
        {
            CharacterPersonalInfoComponent personalInfo = new CharacterPersonalInfoComponent(character);
            List<GameDBGender> genders = new List<GameDBGender>(Database.Instance.GetEntries<GameDBGender>());
            GameDBGender gender = genders[UnityEngine.Random.Range(0, genders.Count)];
            personalInfo.m_personalInfo.m_gender = gender;
            personalInfo.m_personalInfo.m_firstName = gender.FirstNames[UnityEngine.Random.Range(0, gender.FirstNames.Length)];
            personalInfo.m_personalInfo.m_lastName = gender.LastNames[UnityEngine.Random.Range(0, gender.LastNames.Length)];
            character.AddComponent(personalInfo);
            return personalInfo;
        }

        private static void AddWalkAndGrid(Entity character, Floor floor, Vector2i tile)
        {
            WalkComponent walkComponent = new WalkComponent(character);
            walkComponent.m_state.m_currentPosition = tile;
            walkComponent.m_state.m_floorIndex = floor.m_floorIndex;
            character.AddComponent(walkComponent);
            GridComponent gridComponent = new GridComponent(character);
            gridComponent.SetGridPosition(tile);
            character.AddComponent(gridComponent);
        }
    }

    /// <summary>
    /// An ambulance; an external one carries a handed-over patient away, which takes
    /// MISSION_HOURS of game time.
    /// </summary>
    public class Ambulance : Entity
    {
        public const float MISSION_HOURS = 1f;

        public AmbulancePersistentData m_state;

        public Ambulance(AmbulancePersistentData state) : base("Ambulance", (uint)LopitalTypes.Ambulance)
        {
            m_state = state;
        }

        public override object GetPersistentData()
        {
            return m_state;
        }

        public override void Update(float deltaTime)
        {
            Entity patient = m_state.m_patient.GetEntity();
            if (patient == null)
            {
                return;
            }
            m_state.m_missionTime += deltaTime;
            if (m_state.m_missionTime >= DayTime.Instance.IngameTimeHoursToRealTimeSeconds(MISSION_HOURS))
            {
                m_state.m_missionTime = 0f;
                m_state.m_patient = null;
                patient.GetComponent<HospitalizationComponent>().TranspotedAway();
            }
        }
    }
}
