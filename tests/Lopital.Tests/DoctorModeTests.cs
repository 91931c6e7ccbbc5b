/*
 * Covers the doctor-mode panel: its hard-core mode button, and the paged grid listing the patients
 * of the player's controlled doctor. Patient builds flu patients assigned to a doctor and
 * registers them with the hospital. Shown reads one value from each visible portrait, so a whole
 * page can be compared in order against the expected names. The test then changes patient states
 * and runs frames to check paging, barring, the warning icon and the fall back to one page.
 */
using System.Linq;
using GLib;
using Lopital;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DoctorModeTests
{
    /// <summary>
    /// Spawns a flu patient at (3, 0), assigns it the given doctor and adds it to the hospital's
    /// characters.
    /// </summary>
    private static BehaviorPatient Patient(Entity doctor)
    {
        Entity patient = LopitalEntityFactory.CreateCharacterPatient(Hospital.Instance.GetGroundFloor(), new Vector2i(3, 0), Database.Instance.GetEntry<GameDBMedicalCondition>("DIAG_FLU"), PatientMobility.MOBILE, null);
        patient.GetComponent<BehaviorPatient>().SetDoctor(doctor);
        Hospital.Instance.m_characters.Add(patient);
        return patient.GetComponent<BehaviorPatient>();
    }

    private static string Name(BehaviorPatient patient)
    {
        return patient.GetComponent<CharacterPersonalInfoComponent>().m_personalInfo.GetFullName();
    }

    /// <summary>
    /// The value of each portrait shown in the doctor's patients grid.
    /// </summary>
    private static T[] Shown<T>(DoctorModePanelController panel, System.Func<ControlledPatientPortraitSegmentController, T> value)
    {
        // Passing false to GetComponentsInChildren skips inactive portraits, so only the filled
        // slots of the current page are returned.
        return panel.m_doctorsPatientsPanel.GetComponentsInChildren<ControlledPatientPortraitSegmentController>(false).Select(value).ToArray();
    }

    [Fact]
    public void HardCoreButtonOpensTheScenesHardCorePanel()
    {
        Game.Start(3);
        Program.Run("call DoctorModePanelController.gameObject.SetActive True");
        Program.Run("frames 1");
        Program.Run("click DoctorModePanelController.m_hardCoreModeButton");
        Assert.True(MonoBehaviour.sm_live.OfType<HardCoreModePanelController>().Single().gameObject.activeSelf);
    }

    [Fact]
    public void ControlledDoctorsPatientsAreListedEightAPageWithHandedOverOnesBarred()
    {
        Game.Start();
        Entity doctor = new Entity("Doctor", (uint)LopitalTypes.CharacterDoctor);
        // Ten patients give two pages of eight. The tenth is then given to another doctor but is
        // still listed, barred.
        BehaviorPatient[] patients = Enumerable.Range(0, 10).Select(i => Patient(doctor)).ToArray();
        patients[9].SetDoctor(new Entity("Doctor", (uint)LopitalTypes.CharacterDoctor));
        // An eleventh patient is sent home, and it appears on neither page.
        Patient(doctor).m_state.m_sentHome = true;
        Hospital.Instance.m_state.m_controlledDoctors.Add(doctor);
        Hospital.Instance.m_state.m_selectedControlledDoctor = doctor;
        DoctorModePanelController panel = MonoBehaviour.sm_live.OfType<DoctorModePanelController>().First();
        panel.gameObject.SetActive(true);
        Program.Run("frames 1");
        Assert.Equal("Patients of your doctors 1/2", panel.m_doctorsPatientsHeadingText.GetComponent<Text>().text);
        Assert.Equal(patients.Take(8).Select(Name), Shown(panel, s => s.m_name.GetComponent<Text>().text));
        Assert.False(panel.m_doctorsPatientsHeadingWarningIcon.activeSelf);

        Program.Run("hover DoctorModePanelController.m_doctorsPatientsPanel");
        // Hovering the grid and scrolling one notch down turns to page 2.
        Input.mouseScrollDelta = new Vector2(0, -1);
        // A patient waiting for the player lights the heading's warning icon, even when that
        // patient has been handed to another doctor.
        patients[9].m_state.m_waitingForPlayer = true;
        Program.Run("frames 2");
        Assert.Equal(patients.Skip(8).Select(Name), Shown(panel, s => s.m_name.GetComponent<Text>().text));
        Assert.Equal(new[] { false, true }, Shown(panel, s => s.m_barred.activeSelf));
        Assert.True(panel.m_doctorsPatientsHeadingWarningIcon.activeSelf);

        // the list shrinks to one page while the second is shown: the grid goes back to it
        patients[8].m_state.m_sentHome = true;
        patients[9].m_state.m_sentHome = true;
        Program.Run("frames 2");
        // With only one page, the heading drops its page counter.
        Assert.Equal("Patients of your doctors", panel.m_doctorsPatientsHeadingText.GetComponent<Text>().text);
        Assert.Equal(patients.Take(8).Select(Name), Shown(panel, s => s.m_name.GetComponent<Text>().text));
    }
}
