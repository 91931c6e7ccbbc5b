/*
 * Settings panel for three hard-core options, each with an "All" and a "Controlled" flag kept in
 * the hospital state. Start wires the buttons and raises the GAME_MODE_HARD_CORE_MODE_SELECTED
 * global event. Each frame, Update shows the resulting level and a checked or unchecked icon for
 * each flag. GetHardCoreModeLevel, also used by the doctor-mode panel, counts how many of the
 * three options are on in either form.
 */
using UnityEngine;
using UnityEngine.UI;

using Lopital;

public class HardCoreModePanelController : MonoBehaviour
{
    public GameObject m_closeButton;

    public GameObject m_hardCoreModeIcon;
    public GameObject m_textHardCoreModeName;

    public GameObject m_diagnosePercentageButtonAll;
    public GameObject m_hiddenSymptomNumberButtonAll;
    public GameObject m_pulsingHiddenSymptomButtonAll;

    public GameObject m_diagnosePercentageButtonControlled;
    public GameObject m_hiddenSymptomNumberButtonControlled;
    public GameObject m_pulsingHiddenSymptomButtonControlled;

    private void Start()
    {
        m_closeButton.GetComponent<IconButtonController>().SetOnClickedDelegate(() =>
        {
            gameObject.SetActive(false);
        });

        // Within each option, toggling one flag always clears its partner, so turning on All turns
        // off Controlled and the reverse.
        m_diagnosePercentageButtonAll.GetComponent<IconButtonController>().SetOnClickedDelegate(() =>
        {
            Lopital.Hospital.Instance.m_state.m_diagnosePercentageAll = !Lopital.Hospital.Instance.m_state.m_diagnosePercentageAll;
            Lopital.Hospital.Instance.m_state.m_diagnosePercentageControlled = false;
        });

        m_hiddenSymptomNumberButtonAll.GetComponent<IconButtonController>().SetOnClickedDelegate(() =>
        {
            Lopital.Hospital.Instance.m_state.m_hiddenSymptomNumberAll = !Lopital.Hospital.Instance.m_state.m_hiddenSymptomNumberAll;
            Lopital.Hospital.Instance.m_state.m_hiddenSymptomNumberControlled = false;

        });

        m_pulsingHiddenSymptomButtonAll.GetComponent<IconButtonController>().SetOnClickedDelegate(() =>
        {
            Lopital.Hospital.Instance.m_state.m_pulsingHiddenSymptomAll = !Lopital.Hospital.Instance.m_state.m_pulsingHiddenSymptomAll;
            Lopital.Hospital.Instance.m_state.m_pulsingHiddenSymptomControlled = false;

            // Turning either pulsing flag on forces the critical character filter off; turning it
            // off leaves the filter as it is. The partner flag was just cleared, so this test
            // comes down to the flag that was toggled.
            GameDBCharacterFilter criticalFilter = Database.Instance.GetEntry<GameDBCharacterFilter>("CHAR_FILTER_CRITICAL");
            if (Lopital.Hospital.Instance.m_state.m_pulsingHiddenSymptomAll || Lopital.Hospital.Instance.m_state.m_pulsingHiddenSymptomControlled)
            {
                CharacterFilterManager.sm_instance.m_filterStates[criticalFilter] = false;
            }
        });

        // The Controlled buttons mirror the All ones, each clearing its All partner.
        m_diagnosePercentageButtonControlled.GetComponent<IconButtonController>().SetOnClickedDelegate(() =>
        {
            Lopital.Hospital.Instance.m_state.m_diagnosePercentageControlled = !Lopital.Hospital.Instance.m_state.m_diagnosePercentageControlled;
            Lopital.Hospital.Instance.m_state.m_diagnosePercentageAll = false;
        });

        m_hiddenSymptomNumberButtonControlled.GetComponent<IconButtonController>().SetOnClickedDelegate(() =>
        {
            Lopital.Hospital.Instance.m_state.m_hiddenSymptomNumberControlled = !Lopital.Hospital.Instance.m_state.m_hiddenSymptomNumberControlled;
            Lopital.Hospital.Instance.m_state.m_hiddenSymptomNumberAll = false;

        });

        m_pulsingHiddenSymptomButtonControlled.GetComponent<IconButtonController>().SetOnClickedDelegate(() =>
        {
            Lopital.Hospital.Instance.m_state.m_pulsingHiddenSymptomControlled = !Lopital.Hospital.Instance.m_state.m_pulsingHiddenSymptomControlled;
            Lopital.Hospital.Instance.m_state.m_pulsingHiddenSymptomAll = false;

            GameDBCharacterFilter criticalFilter = Database.Instance.GetEntry<GameDBCharacterFilter>("CHAR_FILTER_CRITICAL");
            if (Lopital.Hospital.Instance.m_state.m_pulsingHiddenSymptomAll || Lopital.Hospital.Instance.m_state.m_pulsingHiddenSymptomControlled)
            {
                CharacterFilterManager.sm_instance.m_filterStates[criticalFilter] = false;
            }
        });

        // Start runs once per instance, so the event is raised when this panel is first activated.
        GlobalEvent evt = new GlobalEvent();
        evt.m_eventType = GlobalEventType.GAME_MODE_HARD_CORE_MODE_SELECTED;
        GlobalEventManager.Instance.OnGlobalEvent(evt);
    }

    private
    void Update()
    {
        SetModeLevel(m_hardCoreModeIcon, m_textHardCoreModeName);

        // Icons are read from state every frame, so flags changed elsewhere also show here.
        CheckHardCoreModeSetup(Lopital.Hospital.Instance.m_state.m_diagnosePercentageAll, m_diagnosePercentageButtonAll);
        CheckHardCoreModeSetup(Lopital.Hospital.Instance.m_state.m_hiddenSymptomNumberAll, m_hiddenSymptomNumberButtonAll);
        CheckHardCoreModeSetup(Lopital.Hospital.Instance.m_state.m_pulsingHiddenSymptomAll, m_pulsingHiddenSymptomButtonAll);

        CheckHardCoreModeSetup(Lopital.Hospital.Instance.m_state.m_diagnosePercentageControlled, m_diagnosePercentageButtonControlled);
        CheckHardCoreModeSetup(Lopital.Hospital.Instance.m_state.m_hiddenSymptomNumberControlled, m_hiddenSymptomNumberButtonControlled);
        CheckHardCoreModeSetup(Lopital.Hospital.Instance.m_state.m_pulsingHiddenSymptomControlled, m_pulsingHiddenSymptomButtonControlled);
    }

    /// <summary>
    /// Sets one icon ID for on and another for off on the first IconController found under the
    /// button.
    /// </summary>
    private
    void CheckHardCoreModeSetup(bool isBoxChecked, GameObject button)
    {
        if (isBoxChecked)
        {
            button.GetComponentInChildren<IconController>().SetIcon(69);
        }
        else
        {
            button.GetComponentInChildren<IconController>().SetIcon(71);
        }
    }

    /// <summary>
    /// Works like the doctor-mode panel's SetModeLevel but uses its own icons for levels 0 to 2.
    /// Level 3 also unlocks the achievement looked up by key, and this happens every frame while
    /// the level stays at 3.
    /// </summary>
    public void SetModeLevel(GameObject modeIcon, GameObject modeNameText)
    {
        int hardCoreModeLevel = GetHardCoreModeLevel();

        if (hardCoreModeLevel == 3)
        {
            AchievementManager.Instance.UnlockCustomAchievement(Database.Instance.GetEntry<GameDBAchievement>("DLC_ACHIEVEMENT_SPECIALIST_MODE"));

            modeIcon.GetComponent<IconController>().SetIcon(2468);
            modeNameText.GetComponent<Text>().text = StringTable.GetInstance().GetLocalizedText("HARDCORE_MODE");
        }
        else if (hardCoreModeLevel == 2)
        {
            modeIcon.GetComponent<IconController>().SetIcon(2493);
            modeNameText.GetComponent<Text>().text = StringTable.GetInstance().GetLocalizedText("MEDIUM_MODE");
        }
        else if (hardCoreModeLevel == 1)
        {
            modeIcon.GetComponent<IconController>().SetIcon(2494);
            modeNameText.GetComponent<Text>().text = StringTable.GetInstance().GetLocalizedText("EASY_MODE");
        }
        else
        {
            modeIcon.GetComponent<IconController>().SetIcon(2495);
            modeNameText.GetComponent<Text>().text = StringTable.GetInstance().GetLocalizedText("BEGINNER_MODE");
        }
    }

    /// <summary>
    /// Recomputes the level from the six flags and stores it in m_hardCoreModelevel as well as
    /// returning it, so every call refreshes that state field. Example: diagnose percentage for All
    /// plus pulsing for Controlled gives 2. The result ranges from 0 to 3.
    /// </summary>
    public static int GetHardCoreModeLevel()
    {
        // Reset first, so increments never carry over from earlier calls.
        Lopital.Hospital.Instance.m_state.m_hardCoreModelevel = 0;
        if (Lopital.Hospital.Instance.m_state.m_diagnosePercentageAll || Lopital.Hospital.Instance.m_state.m_diagnosePercentageControlled)
        {
            Lopital.Hospital.Instance.m_state.m_hardCoreModelevel += 1;
        }
        if (Lopital.Hospital.Instance.m_state.m_hiddenSymptomNumberAll || Lopital.Hospital.Instance.m_state.m_hiddenSymptomNumberControlled)
        {
            Lopital.Hospital.Instance.m_state.m_hardCoreModelevel += 1;
        }
        if (Lopital.Hospital.Instance.m_state.m_pulsingHiddenSymptomAll || Lopital.Hospital.Instance.m_state.m_pulsingHiddenSymptomControlled)
        {
            Lopital.Hospital.Instance.m_state.m_hardCoreModelevel += 1;
        }
        return Lopital.Hospital.Instance.m_state.m_hardCoreModelevel;
    }
}
