using System.Linq;
using GLib;
using Lopital;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StaffPanelTests
{
    private static T Panel<T>() where T : MonoBehaviour
    {
        GameObject panel = new GameObject(typeof(T).Name);
        panel.m_sceneStandIn = true;
        return panel.AddComponent<T>();
    }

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
        string[] icons = panel.gameObject.GetComponentsInChildren<Image>(false).Where(i => i.sprite != null).Select(i => i.sprite.name).ToArray();
        Assert.Equal(new[] { "500", "505" }, icons);
        Assert.Equal("1x", panel.m_hiddenPerkText.GetComponent<Text>().text);
    }

    [Fact]
    public void PortraitKeepsItsTextureUntilDestroyed()
    {
        Game.Start();
        Entity patient = Patient();
        PortraitSlot slot = PortraitManager.Instance.GetSlot(patient);
        Assert.Same(slot, PortraitManager.Instance.GetSlot(patient));
        Program.Run("frames 2");
        Texture texture = slot.GetTexture();
        Assert.IsType<Texture2D>(texture);
        Program.Run("frames 3");
        Assert.Same(texture, slot.GetTexture());
        PortraitManager.Instance.DestroyPortraitGeometry(patient);
        Assert.True(texture == null);
        Assert.NotSame(slot, PortraitManager.Instance.GetSlot(patient));
    }

    [Fact]
    public void BedPanelShowsItsPatient()
    {
        Game.Start();
        Entity patient = Patient();
        LogisticsBedPanelController bed = Panel<LogisticsBedPanelController>();
        Program.Run("frames 1");
        bed.SetCharacter(patient);
        Assert.Equal("Anna Kovac", bed.m_name.GetComponent<Text>().text);
        Assert.Same(PortraitManager.Instance.GetSlot(patient).GetTexture(), bed.m_portrait.GetComponent<RawImage>().texture);
        Assert.False(bed.m_icon.activeSelf);
        Assert.Equal("166", bed.m_hazardIcon.GetComponent<Image>().sprite.name);
        Assert.True(bed.m_button.activeSelf);
    }
}
