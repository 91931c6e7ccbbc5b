/*
 * Drives three UI panels, each taken from the live MonoBehaviours and opened by Panel. The panels
 * are checked against a flu patient built by Patient, whose complained-about symptoms fit several
 * diagnoses. Clicks go through Program.Run commands that name a panel field, and frame commands
 * give the panels a chance to refresh. Texts reads the visible labels named "Text" in a segment,
 * so item lists can be compared in display order. Every test starts a game first, either directly
 * or through Patient.
 */
using System.Linq;
using GLib;
using Lopital;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PatientPanelTests
{
    /// <summary>
    /// A flu patient who has told his headache: four diagnoses fit, migraine at 40%.
    /// </summary>
    private static Entity Patient()
    {
        Game.Start();
        Entity patient = new Entity("Patient", (uint)LopitalTypes.CharacterPatient);
        BehaviorPatient behavior = new BehaviorPatient(patient);
        behavior.m_state.m_medicalCondition = new MedicalCondition(Database.Instance.GetEntry<GameDBMedicalCondition>("DIAG_FLU"));
        patient.AddComponent(new GridComponent(patient));
        patient.AddComponent(behavior);
        patient.AddComponent(new ProcedureComponent(patient));
        patient.AddComponent(new HospitalizationComponent(patient));
        // Symptoms are resolved before UpdatePossibleDiagnoses, so the possible diagnoses are
        // built from what the patient complains about.
        behavior.m_state.m_medicalCondition.ResolveComplainedAboutSymptoms();
        behavior.m_state.m_medicalCondition.UpdatePossibleDiagnoses(patient, false);
        return patient;
    }

    /// <summary>
    /// The scene's panel, opened.
    /// </summary>
    private static T Panel<T>() where T : MonoBehaviour
    {
        // Takes the first live instance of the type. It is activated because Texts skips inactive
        // objects, and an inactive panel would show no labels.
        T panel = MonoBehaviour.sm_live.OfType<T>().First();
        panel.gameObject.SetActive(true);
        return panel;
    }

    private static string[] Texts(GameObject segment)
    {
        // Passing false leaves out inactive items, and only objects named "Text" count. For
        // example, an item whose label reads "Blood test" contributes that one string.
        return segment.GetComponentsInChildren<Text>(false).Where(t => t.gameObject.name == "Text").Select(t => t.text).ToArray();
    }

    [Fact]
    public void RecommendedExaminationClickedIsPlannedAndAPlannedOneClickedIsCancelled()
    {
        Entity patient = Patient();
        patient.GetComponent<BehaviorPatient>().m_state.m_controlMode = PatientControlMode.PlayerControl;
        ProcedureComponent procedures = patient.GetComponent<ProcedureComponent>();
        ExaminationsPanelController panel = Panel<ExaminationsPanelController>();
        panel.Init();
        panel.ResetPages();
        // The panel's clicks are bound to the procedure component: a click on a recommended item
        // plans that examination, and a click on a planned item cancels it.
        panel.SetDelegateOnRecommendedClicked(procedures.PlanExamination);
        panel.SetDelegateOnPlannedClicked(procedures.CancelPlannedExamination);
        // an examination with a big custom icon and no small one shows its plain icon
        Database.Instance.GetEntry<GameDBExamination>("EXM_PHYSICAL").CustomIconBigAssetRef = new GameDBAssetRef { XmlID = "physical_big" };
        panel.UpdateExaminations(patient);
        Assert.Equal(new[] { "Physical examination", "Blood test" }, Texts(panel.m_availableExaminationsStaticSegment));

        // Clicking the first recommended item plans the physical examination. After a refresh it
        // moves from the available list to the active one, leaving only the blood test available.
        Program.Run("click ExaminationsPanelController.m_availableExaminationsStaticSegment.transform[0]");
        Assert.Equal("EXM_PHYSICAL", procedures.m_state.m_procedureQueue.m_plannedExaminationStates.Single().m_examination.Entry.DatabaseID);
        panel.UpdateExaminations(patient);
        Assert.Equal(new[] { "Blood test" }, Texts(panel.m_availableExaminationsStaticSegment));
        Assert.Equal(new[] { "Physical examination" }, Texts(panel.m_activeExaminationsStaticSegment));

        // Clicking the same examination in the active list cancels it, which empties the planned
        // queue.
        Program.Run("click ExaminationsPanelController.m_activeExaminationsStaticSegment.transform[0]");
        Assert.Empty(procedures.m_state.m_procedureQueue.m_plannedExaminationStates);
    }

    [Fact]
    public void DiagnosisPercentagesOfControlledPatientsAreHiddenOnlyForThem()
    {
        Entity patient = Patient();
        DiagnosesTable table = Panel<DiagnosesTable>();
        // The table reads this patient. With m_diagnosePercentageControlled set, percentages are
        // hidden only for patients under player control; this one is not controlled yet, so
        // migraine shows 40%.
        table.m_patient = patient;
        Hospital.Instance.m_state.m_diagnosePercentageControlled = true;
        Program.Run("frames 1");
        // Row 0, column 1 is the probability cell of the top diagnosis. Its Text is kept so the
        // same label can be read again after the next frame.
        Text probability = table.GetComponent<TableController>().GetItem(0, 1).m_gameObject.GetComponentInChildren<Text>();
        Assert.Equal("40%", probability.text);

        // Putting the patient under player control turns that same cell into "?" after one frame.
        patient.GetComponent<BehaviorPatient>().m_state.m_controlMode = PatientControlMode.PlayerControl;
        Program.Run("frames 1");
        Assert.Equal("?", probability.text);
    }

    [Fact]
    public void HardCoreOptionsExcludeTheirOtherVariantAndSetTheLevel()
    {
        Game.Start();
        HardCoreModePanelController panel = Panel<HardCoreModePanelController>();
        Program.Run("frames 1");
        // Clicking "All" and then "Controlled" leaves the "All" option off, because the two
        // variants exclude each other. Together with the pulsing-hidden-symptom option, the level
        // comes out as 2 and the name shown is MEDIUM_MODE.
        Program.Run("click HardCoreModePanelController.m_diagnosePercentageButtonAll");
        Program.Run("click HardCoreModePanelController.m_diagnosePercentageButtonControlled");
        Program.Run("click HardCoreModePanelController.m_pulsingHiddenSymptomButtonAll");
        Program.Run("frames 1");
        Assert.False(Hospital.Instance.m_state.m_diagnosePercentageAll);
        Assert.Equal(2, Hospital.Instance.m_state.m_hardCoreModelevel);
        Assert.Equal(StringTable.GetInstance().GetLocalizedText("MEDIUM_MODE"), panel.m_textHardCoreModeName.GetComponent<Text>().text);
        // After these options, the critical character filter reads false.
        Assert.False(CharacterFilterManager.sm_instance.m_filterStates[Database.Instance.GetEntry<GameDBCharacterFilter>("CHAR_FILTER_CRITICAL")]);
    }
}
