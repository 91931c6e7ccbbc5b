using UnityEngine;
using UnityEngine.UI;
using GLib;
using Lopital;

/// <summary>
/// One portrait slot of the doctor-mode panel: the patient's portrait and name, the worst known
/// hazard, the diagnosis when asked for, and a bar over a patient who has another doctor.
/// </summary>
public class ControlledPatientPortraitSegmentController : MonoBehaviour
{
    public GameObject m_portrait;
    public GameObject m_name;
    public GameObject m_hazardIcon;
    public GameObject m_diagnosis;
    public GameObject m_barred;

    /// <summary>
    /// A known symptom of high hazard.
    /// </summary>
    public static bool ShowAsCritical(Entity patient)
    {
        return patient.GetComponent<BehaviorPatient>().GetWorstKnownHazard() == SymptomHazard.High;
    }

    /// <summary>
    /// The patient waits for the player to decide his diagnosis or treatment.
    /// </summary>
    public static bool IsWaitingForPlayer(Entity patient)
    {
        return patient.GetComponent<BehaviorPatient>().m_state.m_waitingForPlayer;
    }

    public void UpdatePatient(Entity patient, bool showDiagnoses, bool barred)
    {
        BehaviorPatient behavior = patient.GetComponent<BehaviorPatient>();
        m_portrait.GetComponent<RawImage>().texture = PortraitManager.Instance.GetSlot(patient).GetTexture();
        m_name.GetComponent<Text>().text = patient.GetComponent<CharacterPersonalInfoComponent>().m_personalInfo.GetFullName();
        // The icon index is 166 plus the hazard value, as on the bed panel.
        m_hazardIcon.GetComponent<Image>().sprite = IconManager.Instance.GetIcon(166 + (int)behavior.GetWorstKnownHazard());

        m_diagnosis.SetActive(showDiagnoses);
        if (showDiagnoses)
        {
            GameDBPointer<GameDBMedicalCondition> diagnosis = behavior.m_state.m_medicalCondition.m_diagnosedMedicalCondition;
            m_diagnosis.GetComponent<Text>().text = diagnosis == null ? "?" : StringTable.GetInstance().GetLocalizedText(diagnosis.Entry);
        }
        m_barred.SetActive(barred);
    }
}
