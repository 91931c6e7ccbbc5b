using GLib;
using System.Collections.Generic;

namespace Lopital
{
    /// <summary>
    /// The patients of one doctor, as Hospital.GetPatientsOfADoctor finds them.
    /// </summary>
    public class PatientsOfADoctor
    {
        public List<Entity> m_currentPatients = new List<Entity>();
    }
}
