using GLib;
using Lopital;
using Xunit;

public class DepartmentTests
{
    private static Department Emergency()
    {
        return MapScriptInterface.Instance.GetDepartmentOfType(Database.Instance.GetEntry<GameDBDepartment>("DPT_EMERGENCY"));
    }

    [Fact]
    public void ClinicAcceptsOutpatientsOnceADoctorIsHiredToItsOffice()
    {
        Game.Start(3);
        DayTime.Instance.m_state.m_hours = 8f;
        Department emergency = Emergency();
        emergency.Validate();
        Assert.True(emergency.m_departmentPersistentData.m_departmentValidity.m_outpatientRooms);
        Assert.False(emergency.AcceptsOutpatients());

        TileObject officeDesk = MapScriptInterface.Instance.GetCenterObjectAt(new Vector2i(12, 2), 0);
        HiringManager.Instance.Reset();
        HiringManager.Instance.m_workspace = officeDesk;
        HiringManager.Instance.m_shift = Shift.DAY;
        HiringManager.Instance.HireCharacter(HiringManager.Instance.m_availableCharacters[emergency.GetDepartmentType()].m_availableNormalDoctors[0]);
        Program.Run("frames 40");
        emergency.Validate();
        Assert.Equal(1, emergency.m_departmentPersistentData.m_departmentValidity.m_outpatientDoctors);
        Assert.True(emergency.AcceptsOutpatients());
    }

    [Fact]
    public void ClosingADepartmentClosesItsRoomsAndReopeningOpensThem()
    {
        Game.Start(3);
        Department emergency = Emergency();
        emergency.SetClosed(true);
        Assert.True(emergency.IsClosed());
        Assert.All(emergency.m_departmentPersistentData.m_rooms, room => Assert.True(room.GetEntity().m_roomPersistentData.m_closed));
        emergency.SetClosed(false);
        Assert.False(emergency.IsClosed());
        Assert.All(emergency.m_departmentPersistentData.m_rooms, room => Assert.False(room.GetEntity().m_roomPersistentData.m_closed));
    }
}
