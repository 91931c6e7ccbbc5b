/*
 * Writes an employee's department, shift, workspace, supervisor and salary into one text, rebuilt
 * whole on each UpdateWorkData call; Init must run first, as it creates the Text that
 * UpdateWorkData writes to.
 */
using Lopital;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The character panel's work data of an employee: department, shift, workspace, supervisor and
/// salary, a line each.
/// </summary>
public class CharacterPanelWorkPanelController : MonoBehaviour
{
    Text m_text;

    public void Init()
    {
        m_text = UIFactory.CreateChild(gameObject, "WorkData").AddComponent<Text>();
    }

    public void UpdateWorkData(EmployeeComponent employee)
    {
        StringTable strings = StringTable.GetInstance();
        // The supervisor pointer may resolve to null, which the text shows as none.
        GLib.Entity supervisor = employee.m_state.m_supervisor.GetEntity();
        TileObject desk = employee.m_state.m_workDesk.GetEntity();
        // The workspace is the room under the work desk on the desk's floor; with no desk, or no
        // room there, the text says the employee has no workspace.
        Room room = desk == null ? null : MapScriptInterface.Instance.GetRoomAt(desk.m_state.m_position, desk.GetFloorIndex());
        // Any shift other than DAY is shown as night.
        m_text.text = strings.GetLocalizedText("TABLE_DOCTORS_DEPARTMENT") + ": " + strings.GetLocalizedText(employee.m_state.m_department.GetEntity().GetDepartmentType())
            + "\n" + strings.GetLocalizedText("TABLE_DOCTORS_SHIFT") + ": " + strings.GetLocalizedText(employee.m_state.m_shift == Shift.DAY ? "SHIFT_DAY" : "SHIFT_NIGHT")
            + "\n" + strings.GetLocalizedText("CHARACTER_WORKSPACE") + ": " + (room == null ? strings.GetLocalizedText("EMPLOYEE_WITHOUT_WORKSPACE") : strings.GetLocalizedText(room.m_roomPersistentData.m_roomType.Entry))
            + "\n" + strings.GetLocalizedText("TABLE_DOCTORS_SUPERVISOR") + ": " + (supervisor == null ? strings.GetLocalizedText("SEGMENT_NONE") : supervisor.GetComponent<CharacterPersonalInfoComponent>().m_personalInfo.GetFullName())
            + "\n" + strings.GetLocalizedText("TABLE_DOCTORS_SALARY") + ": $" + employee.m_state.m_salary;
    }
}
