using GLib;
using Lopital;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The character panel's personal data: name, gender, and the occupation of an employee or the
/// insurance company of a patient; its satisfaction tooltip lists what makes up the satisfaction.
/// </summary>
public class PersonalInfoPanelController : MonoBehaviour
{
    public GameObject m_name;
    public GameObject m_genderage;
    public GameObject m_occupation;

    public void FillPersonalInfo(Entity character)
    {
        CharacterPersonalInfo info = character.GetComponent<CharacterPersonalInfoComponent>().m_personalInfo;
        m_name.GetComponent<Text>().text = info.GetFullName();
        m_genderage.GetComponent<Text>().text = info.GetGendrage();
        m_occupation.GetComponent<Text>().text = StringTable.GetInstance().GetLocalizedText(info.m_occupation.Entry != null ? (DatabaseEntry)info.m_occupation.Entry : info.m_insuranceCompany.Entry);
        UIManager.UpdateFont(m_name);
    }

    public void ShowSatisfactionTooltip(Entity character)
    {
        MoodComponent mood = character.GetComponent<MoodComponent>();
        string text = StringTable.GetInstance().GetLocalizedText("TABLE_DOCTORS_SATISFACTION") + ": " + (int)mood.GetTotalSatisfaction();
        foreach (GameDBPointer<GameDBSatisfactionModifier> modifier in mood.m_state.m_satisfactionModifiers)
        {
            text += "\n" + StringTable.GetInstance().GetLocalizedText(modifier.Entry) + " " + modifier.Entry.Value.ToString("+0;-0");
        }
        TooltipManager.Instance.GetTooltipComponent<TooltipText>().SetTextDirect(text, true);
    }
}
