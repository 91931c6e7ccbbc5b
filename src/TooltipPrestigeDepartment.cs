using UnityEngine;

/// <summary>
/// The prestige tooltip of a department: a title, a description and the department's prestige
/// today, out of 100.
/// </summary>
public class TooltipPrestigeDepartment : TooltipPanel
{
    public void UpdateData(string title, int fontSize, string description, TextAnchor anchor, Lopital.Department department)
    {
        Show(title + "\n" + description + "\n" + StringTable.GetInstance().GetLocalizedText(department.GetDepartmentType()) + ": " + (int)(100 * department.m_departmentPersistentData.m_todaysStatistics.m_reputation), null);
    }
}
