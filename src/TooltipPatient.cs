using GLib;
using Lopital;

/// <summary>
/// A patient's tooltip: his name.
/// </summary>
public class TooltipPatient : TooltipPanel
{
    public void UpdateData(Entity patient)
    {
        Show(patient.GetComponent<CharacterPersonalInfoComponent>().m_personalInfo.GetFullName(), null);
    }
}
