using System.Collections.Generic;

namespace Lopital
{
    /// <summary>
    /// Which character filters of the map are on.
    /// </summary>
    public class CharacterFilterManager
    {
        public static CharacterFilterManager sm_instance = new CharacterFilterManager();

        public Dictionary<GameDBCharacterFilter, bool> m_filterStates = new Dictionary<GameDBCharacterFilter, bool>();
    }
}
