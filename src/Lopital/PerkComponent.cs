/*
 * PerkSet holds a character's perks, each with a hidden flag, and PerkComponent keeps one set as
 * its saved state and reveals perks in it. A perk is looked up by scanning the list for its
 * database ID, and the first match wins. Revealing only clears the flag, and when asked, the
 * component also posts a player message naming the perk.
 */
using System.Collections.Generic;
using GLib;

namespace Lopital
{
    public class PerkEntry
    {
        public GameDBPointer<GameDBPerk> m_perk;
        public bool m_hidden;
    }

    /// <summary>
    /// A character's perks. A hidden perk works like a revealed one; it is only not shown yet.
    /// </summary>
    public class PerkSet
    {
        public List<PerkEntry> m_perks = new List<PerkEntry>();

        public bool HasPerk( string perkID )
        {
            // Hidden perks count here too, since GetPerk does not look at m_hidden.
            return GetPerk( perkID ) != null;
        }

        public bool HasHiddenPerk( string perkID )
        {
            PerkEntry perk = GetPerk( perkID );
            return perk != null && perk.m_hidden;
        }

        public void RevealPerk( string perkID )
        {
            PerkEntry perk = GetPerk( perkID );
            // An ID the character lacks changes nothing.
            if( perk != null )
            {
                perk.m_hidden = false;
            }
        }

        public int GetHiddenPerkCount()
        {
            int count = 0;
            foreach( PerkEntry perk in m_perks )
            {
                if( perk.m_hidden )
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// This is a linear scan, so a duplicate ID later in the list is never reached.
        /// </summary>
        private PerkEntry GetPerk( string perkID )
        {
            foreach( PerkEntry perk in m_perks )
            {
                if( perk.m_perk.m_databaseID == perkID )
                {
                    return perk;
                }
            }
            return null;
        }
    }

    public class PerkComponent : GLib.Component
    {
        public PerkSet m_perkSet;

        public PerkComponent( Entity parent ) : base( parent )
        {
            m_perkSet = new PerkSet();
        }

        public PerkComponent( Entity parent, PerkSet state ) : base( parent )
        {
            // The loaded set is used as it is; no needs or perks are added to it.
            m_perkSet = state;
        }

        public override object GetPersistentData()
        {
            return m_perkSet;
        }

        public override void Update( float deltaTime )
        {
        }

        public void RevealPerk( string perkID, bool notify )
        {
            m_perkSet.RevealPerk( perkID );

            if( notify )
            {
                // The perk ID serves as the localization key of its name, which fills "{1}" in the
                // message text.
                NotificationManager.GetInstance().AddMessage( m_entity, "NOTIF_PERK_REVEALED", StringTable.GetInstance().GetLocalizedText( perkID ) );
            }
        }

        public void RevealAllPerks( bool notify )
        {
            // RevealPerk only flips flags, so the list is not changed while it is being walked;
            // with notify set, each hidden perk gives one message.
            foreach( PerkEntry perk in m_perkSet.m_perks )
            {
                if( perk.m_hidden )
                {
                    RevealPerk( perk.m_perk.m_databaseID, notify );
                }
            }
        }
    }
}
