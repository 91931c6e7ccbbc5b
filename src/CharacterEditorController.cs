using Lopital;
using UnityEngine;

/// <summary>
/// The add-on's character editor, beside the hiring panel; without the add-on the scene holds
/// none and Instance stays null.
/// </summary>
public class CharacterEditorController : MonoBehaviour
{
    public static CharacterEditorController Instance;

    /// <summary>
    /// The kind of candidate the editor makes: the one the hiring panel shows.
    /// </summary>
    private LopitalTypes m_characterType;

    void Awake()
    {
        Instance = this;
    }

    public void SetCharacterType(LopitalTypes characterType, bool opened)
    {
        m_characterType = characterType;
    }
}
