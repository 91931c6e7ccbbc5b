/*
 * Shows up to ten perk icons with tooltips, plus a count of the hidden perks. Init creates the ten
 * icon slots, and FillPerks then packs the visible perks of a PerkSet into the first slots and
 * hides the remaining ones. Init must run before FillPerks, which indexes the slot array it
 * creates.
 */
using UnityEngine;
using UnityEngine.UI;
using Lopital;

public class PerkPanelController : MonoBehaviour
{
    /// <summary>
    /// FillPerks writes one slot per non-hidden perk, so a PerkSet is expected to have at most
    /// SLOTS visible perks.
    /// </summary>
    const int SLOTS = 10;
    const int ICON_SIZE = 30;

    GameObject[] m_perkPanels;

    public GameObject m_hiddenPerkText;
    public GameObject m_hiddenPerkIcon;
    public TextAlignment m_buttonAlignment;

    public void Init()
    {
        m_perkPanels = new GameObject[SLOTS];
        for (int i = 0; i < SLOTS; i++)
        {
            GameObject perkButton = UIFactory.CreateIconWithTooltip(this.gameObject, ICON_SIZE);
            perkButton.transform.SetParent(this.gameObject.transform, false);

            perkButton.GetComponent<RectTransform>().pivot = new Vector2(0, 0);
            perkButton.GetComponent<RectTransform>().position = new Vector3(0, 0);
            perkButton.GetComponent<RectTransform>().localScale = Vector3.one;
            // Slots step leftward from the anchor, all at y = -30. For example, slot 0 sits at x =
            // -2, slot 1 at x = -32 and slot 3 at x = -92.
            perkButton.GetComponent<RectTransform>().anchoredPosition = new Vector2(-2 - (ICON_SIZE * i), -ICON_SIZE);
            perkButton.SetActive(true);

            this.m_perkPanels[i] = perkButton;
        }

        Image hiddenIcon = m_hiddenPerkIcon.GetComponent<Image>();
        if (hiddenIcon != null)
        {
            hiddenIcon.color = UISettings.Instance.SYMPTOM_COLOR_DARK_GRAY;
        }
    }

    public void FillPerks(PerkSet perkSet)
    {
        // count is the next free slot, so hidden perks leave no gaps. For example, perks [visible,
        // hidden, visible] fill slots 0 and 1, and slots 2 to 9 are deactivated.
        int count = 0;
        for (int i = 0; i < perkSet.m_perks.Count; i++)
        {
            if (!perkSet.m_perks[i].m_hidden)
            {
                Image perkImage = m_perkPanels[count].GetComponentInChildren<Image>();
                if (perkImage != null)
                {
                    perkImage.sprite = IconManager.Instance.GetIcon(perkSet.m_perks[i].m_perk.Entry.IconIndex);
                    perkImage.color = UISettings.Instance.SYMPTOM_COLOR_DARK_GRAY;
                }

                m_perkPanels[count].SetActive(true);
                // Updates the shared perk tooltip only for a slot whose hover delay says the
                // tooltip should show. It passes the perk's name, its abbreviation text and its
                // icon index.
                if (m_perkPanels[count].GetComponentInChildren<HoverTooltipDelay>().ShouldShowToolTip())
                {
                    TooltipManager.Instance.GetTooltipComponent<TooltipPerks>().UpdateData(
                        StringTable.GetInstance().GetLocalizedText(perkSet.m_perks[i].m_perk.Entry),
                        StringTable.GetInstance().GetLocalizedText(perkSet.m_perks[i].m_perk.Entry.AbbreviationLocID.ToString()),
                        perkSet.m_perks[i].m_perk.Entry.IconIndex,
                        TextAnchor.UpperLeft
                    );
                }
                count++;
            }
        }
        for (int i = count; i < SLOTS; i++)
        {
            m_perkPanels[i].SetActive(false);
        }
        if (m_hiddenPerkText != null)
        {
            int hiddenPerks = perkSet.GetHiddenPerkCount();
            // Hidden perks are shown only as a count. For example, 3 hidden perks give "3x".
            m_hiddenPerkText.GetComponent<Text>().text = hiddenPerks + "x";
        }
    }
}
