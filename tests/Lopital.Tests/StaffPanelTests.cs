/*
 * Exercises three staff-facing UI pieces against a started game: the perk panel's icons and
 * hidden-perk counter, the portrait manager's per-patient slot and texture lifetime, and the
 * logistics view's bed panels. The helpers build a bare panel component on a fresh GameObject and
 * a flu patient. That patient carries personal info, patient behavior, perks and an animation
 * model. The logistics test instead hires a doctor through script commands and steps frames until
 * a ward bed is taken. Each test calls Game.Start first, so helpers that read Database.Instance
 * must run after it.
 */
using System.Linq;
using GLib;
using Lopital;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StaffPanelTests
{
    /// <summary>
    /// Creates a GameObject named after the component type and returns the added component; callers
    /// then call Init or the fill methods themselves.
    /// </summary>
    private static T Panel<T>() where T : MonoBehaviour
    {
        GameObject panel = new GameObject(typeof(T).Name);
        panel.m_sceneStandIn = true;
        return panel.AddComponent<T>();
    }

    /// <summary>
    /// Looks the perk up by ID in the database, so it needs a started game; a hidden perk is
    /// counted by the panel rather than drawn.
    /// </summary>
    private static PerkEntry Perk(string perkID, bool hidden)
    {
        return new PerkEntry { m_perk = Database.Instance.GetEntry<GameDBPerk>(perkID), m_hidden = hidden };
    }

    // a patient with the flu whose symptoms are not known yet
    private static Entity Patient()
    {
        Entity patient = new Entity("Patient", (uint)LopitalTypes.CharacterPatient);
        CharacterPersonalInfoComponent info = new CharacterPersonalInfoComponent(patient);
        info.m_personalInfo.m_firstName = "Anna";
        info.m_personalInfo.m_lastName = "Kovac";
        info.m_personalInfo.m_gender = Database.Instance.GetEntry<GameDBGender>("GENDER_FEMALE");
        BehaviorPatient behavior = new BehaviorPatient(patient);
        behavior.m_state.m_medicalCondition = new MedicalCondition(Database.Instance.GetEntry<GameDBMedicalCondition>("DIAG_FLU"));
        foreach (GLib.Component component in new GLib.Component[] { info, behavior, new PerkComponent(patient), new AnimModelComponent(patient) })
        {
            patient.AddComponent(component);
        }
        return patient;
    }

    [Fact]
    public void PerkPanelShowsTheVisiblePerksAndCountsTheHiddenOnes()
    {
        Game.Start();
        PerkPanelController panel = Panel<PerkPanelController>();
        panel.Init();
        PerkSet perks = new PerkSet();
        perks.m_perks.Add(Perk("PERK_LOYAL", false));
        perks.m_perks.Add(Perk("PERK_PIRATE", true));
        perks.m_perks.Add(Perk("PERK_GOOD_BOSS", false));
        panel.FillPerks(perks);
        // Collects the sprite names of active child images that have a sprite. With one hidden
        // perk among three, only the two visible perks give icons, in the order they were added.
        string[] icons = panel.gameObject.GetComponentsInChildren<Image>(false).Where(i => i.sprite != null).Select(i => i.sprite.name).ToArray();
        Assert.Equal(new[] { "500", "505" }, icons);
        // The single hidden perk is not drawn but counted, as "1x".
        Assert.Equal("1x", panel.m_hiddenPerkText.GetComponent<Text>().text);
    }

    [Fact]
    public void PortraitKeepsItsTextureUntilDestroyed()
    {
        Game.Start();
        Entity patient = Patient();
        PortraitSlot slot = PortraitManager.Instance.GetSlot(patient);
        // Asking again for the same patient returns the cached slot, not a new one.
        Assert.Same(slot, PortraitManager.Instance.GetSlot(patient));
        // Two frames run before the texture is read, and three more later to show it is not
        // replaced while the slot lives.
        Program.Run("frames 2");
        Texture texture = slot.GetTexture();
        Assert.IsType<Texture2D>(texture);
        Program.Run("frames 3");
        Assert.Same(texture, slot.GetTexture());
        PortraitManager.Instance.DestroyPortraitGeometry(patient);
        // Unity's overloaded == reports a destroyed object as null, which is why this compares
        // with == instead of using Assert.Null.
        Assert.True(texture == null);
        // Once the geometry is destroyed the slot is dropped, so the next request builds a fresh
        // one.
        Assert.NotSame(slot, PortraitManager.Instance.GetSlot(patient));
    }

    [Fact]
    public void LogisticsViewShowsEachWardBedWithItsPatientAndOpensHimOnClick()
    {
        Game.Start(3);
        Program.Run("set HiringManager.Instance.m_shift DAY");
        Program.Run("set HiringManager.Instance.m_workspace Hospital.Instance.m_departments[0].m_departmentPersistentData.m_objects[8]");
        Program.Run("call HiringManager.Instance.HireCharacter HiringManager.Instance.m_availableCharacters[0].Value.m_availableNormalDoctors[0]");
        // Steps one frame at a time, at most 3000, until the condition holds; it does not assert
        // that the condition was reached, so the later asserts catch that.
        System.Action<System.Func<bool>> runUntil = done =>
        {
            for (int i = 0; i < 3000 && !done(); i++)
            {
                Program.Run("frames 1");
            }
        };
        // The hired doctor needs a working clinic before the concussion patient arrives.
        runUntil(() => Hospital.Instance.m_departments[0].HasWorkingClinic());
        // a patient with a concussion, whom the doctor sends to the ward, comes in
        Hospital.Instance.GetGroundFloor().AddCharacter(LopitalEntityFactory.CreateCharacterPatient(Hospital.Instance.GetGroundFloor(), new Vector2i(3, 0),
            Database.Instance.GetEntry<GameDBMedicalCondition>("DIAG_CONCUSSION"), PatientMobility.MOBILE, null));
        // Beds are the department objects tagged hospitalization, in department object order; the
        // assert below expects the bed panels in that same order.
        TileObject[] beds = Hospital.Instance.m_departments[0].m_departmentPersistentData.m_objects.Select(o => o.GetEntity()).Where(o => o.HasTag("hospitalization")).ToArray();
        runUntil(() => beds.Any(bed => bed.User != null));
        Program.Run("call ViewModeController.SwitchMode LOGISTICS");
        Program.Run("frames 1");
        LogisticsBedPanelController[] panels = MonoBehaviour.sm_live.OfType<LogisticsBedPanelController>().ToArray();
        // An empty bed maps to null on both sides: no user, and a panel whose button is hidden.
        Assert.Equal(beds.Select(bed => bed.User?.GetComponent<CharacterPersonalInfoComponent>().m_personalInfo.GetFullName()),
            panels.Select(panel => panel.m_button.activeSelf ? panel.m_name.GetComponent<Text>().text : null));
        // The index of the first occupied bed is also the index of its panel in the click command.
        int taken = System.Array.FindIndex(beds, bed => bed.User != null);
        Program.Run("click LogisticsBedPanelController[" + taken + "].m_button");
        Assert.Same(beds[taken].User, MonoBehaviour.sm_live.OfType<CharacterPanelController>().Single().Character);
        Program.Run("call ViewModeController.SwitchMode GAME");
        Program.Run("frames 1");
        // Leaving the logistics mode destroys every bed panel.
        Assert.Empty(MonoBehaviour.sm_live.OfType<LogisticsBedPanelController>());
    }
}
