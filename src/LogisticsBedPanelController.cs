/*
 * Fills one bed slot of a logistics panel from an entity: a portrait, name and hazard icon for
 * non-janitor characters, otherwise a placeholder icon. SetCharacter stores the entity and rewires
 * the button to the delegate given by SetBedButtonClickedDelegate, which has to be set before
 * SetCharacter for a listener to be added. Update then feeds the patient tooltip while the hover
 * delay allows it.
 */
using UnityEngine;
using UnityEngine.UI;
using GLib;
using Lopital;

public class LogisticsBedPanelController : MonoBehaviour
{
    public delegate void BedButtonClickDelegate();

    public void Start()
    {
        m_button.AddComponent<HoverTooltipDelay>();
    }

    public void SetCharacter(Entity character)
    {
        if (character != null && character.GetComponent<BehaviorJanitor>() == null)
        {
            m_portrait.GetComponent<RawImage>().texture = PortraitManager.Instance.GetSlot(character).GetTexture();
            m_name.GetComponent<Text>().text = character.GetComponent<CharacterPersonalInfoComponent>().m_personalInfo.GetFullName();
            
            m_portrait.SetActive(true);
            m_icon.SetActive(false);
            if(character.GetComponent<BehaviorPatient>() != null)
            {
                m_hazardIcon.SetActive(true);  
                // Icon index is 166 plus the worst known hazard's integer value, so a hazard
                // valued 2 shows icon 168.
                m_hazardIcon.GetComponent<Image>().sprite = IconManager.Instance.GetIcon(166 + (int)character.GetComponent<BehaviorPatient>().GetWorstKnownHazard());
                
            }
            else
            {
                m_hazardIcon.GetComponent<Image>().sprite = IconManager.Instance.GetIcon(IconManager.ICON_JANITOR + 1);
            }
        }
        else
        {
            m_portrait.GetComponent<RawImage>().texture = null;
            m_hazardIcon.SetActive(false);
            m_portrait.SetActive(false);
            m_icon.SetActive(true);

            // A janitor gets icon 144 and an empty bed gets icon 150.
            if (character != null)
            {
                m_icon.GetComponent<IconController>().SetIcon(144);
            }
            else
            {
                m_icon.GetComponent<IconController>().SetIcon(150);
            }
        }

        m_patient = (EntityIDPointer<Entity>)character;

        if (m_clickDelegate != null)
        {
            m_button.GetComponent<Button>().onClick.RemoveAllListeners();
            // The lambda reads m_clickDelegate at click time, so a delegate set later replaces the
            // action without rewiring.
            m_button.GetComponent<Button>().onClick.AddListener(() =>
            {
                m_clickDelegate();
            });
        }

        // The button is shown only when a character is set.
        m_button.SetActive(!(character == null));
    }

    public void SetBedButtonClickedDelegate(BedButtonClickDelegate clickeDelegate)
    {
        m_clickDelegate = clickeDelegate;
    }

    public void Update()
    {
        // The stored pointer is resolved again each frame and checked for a patient before the
        // tooltip is updated.
        if (m_button.GetComponent<HoverTooltipDelay>().ShouldShowToolTip() && m_patient.GetEntity() != null && m_patient.GetEntity().GetComponent<BehaviorPatient>() != null)
        {
            TooltipManager.Instance.GetTooltipComponent<TooltipPatient>().UpdateData(m_patient.GetEntity());
        }
    }

    public GameObject m_portrait;
    public GameObject m_icon;
    public GameObject m_hazardIcon;
    public GameObject m_name;
    public GameObject m_button;

    private BedButtonClickDelegate m_clickDelegate;

    private EntityIDPointer<Entity> m_patient;
}
