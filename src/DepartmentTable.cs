/*
 * Builds a per-department summary table in the UI and keeps it current. Start adds a
 * TableController with one row per hospital department and seven columns, fills it, and registers
 * itself so that clicking a row selects that department. Every frame, Update rebuilds the rows if
 * the department count has changed. It then rewrites every cell from live department data and the
 * previous day's statistics.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Lopital;

public class DepartmentTable : MonoBehaviour, TableSelectionListener
{

    private Department m_currentDepartment = null;

	void Start ()
	{
	    // The first Text found under this object gets the localized heading.
	    gameObject.GetComponentInChildren<Text>().text = StringTable.GetInstance().GetLocalizedText("TABLE_DEP_HEADING");
	    gameObject.AddComponent<TableController>();
        // The three arrays line up by column. Index 0 is the 120-wide name cell with icon and
        // index 6 is the 80-wide star gauge, and FillData writes cells by these same column
        // indices.
        gameObject.GetComponent<TableController>().Init(Hospital.Instance.m_departments.Count, new[] { "TABLE_DEP_DEPARTMENT", "TABLE_DEP_BEDS", "TABLE_DEP_WAITING", "TABLE_DEP_DOCTORS", "TABLE_DEP_CURED", "TABLE_DEP_BALANCE", "TABLE_DEP_REPUTATION" }, new[] { 120, 64, 64, 64, 64, 64, 80 }, new[] { TableItemType.ICON_TEXT_MEDIUM, TableItemType.ICON_TEXT_SMALL, TableItemType.ICON_TEXT_SMALL, TableItemType.ICON_TEXT_SMALL, TableItemType.ICON_TEXT_SMALL, TableItemType.TEXT, TableItemType.STARS }, 15);

        FillData();
	    gameObject.GetComponent<TableController>().SetTableSelectionListener(this);
	}
	
	void Update ()
	{
	    // Rows are destroyed and recreated only when the count differs, for example when a fourth
	    // department turns a 3-row table into 4. Otherwise the existing cells are just rewritten.
	    if (Hospital.Instance.m_departments.Count != gameObject.GetComponent<TableController>().RowCount)
	    {
	        gameObject.GetComponent<TableController>().Destroy();
	        gameObject.GetComponent<TableController>().RowCount = Hospital.Instance.m_departments.Count;
	        gameObject.GetComponent<TableController>().CreateRows();
	    }
        FillData();
    }

    private void FillData()
    {
        TableController table = GetComponent<TableController>();
        // Row i always shows m_departments[i], which is why OnRowSelected can pass the row index
        // straight to SelectDepartment.
        for (int i = 0; i < Hospital.Instance.m_departments.Count; i++)
        {
            Department department = Hospital.Instance.m_departments[i];

            // Department name
            table.GetItem(i, 0).m_gameObject.GetComponentInChildren<Text>().text = StringTable.GetInstance().GetLocalizedText(department.m_departmentPersistentData.m_departmentType.Entry);

            // Beds
            table.GetItem(i, 1).m_gameObject.GetComponentInChildren<Text>().text = "0";
            // The beds count is always written as "0".
            table.GetItem(i, 1).m_gameObject.GetComponentInChildren<Image>().sprite = IconManager.Instance.GetIcon(150);

            // Waiting
            table.GetItem(i, 2).m_gameObject.GetComponentInChildren<Text>().text = department.m_departmentPersistentData.m_patients.Count.ToString();
            table.GetItem(i, 2).m_gameObject.GetComponentInChildren<Image>().sprite = IconManager.Instance.GetIcon(153);

            // Doctors
            table.GetItem(i, 3).m_gameObject.GetComponentInChildren<Text>().text = department.m_departmentPersistentData.m_doctors.Count.ToString();
            table.GetItem(i, 3).m_gameObject.GetComponentInChildren<Image>().sprite = IconManager.Instance.GetIcon(IconManager.ICON_DOCTOR);

            // Cured
            if (DayTime.Instance.GetDay() > 0 && department.GetStatistics(DayTime.Instance.GetDay() - 1) != null)
            {
                table.GetItem(i, 4).m_gameObject.GetComponentInChildren<Text>().text = department.GetStatistics(DayTime.Instance.GetDay() - 1).m_treatedPatients.ToString();
                table.GetItem(i, 5).m_gameObject.GetComponentInChildren<Text>().text = "$" + department.GetStatistics(DayTime.Instance.GetDay() - 1).m_profit;
                // Only a positive profit is black, so a profit of exactly 0 shows red.
                table.GetItem(i, 5).m_gameObject.GetComponentInChildren<Text>().color = department.GetStatistics(DayTime.Instance.GetDay() - 1).m_profit > 0 ? Color.black : Color.red;
            }
            else
            {
                table.GetItem(i, 4).m_gameObject.GetComponentInChildren<Text>().text = "0";
                table.GetItem(i, 5).m_gameObject.GetComponentInChildren<Text>().text = "$0";
            }
            table.GetItem(i, 4).m_gameObject.GetComponentInChildren<Image>().sprite = IconManager.Instance.GetIcon(159);

            // Reputation
            table.GetItem(i, 6).m_gameObject.GetComponentInChildren<GaugeIconsController>().SetValues(3, 5);
        }
    }

    public void OnRowSelected(int index)
    {
       Debug.Log("Row selected " + index);
        Hospital.Instance.SelectDepartment(index);
    }
}
