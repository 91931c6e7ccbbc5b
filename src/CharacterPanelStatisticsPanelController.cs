using GLib;
using Lopital;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The character panel's statistics of an employee: his experience towards the next level and the
/// days he has been employed. The panel is never initialised; its text is the scene's.
/// </summary>
public class CharacterPanelStatisticsPanelController : MonoBehaviour
{
    public GameObject m_text;

    public void UpdateData(Entity employee)
    {
        EmployeeComponentPersistentData state = employee.GetComponent<EmployeeComponent>().m_state;
        m_text.GetComponent<Text>().text = StringTable.GetInstance().GetLocalizedText("CHARACTER_EXPERIENCE") + ": " + state.m_points + "/" + employee.GetComponent<EmployeeComponent>().GetPointsNeededForNextLevel()
            + "\n" + StringTable.GetInstance().GetLocalizedText("TABLE_DOCTORS_EMPLOYED") + ": " + (1 - state.m_startDay + DayTime.Instance.GetDay()) + StringTable.GetInstance().GetLocalizedText("DAY_ABBREVIATION");
    }
}
