using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The dialog for renaming a character: a first and a last name field; confirming hands both to
/// the delegate.
/// </summary>
public class EditNamePanelController : MonoBehaviour
{
    public delegate void EditNamePanelControllerDelegate(string firstName, string lastName);

    public GameObject m_firstName;
    public GameObject m_lastName;
    public GameObject m_buttonConfirm;

    public void SetText(string firstName, string lastName)
    {
        m_firstName.GetComponent<InputField>().text = firstName;
        m_lastName.GetComponent<InputField>().text = lastName;
    }

    public void SetDelegateOnTextEdited(EditNamePanelControllerDelegate onTextEdited)
    {
        m_buttonConfirm.GetComponent<Button>().onClick.RemoveAllListeners();
        m_buttonConfirm.GetComponent<Button>().onClick.AddListener(() => onTextEdited(m_firstName.GetComponent<InputField>().text, m_lastName.GetComponent<InputField>().text));
    }
}
