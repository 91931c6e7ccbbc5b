using GLib;
using Lopital;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The character panel's roles of an employee: the roles he is allowed, a line each.
/// </summary>
public class CharacterPanelRolesPanelController : MonoBehaviour
{
    Text m_text;

    public void Init()
    {
        m_text = UIFactory.CreateChild(gameObject, "Roles").AddComponent<Text>();
    }

    public void UpdateData(Entity employee)
    {
        string roles = "";
        foreach (GameDBEmployeeRole role in Database.Instance.GetEntries<GameDBEmployeeRole>())
        {
            if (employee.GetComponent<EmployeeComponent>().HasRole(role))
            {
                roles += (roles.Length > 0 ? "\n" : "") + StringTable.GetInstance().GetLocalizedText(role);
            }
        }
        m_text.text = roles;
    }
}
