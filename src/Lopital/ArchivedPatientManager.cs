/*
 * Keeps one shared list of archived patient entities, created from live patients through the
 * factory, and turns it into an EntityListSave for saving or rebuilds it from one. Loading
 * replaces the whole list.
 */
using System.Collections.Generic;

namespace Lopital
{

	public class ArchivedPatientManager
	{
		private static readonly ArchivedPatientManager sm_instance = new ArchivedPatientManager();

		public List<GLib.Entity> m_archivedPatients;

		/// <summary>
		/// Reset runs here so the list exists before any caller reaches Instance.
		/// </summary>
		private ArchivedPatientManager()
		{
			Reset();
		}

		public static ArchivedPatientManager Instance { get { return sm_instance; } }

		public void Reset()
		{
			m_archivedPatients = new List<GLib.Entity>();
		}

		public void OnDayStart()
		{
		}

		public void ArchivePatient( GLib.Entity patient )
		{
			// The list holds the entity the factory creates from the patient, not the patient
			// itself.
			GLib.Entity archivedPatient = LopitalEntityFactory.CreateArchivedPatient( patient );
			m_archivedPatients.Add( archivedPatient );
        }

		public EntityListSave CreateEntityListSave()
		{
			EntityListSave entityListSave = new EntityListSave();
			foreach ( GLib.Entity archivedPatient in m_archivedPatients )
			{
				entityListSave.m_entities.Add( new EntitySave( archivedPatient ) );
			}
			return entityListSave;
		}

		public void Load( EntityListSave entityListSave , Floor floor )
		{
			// Clearing first means a null save, or one with no entity list, leaves the archive
			// empty.
			Reset();
			if ( entityListSave != null && entityListSave.m_entities != null )
			{
				foreach ( EntitySave entitySave in entityListSave.m_entities )
				{
					GLib.Entity entity = LopitalEntityFactory.LoadEntity( entitySave , floor );
					m_archivedPatients.Add( entity );
				}
			}
		}
	}
}
