using UnityEngine;

using Lopital;

/// <summary>
/// Asks before the active department is closed: confirming closes it, cancelling leaves it open;
/// either way the panel closes.
/// </summary>
public class ConfirmCloseDepartmentPanelController : MonoBehaviour
{
    public GameObject m_confirmButton;
    public GameObject m_cancelButton;

    private void Start()
    {
        m_confirmButton.GetComponent<IconButtonController>().SetOnClickedDelegate(() =>
        {
            Hospital.Instance.GetActiveDepartment().SetClosed(true);
            gameObject.SetActive(false);
        });
        m_cancelButton.GetComponent<IconButtonController>().SetOnClickedDelegate(() =>
        {
            gameObject.SetActive(false);
        });
    }
}
