using System.Collections.Generic;

namespace GLib
{
    /// <summary>
    /// A game object made of components. Every live entity is kept in a process-wide registry under
    /// its ID, which is what an EntityIDPointer stores and resolves; entities compare by reference.
    /// </summary>
    public class Entity
    {
        private static Dictionary<uint, Entity> sm_entities = new Dictionary<uint, Entity>();
        private static uint sm_nextEntityID = 1;

        private uint m_entityID;
        public List<Component> m_components = new List<Component>();
        public bool DEBUG_destroyed;

        public string Name { get; set; }
        /// <summary>A LopitalTypes value, 0 when the loader has not restored it yet.</summary>
        public uint Type { get; set; }

        public Entity()
        {
            SetEntityID(sm_nextEntityID);
        }

        public Entity(string name) : this()
        {
            Name = name;
        }

        public Entity(string name, uint type) : this(name)
        {
            Type = type;
        }

        public static Entity GetEntityByID(uint id)
        {
            Entity entity;
            sm_entities.TryGetValue(id, out entity);
            return entity;
        }

        /// <summary>
        /// Empties the registry when a loaded game replaces the running one, so no pointer resolves
        /// to an entity of the game before. IDs are not given out again.
        /// </summary>
        public static void ForgetAll()
        {
            sm_entities.Clear();
        }

        public uint GetEntityID()
        {
            return m_entityID;
        }

        /// <summary>
        /// The loader gives a loaded entity back its saved ID, so pointers saved with it resolve again.
        /// </summary>
        public void SetEntityID(uint id)
        {
            sm_entities.Remove(m_entityID);
            m_entityID = id;
            sm_entities[id] = this;
            if (id >= sm_nextEntityID)
            {
                sm_nextEntityID = id + 1;
            }
        }

        public void AddComponent(Component component)
        {
            m_components.Add(component);
        }

        /// <summary>
        /// The first component that is a T (subclasses included), or null.
        /// </summary>
        public T GetComponent<T>() where T : class
        {
            foreach (Component component in m_components)
            {
                T found = component as T;
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        public virtual void Update(float deltaTime)
        {
            for (int i = 0; i < m_components.Count; i++)
            {
                m_components[i].Update(deltaTime);
            }
        }

        /// <summary>
        /// Leaves the registry: every pointer to this entity resolves to null from now on.
        /// </summary>
        public virtual void Destroy()
        {
            sm_entities.Remove(m_entityID);
            DEBUG_destroyed = true;
        }

        public virtual void SetDirty(bool dirty)
        {
        }

        public virtual object GetPersistentData()
        {
            return null;
        }

        public void Log(string message)
        {
            UnityEngine.Debug.Log(Name + " " + m_entityID + ": " + message);
        }

        public void LogWarning(string message)
        {
            UnityEngine.Debug.LogWarning(Name + " " + m_entityID + ": " + message);
        }

        public void LogError(string message)
        {
            UnityEngine.Debug.LogError(Name + " " + m_entityID + ": " + message);
        }
    }

    public class Component
    {
        public Entity m_entity;

        public Component(Entity parent)
        {
            m_entity = parent;
        }

        public T GetComponent<T>() where T : class
        {
            return m_entity.GetComponent<T>();
        }

        public virtual void Update(float deltaTime)
        {
        }

        public virtual object GetPersistentData()
        {
            return null;
        }
    }
}
