/*
 * Runs the staff hiring panel. It builds four candidate cards, lets the player pick a staff role
 * through rows of filter buttons, and on every frame refills the cards from HiringManager's
 * candidate pools for the active department and the chosen role. The chosen role is held in
 * m_characterType. The filter-button handlers change it through SetCharacterType, and Update, the
 * reroll button and the reveal-perks button all read it. Callers lay out the filter rows for the
 * department and the clinic or hospitalization mode with the Sort*Buttons methods, bind click
 * handlers for one row with a Setup*FiltersDelegates call, and fill the hired/needed badges with
 * the Setup*Numbers methods. HiringManager.Instance holds the shared state: the current workspace
 * that gates most clicks, the shift, and the candidate pools keyed by department type.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GLib;
using Lopital;

/// <summary>
/// Implements SelectDepartmentListener so that the floating department picker, whose listener is
/// set in Init, reports the player's choice back through OnDepartmentSelected.
/// </summary>
public class HiringPanelController : MonoBehaviour, SelectDepartmentListener
{
    /// <summary>
    /// Slot indices of the doctor filter row. They match the order that
    /// SetupDoctorFiltersDelegates, SetBackGrounds and SetupDoctorNumbers use: 0 is the plain
    /// doctor, 1 advanced diagnoses, 2 surgeon and 3 anesthesiologist.
    /// </summary>
    private const int DOCTOR = 0;
    private const int ADVANCED_DIAGNOSES = 1;
    private const int SURGEON = 2;
    private const int ANESTEZIOLOGIST = 3;

    /// <summary>
    /// Slot indices of the nurse filter row, in the order the nurse handlers and badges use: 0
    /// nurse, 1 surgery nurse, 2 specialist nurse, 3 receptionist.
    /// </summary>
    private const int NURSE = 0;
    private const int SURGERY_NURSE = 1;
    private const int SPECIALIST_NURSE = 2;
    private const int RECEPTIONIST = 3;

    /// <summary>
    /// Slot indices of the technologist filter row, in the order the technologist handlers, badges
    /// and tooltips use: 0 technologist, 1 advanced biochemist, 2 USG technologist, 3 cardiologist,
    /// 4 neurolog, 5 radiologist.
    /// </summary>
    private const int TECHNOLOGIST = 0;
    private const int ADVANCED_BIOCHEMIST = 1;
    private const int USG_TECHNOLOGIST = 2;
    private const int CARDIOLOGIST = 3;
    private const int NEUROLOG = 4;
    private const int RADIOLOGIST = 5;

    /// <summary>
    /// The only slot in the administration row, used by the janitor handler and badge.
    /// </summary>
    private const int JANITOR = 0;

    /// <summary>
    /// Horizontal spacing between neighbouring filter buttons in anchored UI units. Slot n is
    /// placed at x = n * 30, so the third slot (n = 2) lands at 60.
    /// </summary>
    private const int SORTING_STEP = 30;

    public GameObject m_panel;
    public GameObject m_candidatesIcon;
    public GameObject m_candidatesText;

    /// <summary>
    /// Candidate list shown on the cards. Update reassigns it on every frame from HiringManager's
    /// pool for the active department and m_characterType. Because List is a reference type, it is
    /// the pool's own list object, so the reroll or a hire changes what the next frame shows.
    /// </summary>
    private List<Entity> m_characters;
    /// <summary>
    /// Role whose candidates the panel shows. It selects the pool in Update, the set that the
    /// reveal-perks button uncovers, the set the reroll replaces, and the icon layout in
    /// UpdateButtons.
    /// </summary>
    private LopitalTypes m_characterType;
    /// <summary>
    /// Clinic flag saved by SortHiringSpecializationsButtons. The doctor slot-0 click handler reads
    /// it later to choose between CharacterDoctorWithInterns and CharacterDoctor, and
    /// ShowHiringTooltips passes it to the doctor tooltip.
    /// </summary>
    private bool m_clinic;

    public GameObject m_shiftText;
    public GameObject m_buttonDayShift;
    public GameObject m_buttonNightShift;
    public GameObject m_buttonSelectDepartment;
    public GameObject m_panelSelectDepartment;
    public GameObject m_textDepartmentName;
    public GameObject m_buttonClose;
    public GameObject m_buttonReroll;
    public GameObject m_buttonUncoverPerks;
    public GameObject m_buttonCycleLevels;

    public GameObject m_buttonDoctors;
    public GameObject m_buttonNurses;
    public GameObject m_buttonLabSpecialists;

    public GameObject m_textStatisticsDoctors;
    public GameObject m_textStatisticsNurses;
    public GameObject m_textStatisticsSpecialists;
    public GameObject m_textStatisticsJanitors;

    public GameObject m_tutorialCoverForHiring;

    public GameObject m_characterEditor;

    public GameObject m_personalInfoPanelPrefab;
    /// <summary>
    /// The four candidate cards made in Init. Update indexes entries 0 to 3 directly, so the list
    /// must hold exactly four panels before the first Update.
    /// </summary>
    private List<GameObject> m_personalInfoPanels = null;

    /// <summary>
    /// Ensures Init runs once, from whichever of Start or Update runs first.
    /// </summary>
    private bool m_initialized = false;
    /// <summary>
    /// Frame countdown that blocks the reroll button. A click sets it to 2 and each Update lowers
    /// it by one, so two Update calls must pass before another reroll is accepted.
    /// </summary>
    private int m_agencyPortraitGenerationSafetyDelay = 0;

    //By definition of the object number, so far not moving them around and just snapping them into position inside them
    public List<GameObject> m_doctorCharacters = null;
    /// <summary>
    /// These lists are parallel: index i of a BackGround list is the highlight behind button i of
    /// the matching character list. SetupDoctorNumbers and the other badge methods use it to colour
    /// missing or optional roles.
    /// </summary>
    public List<GameObject> m_doctorCharactersBackGround = null;
    public List<GameObject> m_nurseCharacters = null;
    public List<GameObject> m_nurseCharactersBackGround = null;
    public List<GameObject> m_technologistCharacters = null;
    public List<GameObject> m_technologistCharactersBackGround = null;
    public List<GameObject> m_administationCharacters = null;
    public List<GameObject> m_administationCharactersBackGround = null;

    /// <summary>
    /// The editor button opens m_characterEditorPanel, but only while the tweakable entry checked
    /// in Init and Update exists.
    /// </summary>
    public GameObject m_characterEditorButton = null;
    public GameObject m_characterEditorPanel = null;

    /// <summary>
    /// Unity calls this before the first frame. Update repeats the same guard, so the panel still
    /// initialises if Update runs first.
    /// </summary>
    public void Start()
    {
        if (!m_initialized)
        {
            Init();
        }
    }

    /// <summary>
    /// Creates and stacks the four candidate cards, puts the tutorial cover above them, and wires
    /// every fixed button: department picker, lab specialists, close, reroll, character editor and
    /// reveal perks. It finally registers this object as the department picker's listener and sets
    /// m_initialized so Start and Update skip it afterwards.
    /// </summary>
    private void Init()
    {
        // Any type between CharacterDoctor and CharacterDoctorWithInterns in enum order collapses
        // to CharacterDoctor, so the panel starts on the plain doctor pool whatever doctor variant
        // was stored before Init.
        if (m_characterType >= LopitalTypes.CharacterDoctor && m_characterType <= LopitalTypes.CharacterDoctorWithInterns)
        {
            m_characterType = LopitalTypes.CharacterDoctor;
        }
        m_personalInfoPanels = new List<GameObject>();
        // Exactly four cards are built, matching the fixed 0–3 loop in Update.
        for (int i = 0; i < 4; i++)
        {
            GameObject go = Object.Instantiate(m_personalInfoPanelPrefab);
            go.transform.SetParent(gameObject.transform);
            // Each card is stacked one card height below the previous one, with a fixed offset of
            // -398. For example, with a card height of 100, card 0 sits at y = 50 - 0 - 398 =
            // -348, card 1 at -448, card 2 at -548 and card 3 at -648.
            go.GetComponent<RectTransform>().anchoredPosition = new Vector2(0,  (go.GetComponent<RectTransform>().sizeDelta.y/2) - go.GetComponent<RectTransform>().sizeDelta.y*i -398);
            // Passes this panel's GameObject to the card controller before the card is stored.
            go.GetComponent<HiringCardCharacterPanelController>().Init(gameObject);
            // SetParent keeps the world transform by default, which can leave the card with a
            // local scale other than one. Resetting it makes the card use the parent's scale.
            go.GetComponent<RectTransform>().localScale = Vector3.one;
            m_personalInfoPanels.Add(go);
        }

        // The cards are added as children above, so the tutorial cover is moved to the last
        // sibling index afterwards. This keeps it drawn over the new cards. If it ran before the
        // loop, the cards would cover it.
        m_tutorialCoverForHiring.GetComponent<RectTransform>().SetSiblingIndex(transform.childCount - 1);


        // The department picker starts hidden and opens only through the button below.
        m_panelSelectDepartment.SetActive(false);
        // The picker opens only when HiringManager has no workspace. While hiring for a specific
        // workspace, the department cannot be changed from here.
        m_buttonSelectDepartment.GetComponent<Button>().onClick.AddListener( () => 
            {
                if (HiringManager.Instance.m_workspace == null)
                {
                    m_panelSelectDepartment.SetActive( true );
                }
            } 
        );
        // The lab specialists button switches to CharacterLabSpecialist, again only when there is
        // no workspace. Update's switch has no case for this type, so while it is selected Update
        // returns early and the cards, statistics and tooltips stop refreshing.
        m_buttonLabSpecialists.GetComponent<IconButtonController>().SetOnClickedDelegate(delegate() 
        { 
            if (HiringManager.Instance.m_workspace == null)
            {
                SetCharacterType(LopitalTypes.CharacterLabSpecialist, m_buttonLabSpecialists.GetComponent<IconButtonController>().m_iconIndex, StringTable.GetInstance().GetLocalizedText("LAB_TECHNOLOGISTS") );
            }
        } );
        // Closing the panel clears HiringManager's workspace only when the character editor is not
        // open. With the editor active, the workspace survives the close.
        m_buttonClose.GetComponent<IconButtonController>().SetOnClickedDelegate(delegate() 
        {
            if(!m_characterEditor.activeSelf)
            {
                HiringManager.Instance.m_workspace = null;
            }
            m_panel.SetActive(false);

        });

        // Reroll replaces the current role's candidates in the active department's pool with a
        // fresh set and charges 2500 to HIRING_AGENCY. It does nothing while the frame countdown
        // is above zero.
        m_buttonReroll.GetComponent<IconButtonController>().SetOnClickedDelegate(delegate() 
        {
            if(m_agencyPortraitGenerationSafetyDelay <=0)
            {
                // The pool key is the active department's type, the same key Update uses to read
                // m_characters, so the cards show the new candidates on the next frame.
                GameDBDepartment type = Hospital.Instance.m_activeDepartment.GetEntity().GetDepartmentType();
                // Destroys the old candidates before generating new ones, so the pool does not
                // hold both sets at once.
                HiringManager.Instance.DestroyAvailableCharacters(HiringManager.Instance.m_availableCharacters[type], m_characterType, false);
                HiringManager.Instance.GenerateAvailableCharacters(HiringManager.Instance.m_availableCharacters[type], type, m_characterType, false);
                Hospital.Instance.Spend(2500, ExpenseCategory.HIRING_AGENCY);
                // Starts the two-Update countdown that blocks another reroll.
                m_agencyPortraitGenerationSafetyDelay = 2;
            }
        });

        // Opens the character editor for the current role, but only if the
        // DLC_DOC_MODE_MODE_ENABLED tweakable entry exists. Update greys this button out under the
        // same test.
        m_characterEditorButton.GetComponentInChildren<IconButtonController>().SetOnClickedDelegate(delegate()
        {
            bool doubleStaffPower = Database.Instance.GetEntry<GameDBTweakableInt>("DLC_DOC_MODE_MODE_ENABLED") != null;
            if (doubleStaffPower)
            {
                m_characterEditorPanel.SetActive(true);
                CharacterEditorController.Instance.SetCharacterType(m_characterType, true);
            }
        });

        // Reveals every perk of each candidate in the current role's pool for the active
        // department, then charges 1000 to HIRING_AGENCY. Unlike reroll, there is no countdown, so
        // repeated clicks charge each time.
        m_buttonUncoverPerks.GetComponent<IconButtonController>().SetOnClickedDelegate(delegate() 
        {
            GameDBDepartment type = Hospital.Instance.m_activeDepartment.GetEntity().GetDepartmentType();
            switch (m_characterType)
            {
                case LopitalTypes.CharacterDoctor:
                    foreach (var c in HiringManager.Instance.m_availableCharacters[type].m_availableNormalDoctors)
                    {
                        c.GetComponent<PerkComponent>().RevealAllPerks(false);
                    }
                    break;
                case LopitalTypes.CharacterDoctorWithInterns:
                    foreach (var c in HiringManager.Instance.m_availableCharacters[type].m_availableDoctorsWithInterns)
                    {
                        c.GetComponent<PerkComponent>().RevealAllPerks(false);
                    }
                    break;
                case LopitalTypes.CharacterSurgeon:
                    foreach (var c in HiringManager.Instance.m_availableCharacters[type].m_availableSurgeons)
                    {
                        c.GetComponent<PerkComponent>().RevealAllPerks(false);
                    }
                    break;
                case LopitalTypes.CharacterAnesteziologist:
                    foreach (var c in HiringManager.Instance.m_availableCharacters[type].m_availableAnesteziologists)
                    {
                        c.GetComponent<PerkComponent>().RevealAllPerks(false);
                    }
                    break;
                case LopitalTypes.CharacterAdvancedDiagnoses:
                    foreach (var c in HiringManager.Instance.m_availableCharacters[type].m_availableAdvancedDiagnoses)
                    {
                        c.GetComponent<PerkComponent>().RevealAllPerks(false);
                    }
                    break;
                case LopitalTypes.CharacterNurse:
                    foreach (var c in HiringManager.Instance.m_availableCharacters[type].m_availableNormalNurses)
                    {
                        c.GetComponent<PerkComponent>().RevealAllPerks(false);
                    }
                    break;
                case LopitalTypes.CharacterReceptionist:
                    foreach (var c in HiringManager.Instance.m_availableCharacters[type].m_availableReceptionists)
                    {
                        c.GetComponent<PerkComponent>().RevealAllPerks(false);
                    }
                    break;
                case LopitalTypes.CharacterSurgeryNurse:
                    foreach (var c in HiringManager.Instance.m_availableCharacters[type].m_availableSurgeryNurses)
                    {
                        c.GetComponent<PerkComponent>().RevealAllPerks(false);
                    }
                    break;
                case LopitalTypes.CharacterSpecialistNurse:
                    foreach (var c in HiringManager.Instance.m_availableCharacters[type].m_availableSpecialistNurses)
                    {
                        c.GetComponent<PerkComponent>().RevealAllPerks(false);
                    }
                    break;
                case LopitalTypes.CharacterTechnologist:
                    foreach (var c in HiringManager.Instance.m_availableCharacters[type].m_availableTechnologists)
                    {
                        c.GetComponent<PerkComponent>().RevealAllPerks(false);
                    }
                    break;  
                case LopitalTypes.CharacterAdvancedBiochemist:
                    foreach (var c in HiringManager.Instance.m_availableCharacters[type].m_availableAdvancedBiochemists)
                    {
                        c.GetComponent<PerkComponent>().RevealAllPerks(false);
                    }
                    break;  
                case LopitalTypes.CharacterUSGTechnologist:
                    foreach (var c in HiringManager.Instance.m_availableCharacters[type].m_availableUSGTechnologists)
                    {
                        c.GetComponent<PerkComponent>().RevealAllPerks(false);
                    }
                    break;  
                case LopitalTypes.CharacterCardiolog:
                    foreach (var c in HiringManager.Instance.m_availableCharacters[type].m_availableCardiologists)
                    {
                        c.GetComponent<PerkComponent>().RevealAllPerks(false);
                    }
                    break;  
                case LopitalTypes.CharacterNeurolog:
                    foreach (var c in HiringManager.Instance.m_availableCharacters[type].m_availableNeurologists)
                    {
                        c.GetComponent<PerkComponent>().RevealAllPerks(false);
                    }
                    break;  
                case LopitalTypes.CharacterRadiolog:
                    foreach (var c in HiringManager.Instance.m_availableCharacters[type].m_availableRadiologists)
                    {
                        c.GetComponent<PerkComponent>().RevealAllPerks(false);
                    }
                    break;  
                case LopitalTypes.CharacterJanitor:
                    foreach (var c in HiringManager.Instance.m_availableCharacters[type].m_availableNormalJanitors)
                    {
                        c.GetComponent<PerkComponent>().RevealAllPerks(false);
                    }
                    break;
                // A role with no case here, such as CharacterLabSpecialist, returns before the
                // charge, so nothing is revealed and nothing is spent.
                default:
                    return;
            }
            Hospital.Instance.Spend(1000, ExpenseCategory.HIRING_AGENCY);
        });

        // Registers this object with the picker so OnDepartmentSelected receives choices. Only
        // then is Init marked done.
        m_panelSelectDepartment.GetComponent<SelectDepartmentFloatingController>().SetListener( this );
        m_initialized = true;
    }

    /// <summary>
    /// Stores the shift in HiringManager first, then refreshes the logistics panel's day/night
    /// buttons and this panel's own shift buttons, so both views read the same new value.
    /// </summary>
    public void UpdateShift(Shift shift, bool clinic)
    {
        HiringManager.Instance.m_shift = shift;
        LogisticsUIController.Instance.UpdateDayNightButtons();
        UpdateShiftButtons(clinic);
    }

    /// <summary>
    /// Re-lays out all three filter rows for the active department. The clinic flag is also kept in
    /// m_clinic for later clicks and tooltips.
    /// </summary>
    public void SortHiringSpecializationsButtons(bool clinic)
    {
        m_clinic = clinic;
        SortDoctorButtons(clinic);
        SortNurseButtons(clinic);
        SortTechnologistButtons(clinic);
    }

    /// <summary>
    /// Shows exactly one of the day or night buttons according to HiringManager's shift. The
    /// caption's localisation key is chosen from the shift and the clinic flag.
    /// </summary>
    public void UpdateShiftButtons(bool clinic)
    {
        if( HiringManager.Instance.m_shift == Shift.DAY )
        {
            m_buttonDayShift.SetActive( true );
            m_buttonNightShift.SetActive( false );
            m_shiftText.GetComponent<Text>().text = StringTable.GetInstance().GetLocalizedText( clinic ? "HIRING_SHIFT_DAY_CLINIC" : "HIRING_SHIFT_DAY_HOSPITALIZATION" );
        }
        else
        {
            m_buttonDayShift.SetActive( false );
            m_buttonNightShift.SetActive( true );
            m_shiftText.GetComponent<Text>().text = StringTable.GetInstance().GetLocalizedText( clinic ? "HIRING_SHIFT_NIGHT_CLINIC" : "HIRING_SHIFT_NIGHT_CLINIC_HOSPITALIZATION" );
        }
    }

    /// <summary>
    /// Each frame: finish initialisation if needed, count down the reroll block, load the candidate
    /// pool for the active department and role, refresh the department icon, the editor button, the
    /// department caption and the staffing statistics, fill up to four cards, and update hover
    /// tooltips. It returns right after the pool switch when the role has no pool case.
    /// </summary>
    public void Update()
    {
        if (!m_initialized)
        {
            Init();
        }


        // The countdown stops at zero. A click sets it to 2, so the first Update after the click
        // leaves 1 and the second leaves 0.
        if(m_agencyPortraitGenerationSafetyDelay >0)
        {
            m_agencyPortraitGenerationSafetyDelay--;
        }
        // The active department is read again every frame, so choosing another department in the
        // picker changes the pool on the next frame.
        GameDBDepartment activeDepartment = Hospital.Instance.m_activeDepartment.GetEntity().GetDepartmentType();

        switch( m_characterType )
        {
            case LopitalTypes.CharacterDoctor:
                m_characters = HiringManager.Instance.m_availableCharacters[ activeDepartment ].m_availableNormalDoctors;
                break;
            case LopitalTypes.CharacterDoctorWithInterns:
                m_characters = HiringManager.Instance.m_availableCharacters[ activeDepartment ].m_availableDoctorsWithInterns;
                break;
            case LopitalTypes.CharacterSurgeon:
                m_characters = HiringManager.Instance.m_availableCharacters[ activeDepartment ].m_availableSurgeons;
                break;
            case LopitalTypes.CharacterAnesteziologist:
                m_characters = HiringManager.Instance.m_availableCharacters[ activeDepartment ].m_availableAnesteziologists;
                break;
            case LopitalTypes.CharacterAdvancedDiagnoses:
                m_characters = HiringManager.Instance.m_availableCharacters[ activeDepartment ].m_availableAdvancedDiagnoses;
                break;
            case LopitalTypes.CharacterNurse:
                m_characters = HiringManager.Instance.m_availableCharacters[ activeDepartment ].m_availableNormalNurses;
                break;
            case LopitalTypes.CharacterReceptionist:
                m_characters = HiringManager.Instance.m_availableCharacters[ activeDepartment ].m_availableReceptionists;
                break;
            case LopitalTypes.CharacterSurgeryNurse:
                m_characters = HiringManager.Instance.m_availableCharacters[ activeDepartment ].m_availableSurgeryNurses;
                break;
            case LopitalTypes.CharacterSpecialistNurse:
                m_characters = HiringManager.Instance.m_availableCharacters[ activeDepartment ].m_availableSpecialistNurses;
                break;
            case LopitalTypes.CharacterJanitor:
                m_characters = HiringManager.Instance.m_availableCharacters[ activeDepartment ].m_availableNormalJanitors;
                break;
            case LopitalTypes.CharacterTechnologist:
                m_characters = HiringManager.Instance.m_availableCharacters[ activeDepartment ].m_availableTechnologists;
                break;
            case LopitalTypes.CharacterUSGTechnologist:
                m_characters = HiringManager.Instance.m_availableCharacters[ activeDepartment ].m_availableUSGTechnologists;
                break;
            case LopitalTypes.CharacterAdvancedBiochemist:
                m_characters = HiringManager.Instance.m_availableCharacters[ activeDepartment ].m_availableAdvancedBiochemists;
                break;
            case LopitalTypes.CharacterCardiolog:
                m_characters = HiringManager.Instance.m_availableCharacters[ activeDepartment ].m_availableCardiologists;
                break;
            case LopitalTypes.CharacterNeurolog:
                m_characters = HiringManager.Instance.m_availableCharacters[ activeDepartment ].m_availableNeurologists;
                break;
            case LopitalTypes.CharacterRadiolog:
                m_characters = HiringManager.Instance.m_availableCharacters[ activeDepartment ].m_availableRadiologists;
                break;
            // Roles without a case here, for example CharacterLabSpecialist, end the frame before
            // the cards, caption, statistics and tooltips are touched. The panel then keeps
            // showing what the last frame drew.
            default:
                return;
        }

        Department department = Hospital.Instance.m_activeDepartment.GetEntity();
        // A department type with its own dark-background asset uses that icon. Otherwise the icon
        // at IconID + 1 is used.
        if (department.GetDepartmentType().CustomIcon_1_DarkBackgroundAssetRef != null)
        {
            m_buttonSelectDepartment.GetComponent<UnityEngine.UI.Image>().sprite = IconManager.Instance.GetIcon(department.GetDepartmentType().CustomIcon_1_DarkBackgroundAssetRef.XmlID);
        }
        else
        {
            m_buttonSelectDepartment.GetComponent<UnityEngine.UI.Image>().sprite = IconManager.Instance.GetIcon(department.GetDepartmentType().IconID + 1);
        }

        // The character editor counts as available only when the tweakable entry exists. Its value
        // is not read.
        bool doubleStaffPower = Database.Instance.GetEntry<GameDBTweakableInt>("DLC_DOC_MODE_MODE_ENABLED") != null;

        // When the entry is missing, the editor button is greyed and given its tooltip ID. When
        // the entry exists, the tooltip ID is left as it was.
        m_characterEditorButton.GetComponent<IconButtonController>().SetInactive(!doubleStaffPower, false);
        if(!doubleStaffPower)
        {
            m_characterEditorButton.GetComponent<IconButtonController>().m_toolTipTextLocalizationID = "TOOLTIP_CHAR_EDITOR"; 
        }

        // While the editor is available and its instance exists, the editor's character type
        // follows the panel on every frame. The click handler in Init passes true as the second
        // argument and this call passes false.
        if (doubleStaffPower && CharacterEditorController.Instance != null)
        {
            CharacterEditorController.Instance.SetCharacterType(m_characterType, false);
        }      

        // With a workspace set, the caption reads "department, room" when a room is found at the
        // workspace entity's position and floor. If no room is found, or no workspace is set, it
        // shows only the department name.
        if(HiringManager.Instance.m_workspace != null)
        {
            Room currentWorkspace = MapScriptInterface.Instance.GetRoomAt(HiringManager.Instance.m_workspace.GetEntity().m_state.m_position, HiringManager.Instance.m_workspace.GetEntity().GetFloorIndex());
            if(currentWorkspace != null)
            {
                m_textDepartmentName.GetComponent<Text>().text = StringTable.GetInstance().GetLocalizedText(department.m_departmentPersistentData.m_departmentType.Entry) + ", " + StringTable.GetInstance().GetLocalizedText(currentWorkspace.m_roomPersistentData.m_roomType.Entry);

            }
            else
            {
                m_textDepartmentName.GetComponent<Text>().text = StringTable.GetInstance().GetLocalizedText(department.m_departmentPersistentData.m_departmentType.Entry);
            }
        }
        else
        {
            m_textDepartmentName.GetComponent<Text>().text = StringTable.GetInstance().GetLocalizedText(department.m_departmentPersistentData.m_departmentType.Entry);
        }

        // Each statistic is staff on the department's roster over the matching workspace count.
        // For example, 3 doctors with 2 on-call workspaces and 2 outpatient offices shows "3/4".
        // Nurses count nurse stations plus receptions, and specialists count stat labs plus X-ray
        // workspaces.
        m_textStatisticsDoctors.GetComponentInChildren<Text>().text = department.m_departmentPersistentData.m_doctors.Count + "/" + ( department.m_workspaceStatistics.m_onCallWorkspaceCount + department.m_workspaceStatistics.m_outpatientOfficeCount );
        m_textStatisticsNurses.GetComponentInChildren<Text>().text = department.m_departmentPersistentData.m_nurses.Count + "/" + ( department.m_workspaceStatistics.m_nursesStationWorkspaceCount + department.m_workspaceStatistics.m_receptionWorkspaceCount );
        m_textStatisticsSpecialists.GetComponentInChildren<Text>().text = department.m_departmentPersistentData.m_labSpecialists.Count + "/" + ( department.m_workspaceStatistics.m_statlabWorkspaceCount + department.m_workspaceStatistics.m_xrayWorkspaceCount );
        // Civilian employees are compared against the number of cleaning carts.
        m_textStatisticsJanitors.GetComponentInChildren<Text>().text = department.m_departmentPersistentData.m_civilianEmployees.Count + "/" + department.m_workspaceStatistics.m_cleaningCartCount;

        // Shows up to four candidates. With 2 candidates, cards 0 and 1 are filled and shown while
        // cards 2 and 3 are hidden. Candidates after the fourth are never shown.
        for (int x = 0; x < 4; x++)
        {
            if (x < m_characters.Count)
            {
                // The salary is recomputed before the card is filled, so the card reads a current
                // value.
                m_characters[x].GetComponent<EmployeeComponent>().ComputeSalary();
                m_personalInfoPanels[x].GetComponentInChildren<HiringCardCharacterPanelController>().FillPersonalInfo(m_characters[x]);
            }
            m_personalInfoPanels[x].SetActive(x < m_characters.Count);
        }

        // Tooltips run last, after the statistics are updated, and only on frames that get past
        // the role switch.
        ShowHiringTooltips(department);

    }

    /// <summary>
    /// Switches the role and updates the candidates header. The icon index is one below the value
    /// passed in: a button with m_iconIndex N shows icon N - 1 in the header. Callers pass the
    /// clicked button's own m_iconIndex.
    /// </summary>
    public void SetCharacterType( LopitalTypes characterType, int candidatesIcon, string candidatesName )
    {
        m_characterType = characterType;
        m_candidatesIcon.GetComponent<IconController>().SetIcon( candidatesIcon - 1 );
        m_candidatesText.GetComponent<Text>().text = StringTable.GetInstance().GetLocalizedText("CANDIDATES") + " - " + candidatesName;


        UpdateButtons();
    }
    /// <summary>
    /// Same as the overload above, but the header icon is set from an asset ID string with no index
    /// shift.
    /// </summary>
    public void SetCharacterType(LopitalTypes characterType, string candidatesIconAssetID, string candidatesName)
    {
        m_characterType = characterType;
        m_candidatesIcon.GetComponent<IconController>().SetIcon(candidatesIconAssetID);
        m_candidatesText.GetComponent<Text>().text = StringTable.GetInstance().GetLocalizedText("CANDIDATES") + " - " + candidatesName;
        UpdateButtons();


    }

    /// <summary>
    /// Swaps the row icons only for CharacterDoctor, CharacterNurse, CharacterJanitor and
    /// CharacterLabSpecialist. Any other role leaves the icons as they were.
    /// </summary>
    private void UpdateButtons()
    {
        if ( m_characterType == LopitalTypes.CharacterDoctor )
        {
            SetButtons( 242, 243, 245, 247 );
        }
        else if ( m_characterType == LopitalTypes.CharacterNurse )
        {
            SetButtons( 241, 244, 245, 247 );
        }
        else if( m_characterType == LopitalTypes.CharacterJanitor )
        {
            SetButtons( 241, 243, 245, 248 );
        }
        else if( m_characterType == LopitalTypes.CharacterLabSpecialist )
        {
            SetButtons( 241, 243, 246, 247 );
        }
    }

    /// <summary>
    /// Sets the icons of the doctors, nurses and lab specialists buttons from the given indices.
    /// </summary>
    public void SetButtons(int doctors, int nurses, int specialists, int janitors)
    {
        m_buttonDoctors.GetComponent<IconButtonController>().SetIcon(doctors);
        m_buttonNurses.GetComponent<IconButtonController>().SetIcon(nurses);
        m_buttonLabSpecialists.GetComponent<IconButtonController>().SetIcon(specialists);
    
    }

    #region SElect Department
    /// <summary>
    /// Makes the picked department active in Hospital and refreshes the map editor's room buttons.
    /// It always returns true.
    /// </summary>
    public bool OnDepartmentSelected( int index )
    {
        Hospital.Instance.SelectDepartment( index );
        MapEditorUIController.Instance.UpdateRoomButtons();
        return true;
    }
    #endregion

    /// <summary>
    /// Lays out the doctor row for the active department. Every button is first made visible, then
    /// the ones that do not apply are hidden. Slot 0 keeps its position and gets the department's
    /// icons. Slot 1 goes at 30, and the later slots fill the next free steps. For example, in
    /// hospitalization mode outside ICU and emergency, slot 1 is at 30, slot 2 at 60 and slot 3 at
    /// 90.
    /// </summary>
    public void SortDoctorButtons(bool clinic)
    {
        int slotNumber = 0;
        GameDBDepartment currentDepartament = Hospital.Instance.m_activeDepartment.GetEntity().GetDepartmentType();
       
        //First Unhide All;
        for (int i = 0; i < m_doctorCharacters.Count; i++)
        {
            
            // Buttons hidden by an earlier layout are shown again, so each call starts from a full
            // row.
            m_doctorCharacters[i].SetActive(true);
        }
        
        // A department flagged NoDiagnoses gets an empty doctor row (see the else branch).
        if (!currentDepartament.NoDiagnoses )
        {
            // Slot 0 uses the department's custom light-background icon when it has one. Otherwise
            // it uses the icon at IconID + 2.
            if (Hospital.Instance.m_activeDepartment.GetEntity().GetDepartmentType().CustomIcon_2_LightBackgroundAssetRef != null)
            {
                var icon = IconManager.Instance.GetIcon(Hospital.Instance.m_activeDepartment.GetEntity().GetDepartmentType().CustomIcon_2_LightBackgroundAssetRef.XmlID);
                m_doctorCharacters[0].GetComponentInChildren<IconButtonController>().SetIcon(icon );
            }
            else
            {
                m_doctorCharacters[0].GetComponentInChildren<IconButtonController>().SetIcon(Hospital.Instance.m_activeDepartment.GetEntity().GetDepartmentType().IconID + 2);
            }
            // The inactive (greyed) icon comes from the custom grayed-out asset when present.
            // Otherwise it uses IconID + 3.
            if (Hospital.Instance.m_activeDepartment.GetEntity().GetDepartmentType().CustomIcon_3_GrayedOutAssetRef != null)
            {
                var icon = IconManager.Instance.GetIcon(Hospital.Instance.m_activeDepartment.GetEntity().GetDepartmentType().CustomIcon_3_GrayedOutAssetRef.XmlID);
                m_doctorCharacters[0].GetComponentInChildren<IconButtonController>().SetInactiveIcon(icon);
            }
            else
            {
                m_doctorCharacters[0].GetComponentInChildren<IconButtonController>().SetInactiveIcon(Hospital.Instance.m_activeDepartment.GetEntity().GetDepartmentType().IconID + 3);
            }
            // slotNumber counts the used positions. Slot 0 counts as position 0, so slot 1 is
            // placed at 1 * 30.
            slotNumber++;
            m_doctorCharacters[1].GetComponent<RectTransform>().anchoredPosition = new Vector3(slotNumber * SORTING_STEP, 0f, 0f);
            slotNumber++;


            // Slot 2 is shown only in hospitalization mode and outside ICU and emergency. When it
            // is hidden, slotNumber does not advance, so in ICU hospitalization slot 3 moves up to
            // 2 * 30 = 60.
            if (!clinic && currentDepartament != Database.Instance.GetEntry<GameDBDepartment>("DPT_ICU") && currentDepartament != Database.Instance.GetEntry<GameDBDepartment>("DPT_EMERGENCY"))
            {
                m_doctorCharacters[2].GetComponent<RectTransform>().anchoredPosition = new Vector3(slotNumber * SORTING_STEP, 0f, 0f);
                slotNumber++;
            }
            else
            {
                m_doctorCharacters[2].SetActive(false);
            }


            // Slot 3 appears only in hospitalization mode. In clinic mode slots 2 and 3 are both
            // hidden, leaving slots 0 and 1.
            if (!clinic)
            {
                m_doctorCharacters[3].GetComponent<RectTransform>().anchoredPosition = new Vector3(slotNumber * SORTING_STEP, 0f, 0f);
            }
            else
            {
                m_doctorCharacters[3].SetActive(false);
            }
        }
        else
        {
            // NoDiagnoses: the whole doctor row is hidden.
            for (int i = 0; i < m_doctorCharacters.Count; i++)
            {
                m_doctorCharacters[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Lays out the nurse row. In clinic mode only the receptionist (slot 3) stays. In
    /// hospitalization mode the receptionist is hidden and the other buttons are placed at i * 30.
    /// Departments flagged NoDiagnoses hide the whole row.
    /// </summary>
    public void SortNurseButtons(bool clinic)
    {
        GameDBDepartment currentDepartament = Hospital.Instance.m_activeDepartment.GetEntity().GetDepartmentType();
        
        for (int i = 0; i < m_nurseCharacters.Count; i++)
        {
            m_nurseCharacters[i].SetActive(true);
        }
        
        if (!currentDepartament.NoDiagnoses)
        {
            
            Room room = MapScriptInterface.Instance.GetRoomAt(HiringManager.Instance.m_workspace.GetEntity().GetDefaultUseTile(), HiringManager.Instance.m_workspace.GetEntity().GetFloorIndex());
            int missingSurgeryNurse = 0;
            //Thats a clinic
            if (clinic)
            {
           
                // Clinic mode: all nurse buttons are hidden first, then only slot 3 is shown
                // again. It keeps its current position.
                for (int i = 0; i < m_nurseCharacters.Count; i++)
                {
                    m_nurseCharacters[i].SetActive(false);
                }
                m_nurseCharacters[3].SetActive(true);
                

            }
            else
            {
                // In hospitalization mode the loop stops one short of the list end, so with four
                // buttons slots 0, 1 and 2 are placed at 0, 30 and 60 and slot 3 stays hidden.
                missingSurgeryNurse = 1;
                m_nurseCharacters[3].SetActive(false);
                for (int i = 0; i < m_nurseCharacters.Count - missingSurgeryNurse; i++)
                {
                    m_nurseCharacters[i].SetActive(true);
                    m_nurseCharacters[i].GetComponent<RectTransform>().anchoredPosition = new Vector3(i * SORTING_STEP, 0f, 0f);
                }

                //Emergeny doesn't need a surgery nurse
                if (currentDepartament == Database.Instance.GetEntry<GameDBDepartment>("DPT_EMERGENCY"))
                {
                    // Emergency drops the surgery nurse (slot 1) and pulls slot 2 into its step:
                    // the result is slot 0 at 0 and slot 2 at 30.
                    m_nurseCharacters[1].SetActive(false);
                    m_nurseCharacters[2].GetComponent<RectTransform>().anchoredPosition = new Vector3(SORTING_STEP, 0f, 0f);
                }
            }
        }
        else
        {
            for (int i = 0; i < m_nurseCharacters.Count; i++)
            {
                m_nurseCharacters[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Lays out the technologist row. Each call starts by showing every button at the origin.
    /// Outside radiology and ICU, clinic mode or emergency keeps only slots 0 and 1 (and only in
    /// clinic mode). Other hospitalization departments show just the specialists their department
    /// type recommends. Radiology shows only the radiologist, and ICU shows nothing.
    /// </summary>
    public void SortTechnologistButtons(bool clinic)
    {
        GameDBDepartment currentDepartament = Hospital.Instance.m_activeDepartment.GetEntity().GetDepartmentType();
       
        
        // Moving every button back to the origin matters for the cardiologist (slot 3). It is
        // never repositioned below, so it relies on this reset to sit in the first step.
        for (int i = 0; i < m_technologistCharacters.Count; i++)
        {
            m_technologistCharacters[i].SetActive(true);
            m_technologistCharacters[i].GetComponent<RectTransform>().anchoredPosition = new Vector3(0f, 0f, 0f);
        }
        
        // Radiology and ICU take the else branch. Every other department type goes through the
        // branch below.
        if ( currentDepartament != Database.Instance.GetEntry<GameDBDepartment>("DPT_RADIOLOGY") && currentDepartament != Database.Instance.GetEntry<GameDBDepartment>("DPT_ICU"))
        {
            // Slots 0 and 1 are visible only in clinic mode, at 0 and 30. In hospitalization mode
            // they are hidden here as well.
            for (int i = 0; i < 2; i++)
            {
                m_technologistCharacters[i].SetActive(clinic);
                m_technologistCharacters[i].GetComponent<RectTransform>().anchoredPosition = new Vector3(i * SORTING_STEP, 0f, 0f);
            }


            // Clinic mode or emergency hides slots 2 onward, leaving at most slots 0 and 1.
            if (clinic || currentDepartament == Database.Instance.GetEntry<GameDBDepartment>("DPT_EMERGENCY"))
            {
                for (int i = 2; i < m_technologistCharacters.Count; i++)
                {
                    m_technologistCharacters[i].SetActive(false);
                }
            }
            else
            {
                // Other hospitalization departments start with an empty row and then show only
                // recommended specialists. Each shown button takes the next step in the order
                // cardiologist, USG, neurolog.
                for (int i = 0; i < m_technologistCharacters.Count; i++)
                {
                    m_technologistCharacters[i].SetActive(false);
                }
                int slotCount = 0;
                Room room = MapScriptInterface.Instance.GetRoomAt(HiringManager.Instance.m_workspace.GetEntity().GetDefaultUseTile(), HiringManager.Instance.m_workspace.GetEntity().GetFloorIndex());
                bool cardiologistWanted = room.m_roomPersistentData.m_roomType.Entry.HasTag("cardio_unit");
                bool usgTechnologistWanted = room.m_roomPersistentData.m_roomType.Entry.HasTag("sonography_unit");
                bool neurologistWanted = room.m_roomPersistentData.m_roomType.Entry.HasTag("neurology_unit");
                // The cardiologist takes the first step without being moved, because the reset
                // above put it at 0. For example, with cardiologist and neurolog recommended, slot
                // 3 sits at 0 and slot 4 at 30.
                if (currentDepartament.RecommendedCardiologist)
                {
                    m_technologistCharacters[3].SetActive(true);
                    slotCount++;
                }
                // With USG and neurolog recommended but no cardiologist, slotCount is still 0
                // here, so slot 2 goes to 0 and slot 4 to 30.
                if (currentDepartament.RecommendedUSGTechnlogist)
                {
                    m_technologistCharacters[2].SetActive(true);
                    m_technologistCharacters[2].GetComponent<RectTransform>().anchoredPosition = new Vector3(slotCount * SORTING_STEP, 0f, 0f);
                    slotCount++;
                }
                if (currentDepartament.RecommendedNeurologist )
                {
                    m_technologistCharacters[4].SetActive(true);
                    m_technologistCharacters[4].GetComponent<RectTransform>().anchoredPosition = new Vector3(slotCount * SORTING_STEP, 0f, 0f);
                    slotCount++;
                }
            }
        }
        else
        {
            for (int i = 0; i < m_technologistCharacters.Count; i++)
            {
                m_technologistCharacters[i].SetActive(false);
            }
            // In radiology only the radiologist (slot 5) appears. In ICU the row stays empty.
            if(currentDepartament == Database.Instance.GetEntry<GameDBDepartment>("DPT_RADIOLOGY"))
            {
                m_technologistCharacters[5].SetActive(true);
            }
        }
    }
    /// <summary>
    /// Makes the doctor row the active one and binds its four click handlers. SetBackGrounds runs
    /// first, greying the other rows and clearing their handlers, so the handlers set here are the
    /// ones left afterwards. Each handler captures workspace and acts only while HiringManager's
    /// workspace still equals it. Handlers left from an earlier workspace therefore do nothing.
    /// </summary>
    public void SetupDoctorFiltersDelegates(EntityIDPointer<TileObject> workspace)
    {
        // Doctors active, nurses, technologists and administration inactive.
        SetBackGrounds(false, true, true, true);
        m_doctorCharacters[0].GetComponentInChildren<IconButtonController>().SetOnClickedDelegate(delegate ()
        {
            if (HiringManager.Instance.m_workspace == workspace)
            {
                // m_clinic is read when the button is clicked, not when the handler is bound. The
                // last SortHiringSpecializationsButtons call decides whether slot 0 picks
                // CharacterDoctorWithInterns or CharacterDoctor.
                if( m_clinic )
                {
                    SetCharacterType(LopitalTypes.CharacterDoctorWithInterns, m_doctorCharacters[0].GetComponentInChildren<IconButtonController>().m_iconIndex, StringTable.GetInstance().GetLocalizedText("DOCTOR"));
                }
                else
                {
                    SetCharacterType(LopitalTypes.CharacterDoctor, m_doctorCharacters[0].GetComponentInChildren<IconButtonController>().m_iconIndex, StringTable.GetInstance().GetLocalizedText("DOCTOR"));
                }
            }
        });

        m_doctorCharacters[2].GetComponentInChildren<IconButtonController>().SetOnClickedDelegate(delegate ()
        {
            if (HiringManager.Instance.m_workspace == workspace)
            {
                SetCharacterType(LopitalTypes.CharacterSurgeon, m_doctorCharacters[2].GetComponentInChildren<IconButtonController>().m_iconIndex, StringTable.GetInstance().GetLocalizedText("SURGEON"));
            }
        });

        m_doctorCharacters[3].GetComponentInChildren<IconButtonController>().SetOnClickedDelegate(delegate ()
        {
            if (HiringManager.Instance.m_workspace == workspace)
            {
                SetCharacterType(LopitalTypes.CharacterAnesteziologist, m_doctorCharacters[3].GetComponentInChildren<IconButtonController>().m_iconIndex, StringTable.GetInstance().GetLocalizedText("ANESTHESIOLOGIST"));
            }
        });

        m_doctorCharacters[1].GetComponentInChildren<IconButtonController>().SetOnClickedDelegate(delegate ()
        {
            if (HiringManager.Instance.m_workspace == workspace)
            {
                // The candidates header for advanced diagnoses uses the localized name of the
                // advanced-diagnosis skill entry instead of a fixed text key.
                SetCharacterType(LopitalTypes.CharacterAdvancedDiagnoses, m_doctorCharacters[1].GetComponentInChildren<IconButtonController>().m_iconIndex, StringTable.GetInstance().GetLocalizedText(Database.Instance.GetEntry<GameDBSkill>("SKILL_DOC_SPEC_ADVANCED_DIAGNOSIS")));
            }
        });
    }
    /// <summary>
    /// Makes the nurse row active. With forceReception, slots 0 to 2 are greyed and get no new
    /// handler, so only the receptionist can be picked. Without it, all four slots get handlers
    /// that check the captured workspace like the doctor ones.
    /// </summary>
    public void SetupNursesFiltersDelegates(EntityIDPointer<TileObject> workspace, bool forceReception)
    {
        // Passing forceReception on makes SetBackGrounds grey nurse slots 0 to 2 while leaving the
        // receptionist active.
        SetBackGrounds(true, false, true, true, forceReception);
        if (!forceReception)
        {
            m_nurseCharacters[0].GetComponentInChildren<IconButtonController>().SetOnClickedDelegate(delegate ()
            {
                if (HiringManager.Instance.m_workspace == workspace)
                {
                    SetCharacterType(LopitalTypes.CharacterNurse, m_nurseCharacters[0].GetComponentInChildren<IconButtonController>().m_iconIndex, StringTable.GetInstance().GetLocalizedText("NURSE"));
                }
            });

            m_nurseCharacters[1].GetComponentInChildren<IconButtonController>().SetOnClickedDelegate(delegate ()
            {
                if (HiringManager.Instance.m_workspace == workspace)
                {
                    SetCharacterType(LopitalTypes.CharacterSurgeryNurse, m_nurseCharacters[1].GetComponentInChildren<IconButtonController>().m_iconIndex, StringTable.GetInstance().GetLocalizedText("SURGERY_NURSE"));
                }
            });

            m_nurseCharacters[2].GetComponentInChildren<IconButtonController>().SetOnClickedDelegate(delegate ()
            {
                if (HiringManager.Instance.m_workspace == workspace)
                {
                    SetCharacterType(LopitalTypes.CharacterSpecialistNurse, m_nurseCharacters[2].GetComponentInChildren<IconButtonController>().m_iconIndex, StringTable.GetInstance().GetLocalizedText(Database.Instance.GetEntry<GameDBSkill>("SKILL_NURSE_SPEC_CLINICAL_SPECIALIST")));
                }
            });
        }
        m_nurseCharacters[3].GetComponentInChildren<IconButtonController>().SetOnClickedDelegate(delegate ()
        {
            if (HiringManager.Instance.m_workspace == workspace)
            {
                SetCharacterType(LopitalTypes.CharacterReceptionist, m_nurseCharacters[3].GetComponentInChildren<IconButtonController>().m_iconIndex, StringTable.GetInstance().GetLocalizedText("RECEPTIONIST"));
            }
        });

    }
    /// <summary>
    /// Makes the technologist row active. A true force flag greys out the matching button in
    /// SetBackGrounds: neuro greys slot 4, cardio slot 3 and sono slot 2. For example, with no
    /// flags set, slots 0 and 1 are greyed and slots 2 to 5 get handlers. With all three set, slots
    /// 0, 1 and 5 get handlers and slots 2 to 4 are greyed.
    /// </summary>
    public void SetupTechnologistFiltersDelegates(EntityIDPointer<TileObject> workspace, bool forceNeuroUnit, bool forceCardioUnit, bool forceSonoUnit)
    {
        // This must run before the handlers below. DisableDelegates inside it clears some
        // technologist handlers, and the assignments that follow then take over.
        SetBackGrounds(true, true, false, true, false, forceNeuroUnit, forceCardioUnit, forceSonoUnit);
        // The plain technologist and advanced biochemist handlers are bound only when all three
        // force flags are true, which is the same case in which SetBackGrounds leaves those two
        // buttons active.
        if (forceNeuroUnit && forceCardioUnit && forceSonoUnit)
        {
            m_technologistCharacters[0].GetComponentInChildren<IconButtonController>().SetOnClickedDelegate(delegate ()
            {
                if (HiringManager.Instance.m_workspace == workspace)
                {
                    SetCharacterType(LopitalTypes.CharacterTechnologist, m_technologistCharacters[0].GetComponentInChildren<IconButtonController>().m_iconIndex, StringTable.GetInstance().GetLocalizedText("LAB_TECHNOLOGIST"));
                }
            });

            m_technologistCharacters[1].GetComponentInChildren<IconButtonController>().SetOnClickedDelegate(delegate ()
            {
                if (HiringManager.Instance.m_workspace == workspace)
                {
                    SetCharacterType(LopitalTypes.CharacterAdvancedBiochemist, m_technologistCharacters[1].GetComponentInChildren<IconButtonController>().m_iconIndex, StringTable.GetInstance().GetLocalizedText(Database.Instance.GetEntry<GameDBSkill>("SKILL_LAB_SPECIALIST_SPEC_BIOCHEMISTRY")));
                }
            });
        }
        if(!forceSonoUnit)
        {
            m_technologistCharacters[2].GetComponentInChildren<IconButtonController>().SetOnClickedDelegate(delegate ()
            {
                if (HiringManager.Instance.m_workspace == workspace)
                {
                    SetCharacterType(LopitalTypes.CharacterUSGTechnologist, m_technologistCharacters[2].GetComponentInChildren<IconButtonController>().m_iconIndex, StringTable.GetInstance().GetLocalizedText("LAB_TECH_USG"));
                }
            });
        }
        if (!forceNeuroUnit)
        {
            m_technologistCharacters[4].GetComponentInChildren<IconButtonController>().SetOnClickedDelegate(delegate ()
            {
                if (HiringManager.Instance.m_workspace == workspace)
                {
                    SetCharacterType(LopitalTypes.CharacterNeurolog, m_technologistCharacters[4].GetComponentInChildren<IconButtonController>().m_iconIndex, StringTable.GetInstance().GetLocalizedText("LAB_TECHNOLOGIST_NEURO"));
                }
            });
        }
        if (!forceCardioUnit)
        {
            m_technologistCharacters[3].GetComponentInChildren<IconButtonController>().SetOnClickedDelegate(delegate ()
            {
                if (HiringManager.Instance.m_workspace == workspace)
                {
                    SetCharacterType(LopitalTypes.CharacterCardiolog, m_technologistCharacters[3].GetComponentInChildren<IconButtonController>().m_iconIndex, StringTable.GetInstance().GetLocalizedText("LAB_TECHNOLOGIST_CARDIO"));
                }
            });
        }
        // The radiologist handler is always bound, whatever the force flags.
        m_technologistCharacters[5].GetComponentInChildren<IconButtonController>().SetOnClickedDelegate(delegate ()
        {
            if (HiringManager.Instance.m_workspace == workspace)
            {
                SetCharacterType(LopitalTypes.CharacterRadiolog, m_technologistCharacters[5].GetComponentInChildren<IconButtonController>().m_iconIndex, StringTable.GetInstance().GetLocalizedText("LAB_TECHNOLOGIST_RADIOLOGIST"));
            }
        });

    }
    /// <summary>
    /// Makes the administration row active and binds the janitor handler, guarded by the captured
    /// workspace like the other rows.
    /// </summary>
    public void SetupAdministrationFiltersDelegates(EntityIDPointer<TileObject> workspace)
    {
        SetBackGrounds(true, true, true, false);
        m_administationCharacters[0].GetComponentInChildren<IconButtonController>().SetOnClickedDelegate(delegate ()
        {
            if (HiringManager.Instance.m_workspace == workspace)
            {
                SetCharacterType(LopitalTypes.CharacterJanitor, m_administationCharacters[0].GetComponentInChildren<IconButtonController>().m_iconIndex, StringTable.GetInstance().GetLocalizedText("JANITOR"));
            }
        });

    }

    /// <summary>
    /// Greys each button of the four rows by its group's inactive flag and then clears the handlers
    /// of inactive groups through DisableDelegates. The optional flags grey out single buttons:
    /// forceReception greys nurse slots 0 to 2, and each force*Unit flag greys its own technologist
    /// slot.
    /// </summary>
    public void SetBackGrounds(bool doctorInActive, bool nurseInActive, bool technologistInActive, bool administratorInActive, bool forceReception = false, bool forceNeuroUnit = false, bool forceCardioUnit = false, bool forceSonoUnit = false)
    {
        m_doctorCharacters[0].GetComponentInChildren<IconButtonController>().SetInactive(doctorInActive, false);
        m_doctorCharacters[2].GetComponentInChildren<IconButtonController>().SetInactive(doctorInActive, false);
        m_doctorCharacters[3].GetComponentInChildren<IconButtonController>().SetInactive(doctorInActive, false);
        m_doctorCharacters[1].GetComponentInChildren<IconButtonController>().SetInactive(doctorInActive, false);

        // The receptionist (slot 3) is left out of forceReception, so it is the one nurse button
        // that stays active when reception is forced.
        m_nurseCharacters[0].GetComponentInChildren<IconButtonController>().SetInactive(forceReception || nurseInActive, false);
        m_nurseCharacters[1].GetComponentInChildren<IconButtonController>().SetInactive(forceReception || nurseInActive, false);
        m_nurseCharacters[2].GetComponentInChildren<IconButtonController>().SetInactive(forceReception || nurseInActive, false);
        m_nurseCharacters[3].GetComponentInChildren<IconButtonController>().SetInactive(nurseInActive, false);

        // True when at least one of the three force flags is false. For example, forcing only
        // neuro gives true, so technologist slots 0 and 1 are greyed. Only when all three are true
        // are those two left active, provided the technologist group is active.
        bool neuroCardioOrSonoActive = !forceSonoUnit || !forceCardioUnit || !forceNeuroUnit;

        m_technologistCharacters[0].GetComponentInChildren<IconButtonController>().SetInactive(neuroCardioOrSonoActive || technologistInActive, false);
        m_technologistCharacters[1].GetComponentInChildren<IconButtonController>().SetInactive(neuroCardioOrSonoActive || technologistInActive, false);
        m_technologistCharacters[2].GetComponentInChildren<IconButtonController>().SetInactive(forceSonoUnit || technologistInActive, false);
        m_technologistCharacters[3].GetComponentInChildren<IconButtonController>().SetInactive(forceCardioUnit || technologistInActive, false);
        m_technologistCharacters[4].GetComponentInChildren<IconButtonController>().SetInactive(forceNeuroUnit || technologistInActive, false);
        m_technologistCharacters[5].GetComponentInChildren<IconButtonController>().SetInactive(technologistInActive, false);

        m_administationCharacters[0].GetComponentInChildren<IconButtonController>().SetInactive(administratorInActive, false);
        DisableDelegates(doctorInActive, nurseInActive, technologistInActive, administratorInActive, forceNeuroUnit, forceCardioUnit, forceSonoUnit);

    }

    /// <summary>
    /// Sets the click handler to null on every button of each group flagged inactive. The force
    /// flags are checked in the order neuro, cardio, sono with else-if, so only the first true one
    /// clears its pair. Neuro clears slots 2 and 3, cardio clears 2 and 4, and sono clears 4 and 3.
    /// </summary>
    public void DisableDelegates(bool doctorInActive, bool nurseInActive, bool technologistInActive, bool administratorInActive, bool forceNeuroUnit = false, bool forceCardioUnit = false, bool forceSonoUnit = false)
    {
        if (doctorInActive)
        {
            foreach (var entity in m_doctorCharacters)
            {
                entity.GetComponentInChildren<IconButtonController>().SetOnClickedDelegate(null);
            }
        }
        if (nurseInActive)
        {
            foreach (var entity in m_nurseCharacters)
            {
                entity.GetComponentInChildren<IconButtonController>().SetOnClickedDelegate(null);
            }
        }
        if (technologistInActive)
        {
            foreach (var entity in m_technologistCharacters)
            {
                entity.GetComponentInChildren<IconButtonController>().SetOnClickedDelegate(null);
            }
        }
        if (administratorInActive)
        {
            foreach (var entity in m_administationCharacters)
            {
                entity.GetComponentInChildren<IconButtonController>().SetOnClickedDelegate(null);
            }
        }

        if(forceNeuroUnit)
        {
            m_technologistCharacters[2].GetComponentInChildren<IconButtonController>().SetOnClickedDelegate(null);
            m_technologistCharacters[3].GetComponentInChildren<IconButtonController>().SetOnClickedDelegate(null);
        }
        else if (forceCardioUnit)
        {
            m_technologistCharacters[2].GetComponentInChildren<IconButtonController>().SetOnClickedDelegate(null);
            m_technologistCharacters[4].GetComponentInChildren<IconButtonController>().SetOnClickedDelegate(null);
        }
        else if (forceSonoUnit)
        {
            m_technologistCharacters[4].GetComponentInChildren<IconButtonController>().SetOnClickedDelegate(null);
            m_technologistCharacters[3].GetComponentInChildren<IconButtonController>().SetOnClickedDelegate(null);
        }
    }

    /// <summary>
    /// Fills the doctor badges with counts and colours. A role that is short gets the
    /// HIRING_MISSING background and a warning text colour. A role with nothing hired that is not
    /// required gets the HIRING_OPTIONAL background. Otherwise the background is hidden. Most
    /// badges deactivate their background first, so no highlight from an earlier call lingers.
    /// </summary>
    public void SetupDoctorNumbers(bool clinic, bool dayShift, int doctorHired, int doctorNeeded, int surgeonsHired, int surgeonsNeeded, int anestezilogistHired, int anestezilogistNeeded, int advancedDiagnosesHired )
    {
        GameDBDepartment type = Hospital.Instance.m_activeDepartment.GetEntity().GetDepartmentType();
        // The emergency department in clinic mode replaces slot 0's active and inactive icons with
        // fixed icon indices.
        if ( type == Database.Instance.GetEntry<GameDBDepartment>("DPT_EMERGENCY") && clinic)
        {
            m_doctorCharacters[0].GetComponentInChildren<IconButtonController>().SetIcon(2305);
            m_doctorCharacters[0].GetComponentInChildren<IconButtonController>().SetInactiveIcon(2306);
        }

        // In clinic mode slot 0 shows only the hired count, without a target. With none hired, day
        // shift marks it missing and night shift marks it optional.
        if (clinic)
        {
            if (doctorHired == 0)
            {
                m_doctorCharactersBackGround[0].SetActive(true);
                if (dayShift)
                {
                    m_doctorCharactersBackGround[0].GetComponent<UnityEngine.UI.Image>().color = UISettings.Instance.HIRING_MISSING;
                    m_doctorCharacters[0].GetComponentInChildren<Text>().color = UISettings.Instance.SYMPTOM_COLOR_HAZARD_LOW;
                }
                else
                {
                    m_doctorCharactersBackGround[0].GetComponent<UnityEngine.UI.Image>().color = UISettings.Instance.HIRING_OPTIONAL;
                    m_doctorCharacters[0].GetComponentInChildren<Text>().color = UISettings.Instance.EXAMINATION_COLOR_SUCCESSFUL;
                }
            }
            else
            {
                m_doctorCharactersBackGround[0].SetActive(false);
                m_doctorCharacters[0].GetComponentInChildren<Text>().color = UISettings.Instance.EXAMINATION_COLOR_SUCCESSFUL;
            }
            m_doctorCharacters[0].GetComponentInChildren<Text>().text = doctorHired.ToString();
        }
        else
        {
            // In hospitalization mode slot 0 shows hired/needed and is marked missing below
            // target. For example, 1 hired of 2 needed shows "1/2" as missing, and 2 of 2 hides
            // the background.
            if (doctorHired < doctorNeeded)
            {
                m_doctorCharactersBackGround[0].SetActive(true);
                m_doctorCharactersBackGround[0].GetComponent<UnityEngine.UI.Image>().color = UISettings.Instance.HIRING_MISSING;
                m_doctorCharacters[0].GetComponentInChildren<Text>().color = UISettings.Instance.SYMPTOM_COLOR_HAZARD_LOW;
            }
            else
            {
                m_doctorCharactersBackGround[0].SetActive(false);
                m_doctorCharacters[0].GetComponentInChildren<Text>().color = UISettings.Instance.EXAMINATION_COLOR_SUCCESSFUL;
            }

            m_doctorCharacters[0].GetComponentInChildren<Text>().text = doctorHired + "/" + doctorNeeded;

        }
        // On the day shift surgeons are compared with their target, for example "0/1" is missing.
        // On the night shift only the hired count is shown, with an optional background when none
        // are hired.
        if (dayShift)
        {
            if (surgeonsHired < surgeonsNeeded)
            {
                m_doctorCharactersBackGround[2].SetActive(true);
                m_doctorCharactersBackGround[2].GetComponent<UnityEngine.UI.Image>().color = UISettings.Instance.HIRING_MISSING;
                m_doctorCharacters[2].GetComponentInChildren<Text>().color = UISettings.Instance.SYMPTOM_COLOR_HAZARD_LOW;
            }
            else
            {
                m_doctorCharactersBackGround[2].SetActive(false);
                m_doctorCharacters[2].GetComponentInChildren<Text>().color = UISettings.Instance.EXAMINATION_COLOR_SUCCESSFUL;
            }

            m_doctorCharacters[2].GetComponentInChildren<Text>().text = surgeonsHired + "/" + surgeonsNeeded;
        }
        else
        {
            m_doctorCharactersBackGround[2].SetActive(false);
            if (surgeonsHired == 0)
            {
                m_doctorCharactersBackGround[2].SetActive(true);
                m_doctorCharactersBackGround[2].GetComponent<UnityEngine.UI.Image>().color = UISettings.Instance.HIRING_OPTIONAL;
            }
            m_doctorCharacters[2].GetComponentInChildren<Text>().color = UISettings.Instance.EXAMINATION_COLOR_SUCCESSFUL;

            m_doctorCharacters[2].GetComponentInChildren<Text>().text = surgeonsHired.ToString();
        }

        // The anesthesiologist badge has three cases. With a target of zero it is optional, and
        // highlighted only when nobody is hired. Below a non-zero target it is missing. At or
        // above the target there is no highlight.
        m_doctorCharactersBackGround[3].SetActive(false);
        if (anestezilogistNeeded == 0) 
        {
            if(anestezilogistHired == 0)
            {
                m_doctorCharactersBackGround[3].SetActive( true );
                m_doctorCharactersBackGround[3].GetComponent<UnityEngine.UI.Image>().color = UISettings.Instance.HIRING_OPTIONAL;
            }
            m_doctorCharacters[3].GetComponentInChildren<Text>().color = UISettings.Instance.EXAMINATION_COLOR_SUCCESSFUL;
        }
        else if (anestezilogistHired < anestezilogistNeeded)
        {
            m_doctorCharactersBackGround[3].SetActive(true);
            m_doctorCharactersBackGround[3].GetComponent<UnityEngine.UI.Image>().color = UISettings.Instance.HIRING_MISSING;
            m_doctorCharacters[3].GetComponentInChildren<Text>().color = UISettings.Instance.SYMPTOM_COLOR_HAZARD_LOW;
        }          
        else
        {
            m_doctorCharactersBackGround[3].SetActive(false);
            m_doctorCharacters[3].GetComponentInChildren<Text>().color = UISettings.Instance.EXAMINATION_COLOR_SUCCESSFUL;

        }

        // The text follows the same split: with a target of zero only the hired count is shown,
        // for example "1". Otherwise it shows hired/needed, for example "1/2".
        if (anestezilogistNeeded == 0)
        {
            m_doctorCharacters[3].GetComponentInChildren<Text>().text = anestezilogistHired.ToString();
        }
        else
        {
            m_doctorCharacters[3].GetComponentInChildren<Text>().text = anestezilogistHired + "/" + anestezilogistNeeded;
        }

        // Advanced diagnoses has no target. It is highlighted as optional only when none are
        // hired, and its text is always the plain count.
        m_doctorCharactersBackGround[1].SetActive(false);
        if (advancedDiagnosesHired == 0)
        {
            m_doctorCharactersBackGround[1].SetActive(true);
            m_doctorCharactersBackGround[1].GetComponent<UnityEngine.UI.Image>().color = UISettings.Instance.HIRING_OPTIONAL;
        }

        m_doctorCharacters[1].GetComponentInChildren<Text>().color = UISettings.Instance.EXAMINATION_COLOR_SUCCESSFUL;
        m_doctorCharacters[1].GetComponentInChildren<Text>().text = advancedDiagnosesHired.ToString();


    }
    /// <summary>
    /// Fills the nurse badges. Plain nurses show hired/needed and are marked missing below target.
    /// The receptionist and specialist nurse show a plain count and are marked optional at zero.
    /// The surgery nurse follows the same three-way rule as the anesthesiologist badge.
    /// </summary>
    public void SetupNurseNumbers(bool clinic, bool dayShift, int nurseHired, int nurseNeeded, int receptionistHired, int surgeryNurseHired, int surgeryNurseNeeded, int speccialistNurseHired)
    {
        if (nurseHired < nurseNeeded)
        {
            m_nurseCharactersBackGround[0].SetActive(true);
            m_nurseCharactersBackGround[0].GetComponent<UnityEngine.UI.Image>().color = UISettings.Instance.HIRING_MISSING;
            m_nurseCharacters[0].GetComponentInChildren<Text>().color = UISettings.Instance.SYMPTOM_COLOR_HAZARD_LOW;
        }
        else
        {
            m_nurseCharactersBackGround[0].SetActive(false);
            m_nurseCharacters[0].GetComponentInChildren<Text>().color = UISettings.Instance.EXAMINATION_COLOR_SUCCESSFUL;
        }

        m_nurseCharacters[0].GetComponentInChildren<Text>().text = nurseHired + "/" + nurseNeeded;


        // The receptionist has no target, so zero hired only shows the optional highlight and
        // never the warning colour.
        m_nurseCharactersBackGround[3].SetActive(false);
        if (receptionistHired == 0)
        {
            m_nurseCharactersBackGround[3].SetActive(true);
            m_nurseCharactersBackGround[3].GetComponent<UnityEngine.UI.Image>().color = UISettings.Instance.HIRING_OPTIONAL;

        }
        m_nurseCharacters[3].GetComponentInChildren<Text>().color = UISettings.Instance.EXAMINATION_COLOR_SUCCESSFUL;
        m_nurseCharacters[3].GetComponentInChildren<Text>().text = receptionistHired.ToString();

        m_nurseCharactersBackGround[1].SetActive(false);
        // With a surgery nurse target of zero, the badge shows only the hired count and is
        // optional when empty. Otherwise it shows hired/needed, for example "0/1", and is marked
        // missing below target.
        if (surgeryNurseNeeded == 0)
        {
            if (surgeryNurseHired == 0)
            {
                m_nurseCharactersBackGround[1].SetActive(true);
                m_nurseCharactersBackGround[1].GetComponent<UnityEngine.UI.Image>().color = UISettings.Instance.HIRING_OPTIONAL;
            }
            m_nurseCharacters[1].GetComponentInChildren<Text>().color = UISettings.Instance.EXAMINATION_COLOR_SUCCESSFUL;
        }
        else if (surgeryNurseHired < surgeryNurseNeeded)
        {
            m_nurseCharactersBackGround[1].SetActive(true);
            m_nurseCharactersBackGround[1].GetComponent<UnityEngine.UI.Image>().color = UISettings.Instance.HIRING_MISSING;
            m_nurseCharacters[1].GetComponentInChildren<Text>().color = UISettings.Instance.SYMPTOM_COLOR_HAZARD_LOW;
        }

        else
        {
            m_nurseCharactersBackGround[1].SetActive(false);
            m_nurseCharacters[1].GetComponentInChildren<Text>().color = UISettings.Instance.EXAMINATION_COLOR_SUCCESSFUL;

        }

        if (surgeryNurseNeeded == 0)
        {
            m_nurseCharacters[1].GetComponentInChildren<Text>().text = surgeryNurseHired.ToString();

        }
        else
        {
            m_nurseCharacters[1].GetComponentInChildren<Text>().text = surgeryNurseHired + "/" + surgeryNurseNeeded;
        }

        m_nurseCharactersBackGround[2].SetActive(false);
        if (speccialistNurseHired == 0)
        {
            m_nurseCharactersBackGround[2].SetActive(true);
            m_nurseCharactersBackGround[2].GetComponent<UnityEngine.UI.Image>().color = UISettings.Instance.HIRING_OPTIONAL;

        }
        m_nurseCharacters[2].GetComponentInChildren<Text>().color = UISettings.Instance.EXAMINATION_COLOR_SUCCESSFUL;
        m_nurseCharacters[2].GetComponentInChildren<Text>().text = speccialistNurseHired.ToString();

    }
    /// <summary>
    /// Fills the technologist badges with plain counts. Only slot 0 (plain technologist) and slot 5
    /// (radiologist) can be marked missing. Every other technologist badge is optional when none
    /// are hired.
    /// </summary>
    public void SetupTechnologistNumbers( bool clinic, bool dayShift, int technologistsHired, int usgTechblonogistsHired, int advancedBiochemistsHired, int neurologistsHired, int caridologsHired, int radiologistsHired)
    {
        GameDBDepartment type = Hospital.Instance.m_activeDepartment.GetEntity().GetDepartmentType();
        // Slot 0 starts with no highlight and the normal text colour. The branches below add a
        // highlight only when no technologists are hired.
        m_technologistCharactersBackGround[0].SetActive(false);
        m_technologistCharacters[0].GetComponentInChildren<Text>().color = UISettings.Instance.EXAMINATION_COLOR_SUCCESSFUL;

        // Zero technologists count as optional unless the department is NoDiagnoses and it is the
        // day shift. For example, a diagnosing department at zero is optional on either shift, and
        // a NoDiagnoses department at zero is optional at night.
        if ( technologistsHired == 0 && ( !type.NoDiagnoses || !dayShift ) )
        {
            m_technologistCharactersBackGround[0].SetActive(true);
            m_technologistCharactersBackGround[0].GetComponent<UnityEngine.UI.Image>().color = UISettings.Instance.HIRING_OPTIONAL;

        }
        else
        {
            // This branch is reached with zero hired only when the department is NoDiagnoses and
            // it is the day shift. That case is shown as missing with the warning text colour.
            if (technologistsHired == 0 && type.NoDiagnoses)
            {
                m_technologistCharactersBackGround[0].SetActive(true);
                m_technologistCharactersBackGround[0].GetComponent<UnityEngine.UI.Image>().color = UISettings.Instance.HIRING_MISSING;
                m_technologistCharacters[0].GetComponentInChildren<Text>().color = UISettings.Instance.SYMPTOM_COLOR_HAZARD_LOW;
            }
        }

        m_technologistCharacters[0].GetComponentInChildren<Text>().text = technologistsHired.ToString();

        m_technologistCharactersBackGround[1].SetActive(false);
        if (advancedBiochemistsHired == 0)
        {
            m_technologistCharactersBackGround[1].SetActive(true);
            m_technologistCharactersBackGround[1].GetComponent<UnityEngine.UI.Image>().color = UISettings.Instance.HIRING_OPTIONAL;

        }
        m_technologistCharacters[1].GetComponentInChildren<Text>().color = UISettings.Instance.EXAMINATION_COLOR_SUCCESSFUL;
        m_technologistCharacters[1].GetComponentInChildren<Text>().text = advancedBiochemistsHired.ToString();

        // With no radiologist hired, the day shift marks the badge missing and the night shift
        // marks it optional. Any hired radiologist hides the highlight.
        m_technologistCharactersBackGround[5].SetActive(false);
        if (radiologistsHired == 0)
        {
            m_technologistCharactersBackGround[5].SetActive(true);
            if ( dayShift )
            {
                m_technologistCharactersBackGround[5].GetComponent<UnityEngine.UI.Image>().color = UISettings.Instance.HIRING_MISSING;
                m_technologistCharacters[5].GetComponentInChildren<Text>().color = UISettings.Instance.SYMPTOM_COLOR_HAZARD_LOW;
            }
            else
            {
                m_technologistCharactersBackGround[5].GetComponent<UnityEngine.UI.Image>().color = UISettings.Instance.HIRING_OPTIONAL;
                m_technologistCharacters[5].GetComponentInChildren<Text>().color = UISettings.Instance.EXAMINATION_COLOR_SUCCESSFUL;
            }
        }
        else
        {
            m_technologistCharactersBackGround[5].SetActive(false);
            m_technologistCharacters[5].GetComponentInChildren<Text>().color = UISettings.Instance.EXAMINATION_COLOR_SUCCESSFUL;
        }
        m_technologistCharacters[5].GetComponentInChildren<Text>().text = radiologistsHired.ToString();

        // USG, cardiology and neurology badges share one rule: background hidden first, optional
        // highlight only at zero, normal text colour, plain count.
        m_technologistCharactersBackGround[2].SetActive(false);
        if (usgTechblonogistsHired == 0)
        {
            m_technologistCharactersBackGround[2].SetActive(true);
            m_technologistCharactersBackGround[2].GetComponent<UnityEngine.UI.Image>().color = UISettings.Instance.HIRING_OPTIONAL;

        }
        m_technologistCharacters[2].GetComponentInChildren<Text>().color = UISettings.Instance.EXAMINATION_COLOR_SUCCESSFUL;
        m_technologistCharacters[2].GetComponentInChildren<Text>().text = usgTechblonogistsHired.ToString();

        m_technologistCharactersBackGround[3].SetActive(false);
        if (caridologsHired == 0)
        {
            m_technologistCharactersBackGround[3].SetActive(true);
            m_technologistCharactersBackGround[3].GetComponent<UnityEngine.UI.Image>().color = UISettings.Instance.HIRING_OPTIONAL;

        }
        m_technologistCharacters[3].GetComponentInChildren<Text>().color = UISettings.Instance.EXAMINATION_COLOR_SUCCESSFUL;
        m_technologistCharacters[3].GetComponentInChildren<Text>().text = caridologsHired.ToString();

        m_technologistCharactersBackGround[4].SetActive(false);
        if (neurologistsHired == 0)
        {
            m_technologistCharactersBackGround[4].SetActive(true);
            m_technologistCharactersBackGround[4].GetComponent<UnityEngine.UI.Image>().color = UISettings.Instance.HIRING_OPTIONAL;
        }
        m_technologistCharacters[4].GetComponentInChildren<Text>().color = UISettings.Instance.EXAMINATION_COLOR_SUCCESSFUL;
        m_technologistCharacters[4].GetComponentInChildren<Text>().text = neurologistsHired.ToString();
    }
    /// <summary>
    /// Shows the janitor badge only in clinic mode or in the ICU and hides the button in every
    /// other case. When shown, it gives a plain count with the optional highlight at zero.
    /// </summary>
    public void SetupAdministrationNumbers(bool clinic, bool dayShift, int janitorsHired)
    {
        if (clinic || Hospital.Instance.m_activeDepartment.GetEntity().GetDepartmentType() == Database.Instance.GetEntry<GameDBDepartment>("DPT_ICU"))
        {
            m_administationCharacters[0].SetActive(true);
            m_administationCharactersBackGround[0].SetActive(false);
            if (janitorsHired == 0)
            {
                m_administationCharactersBackGround[0].SetActive(true);
                m_administationCharactersBackGround[0].GetComponent<UnityEngine.UI.Image>().color = UISettings.Instance.HIRING_OPTIONAL;
            }
            m_administationCharacters[0].GetComponentInChildren<Text>().color = UISettings.Instance.EXAMINATION_COLOR_SUCCESSFUL;
            m_administationCharacters[0].GetComponentInChildren<Text>().text = janitorsHired.ToString();
        }
        else
        {
            m_administationCharacters[0].SetActive(false);
        }
    }

    /// <summary>
    /// Checks each filter button's hover delay and, for every button ready to show its tooltip,
    /// fills the matching tooltip. Role tooltips go to the logistics panel's controller. The
    /// advanced-diagnosis, specialist-nurse and biochemist buttons fill the perk tooltip from their
    /// skill entry instead. Several checks can succeed in one call, and each one then fills its
    /// tooltip.
    /// </summary>
    public void ShowHiringTooltips(Department department)
    {
        // The doctor tooltip receives m_clinic, so it follows the last clinic flag passed to
        // SortHiringSpecializationsButtons.
        if (m_doctorCharacters[0].GetComponentInChildren<HoverTooltipDelay>().ShouldShowToolTip())
        {
            MapEditorUIController.Instance.m_logisticsPanel.GetComponent<DepartmentManagementLogisticsHybridController>().ShowDoctorTooltip(department, m_clinic);
        }
        if (m_doctorCharacters[2].GetComponentInChildren<HoverTooltipDelay>().ShouldShowToolTip())
        {
            MapEditorUIController.Instance.m_logisticsPanel.GetComponent<DepartmentManagementLogisticsHybridController>().ShowHospitalizationSurgeonTooltip(department);
        }
        if (m_doctorCharacters[3].GetComponentInChildren<HoverTooltipDelay>().ShouldShowToolTip())
        {
            MapEditorUIController.Instance.m_logisticsPanel.GetComponent<DepartmentManagementLogisticsHybridController>().ShowHospitalizationAnesthesiologistTooltip(department);
        }
        if (m_doctorCharacters[1].GetComponentInChildren<HoverTooltipDelay>().ShouldShowToolTip())
        {
            GameDBSkill perk = Database.Instance.GetEntry<GameDBSkill>("SKILL_DOC_SPEC_ADVANCED_DIAGNOSIS");
            TooltipManager.Instance.GetTooltipComponent<TooltipPerks>().UpdateData(StringTable.GetInstance().GetLocalizedText(perk), StringTable.GetInstance().GetLocalizedText(perk.AbbreviationLocID), perk.IconIndex, TextAnchor.UpperLeft );
        }
        if (m_nurseCharacters[0].GetComponentInChildren<HoverTooltipDelay>().ShouldShowToolTip())
        {
            MapEditorUIController.Instance.m_logisticsPanel.GetComponent<DepartmentManagementLogisticsHybridController>().ShowHospitalizationNurseTooltip(department);
        }
        if (m_nurseCharacters[1].GetComponentInChildren<HoverTooltipDelay>().ShouldShowToolTip())
        {
            MapEditorUIController.Instance.m_logisticsPanel.GetComponent<DepartmentManagementLogisticsHybridController>().ShowHospitalizationSurgeryNurseTooltip(department);
        }
        if (m_nurseCharacters[2].GetComponentInChildren<HoverTooltipDelay>().ShouldShowToolTip())
        {
            GameDBSkill perk = Database.Instance.GetEntry<GameDBSkill>("SKILL_NURSE_SPEC_CLINICAL_SPECIALIST");
            TooltipManager.Instance.GetTooltipComponent<TooltipPerks>().UpdateData(StringTable.GetInstance().GetLocalizedText(perk), StringTable.GetInstance().GetLocalizedText(perk.AbbreviationLocID), perk.IconIndex, TextAnchor.UpperLeft );
        }
        if (m_nurseCharacters[3].GetComponentInChildren<HoverTooltipDelay>().ShouldShowToolTip())
        {
            MapEditorUIController.Instance.m_logisticsPanel.GetComponent<DepartmentManagementLogisticsHybridController>().ShowReceptionistTooltip();
        }
        // The radiologist (slot 5) and the plain technologist (slot 0) share the clinic
        // technologist tooltip.
        if (m_technologistCharacters[5].GetComponentInChildren<HoverTooltipDelay>().ShouldShowToolTip() || m_technologistCharacters[0].GetComponentInChildren<HoverTooltipDelay>().ShouldShowToolTip())
        {
            MapEditorUIController.Instance.m_logisticsPanel.GetComponent<DepartmentManagementLogisticsHybridController>().ShowClinicTechnologistTooltip(department);
        }
        if (m_technologistCharacters[3].GetComponentInChildren<HoverTooltipDelay>().ShouldShowToolTip())
        {
            MapEditorUIController.Instance.m_logisticsPanel.GetComponent<DepartmentManagementLogisticsHybridController>().ShowCardiologistTooltip(department);
        }
        // The USG (slot 2) and neurolog (slot 4) buttons share the special technologist tooltip.
        // The cardiologist above has a tooltip of its own.
        if (m_technologistCharacters[2].GetComponentInChildren<HoverTooltipDelay>().ShouldShowToolTip() || m_technologistCharacters[4].GetComponentInChildren<HoverTooltipDelay>().ShouldShowToolTip())
        {
            MapEditorUIController.Instance.m_logisticsPanel.GetComponent<DepartmentManagementLogisticsHybridController>().ShowSpecialTechnologistTooltip(department);
        }
        if (m_technologistCharacters[1].GetComponentInChildren<HoverTooltipDelay>().ShouldShowToolTip())
        {
            GameDBSkill perk = Database.Instance.GetEntry<GameDBSkill>("SKILL_LAB_SPECIALIST_SPEC_BIOCHEMISTRY");
            TooltipManager.Instance.GetTooltipComponent<TooltipPerks>().UpdateData(StringTable.GetInstance().GetLocalizedText(perk), StringTable.GetInstance().GetLocalizedText(perk.AbbreviationLocID), perk.IconIndex, TextAnchor.UpperLeft );
        }


        // The janitor tooltip, like the receptionist one, takes no department argument.
        if (m_administationCharacters[0].GetComponentInChildren<HoverTooltipDelay>().ShouldShowToolTip())
        {
            MapEditorUIController.Instance.m_logisticsPanel.GetComponent<DepartmentManagementLogisticsHybridController>().ShowJanitorsTooltip();
        }


     }


}
