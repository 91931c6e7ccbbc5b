using GLib;
using System.Collections.Generic;

namespace Lopital
{
    /// <summary>
    /// Holds the ambulances: the hospital's own and the external ones that take patients away.
    /// </summary>
    public class AmbulanceManager
    {
        private static AmbulanceManager sm_instance;
        public static AmbulanceManager Instance
        {
            get
            {
                if (sm_instance == null)
                {
                    sm_instance = new AmbulanceManager();
                }
                return sm_instance;
            }
        }

        public List<Ambulance> m_ambulances = new List<Ambulance>();

        /// <summary>
        /// The hospital's own ambulances.
        /// </summary>
        public int GetAmbulanceCount()
        {
            int count = 0;
            foreach (Ambulance ambulance in m_ambulances)
            {
                if (!ambulance.m_state.m_external)
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// An external ambulance with no patient, or null when all are on a mission.
        /// </summary>
        public Ambulance GetFreeExternalAmbulance()
        {
            foreach (Ambulance ambulance in m_ambulances)
            {
                if (ambulance.m_state.m_external && ambulance.m_state.m_patient.GetEntity() == null)
                {
                    return ambulance;
                }
            }
            return null;
        }
    }
}
