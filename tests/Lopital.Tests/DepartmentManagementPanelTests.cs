/*
 * Tests the emergency department's management panel on a new game, driven through the host's text
 * commands and frame steps. The panel's buttons write the certainty threshold, pick the chief
 * doctor through a character picker, close the department only after confirmation, and reopen it
 * with one click. Further tests open the dress code panel and staff table, start the panel with no
 * active department, check that other panels share one character panel, and watch the validity
 * icons change when staff arrive at work.
 */
using System.Linq;
using Lopital;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DepartmentManagementPanelTests
{
    const string PANEL = "DepartmentManagementLogisticsHybridController";

    // the emergency's management panel, opened on a new game
    static DepartmentManagementLogisticsHybridController Open()
    {
        // The panel is activated by command and returned only after one frame, so its update has
        // run once.
        Game.Start(3);
        Program.Run("call " + PANEL + ".gameObject.SetActive True");
        Program.Run("frames 1");
        return MonoBehaviour.sm_live.OfType<DepartmentManagementLogisticsHybridController>().First();
    }

    // a day doctor at the emergency's desk with that object index
    static void HireDoctor(int desk)
    {
        // The shift is set on the field directly and the workspace by command from the
        // department's object list; then the first doctor of the first offer is hired.
        HiringManager.Instance.m_shift = Shift.DAY;
        Program.Run("set HiringManager.Instance.m_workspace Hospital.Instance.m_departments[0].m_departmentPersistentData.m_objects[" + desk + "]");
        Program.Run("call HiringManager.Instance.HireCharacter HiringManager.Instance.m_availableCharacters[0].Value.m_availableNormalDoctors[0]");
    }

    static string Icon(GameObject validityIcon)
    {
        // Validity icons are compared by the name of the sprite their Image shows.
        return validityIcon.GetComponent<Image>().sprite.name;
    }

    [Fact]
    public void CertaintyButtonWritesTheThreshold()
    {
        DepartmentManagementLogisticsHybridController panel = Open();
        Program.Run("click " + PANEL + ".m_buttonCertaintyHigh");
        // High certainty writes a threshold of 100 to the active department and sets the label
        // during the click, with no frame run.
        Assert.Equal(100, Hospital.Instance.GetActiveDepartment().m_departmentPersistentData.m_thresholdOfCertainty);
        Assert.Equal("High certainty", panel.m_textCertainty.GetComponent<Text>().text);
    }

    [Fact]
    public void PanelStartsBeforeAnyDepartmentIsSelected()
    {
        Game.Start(3);
        // With no active department a direct Update must not throw; once department 0 is selected,
        // a frame fills the label with the new game's medium certainty.
        Hospital.Instance.m_activeDepartment = default;
        Program.Run("call " + PANEL + ".gameObject.SetActive True");
        DepartmentManagementLogisticsHybridController panel = MonoBehaviour.sm_live.OfType<DepartmentManagementLogisticsHybridController>().First();
        Assert.Null(Record.Exception(() => panel.Update()));
        Hospital.Instance.SelectDepartment(0);
        Program.Run("frames 1");
        Assert.Equal("Medium certainty", panel.m_textCertainty.GetComponent<Text>().text);
    }

    [Fact]
    public void ChiefDoctorIsChosenThroughThePicker()
    {
        DepartmentManagementLogisticsHybridController panel = Open();
        HireDoctor(8);
        // Doctors are hired at desks 8 and 12, and a frame lets the chief doctor segment show
        // them; its first child opens the picker, whose row 1 is the second hired doctor.
        HireDoctor(12);
        Program.Run("frames 1");
        Program.Run("click " + PANEL + ".m_chiefDoctorSegmentStatic.transform[0]");
        Program.Run("frames 1");
        Program.Run("click SelectCharacterFloatingController.m_rows[1]");
        Department emergency = Hospital.Instance.GetActiveDepartment();
        Assert.Equal(emergency.m_departmentPersistentData.m_doctors[1], emergency.m_departmentPersistentData.m_chiefDoctor);
        Assert.False(panel.m_selectChiefDoctorPanel.activeSelf);
    }

    [Fact]
    public void ClosingNeedsConfirmingAndReopeningSpawnsTodaysPatients()
    {
        DepartmentManagementLogisticsHybridController panel = Open();
        Assert.False(panel.m_confirmCloseDepartmentPanel.activeSelf);
        // The first insurer is contracted so that it generates outpatients; while the department
        // is closed it has none, and reopening brings them back at once.
        InsuranceCompany company = InsuranceManager.Instance.m_state.m_insuranceCompanies[0];
        company.m_isContracted = true;
        // The first click only opens the confirmation panel, and the department closes on its
        // confirm button; a second click on the same button reopens it without asking.
        Program.Run("click " + PANEL + ".m_closeDepartmentButton");
        Assert.False(Hospital.Instance.GetActiveDepartment().IsClosed());
        Assert.True(MonoBehaviour.sm_live.OfType<ConfirmCloseDepartmentPanelController>().Single().gameObject.activeSelf);
        Program.Run("frames 1");
        Program.Run("click ConfirmCloseDepartmentPanelController.m_confirmButton");
        Assert.True(Hospital.Instance.GetActiveDepartment().IsClosed());
        Assert.False(panel.m_confirmCloseDepartmentPanel.activeSelf);
        Assert.Equal(0, company.DEBUG_CountGeneratedOutpatients());
        Program.Run("click " + PANEL + ".m_closeDepartmentButton");
        Assert.False(Hospital.Instance.GetActiveDepartment().IsClosed());
        Assert.True(company.DEBUG_CountGeneratedOutpatients() > 0);
    }

    [Fact]
    public void DressCodeButtonOpensTheScenesDressCodePanel()
    {
        DepartmentManagementLogisticsHybridController panel = Open();
        DressCodePanelController dressCode = MonoBehaviour.sm_live.OfType<DressCodePanelController>().Single();
        Assert.False(dressCode.gameObject.activeSelf);
        Program.Run("click " + PANEL + ".m_dressCodeButton");
        Assert.True(dressCode.gameObject.activeSelf);
    }

    [Fact]
    public void OtherPanelsReachTheOneManagementPanelStaffTableAndCharacterPanel()
    {
        DepartmentManagementLogisticsHybridController panel = Open();
        // The map editor UI's logistics panel reference points at this same panel object.
        Assert.Same(panel.gameObject, MapEditorUIController.Instance.m_logisticsPanel);
        Program.Run("click " + PANEL + ".m_buttonTableStaff");
        EmployeesTable table = MonoBehaviour.sm_live.OfType<EmployeesTable>().Single();
        Assert.True(table.gameObject.activeSelf);
        // Opening the staff table still leaves exactly one management panel alive.
        Assert.Single(MonoBehaviour.sm_live.OfType<DepartmentManagementLogisticsHybridController>());
        // the filter writes the table's heading, ahead of the header row
        Program.Run("click EmployeesTable.m_buttonDoctors");
        Assert.Equal(new[] { "Doctors", "Name" }, table.gameObject.GetComponentsInChildren<Text>(false).Take(2).Select(text => text.text));
        // One character panel object is shared by the staff table, the patients table and the
        // logistics UI.
        GameObject characterPanel = MonoBehaviour.sm_live.OfType<CharacterPanelController>().Single().gameObject;
        Assert.Same(characterPanel, table.m_characterPanelController);
        Assert.Same(characterPanel, MonoBehaviour.sm_live.OfType<PatientsTable>().Single().m_characterPanelController);
        Assert.Same(characterPanel, MonoBehaviour.sm_live.OfType<LogisticsUIController>().Single().m_characterPanel);
    }

    [Fact]
    public void ValidityIconsFollowTheDepartmentsStaff()
    {
        DepartmentManagementLogisticsHybridController panel = Open();
        Assert.Equal("170", Icon(panel.m_validityIconClinicStaff));
        HireDoctor(8);
        // the doctor takes his office when his shift starts at 7:00
        DayTime.Instance.m_state.m_hours = 6.999f;
        // The clock is set just before 7:00 and seventy frames carry it past that hour; only the
        // clinic staff icon changes, while the hospitalization staff icon stays as it was.
        Program.Run("frames 70");
        Assert.Equal("169", Icon(panel.m_validityIconClinicStaff));
        Assert.Equal("170", Icon(panel.m_validityIconHospitalizationStaff));
    }
}
