using GLib;

namespace Lopital
{
    /// <summary>
    /// A place for one patient of an insurance company; an empty slot holds null.
    /// </summary>
    public class PatientSpawnSlot
    {
        public EntityIDPointer<Entity> m_patient;
    }
}
