/*
 * Drives department panels with Program.Run console commands (call, click, hover, frames), then
 * reads their Text and Image components and the hospital's department state to check what each
 * panel shows. Each test starts a fresh game through Game.Start, so nothing carries over from
 * earlier tests. A panel is opened by activating its game object and letting one frame run, so it
 * can fill its widgets before they are read. Statistics and closing are changed on the Department
 * objects directly, and a frame is run before the panel is checked again.
 */
using System.Linq;
using GLib;
using Lopital;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DepartmentPanelTests
{
    /// <summary>
    /// Activates the panel named by T's type name, runs one frame so the panel can fill its
    /// widgets, then returns the first live instance of T. The console command looks the panel up
    /// by type name, so T must be a type the interpreter can find in the scene.
    /// </summary>
    static T Open<T>() where T : MonoBehaviour
    {
        Program.Run("call " + typeof(T).Name + ".gameObject.SetActive True");
        Program.Run("frames 1");
        return MonoBehaviour.sm_live.OfType<T>().First();
    }

    [Fact]
    public void TableRowClickSelectsThatDepartment()
    {
        Game.Start(3);
        Open<DepartmentTable>();
        // Row 3 must select m_departments[3], so the table's rows must stay in the same order as
        // the hospital's department list.
        Program.Run("click TableController.m_rows[3]");
        Assert.Same(Hospital.Instance.m_departments[3], Hospital.Instance.GetActiveDepartment());
    }

    [Fact]
    public void StatisticsShowTheChosenDayAndStayBetweenDayOneAndToday()
    {
        Game.Start(3);
        // Day one's figures are written into its live record before the clock rolls over, so the
        // panel can show them later as a past day.
        DailyStatistics dayOne = Hospital.Instance.GetActiveDepartment().m_departmentPersistentData.m_todaysStatistics;
        dayOne.m_clinicTreated = 4;
        dayOne.m_averageTimeToSeeSpecialist = 1.5f;
        // At 23.99 h, the 40 frames below (1/30 s each, the step Game.Start sets) carry the clock
        // into day two, which the panel then shows as Today.
        DayTime.Instance.m_state.m_hours = 23.99f;
        Program.Run("frames 40");
        HospitalManagementDepartmentStatisticsController panel = Open<HospitalManagementDepartmentStatisticsController>();
        Assert.Equal("Today", panel.m_todayYesterdayText.GetComponent<Text>().text);
        Program.Run("click HospitalManagementDepartmentStatisticsController.m_buttonPreviousDay");
        Program.Run("frames 1");
        Assert.Contains("Treated: 4\n", panel.m_textClinic.GetComponent<Text>().text);
        // 1.5 hours must be shown as hours and minutes, 01:30, not as a decimal.
        Assert.Contains("Time to see a specialist: 01:30\n", panel.m_textClinic.GetComponent<Text>().text);
        Program.Run("click HospitalManagementDepartmentStatisticsController.m_buttonPreviousDay");
        // A second click back from day one leaves m_day at 1, so the panel does not go before the
        // first day.
        Assert.Equal(1, panel.m_day);
        Program.Run("click HospitalManagementDepartmentStatisticsController.m_buttonNextDay");
        Program.Run("click HospitalManagementDepartmentStatisticsController.m_buttonNextDay");
        Program.Run("frames 1");
        // Two clicks forward from day 1 end on day 2, the current day, with its own zero treated
        // count.
        Assert.Equal(2, panel.m_day);
        Assert.Contains("Treated: 0\n", panel.m_textClinic.GetComponent<Text>().text);
        Assert.Equal("Today", panel.m_todayYesterdayText.GetComponent<Text>().text);
    }

    [Fact]
    public void DressCodeHeaderNamesTheActiveDepartmentAndCloses()
    {
        Game.Start(3);
        // Department index 2 is selected before the panel opens, so the header must come from the
        // active department and not from the first one.
        Hospital.Instance.SelectDepartment(2);
        DressCodePanelController panel = Open<DressCodePanelController>();
        Assert.Equal("Radiology", panel.m_textDepartmentName.GetComponent<Text>().text);
        Assert.Equal("31", panel.m_departmentIcon.GetComponent<Image>().sprite.name);
        Program.Run("click DressCodePanelController.m_closeButton");
        // The close button deactivates the panel's own game object.
        Assert.False(panel.gameObject.activeSelf);
    }

    [Fact]
    public void PrestigeTooltipShowsTheDepartmentsRowAndTheNoneIconOnceClosed()
    {
        Game.Start(3);
        Open<HospitalManagementDepartmentStatisticsController>();
        Program.Run("hover HospitalManagementDepartmentStatisticsController.m_departmentTooltip");
        // Twenty frames give the hover tooltip time to appear. The row checked is the last
        // PrestigeNameGaugeController created.
        Program.Run("frames 20");
        PrestigeNameGaugeController row = MonoBehaviour.sm_live.OfType<PrestigeNameGaugeController>().Last();
        Department department = Hospital.Instance.GetActiveDepartment();
        Assert.Equal("Emergency", row.m_textName.GetComponent<Text>().text);
        // The gauge holds reputation as an integer percent, truncated by the cast; a reputation of
        // 0.375 would give 37.
        Assert.Equal((int)(100 * department.m_departmentPersistentData.m_todaysStatistics.m_reputation), row.m_prestigeGauge.GetComponent<GaugeIconsController>().m_value);
        Assert.False(row.m_iconNone.activeSelf);
        department.SetClosed(true);
        // After one frame, the closed department's row hides its gauge and shows the none icon.
        Program.Run("frames 1");
        Assert.True(row.m_iconNone.activeSelf);
        Assert.False(row.m_prestigeGauge.activeSelf);
    }

    [Fact]
    public void TodaysProfitAndReputationFollowTheDay()
    {
        Game.Start(3);
        Department department = Hospital.Instance.GetActiveDepartment();
        DailyStatistics today = department.m_departmentPersistentData.m_todaysStatistics;
        // Pay books 500 of insurance clinic income and wages are set to 200. After 31 frames the
        // running profit is 300, that is 500 − 200.
        department.Pay(500, PaymentCategory.INSURANCE_CLINIC, null);
        today.m_wagesClinic = 200;
        today.m_treatedPatients = 3;
        today.m_untreatedPatients = 1;
        Program.Run("frames 31");
        Assert.Equal(300, today.m_runningProfit);
        Assert.Equal(0f, today.m_averageSatisfactionStaff);
        Assert.Equal(0.375f, today.m_reputation);
    }

    [Fact]
    public void PatientMovedToAnotherDepartmentCountsAsSentThere()
    {
        Game.Start(3);
        Department emergency = Hospital.Instance.m_departments[0];
        Entity patient = new Entity("Patient", (uint)LopitalTypes.CharacterPatient);
        BehaviorPatient behavior = new BehaviorPatient(patient);
        patient.AddComponent(behavior);
        // The first call puts the patient in emergency and the second repeats the same department;
        // neither counts as sent elsewhere.
        behavior.ChangeDepartment(emergency, false);
        behavior.ChangeDepartment(emergency, false);
        Assert.Equal(0, emergency.m_departmentPersistentData.m_todaysStatistics.m_sentToOtherDepartment);
        // Only a real move, from emergency to department 1, adds one to the count of the
        // department the patient leaves.
        behavior.ChangeDepartment(Hospital.Instance.m_departments[1], false);
        Assert.Equal(1, emergency.m_departmentPersistentData.m_todaysStatistics.m_sentToOtherDepartment);
    }
}
