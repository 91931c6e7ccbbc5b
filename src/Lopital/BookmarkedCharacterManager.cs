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
    }
}
