/*
 * Drives the doctor-mode side panel. Each frame it shows the difficulty level and fills two paged
 * grids of eight patient portraits: one for the selected controlled doctor's patients, one for
 * every player-controlled patient. It also sets a warning icon on each grid's heading. Portrait
 * slots are created once by LateInit and then reused by activating, updating or hiding them. The
 * list methods count patients into m_doctorPatientCount and m_controlledPatientCount. The
 * scrolling methods then use those counts to clamp the start index, handle the mouse wheel and
 * write the page heading.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

using Lopital;

public class DoctorModePanelController : MonoBehaviour
{
    public GameObject m_hardCoreModeButton;
    public GameObject m_hardCoreModePanel;
    public GameObject m_hardCoreModeIcon;
    public GameObject m_textHardCoreModeName;

    // scrolling doctors
    public GameObject m_controlledDoctorsHeadingText;

    // scrolling patients
    public GameObject m_doctorsPatientsHeadingText;
    public GameObject m_doctorsPatientsHeadingWarningIcon;
    public GameObject m_doctorsPatientsPanel;

    public GameObject m_controlledPatientsHeadingText;
    public GameObject m_controlledPatientsHeadingWarningIcon;
    public GameObject m_controlledPatientsPanel;

    public GameObject m_buttonDoctorsPatientsShowDiagnoses;
    /// <summary>
    /// Flipped by the button wired in Start and passed to each portrait's UpdatePatient on the next
    /// frame.
    /// </summary>
    private bool m_doctorsPatientsShowDiagnoses;

    public GameObject m_buttonControlledPatientsShowDiagnoses;
    private bool m_controlledPatientsShowDiagnoses;

    public GameObject m_helpIconDoctorsPatients;
    public GameObject m_helpIconControlledPatients;
    public GameObject m_helpIconControlledDoctors;

    // scrolling patient list
    private List<GameObject> m_doctorsPatientSegments;
    /// <summary>
    /// Both segment lists are null until CreatePatientSegments runs, after which each holds
    /// PATIENT_PORTRAIT_SLOTS portraits.
    /// </summary>
    private List<GameObject> m_controlledPatientSegments;

    /// <summary>
    /// Counts come from the latest list update. A start index is the list position shown in the
    /// first slot; it only moves in steps of PATIENT_PORTRAIT_SLOTS or is clamped to a page start,
    /// so it stays a multiple of that size.
    /// </summary>
    private int m_doctorPatientCount = 0;
    private int m_doctorPatientsStartIndex = 0;
    private int m_controlledPatientCount = 0;
    private int m_controlledPatientsStartIndex = 0;

    /// <summary>
    /// Page size, laid out by CreatePatientSegments as 4 columns by 2 rows.
    /// </summary>
    private const int PATIENT_PORTRAIT_SLOTS = 8;
    
    // dont allocate this in the update
    private readonly System.Text.StringBuilder m_cachedStringBuilder = new System.Text.StringBuilder();

    /// <summary>
    /// The diagnosis toggles only flip flags. The portraits pick them up the next time their list
    /// is updated.
    /// </summary>
    private void Start()
    {
        m_hardCoreModeButton.GetComponentInChildren<IconButtonController>().SetOnClickedDelegate(() =>
        {
            m_hardCoreModePanel.SetActive(true);
        });

        m_buttonDoctorsPatientsShowDiagnoses.GetComponentInChildren<IconButtonController>().SetOnClickedDelegate(() =>
        {
            m_doctorsPatientsShowDiagnoses = !m_doctorsPatientsShowDiagnoses;
        });

        m_buttonControlledPatientsShowDiagnoses.GetComponentInChildren<IconButtonController>().SetOnClickedDelegate(() =>
        {
            m_controlledPatientsShowDiagnoses = !m_controlledPatientsShowDiagnoses;
        });

        // The m_initialized guard lets LateInit create the segments once, whichever of Start or
        // Update reaches it first.
        if (!m_initialized)
        {
            LateInit();
        }
    }

    private bool m_initialized = false;

    public void Update()
    {
        if (!m_initialized)
        {
            LateInit();
        }

        // The list updates run before the scrollers, so page counts and headings use this frame's
        // patient totals.
        SetModeLevel(m_hardCoreModeIcon, m_textHardCoreModeName);

        UpdateDoctorsPatients();
        UpdateControlledPatients();
        UpdateScrollingDoctors();
        UpdateScrollingControlled();

        // Each help icon fills the static tooltip while its own hover delay reports that a tooltip
        // is due.
        if (m_helpIconDoctorsPatients.GetComponent<HoverTooltipDelay>().ShouldShowToolTip())
        {
            TooltipManager.Instance.GetTooltipComponent<TooltipStatic>().UpdateData();
        }

        if (m_helpIconControlledPatients.GetComponent<HoverTooltipDelay>().ShouldShowToolTip())
        {
            TooltipManager.Instance.GetTooltipComponent<TooltipStatic>().UpdateData();
        }

        if (m_helpIconControlledDoctors.GetComponent<HoverTooltipDelay>().ShouldShowToolTip())
        {
            TooltipManager.Instance.GetTooltipComponent<TooltipStatic>().UpdateData();
        }
    }

    /// <summary>
    /// The flag stops CreatePatientSegments from building a second set of portraits.
    /// </summary>
    private void LateInit()
    {
        CreatePatientSegments();

        m_initialized = true;
    }

    /// <summary>
    /// Pages the doctor's-patients grid and writes its heading, adding a page counter only when
    /// there is more than one page.
    /// </summary>
    private void UpdateScrollingDoctors()
    {
        // update scroller
        int currentPage = 1 + m_doctorPatientsStartIndex / PATIENT_PORTRAIT_SLOTS;
        // Example: 17 patients give 1 + 16/8 = 3 pages. With zero patients, 1 + (-1)/8 is 1,
        // because integer division truncates toward zero, so an empty list still has one page.
        int pageCount = 1 + (m_doctorPatientCount-1) / PATIENT_PORTRAIT_SLOTS;
        // A shorter list (fewer patients, another doctor) moves the view back to its last page.
        if (currentPage > pageCount)
        {
            m_doctorPatientsStartIndex = (pageCount - 1) * PATIENT_PORTRAIT_SLOTS;
            currentPage = pageCount;
        }

        // Wheel input counts only while the cursor is over this panel. Positive scroll goes back a
        // page and negative goes forward; the page checks stop moves past either end.
        if(m_doctorsPatientsPanel.GetComponent<CursorTracker>().m_isCursorOver)
        {
            var scroll = MapEditorUIController.Instance.m_scroll;
            if (scroll > 0 && currentPage > 1)
            {
                m_doctorPatientsStartIndex -= PATIENT_PORTRAIT_SLOTS; ;
                UISoundManager.sm_instance.PlaySoundEvent("SFX_UI_SCROLL_DOWN");
            }
            if (scroll < 0 && currentPage < pageCount)
            {
                m_doctorPatientsStartIndex += PATIENT_PORTRAIT_SLOTS;
                UISoundManager.sm_instance.PlaySoundEvent("SFX_UI_SCROLL_UP");
            }
        }

        if (pageCount > 1)
        {
            // Reusing the cached builder avoids a new builder each frame, and setting Length to 0
            // clears it. Example: start index 8 with 17 patients appends " 2/3" to the localized
            // heading.
            m_cachedStringBuilder.Length = 0;

            m_cachedStringBuilder.Append(StringTable.GetInstance().GetLocalizedText("SEGMENT_HEADING_DOCTORS_PATIENTS"));
            m_cachedStringBuilder.Append(" ");
            m_cachedStringBuilder.Append(currentPage);
            m_cachedStringBuilder.Append("/");
            m_cachedStringBuilder.Append(pageCount);
            m_doctorsPatientsHeadingText.GetComponent<Text>().text = m_cachedStringBuilder.ToString();
        }
        else
        {
            m_doctorsPatientsHeadingText.GetComponent<Text>().text = StringTable.GetInstance().GetLocalizedText("SEGMENT_HEADING_DOCTORS_PATIENTS");
        }

        // The controlled-doctors heading is rewritten each frame and never gets a page counter.
        m_controlledDoctorsHeadingText.GetComponent<Text>().text = StringTable.GetInstance().GetLocalizedText("SEGMENT_HEADING_CONTROLLED_DOCTORS");
    }

    /// <summary>
    /// Same paging and heading logic as UpdateScrollingDoctors, applied to the list of all
    /// player-controlled patients.
    /// </summary>
    private
    void UpdateScrollingControlled()
    {
        // update scroller
        int currentPage = 1 + m_controlledPatientsStartIndex / PATIENT_PORTRAIT_SLOTS;
        int pageCount = 1 + (m_controlledPatientCount-1) / PATIENT_PORTRAIT_SLOTS;
        // Needed when the list shrinks below the current page, so the grid does not stay on an
        // empty page.
        if (currentPage > pageCount)
        {
            m_controlledPatientsStartIndex = (pageCount - 1) * PATIENT_PORTRAIT_SLOTS;
            currentPage = pageCount;
        }

        if (m_controlledPatientsPanel.GetComponent<CursorTracker>().m_isCursorOver)
        {
            var scroll = MapEditorUIController.Instance.m_scroll;
            if (scroll > 0 && currentPage > 1)
            {
                m_controlledPatientsStartIndex -= PATIENT_PORTRAIT_SLOTS; ;
                UISoundManager.sm_instance.PlaySoundEvent("SFX_UI_SCROLL_DOWN");
            }
            if (scroll < 0 && currentPage < pageCount)
            {
                m_controlledPatientsStartIndex += PATIENT_PORTRAIT_SLOTS;
                UISoundManager.sm_instance.PlaySoundEvent("SFX_UI_SCROLL_UP");
            }
        }

        if (pageCount > 1)
        {
            m_cachedStringBuilder.Length = 0;

            m_cachedStringBuilder.Append(StringTable.GetInstance().GetLocalizedText("SEGMENT_HEADING_CONTROLLED_PATIENTS"));
            m_cachedStringBuilder.Append(" ");
            m_cachedStringBuilder.Append(currentPage);
            m_cachedStringBuilder.Append("/");
            m_cachedStringBuilder.Append(pageCount);
            m_controlledPatientsHeadingText.GetComponent<Text>().text = m_cachedStringBuilder.ToString();
        }
        else
        {
            m_controlledPatientsHeadingText.GetComponent<Text>().text = StringTable.GetInstance().GetLocalizedText("SEGMENT_HEADING_CONTROLLED_PATIENTS");
        }
    }

    /// <summary>
    /// Maps the level from HardCoreModePanelController.GetHardCoreModeLevel onto an icon and a
    /// localized mode name; any value other than 1 to 3 falls to the beginner text. Calling
    /// GetHardCoreModeLevel also rewrites the level stored in the hospital state. For levels 0 to
    /// 2, this panel uses different icon IDs from the hard-core panel.
    /// </summary>
    public void SetModeLevel(GameObject modeIcon, GameObject modeNameText)
    {
        int hardCoreModeLevel = HardCoreModePanelController.GetHardCoreModeLevel();

        if (hardCoreModeLevel == 3)
        {
            modeIcon.GetComponent<IconController>().SetIcon(2468);
            modeNameText.GetComponent<Text>().text = StringTable.GetInstance().GetLocalizedText("HARDCORE_MODE");
        }
        else if (hardCoreModeLevel == 2)
        {
            modeIcon.GetComponent<IconController>().SetIcon(2469);
            modeNameText.GetComponent<Text>().text = StringTable.GetInstance().GetLocalizedText("MEDIUM_MODE");
        }
        else if (hardCoreModeLevel == 1)
        {
            modeIcon.GetComponent<IconController>().SetIcon(2470);
            modeNameText.GetComponent<Text>().text = StringTable.GetInstance().GetLocalizedText("EASY_MODE");
        }
        else
        {
            modeIcon.GetComponent<IconController>().SetIcon(2471);
            modeNameText.GetComponent<Text>().text = StringTable.GetInstance().GetLocalizedText("BEGINNER_MODE");
        }
    }

    /// <summary>
    /// Builds both grids from the same portrait prefab, parented to their panels, and replaces both
    /// lists with the new objects.
    /// </summary>
    public void CreatePatientSegments()
    {
        m_controlledPatientSegments = new List<GameObject>();
        m_doctorsPatientSegments = new List<GameObject>();

        for (int i = 0; i < PATIENT_PORTRAIT_SLOTS; i++)
        {
            GameObject patient = GameObject.Instantiate(StreamingAssetManager.GetInstance().m_segmentItemControlledPatientPortraitPrefab, m_doctorsPatientsPanel.transform);
            // Scale is set to one after parenting, so each portrait keeps its prefab size under
            // the panel.
            patient.transform.GetComponent<RectTransform>().localScale = Vector3.one;

            // Slot i sits at column i % 4 and row i / 4. For example, slot 5 is column 1, row 1,
            // at (60, -120).
            int column = i % 4;
            int row = i / 4;

            patient.GetComponent<RectTransform>().anchoredPosition = new Vector2(60 * column, -35 - 85 * row);
            m_doctorsPatientSegments.Add(patient);
        }

        // The second grid repeats the layout for the controlled-patients panel.
        for (int i = 0; i < PATIENT_PORTRAIT_SLOTS; i++)
        {
            GameObject patient = GameObject.Instantiate(StreamingAssetManager.GetInstance().m_segmentItemControlledPatientPortraitPrefab, m_controlledPatientsPanel.transform);
            patient.transform.GetComponent<RectTransform>().localScale = Vector3.one;

            int column = i % 4;
            int row = i / 4;

            patient.GetComponent<RectTransform>().anchoredPosition = new Vector2(60 * column, -35 - 85 * row);
            m_controlledPatientSegments.Add(patient);
        }
    }

    private
    void UpdateDoctorsPatients()
    {
        // Both the selection and its entity must be non-null; otherwise every doctor's-patient
        // slot and the heading warning are hidden.
        if (Hospital.Instance.m_state.m_selectedControlledDoctor != null && Hospital.Instance.m_state.m_selectedControlledDoctor.GetEntity() != null)
        {
            // Past and hospitalized patients are included and leaving ones are not, so the result
            // can include patients of other doctors, which are flagged as barred below.
            PatientsOfADoctor patientsOfDoctor = Hospital.Instance.GetPatientsOfADoctor(Hospital.Instance.m_state.m_selectedControlledDoctor.GetEntity(), false, true, true);

            // index is each patient's position in the full list. Only positions from the start
            // index through the next seven get a slot.
            int index = 0;

            bool anyCriticalPatients = false;
            bool anyPatientsWaitingForDecision = false;

            foreach (var controlledPatient in patientsOfDoctor.m_currentPatients)
            {
                BehaviorPatient behavior = controlledPatient.GetComponent<BehaviorPatient>();
                ProcedureComponent procedure = controlledPatient.GetComponent<ProcedureComponent>();
                HospitalizationComponent hospitalization = controlledPatient.GetComponent<HospitalizationComponent>();

                // This time grows for every listed patient each frame, including those not on the
                // current page.
                behavior.m_state.m_shownInControlledUITime += Time.deltaTime;
                // Patients with planned or active procedures, lab procedures included, never raise
                // the heading warning, even if critical.
                bool patientIsDoingSomething = procedure.m_state.m_procedureQueue.m_plannedTreatmentStates.Count > 0
                    || procedure.m_state.m_procedureQueue.m_plannedExaminationStates.Count > 0
                    || procedure.m_state.m_procedureQueue.m_activeExamination != null
                    || procedure.m_state.m_procedureQueue.m_labProcedures.Count > 0;

                // Each flag stops being tested once set. Together the two flags choose the heading
                // icon, with critical taking precedence over waiting.
                if (!anyCriticalPatients && !patientIsDoingSomething
                    && ControlledPatientPortraitSegmentController.ShowAsCritical(controlledPatient))
                {
                    anyCriticalPatients = true;
                }

                if (!anyPatientsWaitingForDecision && !patientIsDoingSomething
                     && ControlledPatientPortraitSegmentController.IsWaitingForPlayer(controlledPatient))
                {
                    anyPatientsWaitingForDecision = true;
                }

                // Barred marks a listed patient whose own doctor is not the selected one; the
                // portrait receives this flag.
                bool barredPatient = behavior.m_state.m_doctor != Hospital.Instance.m_state.m_selectedControlledDoctor.GetEntity();

                // Example: start index 8 puts list index 10 in slot 2. Indexes below 8, or from 16
                // up, get no slot.
                if (index - m_doctorPatientsStartIndex >= 0 && index - m_doctorPatientsStartIndex < PATIENT_PORTRAIT_SLOTS)
                {
                    m_doctorsPatientSegments[index - m_doctorPatientsStartIndex].SetActive(true);
                    m_doctorsPatientSegments[index - m_doctorPatientsStartIndex].GetComponent<ControlledPatientPortraitSegmentController>().UpdatePatient(controlledPatient, m_doctorsPatientsShowDiagnoses, barredPatient);
                }

                ++index;
            }

            // update count on m_doctorPatientCount, disable segments out of range, update heading warning icon
            m_doctorPatientCount = index;
            // Hides the slots after the last filled one. Example: 11 patients with start 8 fill
            // slots 0 to 2, so 3 to 7 are hidden. Math.Max stops the loop start going negative
            // when the start index is past the count, which hides every slot.
            for (int i = Math.Max(0, index - m_doctorPatientsStartIndex); i < m_doctorsPatientSegments.Count; i++)
            {
                m_doctorsPatientSegments[i].SetActive(false);
            }
            // The icon shows if either flag is set, and the red warning wins over the check icon.
            m_doctorsPatientsHeadingWarningIcon.SetActive(anyCriticalPatients || anyPatientsWaitingForDecision);
            if (anyCriticalPatients)
            {
                m_doctorsPatientsHeadingWarningIcon.GetComponent<IconController>().SetIcon(IconManager.ICON_WARNING_RED); // warning
            }
            else if (anyPatientsWaitingForDecision)
            {
                m_doctorsPatientsHeadingWarningIcon.GetComponent<IconController>().SetIcon(IconManager.ICON_CHECKED); // check
            }
        }
        else
        {
            // No controlled doctor selected, disable all icons
            foreach (GameObject segment in m_doctorsPatientSegments)
            {
                segment.SetActive(false);
            }
            m_doctorsPatientsHeadingWarningIcon.SetActive(false);
        }
    }

    /// <summary>
    /// Scans every hospital character and keeps only those with a BehaviorPatient in PlayerControl.
    /// It fills the controlled grid with the same windowing and warning rules as the doctor's list,
    /// but never marks a patient barred.
    /// </summary>
    private
    void UpdateControlledPatients()
    {
        int index = 0;

        bool anyCriticalPatients = false;
        bool anyPatientsWaitingForDecision = false;

        // iterate all controlled patients
        foreach (var patientObject in Hospital.Instance.m_characters)
        {
            BehaviorPatient behavior = patientObject.GetComponent<BehaviorPatient>();
            // Characters without BehaviorPatient, and patients not under player control, are
            // skipped before counting, so they take no slot and set no flag.
            if (behavior == null) continue;

            if (behavior.m_state.m_controlMode != PatientControlMode.PlayerControl) continue;

            ProcedureComponent procedure = patientObject.GetComponent<ProcedureComponent>();
            behavior.m_state.m_shownInControlledUITime += Time.deltaTime;
            // As in the doctor's list, pending lab procedures also count as being busy here.
            bool patientIsDoingSomething = patientObject.GetComponent<ProcedureComponent>().m_state.m_procedureQueue.m_plannedTreatmentStates.Count > 0
                    || patientObject.GetComponent<ProcedureComponent>().m_state.m_procedureQueue.m_plannedExaminationStates.Count > 0
                    || patientObject.GetComponent<ProcedureComponent>().m_state.m_procedureQueue.m_activeExamination != null
                    || patientObject.GetComponent<ProcedureComponent>().m_state.m_procedureQueue.m_labProcedures.Count > 0;

            if (!anyCriticalPatients && !patientIsDoingSomething
                && ControlledPatientPortraitSegmentController.ShowAsCritical(patientObject))
            {
                anyCriticalPatients = true;
            }

            if (!anyPatientsWaitingForDecision && !patientIsDoingSomething
                 && ControlledPatientPortraitSegmentController.IsWaitingForPlayer(patientObject))
            {
                anyPatientsWaitingForDecision = true;
            }

            // As in the doctor's list, index minus the start index picks the slot.
            if (index - m_controlledPatientsStartIndex >= 0 && index - m_controlledPatientsStartIndex < PATIENT_PORTRAIT_SLOTS)
            {
                m_controlledPatientSegments[index - m_controlledPatientsStartIndex].SetActive(true);
                m_controlledPatientSegments[index - m_controlledPatientsStartIndex].GetComponent<ControlledPatientPortraitSegmentController>().UpdatePatient(patientObject, m_controlledPatientsShowDiagnoses, false);
            }
            ++index;
        }

        // update count on m_controlledPatientCount, disable segments out of range, update heading warning icon
        m_controlledPatientCount = index;
        // Same trailing-slot hiding and Math.Max guard as the doctor's list.
        for (int i = Math.Max(0, index - m_controlledPatientsStartIndex); i < m_controlledPatientSegments.Count; i++)
        {
            m_controlledPatientSegments[i].SetActive(false);
        }
        m_controlledPatientsHeadingWarningIcon.SetActive(anyCriticalPatients || anyPatientsWaitingForDecision);
        if (anyCriticalPatients)
        {
            m_controlledPatientsHeadingWarningIcon.GetComponent<IconController>().SetIcon(IconManager.ICON_WARNING_RED);  // warning
        }
        else if (anyPatientsWaitingForDecision)
        {
            m_controlledPatientsHeadingWarningIcon.GetComponent<IconController>().SetIcon(IconManager.ICON_CHECKED); // check
        }
    }
}
