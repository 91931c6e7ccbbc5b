using GLib;
using Lopital;

/// <summary>
/// An employee's tooltip: his name.
/// </summary>
public class TooltipStaff : TooltipPanel
{
    public void UpdateData(Entity employee)
    {
        Show(employee.GetComponent<CharacterPersonalInfoComponent>().m_personalInfo.GetFullName(), null);
    }
}
