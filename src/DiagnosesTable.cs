/*
 * Shows one table row per possible diagnosis of the patient in m_patient. Each row holds the
 * diagnosis name and colour, probability, department, insurance payment, first treatment of the
 * main symptom, and symptom icons. Start adds a TableController with no rows. Each frame, Update
 * sizes the rows to the diagnosis count, capped at MaxRowCount, and FillData maps each displayed
 * row back to its diagnosis. Symptom icons list visible symptoms first in their own colour, then
 * the rest in dark gray. Hovering an icon feeds the shared symptom tooltip through the hazard and
 * mobility helpers.
 */
using System;
using System.Collections.Generic;
using GLib;
using Lopital;
using UnityEngine;
using UnityEngine.UI;

public class DiagnosesTable : MonoBehaviour, TableSelectionListener
{
    /// <summary>
    /// Assigned from outside; the entity must carry a BehaviorPatient component. While it is null,
    /// Update does nothing and the table keeps zero rows.
    /// </summary>
    public Entity m_patient = null;

    void Start ()
    {
        gameObject.GetComponentInChildren<Text>().text = StringTable.GetInstance().GetLocalizedText("TABLE_DIAGNOSES_HEADING");
        gameObject.AddComponent<TableController>();
        gameObject.GetComponent<TableController>().Init(0, new[] { "TABLE_DIAGNOSES_DIAGNOSIS", "TABLE_DIAGNOSES_PROBABILITY", "TABLE_DIAGNOSES_DEPARTMENT", "TABLE_DIAGNOSES_INSURANCE", "TABLE_DIAGNOSES_TREATMENT", "TABLE_DIAGNOSES_SYMPTOMS" }, new[] { 120, 70, 120, 80, 100, 450 }, new[] { TableItemType.ICON_TEXT_MEDIUM, TableItemType.TEXT, TableItemType.ICON_TEXT_SMALL, TableItemType.ICON_TEXT_SMALL, TableItemType.ICON_TEXT_SMALL, TableItemType.ICON_LIST }, 15);

        // Called directly so that a patient assigned before Start is shown without waiting a
        // frame.
        Update();
        gameObject.GetComponent<TableController>().SetTableSelectionListener(this);
    }

    void Update()
    {
        if (m_patient != null)
        {
            TableController table = gameObject.GetComponent<TableController>();
            int wantedRowCount = m_patient.GetComponent<BehaviorPatient>().m_state.m_medicalCondition.m_possibleDiagnoses.Count;
            // Rows are capped but DataCount keeps the full count. For example, with 20 diagnoses
            // and MaxRowCount 15 there are 15 rows and DataCount is 20, so five diagnoses are
            // off-screen at any time.
            int maxDisplayedRows = Math.Min(wantedRowCount, gameObject.GetComponent<TableController>().MaxRowCount);
            if (maxDisplayedRows != table.RowCount)
            {
                table.Destroy();
                table.RowCount = maxDisplayedRows;
                table.CreateRows();
            }
            table.DataCount = wantedRowCount;
            FillData();
        }
    }

    private void FillData()
    {
        TableController table = GetComponent<TableController>();

        MedicalCondition condition = m_patient.GetComponent<BehaviorPatient>().m_state.m_medicalCondition;

        List<PossibleDiagnosis> diagnoses = condition.m_possibleDiagnoses;
        int dataIndex = 0;
        foreach (PossibleDiagnosis possibleDiagn in diagnoses)
        {
            // A result of -1 means this diagnosis has no displayed row. dataIndex still advances
            // so that later diagnoses map to the right rows.
            int rowIndex = table.GetRowIndexForDataRow(dataIndex);
            if(rowIndex == -1)
            {
                dataIndex++;
                continue;
            }

            GameDBMedicalCondition diagnosis = possibleDiagn.m_diagnosis.Entry;

            // Name and icon
            table.GetItem(rowIndex, 0).m_gameObject.GetComponentInChildren<Text>().text = StringTable.GetInstance().GetLocalizedText(possibleDiagn.m_diagnosis.Entry);
            // A custom asset icon takes precedence over the built-in IconIndex. The department,
            // treatment and symptom icons below follow the same rule.
            if (diagnosis.CustomIconBigAssetRef != null)
            {
                table.GetItem(rowIndex, 0).m_gameObject.GetComponentInChildren<Image>().sprite = IconManager.Instance.GetIcon(diagnosis.CustomIconBigAssetRef.XmlID);
            }
            else
            {
                table.GetItem(rowIndex,0).m_gameObject.GetComponentInChildren<Image>().sprite = IconManager.Instance.GetIcon(diagnosis.IconIndex);
            }
            table.GetItem(rowIndex,0).m_gameObject.GetComponentInChildren<Image>().color = GetColor(diagnosis);
         
            // Probability
            bool showQuestionMark = SymptomsPanelController.DLCHardCoreModeCheck(Hospital.Instance.m_state.m_diagnosePercentageAll, Hospital.Instance.m_state.m_diagnosePercentageControlled, m_patient.GetComponent<BehaviorPatient>().GetControlMode() == PatientControlMode.PlayerControl, m_patient.GetComponent<BehaviorPatient>().m_state.m_doctor);
            // A question mark appears only when the check returns true and the probability is
            // below 100, so a certain diagnosis always shows its number.
            if(showQuestionMark && possibleDiagn.m_probability < 100)
            {
                table.GetItem(rowIndex, 1).m_gameObject.GetComponentInChildren<Text>().text = "?";
            }
            else
            {
                // If m_probability holds a fraction, the int cast drops it, so 87.9 shows as 87%.
                table.GetItem(rowIndex, 1).m_gameObject.GetComponentInChildren<Text>().text = (int)possibleDiagn.m_probability + "%";
            }

            // Department
            table.GetItem(rowIndex, 2).m_gameObject.GetComponentInChildren<Text>().text = StringTable.GetInstance().GetLocalizedText(diagnosis.DepartmentRef.Entry);
            if (diagnosis.DepartmentRef.Entry.CustomIcon_2_LightBackgroundAssetRef != null)
            {
                table.GetItem(rowIndex, 2).m_gameObject.GetComponentInChildren<Image>().sprite = IconManager.Instance.GetIcon(diagnosis.DepartmentRef.Entry.CustomIcon_2_LightBackgroundAssetRef.XmlID);
            }
            else
            {
                // Without a custom light-background icon, the icon at an offset of 2 from the
                // department's IconID is used.
                table.GetItem(rowIndex,2).m_gameObject.GetComponentInChildren<Image>().sprite = IconManager.Instance.GetIcon(diagnosis.DepartmentRef.Entry.IconID + 2);
            }

            // Insurance
            table.GetItem(rowIndex, 3).m_gameObject.GetComponentInChildren<Text>().text = "$" + diagnosis.InsurancePayment;
            table.GetItem(rowIndex,3).m_gameObject.GetComponentInChildren<Image>().sprite = IconManager.Instance.GetIcon(207);

            // Treatment
            table.GetItem(rowIndex, 4).m_gameObject.GetComponentInChildren<Text>().text = StringTable.GetInstance().GetLocalizedText(diagnosis.GetMainSymptom().Treatments[0].Entry);
            if (diagnosis.GetMainSymptom().Treatments[0].Entry.CustomIconBigAssetRef != null)
            {
                table.GetItem(rowIndex, 4).m_gameObject.GetComponentInChildren<Image>().sprite = IconManager.Instance.GetIcon(diagnosis.GetMainSymptom().Treatments[0].Entry.CustomIconBigAssetRef.XmlID);
            }
            else
            {
                table.GetItem(rowIndex,4).m_gameObject.GetComponentInChildren<Image>().sprite = IconManager.Instance.GetIcon(diagnosis.GetMainSymptom().Treatments[0].Entry.IconIndex);
            }
            table.GetItem(rowIndex,4).m_gameObject.GetComponentInChildren<Image>().color = UISettings.Instance.SYMPTOM_COLOR_DARK_GRAY;

            // Symptoms
            TableItemIconList symptomsList = (TableItemIconList)table.GetItem(rowIndex, 5);
            // Next free icon slot, shared by both passes so hidden symptoms follow visible ones.
            // With symptoms A hidden, B visible and C visible, slot 0 holds B, slot 1 holds C and
            // slot 2 holds A in gray.
            int index = 0;

            for (int i = 0; i < diagnosis.Symptoms.Length; i++)
            {
                bool isSymptomVisible = condition.HasVisibleSymptom(diagnosis.Symptoms[i].GameDBSymptomRef.Entry);
                if (isSymptomVisible)
                {
                    Color display = Symptom.GetSymptomColor(diagnosis.Symptoms[i].GameDBSymptomRef.Entry);
                    // Symptom icon
                    if (diagnosis.Symptoms[i].GameDBSymptomRef.Entry.CustomIconSmallAssetRef != null)
                    {
                        symptomsList.SetIcon(index, diagnosis.Symptoms[i].GameDBSymptomRef.Entry.CustomIconSmallAssetRef.XmlID, display);
                    }
                    else
                    {
                        symptomsList.SetIcon(index, diagnosis.Symptoms[i].GameDBSymptomRef.Entry.IconIndex, display);
                    }

                    // Symptom tooltip
                    // Tooltip (delayed)
                    symptomsList.SetHoverTooltip(index);
                    // The shared TooltipSymptom is updated only for an icon whose
                    // HoverTooltipDelay reports the tooltip should show, so only the hovered
                    // symptom's data is pushed.
                    if (symptomsList.m_icons[index].GetComponent<HoverTooltipDelay>() != null &&
                        symptomsList.m_icons[index].GetComponent<HoverTooltipDelay>().ShouldShowToolTip())
                    {
                        TooltipManager.Instance.GetTooltipComponent<TooltipSymptom>().UpdateData(diagnosis.Symptoms[i].GameDBSymptomRef.Entry, GetHazardIcon(diagnosis.Symptoms[i].GameDBSymptomRef.Entry), GetHazardLocalizationID(diagnosis.Symptoms[i].GameDBSymptomRef.Entry), GetMobilityLocalizationID(diagnosis.Symptoms[i].GameDBSymptomRef.Entry), false, false, Color.white);
                    }

                    index++;
                }
            }

            // Second pass over the same symptoms, placing the hidden ones after the visible ones
            // in dark gray with the same icon and tooltip handling.
            for (int i = 0; i < diagnosis.Symptoms.Length; i++)
            {
                bool isSymptomVisible = condition.HasVisibleSymptom(diagnosis.Symptoms[i].GameDBSymptomRef.Entry);
                if (!isSymptomVisible)
                {
                    Color display = UISettings.Instance.SYMPTOM_COLOR_DARK_GRAY;
                    // Symptom icon
                    if (diagnosis.Symptoms[i].GameDBSymptomRef.Entry.CustomIconSmallAssetRef != null)
                    {
                        symptomsList.SetIcon(index, diagnosis.Symptoms[i].GameDBSymptomRef.Entry.CustomIconSmallAssetRef.XmlID, display);
                    }
                    else
                    {
                        symptomsList.SetIcon(index, diagnosis.Symptoms[i].GameDBSymptomRef.Entry.IconIndex, display);
                    }

                    // Symptom tooltip
                    // Tooltip (delayed)
                    symptomsList.SetHoverTooltip(index);
                    if (symptomsList.m_icons[index].GetComponent<HoverTooltipDelay>() != null &&
                        symptomsList.m_icons[index].GetComponent<HoverTooltipDelay>().ShouldShowToolTip())
                    {
                        TooltipManager.Instance.GetTooltipComponent<TooltipSymptom>().UpdateData(diagnosis.Symptoms[i].GameDBSymptomRef.Entry, GetHazardIcon(diagnosis.Symptoms[i].GameDBSymptomRef.Entry), GetHazardLocalizationID(diagnosis.Symptoms[i].GameDBSymptomRef.Entry), GetMobilityLocalizationID(diagnosis.Symptoms[i].GameDBSymptomRef.Entry), false, false, Color.white);
                    }

                    index++;
                }
            }

            // After both passes index equals Symptoms.Length, so clearing starts right after the
            // last filled slot. With 4 symptoms, slots 4 up to ICON_COUNT get icon -1.
            for (int i = diagnosis.Symptoms.Length; i < TableItemIconList.ICON_COUNT; i++)
            {
                symptomsList.SetIcon(i, -1, Color.black);
            }
            dataIndex++;
        }
    }

    public void OnRowSelected(int index)
    {
        
    }

    public Color GetColor(GameDBMedicalCondition possibleDiagnosis)
    {
        // The diagnosis is coloured by the symptom colour of its main symptom.
        return Symptom.GetSymptomColor(possibleDiagnosis.GetMainSymptom());
    }

    private string GetHazardLocalizationID(GameDBSymptom symptom)
    {
        // Unknown and None both keep the default "HAZARD_UNKNOWN". Any hazard value outside the
        // listed cases throws ArgumentOutOfRangeException.
        string hazardString = "HAZARD_UNKNOWN";   

        switch (symptom.Hazard)
        {
            case SymptomHazard.Unknown:
                break;
            case SymptomHazard.None:
                break;
            case SymptomHazard.Low:
                hazardString = "HAZARD_LOW";
                break;
            case SymptomHazard.Medium:
                hazardString = "HAZARD_MEDIUM";
                break;
            case SymptomHazard.High:
                hazardString = "HAZARD_HIGH";
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        return hazardString;
    }

    private int GetHazardIcon(GameDBSymptom symptom)
    {
        // Uses the same mapping as GetHazardLocalizationID, so Unknown and None keep icon 165 and
        // unlisted values throw.
        int hazardIcon = 165;

        switch (symptom.Hazard)
        {
            case SymptomHazard.Unknown:
                break;
            case SymptomHazard.None:
                break;
            case SymptomHazard.Low:
                hazardIcon = 167;
                break;
            case SymptomHazard.Medium:
                hazardIcon = 169;
                break;
            case SymptomHazard.High:
                hazardIcon = 170;
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        return hazardIcon;
    }

    public string GetMobilityLocalizationID(GameDBSymptom symptom)
    {
        // The default covers ANY, so ANY and MOBILE both yield "SYMPTOM_MOBILE". Unlisted mobility
        // values throw ArgumentOutOfRangeException.
        string mobilityString = "SYMPTOM_MOBILE";

        switch (symptom.PatientMobility)
        {
            case PatientMobility.ANY:
                break;
            case PatientMobility.IMOBILE:
                mobilityString = "SYMPTOM_IMOBILE";
                break;
            case PatientMobility.MOBILE:
                mobilityString = "SYMPTOM_MOBILE";
                break;
            case PatientMobility.INTUBATED:
                mobilityString = "SYMPTOM_INTUBATED";
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        return mobilityString;
    }
}
