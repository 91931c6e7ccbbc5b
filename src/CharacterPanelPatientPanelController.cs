using GLib;
using Lopital;
using UnityEngine;

/// <summary>
/// The character panel's part for a patient: his examinations, which the player plans and
/// cancels by a click, and his possible diagnoses.
/// </summary>
public class CharacterPanelPatientPanelController : MonoBehaviour
{
    public GameObject m_examinationsPanel;
    public GameObject m_diagnosesTable;

    public void Init()
    {
        m_examinationsPanel.GetComponent<ExaminationsPanelController>().Init();
    }

    public void SetCharacter(Entity patient)
    {
        ExaminationsPanelController examinations = m_examinationsPanel.GetComponent<ExaminationsPanelController>();
        examinations.ResetPages();
        examinations.SetDelegateOnRecommendedClicked(patient.GetComponent<ProcedureComponent>().PlanExamination);
        examinations.SetDelegateOnPlannedClicked(patient.GetComponent<ProcedureComponent>().CancelPlannedExamination);
        m_diagnosesTable.GetComponent<DiagnosesTable>().m_patient = patient;
    }

    public void FillPatientData(BehaviorPatient patient)
    {
        m_examinationsPanel.GetComponent<ExaminationsPanelController>().UpdateExaminations(patient.m_entity);
    }
}
