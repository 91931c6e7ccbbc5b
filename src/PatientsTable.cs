using System;
using System.Collections.Generic;
using GLib;
using Lopital;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The patients of the active department, or, with a filter, the patients of the filter's
/// department whose doctor, nurse or lab specialist he is: one row each with the patient's name
/// and his doctor's. A row click opens the patient in the character panel.
/// </summary>
public class PatientsTable : MonoBehaviour, TableSelectionListener
{
    public GameObject m_characterPanelController;

    private Entity m_filter;
    private List<Entity> m_patients = new List<Entity>();

    void Start()
    {
        // The heading is the first Text, so it is set before the table adds its cells.
        gameObject.GetComponentInChildren<Text>().text = StringTable.GetInstance().GetLocalizedText("TABLE_PATIENTS_HEADING");
        gameObject.AddComponent<TableController>();
        GetComponent<TableController>().Init(0, new[] { "TABLE_PATIENTS_PATIENT", "TABLE_PATIENTS_DOCTOR" }, new[] { 150, 150 }, new[] { TableItemType.TEXT, TableItemType.TEXT }, 15);
        GetComponent<TableController>().SetTableSelectionListener(this);
    }

    void Update()
    {
        Department department = m_filter != null ? m_filter.GetComponent<Behavior>().GetDepartment() : Hospital.Instance.GetActiveDepartment();
        m_patients.Clear();
        foreach (EntityIDPointer<Entity> pointer in department.m_departmentPersistentData.m_patients)
        {
            BehaviorPatientStateData state = pointer.GetEntity().GetComponent<BehaviorPatient>().m_state;
            if (m_filter == null || state.m_doctor == m_filter || state.m_nurse == m_filter || state.m_labSpecialist == m_filter)
            {
                m_patients.Add(pointer.GetEntity());
            }
        }

        TableController table = GetComponent<TableController>();
        int rowCount = Math.Min(m_patients.Count, table.MaxRowCount);
        if (rowCount != table.RowCount)
        {
            table.Destroy();
            table.RowCount = rowCount;
            table.CreateRows();
        }
        table.DataCount = m_patients.Count;
        for (int i = 0; i < m_patients.Count; i++)
        {
            int row = table.GetRowIndexForDataRow(i);
            if (row < 0)
            {
                continue;
            }
            Entity doctor = m_patients[i].GetComponent<BehaviorPatient>().m_state.m_doctor.GetEntity();
            table.GetItem(row, 0).m_gameObject.GetComponentInChildren<Text>().text = m_patients[i].GetComponent<CharacterPersonalInfoComponent>().m_personalInfo.GetFullName();
            table.GetItem(row, 1).m_gameObject.GetComponentInChildren<Text>().text = doctor != null ? doctor.GetComponent<CharacterPersonalInfoComponent>().m_personalInfo.GetFullName() : "-";
        }
    }

    /// <summary>
    /// Lists only the patients this doctor, nurse or lab specialist looks after.
    /// </summary>
    public void SetFilter(Entity character)
    {
        m_filter = character;
    }

    public void ResetFilter()
    {
        m_filter = null;
    }

    public void OnRowSelected(int index)
    {
        m_characterPanelController.GetComponent<CharacterPanelController>().Character = m_patients[index];
        m_characterPanelController.SetActive(true);
        m_characterPanelController.GetComponent<DraggablePanelController>().MoveToFront();
    }
}
