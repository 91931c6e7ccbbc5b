/*
 * Drives a patient's examinations panel, which has two paged segments: one lists the examinations
 * open to the patient, and one lists the patient's queue of planned, active, lab and finished
 * examinations. UpdateExaminations is meant to run once per frame with the patient entity. It
 * compares the queue counts with the counts cached on the previous call, and lays the segments out
 * again and rebinds their buttons only when a count changed or a dirty flag is set. On every call
 * it repaints the items on the current pages, pulses the icons of running examinations and
 * refreshes hover tooltips. Button clicks go by item index to the two delegates set through the
 * setter methods. Init must run first, because UpdateExaminations calls UpdateSegments on the
 * SegmentedPanelController that Init adds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GLib;
using UnityEngine;
using UnityEngine.UI;
using Lopital;

public class ExaminationsPanelController : MonoBehaviour
{
    /// <summary>
    /// Both objects must carry a SegmentController. The first shows the examinations open to the
    /// patient. The second shows, in this order, planned examinations, the active examination, lab
    /// procedures and finished examinations.
    /// </summary>
    public GameObject m_availableExaminationsStaticSegment;
    public GameObject m_activeExaminationsStaticSegment;

    /// <summary>
    /// Starts at -1 so the first UpdateExaminations call always sees a changed count and lays out
    /// both segments, even when the queue is empty (0 != -1).
    /// </summary>
    private int m_plannedExaminationsCount = -1;
    private int m_activeExaminationsCount;
    private int m_finishedExaminationsCount;
    private int m_recommendedExaminationsCount;

    /// <summary>
    /// Adds a five-segment SegmentedPanelController to this object. UpdateExaminations later
    /// fetches it with GetComponent to call UpdateSegments.
    /// </summary>
    public void Init()
    {
        SegmentedPanelController buttonSegmentController = this.gameObject.AddComponent<SegmentedPanelController>();
        buttonSegmentController.Init();
        buttonSegmentController.SetSegmentCount(5);
    }

    public void ResetPages()
    {
        // Only the first segment is null-checked, so the second segment is expected to be assigned
        // whenever the first one is.
        if (m_availableExaminationsStaticSegment != null)
        {
            m_availableExaminationsStaticSegment.GetComponent<SegmentController>().ResetPage();
            m_activeExaminationsStaticSegment.GetComponent<SegmentController>().ResetPage();
        }
    }

    /// <summary>
    /// Stays null until the setters run. Each click handler reads the field when the click happens,
    /// so a delegate set after the buttons were bound still receives the clicks.
    /// </summary>
    private ExaminationsPanelControllerDelegate m_delegateOnRecommendedClicked;
    private ExaminationsPanelControllerDelegate m_delegateOnPlannedClicked;
    /// <summary>
    /// Accumulated seconds that feed the sine pulse of running examination icons.
    /// </summary>
    private double m_animationTime;

    public void UpdateExaminations(Entity patient)
    {
        // Grows by one frame's delta on each call, so the pulse keeps its speed only if the method
        // runs once per frame.
        m_animationTime += Time.deltaTime;
        ProcedureComponent procedureComponent = patient.GetComponent<ProcedureComponent>();
        BehaviorPatient patientBehavior = patient.GetComponent<BehaviorPatient>();
        HospitalizationComponent hospitalizationComponent = patient.GetComponent<HospitalizationComponent>();


        // Rebuilds the examination availability once after the patient behaviour marks its
        // examinations as changed, then clears that mark.
        if (patientBehavior.m_examinationsDirty)
        {
            procedureComponent.UpdateAllExaminationsForMedicalCondition(patientBehavior.m_state.m_medicalCondition, 8);
            patientBehavior.m_examinationsDirty = false;
        }


        // The active count adds one when an examination is running to the number of lab
        // procedures. For example, 2 lab procedures plus a running examination give 3.
        int newPlannedExaminationsCount = procedureComponent.m_state.m_procedureQueue.m_plannedExaminationStates.Count;
        int newActiveExaminationsCount = procedureComponent.m_state.m_procedureQueue.m_labProcedures.Count + (procedureComponent.m_state.m_procedureQueue.m_activeExamination != null ? 1 : 0);
        int newFinishedExaminationsCount = procedureComponent.m_state.m_procedureQueue.m_finishedExaminations.Count;
        // Stays 0 when the condition has no hidden symptoms. The first segment is then laid out
        // empty, and its paint loop is skipped because availableExaminations stays null.
        int newRecommendedExaminationsCount = 0;

        List<GameDBExamination> availableExaminations = null;
        FakeMap<GameDBExamination, ProcedureSceneAvailability> availableExaminationsProcedures = procedureComponent.m_examinationAvailability;
        // The list is built only while symptoms are still hidden. The second argument tells
        // whether a diagnosis already exists. If the list size differs from the availability map,
        // the map is rebuilt so that the later loop over the map's keys lines up with the laid-out
        // count.
        if (patient.GetComponent<BehaviorPatient>().m_state.m_medicalCondition.GetNumberOfHiddenSymptoms() > 0)
        {
            availableExaminations = procedureComponent.GetAllExaminationsForMedicalCondition(patient.GetComponent<BehaviorPatient>().m_state.m_medicalCondition, patient.GetComponent<BehaviorPatient>().m_state.m_medicalCondition.m_diagnosedMedicalCondition != null);
            newRecommendedExaminationsCount = availableExaminations.Count;
            if (availableExaminations.Count != availableExaminationsProcedures.Count)
            {
                procedureComponent.UpdateAllExaminationsForMedicalCondition(patient.GetComponent<BehaviorPatient>().m_state.m_medicalCondition, 8);
            }
        }

        // When the flag was clear on entry, the else branch sets it. The refresh block below
        // therefore always runs on such a call.
        if (patient.GetComponent<ProcedureComponent>().m_examinationAvailabilityDirty)
        {
            procedureComponent.UpdateAllExaminationsForMedicalCondition(patient.GetComponent<BehaviorPatient>().m_state.m_medicalCondition, -1);
        }
        else
        {
            // this should be cleared later this frame, but for the time being we just make sure this stays dirty, so we can get rebuilding
            patient.GetComponent<ProcedureComponent>().m_examinationAvailabilityDirty = true;
        }

        // True when any queue count differs from the previous call, or when either segment has set
        // its own dirty flag.
        bool anyActionPerformed = newPlannedExaminationsCount != m_plannedExaminationsCount ||
            newActiveExaminationsCount != m_activeExaminationsCount ||
            newFinishedExaminationsCount != m_finishedExaminationsCount ||
            newRecommendedExaminationsCount != m_recommendedExaminationsCount ||
            m_availableExaminationsStaticSegment.GetComponent<SegmentController>().m_dirty ||
            m_activeExaminationsStaticSegment.GetComponent<SegmentController>().m_dirty;


        // The refresh runs even without count changes when an availability flag is set. In that
        // case the layout is kept, but the page text and the button listeners are refreshed.
        if (anyActionPerformed || patient.GetComponent<ProcedureComponent>().m_examinationAvailabilityDirty || procedureComponent.m_examinationAvailabilityUIDirty)
        {
            // The flags are cleared before the rebuild, so anything that marks a segment dirty
            // later triggers the next refresh.
            m_availableExaminationsStaticSegment.GetComponent<SegmentController>().m_dirty = false;
            m_activeExaminationsStaticSegment.GetComponent<SegmentController>().m_dirty = false;
            procedureComponent.m_examinationAvailabilityUIDirty = false;

            if (anyActionPerformed)
            {
                // The second segment's item count is planned + active + finished. This matches the
                // number of slots the four paint loops below advance through. For example, 1
                // planned, an active count of 3 and 2 finished give 6 items.
                m_availableExaminationsStaticSegment.GetComponent<SegmentController>().SetLayout(newRecommendedExaminationsCount, 2);
                m_activeExaminationsStaticSegment.GetComponent<SegmentController>().SetLayout(newPlannedExaminationsCount + newActiveExaminationsCount + newFinishedExaminationsCount, 2);
                GetComponent<SegmentedPanelController>().UpdateSegments();
            }

            m_availableExaminationsStaticSegment.GetComponent<SegmentController>().UpdatePageText();
            m_activeExaminationsStaticSegment.GetComponent<SegmentController>().UpdatePageText();


            // Available examinations
            for (int i = 0; i < newRecommendedExaminationsCount; ++i)
            {
                // Only items on the current page get listeners. Here i is the item's index across
                // all pages, and that index is what the delegate receives.
                if (m_availableExaminationsStaticSegment.GetComponent<SegmentController>().IsInRange(i))
                {
                    Button yesButton = m_availableExaminationsStaticSegment.GetComponent<SegmentController>().GetItemComponent<Button>(i);
                    if (yesButton != null)
                    {
                        // A per-iteration copy is needed because the lambda would otherwise
                        // capture the shared loop variable and report its final value for every
                        // button.
                        int indexForCallback = i;
                        // Clearing the old listeners first keeps repeated refreshes from stacking
                        // several handlers on the same reused button.
                        yesButton.onClick.RemoveAllListeners();
                        yesButton.onClick.AddListener(() =>
                        {
                            if (m_delegateOnRecommendedClicked != null)
                            { m_delegateOnRecommendedClicked(indexForCallback); }
                        });
                    }
                }
            }

            // Active examinations
            for (int i = 0; i < newPlannedExaminationsCount; ++i)
            {
                // Only the first newPlannedExaminationsCount slots get click handlers. Planned
                // examinations are painted first, so only they are clickable through the planned
                // delegate.
                if (m_activeExaminationsStaticSegment.GetComponent<SegmentController>().IsInRange(i))
                {
                    Button yesButton = m_activeExaminationsStaticSegment.GetComponent<SegmentController>().GetItemComponent<Button>(i);
                    if (yesButton != null)
                    {
                        int indexForCallback = i;
                        yesButton.onClick.RemoveAllListeners();
                        yesButton.onClick.AddListener(() =>
                        {
                            if (m_delegateOnPlannedClicked != null)
                            { m_delegateOnPlannedClicked(indexForCallback); }
                        });
                    }
                }
            }
        }


        // Slot index in the first segment. It advances for every key, even for items off the
        // current page, so each examination keeps its absolute position.
        int foundAvailableExaminations = 0;
        if (availableExaminations != null)
        {
            // Walks the availability map's keys rather than availableExaminations. The map rebuild
            // above is what keeps the two the same length.
            foreach (GameDBExamination examination in availableExaminationsProcedures.m_keys)
            {
                if (m_availableExaminationsStaticSegment.GetComponent<SegmentController>().IsInRange(foundAvailableExaminations))
                {
                    Color finalColor = UISettings.Instance.EXAMINATION_COLOR_SUCCESSFUL;
                    bool interactible = true;
                    // An unavailable examination is painted dark gray and made non-interactive.
                    // Its tooltip shows the real availability reason, while available items go
                    // through CheckTooltip, which always reports AVAILABLE.
                    if (!ProcedureScene.IsProcedureAvailable(availableExaminationsProcedures[examination]))
                    {
                        finalColor = UISettings.Instance.SYMPTOM_COLOR_DARK_GRAY;
                        interactible = false;
                        UnavailableTooltip(m_availableExaminationsStaticSegment, examination, foundAvailableExaminations, procedureComponent.m_examinationAvailability[examination]);
                    }

                    // Custom sprites are used only when both the small and the big asset refs
                    // exist. Otherwise the item falls back to the examination's icon index.
                    if (examination.CustomIconBigAssetRef != null && examination.CustomIconSmallAssetRef != null)
                    {
                        m_availableExaminationsStaticSegment.GetComponent<SegmentController>().SetItem(foundAvailableExaminations,
                            IconManager.Instance.GetIcon(examination.CustomIconSmallAssetRef.XmlID), IconManager.Instance.GetIcon(examination.CustomIconBigAssetRef.XmlID),
                            interactible ? SegmentItemInteractivity.INTERACTIVE : SegmentItemInteractivity.UNAVAILABLE, StringTable.GetInstance().GetLocalizedText(examination), true);
                    }
                    else
                    {
                        m_availableExaminationsStaticSegment.GetComponent<SegmentController>().SetItem(foundAvailableExaminations,
                            examination.IconIndex, interactible ? SegmentItemInteractivity.INTERACTIVE : SegmentItemInteractivity.UNAVAILABLE, StringTable.GetInstance().GetLocalizedText(examination), true);
                    }

                    // Image component 1 of the item is the one recoloured for the examination's
                    // state.
                    m_availableExaminationsStaticSegment.GetComponent<SegmentController>().GetItemImageComponent(foundAvailableExaminations, 1).color = finalColor;

                    if (interactible)
                    {
                        CheckTooltip(m_availableExaminationsStaticSegment, examination, foundAvailableExaminations, ProcedureReservationStatus.NONE, false);
                    }
                        
                    // The hover check is passed INTERACTIVE even for items just marked
                    // unavailable.
                    UIManager.CheckHover(m_availableExaminationsStaticSegment, foundAvailableExaminations, SegmentItemInteractivity.INTERACTIVE);
                }

                ++foundAvailableExaminations;
            }
        }

        // Active examination planned
        int foundExaminations = 0;
        // The loops must fill slots in this order: planned, active, lab, finished. The layout
        // count and the planned-click indices depend on that order.
        foreach (var plannedExamination in procedureComponent.m_state.m_procedureQueue.m_plannedExaminationStates) // planned examinations (still blinking)
        {
            if (m_activeExaminationsStaticSegment.GetComponent<SegmentController>().IsInRange(foundExaminations))
            {
                if (plannedExamination.m_examination.Entry.CustomIconBigAssetRef != null && plannedExamination.m_examination.Entry.CustomIconSmallAssetRef != null)
                {
                    m_activeExaminationsStaticSegment.GetComponent<SegmentController>().SetItem(foundExaminations,
                        IconManager.Instance.GetIcon(plannedExamination.m_examination.Entry.CustomIconSmallAssetRef.XmlID), IconManager.Instance.GetIcon(plannedExamination.m_examination.Entry.CustomIconBigAssetRef.XmlID),
                        SegmentItemInteractivity.INTERACTIVE, StringTable.GetInstance().GetLocalizedText(plannedExamination.m_examination.Entry), true);
                }
                else
                {
                    m_activeExaminationsStaticSegment.GetComponent<SegmentController>().SetItem(foundExaminations,
                        plannedExamination.m_examination.Entry.IconIndex, SegmentItemInteractivity.INTERACTIVE, StringTable.GetInstance().GetLocalizedText(plannedExamination.m_examination.Entry), true);
                }

                // A skipped planned examination keeps its interactive state and its click handler
                // but is drawn in the disabled colour. Its skipped flag is also passed to the
                // tooltip.
                if (plannedExamination.m_skipped)
                {
                    m_activeExaminationsStaticSegment.GetComponent<SegmentController>().GetItemImageComponent(foundExaminations, 1).color = UISettings.Instance.COLOR_DISABLED;
                }
                else
                {
                    m_activeExaminationsStaticSegment.GetComponent<SegmentController>().GetItemImageComponent(foundExaminations, 1).color = UISettings.Instance.EXAMINATION_COLOR_SUCCESSFUL;

                }

                CheckTooltip(m_activeExaminationsStaticSegment, plannedExamination.m_examination.Entry, foundExaminations, plannedExamination.m_reservationStatus, plannedExamination.m_skipped);
                UIManager.CheckHover(m_activeExaminationsStaticSegment, foundExaminations, SegmentItemInteractivity.INTERACTIVE);
            }

            ++foundExaminations;
        }

        // Active examination not planned (blinking) -- should be 1 max
        if (procedureComponent.m_state.m_procedureQueue.m_activeExamination != null)
        {
            // A running examination is shown non-interactive with the hazard colour. Its icon size
            // pulses around the base size.
            if (m_activeExaminationsStaticSegment.GetComponent<SegmentController>().IsInRange(foundExaminations))
            {
                if (procedureComponent.m_state.m_procedureQueue.m_activeExamination.Entry.CustomIconBigAssetRef != null && procedureComponent.m_state.m_procedureQueue.m_activeExamination.Entry.CustomIconSmallAssetRef != null)
                {
                    m_activeExaminationsStaticSegment.GetComponent<SegmentController>().SetItem(foundExaminations,
                        IconManager.Instance.GetIcon(procedureComponent.m_state.m_procedureQueue.m_activeExamination.Entry.CustomIconSmallAssetRef.XmlID), IconManager.Instance.GetIcon(procedureComponent.m_state.m_procedureQueue.m_activeExamination.Entry.CustomIconBigAssetRef.XmlID),
                        SegmentItemInteractivity.DISABLED, StringTable.GetInstance().GetLocalizedText(procedureComponent.m_state.m_procedureQueue.m_activeExamination.Entry), true);
                }
                else
                {
                    m_activeExaminationsStaticSegment.GetComponent<SegmentController>().SetItem(foundExaminations,
                        procedureComponent.m_state.m_procedureQueue.m_activeExamination.Entry.IconIndex, SegmentItemInteractivity.DISABLED, StringTable.GetInstance().GetLocalizedText(procedureComponent.m_state.m_procedureQueue.m_activeExamination.Entry), true);
                }

                m_activeExaminationsStaticSegment.GetComponent<SegmentController>().GetItemImageComponent(foundExaminations, 1).color = UISettings.Instance.SYMPTOM_COLOR_HAZARD_COLLAPSE;
                // The sine term is truncated to an int and then rounded toward zero to an even
                // number. For example, a scale of 8 and sin = 0.7 give 5.6, then 5, then 4, so a
                // 60-pixel icon becomes 64 by 64.
                int iconScale = (int)((UISettings.Instance.ICON_PULSE_SCALE * (float)Math.Sin(m_animationTime * UISettings.Instance.ICON_PULSE_FREQUENCY))) / 2 * 2;
                // The base icon is 60 pixels in BIG segments and 30 pixels otherwise.
                int iconSize = m_activeExaminationsStaticSegment.GetComponent<SegmentController>().m_segmentSize == SegmentSize.BIG ? 60 : 30;
                m_activeExaminationsStaticSegment.GetComponent<SegmentController>().GetItemComponent<Image>(foundExaminations, 1).rectTransform.sizeDelta = new Vector3(iconSize + iconScale, iconSize + iconScale, 1.0F);

                CheckTooltip(m_activeExaminationsStaticSegment, procedureComponent.m_state.m_procedureQueue.m_activeExamination.Entry, foundExaminations, ProcedureReservationStatus.NONE, false);
            }

            // Advances even when the item is off the current page, so the lab and finished items
            // keep their absolute slot indices.
            ++foundExaminations;
        }

        // Called just before the lab procedure list is read for painting.
        procedureComponent.CheckLabProcedures();
        // Active examination being processed
        foreach (var labTest in procedureComponent.m_state.m_procedureQueue.m_labProcedures)
        {
            // Lab items show the examination's LabTestingExaminationRef entry, both for the icon
            // and name and for the tooltip, rather than the examination itself.
            if (m_activeExaminationsStaticSegment.GetComponent<SegmentController>().IsInRange(foundExaminations))
            {
                if (labTest.GetEntity().m_state.m_examination.Entry.LabTestingExaminationRef.Entry.CustomIconBigAssetRef != null && labTest.GetEntity().m_state.m_examination.Entry.LabTestingExaminationRef.Entry.CustomIconSmallAssetRef != null)
                {
                    m_activeExaminationsStaticSegment.GetComponent<SegmentController>().SetItem(foundExaminations,
                        IconManager.Instance.GetIcon(labTest.GetEntity().m_state.m_examination.Entry.LabTestingExaminationRef.Entry.CustomIconSmallAssetRef.XmlID), IconManager.Instance.GetIcon(labTest.GetEntity().m_state.m_examination.Entry.LabTestingExaminationRef.Entry.CustomIconBigAssetRef.XmlID),
                        SegmentItemInteractivity.DISABLED, StringTable.GetInstance().GetLocalizedText(labTest.GetEntity().m_state.m_examination.Entry.LabTestingExaminationRef.Entry), true);
                }
                else
                {
                    m_activeExaminationsStaticSegment.GetComponent<SegmentController>().SetItem(foundExaminations, 
                        labTest.GetEntity().m_state.m_examination.Entry.LabTestingExaminationRef.Entry.IconIndex, SegmentItemInteractivity.DISABLED, StringTable.GetInstance().GetLocalizedText(labTest.GetEntity().m_state.m_examination.Entry.LabTestingExaminationRef.Entry), true);
                }

                // Uses the same even-rounded pulse as the running examination, so all running
                // icons pulse in step.
                int iconScale = (int)((UISettings.Instance.ICON_PULSE_SCALE * (float)Math.Sin(m_animationTime * UISettings.Instance.ICON_PULSE_FREQUENCY))) / 2 * 2;
                int iconSize = m_activeExaminationsStaticSegment.GetComponent<SegmentController>().m_segmentSize == SegmentSize.BIG ? 60 : 30;
                m_activeExaminationsStaticSegment.GetComponent<SegmentController>().GetItemComponent<Image>(foundExaminations, 1).rectTransform.sizeDelta = new Vector3(iconSize + iconScale, iconSize + iconScale, 1.0F);
                m_activeExaminationsStaticSegment.GetComponent<SegmentController>().GetItemImageComponent(foundExaminations, 1).color = UISettings.Instance.SYMPTOM_COLOR_HAZARD_COLLAPSE;
              
                CheckTooltip(m_activeExaminationsStaticSegment, labTest.GetEntity().m_state.m_examination.Entry.LabTestingExaminationRef.Entry, foundExaminations, ProcedureReservationStatus.NONE, false);
            }

            ++foundExaminations;
        }


        // Finished examinations are drawn green when they revealed at least one symptom, and dark
        // gray when they revealed none.
        foreach (ExaminationState finishedExamination in procedureComponent.m_state.m_procedureQueue.m_finishedExaminations)
        {
            if (m_activeExaminationsStaticSegment.GetComponent<SegmentController>().IsInRange(foundExaminations))
            {
                if (finishedExamination.m_examination.Entry.CustomIconBigAssetRef != null && finishedExamination.m_examination.Entry.CustomIconSmallAssetRef != null)
                {
                    m_activeExaminationsStaticSegment.GetComponent<SegmentController>().SetItem(foundExaminations,
                        IconManager.Instance.GetIcon(finishedExamination.m_examination.Entry.CustomIconSmallAssetRef.XmlID), IconManager.Instance.GetIcon(finishedExamination.m_examination.Entry.CustomIconBigAssetRef.XmlID),
                        SegmentItemInteractivity.DISABLED, StringTable.GetInstance().GetLocalizedText(finishedExamination.m_examination.Entry), true);
                }
                else
                {
                    m_activeExaminationsStaticSegment.GetComponent<SegmentController>().SetItem(foundExaminations,
                        finishedExamination.m_examination.Entry.IconIndex, SegmentItemInteractivity.DISABLED, StringTable.GetInstance().GetLocalizedText(finishedExamination.m_examination.Entry), true);
                }

                Image colorToChange = m_activeExaminationsStaticSegment.GetComponent<SegmentController>().GetItemImageComponent(foundExaminations, 1);
                // Unlike the other loops, this loop tolerates a missing image component and simply
                // skips the recolouring.
                if (colorToChange != null)
                {
                    if (finishedExamination.m_discoveredSymptoms > 0)
                    {
                        colorToChange.color = UISettings.Instance.EXAMINATION_COLOR_SUCCESSFUL;
                    }
                    else
                    {
                        colorToChange.color = UISettings.Instance.SYMPTOM_COLOR_DARK_GRAY;
                    }
                }

                CheckTooltip(m_activeExaminationsStaticSegment, finishedExamination.m_examination.Entry, foundExaminations, ProcedureReservationStatus.NONE, false);
            }

            ++foundExaminations;
        }

        // Applied after all slots are written, so that visibility reflects this call's content.
        m_availableExaminationsStaticSegment.GetComponent<SegmentController>().UpdateVisibility();
        m_activeExaminationsStaticSegment.GetComponent<SegmentController>().UpdateVisibility();

        // Cached last, so the next call compares its counts against the counts this call laid out.
        m_plannedExaminationsCount = newPlannedExaminationsCount;
        m_activeExaminationsCount = newActiveExaminationsCount;
        m_finishedExaminationsCount = newFinishedExaminationsCount;
        m_recommendedExaminationsCount = newRecommendedExaminationsCount;
    }

    /// <summary>
    /// Pushes data to the shared examination tooltip only when this item's hover delay reports that
    /// the tooltip should show. Availability is always reported as AVAILABLE.
    /// </summary>
    public void CheckTooltip(GameObject segment, GameDBExamination examination, int index, ProcedureReservationStatus reservationStatus, bool skipped)
    {
        if (segment.GetComponent<SegmentController>().GetItemComponent<HoverTooltipDelay>(index).ShouldShowToolTip())
        {
            TooltipManager.Instance.GetTooltipComponent<TooltipExamination>().UpdateData(examination, ProcedureSceneAvailability.AVAILABLE, reservationStatus, skipped);
        }
    }

    /// <summary>
    /// Same hover gating as CheckTooltip, but it passes the examination's actual availability, with
    /// no reservation and no skipped state.
    /// </summary>
    public void UnavailableTooltip(GameObject segment, GameDBExamination examination, int index, ProcedureSceneAvailability availability)
    {
        if (segment.GetComponent<SegmentController>().GetItemComponent<HoverTooltipDelay>(index).ShouldShowToolTip())
        {
            TooltipManager.Instance.GetTooltipComponent<TooltipExamination>().UpdateData(examination, availability, ProcedureReservationStatus.NONE, false);
        }
    }

    /// <summary>
    /// Receives the clicked item's absolute index within its segment, counted across pages.
    /// </summary>
    public delegate void ExaminationsPanelControllerDelegate(int index);
    public void SetDelegateOnRecommendedClicked(ExaminationsPanelControllerDelegate delegateOnClicked)
    {
        m_delegateOnRecommendedClicked = delegateOnClicked;
    }

    public void SetDelegateOnPlannedClicked(ExaminationsPanelControllerDelegate delegateOnClicked)
    {
        m_delegateOnPlannedClicked = delegateOnClicked;
    }
}
