/*
 * Keeps one highlight background active in a group of buttons. Selecting by index or by background
 * object shows only that background and records its position in m_selectedIndex.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ButtonGroupPanelController : MonoBehaviour
{
    public List<GameObject> m_buttonBackgrounds;
    public int m_selectedIndex = 0;

    /// <summary>
    /// m_selectedIndex is left unchanged here.
    /// </summary>
    public void UnselectAll()
    {
        for(int i = 0; i < m_buttonBackgrounds.Count; i++)
        {
            m_buttonBackgrounds[i].SetActive(false);
        }
    }

    public void SetSelectedIndex(int index)
    {
        for(int i = 0; i < m_buttonBackgrounds.Count; i++)
        {
            m_buttonBackgrounds[i].SetActive(i == index);
        }

        m_selectedIndex = index;
    }

    /// <summary>
    /// An object not in the list hides every background and keeps the previous m_selectedIndex.
    /// </summary>
    public void SetSelectedObject(GameObject backgroundObject)
    {
        for (int i = 0; i < m_buttonBackgrounds.Count; i++)
        {
            m_buttonBackgrounds[i].SetActive(m_buttonBackgrounds[i] == backgroundObject);
            if (m_buttonBackgrounds[i] == backgroundObject)
            {
                m_selectedIndex = i;
            }
        }
    }
}
