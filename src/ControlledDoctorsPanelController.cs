using UnityEngine;

/// <summary>
/// The doctor mode's panel of the doctors the player controls.
/// </summary>
public class ControlledDoctorsPanelController : MonoBehaviour
{
    /// <summary>
    /// The camera follows the selected controlled doctor.
    /// </summary>
    public bool m_followEnabled;
}
