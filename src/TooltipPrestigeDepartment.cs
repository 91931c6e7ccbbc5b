using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The prestige tooltip of a department: a title, a description and the department's row, its
/// name with its prestige today out of 100, or the none icon when the department is not active.
/// </summary>
public class TooltipPrestigeDepartment : TooltipPanel
{
    private PrestigeNameGaugeController m_prestigeNameGauge;

    void Awake()
    {
        m_prestigeNameGauge = UIFactory.CreateChild(gameObject, "PrestigeNameGauge").AddComponent<PrestigeNameGaugeController>();
        m_prestigeNameGauge.m_textName = UIFactory.CreateChild(m_prestigeNameGauge.gameObject, "Name");
        m_prestigeNameGauge.m_textName.AddComponent<Text>();
        m_prestigeNameGauge.m_iconNone = UIFactory.CreateChild(m_prestigeNameGauge.gameObject, "IconNone");
        m_prestigeNameGauge.m_prestigeGauge = UIFactory.CreateChild(m_prestigeNameGauge.gameObject, "PrestigeGauge");
        m_prestigeNameGauge.m_prestigeGauge.AddComponent<GaugeIconsController>();
    }

    public void UpdateData(string title, int fontSize, string description, TextAnchor anchor, Lopital.Department department)
    {
        Show(title + "\n" + description, null);
        m_prestigeNameGauge.UpdateData(StringTable.GetInstance().GetLocalizedText(department.GetDepartmentType()),
            !department.IsClosed() && !department.m_departmentPersistentData.m_locked,
            (int)(100 * department.m_departmentPersistentData.m_todaysStatistics.m_reputation));
    }
}
