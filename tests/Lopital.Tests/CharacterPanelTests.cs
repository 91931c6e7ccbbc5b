/*
 * Tests the character panel reached from the staff table, on a game with a hired day doctor and
 * day nurse, driven through the host's text commands. Clicking a table row opens that employee's
 * name in the panel. The panel's buttons fire the employee, move the employee's desk claim to the
 * other shift, and transfer through a department picker that keeps a doctor out of radiology.
 * Setup steps are followed by a frame, so the UI they changed is in place before the next click.
 */
using System.Linq;
using GLib;
using Lopital;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CharacterPanelTests
{
    const string PANEL = "CharacterPanelController";

    // a new game with a day doctor at the emergency's office desk and a day nurse at its station,
    // and the staff table open
    static void HireStaffAndOpenTheTable()
    {
        Game.Start(3);
        // HireCharacter uses the shift and workspace already set on the manager, so each set has
        // to come before its call; each hire takes the first doctor or nurse of the first offer.
        Program.Run("set HiringManager.Instance.m_shift DAY");
        Program.Run("set HiringManager.Instance.m_workspace Hospital.Instance.m_departments[0].m_departmentPersistentData.m_objects[8]");
        Program.Run("call HiringManager.Instance.HireCharacter HiringManager.Instance.m_availableCharacters[0].Value.m_availableNormalDoctors[0]");
        Program.Run("set HiringManager.Instance.m_workspace Hospital.Instance.m_departments[0].m_departmentPersistentData.m_objects[10]");
        Program.Run("call HiringManager.Instance.HireCharacter HiringManager.Instance.m_availableCharacters[0].Value.m_availableNormalNurses[0]");
        // The frame after activating the table lets it fill its rows: row 0 is the doctor and row
        // 1 the nurse.
        Program.Run("call EmployeesTable.gameObject.SetActive True");
        Program.Run("frames 1");
    }

    // the character panel opened on the doctor from the staff table
    static Entity OpenTheDoctor()
    {
        HireStaffAndOpenTheTable();
        Program.Run("click TableController.m_rows[0]");
        Program.Run("frames 1");
        // Character is the entity the panel shows, read once the frame after the click has opened
        // it.
        return Panel().Character;
    }

    static CharacterPanelController Panel()
    {
        return MonoBehaviour.sm_live.OfType<CharacterPanelController>().Single();
    }

    [Fact]
    public void TableRowOpensThatEmployee()
    {
        HireStaffAndOpenTheTable();
        Program.Run("click TableController.m_rows[1]");
        Program.Run("frames 1");
        Entity nurse = Hospital.Instance.m_departments[0].m_departmentPersistentData.m_nurses[0].GetEntity();
        Assert.Same(nurse, Panel().Character);
        Assert.True(Panel().gameObject.activeInHierarchy);
        Assert.Equal(nurse.GetComponent<CharacterPersonalInfoComponent>().m_personalInfo.GetFullName(), Panel().GetComponentInChildren<PersonalInfoPanelController>().m_name.GetComponent<Text>().text);
    }

    [Fact]
    public void DismissFiresTheEmployee()
    {
        Entity doctor = OpenTheDoctor();
        Program.Run("click " + PANEL + ".m_buttonDismiss");
        Program.Run("frames 1");
        Assert.True(doctor.GetComponent<EmployeeComponent>().IsFired());
        // The panel's status text has changed by the frame after the click.
        Assert.Equal("Fired", Panel().m_status.GetComponent<Text>().text);
    }

    [Fact]
    public void SwitchShiftKeepsTheDeskForTheOtherShift()
    {
        Entity doctor = OpenTheDoctor();
        TileObject desk = doctor.GetComponent<EmployeeComponent>().m_state.m_workDesk.GetEntity();
        // No frame is run, because the switch takes effect during the click and moves the desk's
        // claim from the day slot to the night slot.
        Program.Run("click " + PANEL + ".m_buttonSwtichShift");
        Assert.Equal(Shift.NIGHT, doctor.GetComponent<EmployeeComponent>().m_state.m_shift);
        Assert.Same(doctor, desk.GetWorkspaceOwner(Shift.NIGHT));
        Assert.Null(desk.GetWorkspaceOwner(Shift.DAY));
    }

    [Fact]
    public void TransferGoesThroughThePickerButNotToRadiologyForADoctor()
    {
        Entity doctor = OpenTheDoctor();
        Program.Run("click " + PANEL + ".m_buttonAssignToDepartment");
        Program.Run("frames 1");
        // Button 2 is refused for a doctor, so the department stays the emergency and the picker
        // stays open; button 1 then moves him to the ICU, adds him to its doctors and closes the
        // picker.
        Program.Run("click SelectDepartmentFloatingController.m_buttons[2]");
        Assert.Equal("DPT_EMERGENCY", doctor.GetComponent<EmployeeComponent>().m_state.m_department.GetEntity().GetDepartmentType().DatabaseID);
        Assert.True(Panel().m_assignToDepartmentPanel.activeSelf);
        Program.Run("click SelectDepartmentFloatingController.m_buttons[1]");
        Department icu = Hospital.Instance.m_departments[1];
        Assert.Same(icu, doctor.GetComponent<EmployeeComponent>().m_state.m_department.GetEntity());
        Assert.Contains(doctor, icu.m_departmentPersistentData.m_doctors.Select(d => d.GetEntity()));
        Assert.False(Panel().m_assignToDepartmentPanel.activeSelf);
    }
}
