/*
 * Takes a snapshot of the running game and restores it. Create walks the live singletons (clock,
 * hospital, floors, characters, ambulance, insurance, archive and event managers) and gathers
 * their state into a GameSave. Entities that are reached but that no floor or hospital list owns
 * are collected once each into m_entities. Load works in reverse and in a fixed order: it forgets
 * every entity, then rebuilds the clock and hospital, departments, floors with their rooms and
 * objects, the loose entities and the characters. Only after that does it resolve the pointer
 * lists for floor characters, reserved tiles and ambulances, and re-create the global scripts by
 * class name.
 */
using GLib;
using System.Collections.Generic;

namespace Lopital
{
    /// <summary>
    /// One floor of a saved game: its rooms and objects in the order they were placed, the
    /// characters on it and the tiles they reserved.
    /// </summary>
    public class FloorSave
    {
        /// <summary>
        /// The size is saved so that Load can build a floor of the same dimensions before putting
        /// its rooms and objects back.
        /// </summary>
        public int m_width;
        public int m_height;
        public EntityListSave m_rooms = new EntityListSave();
        public EntityListSave m_objects = new EntityListSave();
        /// <summary>
        /// These are only pointers. The characters themselves are saved in GameSave.m_characters,
        /// and Load resolves these pointers after those characters are loaded.
        /// </summary>
        public List<EntityIDPointer<Entity>> m_characters = new List<EntityIDPointer<Entity>>();
        /// <summary>
        /// Only tiles with a non-null reservation are stored. Load writes each stored entity back
        /// into the floor grid and leaves every other tile unchanged.
        /// </summary>
        public FakeMap<Vector2i, EntityIDPointer<Entity>> m_reservedTiles = new FakeMap<Vector2i, EntityIDPointer<Entity>>();
    }

    /// <summary>
    /// The running game as saved: the clock, the hospital, its departments, floors and
    /// characters, the entities no floor holds (composite objects, ambulances, procedure scripts,
    /// lab samples), the insurance state, the archived patients and the global scripts. Every
    /// entity keeps its ID, so the pointers in the saved data resolve again after loading.
    /// </summary>
    public class GameSave
    {
        /// <summary>
        /// Create stores a reference to the live DayTime state object, not a copy, because
        /// DayTimePersistentData is a class.
        /// </summary>
        public DayTimePersistentData m_dayTime;
        public HospitalPersistentData m_hospital;
        public EntityIDPointer<Department> m_activeDepartment;
        public EntityListSave m_departments = new EntityListSave();
        public List<FloorSave> m_floors = new List<FloorSave>();
        public EntityListSave m_characters = new EntityListSave();
        /// <summary>
        /// Holds entities found through objects, characters and ambulances that are in no floor or
        /// hospital list. AddOther gathers them without nulls or duplicates.
        /// </summary>
        public EntityListSave m_entities = new EntityListSave();
        public List<EntityIDPointer<Ambulance>> m_ambulances = new List<EntityIDPointer<Ambulance>>();
        public InsuranceManagerPersistentData m_insuranceManager;
        public EntityListSave m_archivedPatients;
        public List<GlobalScriptPersistentData> m_globalScripts = new List<GlobalScriptPersistentData>();

        /// <summary>
        /// Works in this order: departments, then each floor's rooms, objects, characters and
        /// reserved tiles, then every hospital character, then ambulances. Entities reached along
        /// the way go into others and are saved last.
        /// </summary>
        public static GameSave Create()
        {
            Hospital hospital = Hospital.Instance;
            GameSave save = new GameSave();
            save.m_dayTime = DayTime.Instance.m_state;
            save.m_hospital = hospital.m_state;
            save.m_activeDepartment = hospital.m_activeDepartment;
            List<Entity> others = new List<Entity>();
            foreach (Department department in hospital.m_departments)
            {
                save.m_departments.m_entities.Add(new EntitySave(department));
            }
            foreach (Floor floor in hospital.m_floors)
            {
                FloorSave floorSave = new FloorSave();
                floorSave.m_width = floor.GetWidth();
                floorSave.m_height = floor.GetHeight();
                foreach (Room room in floor.m_rooms)
                {
                    floorSave.m_rooms.m_entities.Add(new EntitySave(room));
                }
                foreach (TileObject tileObject in floor.m_objects)
                {
                    floorSave.m_objects.m_entities.Add(new EntitySave(tileObject));
                    // AddOther drops a null result, so an object that yields no composite parent
                    // adds nothing.
                    AddOther(others, tileObject.m_state.m_compositeParent.GetEntity());
                }
                foreach (Entity character in floor.m_characters)
                {
                    floorSave.m_characters.Add(character);
                }
                // Scans every tile, so only the reserved ones are stored. For example, a 10 by 8
                // floor with two reserved tiles checks 80 tiles and saves two entries.
                for (int x = 0; x < floor.GetWidth(); ++x)
                {
                    for (int y = 0; y < floor.GetHeight(); ++y)
                    {
                        if (floor.m_reservedTiles[x, y] != null)
                        {
                            floorSave.m_reservedTiles.Put(new Vector2i(x, y), floor.m_reservedTiles[x, y]);
                        }
                    }
                }
                save.m_floors.Add(floorSave);
            }
            foreach (Entity character in hospital.m_characters)
            {
                save.m_characters.m_entities.Add(new EntitySave(character));
                // Only characters that have a ProcedureComponent contribute their reserved and
                // current procedure scripts and their queued lab procedures.
                ProcedureComponent procedures = character.GetComponent<ProcedureComponent>();
                if (procedures != null)
                {
                    AddOther(others, procedures.m_state.m_reservedProcedureScript.GetEntity());
                    AddOther(others, procedures.m_state.m_currentProcedureScript.GetEntity());
                    foreach (EntityIDPointer<LabProcedure> labProcedure in procedures.m_state.m_procedureQueue.m_labProcedures)
                    {
                        AddOther(others, labProcedure.GetEntity());
                    }
                }
            }
            // Each ambulance is saved twice: as a pointer, to rebuild the manager's list, and as
            // an entity, together with its ambulance object.
            foreach (Ambulance ambulance in AmbulanceManager.Instance.m_ambulances)
            {
                save.m_ambulances.Add(ambulance);
                AddOther(others, ambulance);
                AddOther(others, ambulance.m_state.m_ambulanceObject.GetEntity());
            }
            foreach (Entity other in others)
            {
                save.m_entities.m_entities.Add(new EntitySave(other));
            }
            save.m_insuranceManager = InsuranceManager.Instance.m_state;
            save.m_archivedPatients = ArchivedPatientManager.Instance.CreateEntityListSave();
            foreach (GlobalScript globalScript in GlobalEventManager.Instance.m_globalScripts)
            {
                save.m_globalScripts.Add(globalScript.m_stateData);
            }
            return save;
        }

        /// <summary>
        /// Skips null and any entity already present, so an entity reached from two places is saved
        /// once. Because Contains searches the whole list, each call takes time proportional to the
        /// list size.
        /// </summary>
        private static void AddOther(List<Entity> others, Entity entity)
        {
            if (entity != null && !others.Contains(entity))
            {
                others.Add(entity);
            }
        }

        /// <summary>
        /// Replaces the running game with the saved one. The entities of the game before are
        /// forgotten, and the hiring agency offers new candidates.
        /// </summary>
        public void Load()
        {
            Entity.ForgetAll();
            // The new object is not kept in a variable: its constructor sets itself as
            // DayTime.Instance, which then runs on the saved state.
            new DayTime(m_dayTime);
            Hospital hospital = new Hospital(m_hospital);
            foreach (EntitySave departmentSave in m_departments.m_entities)
            {
                hospital.m_departments.Add((Department)LopitalEntityFactory.LoadEntity(departmentSave, null));
            }
            // Floors are rebuilt in their saved order, with index i. Rooms are added before
            // objects, matching the order they were saved in.
            for (int i = 0; i < m_floors.Count; ++i)
            {
                FloorSave floorSave = m_floors[i];
                Floor floor = new Floor(i, floorSave.m_width, floorSave.m_height);
                hospital.m_floors.Add(floor);
                foreach (EntitySave roomSave in floorSave.m_rooms.m_entities)
                {
                    floor.AddRoom((Room)LopitalEntityFactory.LoadEntity(roomSave, floor));
                }
                foreach (EntitySave objectSave in floorSave.m_objects.m_entities)
                {
                    floor.AddObject((TileObject)LopitalEntityFactory.LoadEntity(objectSave, floor));
                }
            }
            // Loaded before the characters, with no floor. The returned entities are not stored
            // here; they are reached later through the pointers that name them.
            foreach (EntitySave entitySave in m_entities.m_entities)
            {
                LopitalEntityFactory.LoadEntity(entitySave, null);
            }
            foreach (EntitySave characterSave in m_characters.m_entities)
            {
                hospital.m_characters.Add(LopitalEntityFactory.LoadEntity(characterSave, null));
            }
            // This second pass needs the characters loaded above, because floor character lists
            // and reserved tiles are rebuilt from pointers to those characters.
            for (int i = 0; i < m_floors.Count; ++i)
            {
                Floor floor = hospital.m_floors[i];
                // A character destroyed while still on its floor was not saved.
                foreach (EntityIDPointer<Entity> character in m_floors[i].m_characters)
                {
                    if (character.GetEntity() != null)
                    {
                        floor.m_characters.Add(character.GetEntity());
                    }
                }
                // m_keys and m_values are parallel lists: entry j pairs a tile with the entity
                // that reserved it.
                for (int j = 0; j < m_floors[i].m_reservedTiles.Count; ++j)
                {
                    Vector2i tile = m_floors[i].m_reservedTiles.m_keys[j];
                    floor.m_reservedTiles[tile.m_x, tile.m_y] = m_floors[i].m_reservedTiles.m_values[j].GetEntity();
                }
            }
            hospital.m_activeDepartment = m_activeDepartment;
            // The manager's list is emptied first so that no ambulance of the previous game
            // remains. Each saved pointer is then resolved to its loaded ambulance.
            AmbulanceManager.Instance.m_ambulances.Clear();
            foreach (EntityIDPointer<Ambulance> ambulance in m_ambulances)
            {
                AmbulanceManager.Instance.m_ambulances.Add(ambulance.GetEntity());
            }
            InsuranceManager.Instance.m_state = m_insuranceManager;
            ArchivedPatientManager.Instance.Load(m_archivedPatients, hospital.GetGroundFloor());
            GlobalEventManager.Instance.m_globalScripts.Clear();
            foreach (GlobalScriptPersistentData scriptState in m_globalScripts)
            {
                // The class is looked up by name in GlobalScript's own assembly and namespace.
                // Passing true makes GetType throw when no class has that name, so renaming a
                // script class breaks loading any save that names it.
                GlobalScript globalScript = (GlobalScript)System.Activator.CreateInstance(typeof(GlobalScript).Assembly.GetType(typeof(GlobalScript).Namespace + "." + scriptState.m_scriptName, true));
                // The saved state replaces whatever the constructor set, so the script continues
                // from the state it was saved with.
                globalScript.m_stateData = scriptState;
                GlobalEventManager.Instance.m_globalScripts.Add(globalScript);
            }
            HiringManager.Instance.Reset();
        }
    }
}
