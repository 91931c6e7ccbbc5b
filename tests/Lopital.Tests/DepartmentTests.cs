/*
 * Checks department rules on fresh games. A department accepts outpatients only once it has both
 * rooms and a hired doctor. Closing a department closes its rooms and reopening opens them. A lab
 * counts its night technologist once staff are at the desk. A dismissed patient is archived and
 * survives an XML round trip of the archive save. Staff are placed through HiringManager: its
 * workspace and shift are set before each HireCharacter, then frames run so the hired characters
 * can reach their desks before the department is validated and checked.
 */
using GLib;
using Lopital;
using Xunit;

public class DepartmentTests
{
    private static Department Emergency()
    {
        // Finds the emergency through its database entry instead of a list index.
        return MapScriptInterface.Instance.GetDepartmentOfType(Database.Instance.GetEntry<GameDBDepartment>("DPT_EMERGENCY"));
    }

    [Fact]
    public void ClinicAcceptsOutpatientsOnceADoctorIsHiredToItsOffice()
    {
        Game.Start(3);
        // 8:00 is within the day shift, which starts at 7:00 according to the lab test below, so
        // the day-shift doctor hired here is on duty.
        DayTime.Instance.m_state.m_hours = 8f;
        Department emergency = Emergency();
        emergency.Validate();
        Assert.True(emergency.m_departmentPersistentData.m_departmentValidity.m_outpatientRooms);
        // Valid outpatient rooms alone are not enough; the department still refuses outpatients
        // until a doctor is counted.
        Assert.False(emergency.AcceptsOutpatients());

        TileObject officeDesk = MapScriptInterface.Instance.GetCenterObjectAt(new Vector2i(12, 2), 0);
        // Reset clears earlier hiring state. The workspace and shift set next decide where and
        // when the hired doctor works.
        HiringManager.Instance.Reset();
        HiringManager.Instance.m_workspace = officeDesk;
        HiringManager.Instance.m_shift = Shift.DAY;
        HiringManager.Instance.HireCharacter(HiringManager.Instance.m_availableCharacters[emergency.GetDepartmentType()].m_availableNormalDoctors[0]);
        // Forty frames give the doctor time to get to the office. Validating again then counts
        // exactly one outpatient doctor.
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
        // Closing marks every room's persistent data as closed, and reopening clears the flag on
        // all of them.
        Assert.All(emergency.m_departmentPersistentData.m_rooms, room => Assert.True(room.GetEntity().m_roomPersistentData.m_closed));
        emergency.SetClosed(false);
        Assert.False(emergency.IsClosed());
        Assert.All(emergency.m_departmentPersistentData.m_rooms, room => Assert.False(room.GetEntity().m_roomPersistentData.m_closed));
    }

    [Fact]
    public void LabWithNightTechnologistsHasAWorkingNightClinic()
    {
        Game.Start(3);
        Department lab = Hospital.Instance.m_departments[3];
        Floor floor = Hospital.Instance.GetGroundFloor();
        // A 4×4 stat-lab room at (20, 6) is registered with both the floor and the lab. A PC desk
        // and chair are placed inside it to give technologists a workspace.
        RoomPersistentData roomState = new RoomPersistentData { m_roomType = Database.Instance.GetEntry<GameDBRoomType>("ROOM_TYPE_STAT_LAB"), m_department = lab, m_position = new Vector2i(20, 6), m_size = new Vector2i(4, 4) };
        Room room = new Room(roomState);
        floor.AddRoom(room);
        lab.AddRoom(room);
        TileObject desk = MapEditorController.CreateObject(Database.Instance.GetEntry<GameDBObject>("OBJ_DESK_PC"), new Vector2i(21, 7), Direction.NE, floor, lab);
        MapEditorController.CreateObject(Database.Instance.GetEntry<GameDBObject>("OBJ_OFFICE_CHAIR"), new Vector2i(21, 8), Direction.NE, floor, lab);

        Hospital.Instance.m_activeDepartment = lab;
        HiringManager.Instance.m_workspace = desk;
        // The same desk gets one technologist per shift, because a workspace has a separate owner
        // for each shift.
        foreach (Shift shift in new[] { Shift.DAY, Shift.NIGHT })
        {
            HiringManager.Instance.m_shift = shift;
            HiringManager.Instance.HireCharacter(HiringManager.Instance.m_availableCharacters[lab.GetDepartmentType()].m_availableTechnologists[0]);
        }
        // the night technologist takes the desk now, before 7:00, and the day one at 7:00
        Program.Run("frames 40");
        DayTime.Instance.m_state.m_hours = 6.999f;
        Program.Run("frames 70");
        // After crossing 7:00, the department still counts one night technologist, and that is
        // enough for a working night clinic.
        Assert.Equal(1, lab.m_departmentPersistentData.m_departmentValidity.m_technologistCountNight);
        Assert.True(lab.HasWorkingNightClinic());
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
        // Dismissing a patient with false puts exactly one entry in the archive.
        Hospital.Instance.DismissCharacter(patient, false);
        Assert.Single(ArchivedPatientManager.Instance.m_archivedPatients);

        System.IO.StringWriter writer = new System.IO.StringWriter();
        // The archive's save list is written to a string with XmlSerializer and read back, as a
        // saved game would be.
        new System.Xml.Serialization.XmlSerializer(typeof(EntityListSave)).Serialize(writer, ArchivedPatientManager.Instance.CreateEntityListSave());
        EntityListSave save = (EntityListSave)new System.Xml.Serialization.XmlSerializer(typeof(EntityListSave)).Deserialize(new System.IO.StringReader(writer.ToString()));
        ArchivedPatientManager.Instance.Load(save, Hospital.Instance.GetGroundFloor());

        // After Load there is still only one entry, so Load does not add a copy beside the patient
        // already archived. Its name and diagnosis ID match the original patient.
        Entity archived = Assert.Single(ArchivedPatientManager.Instance.m_archivedPatients);
        Assert.Equal(patient.GetComponent<CharacterPersonalInfoComponent>().m_personalInfo.GetFullName(), archived.GetComponent<CharacterPersonalInfoComponent>().m_personalInfo.GetFullName());
        Assert.Equal("DIAG_FLU", archived.GetComponent<BehaviorPatient>().m_state.m_medicalCondition.m_gameDBMedicalCondition.Entry.DatabaseID);
    }
}
