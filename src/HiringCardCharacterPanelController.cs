using GLib;
using Lopital;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A candidate's card in the hiring panel: his portrait, name, salary and perks, and the button
/// that hires him for the workspace and shift the card was opened for.
/// </summary>
public class HiringCardCharacterPanelController : MonoBehaviour
{
    public GameObject m_portrait;
    public GameObject m_name;
    public GameObject m_salary;
    public GameObject m_perkPanel;
    public GameObject m_buttonHire;

    private GameObject m_hiringPanel;
    private Entity m_character;

    public void Init(GameObject hiringPanel)
    {
        m_hiringPanel = hiringPanel;
        m_perkPanel.GetComponent<PerkPanelController>().Init();
        // The hired candidate takes the workspace, so the hiring panel closes as its close button
        // does.
        m_buttonHire.GetComponent<IconButtonController>().SetOnClickedDelegate(() =>
        {
            HiringManager.Instance.HireCharacter(m_character);
            HiringManager.Instance.m_workspace = null;
            m_hiringPanel.GetComponent<HiringPanelController>().m_panel.SetActive(false);
            UISoundManager.sm_instance.PlaySoundEvent("SFX_UI_BEEP", 1f);
        });
    }

    public void FillPersonalInfo(Entity character)
    {
        m_character = character;
        m_portrait.GetComponent<RawImage>().texture = PortraitManager.Instance.GetSlot(character).GetTexture();
        m_name.GetComponent<Text>().text = character.GetComponent<CharacterPersonalInfoComponent>().m_personalInfo.GetFullName();
        m_salary.GetComponent<Text>().text = "$" + character.GetComponent<EmployeeComponent>().m_state.m_salary;
        m_perkPanel.GetComponent<PerkPanelController>().FillPerks(character.GetComponent<PerkComponent>().m_perkSet);
    }
}
