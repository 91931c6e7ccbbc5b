using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows an icon of the icon library in the Image of its object.
/// </summary>
public class IconController : MonoBehaviour
{
    private Sprite m_icon;

    public void SetIcon(int iconIndex)
    {
        m_icon = IconManager.Instance.GetIcon(iconIndex);
        Update();
    }

    public void SetIcon(string xmlID)
    {
        m_icon = IconManager.Instance.GetIcon(xmlID);
        Update();
    }

    public void Update()
    {
        GetComponent<Image>().sprite = m_icon;
    }
}
