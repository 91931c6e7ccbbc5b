using GLib;
using Lopital;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The character panel's patients of an employee: the patients of his department whose doctor,
/// nurse or lab specialist he is, a name a line.
/// </summary>
public class CharacterPanelPatientsPanelController : MonoBehaviour
{
    Text m_text;

    public void Init()
    {
        m_text = UIFactory.CreateChild(gameObject, "Patients").AddComponent<Text>();
    }

    public void UpdatePatients(Entity employee)
    {
        string patients = StringTable.GetInstance().GetLocalizedText("CHARACTER_PATIENTS") + ":";
        foreach (EntityIDPointer<Entity> pointer in employee.GetComponent<Behavior>().GetDepartment().m_departmentPersistentData.m_patients)
        {
            BehaviorPatientStateData state = pointer.GetEntity().GetComponent<BehaviorPatient>().m_state;
            if (state.m_doctor == employee || state.m_nurse == employee || state.m_labSpecialist == employee)
            {
                patients += "\n" + pointer.GetEntity().GetComponent<CharacterPersonalInfoComponent>().m_personalInfo.GetFullName();
            }
        }
        m_text.text = patients;
    }
}
