/*
 * Checks hospital-wide bookkeeping: daily wages and the day rollover, the treated percentage
 * summed over departments, hospital day figures that match the department's own, and turns in a
 * waiting-room queue. The first test makes a bare day-shift doctor with a fixed salary. It runs
 * frames one in-game hour long and restores the previous frame time afterwards.
 */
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
        // Each frame now lasts one in-game hour, so 19 frames move the clock 19 hours, enough to
        // reach day 2.
        Time.deltaTime = DayTime.Instance.IngameTimeHoursToRealTimeSeconds(1f);
        try
        {
            Program.Run("frames 19");
        }
        finally
        {
            // Restored in finally so a failing frame does not leave hour-long frames behind.
            Time.deltaTime = deltaTime;
        }
        Assert.Equal(2, DayTime.Instance.GetDay());
        // The budget starts at 100000, and one day's wage of 300 is paid.
        Assert.Equal(100000 - 300, Hospital.Instance.m_state.m_budget.m_currentBalance);
        // The finished day is stored at index 0, and its profit is the negative wage.
        Assert.Equal(-300, emergency.m_departmentPersistentData.m_statistics[0].m_profit);
        Assert.Single(Hospital.Instance.m_state.m_statisticsHistory);
        // Today's statistics are for day 2; GetStatistics(1) returns the stored day 1, and there
        // is nothing stored for day 2 yet.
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
        // Worked figures: 2 + 1 treated out of 4 handled, counting the 1 dead patient, gives 75
        // percent.
        Assert.Equal(75, Hospital.Instance.m_state.m_dailyStatistics.m_treatedPercentage);
    }

    [Fact]
    public void HospitalDayFiguresAreTheDepartmentsFigures()
    {
        Game.Start();
        Department emergency = Hospital.Instance.m_departments[0];
        AvailableCharacters available = HiringManager.Instance.m_availableCharacters[emergency.GetDepartmentType()];
        HiringManager.Instance.m_shift = Shift.DAY;
        HiringManager.Instance.m_workspace = emergency.m_departmentPersistentData.m_objects[8].GetEntity();
        HiringManager.Instance.HireCharacter(available.m_availableNormalDoctors[0]);
        HiringManager.Instance.m_workspace = emergency.m_departmentPersistentData.m_objects[0].GetEntity();
        HiringManager.Instance.HireCharacter(available.m_availableReceptionists[0]);
        // The asserts read index 1 of both histories, so the frames must close at least two days.
        Program.Run("frames 38000");
        DailyStatistics hospital = Hospital.Instance.m_state.m_statisticsHistory[1];
        DailyStatistics department = emergency.m_departmentPersistentData.m_statistics[1];
        Assert.True(hospital.m_reputation > 0f);
        // Tuples compare the five figures in one assert.
        Assert.Equal((department.m_reputation, department.m_incomeClinic, department.m_incomeHospitalization, department.m_wagesClinic, department.m_profit),
            (hospital.m_reputation, hospital.m_incomeClinic, hospital.m_incomeHospitalization, hospital.m_wagesClinic, hospital.m_profit));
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
        // Only the head of the queue has its turn; dequeuing the first character moves the second
        // up.
        Assert.False(waitingRoom.IsCharactersTurn(second));
        waitingRoom.DequeueCharacter(first);
        Assert.True(waitingRoom.IsCharactersTurn(second));
    }
}
