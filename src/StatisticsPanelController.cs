using UnityEngine;
using UnityEngine.UI;

using Lopital;

public enum StatisticsPanelControllerMode
{
    PROFIT
}

/// <summary>
/// A department's figures in the management panel; in PROFIT mode today's profit so far and
/// yesterday's profit.
/// </summary>
public class StatisticsPanelController : MonoBehaviour
{
    public GameObject m_textToday;
    public GameObject m_textYesterday;

    public void UpdateData(Department department, StatisticsPanelControllerMode mode)
    {
        DailyStatistics yesterday = department.GetPreviousStatistics();
        m_textToday.GetComponent<Text>().text = "$" + department.m_departmentPersistentData.m_todaysStatistics.m_runningProfit;
        m_textYesterday.GetComponent<Text>().text = "$" + (yesterday != null ? yesterday.m_profit : 0);
    }
}
