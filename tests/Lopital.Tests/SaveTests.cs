/*
 * Saves and loads games through InGameMenuController and the save/load panel, pressing buttons by
 * invoking their onClick listeners. Snapshot serializes GameSave.Create() to XML, so a loaded game
 * can be compared text for text with the one that was saved. PlayAnHour provides a game with a
 * patient in the middle of a visit. The other tests cover loading from the title screen, staff
 * pointers to entities that no longer exist, sorting and deleting the list, and a file that is not
 * a save. Tests also edit files directly in the directory returned by
 * GetDirectory(DialogType.Load).
 */
using System.IO;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using GLib;
using Lopital;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Mode = SaveLoadPanelController.SaveLoadPanelMode;

public class SaveTests
{
    private static SaveLoadPanelController OpenPanel(Mode mode)
    {
        // Opening the dialog makes it InGameMenuController's active dialog panel, from which the
        // panel component is read.
        InGameMenuController.Instance.OpenSaveLoadPanel(mode);
        return InGameMenuController.Instance.m_activeDialogPanel.GetComponent<SaveLoadPanelController>();
    }

    private static void Click(GameObject button)
    {
        // Invokes the button's listeners directly, the same ones a click would run, without going
        // through UI events.
        button.GetComponent<Button>().onClick.Invoke();
    }

    /// <summary>
    /// The running game as it would be saved; an empty element is dropped, since a list that was
    /// null comes back empty.
    /// </summary>
    private static string Snapshot()
    {
        StringWriter writer = new StringWriter();
        new XmlSerializer(typeof(GameSave)).Serialize(writer, GameSave.Create());
        // Removes empty self-closing elements, both raw and escaped, together with the whitespace
        // before them. For example, a newline and "<m_list />" become nothing.
        return Regex.Replace(writer.ToString(), "\\s*(&lt;\\w+ /&gt;|<\\w+ />)", "");
    }

    /// <summary>
    /// A new game at 8 in the morning with a doctor hired for the emergency's office and a
    /// patient with the flu coming at half past, played for an hour: the patient waits to be
    /// called by the doctor.
    /// </summary>
    private static void PlayAnHour()
    {
        Game.Start(2);
        DayTime.Instance.m_state.m_hours = 8f;
        // The hiring pool is indexed by this first department's type.
        Department emergency = Hospital.Instance.m_departments[0];
        HiringManager.Instance.Reset();
        HiringManager.Instance.m_workspace = Hospital.Instance.m_floors[0].m_tileObjects[12, 2].m_centerObject;
        HiringManager.Instance.m_shift = Shift.DAY;
        HiringManager.Instance.HireCharacter(HiringManager.Instance.m_availableCharacters[emergency.GetDepartmentType()].m_availableNormalDoctors[0]);
        emergency.Validate();
        Entity patient = LopitalEntityFactory.CreateCharacterPatient(Hospital.Instance.GetGroundFloor(), MapScriptInterface.Instance.GetRandomSpawnPosition(),
            Database.Instance.GetEntry<GameDBMedicalCondition>("DIAG_FLU"), PatientMobility.MOBILE, null);
        // A visit time of 8.5 makes the patient come half an hour after the start.
        patient.GetComponent<BehaviorPatient>().m_state.m_fVisitTime = 8.5f;
        Hospital.Instance.GetGroundFloor().AddCharacter(patient);
        // Frame count is the real seconds of one in-game hour divided by the frame step. If an
        // hour took 60 seconds at a 0.02 step, that would be 3000 frames.
        Program.Run("frames " + (int)(DayTime.Instance.IngameTimeHoursToRealTimeSeconds(1f) / Time.deltaTime));
    }

    [Fact]
    public void SavedGameIsListedWithItsDayAndBalanceAndLoadsBackAsItWas()
    {
        PlayAnHour();
        // A plain GlobalScript is registered so the save holds one. The list is cleared after
        // loading so the script does not stay in the shared list.
        GlobalEventManager.Instance.m_globalScripts.Add(new GlobalScript());
        InGameMenuController.SaveGame("ward");
        string saved = Snapshot();
        // Time and balance are read right after saving, to compare with the save information the
        // panel shows.
        string time = "Day 1, " + DayTime.GetDayTimeHMS(DayTime.Instance.GetDayTimeHours()).ToStringHHMM();
        int balance = Hospital.Instance.m_state.m_budget.m_currentBalance;
        // Playing 300 more frames changes the running game, so matching snapshots after loading
        // show that the load restored the saved state.
        Program.Run("frames 300");

        SaveLoadPanelController panel = OpenPanel(Mode.LOAD);
        // The load panel shows the save file name with .zip appended.
        Assert.Equal("ward.zip", panel.m_limitedTextField.GetComponent<InputField>().text);
        Assert.Equal(time, panel.m_saveInfoTextTime.GetComponent<Text>().text);
        Assert.Equal("Balance: $" + balance, panel.m_saveInfoTextBudget.GetComponent<Text>().text);
        Click(panel.m_buttonConfirm);
        // Confirming closes the dialog, so no dialog panel remains active.
        Assert.Null(InGameMenuController.Instance.m_activeDialogPanel);
        Assert.Equal(saved, Snapshot());
        GlobalEventManager.Instance.m_globalScripts.Clear();

        // The patient the doctor was about to call is seen and treated in the loaded game.
        Program.Run("frames 900");
        BehaviorPatient patient = Hospital.Instance.m_characters.Find(c => c.Name == "Patient").GetComponent<BehaviorPatient>();
        Assert.Contains(patient.m_state.m_patientState, new[] { PatientState.Leaving, PatientState.Left });
        Assert.False(patient.m_state.m_untreated);
    }

    [Fact]
    public void LoadChosenOnTheTitleScreenStartsTheGameSceneWithTheSave()
    {
        PlayAnHour();
        InGameMenuController.SaveGame("title");
        string saved = Snapshot();
        Hospital before = Hospital.Instance;

        // Loading from the title screen creates a new Hospital instance within one frame and
        // leaves no load request pending.
        Click(OpenPanel(Mode.LOAD_TITLE_SCREEN).m_buttonConfirm);
        Program.Run("frames 1");
        Assert.NotSame(before, Hospital.Instance);
        Assert.False(StreamingAssetManager.GetInstance().m_loadRequested);
        Assert.Equal(saved, Snapshot());
    }

    [Fact]
    public void SavedStaffPointersWhoseCharactersAreGoneAreDroppedAfterLoading()
    {
        Game.Start(2);
        Department lab = Hospital.Instance.m_departments[3];
        // IDs 999999 and 999998 point to no entity. After saving, loading and 40 frames, both
        // lists are empty.
        lab.m_departmentPersistentData.m_labSpecialists.Add(new EntityIDPointer<Entity> { m_entityID = 999999 });
        lab.m_departmentPersistentData.m_civilianEmployees.Add(new EntityIDPointer<Entity> { m_entityID = 999998 });
        InGameMenuController.SaveGame("gone");
        Click(OpenPanel(Mode.LOAD).m_buttonConfirm);
        Program.Run("frames 40");
        Assert.Empty(Hospital.Instance.m_departments[3].m_departmentPersistentData.m_labSpecialists);
        Assert.Empty(Hospital.Instance.m_departments[3].m_departmentPersistentData.m_civilianEmployees);
    }

    [Fact]
    public void SavesSortByNameOrNewestFirstAndTheChosenOneIsDeleted()
    {
        Game.Start(2);
        InGameMenuController.SaveGame("a");
        InGameMenuController.SaveGame("b");
        string directory = InGameMenuController.GetDirectory(DialogType.Load);
        // a.zip is dated an hour back, so b is newer. The list starts sorted by name with a first,
        // and sorting by time puts b first.
        File.SetLastWriteTimeUtc(Path.Combine(directory, "a.zip"), System.DateTime.UtcNow.AddHours(-1));
        SaveLoadPanelController panel = OpenPanel(Mode.LOAD);
        FileList list = panel.GetComponentInChildren<FileList>();
        Assert.Equal("a", list.m_buttons[0].GetComponentInChildren<Text>().text);

        Click(panel.m_buttonSortTime);
        Assert.Equal("b", list.m_buttons[0].GetComponentInChildren<Text>().text);
        // Deleting and confirming removes b.zip from disk and leaves a as the only entry.
        Click(panel.m_buttonDelete);
        Click(panel.m_panelDeleteButtonConfirm);
        Assert.False(File.Exists(Path.Combine(directory, "b.zip")));
        Assert.Equal("a", Assert.Single(list.m_buttons).GetComponentInChildren<Text>().text);
    }

    [Fact]
    public void FileThatIsNotASaveIsReportedAndTheGameGoesOn()
    {
        Game.Start(2);
        InGameMenuController.SaveGame("good");
        // junk.zip is plain text. CheckSave rejects it, the add-on info shows
        // CAN_NOT_BE_LOADED_MODS, and the running hospital is unchanged.
        File.WriteAllText(Path.Combine(InGameMenuController.GetDirectory(DialogType.Load), "junk.zip"), "not a zip");
        Hospital hospital = Hospital.Instance;
        SaveLoadPanelController panel = OpenPanel(Mode.LOAD);

        Assert.False(panel.CheckSave("junk.zip"));
        Assert.Equal(StringTable.GetInstance().GetLocalizedText("CAN_NOT_BE_LOADED_MODS"), panel.m_saveInfoTextAddons.GetComponent<Text>().text);
        Assert.Same(hospital, Hospital.Instance);
    }
}
