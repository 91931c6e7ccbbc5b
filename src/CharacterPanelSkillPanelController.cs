using Lopital;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The character panel's skills of an employee: his qualification and his two specializations,
/// each with its level as the staff table shows it (level 1 is 0%, level 5 is 100%).
/// </summary>
public class CharacterPanelSkillPanelController : MonoBehaviour
{
    const int SLOTS = 3;

    Text[] m_skillTexts;

    public void Init()
    {
        m_skillTexts = new Text[SLOTS];
        for (int i = 0; i < SLOTS; i++)
        {
            m_skillTexts[i] = UIFactory.CreateChild(gameObject, "Skill" + i).AddComponent<Text>();
        }
    }

    public void UpdateSkills(EmployeeComponent employee)
    {
        SkillSet skillSet = employee.m_state.m_skillSet;
        Skill[] skills = { skillSet.m_qualifications.Count > 0 ? skillSet.m_qualifications[0] : null, skillSet.m_specialization1, skillSet.m_specialization2 };
        for (int i = 0; i < SLOTS; i++)
        {
            m_skillTexts[i].text = skills[i] == null ? StringTable.GetInstance().GetLocalizedText("SEGMENT_NONE")
                : StringTable.GetInstance().GetLocalizedText(skills[i].m_gameDBSkill.Entry) + " " + (int)((skills[i].m_level - 1f) * 25f) + "%";
        }
    }
}
