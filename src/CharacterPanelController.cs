/*
 * Drives the character inspection panel, which shows one selected patient or employee at a time
 * alongside a row of history tabs. Assigning Character records the entity in
 * BookmarkedCharacterManager's history and raises a role-specific global event. It then swaps in
 * the patient or employee subpanel, resizes the panel, and calls Update at once. Init runs lazily,
 * from Start or from the first Character assignment. It builds the history tabs and wires every
 * button callback, and each callback reads the current m_character when clicked. Update runs each
 * frame: it redraws and stacks the tabs, hides the panel once the entity no longer resolves, and
 * otherwise refreshes status text, icons, subpanels and camera following. OnDepartmentSelected is
 * called back by the floating department selector and applies or refuses a transfer.
 */
using UnityEngine;
using UnityEngine.UI;
using Lopital;
using System;
using System.Collections.Generic;

public class CharacterPanelController : MonoBehaviour, SelectDepartmentListener
{
    /// <summary>
    /// Fixes both the number of tab objects Init creates and the number of history slots Update
    /// walks; history entries past the eighth get no tab.
    /// </summary>
    private const int CHARACTER_HISTORY_SIZE = 8;

    public GameObject m_patientPanel;
    public GameObject m_employeePanel;
    public GameObject m_perkPanel;

    public GameObject m_buttonClose;
    public GameObject m_name;
    public GameObject m_genderage;
    public GameObject m_occupation;
    public GameObject m_insurance;
    public GameObject m_status;
    public GameObject m_personalInfoPanel;
    public GameObject m_personalInfoButtonsPanel;
    public GameObject m_portraitPanel;
    public PortraitSlot m_portraitSlot;

    public GameObject m_satisfactionGauge;

    public GameObject m_buttonDismiss;
    public GameObject m_buttonGoTo;
    public GameObject m_buttonAssignWorkspace;
    public GameObject m_buttonSwtichShift;
    public GameObject m_buttonFollow;
    public GameObject m_iconReferral;
    public GameObject m_iconCritical;
    /// <summary>
    /// When true, Update moves the camera onto the character every frame. It is cleared whenever a
    /// different character is selected and toggled by the follow button.
    /// </summary>
    public bool m_follow;

    public GameObject m_patientsTable;
    public GameObject m_buttonOpenPatientsTable;

    public GameObject m_buttonAssignToDepartment;
    public GameObject m_assignToDepartmentPanel;
    public GameObject m_buttonSelectDepartmentSmall;

    public GameObject m_panelDisabled;

    public GameObject m_selectDoctorPanel;

    public GameObject m_nameCharacterPanel;
    public GameObject m_nameCharacterButton;

    /// <summary>
    /// Holds the character by entity ID and is resolved through GetEntity. Update treats a null
    /// result as the character being gone.
    /// </summary>
    GLib.EntityIDPointer<GLib.Entity> m_character;
    private PerkPanelController m_perkPanelController;

    public GLib.Entity Character
    {
        get
        {
            return m_character.GetEntity();
        }

        set
        {
            // These side effects run only when a different, non-null character is chosen.
            // Reselecting the same character skips them but still runs everything below.
            if(m_character != value && value != null)
            {
                if (MapEditorUIController.Instance.m_debugInspectorController.activeInHierarchy)
                {
                    MapEditorUIController.Instance.m_debugInspectorController.GetComponent<DebugInspectorController>().SetEntity( value );
                }
                m_follow = false;
                UpdateFollowButton();

                // Roles are tested in order: patient, doctor, nurse, lab specialist. The first
                // match raises its event, and any other role raises no event.
                if (value.GetComponent<BehaviorPatient>() != null)
                {
                    // Refreshes the patient's examinations for its current medical condition and
                    // flags examination availability as dirty.
                    value.GetComponent<ProcedureComponent>().UpdateAllExaminationsForMedicalCondition(value.GetComponent<BehaviorPatient>().GetComponent<BehaviorPatient>().m_state.m_medicalCondition, -1);
                    value.GetComponent<ProcedureComponent>().m_examinationAvailabilityDirty = true;

                    GlobalEventManager.Instance.OnGlobalEvent(new GlobalEvent
                    {
                        m_eventType = GlobalEventType.CHARACTER_SELECTED_PATIENT,
                        m_entity = value
                    });
                }
                else if (value.GetComponent<BehaviorDoctor>() != null)
                {
                    GlobalEventManager.Instance.OnGlobalEvent(new GlobalEvent
                    {
                        m_eventType = GlobalEventType.CHARACTER_SELECTED_DOCTOR,
                        m_entity = value
                    });
                }
                else if (value.GetComponent<BehaviorNurse>() != null)
                {
                    GlobalEventManager.Instance.OnGlobalEvent(new GlobalEvent
                    {
                        m_eventType = GlobalEventType.CHARACTER_SELECTED_NURSE,
                        m_entity = value
                    });
                }
                else if (value.GetComponent<BehaviorLabSpecialist>() != null)
                {
                    GlobalEventManager.Instance.OnGlobalEvent(new GlobalEvent
                    {
                        m_eventType = GlobalEventType.CHARACTER_SELECTED_LAB_SPECIALIST,
                        m_entity = value
                    });
                }
            }

            // The pointer is stored even when value is null, so the history and subpanel steps
            // below are guarded by the null check that follows.
            m_character = value;

            // Closes the department selector on every assignment so that a pick made there cannot
            // apply to a character other than the one it was opened for.
            m_assignToDepartmentPanel.SetActive( false );

            // Init can run here before Start if a character is selected while the panel was never
            // started.
            if (!m_initialized)
            {
                Init();
            }
            
            if (m_character != null)
            {
                // Only records the entry; the tabs that show the history are redrawn by Update.
                BookmarkedCharacterManager.Instance.AddCharacterToHistory(value);

                if (m_character.GetEntity().GetComponent<BehaviorPatient>() != null)
                {
                    // Shifts the patient subpanel left by half its width; for a width of 600 its
                    // local x becomes -300. The whole panel is then made 830 units tall, against
                    // 675 for employees.
                    m_patientPanel.GetComponent<RectTransform>().localPosition = new Vector2(-m_patientPanel.GetComponent<RectTransform>().sizeDelta.x / 2.0f, 0.0f);
                    m_patientPanel.GetComponent<CharacterPanelPatientPanelController>().SetCharacter(value);

                    m_patientPanel.SetActive(true);
                    m_employeePanel.SetActive(false);
                    this.GetComponent<RectTransform>().sizeDelta = new Vector2(this.GetComponent<RectTransform>().sizeDelta.x, 830.0f);
                }
                else
                {
                    m_employeePanel.GetComponent<RectTransform>().localPosition = new Vector2(-m_employeePanel.GetComponent<RectTransform>().sizeDelta.x / 2.0f, 0.0f);
                    m_patientPanel.SetActive(false);
                    m_employeePanel.SetActive(true);
                    this.GetComponent<RectTransform>().sizeDelta = new Vector2(this.GetComponent<RectTransform>().sizeDelta.x, 675.0f);
                }
            }
            
            // Refreshes the content within this same call instead of waiting for the next frame.
            // This call is also what reactivates a hidden panel, through the SetActive(true) calls
            // in Update.
            Update();
        }
    }

    /// <summary>
    /// Makes this component the shared instance. DestroyImmediate on a previous instance removes
    /// only that component, not its GameObject.
    /// </summary>
    public void InitInstance()
    {
        if(sm_instance != null)
        {
            DestroyImmediate(sm_instance);
        }

        sm_instance = this;
    }

    public static CharacterPanelController Instance
    {
        get
        {
            return sm_instance;
        }
    }

    /// <summary>
    /// Runs Init only if the Character setter has not already done so.
    /// </summary>
    public void Start()
    {
        if (!m_initialized)
        {
            Init();
        }
    }

    public GameObject m_prefabTabButton;
    /// <summary>
    /// Rebuilt by Init. Entries are indexed by history position, not by character.
    /// </summary>
    public List<GameObject> m_characterTabs;
    /// <summary>
    /// Guards Init so that tabs and listeners are created once whether Start or the Character
    /// setter comes first.
    /// </summary>
    private bool m_initialized;
    private static CharacterPanelController sm_instance;

    /// <summary>
    /// Creates the history tabs and binds every button. Each callback resolves m_character when
    /// clicked, so the callbacks act on whoever is selected at that moment, not on whoever was
    /// selected at Init time.
    /// </summary>
    void Init()
    {
        m_characterTabs = new List<GameObject>(CHARACTER_HISTORY_SIZE);

        for (int i = 0; i < CHARACTER_HISTORY_SIZE; ++i)
        {
            GameObject tabGO = Instantiate(m_prefabTabButton);
            // Appends the index so the eight clones have distinct names.
            tabGO.name = "CharacterTab(Clone)" + i;
            
            tabGO.transform.SetParent(this.gameObject.transform);
            // Stacks the tabs in a column at half the panel's width. Their y is -50 - i*68: tab 0
            // sits at -50, tab 1 at -118 and tab 7 at -526.
            tabGO.GetComponent<RectTransform>().localPosition = new Vector2(this.GetComponent<RectTransform>().sizeDelta.x / 2.0f, -50.0f - i * 68.0f);
            tabGO.GetComponent<RectTransform>().localScale = Vector3.one;

            // The for-loop variable is a single variable shared by every iteration. Without this
            // copy, each lambda would see its final value of 8 instead of its own index.
            int indexForCallback = i;
            tabGO.GetComponentInChildren<Button>().onClick.AddListener(() =>
            {
                // A tab selects whatever history entry currently sits at its position. Update
                // hides tabs beyond the history count, so visible tabs index within range.
                if(BookmarkedCharacterManager.Instance.GetCharacterHistory()[indexForCallback].GetEntity() != null)
                    Character = BookmarkedCharacterManager.Instance.GetCharacterHistory()[indexForCallback].GetEntity();
            });

            tabGO.GetComponentInChildren<IconButtonController>().SetOnClickedDelegate(() =>
            {
                // The tab's close icon removes the entry at that position. Later entries shift
                // down one index, and Update redraws the tabs to match.
                BookmarkedCharacterManager.Instance.GetCharacterHistory().RemoveAt(indexForCallback);
            });

            // Registers each tab in the map editor UI's m_panelsBlockingInput list.
            MapEditorUIController.Instance.m_panelsBlockingInput.Add(tabGO);
            m_characterTabs.Add(tabGO);
        }

        m_patientPanel.GetComponent<CharacterPanelPatientPanelController>().Init();
        // Cached so that Update can fill perks without a lookup each frame. Update skips perks if
        // this stays null.
        m_perkPanelController = m_perkPanel.GetComponent<PerkPanelController>();
        m_perkPanelController.Init();

        // The dismiss callback is wired only when the button carries an IconButtonController.
        if (m_buttonDismiss.GetComponent<IconButtonController>() != null)
        {
            m_buttonDismiss.GetComponent<IconButtonController>().SetOnClickedDelegate(() =>
                {
                    var characterToFire = m_character.GetEntity();
                    // An entity with BehaviorTest is deleted and dismissed directly. Any other
                    // entity is fired as an employee, after which the current floor's rooms and
                    // the active department are revalidated.
                    if (characterToFire.GetComponent<BehaviorTest>() != null)
                    {
                        characterToFire.GetComponent<BehaviorTest>().OnDelete();
                        Hospital.Instance.DismissCharacter(characterToFire, true);
                    }
                    else
                    {
                        characterToFire.GetComponent<EmployeeComponent>().GetFired();
                        Hospital.Instance.GetCurrentFloor().ValidateRooms();
                        MapScriptInterface.Instance.GetActiveDepartment().Validate();
                    }
                });
        }

        // Switches the view to the character's floor, notifies the map editor, then centres the
        // camera on the character's current tile. The tile is converted through
        // GetRotatedPositionInverse for the isometric view.
        m_buttonGoTo.GetComponent<Button>().onClick.AddListener(() =>
            {
                var entity = m_character.GetEntity();
                Hospital.Instance.m_currentFloorIndex = m_character.GetEntity().GetComponent<WalkComponent>().GetFloorIndex();
                MapEditorController.sm_instance.OnFloorChanged();
                
                var tilePosition = entity.GetComponent<WalkComponent>().GetCurrentTile();
                CameraController.sm_instance.ForceTo(IsometricCameraUtils.GetRotatedPositionInverse(tilePosition.m_x, tilePosition.m_y), entity.GetComponent<WalkComponent>().GetFloorIndex());
            });

        m_buttonAssignWorkspace.GetComponent<IconButtonController>().SetOnClickedDelegate(() =>
            {
                GLib.Entity entity = m_character.GetEntity();
                // An employee may have no desk yet. In that case the camera stays put and only the
                // workspace-assignment mode below is entered.
                TileObject desk = entity.GetComponent<EmployeeComponent>().m_state.m_workDesk == null ? null : entity.GetComponent<EmployeeComponent>().m_state.m_workDesk.GetEntity();
                if (desk != null)
                {
                    Hospital.Instance.m_currentFloorIndex = desk.GetFloorIndex();
                    MapEditorController.sm_instance.OnFloorChanged();

                    CameraController.sm_instance.ForceTo(
                        IsometricCameraUtils.GetRotatedPositionInverse (desk.m_state.m_position.m_x, desk.m_state.m_position.m_y),
                        desk.GetFloorIndex ()
                    );
                }

                // Puts the map editor into workspace assignment for this character, showing
                // workspaces of all departments. It then hides the logistics panel and its
                // right-hand panel.
                ViewModeController.Instance.SwitchMode(ViewModes.LOGISTICS);

                MapEditorController.sm_instance.m_mapEditorState = MapEditorState.AssigningWorkspace;
                LogisticsUIController.Instance.m_characterSelectingWorkspace = m_character;
                LogisticsUIController.Instance.m_mode = LogisticsUIControllerMode.ALL_DEPARTMENT_WORKSPACES;
                LogisticsUIController.Instance.UpdateWorkspacePanels(true);

                MapEditorUIController.Instance.m_logisticsPanel.SetActive( false );
                MapEditorUIController.Instance.m_logisticsPanel.GetComponent<DepartmentManagementLogisticsHybridController>().m_panelRight.SetActive( false );
            });

        m_buttonSwtichShift.GetComponent<IconButtonController>().SetOnClickedDelegate(() =>
            {
                GLib.Entity entity = m_character.GetEntity();
                EmployeeComponent employeeComponent = entity.GetComponent<EmployeeComponent>();

                // Toggles the shift: DAY becomes NIGHT, and any other shift becomes DAY. The
                // department is revalidated after the switch.
                Shift newShift = employeeComponent.m_state.m_shift == Shift.DAY ? Shift.NIGHT : Shift.DAY;

                LogisticsUIController.SwitchShift(entity, newShift);
                entity.GetComponent<Behavior>().GetDepartment().Validate();
            });

        // Opens the patients table in front of other panels, filtered to the current character.
        m_buttonOpenPatientsTable.GetComponent<IconButtonController>().SetOnClickedDelegate(() =>
            {
                m_patientsTable.SetActive( true );
                m_patientsTable.GetComponent<DraggablePanelController>().MoveToFront();
                m_patientsTable.GetComponent<PatientsTable>().SetFilter( m_character.GetEntity() );
            });

        m_buttonFollow.GetComponent<IconButtonController>().SetOnClickedDelegate(() =>
            {
                m_follow = !m_follow;

                // Turning follow on disables following in ControlledDoctorsPanelController, so
                // only this panel drives the camera while it follows.
                if (m_follow)
                {
                    CameraController.sm_instance.m_controlledDoctorsPanel.GetComponent<ControlledDoctorsPanelController>().m_followEnabled = false;
                }

                UpdateFollowButton();
            });

        // The large and small department buttons share one handler. Each opens the floating
        // selector whose pick returns through OnDepartmentSelected.
        m_buttonAssignToDepartment.GetComponent<IconButtonController>().SetOnClickedDelegate(AssignToDepartment);
        m_buttonSelectDepartmentSmall.GetComponent<IconButtonController>().SetOnClickedDelegate(AssignToDepartment);


        // Clears the current character and plays the closing sound. The closure itself does not
        // deactivate the panel.
        m_buttonClose.GetComponent<IconButtonController>().SetOnClickedDelegate(() =>
            {
                m_character = null;
                UISoundManager.sm_instance.PlaySoundEvent("SFX_UI_WINDOW_CLOSED", 1.0f);
            });

        m_employeePanel.GetComponent<CharacterPanelSkillPanelController>().Init();
        m_employeePanel.GetComponent<CharacterPanelWorkPanelController>().Init();
        m_employeePanel.GetComponent<CharacterPanelPatientsPanelController>().Init();
        m_employeePanel.GetComponent<CharacterPanelRolesPanelController>().Init();

        // Makes this controller receive OnDepartmentSelected from the floating selector.
        m_assignToDepartmentPanel.GetComponent< SelectDepartmentFloatingController >().SetListener( this );

        m_nameCharacterButton.GetComponent<IconButtonController>().SetOnClickedDelegate(() =>
            {
                GLib.Entity entity = m_character.GetEntity();

                // Moves the name dialog to the last sibling index of this panel's parent. Unity UI
                // draws later siblings on top.
                m_nameCharacterPanel.GetComponent<RectTransform> ().SetSiblingIndex (this.gameObject.transform.parent.childCount - 1);

                // Pre-fills the dialog with the current names, switches the UI into Dialog state
                // and records the panel as the active dialog before showing it.
                m_nameCharacterPanel.GetComponent<EditNamePanelController>().SetText(entity.GetComponent<CharacterPersonalInfoComponent>().m_personalInfo.m_firstName, entity.GetComponent<CharacterPersonalInfoComponent>().m_personalInfo.m_lastName);
                UIStateManager.GetInstance().SetState(UIState.Dialog);
                InGameMenuController.Instance.m_activeDialogPanel = m_nameCharacterPanel;
                m_nameCharacterPanel.SetActive(true);
		    });

        // Applies the edited name to the character selected when editing ends. It then undoes the
        // dialog setup in reverse: hides the panel, restores Normal state and clears the active
        // dialog.
        m_nameCharacterPanel.GetComponent<EditNamePanelController>().SetDelegateOnTextEdited((string firstName, string lastName) =>
            {
                GLib.Entity entity = m_character.GetEntity();
                entity.GetComponent<CharacterPersonalInfoComponent>().SetName(firstName, lastName);

                m_nameCharacterPanel.SetActive(false);
                UIStateManager.GetInstance().SetState(UIState.Normal);
                InGameMenuController.Instance.m_activeDialogPanel = null;
            });

        // Set last, so a failure earlier in Init lets the next Start or Character assignment retry
        // it.
        m_initialized = true;
    }

    /// <summary>
    /// Shows the follow state through the button's normal color: opaque white when following, fully
    /// transparent otherwise.
    /// </summary>
    public void UpdateFollowButton()
    {
        ColorBlock myButtonColors = m_buttonFollow.GetComponentInChildren<Button> ().colors;
        myButtonColors.normalColor = m_follow ? Color.white : new Color(1, 1, 1, 0);
        m_buttonFollow.GetComponentInChildren<Button>().colors = myButtonColors;

        // Toggling the object off and back on makes the Button redraw with the new ColorBlock
        // straight away.
        m_buttonFollow.SetActive(false);
        m_buttonFollow.SetActive(true);
    }

    /// <summary>
    /// Handles a pick from the department selector, where index addresses
    /// Hospital.Instance.m_departments. It returns false when the transfer is refused and true when
    /// it succeeds. It also returns true when the character is neither a patient nor an employee,
    /// leaving such a character untouched.
    /// </summary>
    public bool OnDepartmentSelected( int index )
    {
        Department newDepartment = Hospital.Instance.m_departments[ index ];

        var character = m_character.GetEntity();

        if (m_character != null && character.GetComponent<BehaviorPatient>() != null)
        {
            var behavior = character.GetComponent<BehaviorPatient>();
            // A hospitalized patient may move only if it is not leaving or dead and the target has
            // working hospitalization. A patient who is not hospitalized needs a target with a
            // working clinic. For example, an outpatient picking a department whose clinic is not
            // working is refused.
            bool canTransfer = (behavior.m_state.m_patientState != PatientState.Leaving &&
                               character.GetComponent<HospitalizationComponent>().m_state.m_hospitalizationState != HospitalizationState.Dead &&
                               character.GetComponent<HospitalizationComponent>().IsHospitalized() && newDepartment.HasWorkingHospitalization()) ||
                               (!character.GetComponent<HospitalizationComponent>().IsHospitalized() && newDepartment.HasWorkingClinic());

            var radiologyDepartment = Database.Instance.GetEntry<GameDBDepartment>("DPT_RADIOLOGY");
            // Radiology is never a valid patient target, whatever the rule above decided.
            if (newDepartment.m_departmentPersistentData.m_departmentType == radiologyDepartment)
            {
                canTransfer = false;
            }

            // Patients in the states rejected by IsAbleToChangeDepartments, such as surgery,
            // transport or collapse, cannot move at all.
            if (!IsAbleToChangeDepartments())
            {
                canTransfer = false;
            }

            var icuDepartment = Database.Instance.GetEntry<GameDBDepartment>("DPT_ICU");

            // ICU admission additionally needs a diagnosed condition. This check runs only when
            // the transfer is still allowed, so it can only turn an allowance into a refusal.
            if (canTransfer && newDepartment.m_departmentPersistentData.m_departmentType == icuDepartment)
            {
                canTransfer = behavior.m_state.m_medicalCondition.m_diagnosedMedicalCondition != null;
            }

            if (canTransfer)
            {
                UISoundManager.sm_instance.PlaySoundEvent("SFX_UI_BEEP", 1.0f);
                // Removes the patient from its old department before ChangeDepartment. Afterwards
                // the examinations are recomputed for the new department and the examinations
                // panel is refreshed.
                behavior.m_state.m_department.GetEntity().RemovePatient(character);
                behavior.ChangeDepartment(newDepartment, character.GetComponent<HospitalizationComponent>().IsHospitalized(), true);
                character.GetComponent<ProcedureComponent>().UpdateAllExaminationsForMedicalCondition(character.GetComponent<BehaviorPatient>().m_state.m_medicalCondition, 1000);
                GetComponentInChildren<ExaminationsPanelController>().UpdateExaminations(character);
                return true;
            }
            else
            {
                UISoundManager.sm_instance.PlaySoundEvent("SFX_UI_FORBIDDEN", 1.0f);
                return false;
            }
        }
        else if (m_character != null && character.GetComponent<EmployeeComponent>() != null)
        {
            var radiologyDepartment = Database.Instance.GetEntry<GameDBDepartment>("DPT_RADIOLOGY");

            bool canTransfer = true;

            // Doctors and nurses cannot be moved to radiology; other employee roles can.
            if (newDepartment.m_departmentPersistentData.m_departmentType == radiologyDepartment &&
                (character.GetComponent<BehaviorDoctor>() != null || character.GetComponent<BehaviorNurse>() != null))
            {
                canTransfer = false;
            }

            if (canTransfer)
            {
                UISoundManager.sm_instance.PlaySoundEvent("SFX_UI_BEEP", 1.0f);
                character.GetComponent<EmployeeComponent>().SwitchDepartment(newDepartment);
                // Clears the home room after the switch, since it belonged to the old department.
                character.GetComponent<EmployeeComponent>().m_state.m_homeRoom = null;
            }
            else
            {
                UISoundManager.sm_instance.PlaySoundEvent("SFX_UI_FORBIDDEN", 1.0f);
                return false;
            }
        }
        // Reached after a successful employee switch or when the character has neither a patient
        // nor an employee component.
        return true;
    }

    /// <summary>
    /// Opens the floating department selector. For patients it first checks
    /// IsAbleToChangeDepartments and plays the forbidden sound instead of opening. Employees always
    /// get the selector.
    /// </summary>
    public void AssignToDepartment()
    {
        GLib.Entity entity = m_character.GetEntity();
        BehaviorPatient patient = entity.GetComponent<BehaviorPatient>();
        if (patient != null && !IsAbleToChangeDepartments())
        {
            UISoundManager.sm_instance.PlaySoundEvent("SFX_UI_FORBIDDEN", 1.0f);
            return;
        }

        UISoundManager.sm_instance.PlaySoundEvent("SFX_UI_BEEP", 1.0f);
        m_assignToDepartmentPanel.SetActive( true );
    }

    /// <summary>
    /// Assumes the current character is a patient. Both callers call it only after confirming a
    /// BehaviorPatient exists. It returns false when the patient has no department or is in ICU. It
    /// also returns false when the patient is collapsing, being treated while in surgery,
    /// collapsing or collapsing in bed as a hospitalized patient, or being transported or
    /// stabilized.
    /// </summary>
    public bool IsAbleToChangeDepartments()
    {
        GLib.Entity entity = m_character.GetEntity();
        BehaviorPatient patient = entity.GetComponent<BehaviorPatient>();
        if (patient.GetDepartment() == null || 
            patient.GetDepartment().GetDepartmentType() == Database.Instance.GetEntry<GameDBDepartment>("DPT_ICU") || 
            patient.m_state.m_patientState == PatientState.Collapsing || 
            ((entity.GetComponent<HospitalizationComponent>().m_state.m_hospitalizationState == HospitalizationState.BeingTreated && patient.GetComponent<ProcedureComponent>().IsPatientInSurgery()) ||
             entity.GetComponent<HospitalizationComponent>().m_state.m_hospitalizationState == HospitalizationState.Collapsing ||
             entity.GetComponent<HospitalizationComponent>().m_state.m_hospitalizationState == HospitalizationState.CollapsingInBed ||
             entity.GetComponent<HospitalizationComponent>().IsBeingTransported() ||
             entity.GetComponent<HospitalizationComponent>().IsBeingStabilized()))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Runs each frame while the panel is active and also directly from the Character setter. The
    /// tabs are refreshed first, so they stay current even on the frame the panel hides itself.
    /// </summary>
    public void Update()
    {
        GLib.Entity entity = m_character.GetEntity();

        for (int i = 0; i < CHARACTER_HISTORY_SIZE; ++i)
        {
            if (i < BookmarkedCharacterManager.Instance.GetCharacterHistory().Count )
            {
                m_characterTabs[i].SetActive(true);

                GLib.Entity character = BookmarkedCharacterManager.Instance.GetCharacterHistory()[ i ].GetEntity();
                m_characterTabs[i].GetComponentInChildren<RawImage>().texture = PortraitManager.Instance.GetSlot( character ).GetTexture();
                m_characterTabs[i].GetComponentInChildren<Text>().text = character.GetComponent<CharacterPersonalInfoComponent>().m_personalInfo.GetFullName();

                // Passing true includes inactive children, so images[0] and images[1] keep the
                // same positions whether or not each highlight image is currently shown.
                var images = m_characterTabs[i].GetComponentsInChildren<Image>( true );

                bool isCurrentCharacter = ( BookmarkedCharacterManager.Instance.GetCharacterHistory()[ i ].GetEntity() == entity );

                // The first image marks the currently selected character's tab, and the second
                // marks every other tab.
                images[ 0 ].gameObject.SetActive( isCurrentCharacter );
                images[ 1 ].gameObject.SetActive( !isCurrentCharacter );
            }
            else
            {
                m_characterTabs[i].SetActive(false);
            }
        }

        for (int i = 0; i < CHARACTER_HISTORY_SIZE; ++i)
        {
            if (i < BookmarkedCharacterManager.Instance.GetCharacterHistory().Count)
            {
                // Gives the tabs decreasing sibling indices so that earlier history entries sit
                // later in draw order. With a parent child count of 10, tab 0 gets index 8, tab 1
                // gets 7, and so on.
                m_characterTabs[i].GetComponent<RectTransform>().SetSiblingIndex(this.gameObject.transform.parent.childCount - 2 - i);
            }
        }

        for (int i = 0; i < CHARACTER_HISTORY_SIZE; ++i)
        {
            if (i < BookmarkedCharacterManager.Instance.GetCharacterHistory().Count)
            {
                if (BookmarkedCharacterManager.Instance.GetCharacterHistory()[ i ].GetEntity() == entity )
                {
                    // After that ordering, the current character's tab is moved to the top tab
                    // slot, so it is drawn over its neighbours.
                    m_characterTabs[i].GetComponent<RectTransform>().SetSiblingIndex(this.gameObject.transform.parent.childCount - 2);
                }
            }
        }

        // Keeps the doctor-selection panel as the last child of this panel, above the tabs.
        m_selectDoctorPanel.GetComponent<RectTransform>().SetSiblingIndex(this.gameObject.transform.childCount - 1);

        // Once the selected entity no longer resolves, the pointer is cleared and the panel is
        // deactivated. Unity then stops calling Update, and only a new Character assignment,
        // through its direct Update call, shows the panel again.
        if (entity == null)
        {
            m_character = null;
            this.gameObject.SetActive(false);
            return;
        }
        else
        {
            // Entities with personal info get a portrait and the full info block. Others only get
            // their entity name written into the name field.
            if (entity.GetComponent<CharacterPersonalInfoComponent>() != null)
            {
                m_portraitPanel.GetComponent<RawImage>().texture = PortraitManager.Instance.GetSlot( entity ).GetTexture();
                GetComponentInChildren<PersonalInfoPanelController>().FillPersonalInfo(entity);
            }
            else
            {
                m_name.GetComponent<Text>().text = entity.Name;
                UIManager.UpdateFont(m_name);
            }

            // The gauge is scaled against a maximum of 100.
            m_satisfactionGauge.GetComponent<GaugeIconsController>().SetValues(entity.GetComponent<MoodComponent>().GetTotalSatisfaction(), 100);

            if (m_satisfactionGauge != null && m_satisfactionGauge.GetComponent<HoverTooltipDelay>().ShouldShowToolTip())
            {
                GetComponentInChildren<PersonalInfoPanelController>().ShowSatisfactionTooltip( entity );
            }

            if (m_buttonGoTo.GetComponentInChildren<HoverTooltipDelay>().ShouldShowToolTip())
            {
                TooltipManager.Instance.GetTooltipComponent<TooltipText>().SetText("TOOLTIP_CENTER_CHARACTER");
            }

            var patient = entity.GetComponent<BehaviorPatient>();
            var doctor = entity.GetComponent<BehaviorDoctor>();
            var nurse = entity.GetComponent<BehaviorNurse>();
            var labSpecialist = entity.GetComponent<BehaviorLabSpecialist>();
            var janitor = entity.GetComponent<BehaviorJanitor>();
            var paramedic = entity.GetComponent<BehaviorParamedic>();

            SkillSet skillSet = null;

            // Tooltip precedence is ICU first, then transport, collapse or surgery, then the
            // default. These conditions mirror IsAbleToChangeDepartments, so change both together.
            if (patient != null)
            {
                m_buttonAssignToDepartment.GetComponentInChildren<IconButtonController>().SetTextLocID(
                    patient.GetDepartment() != null && patient.GetDepartment().GetDepartmentType() == Database.Instance.GetEntry<GameDBDepartment>("DPT_ICU") ? "TOOLTIP_SELECT_DEPARTMENT_ICU" :
                        (patient.m_state.m_patientState == PatientState.Collapsing || ((entity.GetComponent<HospitalizationComponent>().m_state.m_hospitalizationState == HospitalizationState.BeingTreated && patient.GetComponent<ProcedureComponent>().IsPatientInSurgery()) ||
                                                                                       entity.GetComponent<HospitalizationComponent>().m_state.m_hospitalizationState == HospitalizationState.Collapsing ||
                                                                                       entity.GetComponent<HospitalizationComponent>().m_state.m_hospitalizationState == HospitalizationState.CollapsingInBed ||
                                                                                       entity.GetComponent<HospitalizationComponent>().IsBeingTransported() ||
                                                                                       entity.GetComponent<HospitalizationComponent>().IsBeingStabilized())) ? "TOOLTIP_SELECT_DEPARTMENT_TRANSPORTED" :
                        "TOOLTIP_SELECT_DEPARTMENT", false);
                this.gameObject.SetActive(true);

                m_patientPanel.GetComponent<CharacterPanelPatientPanelController>().FillPatientData(patient);

                m_status.GetComponent<Text>().text = patient.GetStateDescription();

                // The department button shows the department's custom big icon when one is set,
                // else its IconID. A patient without a department gets ICON_NONE.
                if (patient.GetDepartment () != null) 
                {
				    if (patient.GetDepartment ().GetDepartmentType ().CustomIcon_0_BigAssetRef != null) 
                    {
					    Sprite sprite = IconManager.Instance.GetIcon( patient.GetDepartment().GetDepartmentType().CustomIcon_0_BigAssetRef.XmlID);
					    m_buttonAssignToDepartment.GetComponent<IconButtonController> ().SetIcon (sprite);
					}
                    else 
                    {
                        m_buttonAssignToDepartment.GetComponent<IconButtonController>().SetIcon ( patient.GetDepartment().GetDepartmentType().IconID );
                    }
                }
                else
                {
                    m_buttonAssignToDepartment.GetComponent<IconButtonController>().SetIcon( IconManager.ICON_NONE );
                }

                
            }
            else
            {
                // Non-patients always get the default tooltip. An entity with neither a patient
                // nor an employee component gets only this tooltip, and skillSet stays null.
                m_buttonAssignToDepartment.GetComponentInChildren<IconButtonController>().SetTextLocID("TOOLTIP_SELECT_DEPARTMENT", false);
                this.gameObject.SetActive(true);
                EmployeeComponent employee = entity.GetComponent<EmployeeComponent>();

                if (employee != null)
                {
                    // The dismiss and shift icons follow the fired flag and the current shift.
                    m_buttonDismiss.GetComponent<IconButtonController>().SetIcon(employee.m_state.m_fired ? 83 : 82 );
                    m_buttonSwtichShift.GetComponent<IconButtonController>().SetIcon(employee.m_state.m_shift == Shift.DAY ? 232 : 233 );

                    skillSet = employee.m_state.m_skillSet;
                    // A fired employee shows FIRED regardless of role. Otherwise the role-specific
                    // status below applies.
                    if (employee.IsFired())
                    {
                        m_status.GetComponent<Text>().text = StringTable.GetInstance().GetLocalizedText("FIRED");
                    }
                    else if (doctor != null)
                    {
                        if (doctor.m_state.m_doctorState == DoctorState.OverridenReservedForProcedure)
                        {
                            // The key is built from the enum name, so
                            // OverridenReservedForProcedure looks up
                            // DOCTOR_STATE_OverridenReservedForProcedure. The reservation text is
                            // appended to it.
                            m_status.GetComponent<Text>().text = StringTable.GetInstance().GetLocalizedText("DOCTOR_STATE_" + doctor.m_state.m_doctorState) + employee.GetReservationText();
                        }
                        else if (doctor.m_state.m_doctorState == DoctorState.OverridenByProcedureScript)
                        {
                            m_status.GetComponent<Text>().text = StringTable.GetInstance().GetLocalizedText("DOCTOR_STATE_" + doctor.m_state.m_doctorState) + employee.GetReservationText();
                        }
                        else
                        {
                            GameDBEmployeeRole surgeryRole = Database.Instance.GetEntry<GameDBEmployeeRole>("EMPL_ROLE_SURGERY");
                            GameDBEmployeeRole surgeryAnestheziologyRole = Database.Instance.GetEntry<GameDBEmployeeRole>("EMPL_ROLE_SURGERY_ANESTHESIOLOGY");
                            GameDBEmployeeRole surgeryAssistRole = Database.Instance.GetEntry<GameDBEmployeeRole>("EMPL_ROLE_SURGERY_ASSIST");

                            bool isPreparingForSurgery = false;
                            // A doctor counts as preparing for surgery only when all three of
                            // these hold. First, the department has surgery staff for the doctor's
                            // current shift. Second, the doctor holds a surgery, anesthesiology or
                            // surgery-assist role. Third, the department has a waiting surgery or
                            // a critical surgery scheduled.
                            if ((doctor.GetDepartment().m_departmentPersistentData.m_departmentValidity.m_surgeryStaff && employee.m_state.m_shift == Shift.DAY) ||
                                (doctor.GetDepartment().m_departmentPersistentData.m_departmentValidity.m_surgeryStaffNight && employee.m_state.m_shift == Shift.NIGHT))
                            {
                                if (employee.HasRole(surgeryRole) ||
                                    employee.HasRole(surgeryAnestheziologyRole) ||
                                    employee.HasRole(surgeryAssistRole))
                                {
                                    isPreparingForSurgery = entity.GetComponent<Behavior>().GetDepartment().HasWaitingSurgery() || entity.GetComponent<Behavior>().GetDepartment().HasAnyCriticalSurgeryScheduled();
                                }
                            }

                            // An idle doctor without a desk is reported as lacking a workspace
                            // before any surgery preparation is considered.
                            if (doctor.m_state.m_doctorState == DoctorState.Idle && employee.m_state.m_workDesk == null)
                            {
                                m_status.GetComponent<Text>().text = StringTable.GetInstance().GetLocalizedText("EMPLOYEE_WITHOUT_WORKSPACE");
                            }
                            else if (doctor.m_state.m_doctorState == DoctorState.Idle && isPreparingForSurgery)
                            {
                                m_status.GetComponent<Text>().text = StringTable.GetInstance().GetLocalizedText("PREPARING_FOR_SURGERY");
                            }
                            else
                            {
                                m_status.GetComponent<Text>().text = StringTable.GetInstance().GetLocalizedText("DOCTOR_STATE_" + doctor.m_state.m_doctorState);
                            }
                        }
                    }
                    else if (nurse != null)
                    {
                        if (nurse.m_state.m_nurseState == NurseState.OverridenReservedForProcedure)
                        {
                            m_status.GetComponent<Text>().text = StringTable.GetInstance().GetLocalizedText("NURSE_STATE_" + nurse.m_state.m_nurseState) + employee.GetReservationText();
                        }
                        else if (nurse.m_state.m_nurseState == NurseState.OverridenByProcedureScript)
                        {
                            m_status.GetComponent<Text>().text = StringTable.GetInstance().GetLocalizedText("NURSE_STATE_" + nurse.m_state.m_nurseState) + employee.GetReservationText();
                        }
                        else
                        {
                            GameDBEmployeeRole surgeryNurseRole = Database.Instance.GetEntry<GameDBEmployeeRole>("EMPL_ROLE_SURGERY_NURSE");

                            bool isPreparingForSurgery = false;
                            // Uses the same rule as for doctors, but only the surgery nurse role
                            // qualifies.
                            if ((nurse.GetDepartment().m_departmentPersistentData.m_departmentValidity.m_surgeryStaff && employee.m_state.m_shift == Shift.DAY) ||
                                (nurse.GetDepartment().m_departmentPersistentData.m_departmentValidity.m_surgeryStaffNight && employee.m_state.m_shift == Shift.NIGHT))
                            {
                                if (employee.HasRole(surgeryNurseRole))
                                {
                                    isPreparingForSurgery = entity.GetComponent<Behavior>().GetDepartment().HasWaitingSurgery() || entity.GetComponent<Behavior>().GetDepartment().HasAnyCriticalSurgeryScheduled();
                                }
                            }

                            if (nurse.m_state.m_nurseState == NurseState.Idle && employee.m_state.m_workDesk == null)
                            {
                                m_status.GetComponent<Text>().text = StringTable.GetInstance().GetLocalizedText("EMPLOYEE_WITHOUT_WORKSPACE");
                            }
                            else if (nurse.m_state.m_nurseState == NurseState.Idle && isPreparingForSurgery)
                            {
                                m_status.GetComponent<Text>().text = StringTable.GetInstance().GetLocalizedText("PREPARING_FOR_SURGERY");
                            }
                            else
                            {
                                m_status.GetComponent<Text>().text = StringTable.GetInstance().GetLocalizedText("NURSE_STATE_" + nurse.m_state.m_nurseState);
                            }
                        }
                    }
                    else if (janitor != null)
                    {
                        // Janitors have no override states, so the status is their state name
                        // looked up with the JANITOR_STATE_ prefix.
                        m_status.GetComponent<Text>().text = StringTable.GetInstance().GetLocalizedText("JANITOR_STATE_" + janitor.m_state.m_janitorState);
                    }
                    else if (labSpecialist != null)
                    {
                        // Lab specialists use the TECHNOLOGIST_STATE_ prefix and have no
                        // surgery-preparation check.
                        if (labSpecialist.m_state.m_labSpecialistState == LabSpecialistState.OverridenReservedForProcedure)
                        {
                            m_status.GetComponent<Text>().text = StringTable.GetInstance().GetLocalizedText("TECHNOLOGIST_STATE_" + labSpecialist.m_state.m_labSpecialistState) + employee.GetReservationText();
                        }
                        else if (labSpecialist.m_state.m_labSpecialistState == LabSpecialistState.OverridenByProcedureScript)
                        {
                            m_status.GetComponent<Text>().text = StringTable.GetInstance().GetLocalizedText("TECHNOLOGIST_STATE_" + labSpecialist.m_state.m_labSpecialistState) + employee.GetReservationText();
                        }
                        else if (labSpecialist.m_state.m_labSpecialistState == LabSpecialistState.Idle && employee.m_state.m_workDesk == null)
                        {
                            m_status.GetComponent<Text>().text = StringTable.GetInstance().GetLocalizedText("EMPLOYEE_WITHOUT_WORKSPACE");
                        }
                        else
                        {
                            m_status.GetComponent<Text>().text = StringTable.GetInstance().GetLocalizedText("TECHNOLOGIST_STATE_" + labSpecialist.m_state.m_labSpecialistState);
                        }
                    }
                    else if (paramedic != null)
                    {
                        // Paramedic status is the raw enum name, with no string table lookup.
                        m_status.GetComponent<Text>().text = paramedic.m_state.m_paramedicState.ToString();
                    }

                    // Refreshes the font after the status text changes.
                    UIManager.UpdateFont(m_status);

					// An employee's department button uses the same custom-icon-then-IconID choice
					// as a patient's.
					if (entity.GetComponent<EmployeeComponent> ().m_state.m_department.GetEntity ().GetDepartmentType ().CustomIcon_0_BigAssetRef != null) 
                    {
					    Sprite sprite = IconManager.Instance.GetIcon( entity.GetComponent<EmployeeComponent>().m_state.m_department.GetEntity().GetDepartmentType().CustomIcon_0_BigAssetRef.XmlID);
					    m_buttonAssignToDepartment.GetComponent<IconButtonController> ().SetIcon (sprite);
					}
                    else 
                    {
                        m_buttonAssignToDepartment.GetComponent<IconButtonController> ().SetIcon (entity.GetComponent<EmployeeComponent> ().m_state.m_department.GetEntity ().GetDepartmentType ().IconID);
                    }
                }
            }

            // skillSet is set only in the employee branch, so these five subpanels refresh only
            // for employees.
            if (skillSet != null)
            {
                m_employeePanel.GetComponent<CharacterPanelSkillPanelController>().UpdateSkills(entity.GetComponent<EmployeeComponent>());
                m_employeePanel.GetComponent<CharacterPanelWorkPanelController>().UpdateWorkData(entity.GetComponent<EmployeeComponent>());
                m_employeePanel.GetComponent<CharacterPanelPatientsPanelController>().UpdatePatients(entity);
                m_employeePanel.GetComponent<CharacterPanelRolesPanelController>().UpdateData(entity);
                m_employeePanel.GetComponent<CharacterPanelStatisticsPanelController>().UpdateData(entity);
            }

            if (m_perkPanelController != null)
            {
                // Perks are filled for every resolved entity, patient or employee.
                m_perkPanelController.FillPerks(entity.GetComponent<PerkComponent>().m_perkSet);
            }

            if (m_follow)
            {
                int currentFloor = Hospital.Instance.m_currentFloorIndex;

                // The floor is changed, and OnFloorChanged called, only when the character is on
                // another floor. This avoids rebuilding the floor view every frame while
                // following.
                if (entity.GetComponent<WalkComponent>().GetFloorIndex() != currentFloor)
                {
                    Hospital.Instance.m_currentFloorIndex = entity.GetComponent<WalkComponent>().GetFloorIndex();
                    MapEditorController.sm_instance.OnFloorChanged();
                }

                // Following uses the walk state's current position, where the go-to button uses
                // GetCurrentTile.
                var tilePosition = entity.GetComponent<WalkComponent>().m_state.m_currentPosition;
                CameraController.sm_instance.ForceTo(IsometricCameraUtils.GetRotatedPositionInverse(tilePosition.m_x, tilePosition.m_y), entity.GetComponent<WalkComponent>().GetFloorIndex());
            }

            m_iconReferral.SetActive( patient != null && patient.m_state.m_fromReferral );

            // A patient whose worst known hazard is High shows the critical icon. Which icon it
            // shows depends on the code blue flag.
            if (patient != null && patient.GetWorstKnownHazard() == SymptomHazard.High)
            {
                m_iconCritical.GetComponent< IconButtonController > ().SetIcon(patient.m_state.m_codeBlue ? 2506 : IconManager.ICON_WARNING_RED);
                m_iconCritical.SetActive( true );
            }
            else
            {
                m_iconCritical.SetActive( false );
            }

            // Patients who have not finished at reception get the disabled overlay. It is made the
            // last sibling so it covers the rest of the panel.
            m_panelDisabled.SetActive( entity.GetComponent<BehaviorPatient>() != null && !entity.GetComponent<BehaviorPatient>().m_state.m_finishedAtReception);
            m_panelDisabled.GetComponent<RectTransform> ().SetSiblingIndex (m_panelDisabled.transform.parent.childCount - 1);
        }
    }
}
