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

public class ArchiveTests
{
    [Fact]
    public void ADismissedPatientIsArchivedAndLoadsBackFromTheSave()
    {
        Game.Start(3);
        Entity patient = LopitalEntityFactory.CreateCharacterPatient(Hospital.Instance.GetGroundFloor(), MapScriptInterface.Instance.GetRandomSpawnPosition(),
            Database.Instance.GetEntry<GameDBMedicalCondition>("DIAG_FLU"), PatientMobility.MOBILE, null);
        Hospital.Instance.DismissCharacter(patient, false);
        Assert.Single(ArchivedPatientManager.Instance.m_archivedPatients);

        System.IO.StringWriter writer = new System.IO.StringWriter();
        new System.Xml.Serialization.XmlSerializer(typeof(EntityListSave)).Serialize(writer, ArchivedPatientManager.Instance.CreateEntityListSave());
        EntityListSave save = (EntityListSave)new System.Xml.Serialization.XmlSerializer(typeof(EntityListSave)).Deserialize(new System.IO.StringReader(writer.ToString()));
        ArchivedPatientManager.Instance.Load(save, Hospital.Instance.GetGroundFloor());

        Entity archived = Assert.Single(ArchivedPatientManager.Instance.m_archivedPatients);
        Assert.Equal(patient.GetComponent<CharacterPersonalInfoComponent>().m_personalInfo.GetFullName(), archived.GetComponent<CharacterPersonalInfoComponent>().m_personalInfo.GetFullName());
        Assert.Equal("DIAG_FLU", archived.GetComponent<BehaviorPatient>().m_state.m_medicalCondition.m_gameDBMedicalCondition.Entry.DatabaseID);
    }
}
