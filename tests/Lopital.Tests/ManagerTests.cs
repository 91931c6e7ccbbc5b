/*
 * Exercises the hiring, firing, global event and ambulance managers through their singletons,
 * after Game.Start has set up a game. The surgeon test takes a candidate from the emergency
 * department's pool through a reroll and then through HireCharacter. That call reads m_workspace,
 * m_shift and the hospital's active department, so all three are set first. The nurse test shows
 * that with no workspace the hire is held in HiredCharacter instead of being placed. The event
 * test adds a recording script to the shared script list, fires one event and removes the script
 * again before asserting.
 */
using System.Collections.Generic;
using GLib;
using Lopital;
using Xunit;

public class ManagerTests
{
    /// <summary>
    /// Keeps every global event handed to it, in order, so the test can check that the manager
    /// delivered one event and that it was the same instance.
    /// </summary>
    private class RecordingScript : GlobalScript
    {
        public List<GlobalEvent> m_events = new List<GlobalEvent>();

        public override void OnGlobalEvent(GlobalEvent globalEvent)
        {
            m_events.Add(globalEvent);
        }
    }

    [Fact]
    public void RerolledSurgeonIsHiredIntoTheActiveDepartment()
    {
        Game.Start();
        HiringManager hiring = HiringManager.Instance;
        hiring.Reset();
        GameDBDepartment emergencyType = Database.Instance.GetEntry<GameDBDepartment>("DPT_EMERGENCY");
        AvailableCharacters pool = hiring.m_availableCharacters[emergencyType];
        // The first candidate is kept so the reroll can be shown to destroy it: afterwards its
        // entity ID no longer resolves to an entity.
        Entity rejected = pool.m_availableSurgeons[0];

        // Destroying and then generating refills the same pool object, which must again hold
        // AVAILABLE_CHARACTER_COUNT surgeons.
        hiring.DestroyAvailableCharacters(pool, LopitalTypes.CharacterSurgeon, false);
        hiring.GenerateAvailableCharacters(pool, emergencyType, LopitalTypes.CharacterSurgeon, false);
        Assert.Null(Entity.GetEntityByID(rejected.GetEntityID()));
        Assert.Equal(HiringManager.AVAILABLE_CHARACTER_COUNT, pool.m_availableSurgeons.Count);

        Entity surgeon = pool.m_availableSurgeons[0];
        EmployeeComponent employee = surgeon.GetComponent<EmployeeComponent>();
        CharacterPersonalInfo info = surgeon.GetComponent<CharacterPersonalInfoComponent>().m_personalInfo;
        Assert.True(employee.HasSkill("SKILL_DOC_SPEC_ACUTE_MEDICINE"));
        Assert.Contains(info.m_lastName, info.m_gender.Entry.LastNames);
        // Doctor: base 100, 20 a level, at least 5 a level for the hired experience.
        Assert.True(employee.m_state.m_salary >= 100 + 25 * employee.m_state.m_level);

        Department emergency = MapScriptInterface.Instance.GetDepartmentOfType(emergencyType);
        // The emergency is made the active department before hiring, and the assertions then find
        // the surgeon in that department's doctor list.
        Hospital.Instance.m_activeDepartment = emergency;
        // The work desk is the centre object on ground-floor tile (12, 2); the hire must end up
        // with this exact object as his desk.
        TileObject desk = Hospital.Instance.m_floors[0].m_tileObjects[12, 2].m_centerObject;
        hiring.m_workspace = desk;
        hiring.m_shift = Shift.NIGHT;
        // HiredCharacter is cleared first, so the later null check shows that a hire with a
        // workspace is placed directly rather than held.
        hiring.HiredCharacter = null;
        hiring.HireCharacter(surgeon);
        Assert.DoesNotContain(surgeon, pool.m_availableSurgeons);
        Assert.Contains(surgeon, Hospital.Instance.m_characters);
        Assert.True(emergency.m_departmentPersistentData.m_doctors.Contains(surgeon));
        Assert.True(employee.m_state.m_workDesk == desk);
        Assert.Equal(Shift.NIGHT, employee.m_state.m_shift);
        Assert.Null(hiring.HiredCharacter);
        // Three frames run with the newly hired surgeon in the game.
        Program.Run("frames 3");
    }

    [Fact]
    public void EmployeeHiredWithoutAWorkspaceWaitsToBePlaced()
    {
        Game.Start();
        HiringManager.Instance.Reset();
        Entity nurse = HiringManager.Instance.m_availableCharacters[Database.Instance.GetEntry<GameDBDepartment>("DPT_EMERGENCY")].m_availableNormalNurses[0];
        // With no workspace the nurse is hired but not placed, so HiredCharacter is expected to
        // hold him.
        HiringManager.Instance.m_workspace = null;
        HiringManager.Instance.HireCharacter(nurse);
        Assert.Same(nurse, HiringManager.Instance.HiredCharacter);
    }

    [Fact]
    public void FiredEmployeeLeavesANoticeAboutHim()
    {
        Game.Start();
        HiringManager.Instance.Reset();
        Entity janitor = HiringManager.Instance.m_availableCharacters[Database.Instance.GetEntry<GameDBDepartment>("DPT_LAB")].m_availableNormalJanitors[0];
        // The janitor is fired straight out of the lab's pool without ever being hired.
        janitor.GetComponent<EmployeeComponent>().GetFired();
        List<Notification> notifications = NotificationManager.GetInstance().m_notifications;
        // The newest notification is read, so the firing's notice must be the last one added.
        Notification notice = notifications[notifications.Count - 1];
        Assert.Equal("An employee has left the hospital.", notice.m_text);
        Assert.Same(janitor, notice.m_entity.GetEntity());
    }

    [Fact]
    public void GlobalEventReachesTheRunningScripts()
    {
        RecordingScript script = new RecordingScript();
        GlobalEventManager.Instance.m_globalScripts.Add(script);
        GlobalEvent globalEvent = new GlobalEvent { m_eventType = GlobalEventType.PATIENTS_TREATED };
        GlobalEventManager.Instance.OnGlobalEvent(globalEvent);
        // The script is removed before the assertion, so the shared script list is restored even
        // if the assertion fails.
        GlobalEventManager.Instance.m_globalScripts.Remove(script);
        Assert.Same(globalEvent, Assert.Single(script.m_events));
    }

    [Fact]
    public void ExternalAmbulanceIsFreeUntilItCarriesAPatient()
    {
        Game.Start();
        Ambulance external = AmbulanceManager.Instance.GetFreeExternalAmbulance();
        // The external ambulance handed out above does not count in GetAmbulanceCount, which is
        // still 0.
        Assert.Equal(0, AmbulanceManager.Instance.GetAmbulanceCount());
        // Giving the external ambulance a patient makes it busy, so the next request for a free
        // one returns null.
        external.m_state.m_patient = new Entity("Patient");
        Assert.Null(AmbulanceManager.Instance.GetFreeExternalAmbulance());
    }
}
