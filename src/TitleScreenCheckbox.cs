using UnityEngine;

/// <summary>
/// A check box drawn as two icons, one of which is shown.
/// </summary>
public class TitleScreenCheckbox : MonoBehaviour
{
    public GameObject m_iconChecked;
    public GameObject m_iconUnchecked;
}
