using System.Collections.Generic;
using Lopital;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The department picker: a button for each of the hospital's departments, in their order; a
/// click tells the listener, and the picker closes when the listener accepts.
/// </summary>
public class SelectDepartmentFloatingController : MonoBehaviour
{
    public GameObject m_buttonPrefab;

    private SelectDepartmentListener m_listener;
    private List<GameObject> m_buttons = new List<GameObject>();

    public void SetListener(SelectDepartmentListener listener)
    {
        m_listener = listener;
    }

    void Start()
    {
        for (int i = 0; i < Hospital.Instance.m_departments.Count; i++)
        {
            int index = i;
            GameObject button = Instantiate(m_buttonPrefab);
            button.transform.SetParent(transform);
            button.GetComponentInChildren<Text>().text = StringTable.GetInstance().GetLocalizedText(Hospital.Instance.m_departments[i].m_departmentPersistentData.m_departmentType.Entry);
            button.GetComponent<IconButtonController>().SetOnClickedDelegate(() =>
            {
                if (m_listener.OnDepartmentSelected(index))
                {
                    gameObject.SetActive(false);
                }
            });
            m_buttons.Add(button);
        }
    }
}
