/*
 * Shows the active department on a closable panel. Each frame Update sets the icon to the
 * department type's IconID plus one, writes the localized department name and refreshes the text's
 * font.
 */
using UnityEngine;
using UnityEngine.UI;

using Lopital;

public class DressCodePanelController : MonoBehaviour
{
    public GameObject m_closeButton;
    public GameObject m_departmentIcon;
    public GameObject m_textDepartmentName;

    private void Start()
    {
        m_closeButton.GetComponent<IconButtonController>().SetOnClickedDelegate(() =>
        {
            gameObject.SetActive(false);
        });
    }

    void Update()
    {
        m_departmentIcon.GetComponent<IconController>().SetIcon(Lopital.Hospital.Instance.GetActiveDepartment().GetDepartmentType().IconID + 1);
        m_textDepartmentName.GetComponent<Text>().text = StringTable.GetInstance().GetLocalizedText(Lopital.Hospital.Instance.GetActiveDepartment().GetDepartmentType());
        UIManager.UpdateFont(m_textDepartmentName);
    }
}
