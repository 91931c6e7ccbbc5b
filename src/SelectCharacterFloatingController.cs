using System.Collections.Generic;
using GLib;
using Lopital;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A floating list of the active department's characters of one type. A click on one passes its
/// index in the list to the owner's delegate, and the list closes when the owner accepts it. The
/// list is in the order of Department.GetCharacterOnIndex.
/// </summary>
public class SelectCharacterFloatingController : MonoBehaviour
{
    public delegate bool CharacterSelectedDelegate(int index);

    private const int ROW_HEIGHT = 30;

    public DisplayedCharacterType m_characterType = DisplayedCharacterType.DOCTOR;
    public bool m_openHiringPanelButton;
    public Room m_room;
    public IconButtonController m_hiringPanelButton;

    private CharacterSelectedDelegate m_onClicked;
    private List<GameObject> m_rows = new List<GameObject>();

    public void SetOnClickedDelegate(CharacterSelectedDelegate onClicked)
    {
        m_onClicked = onClicked;
    }

    void Update()
    {
        m_hiringPanelButton.gameObject.SetActive(m_openHiringPanelButton);
        List<Entity> characters = GetCharacters(Hospital.Instance.GetActiveDepartment());
        while (m_rows.Count < characters.Count)
        {
            int index = m_rows.Count;
            GameObject row = UIFactory.CreateChild(gameObject, "Character" + index);
            row.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -ROW_HEIGHT * index);
            row.AddComponent<Button>().onClick.AddListener(() => OnCharacterClicked(index));
            row.AddComponent<Text>();
            m_rows.Add(row);
        }
        for (int i = 0; i < m_rows.Count; i++)
        {
            m_rows[i].SetActive(i < characters.Count);
            if (i < characters.Count)
            {
                m_rows[i].GetComponent<Text>().text = characters[i].GetComponent<CharacterPersonalInfoComponent>().m_personalInfo.GetFullName();
            }
        }
    }

    /// <summary>
    /// Doctors are listed as GetCharacterOnIndex lists them for NONE: the department's doctor list.
    /// </summary>
    private List<Entity> GetCharacters(Department department)
    {
        DisplayedCharacterType characterType = m_characterType == DisplayedCharacterType.DOCTOR ? DisplayedCharacterType.NONE : m_characterType;
        List<Entity> characters = new List<Entity>();
        for (Entity character = department.GetCharacterOnIndex(0, characterType); character != null; character = department.GetCharacterOnIndex(characters.Count, characterType))
        {
            characters.Add(character);
        }
        return characters;
    }

    private void OnCharacterClicked(int index)
    {
        if (m_onClicked != null && m_onClicked(index))
        {
            gameObject.SetActive(false);
        }
    }
}
