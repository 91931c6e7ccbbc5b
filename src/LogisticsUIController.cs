using System.Collections.Generic;
using GLib;
using Lopital;
using UnityEngine;

/// <summary>
/// Whose workspaces the logistics view shows.
/// </summary>
public enum LogisticsUIControllerMode
{
    ACTIVE_DEPARTMENT_WORKSPACES,
    ALL_DEPARTMENT_WORKSPACES
}

/// <summary>
/// The logistics view's overlay: a panel on each workspace showing its day and night employees,
/// from which the player assigns an employee or opens the hiring card, and the day/night buttons
/// showing the shift being hired for.
/// </summary>
public class LogisticsUIController : MonoBehaviour
{
    public static LogisticsUIController Instance;

    public GameObject m_workspacePanelPrefab;
    public GameObject m_bedPanelPrefab;
    /// <summary>
    /// The character panel a bed panel's patient is opened in.
    /// </summary>
    public GameObject m_characterPanel;
    public GameObject m_selectCharactersPanel;
    public GameObject m_buttonDay;
    public GameObject m_buttonNight;

    public LogisticsUIControllerMode m_mode;
    /// <summary>
    /// The employee choosing a workspace (sent from the character panel); the next workspace
    /// clicked becomes his.
    /// </summary>
    public EntityIDPointer<Entity> m_characterSelectingWorkspace;

    private List<LogisticsWorkspacePanelController> m_workspacePanels = new List<LogisticsWorkspacePanelController>();
    private List<TileObject> m_workspaces = new List<TileObject>();
    private List<LogisticsBedPanelController> m_bedPanels = new List<LogisticsBedPanelController>();
    private List<TileObject> m_beds = new List<TileObject>();
    /// <summary>
    /// The active department when the panels were made; null while none are shown.
    /// </summary>
    private Department m_shownDepartment;

    void Awake()
    {
        Instance = this;
        m_selectCharactersPanel.SetActive(false);
    }

    void Update()
    {
        if (ViewModeController.Instance.m_currentMode != ViewModes.LOGISTICS)
        {
            if (m_shownDepartment != null)
            {
                ClearWorkspacePanels();
                m_mode = LogisticsUIControllerMode.ACTIVE_DEPARTMENT_WORKSPACES;
                m_characterSelectingWorkspace = null;
            }
            return;
        }
        UpdateWorkspacePanels(m_shownDepartment != Hospital.Instance.GetActiveDepartment());
    }

    /// <summary>
    /// Shows each panel's employees again; rebuild makes the panels anew for the mode's
    /// departments first.
    /// </summary>
    public void UpdateWorkspacePanels(bool rebuild)
    {
        if (rebuild)
        {
            ClearWorkspacePanels();
            m_shownDepartment = Hospital.Instance.GetActiveDepartment();
            foreach (Department department in Hospital.Instance.m_departments)
            {
                if (m_mode == LogisticsUIControllerMode.ALL_DEPARTMENT_WORKSPACES || department == m_shownDepartment)
                {
                    foreach (EntityIDPointer<Room> room in department.m_departmentPersistentData.m_rooms)
                    {
                        CreateWorkspacePanels(room.GetEntity());
                        CreateBedPanels(room.GetEntity());
                    }
                }
            }
        }
        for (int i = 0; i < m_workspacePanels.Count; i++)
        {
            m_workspacePanels[i].SetCharacter(m_workspaces[i].GetWorkspaceOwner(Shift.DAY), m_workspaces[i].GetWorkspaceOwner(Shift.NIGHT));
        }
        for (int i = 0; i < m_bedPanels.Count; i++)
        {
            m_bedPanels[i].SetCharacter(m_beds[i].User);
        }
    }

    public void UpdateDayNightButtons()
    {
        m_buttonDay.SetActive(HiringManager.Instance.m_shift == Shift.DAY);
        m_buttonNight.SetActive(HiringManager.Instance.m_shift == Shift.NIGHT);
    }

    /// <summary>
    /// The employee works the other shift at the same workspace, if nobody has it on that shift;
    /// otherwise he looks for another.
    /// </summary>
    public static void SwitchShift(Entity employee, Shift shift)
    {
        EmployeeComponent employeeComponent = employee.GetComponent<EmployeeComponent>();
        TileObject workspace = employeeComponent.m_state.m_workDesk.GetEntity();
        employeeComponent.ResetWorkspace();
        employeeComponent.m_state.m_shift = shift;
        if (workspace != null && workspace.GetWorkspaceOwner(shift) == null)
        {
            employeeComponent.SetWorkplace(workspace.GetDefaultUseTile(), workspace.GetFloorIndex(), shift, workspace);
        }
    }

    private void ClearWorkspacePanels()
    {
        foreach (LogisticsWorkspacePanelController panel in m_workspacePanels)
        {
            Destroy(panel.gameObject);
        }
        m_workspacePanels.Clear();
        m_workspaces.Clear();
        foreach (LogisticsBedPanelController panel in m_bedPanels)
        {
            Destroy(panel.gameObject);
        }
        m_bedPanels.Clear();
        m_beds.Clear();
        m_shownDepartment = null;
    }

    /// <summary>
    /// A workspace is a computer, or an object with the room's workspace tag (a janitor's cart),
    /// in a room where one kind of employee works.
    /// </summary>
    private void CreateWorkspacePanels(Room room)
    {
        GameDBRoomType roomType = room.m_roomPersistentData.m_roomType.Entry;
        string roomTag;
        DisplayedCharacterType characterType;
        if (roomType.HasTag("doctor_workspace"))
        {
            roomTag = "doctor_workspace";
            characterType = DisplayedCharacterType.DOCTOR;
        }
        else if (roomType.HasTag("nurse_workspace"))
        {
            roomTag = "nurse_workspace";
            characterType = DisplayedCharacterType.NURSE;
        }
        else if (roomType.HasTag("lab_specialist_workspace"))
        {
            roomTag = "lab_specialist_workspace";
            characterType = DisplayedCharacterType.LAB_SPECIALIST;
        }
        else if (roomType.HasTag("janitor_workspace"))
        {
            roomTag = "janitor_workspace";
            characterType = DisplayedCharacterType.JANITOR;
        }
        else
        {
            return;
        }

        foreach (TileObject tileObject in room.GetObjects())
        {
            if (!tileObject.HasTag("pc") && !tileObject.HasTag(roomTag))
            {
                continue;
            }
            TileObject workspace = tileObject;
            GameObject panelObject = Instantiate(m_workspacePanelPrefab);
            panelObject.transform.SetParent(transform);
            LogisticsWorkspacePanelController panel = panelObject.GetComponent<LogisticsWorkspacePanelController>();
            panel.Init(m_selectCharactersPanel, MapEditorUIController.Instance.m_hiringPanel, characterType, workspace);
            panel.SetWorkspaceButtonClickedDelegate((shift) =>
            {
                Entity character = m_characterSelectingWorkspace.GetEntity();
                if (character != null)
                {
                    AssignWorkspace(character, workspace, shift);
                    m_characterSelectingWorkspace = null;
                    m_mode = LogisticsUIControllerMode.ACTIVE_DEPARTMENT_WORKSPACES;
                    MapEditorController.sm_instance.m_mapEditorState = MapEditorState.None;
                    UpdateWorkspacePanels(true);
                }
            });
            panel.SetDelegateCharacterSelected((index, displayedCharacterType, shift) =>
            {
                // The picker lists the active department's doctors in their order, which
                // GetCharacterOnIndex keeps for NONE.
                Entity character = Hospital.Instance.GetActiveDepartment().GetCharacterOnIndex(index,
                    displayedCharacterType == DisplayedCharacterType.DOCTOR ? DisplayedCharacterType.NONE : displayedCharacterType);
                if (character == null)
                {
                    return false;
                }
                AssignWorkspace(character, workspace, shift);
                UpdateWorkspacePanels(false);
                return true;
            });
            m_workspacePanels.Add(panel);
            m_workspaces.Add(workspace);
        }
    }

    /// <summary>
    /// A panel on each bed of the room showing the patient in it; clicking it opens that patient
    /// in the character panel.
    /// </summary>
    private void CreateBedPanels(Room room)
    {
        foreach (TileObject bed in room.GetObjects())
        {
            if (!bed.HasTag("hospitalization"))
            {
                continue;
            }
            GameObject panelObject = Instantiate(m_bedPanelPrefab);
            panelObject.transform.SetParent(transform);
            LogisticsBedPanelController panel = panelObject.GetComponent<LogisticsBedPanelController>();
            panel.SetBedButtonClickedDelegate(() =>
            {
                m_characterPanel.GetComponent<CharacterPanelController>().Character = bed.User;
                m_characterPanel.SetActive(true);
                m_characterPanel.GetComponent<DraggablePanelController>().MoveToFront();
            });
            m_bedPanels.Add(panel);
            m_beds.Add(bed);
        }
    }

    /// <summary>
    /// The workspace's employee on that shift, if any, is sent to find another.
    /// </summary>
    private static void AssignWorkspace(Entity character, TileObject workspace, Shift shift)
    {
        Entity previous = workspace.GetWorkspaceOwner(shift);
        if (previous != null)
        {
            previous.GetComponent<EmployeeComponent>().ResetWorkspace(true);
        }
        EmployeeComponent employee = character.GetComponent<EmployeeComponent>();
        employee.ResetWorkspace();
        employee.SetWorkplace(workspace.GetDefaultUseTile(), workspace.GetFloorIndex(), shift, workspace);
    }
}
