using GLib;
using System.Collections.Generic;

namespace Lopital
{
    /// <summary>
    /// The characters the player selected recently, newest last.
    /// </summary>
    public class BookmarkedCharacterManager
    {
        private static BookmarkedCharacterManager sm_instance;
        public static BookmarkedCharacterManager Instance
        {
            get
            {
                if (sm_instance == null)
                {
                    sm_instance = new BookmarkedCharacterManager();
                }
                return sm_instance;
            }
        }

        public List<EntityIDPointer<Entity>> m_characterHistory = new List<EntityIDPointer<Entity>>();

        public void RemoveCharacter(Entity character)
        {
            m_characterHistory.RemoveAll(pointer => pointer == character);
        }

        /// <summary>
        /// A character already in the history keeps its place.
        /// </summary>
        public void AddCharacterToHistory(Entity character)
        {
            if (!m_characterHistory.Exists(pointer => pointer == character))
            {
                m_characterHistory.Add(character);
            }
        }

        /// <summary>
        /// The history itself, without characters that no longer exist.
        /// </summary>
        public List<EntityIDPointer<Entity>> GetCharacterHistory()
        {
            m_characterHistory.RemoveAll(pointer => pointer.GetEntity() == null);
            return m_characterHistory;
        }
    }
}
