namespace GLib
{
    /// <summary>
    /// A saved reference to an entity by its ID; 0 means unset. A value type, so an unset or
    /// nulled pointer can still be asked for its entity. A pointer to a destroyed entity keeps its
    /// ID: it is still != null, but resolves to null and fails CheckEntity().
    /// </summary>
    public struct EntityIDPointer<T> where T : Entity
    {
        public uint m_entityID;

        public T GetEntity()
        {
            return m_entityID == 0 ? null : Entity.GetEntityByID(m_entityID) as T;
        }

        /// <summary>
        /// False only when an ID is set that no longer resolves.
        /// </summary>
        public bool CheckEntity()
        {
            return m_entityID == 0 || GetEntity() != null;
        }

        private static uint IDOf(T entity)
        {
            return entity == null ? 0 : entity.GetEntityID();
        }

        public static implicit operator EntityIDPointer<T>(T entity)
        {
            EntityIDPointer<T> pointer = new EntityIDPointer<T>();
            pointer.m_entityID = IDOf(entity);
            return pointer;
        }

        public static bool operator ==(EntityIDPointer<T> a, T b)
        {
            return a.m_entityID == IDOf(b);
        }

        public static bool operator !=(EntityIDPointer<T> a, T b)
        {
            return a.m_entityID != IDOf(b);
        }

        public static bool operator ==(T a, EntityIDPointer<T> b)
        {
            return IDOf(a) == b.m_entityID;
        }

        public static bool operator !=(T a, EntityIDPointer<T> b)
        {
            return IDOf(a) != b.m_entityID;
        }

        public static bool operator ==(EntityIDPointer<T> a, EntityIDPointer<T> b)
        {
            return a.m_entityID == b.m_entityID;
        }

        public static bool operator !=(EntityIDPointer<T> a, EntityIDPointer<T> b)
        {
            return a.m_entityID != b.m_entityID;
        }

        public override bool Equals(object obj)
        {
            return obj is EntityIDPointer<T> && ((EntityIDPointer<T>)obj).m_entityID == m_entityID;
        }

        public override int GetHashCode()
        {
            return (int)m_entityID;
        }

        public override string ToString()
        {
            return typeof(T).Name + "#" + m_entityID;
        }
    }
}
