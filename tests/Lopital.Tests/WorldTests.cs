using System.Linq;
using GLib;
using Lopital;
using UnityEngine;
using Xunit;

public class WorldTests
{
    [Fact]
    public void NewGamePaysShiftWagesAndRollsTheDayOver()
    {
        Game.Start(2);
        Assert.Equal(Database.Instance.GetEntries<GameDBDepartment>().Count(), Hospital.Instance.m_departments.Count);
        Department emergency = MapScriptInterface.Instance.GetDepartmentOfType(Database.Instance.GetEntry<GameDBDepartment>("DPT_EMERGENCY"));
        Assert.True(emergency.m_departmentPersistentData.m_departmentValidity.m_outpatientRooms);
        Entity doctor = new Entity("Doctor", (uint)LopitalTypes.CharacterDoctor);
        EmployeeComponent employee = new EmployeeComponent(doctor);
        employee.m_state.m_shift = Shift.DAY;
        employee.m_state.m_salary = 300;
        doctor.AddComponent(employee);
        doctor.AddComponent(new BehaviorDoctor(doctor));
        doctor.AddComponent(new MoodComponent(doctor));
        emergency.AddCharacter(doctor);
        float deltaTime = Time.deltaTime;
        Time.deltaTime = DayTime.Instance.IngameTimeHoursToRealTimeSeconds(1f);
        try
        {
            Program.Run("frames 19");
        }
        finally
        {
            Time.deltaTime = deltaTime;
        }
        Assert.Equal(2, DayTime.Instance.GetDay());
        Assert.Equal(100000 - 300, Hospital.Instance.m_state.m_budget.m_currentBalance);
        Assert.Equal(-300, emergency.m_departmentPersistentData.m_statistics[0].m_profit);
        Assert.Single(Hospital.Instance.m_state.m_statisticsHistory);
        Assert.Equal(2, emergency.m_departmentPersistentData.m_todaysStatistics.m_day);
        Assert.Same(emergency.m_departmentPersistentData.m_statistics[0], emergency.GetStatistics(1));
        Assert.Null(emergency.GetStatistics(2));
    }

    [Fact]
    public void HospitalTreatedPercentageCountsTheDepartmentsPatients()
    {
        Game.Start(2);
        Hospital.Instance.m_departments[0].m_departmentPersistentData.m_todaysStatistics.m_treatedPatients = 2;
        Hospital.Instance.m_departments[1].m_departmentPersistentData.m_todaysStatistics.m_treatedPatients = 1;
        Hospital.Instance.m_departments[1].m_departmentPersistentData.m_todaysStatistics.m_deadPatients = 1;
        Hospital.Instance.UpdateCurrentStatistics();
        Assert.Equal(75, Hospital.Instance.m_state.m_dailyStatistics.m_treatedPercentage);
    }

    [Fact]
    public void OnlyTheFirstQueuedCharacterHasItsTurn()
    {
        Game.Start(2);
        Room waitingRoom = MapScriptInterface.Instance.GetRoomAt(new Vector2i(6, 2), 0);
        Entity first = new Entity("First");
        Entity second = new Entity("Second");
        waitingRoom.EnqueueCharacter(first);
        waitingRoom.EnqueueCharacter(second);
        Assert.False(waitingRoom.IsCharactersTurn(second));
        waitingRoom.DequeueCharacter(first);
        Assert.True(waitingRoom.IsCharactersTurn(second));
    }
}
