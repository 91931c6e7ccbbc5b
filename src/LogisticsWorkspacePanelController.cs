/*
 * Drives one workspace card in the logistics UI. The card has a day slot and a night slot, and
 * each shows either the assigned employee's portrait with role icons or an empty-slot icon for the
 * workspace's character type. Init binds the card to a workspace tile and wires the assign
 * buttons; SetCharacter then fills both slots and wires the slot buttons, and it relies on
 * m_workspace from Init and on any delegates registered before it. Clicking an empty slot or an
 * assign button first runs CheckWorkspaceRules on the workspace's room, then either opens the
 * hiring panel through OpenHiringCard or attaches the shared character-selection panel under this
 * card. OpenHiringCard writes this workspace into HiringManager and pushes the active department's
 * per-shift staff counts to the hiring panel through SetEmployeeNumbers, while pointer events and
 * Update handle hover buttons and the staff tooltip.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Lopital;
using UnityEngine.EventSystems;
using GLib;


/// <summary>
/// Implements the event-system pointer interfaces, so hovering the card brings it to the front and
/// shows its button panels.
/// </summary>
public class LogisticsWorkspacePanelController : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    /// <summary>
    /// Invoked with the slot's shift when a slot button is clicked on a filled slot, or on an empty
    /// slot while LogisticsUIController already has a character selecting a workspace.
    /// </summary>
    public delegate void WorkspaceButtonClickedDelegate(Lopital.Shift shift);

    /// <summary>
    /// Receives the index picked in the selection panel, plus the character type and shift captured
    /// when the panel was opened; its bool result is handed back to the selection panel as the
    /// outcome of that pick.
    /// </summary>
    public delegate bool WorkspaceCharacterSelectedDelegate(int index, DisplayedCharacterType displayedCharacterType, Shift shift);


    /// <summary>
    /// Slot objects come in day/night pairs, and the shift passed to each method decides which
    /// member of a pair it touches.
    /// </summary>
    public GameObject m_portrait;
    public GameObject m_portraitNight;
    public GameObject m_icon;
    public GameObject m_iconNight;
    public GameObject m_backgroundDay;
    public GameObject m_backgroundNight;
    public GameObject m_shifIconDay;
    public GameObject m_shoftIconNight;
    public GameObject m_emptyRolesDay;
    public GameObject m_emptyRolesNight;
    /// <summary>
    /// Slot buttons; Init adds a HoverTooltipDelay to both, and Update polls it to decide when to
    /// refresh the staff tooltip.
    /// </summary>
    public GameObject m_button;
    public GameObject m_buttonNight;
    /// <summary>
    /// Button panels that stay hidden until the pointer enters the card; the pointer handlers
    /// null-check them, so either may be left unassigned.
    /// </summary>
    public GameObject m_panelButtons;
    public GameObject m_panelButtonsNight;
    /// <summary>
    /// Assign buttons wired by SetButton, which skips a null button.
    /// </summary>
    public GameObject m_buttonAssign;
    public GameObject m_buttonAssignNight;
    public GameObject m_dayRolesParent;
    public GameObject m_nightRolesParent;
    /// <summary>
    /// Pools of role icon objects reused by FillCharacter; entries past the number of icons shown
    /// are hidden, so each pool must be at least as long as the largest number of roles an employee
    /// can show.
    /// </summary>
    public List<GameObject> m_dayRoles;
    public List<GameObject> m_nightRoles;

    /// <summary>
    /// Selection panel passed to Init. SetButton reparents it under this card every time it opens,
    /// so it belongs to whichever card opened it last.
    /// </summary>
    private GameObject m_selectCharactersPanel;
    /// <summary>
    /// Shift of the last assign click that opened the selection panel; the panel's hiring button
    /// reads this field at click time, not at wiring time.
    /// </summary>
    private Shift m_shift;
    /// <summary>
    /// Set from SetCharacter's arguments and null for an empty slot; Update reads them through
    /// GetEntity to feed the staff tooltip.
    /// </summary>
    private EntityIDPointer<Entity> m_selectedDayCharacter;
    private EntityIDPointer<Entity> m_selectedNightCharacter;
    /// <summary>
    /// Stored by the two setters and read when buttons are wired, so they must be registered before
    /// SetCharacter or SetButton clicks for them to take effect.
    /// </summary>
    private WorkspaceButtonClickedDelegate m_delegateOnClicked;
    private WorkspaceCharacterSelectedDelegate m_delegateCharacterSelected;

    public DisplayedCharacterType m_characterType;
    /// <summary>
    /// Per-slot flags from FillCharacter or FillWorkspace. Both of those return true on every path,
    /// so SetCharacter always stores true here.
    /// </summary>
    private bool m_interactionsAllowedDay;
    private bool m_interactionsAllowedNight;
    /// <summary>
    /// True between OnPointerEnter and OnPointerExit; public so other code can read whether the
    /// card is hovered.
    /// </summary>
    public bool m_underCursor;

    /// <summary>
    /// Workspace tile bound by Init; room lookups in the click handlers, FillWorkspace and
    /// OpenHiringCard all start from it.
    /// </summary>
    private EntityIDPointer<TileObject> m_workspace;
    /// <summary>
    /// Binds the card to a workspace and character type and wires both assign buttons. It must run
    /// before SetCharacter, because FillWorkspace resolves the room through m_workspace. The
    /// characterCard argument is not read.
    /// </summary>
    public void Init(GameObject selectCharactersPanel, GameObject characterCard, DisplayedCharacterType characterType, TileObject tileObject)
    {
        m_selectCharactersPanel = selectCharactersPanel;

        m_characterType = characterType;
        m_workspace = tileObject;

        // HoverTooltipDelay is added here rather than expected on the prefab; Update calls
        // GetComponent for it on both buttons and depends on it existing.
        m_button.AddComponent<HoverTooltipDelay>();
        m_buttonNight.AddComponent<HoverTooltipDelay>();

        // Background colours and shift icons change only when the workplace-colour view setting is
        // on; otherwise the prefab's own colours and icons stay.
        if (SettingsManager.Instance.m_viewSettings.m_showWorkplaceColor.m_value)
        {
            m_backgroundDay.GetComponent<Image>().color = UISettings.Instance.WORKSPACE_COLOR_DAY;
            m_backgroundNight.GetComponent<Image>().color = UISettings.Instance.TUTORIAL_COLOR_INFO;

            m_shifIconDay.GetComponent<IconController>().SetIcon(85);
            m_shoftIconNight.GetComponent<IconController>().SetIcon(87);
        }



        // The same tile and type are wired into both assign buttons; only the shift differs, and
        // each closure captures its own shift.
        SetButton(m_buttonAssign, characterType, tileObject, Shift.DAY);
        SetButton(m_buttonAssignNight, characterType, tileObject, Shift.NIGHT);

    }

    /// <summary>
    /// Wires one assign button. A click looks up the workspace's room, refuses if a hire is already
    /// in progress or CheckWorkspaceRules fails, and otherwise opens the shared selection panel on
    /// this card, configured for the captured type and shift. The panel's own button then leads to
    /// OpenHiringCard, and a pick in the panel is forwarded to m_delegateCharacterSelected.
    /// </summary>
    public void SetButton(GameObject button, DisplayedCharacterType characterType, TileObject tileObject, Shift shift)
    {
        // A null button is skipped silently.
        if(button != null){
        // Clears listeners on the Unity Button before handing the click to IconButtonController,
        // so a repeat call does not stack old handlers on the Button itself.
        button.GetComponent<Button>().onClick.RemoveAllListeners();
        button.GetComponent<IconButtonController>().SetOnClickedDelegate(() =>
        {
            // The room is resolved at click time from the workspace's stored position, so it
            // reflects the map as it is when the button is pressed.
            Room room = MapScriptInterface.Instance.GetRoomAt(m_workspace.GetEntity().m_state.m_position, m_workspace.GetEntity().GetFloorIndex());
            // While HiringManager holds a hired character the click only plays the forbidden
            // sound.
            if (HiringManager.Instance.HiredCharacter == null)
            {
                // CheckWorkspaceRules shows its own status message and sound on refusal, so this
                // only returns.
                if (!CheckWorkspaceRules(room, shift))
                    return;

                m_selectCharactersPanel.GetComponent<SelectCharacterFloatingController>().m_characterType = characterType;
                m_selectCharactersPanel.GetComponent<SelectCharacterFloatingController>().m_openHiringPanelButton = true;
                // Stored before the inner delegate below is wired, because that delegate reads
                // m_shift when its button is pressed.
                m_shift = shift;


                // Replaces the panel's child button delegate on each open, so it always targets
                // this card and the last shift stored.
                m_selectCharactersPanel.GetComponentInChildren<IconButtonController>().SetOnClickedDelegate(() =>
                {
                    OpenHiringCard(m_shift);
                });
                // Room for the panel comes from the tileObject argument, which Init passes as the
                // same tile stored in m_workspace.
                m_selectCharactersPanel.GetComponent<SelectCharacterFloatingController>().m_room = MapScriptInterface.Instance.GetRoomAt(
                       tileObject.m_state.m_position,
                       tileObject.GetFloorIndex()
                   );
                m_selectCharactersPanel.gameObject.SetActive(true);
                // SetParent keeps world position by default, so the anchored position and scale
                // are reset right after to place the panel at the card's origin at unit scale.
                m_selectCharactersPanel.transform.SetParent(transform);
                m_selectCharactersPanel.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
                m_selectCharactersPanel.GetComponent<RectTransform>().localScale = Vector3.one;
                // Returns false when no character-selected delegate has been registered, so a pick
                // in the panel then has no effect here.
                m_selectCharactersPanel.GetComponent<SelectCharacterFloatingController>().SetOnClickedDelegate((index) =>
                {
                    if (m_delegateCharacterSelected != null)
                    {
                        return m_delegateCharacterSelected(index, characterType, shift);
                    }
                    return false;
                });

                UISoundManager.sm_instance.PlaySoundEvent("SFX_UI_BEEP", 1f);
            }
            else
            {
                UISoundManager.sm_instance.PlaySoundEvent("SFX_UI_FORBIDDEN", 1f);
            }
        }
        );
        }

    }

    /// <summary>
    /// Moving the card to the last sibling index makes the UI draw it after its siblings, so the
    /// shown button panels sit above neighbouring cards.
    /// </summary>
    public void OnPointerEnter(PointerEventData eventData)
    {
        GetComponent<RectTransform>().SetSiblingIndex(transform.parent.childCount - 1);


        if (m_panelButtons != null)
            m_panelButtons.SetActive(true);
        if (m_panelButtonsNight != null)
            m_panelButtonsNight.SetActive(true);
        m_underCursor = true;


    }

    /// <summary>
    /// Hides both button panels again; the sibling order set on enter is left as it is.
    /// </summary>
    public void OnPointerExit(PointerEventData eventData)
    {
        if (m_panelButtons != null)
            m_panelButtons.SetActive(false);
        if (m_panelButtonsNight != null)
            m_panelButtonsNight.SetActive(false);
        m_underCursor = false;
    }

    /// <summary>
    /// Fills both slots and rewires both slot buttons. For example, an employee by day and nobody
    /// at night gives a portrait with role icons in the day slot and a character-type icon in the
    /// night slot; the night button then shows only if a character-selected delegate is registered.
    /// </summary>
    public void SetCharacter(Entity character, Entity characterNight)
    {
        if (character != null)
        {
            m_interactionsAllowedDay = FillCharacter(character, m_portrait, m_emptyRolesDay, m_icon, m_dayRoles, m_dayRolesParent);
        }
        else
        {
            m_interactionsAllowedDay = FillWorkspace(m_portrait, m_emptyRolesDay, m_icon, Shift.DAY, m_dayRolesParent);
        }

        // The entity is stored even when null, so Update sees an empty slot as a null entity.
        m_selectedDayCharacter = character;
        // Listener closures capture this call's character and shift; a later SetCharacter clears
        // and replaces them.
        PrepareButtonSelection(m_button, m_interactionsAllowedDay, character, Shift.DAY);

        if (characterNight != null)
        {
            m_interactionsAllowedNight = FillCharacter(characterNight, m_portraitNight, m_emptyRolesNight, m_iconNight, m_nightRoles, m_nightRolesParent);
        }
        else
        {
            m_interactionsAllowedNight = FillWorkspace(m_portraitNight, m_emptyRolesNight, m_iconNight, Shift.NIGHT, m_nightRolesParent);
        }

        m_selectedNightCharacter = characterNight;
        PrepareButtonSelection(m_buttonNight, m_interactionsAllowedNight, characterNight, Shift.NIGHT);
    }

    /// <summary>
    /// Shows an employee's portrait and one icon per role the employee holds an occupation for, in
    /// database order. An always-checked role shows the +3 icon; a role the employee lacks skill or
    /// workspace for shows only if the employee already holds it; any other role shows +3 if held
    /// and +4 if not. Assumes the character has an EmployeeComponent.
    /// </summary>
    private bool FillCharacter(Entity character, GameObject portrait, GameObject emptyRoles, GameObject icon, List<GameObject> roles, GameObject roleParent)
    {
        portrait.GetComponent<RawImage>().texture = PortraitManager.Instance.GetSlot(character).GetTexture();
        emptyRoles.SetActive(false);
        roleParent.SetActive(true);
        portrait.SetActive(true);
        icon.SetActive(false);

        EmployeeComponent employeeComponent = character.GetComponent<EmployeeComponent>();
        int index = 0;

        // Icon order follows the order in which the database returns GameDBEmployeeRole entries.
        foreach (GameDBEmployeeRole employeeRole in Database.Instance.GetEntries<GameDBEmployeeRole>())
        {
            if (employeeComponent.HasOccupationForRole(employeeRole))
            {
                if (employeeRole.AlwaysChecked)
                {
                    roles[index].SetActive(true);
                    roles[index].GetComponent<IconController>().SetIcon(GetRoleIcon(employeeRole, employeeComponent) + 3);
                    index++;
                }
                else if (!employeeComponent.HasSkillForRole(employeeRole) || !employeeComponent.HasWorkspaceForRole(employeeRole))
                {
                    if (employeeComponent.HasRole(employeeRole))
                    {
                        roles[index].SetActive(true);
                        roles[index].GetComponent<IconController>().SetIcon(GetRoleIcon(employeeRole, employeeComponent) + 3);
                        index++;
                    }
                }
                else
                {
                    roles[index].SetActive(true);
                    roles[index].GetComponent<IconController>().SetIcon(employeeComponent.HasRole(employeeRole) ? GetRoleIcon(employeeRole, employeeComponent) + 3 : GetRoleIcon(employeeRole, employeeComponent) + 4);
                    index++;
                }
            }
        }

        // Hides pool entries left over from a previous employee who showed more roles.
        for (int i = index; i < roles.Count; i++)
        {
            roles[i].SetActive(false);
        }

        // Shifts the row left by 10 per icon shown: 1 icon gives x = 20, 3 give x = 0, 5 give x =
        // -20.
        roleParent.GetComponent<RectTransform>().anchoredPosition = new Vector3(30 - 10 * index, 0, 0);

        return true;
    }

    /// <summary>
    /// Picks the base icon for a role. An Icon of -1 takes the employee department's diagnosis-role
    /// icon; a double role in the emergency department takes EmergencyIcon; any other role keeps
    /// its own Icon. Callers add their offsets to this result.
    /// </summary>
    private int GetRoleIcon(GameDBEmployeeRole employeeRole, EmployeeComponent employeeComponent)
    {
        return employeeRole.Icon == -1 ?
            employeeComponent.m_state.m_department.GetEntity().m_departmentPersistentData.m_departmentType.Entry.DiagnosisRoleIcon :
            employeeRole.DoubleRole && employeeComponent.m_state.m_department.GetEntity().m_departmentPersistentData.m_departmentType == Database.Instance.GetEntry<GameDBDepartment>("DPT_EMERGENCY") ?
            employeeRole.EmergencyIcon :
            employeeRole.Icon;
    }

    /// <summary>
    /// Clears the portrait and shows the empty-roles marker with an icon for the card's character
    /// type. The shift argument is not read, so both slots get the same icon.
    /// </summary>
    private bool FillWorkspace(GameObject portrait, GameObject emptyRoles, GameObject icon, Shift shift, GameObject roleParent)
    {
        portrait.GetComponent<RawImage>().texture = null;
        roleParent.SetActive(false);
        portrait.SetActive(false);
        icon.SetActive(true);
        emptyRoles.SetActive(true);
        Room room =
            MapScriptInterface.Instance.GetRoomAt(m_workspace.GetEntity().m_state.m_position, m_workspace.GetEntity().GetFloorIndex());

        switch (m_characterType)
        {
            case DisplayedCharacterType.DOCTOR:

                icon.GetComponent<IconController>().SetIcon(IconManager.ICON_DOCTOR);
                break;
            case DisplayedCharacterType.NURSE:
                icon.GetComponent<IconController>().SetIcon(IconManager.ICON_NURSE);
                break;
            case DisplayedCharacterType.LAB_SPECIALIST:
                icon.GetComponent<IconController>().SetIcon(IconManager.ICON_LAB);
                break;
            case DisplayedCharacterType.JANITOR:
                icon.GetComponent<IconController>().SetIcon(IconManager.ICON_JANITOR);
                break;
            case DisplayedCharacterType.PATIENT:
                icon.GetComponent<IconController>().SetIcon(150);
                break;
            default:
                // Any character type not listed above throws, so a card must be created with one
                // of the five handled types.
                throw new ArgumentOutOfRangeException("characterType", m_characterType, null);
        }

        return true;
    }

    /// <summary>
    /// Wires a slot button. A click on an empty slot with no selection in progress runs the
    /// workspace rules and opens the hiring card; any other allowed click goes to
    /// m_delegateOnClicked; a blocked click plays the forbidden sound.
    /// </summary>
    private void PrepareButtonSelection(GameObject button, bool interactionsAllowed, Entity character, Shift shift)
    {
        // Without a click delegate the existing listeners are left in place and no new one is
        // added.
        if (m_delegateOnClicked != null)
        {
            button.GetComponent<Button>().onClick.RemoveAllListeners();
            button.GetComponent<Button>().onClick.AddListener(() =>
            {
                if (interactionsAllowed && HiringManager.Instance.HiredCharacter == null)
                {
                    // A non-null m_characterSelectingWorkspace sends even an empty-slot click to
                    // the click delegate instead of the hiring card.
                    if (character == null && LogisticsUIController.Instance.m_characterSelectingWorkspace == null)
                    {
                        Room room = MapScriptInterface.Instance.GetRoomAt(m_workspace.GetEntity().m_state.m_position, m_workspace.GetEntity().GetFloorIndex());
                        if (!CheckWorkspaceRules(room, shift))
                            return;

                        OpenHiringCard(shift);
                    }
                    else
                    {
                        m_delegateOnClicked(shift);
                    }
                }
                else
                {
                    UISoundManager.sm_instance.PlaySoundEvent("SFX_UI_FORBIDDEN", 1f);
                }
            });
        }

        // A filled slot always shows its button; an empty slot shows it only when a
        // character-selected delegate is registered.
        bool buttonActive = character != null || m_delegateCharacterSelected != null;
        button.SetActive(buttonActive);
    }

    /// <summary>
    /// Static so other code can run the same checks. Each refusal posts a localized status-bar
    /// message with a warning icon for the tweakable duration and plays the forbidden sound before
    /// returning false. The checks run in a fixed order, so the first failing rule decides the
    /// message shown.
    /// </summary>
    public static bool CheckWorkspaceRules(Room room, Shift shift)
    {
        GameDBRoomType roomType = room.m_roomPersistentData.m_roomType.Entry;

        // A locked department blocks shifts in every room except hospitalization workspaces.
        if (room.m_roomPersistentData.m_department.GetEntity().m_departmentPersistentData.m_locked && !room.m_roomPersistentData.m_roomType.Entry.HasTag("hospitalization_workspace"))
        {
            MapEditorUIController.Instance.m_buildingPanel.GetComponent<BuildingPanelController>().SetStatusBarTimedText(
                StringTable.GetInstance().GetLocalizedText("NO_SHIFT_LOCKED_CLINIC"),
                Database.Instance.GetEntry<GameDBTweakableFloat>("TWEAKABLE_STATUS_BAR_MESSAGE_DURATION").Value,
                IconManager.ICON_WARNING_YELLOW);
            UISoundManager.sm_instance.PlaySoundEvent("SFX_UI_FORBIDDEN", 1f);
            return false;
        }

        // A department with hospitalization locked blocks only hospitalization workspaces, the
        // complement of the previous check.
        if (room.m_roomPersistentData.m_department.GetEntity().m_departmentPersistentData.m_hospitalizationLocked && room.m_roomPersistentData.m_roomType.Entry.HasTag("hospitalization_workspace"))
        {
            MapEditorUIController.Instance.m_buildingPanel.GetComponent<BuildingPanelController>().SetStatusBarTimedText(
                StringTable.GetInstance().GetLocalizedText("NO_SHIFT_LOCKED_HOSPITALIZATION"),
                Database.Instance.GetEntry<GameDBTweakableFloat>("TWEAKABLE_STATUS_BAR_MESSAGE_DURATION").Value,
                IconManager.ICON_WARNING_YELLOW);
            UISoundManager.sm_instance.PlaySoundEvent("SFX_UI_FORBIDDEN", 1f);
            return false;
        }

        // Capacity applies only to outpatient rooms and to lab-specialist rooms in the radiology
        // department.
        if (roomType.AcceptsOutpatients ||
            (room.m_roomPersistentData.m_department.GetEntity().GetDepartmentType() == Database.Instance.GetEntry<GameDBDepartment>("DPT_RADIOLOGY") &&
             room.m_roomPersistentData.m_roomType.Entry.HasTag("lab_specialist_workspace")))
        {
            // Refuses once the shift already has more than one employee: a count of 2 is full, a
            // count of 1 still passes.
            if (room.GetEmployeeCount(shift) > 1)
            {
                MapEditorUIController.Instance.m_buildingPanel.GetComponent<BuildingPanelController>().SetStatusBarTimedText(
                    StringTable.GetInstance().GetLocalizedText("NOTIF_ROOM_FULL"),
                    Database.Instance.GetEntry<GameDBTweakableFloat>("TWEAKABLE_STATUS_BAR_MESSAGE_DURATION").Value,
                    IconManager.ICON_WARNING_YELLOW);
                UISoundManager.sm_instance.PlaySoundEvent("SFX_UI_FORBIDDEN", 1f);
                return false;
            }
        }

        // Departments without diagnoses and janitor workspaces skip the night-clinic checks below
        // and are accepted here.
        if (room.m_roomPersistentData.m_department.GetEntity().GetDepartmentType().NoDiagnoses ||
            room.m_roomPersistentData.m_roomType.Entry.HasTag("janitor_workspace"))
        {
            return true;
        }

        // A night shift in a clinic room passes only if its own department accepts outpatients
        // and, outside the emergency department, the emergency department accepts outpatients and
        // the hospital has an emergency night clinic.
        if (shift == Shift.NIGHT && Department.IsRoomClinicRoom(room.m_roomPersistentData.m_department.GetEntity().GetDepartmentType(), roomType))
        {

            if (!room.m_roomPersistentData.m_department.GetEntity().AcceptsOutpatients())
            {
                MapEditorUIController.Instance.m_buildingPanel.GetComponent<BuildingPanelController>().SetStatusBarTimedText(
                    StringTable.GetInstance().GetLocalizedText("NO_NIGHT_SHIFT_WITHOUT_DAY_CLINIC"),
                    Database.Instance.GetEntry<GameDBTweakableFloat>("TWEAKABLE_STATUS_BAR_MESSAGE_DURATION").Value,
                    IconManager.ICON_WARNING_YELLOW);
                UISoundManager.sm_instance.PlaySoundEvent("SFX_UI_FORBIDDEN", 1f);
                return false;
            }

            GameDBDepartment dept = room.m_roomPersistentData.m_department.GetEntity().GetDepartmentType();

            // The emergency department's own clinic rooms are exempt from the emergency
            // requirement.
            if (dept != Database.Instance.GetEntry<GameDBDepartment>("DPT_EMERGENCY"))
            {
                if (!MapScriptInterface.Instance.GetDepartmentOfType(Database.Instance.GetEntry<GameDBDepartment>("DPT_EMERGENCY")).AcceptsOutpatients() || !Hospital.Instance.HasEmergencyNightClinic())
                {
                    MapEditorUIController.Instance.m_buildingPanel.GetComponent<BuildingPanelController>().SetStatusBarTimedText(
                        StringTable.GetInstance().GetLocalizedText("NO_NIGHT_SHIFT_WITHOUT_EMERGENCY"),
                        Database.Instance.GetEntry<GameDBTweakableFloat>("TWEAKABLE_STATUS_BAR_MESSAGE_DURATION").Value,
                        IconManager.ICON_WARNING_YELLOW);
                    UISoundManager.sm_instance.PlaySoundEvent("SFX_UI_FORBIDDEN", 1f);
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Opens the hiring panel for this workspace and shift. It records the workspace in
    /// HiringManager, derives clinic and unit flags from the room's tags, sets the hired character
    /// type, icon and title plus filters for the card's type, then fills the staff counts and
    /// announces the opening. Any type not listed, including PATIENT, throws.
    /// </summary>
    private void OpenHiringCard(Shift shift)
    {
        // Shared state: the hiring panel and its filter setup read the workspace from
        // HiringManager, so it is written before anything else.
        HiringManager.Instance.m_workspace = m_workspace;
        // The room here comes from the workspace's default use tile, whereas the click handlers
        // use its stored position.
        Room room = MapScriptInterface.Instance.GetRoomAt(HiringManager.Instance.m_workspace.GetEntity().GetDefaultUseTile(), HiringManager.Instance.m_workspace.GetEntity().GetFloorIndex());
        // Every room that is not a hospitalization workspace counts as a clinic, and this flag
        // drives both the shift setup and the doctor counts.
        bool clinic = !room.m_roomPersistentData.m_roomType.Entry.HasTag("hospitalization_workspace");
        bool sonography = room.m_roomPersistentData.m_roomType.Entry.HasTag("sonography_unit");
        bool cardio = room.m_roomPersistentData.m_roomType.Entry.HasTag("cardio_unit");
        // The panel's parent is activated first so that activating the panel itself makes it
        // visible.
        MapEditorUIController.Instance.m_hiringPanel.transform.parent.gameObject.SetActive(true);
        MapEditorUIController.Instance.m_hiringPanel.GetComponent<HiringPanelController>().UpdateShift(shift, clinic);
        MapEditorUIController.Instance.m_hiringPanel.SetActive(true);
        MapEditorUIController.Instance.m_hiringPanel.GetComponent<HiringPanelController>().SortHiringSpecializationsButtons(clinic);


        switch (m_characterType)
        {

            case DisplayedCharacterType.DOCTOR:
                // Type, icon and title depend on the hospital's active department, not on the
                // department that owns the room.
                if (Hospital.Instance.m_activeDepartment.GetEntity().GetDepartmentType() == Database.Instance.GetEntry<GameDBDepartment>("DPT_EMERGENCY") && clinic)
                {
                    MapEditorUIController.Instance.m_hiringPanel.GetComponent<HiringPanelController>().SetCharacterType(LopitalTypes.CharacterDoctorWithInterns, IconManager.ICON_DOCTOR_MANAGEMENT - 4, StringTable.GetInstance().GetLocalizedText("DOCTOR"));
                }
                else
                {
                    if (clinic)
                    {
                        // A department with a custom dark-background icon uses that asset's id;
                        // otherwise its IconID + 2 is used. Clinic rooms hire doctors with
                        // interns, other rooms plain doctors.
                        if (Hospital.Instance.m_activeDepartment.GetEntity().GetDepartmentType().CustomIcon_1_DarkBackgroundAssetRef != null)
                        {
                            MapEditorUIController.Instance.m_hiringPanel.GetComponent<HiringPanelController>().SetCharacterType(LopitalTypes.CharacterDoctorWithInterns, Hospital.Instance.m_activeDepartment.GetEntity().GetDepartmentType().CustomIcon_1_DarkBackgroundAssetRef.XmlID, StringTable.GetInstance().GetLocalizedText("DOCTOR"));
                        }
                        else
                        {
                            MapEditorUIController.Instance.m_hiringPanel.GetComponent<HiringPanelController>().SetCharacterType(LopitalTypes.CharacterDoctorWithInterns, Hospital.Instance.m_activeDepartment.GetEntity().GetDepartmentType().IconID + 2, StringTable.GetInstance().GetLocalizedText("DOCTOR"));
                        }
                    }
                    else
                    {
                        if (Hospital.Instance.m_activeDepartment.GetEntity().GetDepartmentType().CustomIcon_1_DarkBackgroundAssetRef != null)
                        {
                            MapEditorUIController.Instance.m_hiringPanel.GetComponent<HiringPanelController>().SetCharacterType(LopitalTypes.CharacterDoctor, Hospital.Instance.m_activeDepartment.GetEntity().GetDepartmentType().CustomIcon_1_DarkBackgroundAssetRef.XmlID, StringTable.GetInstance().GetLocalizedText("DOCTOR"));
                        }
                        else
                        {
                            MapEditorUIController.Instance.m_hiringPanel.GetComponent<HiringPanelController>().SetCharacterType(LopitalTypes.CharacterDoctor, Hospital.Instance.m_activeDepartment.GetEntity().GetDepartmentType().IconID + 2, StringTable.GetInstance().GetLocalizedText("DOCTOR"));
                        }
                    }
                }
                MapEditorUIController.Instance.m_hiringPanel.GetComponent<HiringPanelController>().SetupDoctorFiltersDelegates(
                    HiringManager.Instance.m_workspace
                );

                break;
            case DisplayedCharacterType.NURSE:
                // Reception rooms hire receptionists instead of nurses, and the same flag is
                // passed on to the nurse filters.
                bool receptionist = room.m_roomPersistentData.m_roomType.Entry.HasTag("nurse_reception");
                if (!receptionist)
                    MapEditorUIController.Instance.m_hiringPanel.GetComponent<HiringPanelController>().SetCharacterType(LopitalTypes.CharacterNurse, IconManager.ICON_NURSE_MANAGEMENT - 4, StringTable.GetInstance().GetLocalizedText("NURSE"));
                else
                    MapEditorUIController.Instance.m_hiringPanel.GetComponent<HiringPanelController>().SetCharacterType(LopitalTypes.CharacterReceptionist, IconManager.ICON_RECEPTIONOIST_MANAGEMENT - 4, StringTable.GetInstance().GetLocalizedText("RECEPTIONIST"));
                MapEditorUIController.Instance.m_hiringPanel.GetComponent<HiringPanelController>().SetupNursesFiltersDelegates(
                    HiringManager.Instance.m_workspace, receptionist
                );
                break;
            case DisplayedCharacterType.LAB_SPECIALIST:

                // Room tags are tested in priority order: neurology, then cardio, then sonography,
                // then the radiology department, with the generic technologist as the fallback.
                bool neurology = room.m_roomPersistentData.m_roomType.Entry.HasTag("neurology_unit");

                if (neurology)
                    MapEditorUIController.Instance.m_hiringPanel.GetComponent<HiringPanelController>().SetCharacterType(LopitalTypes.CharacterNeurolog, IconManager.ICON_NEUROLOG_MANAGEMENT - 4, StringTable.GetInstance().GetLocalizedText("LAB_TECHNOLOGIST_NEURO"));
                else if (cardio)
                    MapEditorUIController.Instance.m_hiringPanel.GetComponent<HiringPanelController>().SetCharacterType(LopitalTypes.CharacterCardiolog, IconManager.ICON_CARDIOLOGIST_MANAGEMENT - 4, StringTable.GetInstance().GetLocalizedText("LAB_TECHNOLOGIST_CARDIO"));
                else if (sonography)
                    MapEditorUIController.Instance.m_hiringPanel.GetComponent<HiringPanelController>().SetCharacterType(LopitalTypes.CharacterUSGTechnologist, IconManager.ICON_USG_TECHNOLOGIST_MANAGEMENT - 4, StringTable.GetInstance().GetLocalizedText("LAB_TECH_USG"));
                else if (Hospital.Instance.m_activeDepartment.GetEntity().GetDepartmentType() == Database.Instance.GetEntry<GameDBDepartment>("DPT_RADIOLOGY"))
                    MapEditorUIController.Instance.m_hiringPanel.GetComponent<HiringPanelController>().SetCharacterType(LopitalTypes.CharacterRadiolog, IconManager.ICON_RADIOLOGIST_MANAGEMENT - 4, StringTable.GetInstance().GetLocalizedText("LAB_TECHNOLOGIST_RADIOLOGIST"));
                else
                {
                    MapEditorUIController.Instance.m_hiringPanel.GetComponent<HiringPanelController>().SetCharacterType(LopitalTypes.CharacterTechnologist, IconManager.ICON_TECHNOLOGIST_MANAGEMENT - 4, StringTable.GetInstance().GetLocalizedText("LAB_TECHNOLOGIST"));
                }

                // The filter flags are the negated unit tags, so for example a cardio room passes
                // false only for the cardio flag.
                MapEditorUIController.Instance.m_hiringPanel.GetComponent<HiringPanelController>().SetupTechnologistFiltersDelegates(
                    HiringManager.Instance.m_workspace,
                    !neurology,
                    !cardio,
                    !sonography
                );

                break;
            case DisplayedCharacterType.JANITOR:

                // Janitors in the intensive care department are always treated as non-clinic, so
                // the shift setup and button sort are redone with the new flag before the type is
                // set.
                if (Hospital.Instance.m_activeDepartment.GetEntity().GetDepartmentType() == Database.Instance.GetEntry<GameDBDepartment>("DPT_ICU"))
                {
                    clinic = false;
                    MapEditorUIController.Instance.m_hiringPanel.GetComponent<HiringPanelController>().UpdateShift(shift, clinic);
                    MapEditorUIController.Instance.m_hiringPanel.GetComponent<HiringPanelController>().SortHiringSpecializationsButtons(clinic);
                }

                MapEditorUIController.Instance.m_hiringPanel.GetComponent<HiringPanelController>().SetCharacterType(
                    LopitalTypes.CharacterJanitor, IconManager.ICON_JANITOR_MANAGEMENT - 4, StringTable.GetInstance().GetLocalizedText("JANITOR"));
                MapEditorUIController.Instance.m_hiringPanel.GetComponent<HiringPanelController>().SetupAdministrationFiltersDelegates(
                    HiringManager.Instance.m_workspace
                );
                break;
            default:
                throw new ArgumentOutOfRangeException("characterType", m_characterType, null);
        }

        // Uses clinic after any janitor override above, so the counts match the panel's shift
        // setup.
        SetEmployeeNumbers(shift, clinic);

        UISoundManager.sm_instance.PlaySoundEvent("SFX_UI_WINDOW_OPEN", 1f);
        // Calls the panel's Update directly so it reflects the new settings before the next frame.
        MapEditorUIController.Instance.m_hiringPanel.GetComponent<HiringPanelController>().Update();
        GlobalEventManager.Instance.OnGlobalEvent(new GlobalEvent { m_eventType = GlobalEventType.GAME_MODE_HIRING_CARD_OPENED });
    }


    public void SetWorkspaceButtonClickedDelegate(WorkspaceButtonClickedDelegate delegateOnClicked)
    {
        m_delegateOnClicked = delegateOnClicked;
    }

    public void SetDelegateCharacterSelected(WorkspaceCharacterSelectedDelegate delegateCharacterSelected)
    {
        m_delegateCharacterSelected = delegateCharacterSelected;
    }

    /// <summary>
    /// Reads the active department's current and minimum staff counts for the given shift and
    /// passes them, grouped by doctors, nurses, technologists and janitors, to the hiring panel.
    /// The clinic flag selects outpatient or inpatient doctor counts and is forwarded to each setup
    /// call. currentShift is true only for the day shift.
    /// </summary>
    public void SetEmployeeNumbers(Shift shift, bool clinic)
    {
        //DOCTOR
        bool currentShift = false;
        int doctorCount = 0;
        int internCount = 0;
        int diagnosesCount = 0;
        // Interns get a minimum only for hospitalization: day inpatient rooms read
        // MinHospitalizationDoctorsDay, night ones MinHospitalizationDoctorNight, and clinics
        // leave it at 0.
        if (shift == Shift.DAY)
        {
            if (clinic)
            {
                doctorCount = Hospital.Instance.m_activeDepartment.GetEntity().m_departmentPersistentData.m_departmentValidity.m_outpatientDoctors;
                diagnosesCount = Hospital.Instance.m_activeDepartment.GetEntity().m_departmentPersistentData.m_departmentValidity.m_advancedDiagnosesClinicDay;
            }
            else
            {
                doctorCount = Hospital.Instance.m_activeDepartment.GetEntity().m_departmentPersistentData.m_departmentValidity.m_inpatientDoctorsDay;
                internCount = Hospital.Instance.m_activeDepartment.GetEntity().m_departmentPersistentData.m_departmentType.Entry.MinHospitalizationDoctorsDay;
                diagnosesCount = Hospital.Instance.m_activeDepartment.GetEntity().m_departmentPersistentData.m_departmentValidity.m_advancedDiagnosesDay;
            }
            currentShift = true;
        }
        else
        {
            if (clinic)
            {
                doctorCount = Hospital.Instance.m_activeDepartment.GetEntity().m_departmentPersistentData.m_departmentValidity.m_outpatientDoctorsNight;
                diagnosesCount = Hospital.Instance.m_activeDepartment.GetEntity().m_departmentPersistentData.m_departmentValidity.m_advancedDiagnosesClinicNight;
            }
            else
            {
                doctorCount = Hospital.Instance.m_activeDepartment.GetEntity().m_departmentPersistentData.m_departmentValidity.m_inpatientDoctorsNight;
                internCount = Hospital.Instance.m_activeDepartment.GetEntity().m_departmentPersistentData.m_departmentType.Entry.MinHospitalizationDoctorNight;
                diagnosesCount = Hospital.Instance.m_activeDepartment.GetEntity().m_departmentPersistentData.m_departmentValidity.m_advancedDiagnosesNight;
            }
        }


        int surgeonCount = 0;
        int minSurgeonCount = 0;
        int anestezilogistCount = 0;
        int minAnestezilogistCount = 0;

        // Surgeon and anesthesiologist minimums are read only by day; at night both stay 0.
        if (shift == Shift.DAY)
        {
            surgeonCount = Hospital.Instance.m_activeDepartment.GetEntity().m_departmentPersistentData.m_departmentValidity.m_surgeonsDay;
            minSurgeonCount = Hospital.Instance.m_activeDepartment.GetEntity().m_departmentPersistentData.m_departmentType.Entry.MinSurgeonsDay;
            anestezilogistCount = Hospital.Instance.m_activeDepartment.GetEntity().m_departmentPersistentData.m_departmentValidity.m_anesthesiologistsDay;
            minAnestezilogistCount = Hospital.Instance.m_activeDepartment.GetEntity().m_departmentPersistentData.m_departmentType.Entry.MinAnestezilogistDay;
            currentShift = true;
        }
        else
        {
            surgeonCount = Hospital.Instance.m_activeDepartment.GetEntity().m_departmentPersistentData.m_departmentValidity.m_surgeonsNight;
            anestezilogistCount = Hospital.Instance.m_activeDepartment.GetEntity().m_departmentPersistentData.m_departmentValidity.m_anesthesiologistsNight;
        }

        MapEditorUIController.Instance.m_hiringPanel.GetComponent<HiringPanelController>().SetupDoctorNumbers(clinic, currentShift,
            doctorCount, internCount, surgeonCount, minSurgeonCount, anestezilogistCount, minAnestezilogistCount, diagnosesCount);
        //DOCTOR END

        //NURSE
        int nurseCount = 0;
        int minNurseCount = 0;
        int receptionistCount = 0;
        int surgeryNurseCount = 0;
        int minSurgeryNurseCount = 0;
        int specialistNurseCount = 0;

        // Nurse counts are read whatever the clinic flag is. The surgery-nurse minimum is set only
        // by day, while the hospitalization-nurse minimum is read for both shifts.
        if (shift == Shift.DAY)
        {
            nurseCount = Hospital.Instance.m_activeDepartment.GetEntity().m_departmentPersistentData.m_departmentValidity.m_inpatientNursesDay;
            minNurseCount = Hospital.Instance.m_activeDepartment.GetEntity().m_departmentPersistentData.m_departmentType.Entry.MinHospitalizationNursesDay;
            surgeryNurseCount = Hospital.Instance.m_activeDepartment.GetEntity().m_departmentPersistentData.m_departmentValidity.m_surgeryNursesDay;
            minSurgeryNurseCount = Hospital.Instance.m_activeDepartment.GetEntity().m_departmentPersistentData.m_departmentType.Entry.MinSurgeryNurseDay;
            receptionistCount = Hospital.Instance.m_activeDepartment.GetEntity().m_departmentPersistentData.m_departmentValidity.m_receptionists;
            specialistNurseCount = Hospital.Instance.m_activeDepartment.GetEntity().m_departmentPersistentData.m_departmentValidity.m_specialistNursesDay;
            currentShift = true;
        }
        else
        {
            nurseCount = Hospital.Instance.m_activeDepartment.GetEntity().m_departmentPersistentData.m_departmentValidity.m_inpatientNursesNight;
            minNurseCount = Hospital.Instance.m_activeDepartment.GetEntity().m_departmentPersistentData.m_departmentType.Entry.MinHospitalizationNursesNight;
            surgeryNurseCount = Hospital.Instance.m_activeDepartment.GetEntity().m_departmentPersistentData.m_departmentValidity.m_surgeryNursesNight;
            receptionistCount = Hospital.Instance.m_activeDepartment.GetEntity().m_departmentPersistentData.m_departmentValidity.m_receptionistsNight;
            specialistNurseCount = Hospital.Instance.m_activeDepartment.GetEntity().m_departmentPersistentData.m_departmentValidity.m_specialistNursesNight;
        }

        MapEditorUIController.Instance.m_hiringPanel.GetComponent<HiringPanelController>().SetupNurseNumbers(clinic, currentShift,
            nurseCount, minNurseCount, receptionistCount, surgeryNurseCount, minSurgeryNurseCount, specialistNurseCount);
        //NURSE END

        //TEHCNOLOGISTS
        int technologistCount = 0;
        int technologistBiochemistCount = 0;
        int technologistOutpatientCount = 0;
        int technologistUSGCount = 0;
        int technologistCardioCount = 0;
        int technologistNeuroCount = 0;

        // Every technologist count, including outpatient specialists, is read for the chosen shift
        // regardless of the clinic flag.
        if (shift == Shift.DAY)
        {
            technologistCount = Hospital.Instance.m_activeDepartment.GetEntity().m_departmentPersistentData.m_departmentValidity.m_technologistCountDay;
            technologistBiochemistCount = Hospital.Instance.m_activeDepartment.GetEntity().m_departmentPersistentData.m_departmentValidity.m_advancedBiochemistsCountDay;
            technologistOutpatientCount = Hospital.Instance.m_activeDepartment.GetEntity().m_departmentPersistentData.m_departmentValidity.m_outpatientSpecialists;
            technologistUSGCount = Hospital.Instance.m_activeDepartment.GetEntity().m_departmentPersistentData.m_departmentValidity.m_usgTechnologistCountDay;
            technologistCardioCount = Hospital.Instance.m_activeDepartment.GetEntity().m_departmentPersistentData.m_departmentValidity.m_cardioTechnologistCountDay;
            technologistNeuroCount = Hospital.Instance.m_activeDepartment.GetEntity().m_departmentPersistentData.m_departmentValidity.m_neuroTechnologistCountDay;
        }
        else
        {
            technologistCount = Hospital.Instance.m_activeDepartment.GetEntity().m_departmentPersistentData.m_departmentValidity.m_technologistCountNight;
            technologistBiochemistCount = Hospital.Instance.m_activeDepartment.GetEntity().m_departmentPersistentData.m_departmentValidity.m_advancedBiochemistsCountNight;
            technologistOutpatientCount = Hospital.Instance.m_activeDepartment.GetEntity().m_departmentPersistentData.m_departmentValidity.m_outpatientSpecialistsNight;
            technologistUSGCount = Hospital.Instance.m_activeDepartment.GetEntity().m_departmentPersistentData.m_departmentValidity.m_usgTechnologistCountNight;
            technologistCardioCount = Hospital.Instance.m_activeDepartment.GetEntity().m_departmentPersistentData.m_departmentValidity.m_cardioTechnologistCountNight;
            technologistNeuroCount = Hospital.Instance.m_activeDepartment.GetEntity().m_departmentPersistentData.m_departmentValidity.m_neuroTechnologistCountNight;
        }

        MapEditorUIController.Instance.m_hiringPanel.GetComponent<HiringPanelController>().SetupTechnologistNumbers(clinic, currentShift,
            technologistCount, technologistUSGCount, technologistBiochemistCount, technologistNeuroCount, technologistCardioCount,
            technologistOutpatientCount);
        //TECHNOLOGISTS END

        //ADMINISTRATION
        int janitorCount = 0;

        // Only janitors are counted for the administration group.
        if (shift == Shift.DAY)
        {
            janitorCount = Hospital.Instance.m_activeDepartment.GetEntity().m_departmentPersistentData.m_departmentValidity.m_janitorDay;
        }
        else
        {
            janitorCount = Hospital.Instance.m_activeDepartment.GetEntity().m_departmentPersistentData.m_departmentValidity.m_janitorNight;
        }


        MapEditorUIController.Instance.m_hiringPanel.GetComponent<HiringPanelController>().SetupAdministrationNumbers(clinic, currentShift,
            janitorCount);
        //ADMINISTRATION END
    }


    /// <summary>
    /// Refreshes the staff tooltip each frame for a slot whose hover delay says to show it,
    /// provided that slot's entity still exists and is an employee. Night is handled after day, so
    /// if both qualify in one frame the night employee's data is the last one written.
    /// </summary>
    public void Update()
    {
        // && binds tighter than ||, so the block runs when no selection panel is set at all, or
        // when the panel is hidden and the day button's delay reports the tooltip is due.
        if (m_selectCharactersPanel == null || !m_selectCharactersPanel.activeSelf && m_button.GetComponent<HoverTooltipDelay>().ShouldShowToolTip())
        {
            // GetEntity may return null once the employee no longer exists, and non-employees are
            // skipped, so only staff data reaches TooltipStaff.
            if (m_selectedDayCharacter.GetEntity() != null && m_selectedDayCharacter.GetEntity().GetComponent<EmployeeComponent>() != null)
            {
                TooltipManager.Instance.GetTooltipComponent<TooltipStaff>().UpdateData(m_selectedDayCharacter.GetEntity());
            }
        }
        if (m_selectCharactersPanel == null || !m_selectCharactersPanel.activeSelf && m_buttonNight.GetComponent<HoverTooltipDelay>().ShouldShowToolTip())
        {
            if (m_selectedNightCharacter.GetEntity() != null && m_selectedNightCharacter.GetEntity().GetComponent<EmployeeComponent>() != null)
            {
                TooltipManager.Instance.GetTooltipComponent<TooltipStaff>().UpdateData(m_selectedNightCharacter.GetEntity());
            }
        }
    }
}
