using GLib;
using Lopital;
using UnityEngine;

/// <summary>
/// The symptoms panel of the selected patient.
/// </summary>
public class SymptomsPanelController : MonoBehaviour
{
    /// <summary>
    /// Whether a hard-core option hides the patient's diagnosis percentages: the option for all
    /// patients, or the one for controlled patients when the patient is player-controlled or his
    /// doctor is a controlled doctor.
    /// </summary>
    public static bool DLCHardCoreModeCheck(bool diagnosePercentageAll, bool diagnosePercentageControlled, bool isPlayerControlled, EntityIDPointer<Entity> doctor)
    {
        Entity doctorEntity = doctor.GetEntity();
        bool controlledDoctor = doctorEntity != null && doctorEntity.GetComponent<BehaviorDoctor>().m_state.m_controlled;
        return diagnosePercentageAll || (diagnosePercentageControlled && (isPlayerControlled || controlledDoctor));
    }
}
