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
        public List<ComponentSave> m_components = new List<ComponentSave>();

        public EntitySave()
        {
        }

        public EntitySave(Entity entity)
        {
            m_name = entity.Name;
            m_type = entity.Type;
            m_entityID = entity.GetEntityID();
            foreach (Component component in entity.m_components)
            {
                ComponentSave componentSave = new ComponentSave();
                componentSave.m_componentType = component.GetType().FullName;
                object state = component.GetPersistentData();
                if (state != null)
                {
                    StringWriter writer = new StringWriter();
                    new XmlSerializer(state.GetType()).Serialize(writer, state);
                    componentSave.m_stateType = state.GetType().FullName;
                    componentSave.m_stateXml = writer.ToString();
                }
                m_components.Add(componentSave);
            }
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
        /// (Entity, data) constructor, or by its (Entity) constructor when it saved none.
        /// </summary>
        private static Entity CreateEntity(EntitySave save)
        {
            Entity entity = new Entity(save.m_name, save.m_type);
            foreach (ComponentSave componentSave in save.m_components)
            {
                Type componentType = typeof(LopitalEntityFactory).Assembly.GetType(componentSave.m_componentType);
                object component;
                if (componentSave.m_stateType == null)
                {
                    component = Activator.CreateInstance(componentType, entity);
                }
                else
                {
                    Type stateType = typeof(LopitalEntityFactory).Assembly.GetType(componentSave.m_stateType);
                    object state = new XmlSerializer(stateType).Deserialize(new StringReader(componentSave.m_stateXml));
                    component = Activator.CreateInstance(componentType, entity, state);
                }
                entity.AddComponent((Component)component);
            }
            return entity;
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
        /// A patient, not yet on the floor, with a random condition that leaves the patient with
        /// that mobility: none of its symptoms immobile for a mobile patient, one of them of that
        /// mobility otherwise.
        /// </summary>
        public static Entity CreateCharacterPatient(Floor floor, Vector2i spawn, PatientMobility mobility)
        {
            List<GameDBMedicalCondition> conditions = new List<GameDBMedicalCondition>();
            foreach (GameDBMedicalCondition condition in Database.Instance.GetEntries<GameDBMedicalCondition>())
            {
                bool immobile = new MedicalCondition(condition).HasImmobileSymptom();
                if (mobility == PatientMobility.MOBILE ? !immobile : Array.Exists(condition.Symptoms, s => s.GameDBSymptomRef.Entry.PatientMobility == mobility))
                {
                    conditions.Add(condition);
                }
            }

            Entity patient = new Entity("Patient", (uint)LopitalTypes.CharacterPatient);
            BehaviorPatient behaviorPatient = new BehaviorPatient(patient);
            behaviorPatient.m_state.m_medicalCondition = new MedicalCondition(conditions[UnityEngine.Random.Range(0, conditions.Count)]);
            WalkComponent walkComponent = new WalkComponent(patient);
            walkComponent.m_state.m_currentPosition = spawn;
            walkComponent.m_state.m_floorIndex = floor.m_floorIndex;
            GridComponent gridComponent = new GridComponent(patient);
            gridComponent.SetGridPosition(spawn);
            foreach (Component component in new Component[] { walkComponent, gridComponent, new MoodComponent(patient), new SpeechComponent(patient), new CharacterPersonalInfoComponent(patient), behaviorPatient,
                new HospitalizationComponent(patient), new ProcedureComponent(patient), new UseComponent(patient), new StretcherComponent(patient), new AnimModelComponent(patient), new SoundSourceComponent(patient) })
            {
                patient.AddComponent(component);
            }
            return patient;
        }

        public static Entity CreateVisitorForPatient(Entity patient, Floor floor, Vector2i spawn)
        {
            Entity visitor = new Entity("Visitor", (uint)LopitalTypes.CharacterVisitor);
            visitor.AddComponent(new BehaviorVisitor(visitor));
            WalkComponent walkComponent = new WalkComponent(visitor);
            walkComponent.m_state.m_currentPosition = spawn;
            walkComponent.m_state.m_floorIndex = floor.m_floorIndex;
            visitor.AddComponent(walkComponent);
            GridComponent gridComponent = new GridComponent(visitor);
            gridComponent.SetGridPosition(spawn);
            visitor.AddComponent(gridComponent);
            return visitor;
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
