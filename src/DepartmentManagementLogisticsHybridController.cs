/*
 * Runs the management panel for the hospital's active department. Update waits for streaming
 * assets and icons, runs Init once to wire buttons and create staff rows, then refreshes the panel
 * every frame. Each frame it updates profit statistics, the chief doctor segment, day and night
 * staff rows, room buttons and validity icons. Layout changes, room button rebuilds and the
 * certainty display run only when the active department differs from m_department, which is stored
 * at the end of each Update. Row colours compare counts in the department's validity data with
 * minimums from its type entry. Tooltip text is written only for an element whose
 * HoverTooltipDelay reports that its tooltip should show.
 */
using UnityEngine;
using UnityEngine.UI;
using Lopital;
using System.Collections.Generic;
using System.Text;

/* This script is used to control the management panel of a department (which contains management around rooms, staff and the department in general)
 */ 

public class DepartmentManagementLogisticsHybridController : MonoBehaviour {
    /// <summary>
    /// Top-row controls assigned in the Inspector. The dress code and close buttons get click
    /// delegates in Init. The confirmation and dress code panels are shown only from those
    /// delegates. m_statisticsPanel receives profit data for the active department on every frame.
    /// </summary>
    public GameObject m_dressCodeButton;
    public GameObject m_closeDepartmentButton;
    public GameObject m_confirmCloseDepartmentPanel;
    public GameObject m_statisticsPanel;
    public GameObject m_dressCodePanel;

    // Room related elements
    public GameObject m_roomPanelClinic;
    /// <summary>
    /// The four room panels act as parents for the room buttons that CreateRoomButtons
    /// instantiates. Update activates a panel once its buttons exist and leaves it alone when the
    /// department is locked.
    /// </summary>
    public GameObject m_roomPanelClinicShared;
    public GameObject m_roomPanelHospitalization;
    public GameObject m_roomPanelHospitalizationShared;
    /// <summary>
    /// These texts replace the room buttons while the department is locked. For the hospitalization
    /// pair, they also show while only the department's hospitalization part is locked. Update
    /// switches them on and off alongside the matching room panels.
    /// </summary>
    public GameObject m_roomsLockedClinicText;
    public GameObject m_roomsLockedClinicSharedText;
    public GameObject m_roomsLockedHospitalizationText;
    public GameObject m_roomsLockedHospitalizationSharedText;

    // Staff related elements 
    public GameObject m_panelClinic;
    
    // Clinic Day
    public GameObject m_staffClinicPanel;
    /// <summary>
    /// Day clinic rows created by CreateClinicStaffSegments under m_staffClinicPanel. They stay
    /// null until the first Init, so the Update*StaffSegments methods can only run after Init has
    /// finished.
    /// </summary>
    GameObject m_staffClinicSegmentDoctors;
    GameObject m_staffClinicSegmentReceptionist;
    GameObject m_staffClinicSegmentLab;
    GameObject m_staffClinicSegmentJanitor;

    // Clinic Night
    public GameObject m_staffClinicPanelNight;
    /// <summary>
    /// Night clinic rows, created under m_staffClinicPanelNight. Their positions and visibility
    /// follow the day rows through UpdateClinicStaffSegmentsNight.
    /// </summary>
    GameObject m_staffClinicSegmentDoctorsNight;
    GameObject m_staffClinicSegmentReceptionistNight;
    GameObject m_staffClinicSegmentLabNight;
    GameObject m_staffClinicSegmentJanitorNight;

    /// <summary>
    /// Patient gauge objects assigned in the Inspector. The methods below do not read or write
    /// them.
    /// </summary>
    public GameObject m_patientsGaugeWaiting;
    public GameObject m_patientsGaugeNormal;
    public GameObject m_patientsGaugeHigh;
    public GameObject m_patientsGaugeDead;

    public GameObject m_panelHospitalization;

    // Hospitalization Day
    public GameObject m_staffHospitalizationPanel;
    /// <summary>
    /// Day hospitalization rows, laid out in two columns by CreateHospitalizationStaffSegments.
    /// UpdateHospitalizationStaffSegments shows, hides and moves them per department type. It also
    /// sets the night janitor row's visibility and the night nurses row's position.
    /// </summary>
    GameObject m_staffHospitalizationSegmentDoctors;
    GameObject m_staffHospitalizationSegmentNurses;
    GameObject m_staffHospitalizationSegmentCardioTech;
    GameObject m_staffHospitalizationSegmentUSGTech;
    GameObject m_staffHospitalizationSegmentSurgeons;
    GameObject m_staffHospitalizationSegmentAnesthesiologists;
    GameObject m_staffHospitalizationSegmentSurgeryNurses;
    GameObject m_staffHospitalizationSegmentJanitorDay;
    GameObject m_staffHospitalizationSegmentStretchers;

    // Hospitalization Night
    public GameObject m_staffHospitalizationPanelNight;
    /// <summary>
    /// Night hospitalization rows. This set is the day set without the stretcher row, which has no
    /// night counterpart.
    /// </summary>
    GameObject m_staffHospitalizationSegmentDoctorsNight;
    GameObject m_staffHospitalizationSegmentNursesNight;
    GameObject m_staffHospitalizationSegmentCardioTechNight;
    GameObject m_staffHospitalizationSegmentUSGTechNight;
    GameObject m_staffHospitalizationSegmentSurgeonsNight;
    GameObject m_staffHospitalizationSegmentAnesthesiologistsNight;
    GameObject m_staffHospitalizationSegmentSurgeryNursesNight;
    GameObject m_staffHospitalizationSegmentJanitorNight;

    /// <summary>
    /// The three certainty buttons write 0, 50 or 100 into the department's threshold.
    /// UpdateCertaintyUI marks the matching one by icon, size and the text shown in
    /// m_textCertainty.
    /// </summary>
    public GameObject m_buttonCertaintyLow;
    public GameObject m_buttonCertaintyMedium;
    public GameObject m_buttonCertaintyHigh;
    public GameObject m_textCertainty;
    
    /// <summary>
    /// Panels that UpdateLayout shows, hides or moves vertically for the three department layouts.
    /// </summary>
    public GameObject m_panelStatistics;
    public GameObject m_panelBottom;
    public GameObject m_panelRight;

    /// <summary>
    /// m_chiefDoctorSegmentStatic is a segment with one item showing the chief doctor. Clicking it
    /// opens m_selectChiefDoctorPanel, and a selection there calls OnDoctorSelected.
    /// </summary>
    public GameObject m_chiefDoctorSegmentStatic;
    public GameObject m_selectChiefDoctorPanel;

    /// <summary>
    /// UpdateValidity sets each of these icons to ICON_CHECKED or ICON_WARNING_RED. It reads
    /// HoverTooltipDelay with GetComponent on the icon object itself, so that component must sit on
    /// the same object and not on a child.
    /// </summary>
    public GameObject m_validityIconDepartment;
    public GameObject m_validityIconClinicRooms;
    public GameObject m_validityIconClinicStaff;
    public GameObject m_validityIconHospitalization;
    public GameObject m_validityIconHospitalizationRooms;
    public GameObject m_validityIconHospitalizationStaff;
    public GameObject m_validityIconHospitalizationStaffNight;

    /// <summary>
    /// Both the patients table and the staff table are opened as draggable panels and moved to the
    /// front when their buttons are clicked.
    /// </summary>
    public GameObject m_buttonTablePatients;
    public GameObject m_tablePatients;

    /// <summary>
    /// All four staff table buttons open the same m_tableStaff in the same standalone mode. The
    /// button chosen does not change what the table shows.
    /// </summary>
    public GameObject m_buttonTableStaff;
    public GameObject m_buttonTableStaffClinic;
    public GameObject m_buttonTableStaffHospitalization;
    public GameObject m_buttonTableStaffHospitalizationNight;
    public GameObject m_tableStaff;

    /// <summary>
    /// Chief doctor and doctor presence as seen at the last UpdateEmployees call. A change in
    /// either one switches the chief doctor segment's layout.
    /// </summary>
    bool m_hasChiefDoctor = false;
    bool m_hasAnyDoctor = false;

    /// <summary>
    /// Set by Update right after the first Init call, so button wiring and row instantiation run
    /// only once per component.
    /// </summary>
    bool m_initialized = false;

    /// <summary>
    /// Both buttons run GoToPrefabs, which jumps to building mode on the active department type's
    /// prefab category.
    /// </summary>
    public GameObject m_buttonPrefabsLeft;
    public GameObject m_buttonPrefabsRight;

    /// <summary>
    /// Staff row layout in anchored UI units. Rows start 15 below the panel top and step down by
    /// 25. For example, row 3 sits at -15 - 3 * 25 = -90. COLUMN1 and COLUMN2 are the x positions
    /// of the two hospitalization columns, while clinic rows use a fixed x of 40.
    /// </summary>
    const int MARGIN_TOP = -15;
    const int COLUMN1 = 30;
    const int COLUMN2 = 150;
    const int SPACING = 25;

    /// <summary>
    /// Buttons for each room panel, in creation order: required rooms first, then optional ones.
    /// UpdateRoomButtons indexes these lists by walking the same requirement arrays in the same
    /// order. Each list must therefore hold exactly one button per requirement of the current
    /// department type.
    /// </summary>
    List<GameObject> m_roomButtons;
    List<GameObject> m_roomButtonsShared;
    List<GameObject> m_roomButtonsHospitalization;
    List<GameObject> m_roomButtonsHospitalizationShared;
    /// <summary>
    /// The department shown on the previous frame. Update compares the active department against it
    /// to detect a switch and rebuild the layout, the room buttons and the certainty display only
    /// then.
    /// </summary>
    GLib.EntityIDPointer<Department> m_department;
    /// <summary>
    /// One-time setup, run from the first Update once assets and icons are ready. It creates the
    /// room button lists, attaches every click delegate, sets the chief doctor segment's starting
    /// layout and builds all four staff row sets. The lists must exist before Update clears them,
    /// which is why Update calls Init before its active department check.
    /// </summary>
    void Init() {
        m_roomButtons = new List<GameObject>();
        m_roomButtonsShared = new List<GameObject>();
        m_roomButtonsHospitalization = new List<GameObject>();
        m_roomButtonsHospitalizationShared = new List<GameObject>();

        // Setup Dress Code / Close Department
        m_dressCodeButton.GetComponentInChildren<IconButtonController>().SetOnClickedDelegate(() => {
            // Activating the panel is not enough to show it over the other draggable panels, so it
            // is also moved to the front.
            m_dressCodePanel.SetActive(true);
            m_dressCodePanel.GetComponent<DraggablePanelController>().MoveToFront();
        });
        // Closing and reopening behave differently. A closed department reopens at once, and the
        // insurance manager is asked to spawn patients. An open department only gets the
        // confirmation panel, which makes the actual change.
        m_closeDepartmentButton.GetComponentInChildren<IconButtonController>().SetOnClickedDelegate(() => { 
            if (Hospital.Instance.GetActiveDepartment().m_departmentPersistentData.m_closed) {
                Hospital.Instance.GetActiveDepartment().SetClosed(false);
                InsuranceManager.Instance.SpawnPatients(true);
            } else m_confirmCloseDepartmentPanel.SetActive(true);

        });

        // The patients table filter is reset before the table is shown, so it always opens
        // unfiltered, and it is then brought in front of the other draggable panels.
        m_buttonTablePatients.GetComponentInChildren<IconButtonController>().SetOnClickedDelegate(() => { m_tablePatients.GetComponent<PatientsTable>().ResetFilter(); m_tablePatients.SetActive(true); m_tablePatients.GetComponent<DraggablePanelController>().MoveToFront(); });

        // The table is put into standalone mode and its Update is called directly before
        // activation, so its first visible frame already shows current data.
        m_buttonTableStaff.GetComponentInChildren<IconButtonController>().SetOnClickedDelegate(() => { m_tableStaff.GetComponent<EmployeesTable>().SetStandlone(); m_tableStaff.GetComponent<EmployeesTable>().Update(); m_tableStaff.SetActive(true); m_tableStaff.GetComponent<DraggablePanelController>().MoveToFront(); });
        m_buttonTableStaffClinic.GetComponentInChildren<IconButtonController>().SetOnClickedDelegate(() => { m_tableStaff.GetComponent<EmployeesTable>().SetStandlone(); m_tableStaff.GetComponent<EmployeesTable>().Update(); m_tableStaff.SetActive(true); m_tableStaff.GetComponent<DraggablePanelController>().MoveToFront(); });
        m_buttonTableStaffHospitalization.GetComponentInChildren<IconButtonController>().SetOnClickedDelegate(() => { m_tableStaff.GetComponent<EmployeesTable>().SetStandlone(); m_tableStaff.GetComponent<EmployeesTable>().Update(); m_tableStaff.SetActive(true); m_tableStaff.GetComponent<DraggablePanelController>().MoveToFront(); });
        m_buttonTableStaffHospitalizationNight.GetComponentInChildren<IconButtonController>().SetOnClickedDelegate(() => { m_tableStaff.GetComponent<EmployeesTable>().SetStandlone(); m_tableStaff.GetComponent<EmployeesTable>().Update(); m_tableStaff.SetActive(true); m_tableStaff.GetComponent<DraggablePanelController>().MoveToFront(); });

        // Setup static chief doctor segment
        Department activeDepartment = Hospital.Instance.GetActiveDepartment();
        // The starting layout depends on whether a chief doctor exists, and it falls back to 1x1
        // when no department is active yet. UpdateEmployees switches layouts later when the chief
        // doctor or doctor presence changes.
        m_chiefDoctorSegmentStatic.GetComponent<SegmentController>().SetLayout((activeDepartment == null || activeDepartment.m_departmentPersistentData.m_chiefDoctor == null) ? SegmentLayoutMode.LAYOUT_1x1 : SegmentLayoutMode.LAYOUT_11x1, 1);
        // UpdateEmployees reads this tooltip delay through GetItemComponent, both to fill the
        // chief doctor tooltip and to show the generic one when there is no chief.
        m_chiefDoctorSegmentStatic.GetComponentInChildren<Button>().gameObject.AddComponent<HoverTooltipDelay>();
        // Choosing an entry in the floating selector hands its index to OnDoctorSelected, which
        // sets the chief doctor.
        m_selectChiefDoctorPanel.GetComponent<SelectCharacterFloatingController>().SetOnClickedDelegate(OnDoctorSelected);

        // The certainty buttons show the stored threshold before any click. With no department
        // selected, Update shows it once one is.
        if (activeDepartment != null) {
            UpdateCertaintyUI();
        }
        // The values 0, 50 and 100 each fall into a different band of UpdateCertaintyUI (below 33,
        // below 66, otherwise), so each button ends up highlighting itself.
        m_buttonCertaintyLow.GetComponent<IconButtonController>().SetOnClickedDelegate(() => { 
            SetCertainty(0);
        });
        m_buttonCertaintyMedium.GetComponent<IconButtonController>().SetOnClickedDelegate(() => { 
            SetCertainty(50);
        });
        m_buttonCertaintyHigh.GetComponent<IconButtonController>().SetOnClickedDelegate(() => { 
            SetCertainty(100);
        });

        // Both prefab buttons share the same handler, so either one leads to the same building
        // category.
        m_buttonPrefabsLeft.GetComponent<IconButtonController>().SetOnClickedDelegate(GoToPrefabs);
        m_buttonPrefabsRight.GetComponent<IconButtonController>().SetOnClickedDelegate(GoToPrefabs);

        // The staff rows must exist before Update calls the Update*StaffSegments methods.
        // AddSeletionListeners needs the chief doctor segment's button item, which SetLayout above
        // has just configured.
        CreateClinicStaffSegments();
        CreateClinicStaffSegmentsNight();
        CreateHospitalizationStaffSegments();
        CreateHospitalizationStaffSegmentsNight();
        AddSeletionListeners();
    }

    /// <summary>
    /// Switches the view to building floors and the game mode panel to building mode. It then
    /// selects the prefab button index and the prefab category named by the active department
    /// type's entry. It reads the active department without a null check, so a department must be
    /// active when a prefab button is clicked.
    /// </summary>
    void GoToPrefabs() {
        ViewModeController.Instance.SwitchMode(ViewModes.BUILDING_FLOORS);
        MapEditorUIController.Instance.m_gameModePanel.GetComponent<GameModePanelController>().SwitchToBuilding();
        Department activeDepartment = Hospital.Instance.GetActiveDepartment();
        // The button index selects the group entry first. SwitchMainCategory then opens the prefab
        // category filtered by the type's PrefabTag.
        BuildingPanelController.Instance.m_panelPrefabs.GetComponent<ButtonGroupPanelController>().SetSelectedIndex(activeDepartment.m_departmentPersistentData.m_departmentType.Entry.PrefabButtonIndex);
        BuildingPanelController.Instance.SwitchMainCategory(BuildingModeCategories.PREFAB_CATEGORY, activeDepartment.m_departmentPersistentData.m_departmentType.Entry.PrefabTag);

    }
    /// <summary>
    /// Instantiates four rows from the shared segment prefab under the day clinic panel, at x 40
    /// and y -15, -40, -65 and -90. SetParent with worldPositionStays false keeps the prefab's
    /// local layout, so anchoredPosition is measured from the panel. Each row's button gets a
    /// HoverTooltipDelay, which the update methods poll before writing tooltip text.
    /// </summary>
    void CreateClinicStaffSegments() { 
        m_staffClinicSegmentDoctors = Instantiate(StreamingAssetManager.GetInstance().m_segmentItemSmallIconTextTextPrefab, new Vector3(0, 0, 0), Quaternion.identity);
        m_staffClinicSegmentDoctors.transform.SetParent(m_staffClinicPanel.transform, false);
        m_staffClinicSegmentDoctors.GetComponent<RectTransform>().anchoredPosition = new Vector3(40, MARGIN_TOP, 0);
        m_staffClinicSegmentReceptionist = Instantiate(StreamingAssetManager.GetInstance().m_segmentItemSmallIconTextTextPrefab, new Vector3(0, 0, 0), Quaternion.identity);
        m_staffClinicSegmentReceptionist.transform.SetParent(m_staffClinicPanel.transform, false);
        m_staffClinicSegmentReceptionist.GetComponent<RectTransform>().anchoredPosition = new Vector3(40, MARGIN_TOP - SPACING, 0);
        m_staffClinicSegmentLab = Instantiate(StreamingAssetManager.GetInstance().m_segmentItemSmallIconTextTextPrefab, new Vector3(0, 0, 0), Quaternion.identity);
        m_staffClinicSegmentLab.transform.SetParent(m_staffClinicPanel.transform, false);
        m_staffClinicSegmentLab.GetComponent<RectTransform>().anchoredPosition = new Vector3(40, MARGIN_TOP - 2 * SPACING, 0);
        m_staffClinicSegmentJanitor = Instantiate(StreamingAssetManager.GetInstance().m_segmentItemSmallIconTextTextPrefab, new Vector3(0, 0, 0), Quaternion.identity);
        m_staffClinicSegmentJanitor.transform.SetParent(m_staffClinicPanel.transform, false);
        m_staffClinicSegmentJanitor.GetComponent<RectTransform>().anchoredPosition = new Vector3(40, MARGIN_TOP - 3 * SPACING, 0);

        // Add hover tooltip to the buttons
        m_staffClinicSegmentDoctors.GetComponentInChildren<Button>().gameObject.AddComponent<HoverTooltipDelay>();
        // Only the first Button found in each row gets the delay. The update methods fetch the
        // delay with GetComponentInChildren, which returns that same component.
        m_staffClinicSegmentReceptionist.GetComponentInChildren<Button>().gameObject.AddComponent<HoverTooltipDelay>();
        m_staffClinicSegmentLab.GetComponentInChildren<Button>().gameObject.AddComponent<HoverTooltipDelay>();
        m_staffClinicSegmentJanitor.GetComponentInChildren<Button>().gameObject.AddComponent<HoverTooltipDelay>();
    }

    /// <summary>
    /// Same construction as the day clinic rows, but parented to the night panel.
    /// UpdateClinicStaffSegmentsNight later moves the lab and janitor rows for types without
    /// diagnoses.
    /// </summary>
    void CreateClinicStaffSegmentsNight() {
        m_staffClinicSegmentDoctorsNight = Instantiate(StreamingAssetManager.GetInstance().m_segmentItemSmallIconTextTextPrefab, new Vector3(0, 0, 0), Quaternion.identity);
        m_staffClinicSegmentDoctorsNight.transform.SetParent(m_staffClinicPanelNight.transform, false);
        m_staffClinicSegmentDoctorsNight.GetComponent<RectTransform>().anchoredPosition = new Vector3(40, MARGIN_TOP, 0);
        m_staffClinicSegmentReceptionistNight = Instantiate(StreamingAssetManager.GetInstance().m_segmentItemSmallIconTextTextPrefab, new Vector3(0, 0, 0), Quaternion.identity);
        m_staffClinicSegmentReceptionistNight.transform.SetParent(m_staffClinicPanelNight.transform, false);
        m_staffClinicSegmentReceptionistNight.GetComponent<RectTransform>().anchoredPosition = new Vector3(40, MARGIN_TOP - SPACING, 0);
        m_staffClinicSegmentLabNight = Instantiate(StreamingAssetManager.GetInstance().m_segmentItemSmallIconTextTextPrefab, new Vector3(0, 0, 0), Quaternion.identity);
        m_staffClinicSegmentLabNight.transform.SetParent(m_staffClinicPanelNight.transform, false);
        m_staffClinicSegmentLabNight.GetComponent<RectTransform>().anchoredPosition = new Vector3(40, MARGIN_TOP - 2 * SPACING, 0);
        m_staffClinicSegmentJanitorNight = Instantiate(StreamingAssetManager.GetInstance().m_segmentItemSmallIconTextTextPrefab, new Vector3(0, 0, 0), Quaternion.identity);
        m_staffClinicSegmentJanitorNight.transform.SetParent(m_staffClinicPanelNight.transform, false);
        m_staffClinicSegmentJanitorNight.GetComponent<RectTransform>().anchoredPosition = new Vector3(40, MARGIN_TOP - 3 * SPACING, 0);

        // Add hover tooltip to the buttons
        m_staffClinicSegmentDoctorsNight.GetComponentInChildren<Button>().gameObject.AddComponent<HoverTooltipDelay>();
        // Night rows need their own tooltip delays, because their hover state is polled separately
        // from the day rows.
        m_staffClinicSegmentReceptionistNight.GetComponentInChildren<Button>().gameObject.AddComponent<HoverTooltipDelay>();
        m_staffClinicSegmentLabNight.GetComponentInChildren<Button>().gameObject.AddComponent<HoverTooltipDelay>();
        m_staffClinicSegmentJanitorNight.GetComponentInChildren<Button>().gameObject.AddComponent<HoverTooltipDelay>();
    }

    /// <summary>
    /// Lays out nine day rows in two columns. Column one holds doctors, surgeons,
    /// anesthesiologists, nurses and janitors at rows 0 to 4. Column two holds surgery nurses, the
    /// cardio technician, the USG technician and stretchers at rows 0 to 3. These are only starting
    /// positions: UpdateHospitalizationStaffSegments moves the nurse, stretcher, USG and janitor
    /// rows for each department type.
    /// </summary>
    void CreateHospitalizationStaffSegments() { 
        m_staffHospitalizationSegmentDoctors = Instantiate(StreamingAssetManager.GetInstance().m_segmentItemSmallIconTextTextPrefab, new Vector3(0, 0, 0), Quaternion.identity);
        m_staffHospitalizationSegmentDoctors.transform.SetParent(m_staffHospitalizationPanel.transform, false);
        m_staffHospitalizationSegmentDoctors.GetComponent<RectTransform>().anchoredPosition = new Vector3(COLUMN1, MARGIN_TOP, 0);
        m_staffHospitalizationSegmentSurgeons = Instantiate(StreamingAssetManager.GetInstance().m_segmentItemSmallIconTextTextPrefab, new Vector3(0, 0, 0), Quaternion.identity);
        m_staffHospitalizationSegmentSurgeons.transform.SetParent(m_staffHospitalizationPanel.transform, false);
        m_staffHospitalizationSegmentSurgeons.GetComponent<RectTransform>().anchoredPosition = new Vector3(COLUMN1, MARGIN_TOP - SPACING, 0);
        m_staffHospitalizationSegmentAnesthesiologists = Instantiate(StreamingAssetManager.GetInstance().m_segmentItemSmallIconTextTextPrefab, new Vector3(0, 0, 0), Quaternion.identity);
        m_staffHospitalizationSegmentAnesthesiologists.transform.SetParent(m_staffHospitalizationPanel.transform, false);
        m_staffHospitalizationSegmentAnesthesiologists.GetComponent<RectTransform>().anchoredPosition = new Vector3(COLUMN1, MARGIN_TOP - 2 * SPACING, 0);
        m_staffHospitalizationSegmentNurses = Instantiate(StreamingAssetManager.GetInstance().m_segmentItemSmallIconTextTextPrefab, new Vector3(0, 0, 0), Quaternion.identity);
        m_staffHospitalizationSegmentNurses.transform.SetParent(m_staffHospitalizationPanel.transform, false);
        m_staffHospitalizationSegmentNurses.GetComponent<RectTransform>().anchoredPosition = new Vector3(COLUMN1, MARGIN_TOP - 3 * SPACING, 0);
        m_staffHospitalizationSegmentJanitorDay = Instantiate(StreamingAssetManager.GetInstance().m_segmentItemSmallIconTextTextPrefab, new Vector3(0, 0, 0), Quaternion.identity);
        m_staffHospitalizationSegmentJanitorDay.transform.SetParent(m_staffHospitalizationPanel.transform, false);
        m_staffHospitalizationSegmentJanitorDay.GetComponent<RectTransform>().anchoredPosition = new Vector3(COLUMN1, MARGIN_TOP - 4 * SPACING, 0);
        m_staffHospitalizationSegmentSurgeryNurses = Instantiate(StreamingAssetManager.GetInstance().m_segmentItemSmallIconTextTextPrefab, new Vector3(0, 0, 0), Quaternion.identity);
        m_staffHospitalizationSegmentSurgeryNurses.transform.SetParent(m_staffHospitalizationPanel.transform, false);
        m_staffHospitalizationSegmentSurgeryNurses.GetComponent<RectTransform>().anchoredPosition = new Vector3(COLUMN2, MARGIN_TOP, 0);
        m_staffHospitalizationSegmentCardioTech = Instantiate(StreamingAssetManager.GetInstance().m_segmentItemSmallIconTextTextPrefab, new Vector3(0, 0, 0), Quaternion.identity);
        m_staffHospitalizationSegmentCardioTech.transform.SetParent(m_staffHospitalizationPanel.transform, false);
        m_staffHospitalizationSegmentCardioTech.GetComponent<RectTransform>().anchoredPosition = new Vector3(COLUMN2, MARGIN_TOP - SPACING, 0);
        m_staffHospitalizationSegmentUSGTech = Instantiate(StreamingAssetManager.GetInstance().m_segmentItemSmallIconTextTextPrefab, new Vector3(0, 0, 0), Quaternion.identity);
        m_staffHospitalizationSegmentUSGTech.transform.SetParent(m_staffHospitalizationPanel.transform, false);
        m_staffHospitalizationSegmentUSGTech.GetComponent<RectTransform>().anchoredPosition = new Vector3(COLUMN2, MARGIN_TOP - 2 * SPACING, 0);
        m_staffHospitalizationSegmentStretchers = Instantiate(StreamingAssetManager.GetInstance().m_segmentItemSmallIconTextTextPrefab, new Vector3(0, 0, 0), Quaternion.identity);
        m_staffHospitalizationSegmentStretchers.transform.SetParent(m_staffHospitalizationPanel.transform, false);
        m_staffHospitalizationSegmentStretchers.GetComponent<RectTransform>().anchoredPosition = new Vector3(COLUMN2, MARGIN_TOP - 3 * SPACING, 0);

        // Add hover tooltip to the buttons
        m_staffHospitalizationSegmentDoctors.GetComponentInChildren<Button>().gameObject.AddComponent<HoverTooltipDelay>();
        // The hover delays here are listed in a different order from creation, which makes no
        // difference because each delay belongs to its own row.
        m_staffHospitalizationSegmentNurses.GetComponentInChildren<Button>().gameObject.AddComponent<HoverTooltipDelay>();
        m_staffHospitalizationSegmentCardioTech.GetComponentInChildren<Button>().gameObject.AddComponent<HoverTooltipDelay>();
        m_staffHospitalizationSegmentUSGTech.GetComponentInChildren<Button>().gameObject.AddComponent<HoverTooltipDelay>();
        m_staffHospitalizationSegmentSurgeons.GetComponentInChildren<Button>().gameObject.AddComponent<HoverTooltipDelay>();
        m_staffHospitalizationSegmentAnesthesiologists.GetComponentInChildren<Button>().gameObject.AddComponent<HoverTooltipDelay>();
        m_staffHospitalizationSegmentSurgeryNurses.GetComponentInChildren<Button>().gameObject.AddComponent<HoverTooltipDelay>();
        m_staffHospitalizationSegmentStretchers.GetComponentInChildren<Button>().gameObject.AddComponent<HoverTooltipDelay>();
        m_staffHospitalizationSegmentJanitorDay.GetComponentInChildren<Button>().gameObject.AddComponent<HoverTooltipDelay>();
    }

    /// <summary>
    /// Same two-column layout as the day rows, with eight rows, because there is no night stretcher
    /// row.
    /// </summary>
    void CreateHospitalizationStaffSegmentsNight() { 
        m_staffHospitalizationSegmentDoctorsNight = Instantiate(StreamingAssetManager.GetInstance().m_segmentItemSmallIconTextTextPrefab, new Vector3(0, 0, 0), Quaternion.identity);
        m_staffHospitalizationSegmentDoctorsNight.transform.SetParent(m_staffHospitalizationPanelNight.transform, false);
        m_staffHospitalizationSegmentDoctorsNight.GetComponent<RectTransform>().anchoredPosition = new Vector3(COLUMN1, MARGIN_TOP, 0);
        m_staffHospitalizationSegmentSurgeonsNight = Instantiate(StreamingAssetManager.GetInstance().m_segmentItemSmallIconTextTextPrefab, new Vector3(0, 0, 0), Quaternion.identity);
        m_staffHospitalizationSegmentSurgeonsNight.transform.SetParent(m_staffHospitalizationPanelNight.transform, false);
        m_staffHospitalizationSegmentSurgeonsNight.GetComponent<RectTransform>().anchoredPosition = new Vector3(COLUMN1, MARGIN_TOP - SPACING, 0);
        m_staffHospitalizationSegmentAnesthesiologistsNight = Instantiate(StreamingAssetManager.GetInstance().m_segmentItemSmallIconTextTextPrefab, new Vector3(0, 0, 0), Quaternion.identity);
        m_staffHospitalizationSegmentAnesthesiologistsNight.transform.SetParent(m_staffHospitalizationPanelNight.transform, false);
        m_staffHospitalizationSegmentAnesthesiologistsNight.GetComponent<RectTransform>().anchoredPosition = new Vector3(COLUMN1, MARGIN_TOP - 2 * SPACING, 0);
        m_staffHospitalizationSegmentNursesNight = Instantiate(StreamingAssetManager.GetInstance().m_segmentItemSmallIconTextTextPrefab, new Vector3(0, 0, 0), Quaternion.identity);
        m_staffHospitalizationSegmentNursesNight.transform.SetParent(m_staffHospitalizationPanelNight.transform, false);
        m_staffHospitalizationSegmentNursesNight.GetComponent<RectTransform>().anchoredPosition = new Vector3(COLUMN1, MARGIN_TOP - 3 * SPACING, 0);
        m_staffHospitalizationSegmentJanitorNight = Instantiate(StreamingAssetManager.GetInstance().m_segmentItemSmallIconTextTextPrefab, new Vector3(0, 0, 0), Quaternion.identity);
        m_staffHospitalizationSegmentJanitorNight.transform.SetParent(m_staffHospitalizationPanelNight.transform, false);
        m_staffHospitalizationSegmentJanitorNight.GetComponent<RectTransform>().anchoredPosition = new Vector3(COLUMN1, MARGIN_TOP - 4 * SPACING, 0);
        m_staffHospitalizationSegmentSurgeryNursesNight = Instantiate(StreamingAssetManager.GetInstance().m_segmentItemSmallIconTextTextPrefab, new Vector3(0, 0, 0), Quaternion.identity);
        m_staffHospitalizationSegmentSurgeryNursesNight.transform.SetParent(m_staffHospitalizationPanelNight.transform, false);
        m_staffHospitalizationSegmentSurgeryNursesNight.GetComponent<RectTransform>().anchoredPosition = new Vector3(COLUMN2, MARGIN_TOP, 0);
        m_staffHospitalizationSegmentCardioTechNight = Instantiate(StreamingAssetManager.GetInstance().m_segmentItemSmallIconTextTextPrefab, new Vector3(0, 0, 0), Quaternion.identity);
        m_staffHospitalizationSegmentCardioTechNight.transform.SetParent(m_staffHospitalizationPanelNight.transform, false);
        m_staffHospitalizationSegmentCardioTechNight.GetComponent<RectTransform>().anchoredPosition = new Vector3(COLUMN2, MARGIN_TOP - SPACING, 0);
        m_staffHospitalizationSegmentUSGTechNight = Instantiate(StreamingAssetManager.GetInstance().m_segmentItemSmallIconTextTextPrefab, new Vector3(0, 0, 0), Quaternion.identity);
        m_staffHospitalizationSegmentUSGTechNight.transform.SetParent(m_staffHospitalizationPanelNight.transform, false);
        m_staffHospitalizationSegmentUSGTechNight.GetComponent<RectTransform>().anchoredPosition = new Vector3(COLUMN2, MARGIN_TOP - 2 * SPACING, 0);

        // Add hover tooltip to the buttons
        m_staffHospitalizationSegmentDoctorsNight.GetComponentInChildren<Button>().gameObject.AddComponent<HoverTooltipDelay>();
        m_staffHospitalizationSegmentNursesNight.GetComponentInChildren<Button>().gameObject.AddComponent<HoverTooltipDelay>();
        m_staffHospitalizationSegmentCardioTechNight.GetComponentInChildren<Button>().gameObject.AddComponent<HoverTooltipDelay>();
        m_staffHospitalizationSegmentUSGTechNight.GetComponentInChildren<Button>().gameObject.AddComponent<HoverTooltipDelay>();
        m_staffHospitalizationSegmentSurgeonsNight.GetComponentInChildren<Button>().gameObject.AddComponent<HoverTooltipDelay>();
        m_staffHospitalizationSegmentAnesthesiologistsNight.GetComponentInChildren<Button>().gameObject.AddComponent<HoverTooltipDelay>();
        m_staffHospitalizationSegmentSurgeryNursesNight.GetComponentInChildren<Button>().gameObject.AddComponent<HoverTooltipDelay>();
        m_staffHospitalizationSegmentJanitorNight.GetComponentInChildren<Button>().gameObject.AddComponent<HoverTooltipDelay>();
    }

    /// <summary>
    /// Each frame does nothing until the streaming assets and the icon manager report ready. The
    /// first ready frame runs Init. When no department is active, it returns after Init and the
    /// panel keeps whatever it last showed.
    /// </summary>
    public void Update() { 
        if (!StreamingAssetManager.GetInstance().IsReady() || !IconManager.Instance.m_initialized) return;
        if (!m_initialized) { 
            Init();
            m_initialized = true;
        }
        // Get the selected department 
        Department activeDepartment = Hospital.Instance.GetActiveDepartment();
        // Every call below takes a non-null department, so this early return is their only null
        // guard.
        if (activeDepartment == null) return;

        // Statistics are hidden for types without diagnoses. This runs every frame, not only on a
        // department switch.
        m_panelStatistics.SetActive(!activeDepartment.m_departmentPersistentData.m_departmentType.Entry.NoDiagnoses);

        // Update statistics
        m_statisticsPanel.GetComponent<StatisticsPanelController>().UpdateData(activeDepartment, StatisticsPanelControllerMode.PROFIT);
        // UpdateEmployees runs before the change check and uses its own cached flags, so the chief
        // doctor segment responds to staffing changes even when the department stays the same.
        UpdateEmployees(activeDepartment);

        // Only update the UI elements that have potentially changed (for performance)
        if (activeDepartment != m_department) {
            // The layout is set first. Then the old buttons are destroyed with DestroyImmediate,
            // so they are gone within this frame before the new ones are created. Each list is
            // cleared so that indexes start again at zero for the new department's requirement
            // arrays.
            UpdateLayout(activeDepartment);

            // Recreate room buttons only when the department has changed
            foreach (GameObject obj in m_roomButtons) Object.DestroyImmediate(obj);
            m_roomButtons.Clear();
            foreach (GameObject obj in m_roomButtonsShared) Object.DestroyImmediate(obj);
            m_roomButtonsShared.Clear();
            foreach (GameObject obj in m_roomButtonsHospitalization) Object.DestroyImmediate(obj);
            m_roomButtonsHospitalization.Clear();
            foreach (GameObject obj in m_roomButtonsHospitalizationShared) Object.DestroyImmediate(obj);
            m_roomButtonsHospitalizationShared.Clear();

            // Clinic room buttons exist only for an unlocked department. When it is locked, the
            // lists stay empty and the locked texts show instead.
            if (!activeDepartment.m_departmentPersistentData.m_locked){

                CreateRoomButtons(true, true);
                m_roomPanelClinic.SetActive(true);

                CreateRoomButtons(true, false);
                m_roomPanelClinicShared.SetActive(true);
                m_roomsLockedClinicText.SetActive(false);
                m_roomsLockedClinicSharedText.SetActive(false);
            } else { 
                m_roomsLockedClinicText.SetActive(true);
                m_roomsLockedClinicSharedText.SetActive(true);
            }

            // Hospitalization rooms need both the department and its hospitalization part to be
            // unlocked, so a department can show clinic rooms while its hospitalization rooms stay
            // locked.
            if (!activeDepartment.m_departmentPersistentData.m_locked && !activeDepartment.m_departmentPersistentData.m_hospitalizationLocked) {
                CreateRoomButtons(false, false);
                m_roomPanelHospitalization.SetActive(true);

                CreateRoomButtons(false, true);
                m_roomPanelHospitalizationShared.SetActive(true);
                m_roomsLockedHospitalizationText.SetActive(false);
                m_roomsLockedHospitalizationSharedText.SetActive(false);
            } else { 
                m_roomsLockedHospitalizationText.SetActive(true);
                m_roomsLockedHospitalizationSharedText.SetActive(true);
            }
            // The certainty threshold is stored per department, so the buttons are refreshed
            // whenever the shown department changes.
            UpdateCertaintyUI();
        }
        // The close button's icon is chosen every frame from IsClosed, so it also follows closures
        // made through the confirmation panel.
        m_closeDepartmentButton.GetComponent<IconButtonController>().SetIcon((activeDepartment.IsClosed())? 89 
                                                                                                        : 88);
        // All four row sets are refreshed every frame. The day hospitalization method runs before
        // the night one and sets the night janitor visibility and the night nurses position.
        UpdateClinicStaffSegments(activeDepartment);
        UpdateClinicStaffSegmentsNight(activeDepartment);
        UpdateHospitalizationStaffSegments(activeDepartment);
        UpdateHospitalizationStaffSegmentsNight(activeDepartment);

        // This catches a department that was locked when it was selected and unlocked later. The
        // change check above does not fire in that case because the department itself is
        // unchanged, so the clinic buttons are built once the required list is found empty.
        if (!activeDepartment.m_departmentPersistentData.m_locked && (m_roomButtons.Count == 0)) {
            CreateRoomButtons(true, true);
            m_roomPanelClinic.SetActive(true);

            CreateRoomButtons(true, false);
            m_roomPanelClinicShared.SetActive(true);
            m_roomsLockedClinicText.SetActive(false);
            m_roomsLockedClinicSharedText.SetActive(false);
        }
        // The refresh indexes the lists built above, so it runs only under the same unlocked
        // condition that allowed them to be created.
        if (!activeDepartment.m_departmentPersistentData.m_locked) {
            UpdateRoomButtons(true, false);
            UpdateRoomButtons(true, true);
        }

        if (!activeDepartment.m_departmentPersistentData.m_locked && !activeDepartment.m_departmentPersistentData.m_hospitalizationLocked) {
            // Same late creation for hospitalization, for example when the hospitalization part is
            // unlocked while the department stays selected.
            if (m_roomButtonsHospitalization.Count == 0) {
                CreateRoomButtons(false, false);
                m_roomPanelHospitalization.SetActive(true);

                CreateRoomButtons(false, true);
                m_roomPanelHospitalizationShared.SetActive(true);
                m_roomPanelHospitalization.SetActive(true);
                m_roomsLockedHospitalizationText.SetActive(false);
                m_roomsLockedHospitalizationSharedText.SetActive(false);
            }
        }
        // Counts, colours and hover scale of the hospitalization buttons update every frame, like
        // the clinic ones.
        if (!activeDepartment.m_departmentPersistentData.m_locked && !activeDepartment.m_departmentPersistentData.m_hospitalizationLocked) {
            UpdateRoomButtons(false, false);
            UpdateRoomButtons(false, true);
        }

        // Validity is drawn after the counts. m_department is stored last, so the next frame's
        // comparison sees this department.
        UpdateValidity(activeDepartment);
        m_department = activeDepartment; 
    }

    /// <summary>
    /// Chooses one of three layouts from the type entry. Without diagnoses, only the clinic column
    /// shows and the panel is 525 high. Without a clinic, statistics move up to -125, the bottom
    /// panel moves to -255 and the height is 290. Otherwise everything shows at a height of 646.
    /// NoDiagnoses is tested first, so a type with both flags gets the first layout. Only the y of
    /// each moved panel changes, and x keeps its current value.
    /// </summary>
    void UpdateLayout(Department department) {
        // Adjust the layout of the panel according to the type of department
        if (department.m_departmentPersistentData.m_departmentType.Entry.NoDiagnoses) {
            m_panelClinic.SetActive(true);
            m_panelRight.SetActive(false);
            m_panelStatistics.SetActive(false);
            // The statistics panel keeps its previous y in this layout, since it is hidden.
            m_panelBottom.GetComponent<RectTransform>().anchoredPosition = new Vector2(m_panelBottom.GetComponent<RectTransform>().anchoredPosition.x, -491);
            GetComponent<RectTransform>().sizeDelta = new Vector2(241, 525);
        }
        else if (department.m_departmentPersistentData.m_departmentType.Entry.NoClinic) {
            m_panelClinic.SetActive(false);
            m_panelRight.SetActive(true);
            m_panelStatistics.SetActive(true);
            m_panelStatistics.GetComponent<RectTransform>().anchoredPosition = new Vector2(m_panelStatistics.GetComponent<RectTransform>().anchoredPosition.x, -125);
            m_panelBottom.GetComponent<RectTransform>().anchoredPosition = new Vector2(m_panelBottom.GetComponent<RectTransform>().anchoredPosition.x, -255);
            GetComponent<RectTransform>().sizeDelta = new Vector2(241, 290);
        }
        else {
            m_panelClinic.SetActive(true);
            m_panelRight.SetActive(true);
            m_panelStatistics.SetActive(true);
            m_panelStatistics.GetComponent<RectTransform>().anchoredPosition = new Vector2(m_panelStatistics.GetComponent<RectTransform>().anchoredPosition.x, -482);
            m_panelBottom.GetComponent<RectTransform>().anchoredPosition = new Vector2(m_panelBottom.GetComponent<RectTransform>().anchoredPosition.x, -612);
            GetComponent<RectTransform>().sizeDelta = new Vector2(241, 646);
        }
    }
    /// <summary>
    /// Refreshes the day clinic rows. Types without diagnoses hide the doctor and receptionist rows
    /// and move the lab and janitor rows up to rows 0 and 1. Other types show all four rows at rows
    /// 0 to 3. The positions are reapplied every frame, which also restores them after a switch
    /// between types.
    /// </summary>
    void    UpdateClinicStaffSegments(Department department) {
        // Update Clinic segment
        if (department.m_departmentPersistentData.m_departmentType.Entry.NoDiagnoses) {
            m_staffClinicSegmentDoctors.SetActive(false);
            m_staffClinicSegmentReceptionist.SetActive(false);
            
            // MARGIN_TOP is -15, so the lab row moves to -15 and the janitor row to -40, the slots
            // the hidden rows used.
            m_staffClinicSegmentLab.GetComponent<RectTransform>().anchoredPosition = new Vector3(40, MARGIN_TOP, 0);
            m_staffClinicSegmentJanitor.GetComponent<RectTransform>().anchoredPosition = new Vector3(40, MARGIN_TOP-SPACING, 0);
        }
        else {
            m_staffClinicSegmentDoctors.SetActive(true);
            m_staffClinicSegmentReceptionist.SetActive(true);

            m_staffClinicSegmentLab.GetComponent<RectTransform>().anchoredPosition = new Vector3(40, MARGIN_TOP - 2 * SPACING, 0);
            m_staffClinicSegmentJanitor.GetComponent<RectTransform>().anchoredPosition = new Vector3(40, MARGIN_TOP - 3 * SPACING, 0);

            // The type entry is looked up by database id every frame. The equality tests below
            // compare entry references.
            GameDBDepartment emergencyDepartment = Database.Instance.GetEntry<GameDBDepartment>("DPT_EMERGENCY");
            // The custom sprite is used only outside the emergency department. The type is read
            // from the hospital's active department rather than from the parameter; when called
            // from Update, both are the same department.
            if (department.m_departmentPersistentData.m_departmentType.Entry != emergencyDepartment && Hospital.Instance.m_activeDepartment.GetEntity().GetDepartmentType().CustomIcon_6_SmallLightBackgroundAssetRef != null) {
                Sprite sprite = IconManager.Instance.GetIcon(Hospital.Instance.m_activeDepartment.GetEntity().GetDepartmentType().CustomIcon_6_SmallLightBackgroundAssetRef.XmlID);

                // If we have a custom icon, we have to use a special icon for doctors
                m_staffClinicSegmentDoctors.GetComponent<SegmentItemIconTextTextIconController>().UpdateData(
                    StringTable.GetInstance().GetLocalizedText("DOCTORS"),
                    (department.m_departmentPersistentData.m_departmentValidity.m_outpatientDoctors).ToString(),
                    sprite,
                    (department.m_departmentPersistentData.m_departmentValidity.m_outpatientDoctors == 0 && !department.m_departmentPersistentData.m_departmentType.Entry.NoDiagnoses) 
                        ? UISettings.Instance.SYMPTOM_COLOR_HAZARD_LOW : UISettings.Instance.EXAMINATION_COLOR_SUCCESSFUL);
            } else {
                // Without a custom icon, emergency uses ICON_DOCTOR_MANAGEMENT and other types use
                // IconID + 6. For example, a type with IconID 40 uses icon 46.
                int iconIndex = (department.m_departmentPersistentData.m_departmentType.Entry == emergencyDepartment) ? IconManager.ICON_DOCTOR_MANAGEMENT
                                : Hospital.Instance.m_activeDepartment.GetEntity().GetDepartmentType().IconID + 6;
 
                // Because this branch runs only when NoDiagnoses is false, the colour turns to the
                // hazard colour exactly when there are zero outpatient doctors.
                m_staffClinicSegmentDoctors.GetComponent<SegmentItemIconTextTextIconController>().UpdateData(
                    StringTable.GetInstance().GetLocalizedText("DOCTORS"),
                    (department.m_departmentPersistentData.m_departmentValidity.m_outpatientDoctors).ToString(),
                    iconIndex,
                    (department.m_departmentPersistentData.m_departmentValidity.m_outpatientDoctors == 0 && !department.m_departmentPersistentData.m_departmentType.Entry.NoDiagnoses)
                        ? UISettings.Instance.SYMPTOM_COLOR_HAZARD_LOW : UISettings.Instance.EXAMINATION_COLOR_SUCCESSFUL);
            }
            // Passing true selects the clinic wording of ShowDoctorTooltip, with the clinic day
            // minimum instead of the hospitalization minimums.
            if (m_staffClinicSegmentDoctors.GetComponentInChildren<HoverTooltipDelay>().ShouldShowToolTip()) {
                ShowDoctorTooltip(department, true);
            }
                
            // The receptionist count always uses the success colour, so zero receptionists are not
            // flagged.
            m_staffClinicSegmentReceptionist.GetComponent<SegmentItemIconTextTextIconController>().UpdateData(
                    StringTable.GetInstance().GetLocalizedText("RECEPTIONISTS"),
                    (department.m_departmentPersistentData.m_departmentValidity.m_receptionists).ToString(),
                    IconManager.ICON_RECEPTIONOIST_MANAGEMENT,
                    UISettings.Instance.EXAMINATION_COLOR_SUCCESSFUL);
            if (m_staffClinicSegmentReceptionist.GetComponentInChildren<HoverTooltipDelay>().ShouldShowToolTip()) {
                ShowReceptionistTooltip();
            }
        }
        
        // Radiology reuses the lab row for outpatient specialists: the count, label and icon all
        // switch. technologistCount feeds only the colour, which turns to the hazard colour when
        // the count is zero for a type without diagnoses. For example, a non-radiology type
        // without diagnoses and with 0 day technologists shows 0 in the hazard colour.
        GameDBDepartment radiologyDepartmentType = Database.Instance.GetEntry<GameDBDepartment>("DPT_RADIOLOGY");
        int technologistCount =  (department.m_departmentPersistentData.m_departmentType.Entry == radiologyDepartmentType) 
                                        ?  department.m_departmentPersistentData.m_departmentValidity.m_outpatientSpecialists
                                        :  department.m_departmentPersistentData.m_departmentValidity.m_technologistCountDay;
        m_staffClinicSegmentLab.GetComponent<SegmentItemIconTextTextIconController>().UpdateData(
                (department.m_departmentPersistentData.m_departmentType.Entry == radiologyDepartmentType) 
                    ? StringTable.GetInstance().GetLocalizedText("LAB_TECHNOLOGIST_RADIOLOGISTS") 
                    : StringTable.GetInstance().GetLocalizedText("LAB_TECHNOLOGISTS"),
                (department.m_departmentPersistentData.m_departmentType.Entry == radiologyDepartmentType) 
                    ? department.m_departmentPersistentData.m_departmentValidity.m_outpatientSpecialists.ToString() 
                    : department.m_departmentPersistentData.m_departmentValidity.m_technologistCountDay.ToString(), 
                (department.m_departmentPersistentData.m_departmentType.Entry == radiologyDepartmentType) 
                    ? IconManager.ICON_RADIOLOGIST_MANAGEMENT 
                    : IconManager.ICON_TECHNOLOGIST_MANAGEMENT, 
                (technologistCount == 0 && department.m_departmentPersistentData.m_departmentType.Entry.NoDiagnoses) 
                    ? UISettings.Instance.SYMPTOM_COLOR_HAZARD_LOW 
                    : UISettings.Instance.EXAMINATION_COLOR_SUCCESSFUL);
        // This tooltip adds the radiology day minimum; other types get only the description and
        // the qualification.
        if (m_staffClinicSegmentLab.GetComponentInChildren<HoverTooltipDelay>().ShouldShowToolTip()) {
            ShowClinicTechnologistTooltip(department);
        }

        // The day janitor count is shown in the success colour whatever its value.
        m_staffClinicSegmentJanitor.GetComponent<SegmentItemIconTextTextIconController>().UpdateData(
                StringTable.GetInstance().GetLocalizedText("JANITORS"),
                (department.m_departmentPersistentData.m_departmentValidity.m_janitorDay).ToString(),
                IconManager.ICON_JANITOR_MANAGEMENT,
                UISettings.Instance.EXAMINATION_COLOR_SUCCESSFUL);
        if (m_staffClinicSegmentJanitor.GetComponentInChildren<HoverTooltipDelay>().ShouldShowToolTip()) {
            ShowJanitorsTooltip();
        }
    }

    /// <summary>
    /// Mirrors the day clinic method with night counts. Every row here uses the success colour, so
    /// zero night doctors or technologists are not flagged.
    /// </summary>
    void UpdateClinicStaffSegmentsNight(Department department) {
        if (department.m_departmentPersistentData.m_departmentType.Entry.NoDiagnoses) {
            m_staffClinicSegmentDoctorsNight.SetActive(false);
            m_staffClinicSegmentReceptionistNight.SetActive(false);
            
            // These are the same row slots as in the day layout, so the day and night panels line
            // up.
            m_staffClinicSegmentLabNight.GetComponent<RectTransform>().anchoredPosition = new Vector3(40, MARGIN_TOP, 0);
            m_staffClinicSegmentJanitorNight.GetComponent<RectTransform>().anchoredPosition = new Vector3(40, MARGIN_TOP-SPACING, 0);
        }
        else {
            m_staffClinicSegmentDoctorsNight.SetActive(true);
            m_staffClinicSegmentReceptionistNight.SetActive(true);

            m_staffClinicSegmentLabNight.GetComponent<RectTransform>().anchoredPosition = new Vector3(40, MARGIN_TOP - 2 * SPACING, 0);
            m_staffClinicSegmentJanitorNight.GetComponent<RectTransform>().anchoredPosition = new Vector3(40, MARGIN_TOP - 3 * SPACING, 0);

            GameDBDepartment emergencyDepartment = Database.Instance.GetEntry<GameDBDepartment>("DPT_EMERGENCY");
            // The icon choice matches the day row: a custom sprite outside emergency, otherwise
            // ICON_DOCTOR_MANAGEMENT or IconID + 6.
            if (department.m_departmentPersistentData.m_departmentType.Entry != emergencyDepartment && Hospital.Instance.m_activeDepartment.GetEntity().GetDepartmentType().CustomIcon_6_SmallLightBackgroundAssetRef != null) {
                Sprite sprite = IconManager.Instance.GetIcon(Hospital.Instance.m_activeDepartment.GetEntity().GetDepartmentType().CustomIcon_6_SmallLightBackgroundAssetRef.XmlID);

                // If we have a custom icon, we have to use a special icon for doctors
                m_staffClinicSegmentDoctorsNight.GetComponent<SegmentItemIconTextTextIconController>().UpdateData(
                    StringTable.GetInstance().GetLocalizedText("DOCTORS"),
                    (department.m_departmentPersistentData.m_departmentValidity.m_outpatientDoctorsNight).ToString(),
                    sprite,
                    UISettings.Instance.EXAMINATION_COLOR_SUCCESSFUL);
            } else {
                int iconIndex = (department.m_departmentPersistentData.m_departmentType.Entry == emergencyDepartment) ? IconManager.ICON_DOCTOR_MANAGEMENT
               : Hospital.Instance.m_activeDepartment.GetEntity().GetDepartmentType().IconID + 6;
 
                m_staffClinicSegmentDoctorsNight.GetComponent<SegmentItemIconTextTextIconController>().UpdateData(
                        StringTable.GetInstance().GetLocalizedText("DOCTORS"),
                        (department.m_departmentPersistentData.m_departmentValidity.m_outpatientDoctorsNight).ToString(),
                        iconIndex,
                        UISettings.Instance.EXAMINATION_COLOR_SUCCESSFUL);
            }
            if (m_staffClinicSegmentDoctorsNight.GetComponentInChildren<HoverTooltipDelay>().ShouldShowToolTip()) {
                // The night doctor row shows the same clinic tooltip as the day row, which lists
                // only the day minimum.
                ShowDoctorTooltip(department, true);
            }

            m_staffClinicSegmentReceptionistNight.GetComponent<SegmentItemIconTextTextIconController>().UpdateData(
                StringTable.GetInstance().GetLocalizedText("RECEPTIONISTS"),
                (department.m_departmentPersistentData.m_departmentValidity.m_receptionistsNight).ToString(),
                IconManager.ICON_RECEPTIONOIST_MANAGEMENT,
                UISettings.Instance.EXAMINATION_COLOR_SUCCESSFUL);
            if (m_staffClinicSegmentReceptionistNight.GetComponentInChildren<HoverTooltipDelay>().ShouldShowToolTip()) {
                ShowReceptionistTooltip();
            }
        }
        // Radiology again shows night outpatient specialists instead of night technologists, with
        // the radiologist label and icon.
        GameDBDepartment radiologyDepartmentType = Database.Instance.GetEntry<GameDBDepartment>("DPT_RADIOLOGY");
        m_staffClinicSegmentLabNight.GetComponent<SegmentItemIconTextTextIconController>().UpdateData(
                (department.m_departmentPersistentData.m_departmentType.Entry == radiologyDepartmentType) 
                    ? StringTable.GetInstance().GetLocalizedText("LAB_TECHNOLOGIST_RADIOLOGISTS") 
                    : StringTable.GetInstance().GetLocalizedText("LAB_TECHNOLOGISTS"),
                (department.m_departmentPersistentData.m_departmentType.Entry == radiologyDepartmentType) 
                    ? department.m_departmentPersistentData.m_departmentValidity.m_outpatientSpecialistsNight.ToString() 
                    : department.m_departmentPersistentData.m_departmentValidity.m_technologistCountNight.ToString(),
                (department.m_departmentPersistentData.m_departmentType.Entry == radiologyDepartmentType) 
                    ? IconManager.ICON_RADIOLOGIST_MANAGEMENT 
                    : IconManager.ICON_TECHNOLOGIST_MANAGEMENT, 
                UISettings.Instance.EXAMINATION_COLOR_SUCCESSFUL);
        if (m_staffClinicSegmentLabNight.GetComponentInChildren<HoverTooltipDelay>().ShouldShowToolTip()) {
            ShowClinicTechnologistTooltip(department);
        }

        // Night janitors use the same label and icon as the day row, with the night count.
        m_staffClinicSegmentJanitorNight.GetComponent<SegmentItemIconTextTextIconController>().UpdateData(
                StringTable.GetInstance().GetLocalizedText("JANITORS"),
                (department.m_departmentPersistentData.m_departmentValidity.m_janitorNight).ToString(),
                IconManager.ICON_JANITOR_MANAGEMENT,
                UISettings.Instance.EXAMINATION_COLOR_SUCCESSFUL);
        if (m_staffClinicSegmentJanitorNight.GetComponentInChildren<HoverTooltipDelay>().ShouldShowToolTip()) {
            ShowJanitorsTooltip();
        }
    }

    /// <summary>
    /// Shows day hospitalization counts as "count/minimum", with minimums from the department type
    /// entry. A row gets the success colour once the count reaches its minimum. For example, 2
    /// doctors against a minimum of 3 reads 2/3 in the hazard colour, and 3/3 turns it to the
    /// success colour. Emergency and ICU hide the surgery and technologist rows, while other types
    /// hide the janitors and stack their optional technologist rows in column two.
    /// </summary>
    void UpdateHospitalizationStaffSegments(Department department) {
        GameDBDepartment emergencyDepartment = Database.Instance.GetEntry<GameDBDepartment>("DPT_EMERGENCY");
        GameDBDepartment ICUDepartment = Database.Instance.GetEntry<GameDBDepartment>("DPT_ICU");

        // Unlike the clinic rows, there is no emergency exclusion here, so any type with a custom
        // icon uses it for the hospitalization doctor row.
        if (Hospital.Instance.m_activeDepartment.GetEntity().GetDepartmentType().CustomIcon_6_SmallLightBackgroundAssetRef != null) {
            Sprite sprite = IconManager.Instance.GetIcon(Hospital.Instance.m_activeDepartment.GetEntity().GetDepartmentType().CustomIcon_6_SmallLightBackgroundAssetRef.XmlID);

            // If we have a custom icon, we have to use a special icon for doctors
            m_staffHospitalizationSegmentDoctors.GetComponent<SegmentItemIconTextTextIconController>().UpdateData(
                StringTable.GetInstance().GetLocalizedText("DOCTORS"),
                (department.m_departmentPersistentData.m_departmentValidity.m_inpatientDoctorsDay) + "/" + department.m_departmentPersistentData.m_departmentType.Entry.MinHospitalizationDoctorsDay,
                sprite,
                (department.m_departmentPersistentData.m_departmentValidity.m_inpatientDoctorsDay >= department.m_departmentPersistentData.m_departmentType.Entry.MinHospitalizationDoctorsDay) 
                    ? UISettings.Instance.EXAMINATION_COLOR_SUCCESSFUL : UISettings.Instance.SYMPTOM_COLOR_HAZARD_LOW);
        } else {
            // Without a custom sprite, the icon is the type's IconID + 6 for every type, emergency
            // included.
            m_staffHospitalizationSegmentDoctors.GetComponent<SegmentItemIconTextTextIconController>().UpdateData(
                StringTable.GetInstance().GetLocalizedText("DOCTORS"),
                (department.m_departmentPersistentData.m_departmentValidity.m_inpatientDoctorsDay) + "/" + department.m_departmentPersistentData.m_departmentType.Entry.MinHospitalizationDoctorsDay,
                Hospital.Instance.m_activeDepartment.GetEntity().GetDepartmentType().IconID + 6,
                (department.m_departmentPersistentData.m_departmentValidity.m_inpatientDoctorsDay >= department.m_departmentPersistentData.m_departmentType.Entry.MinHospitalizationDoctorsDay) 
                    ? UISettings.Instance.EXAMINATION_COLOR_SUCCESSFUL : UISettings.Instance.SYMPTOM_COLOR_HAZARD_LOW);
        }
        // Called without the clinic flag, so the tooltip lists the day and night hospitalization
        // minimums.
        if (m_staffHospitalizationSegmentDoctors.GetComponentInChildren<HoverTooltipDelay>().ShouldShowToolTip()) {
            ShowDoctorTooltip(department);
        }

        // Nurses compare the day count with MinHospitalizationNursesDay, in the same count/minimum
        // form.
        m_staffHospitalizationSegmentNurses.GetComponent<SegmentItemIconTextTextIconController>().UpdateData(
                StringTable.GetInstance().GetLocalizedText("NURSES"),
                (department.m_departmentPersistentData.m_departmentValidity.m_inpatientNursesDay) + "/" + department.m_departmentPersistentData.m_departmentType.Entry.MinHospitalizationNursesDay,
                IconManager.ICON_NURSE_MANAGEMENT,
                (department.m_departmentPersistentData.m_departmentValidity.m_inpatientNursesDay >= department.m_departmentPersistentData.m_departmentType.Entry.MinHospitalizationNursesDay) 
                    ? UISettings.Instance.EXAMINATION_COLOR_SUCCESSFUL : UISettings.Instance.SYMPTOM_COLOR_HAZARD_LOW);
        if (m_staffHospitalizationSegmentNurses.GetComponentInChildren<HoverTooltipDelay>().ShouldShowToolTip()) {
            ShowHospitalizationNurseTooltip(department);
        }

        // Stretchers compare the inpatient stretcher count with MinStretchers. For example, 1/2
        // shows the hazard colour.
        m_staffHospitalizationSegmentStretchers.GetComponent<SegmentItemIconTextTextIconController>().UpdateData(
                StringTable.GetInstance().GetLocalizedText("STRETCHERS"),
                (department.m_departmentPersistentData.m_departmentValidity.m_inpatientStretcherCount) + "/" + department.m_departmentPersistentData.m_departmentType.Entry.MinStretchers,
                154,
                (department.m_departmentPersistentData.m_departmentValidity.m_inpatientStretcherCount >= department.m_departmentPersistentData.m_departmentType.Entry.MinStretchers) 
                    ? UISettings.Instance.EXAMINATION_COLOR_SUCCESSFUL : UISettings.Instance.SYMPTOM_COLOR_HAZARD_LOW);

        if (m_staffHospitalizationSegmentStretchers.GetComponentInChildren<HoverTooltipDelay>().ShouldShowToolTip()) {
            ShowStretchersTooltip(department);
        }

        // Emergency and ICU have no surgery or lab technologist rows. The night janitor row's
        // visibility and the night nurses' position are also set here, because the night method
        // leaves them untouched for these types.
        if(department.m_departmentPersistentData.m_departmentType.Entry == emergencyDepartment || department.m_departmentPersistentData.m_departmentType.Entry == ICUDepartment) {
            m_staffHospitalizationSegmentCardioTech.SetActive(false);
            m_staffHospitalizationSegmentUSGTech.SetActive(false);
            m_staffHospitalizationSegmentSurgeons.SetActive(false);
            m_staffHospitalizationSegmentAnesthesiologists.SetActive(false);
            m_staffHospitalizationSegmentSurgeryNurses.SetActive(false);

            // Emergency hides both janitor rows and puts nurses at row 1 and stretchers at row 2
            // of column one. ICU shows the janitors at row 2 and moves stretchers down to row 3.
            if (department.m_departmentPersistentData.m_departmentType.Entry != ICUDepartment){
                m_staffHospitalizationSegmentJanitorDay.SetActive(false);
                m_staffHospitalizationSegmentJanitorNight.SetActive(false);
                m_staffHospitalizationSegmentStretchers.GetComponent<RectTransform>().anchoredPosition = new Vector3(COLUMN1, MARGIN_TOP - 2 * SPACING, 0);
                m_staffHospitalizationSegmentNurses.GetComponent<RectTransform>().anchoredPosition = new Vector3(COLUMN1, MARGIN_TOP - SPACING, 0);
                m_staffHospitalizationSegmentNursesNight.GetComponent<RectTransform>().anchoredPosition = new Vector3(COLUMN1, MARGIN_TOP - SPACING, 0);
            }
            else {
                m_staffHospitalizationSegmentJanitorDay.SetActive(true);

                m_staffHospitalizationSegmentJanitorNight.SetActive(true);

                // In ICU, column one reads doctors at -15, nurses at -40, janitors at -65 and
                // stretchers at -90.
                m_staffHospitalizationSegmentStretchers.GetComponent<RectTransform>().anchoredPosition = new Vector3(COLUMN1, MARGIN_TOP - 3 * SPACING, 0);
                m_staffHospitalizationSegmentJanitorDay.GetComponent<RectTransform>().anchoredPosition = new Vector3(COLUMN1, MARGIN_TOP - 2 * SPACING, 0);
                m_staffHospitalizationSegmentJanitorNight.GetComponent<RectTransform>().anchoredPosition = new Vector3(COLUMN1, MARGIN_TOP - 2 * SPACING, 0);
                m_staffHospitalizationSegmentNurses.GetComponent<RectTransform>().anchoredPosition = new Vector3(COLUMN1, MARGIN_TOP - SPACING, 0);
                m_staffHospitalizationSegmentNursesNight.GetComponent<RectTransform>().anchoredPosition = new Vector3(COLUMN1, MARGIN_TOP - SPACING, 0);

                // For ICU, the janitor data goes into the day hospitalization row as well as the
                // clinic janitor row.
                m_staffHospitalizationSegmentJanitorDay.GetComponent<SegmentItemIconTextTextIconController>().UpdateData(
                        StringTable.GetInstance().GetLocalizedText("JANITORS"),
                        (department.m_departmentPersistentData.m_departmentValidity.m_janitorDay).ToString(),
                        IconManager.ICON_JANITOR_MANAGEMENT,
                        UISettings.Instance.EXAMINATION_COLOR_SUCCESSFUL);
                if (m_staffHospitalizationSegmentJanitorDay.GetComponentInChildren<HoverTooltipDelay>().ShouldShowToolTip()) {
                    ShowJanitorsTooltip();
                }    
            }

        }
        else {
            // Surgery rows become visible again here after an emergency or ICU department hid
            // them. The janitor rows are hidden for every other type.
            m_staffHospitalizationSegmentSurgeons.SetActive(true);
            m_staffHospitalizationSegmentAnesthesiologists.SetActive(true);
            m_staffHospitalizationSegmentSurgeryNurses.SetActive(true);

            m_staffHospitalizationSegmentJanitorDay.SetActive(false);
            m_staffHospitalizationSegmentJanitorNight.SetActive(false);

            // offset counts the occupied slots in column two below the surgery nurses at row 0.
            // With cardio and USG or neurology both recommended, cardio stays at row 1, USG goes
            // to row 2 and stretchers to row 3. With neither recommended, stretchers go to row 1.
            // With only USG recommended, USG takes row 1 and stretchers row 2.
            int offset = 1;
            if (department.m_departmentPersistentData.m_departmentType.Entry.RecommendedCardiologist) {
                m_staffHospitalizationSegmentCardioTech.SetActive(true);
                offset ++;
            }
            else {
                m_staffHospitalizationSegmentCardioTech.SetActive(false);
                // The USG row is parked at the current offset here. If it is shown, the next block
                // places it at the same position again.
                m_staffHospitalizationSegmentUSGTech.GetComponent<RectTransform>().anchoredPosition = new Vector3(COLUMN2, MARGIN_TOP - (offset) * SPACING, 0);
            }
            // A neurology recommendation also uses the USG row, with the neurology label and count
            // filled in below.
            if (department.m_departmentPersistentData.m_departmentType.Entry.RecommendedUSGTechnlogist || department.m_departmentPersistentData.m_departmentType.Entry.RecommendedNeurologist) {
                m_staffHospitalizationSegmentUSGTech.SetActive(true);
                m_staffHospitalizationSegmentUSGTech.GetComponent<RectTransform>().anchoredPosition = new Vector3(COLUMN2, MARGIN_TOP - (offset) * SPACING, 0);
                offset++;
            }
            else
            {
                m_staffHospitalizationSegmentUSGTech.SetActive(false);
            }

            // Stretchers take the first slot in column two that the optional technicians leave
            // free.
            m_staffHospitalizationSegmentStretchers.GetComponent<RectTransform>().anchoredPosition = new Vector3(COLUMN2, MARGIN_TOP - (offset) * SPACING, 0);
            // Nurses go back to row 3 of column one, undoing the emergency and ICU positions if
            // the previous department was one of those types.
            m_staffHospitalizationSegmentNurses.GetComponent<RectTransform>().anchoredPosition = new Vector3(COLUMN1, MARGIN_TOP - 3 * SPACING, 0);
            m_staffHospitalizationSegmentNursesNight.GetComponent<RectTransform>().anchoredPosition = new Vector3(COLUMN1, MARGIN_TOP - 3 * SPACING, 0);

            // The cardio row's data is written even when it is hidden. Its tooltip needs a hover,
            // which a hidden row does not get.
            m_staffHospitalizationSegmentCardioTech.GetComponent<SegmentItemIconTextTextIconController>().UpdateData(
                StringTable.GetInstance().GetLocalizedText("LAB_TECH_CARDIO"),
                (department.m_departmentPersistentData.m_departmentValidity.m_cardioTechnologistCountDay).ToString(),
                IconManager.ICON_CARDIOLOGIST_MANAGEMENT,
                UISettings.Instance.EXAMINATION_COLOR_SUCCESSFUL);
            if (m_staffHospitalizationSegmentCardioTech.GetComponentInChildren<HoverTooltipDelay>().ShouldShowToolTip()) {
                ShowCardiologistTooltip(department);
            }

            // Neurology fills the USG row with the neurology technician count, label and icon.
            // Every other type shows day USG technicians.
            if (department.m_departmentPersistentData.m_departmentType.Entry != Database.Instance.GetEntry<GameDBDepartment>("DPT_NEUROLOGY"))
                m_staffHospitalizationSegmentUSGTech.GetComponent<SegmentItemIconTextTextIconController>().UpdateData(
                    StringTable.GetInstance().GetLocalizedText("LAB_TECH_USG"),
                    (department.m_departmentPersistentData.m_departmentValidity.m_usgTechnologistCountDay).ToString(),
                    IconManager.ICON_USG_TECHNOLOGIST_MANAGEMENT,
                    UISettings.Instance.EXAMINATION_COLOR_SUCCESSFUL);
            else
                m_staffHospitalizationSegmentUSGTech.GetComponent<SegmentItemIconTextTextIconController>().UpdateData(
                    StringTable.GetInstance().GetLocalizedText("LAB_TECHNOLOGIST_NEURO"),
                    (department.m_departmentPersistentData.m_departmentValidity.m_neuroTechnologistCountDay).ToString(),
                    IconManager.ICON_NEUROLOG_MANAGEMENT,
                    UISettings.Instance.EXAMINATION_COLOR_SUCCESSFUL);
            if (m_staffHospitalizationSegmentUSGTech.GetComponentInChildren<HoverTooltipDelay>().ShouldShowToolTip()) {
                ShowSpecialTechnologistTooltip(department);
            }

            // Surgeons, anesthesiologists and surgery nurses compare day counts with the
            // MinSurgeonsDay, MinAnestezilogistDay and MinSurgeryNurseDay minimums of the type
            // entry.
            m_staffHospitalizationSegmentSurgeons.GetComponent<SegmentItemIconTextTextIconController>().UpdateData(
                StringTable.GetInstance().GetLocalizedText("SURGEONS"),
                (department.m_departmentPersistentData.m_departmentValidity.m_surgeonsDay) + "/" + department.m_departmentPersistentData.m_departmentType.Entry.MinSurgeonsDay,
                IconManager.ICON_SURGEON_MANAGEMENT,
                (department.m_departmentPersistentData.m_departmentValidity.m_surgeonsDay >= department.m_departmentPersistentData.m_departmentType.Entry.MinSurgeonsDay && department.m_departmentPersistentData.m_departmentValidity.m_surgeonsNight >= 0) 
                    ? UISettings.Instance.EXAMINATION_COLOR_SUCCESSFUL : UISettings.Instance.SYMPTOM_COLOR_HAZARD_LOW);
            if (m_staffHospitalizationSegmentSurgeons.GetComponentInChildren<HoverTooltipDelay>().ShouldShowToolTip()) {
                ShowHospitalizationSurgeonTooltip(department);
            }

            m_staffHospitalizationSegmentAnesthesiologists.GetComponent<SegmentItemIconTextTextIconController>().UpdateData(
                StringTable.GetInstance().GetLocalizedText("ANESTHESIOLOGISTS"),
                (department.m_departmentPersistentData.m_departmentValidity.m_anesthesiologistsDay) + "/" + department.m_departmentPersistentData.m_departmentType.Entry.MinAnestezilogistDay,
                IconManager.ICON_ANESTEZIOLOGIST_MANAGEMENT,
                (department.m_departmentPersistentData.m_departmentValidity.m_anesthesiologistsDay >= department.m_departmentPersistentData.m_departmentType.Entry.MinAnestezilogistDay) 
                    ? UISettings.Instance.EXAMINATION_COLOR_SUCCESSFUL : UISettings.Instance.SYMPTOM_COLOR_HAZARD_LOW);
            if (m_staffHospitalizationSegmentAnesthesiologists.GetComponentInChildren<HoverTooltipDelay>().ShouldShowToolTip()) {
                ShowHospitalizationAnesthesiologistTooltip(department);
            }

            m_staffHospitalizationSegmentSurgeryNurses.GetComponent<SegmentItemIconTextTextIconController>().UpdateData(
                StringTable.GetInstance().GetLocalizedText("SURGERY_NURSES"),
                (department.m_departmentPersistentData.m_departmentValidity.m_surgeryNursesDay) + "/" + department.m_departmentPersistentData.m_departmentType.Entry.MinSurgeryNurseDay,
                IconManager.ICON_SURGERY_NURSE_MANAGEMENT,
                (department.m_departmentPersistentData.m_departmentValidity.m_surgeryNursesDay >= department.m_departmentPersistentData.m_departmentType.Entry.MinSurgeryNurseDay) 
                    ? UISettings.Instance.EXAMINATION_COLOR_SUCCESSFUL : UISettings.Instance.SYMPTOM_COLOR_HAZARD_LOW);
            if (m_staffHospitalizationSegmentSurgeryNurses.GetComponentInChildren<HoverTooltipDelay>().ShouldShowToolTip()) {
                ShowHospitalizationSurgeryNurseTooltip(department);
            }
        }
    }
    /// <summary>
    /// Refreshes the night hospitalization rows. Doctors and nurses compare night counts with their
    /// night minimums. For emergency and ICU, only the night janitor row gets data here, since its
    /// visibility and the nurses' position come from the day method. The surgery rows show the
    /// night count over a fixed 0 in the success colour.
    /// </summary>
    void UpdateHospitalizationStaffSegmentsNight(Department department) { 
        GameDBDepartment emergencyDepartment = Database.Instance.GetEntry<GameDBDepartment>("DPT_EMERGENCY");
        GameDBDepartment ICUDepartment = Database.Instance.GetEntry<GameDBDepartment>("DPT_ICU");

        // The icon rule matches the day doctor row: the type's custom sprite if it has one,
        // otherwise IconID + 6.
        if (Hospital.Instance.m_activeDepartment.GetEntity().GetDepartmentType().CustomIcon_6_SmallLightBackgroundAssetRef != null) {
            Sprite sprite = IconManager.Instance.GetIcon(Hospital.Instance.m_activeDepartment.GetEntity().GetDepartmentType().CustomIcon_6_SmallLightBackgroundAssetRef.XmlID);

            // If we have a custom icon, we have to use a special icon for doctors
            m_staffHospitalizationSegmentDoctorsNight.GetComponent<SegmentItemIconTextTextIconController>().UpdateData(
                StringTable.GetInstance().GetLocalizedText("DOCTORS"),
                (department.m_departmentPersistentData.m_departmentValidity.m_inpatientDoctorsNight) + "/" + department.m_departmentPersistentData.m_departmentType.Entry.MinHospitalizationDoctorNight,
                sprite,
                (department.m_departmentPersistentData.m_departmentValidity.m_inpatientDoctorsNight >= department.m_departmentPersistentData.m_departmentType.Entry.MinHospitalizationDoctorNight) 
                    ? UISettings.Instance.EXAMINATION_COLOR_SUCCESSFUL : UISettings.Instance.SYMPTOM_COLOR_HAZARD_LOW);
        } else {
            m_staffHospitalizationSegmentDoctorsNight.GetComponent<SegmentItemIconTextTextIconController>().UpdateData(
                StringTable.GetInstance().GetLocalizedText("DOCTORS"),
                (department.m_departmentPersistentData.m_departmentValidity.m_inpatientDoctorsNight) + "/" + department.m_departmentPersistentData.m_departmentType.Entry.MinHospitalizationDoctorNight,
                Hospital.Instance.m_activeDepartment.GetEntity().GetDepartmentType().IconID + 6,
                (department.m_departmentPersistentData.m_departmentValidity.m_inpatientDoctorsNight >= department.m_departmentPersistentData.m_departmentType.Entry.MinHospitalizationDoctorNight) 
                    ? UISettings.Instance.EXAMINATION_COLOR_SUCCESSFUL : UISettings.Instance.SYMPTOM_COLOR_HAZARD_LOW);
        }
        if (m_staffHospitalizationSegmentDoctorsNight.GetComponentInChildren<HoverTooltipDelay>().ShouldShowToolTip()) {
            ShowDoctorTooltip(department);
        }

        // For example, 1 night nurse against MinHospitalizationNursesNight of 2 reads 1/2 in the
        // hazard colour.
        m_staffHospitalizationSegmentNursesNight.GetComponent<SegmentItemIconTextTextIconController>().UpdateData(
                StringTable.GetInstance().GetLocalizedText("NURSES"),
                (department.m_departmentPersistentData.m_departmentValidity.m_inpatientNursesNight) + "/" + department.m_departmentPersistentData.m_departmentType.Entry.MinHospitalizationNursesNight,
                IconManager.ICON_NURSE_MANAGEMENT,
                (department.m_departmentPersistentData.m_departmentValidity.m_inpatientNursesNight >= department.m_departmentPersistentData.m_departmentType.Entry.MinHospitalizationNursesNight) 
                    ? UISettings.Instance.EXAMINATION_COLOR_SUCCESSFUL : UISettings.Instance.SYMPTOM_COLOR_HAZARD_LOW);
        if (m_staffHospitalizationSegmentNursesNight.GetComponentInChildren<HoverTooltipDelay>().ShouldShowToolTip()) {
            ShowHospitalizationNurseTooltip(department);
        }


        // Only the rows that this method owns are hidden here. Janitor visibility for these types
        // is set by the day method.
        if(department.m_departmentPersistentData.m_departmentType.Entry == emergencyDepartment || department.m_departmentPersistentData.m_departmentType.Entry == ICUDepartment) {
            m_staffHospitalizationSegmentCardioTechNight.SetActive(false);
            m_staffHospitalizationSegmentUSGTechNight.SetActive(false);
            m_staffHospitalizationSegmentSurgeonsNight.SetActive(false);
            m_staffHospitalizationSegmentAnesthesiologistsNight.SetActive(false);
            m_staffHospitalizationSegmentSurgeryNursesNight.SetActive(false);

            // The night janitor data is written for both emergency and ICU, but the row is visible
            // only in ICU, because the day method hides it for emergency.
            m_staffHospitalizationSegmentJanitorNight.GetComponent<SegmentItemIconTextTextIconController>().UpdateData(
                        StringTable.GetInstance().GetLocalizedText("JANITORS"),
                        (department.m_departmentPersistentData.m_departmentValidity.m_janitorNight).ToString(),
                        IconManager.ICON_JANITOR_MANAGEMENT,
                        UISettings.Instance.EXAMINATION_COLOR_SUCCESSFUL);
            if (m_staffHospitalizationSegmentJanitorNight.GetComponentInChildren<HoverTooltipDelay>().ShouldShowToolTip()) {
                ShowJanitorsTooltip();
            }
        }
        else {
            // Janitor rows for non-emergency, non-ICU types are hidden by the day method, so they
            // are not touched here.
            m_staffHospitalizationSegmentSurgeonsNight.SetActive(true);
            m_staffHospitalizationSegmentAnesthesiologistsNight.SetActive(true);
            m_staffHospitalizationSegmentSurgeryNursesNight.SetActive(true);

            // Uses the same column-two placement as the day rows, without a stretcher slot. Cardio
            // keeps its row 1 position, and USG takes row 2 after cardio or row 1 without it.
            int offset = 1;
            if (department.m_departmentPersistentData.m_departmentType.Entry.RecommendedCardiologist) {
                m_staffHospitalizationSegmentCardioTechNight.SetActive(true);
                offset ++;
            }
            else {
                m_staffHospitalizationSegmentCardioTechNight.SetActive(false);
                m_staffHospitalizationSegmentUSGTechNight.GetComponent<RectTransform>().anchoredPosition = new Vector3(COLUMN2, MARGIN_TOP - (offset) * SPACING, 0);
            }
            if (department.m_departmentPersistentData.m_departmentType.Entry.RecommendedUSGTechnlogist || department.m_departmentPersistentData.m_departmentType.Entry.RecommendedNeurologist) {
                m_staffHospitalizationSegmentUSGTechNight.SetActive(true);
                m_staffHospitalizationSegmentUSGTechNight.GetComponent<RectTransform>().anchoredPosition = new Vector3(COLUMN2, MARGIN_TOP - (offset) * SPACING, 0);
            }
            else
            {
                m_staffHospitalizationSegmentUSGTechNight.SetActive(false);
            }

            m_staffHospitalizationSegmentCardioTechNight.GetComponent<SegmentItemIconTextTextIconController>().UpdateData(
                StringTable.GetInstance().GetLocalizedText("LAB_TECH_CARDIO"),
                (department.m_departmentPersistentData.m_departmentValidity.m_cardioTechnologistCountNight).ToString(),
                IconManager.ICON_CARDIOLOGIST_MANAGEMENT,
                UISettings.Instance.EXAMINATION_COLOR_SUCCESSFUL);
            if (m_staffHospitalizationSegmentCardioTechNight.GetComponentInChildren<HoverTooltipDelay>().ShouldShowToolTip()) {
                ShowCardiologistTooltip(department);
            }

            // As on the day row, neurology switches the label, icon and count to neurology
            // technicians.
            if (department.m_departmentPersistentData.m_departmentType.Entry != Database.Instance.GetEntry<GameDBDepartment>("DPT_NEUROLOGY"))
                m_staffHospitalizationSegmentUSGTechNight.GetComponent<SegmentItemIconTextTextIconController>().UpdateData(
                    StringTable.GetInstance().GetLocalizedText("LAB_TECH_USG"),
                    (department.m_departmentPersistentData.m_departmentValidity.m_usgTechnologistCountNight).ToString(),
                    IconManager.ICON_USG_TECHNOLOGIST_MANAGEMENT,
                    UISettings.Instance.EXAMINATION_COLOR_SUCCESSFUL);
            else
                m_staffHospitalizationSegmentUSGTechNight.GetComponent<SegmentItemIconTextTextIconController>().UpdateData(
                    StringTable.GetInstance().GetLocalizedText("LAB_TECHNOLOGIST_NEURO"),
                    (department.m_departmentPersistentData.m_departmentValidity.m_neuroTechnologistCountNight).ToString(),
                    IconManager.ICON_NEUROLOG_MANAGEMENT,
                    UISettings.Instance.EXAMINATION_COLOR_SUCCESSFUL);
            if (m_staffHospitalizationSegmentUSGTechNight.GetComponentInChildren<HoverTooltipDelay>().ShouldShowToolTip()) {
                ShowSpecialTechnologistTooltip(department);
            }

            // A fixed "/0" is shown instead of a minimum from the type entry, and the colour is
            // always the success colour.
            m_staffHospitalizationSegmentSurgeonsNight.GetComponent<SegmentItemIconTextTextIconController>().UpdateData(
                StringTable.GetInstance().GetLocalizedText("SURGEONS"),
                (department.m_departmentPersistentData.m_departmentValidity.m_surgeonsNight) + "/0",
                IconManager.ICON_SURGEON_MANAGEMENT,
                UISettings.Instance.EXAMINATION_COLOR_SUCCESSFUL);
            if (m_staffHospitalizationSegmentSurgeonsNight.GetComponentInChildren<HoverTooltipDelay>().ShouldShowToolTip()) {
                ShowHospitalizationSurgeonTooltip(department);
            }

            m_staffHospitalizationSegmentAnesthesiologistsNight.GetComponent<SegmentItemIconTextTextIconController>().UpdateData(
                StringTable.GetInstance().GetLocalizedText("ANESTHESIOLOGISTS"),
                (department.m_departmentPersistentData.m_departmentValidity.m_anesthesiologistsNight) + "/0",
                IconManager.ICON_ANESTEZIOLOGIST_MANAGEMENT,
                UISettings.Instance.EXAMINATION_COLOR_SUCCESSFUL);
            if (m_staffHospitalizationSegmentAnesthesiologistsNight.GetComponentInChildren<HoverTooltipDelay>().ShouldShowToolTip()) {
                ShowHospitalizationAnesthesiologistTooltip(department);
            }

            m_staffHospitalizationSegmentSurgeryNursesNight.GetComponent<SegmentItemIconTextTextIconController>().UpdateData(
                StringTable.GetInstance().GetLocalizedText("SURGERY_NURSES"),
                (department.m_departmentPersistentData.m_departmentValidity.m_surgeryNursesNight) + "/0",
                IconManager.ICON_SURGERY_NURSE_MANAGEMENT,
                UISettings.Instance.EXAMINATION_COLOR_SUCCESSFUL);

            if (m_staffHospitalizationSegmentSurgeryNursesNight.GetComponentInChildren<HoverTooltipDelay>().ShouldShowToolTip()) {
                ShowHospitalizationSurgeryNurseTooltip(department);
            }
        }
    }

    /// <summary>
    /// Static check that takes any department. A department with no doctors, nurses or lab
    /// specialists is never reported broken. Otherwise it is broken when, outside ICU, having
    /// clinic rooms disagrees with having clinic staff, or when hospitalization is only partly set
    /// up. It does not touch any UI field.
    /// </summary>
    public static bool IsDepartmentBroken(Department department) {
        if (department.m_departmentPersistentData.m_doctors.Count == 0 && department.m_departmentPersistentData.m_nurses.Count == 0 && department.m_departmentPersistentData.m_labSpecialists.Count == 0)
            return false;
        GameDBDepartment ICUDepartment = Database.Instance.GetEntry<GameDBDepartment>("DPT_ICU");

        if (department.m_departmentPersistentData.m_departmentType.Entry != ICUDepartment) {
            // Uses the same staff rule as UpdateValidity: any outpatient doctor or specialist, or
            // day technologists for types without diagnoses. Rooms without staff and staff without
            // rooms are both broken.
            bool staff = department.m_departmentPersistentData.m_departmentValidity.m_outpatientDoctors > 0 
                         || department.m_departmentPersistentData.m_departmentValidity.m_outpatientSpecialists > 0
                         || (department.m_departmentPersistentData.m_departmentType.Entry.NoDiagnoses && department.m_departmentPersistentData.m_departmentValidity.m_technologistCountDay > 0);
            if (department.m_departmentPersistentData.m_departmentValidity.m_outpatientRooms != staff) {
                return true;
            }
        }

        // Counts how many of inpatient rooms, day hospitalization staff and night staff are
        // present. For example, rooms and day staff without night staff give 2 and return true,
        // while 0 or 3 return false.
        int hospitalization = 0;
        if (department.m_departmentPersistentData.m_departmentValidity.m_inpatientRooms)
            hospitalization++;
        if (department.HasHospitalizationStaff())
            hospitalization++;
        if (department.m_departmentPersistentData.m_departmentValidity.m_inpatientStaffNight)
            hospitalization++;
        
        if (hospitalization == 1 || hospitalization == 2)
            return true;
        return false;
    }

    /// <summary>
    /// Sets the check or warning icon for each validity row and writes the matching tooltip when
    /// that icon is hovered. The clinic staff rule counts outpatient doctors, specialists, or day
    /// technologists for types without diagnoses. The overall department and hospitalization icons
    /// use the department's own HasWorkingClinic and HasWorkingHospitalization results.
    /// </summary>
    void UpdateValidity(Department department) {
        GameDBDepartment emergencyDepartment = Database.Instance.GetEntry<GameDBDepartment>("DPT_EMERGENCY");
        GameDBDepartment ICUDepartment = Database.Instance.GetEntry<GameDBDepartment>("DPT_ICU");

        // Validity clinic
        m_validityIconClinicRooms.GetComponent<IconController>().SetIcon((department.m_departmentPersistentData.m_departmentValidity.m_outpatientRooms)? IconManager.ICON_CHECKED : IconManager.ICON_WARNING_RED);
        // Tooltip text is written only while the icon's delay says the tooltip should show, so the
        // shared tooltip holds the text of whichever element is hovered.
        if (m_validityIconClinicRooms.GetComponent<HoverTooltipDelay>().ShouldShowToolTip()) {
            if (department.m_departmentPersistentData.m_departmentValidity.m_outpatientRooms)
                TooltipManager.Instance.GetTooltipComponent<TooltipText>().SetText("TOOLTIP_MANAGEMENT_OK");
            else
                TooltipManager.Instance.GetTooltipComponent<TooltipText>().SetText("TOOLTIP_MANAGEMENT_MISSING_ROOMS");
        }
        // For types without diagnoses, day technologists also count as clinic staff.
        bool staff = department.m_departmentPersistentData.m_departmentValidity.m_outpatientDoctors > 0 
                     || department.m_departmentPersistentData.m_departmentValidity.m_outpatientSpecialists > 0 
                     || (department.m_departmentPersistentData.m_departmentType.Entry.NoDiagnoses && department.m_departmentPersistentData.m_departmentValidity.m_technologistCountDay > 0);
        // For example, a type without diagnoses that has 0 doctors and 0 specialists but 1 day
        // technologist still gets the check icon.
        m_validityIconClinicStaff.GetComponent<IconController>().SetIcon(staff ? IconManager.ICON_CHECKED : IconManager.ICON_WARNING_RED);
        if (m_validityIconClinicStaff.GetComponent<HoverTooltipDelay>().ShouldShowToolTip()) {
            if (staff)
                TooltipManager.Instance.GetTooltipComponent<TooltipText>().SetText("TOOLTIP_MANAGEMENT_OK");
            else
                TooltipManager.Instance.GetTooltipComponent<TooltipText>().SetText("TOOLTIP_MANAGEMENT_MISSING_STAFF");
        }

        // Validity hospitalization
        m_validityIconHospitalizationRooms.GetComponent<IconController>().SetIcon((department.m_departmentPersistentData.m_departmentValidity.m_inpatientRooms) ? IconManager.ICON_CHECKED : IconManager.ICON_WARNING_RED);
        if (m_validityIconHospitalizationRooms.GetComponent<HoverTooltipDelay>().ShouldShowToolTip()) {
            if (department.m_departmentPersistentData.m_departmentValidity.m_inpatientRooms)
                TooltipManager.Instance.GetTooltipComponent<TooltipText>().SetText("TOOLTIP_MANAGEMENT_OK");
            else
                TooltipManager.Instance.GetTooltipComponent<TooltipText>().SetText("TOOLTIP_MANAGEMENT_MISSING_ROOMS");
        }
        // The icon uses HasHospitalizationStaff. The tooltip reports OK when day inpatient staff
        // is present and either the type is emergency or ICU or surgery staff is present.
        m_validityIconHospitalizationStaff.GetComponent<IconController>().SetIcon(department.HasHospitalizationStaff() ? IconManager.ICON_CHECKED : IconManager.ICON_WARNING_RED);
        if (m_validityIconHospitalizationStaff.GetComponent<HoverTooltipDelay>().ShouldShowToolTip()) { 
            if (department.m_departmentPersistentData.m_departmentValidity.m_inpatientStaffDay && (department.m_departmentPersistentData.m_departmentType.Entry == emergencyDepartment 
                || department.m_departmentPersistentData.m_departmentType.Entry == ICUDepartment || department.m_departmentPersistentData.m_departmentValidity.m_surgeryStaff))
                TooltipManager.Instance.GetTooltipComponent<TooltipText>().SetText("TOOLTIP_MANAGEMENT_OK");
            else
                TooltipManager.Instance.GetTooltipComponent<TooltipText>().SetText("TOOLTIP_MANAGEMENT_MISSING_STAFF");
        }
        // The night icon and its tooltip both read m_inpatientStaffNight directly.
        m_validityIconHospitalizationStaffNight.GetComponent<IconController>().SetIcon(department.m_departmentPersistentData.m_departmentValidity.m_inpatientStaffNight ? IconManager.ICON_CHECKED : IconManager.ICON_WARNING_RED);
        if (m_validityIconHospitalizationStaffNight.GetComponent<HoverTooltipDelay>().ShouldShowToolTip()) {
            if (department.m_departmentPersistentData.m_departmentValidity.m_inpatientStaffNight)
                TooltipManager.Instance.GetTooltipComponent<TooltipText>().SetText("TOOLTIP_MANAGEMENT_OK");
            else
                TooltipManager.Instance.GetTooltipComponent<TooltipText>().SetText("TOOLTIP_MANAGEMENT_MISSING_STAFF");
        }

        // The two overall results come from the department itself, not from a combination of the
        // per-row values above.
        bool clinic = department.HasWorkingClinic();
        bool hospitalization = department.HasWorkingHospitalization();

        // ICU hides the overall clinic icon. IsDepartmentBroken likewise skips the clinic rule for
        // ICU.
        if (department.m_departmentPersistentData.m_departmentType.Entry == ICUDepartment) { 
            m_validityIconDepartment.SetActive(false);
        }
        else {
            m_validityIconDepartment.SetActive(true);
            m_validityIconDepartment.GetComponent<IconController>().SetIcon(clinic ? IconManager.ICON_CHECKED : IconManager.ICON_WARNING_RED);
        }
        if (m_validityIconDepartment.GetComponent<HoverTooltipDelay>().ShouldShowToolTip()) {
            if (clinic)
                TooltipManager.Instance.GetTooltipComponent<TooltipText>().SetText("TOOLTIP_MANAGEMENT_OK");
            else {
                // Builds the failure text from separate checks: a missing rooms line, then a
                // missing staff line when there are no outpatient doctors or specialists.
                // SetTextDirect receives text that is already localized.
                StringBuilder sb = new StringBuilder();
                if (!department.m_departmentPersistentData.m_departmentValidity.m_outpatientRooms) {
                    sb.Append(StringTable.GetInstance().GetLocalizedText("TOOLTIP_MANAGEMENT_MISSING_ROOMS") + "\n");
                }
                if ((department.m_departmentPersistentData.m_departmentValidity.m_outpatientDoctors <= 0 && department.m_departmentPersistentData.m_departmentValidity.m_outpatientSpecialists <= 0)) {
                    sb.Append(StringTable.GetInstance().GetLocalizedText("TOOLTIP_MANAGEMENT_MISSING_STAFF"));
                }
                TooltipManager.Instance.GetTooltipComponent<TooltipText>().SetTextDirect(sb.ToString(), true);
            }
        }
        m_validityIconHospitalization.GetComponent<IconController>().SetIcon(hospitalization ? IconManager.ICON_CHECKED : IconManager.ICON_WARNING_RED);
        if (m_validityIconHospitalization.GetComponent<HoverTooltipDelay>().ShouldShowToolTip()) {
            if (hospitalization)
                TooltipManager.Instance.GetTooltipComponent<TooltipText>().SetText("TOOLTIP_MANAGEMENT_OK");
            else
            {
                // The hospitalization reasons are missing rooms, then a dash-prefixed missing
                // staff line. The staff line is added when day staff is missing, or when a type
                // other than emergency or ICU lacks surgery staff.
                StringBuilder sb = new StringBuilder();
                if (!department.m_departmentPersistentData.m_departmentValidity.m_inpatientRooms)
                    sb.Append(StringTable.GetInstance().GetLocalizedText("TOOLTIP_MANAGEMENT_MISSING_ROOMS") + "\n");
                if (!department.m_departmentPersistentData.m_departmentValidity.m_inpatientStaffDay || (department.m_departmentPersistentData.m_departmentType.Entry != emergencyDepartment 
                    && department.m_departmentPersistentData.m_departmentType.Entry != ICUDepartment && !department.m_departmentPersistentData.m_departmentValidity.m_surgeryStaff))
                    sb.Append("- " + StringTable.GetInstance().GetLocalizedText("TOOLTIP_MANAGEMENT_MISSING_STAFF"));

                TooltipManager.Instance.GetTooltipComponent<TooltipText>().SetTextDirect(sb.ToString(), true);
            }
        }
    }

    /// <summary>
    /// Switches the chief doctor segment's layout when chief or doctor presence changes, and
    /// re-attaches its click listener after the switch. It then fills the chief's full name,
    /// portrait and level gauge (level out of 5) every frame. Without a chief, it shows the generic
    /// chief doctor tooltip on hover.
    /// </summary>
    public void UpdateEmployees(Department department) {
        bool hasChiefDoctor = department.m_departmentPersistentData.m_chiefDoctor != null;
        bool hasAnyDoctor = department.m_departmentPersistentData.m_doctors.Count > 0;

        // The layout is rebuilt only on a change, so an unchanged staffing state costs no
        // SetLayout call per frame.
        if (m_hasChiefDoctor != hasChiefDoctor || m_hasAnyDoctor != hasAnyDoctor || !m_initialized) {
            // Switch between layouts
            m_chiefDoctorSegmentStatic.GetComponent<SegmentController>().m_itemCount = (hasChiefDoctor) ? 1 : 0;
            // m_itemCount becomes 1 with a chief and 0 without. The segment is marked inactive
            // when the department has no doctors, and SetLayout picks 11x1 or 1x1 to match.
            m_chiefDoctorSegmentStatic.GetComponent<SegmentController>().SetInactive(!hasAnyDoctor);
            m_chiefDoctorSegmentStatic.GetComponent<SegmentController>().SetLayout((hasChiefDoctor) ? SegmentLayoutMode.LAYOUT_11x1 : SegmentLayoutMode.LAYOUT_1x1, 1);
            // Listeners are added again after the layout switch, so the chief doctor item keeps
            // opening the selector.
            AddSeletionListeners();
        }
        // Update chief doctor
        if (hasChiefDoctor) {
            // The portrait texture comes from PortraitManager's slot for the chief's entity, and
            // the gauge shows the employee level against a maximum of 5.
            m_chiefDoctorSegmentStatic.GetComponent<SegmentController>().GetItemComponent<Text>(0).text = department.m_departmentPersistentData.m_chiefDoctor.GetEntity().GetComponent<CharacterPersonalInfoComponent>().m_personalInfo.GetFullName();
            m_chiefDoctorSegmentStatic.GetComponent<SegmentController>().GetItemComponent<RawImage>(0).texture = PortraitManager.Instance.GetSlot(department.m_departmentPersistentData.m_chiefDoctor.GetEntity()).GetTexture();
            m_chiefDoctorSegmentStatic.GetComponent<SegmentController>().GetItemComponent<GaugeIconsController>(0).SetValues(department.m_departmentPersistentData.m_chiefDoctor.GetEntity().GetComponent<EmployeeComponent>().m_state.m_level, 5);
            if (m_chiefDoctorSegmentStatic.GetComponent<SegmentController>().GetItemComponent<HoverTooltipDelay>(0).ShouldShowToolTip()) {
                TooltipManager.Instance.GetTooltipComponent<TooltipStaff>().UpdateData(department.m_departmentPersistentData.m_chiefDoctor.GetEntity());
            }
        } else { 
            // Without a chief, hovering the segment shows a fixed localized hint instead of staff
            // details.
            if (m_chiefDoctorSegmentStatic.GetComponent<SegmentController>().GetItemComponent<HoverTooltipDelay>(0).ShouldShowToolTip()) {
                TooltipManager.Instance.GetTooltipComponent<TooltipText>().SetText("TOOLTIP_DEPARTMENT_CHIEF_DOCTOR");
            }
        }

        // The flags are stored after use, so the next call compares against this frame's state.
        m_hasChiefDoctor = hasChiefDoctor;
        m_hasAnyDoctor = hasAnyDoctor;
        // Hover checking runs only when there are doctors, which matches the segment being marked
        // inactive when there are none.
        if (m_hasAnyDoctor) {
            UIManager.CheckHover(m_chiefDoctorSegmentStatic, 0, SegmentItemInteractivity.INTERACTIVE);
        }
    }

    /// <summary>
    /// Writes the threshold straight into the active department's persistent data, refreshes the
    /// buttons and plays a beep at volume 1. The active department is not null-checked here.
    /// </summary>
    public void SetCertainty(int certainty) {
        Department department = Hospital.Instance.GetActiveDepartment();
        department.m_departmentPersistentData.m_thresholdOfCertainty = certainty;
        UpdateCertaintyUI();
        UISoundManager.sm_instance.PlaySoundEvent("SFX_UI_BEEP", 1.0f);
    }

    /// <summary>
    /// Maps the threshold to three bands: below 33 is low, 33 to 65 is medium, and 66 or more is
    /// high. For example, 50 falls in medium. The selected button gets its own icon and a scale of
    /// 1.3, while the others keep the plain size. The active department must be non-null, which is
    /// why Init checks for one before calling this.
    /// </summary>
    public void UpdateCertaintyUI() {
        Department department = Hospital.Instance.GetActiveDepartment();
        if (department.m_departmentPersistentData.m_thresholdOfCertainty < 33) {
            m_buttonCertaintyLow.GetComponent<IconButtonController>().SetIcon(2481);
            m_buttonCertaintyMedium.GetComponent<IconButtonController>().SetIcon(2482);
            m_buttonCertaintyHigh.GetComponent<IconButtonController>().SetIcon(2484);
            SetButtonSize(1.3f, 1.0f, 1.0f);
            m_textCertainty.GetComponent<Text>().text = StringTable.GetInstance().GetLocalizedText("CERTAINTY_LOW");
        }
        else if (department.m_departmentPersistentData.m_thresholdOfCertainty < 66) {
            m_buttonCertaintyLow.GetComponent<IconButtonController>().SetIcon(2480);
            m_buttonCertaintyMedium.GetComponent<IconButtonController>().SetIcon(2483);
            m_buttonCertaintyHigh.GetComponent<IconButtonController>().SetIcon(2484);
            SetButtonSize(1.0f, 1.3f, 1.0f);
            m_textCertainty.GetComponent<Text>().text = StringTable.GetInstance().GetLocalizedText("CERTAINTY_MEDIUM");
        }
        else {
            m_buttonCertaintyLow.GetComponent<IconButtonController>().SetIcon(2480);
            m_buttonCertaintyMedium.GetComponent<IconButtonController>().SetIcon(2482);
            m_buttonCertaintyHigh.GetComponent<IconButtonController>().SetIcon(2485);
            SetButtonSize(1.0f, 1.0f, 1.3f);
            m_textCertainty.GetComponent<Text>().text = StringTable.GetInstance().GetLocalizedText("CERTAINTY_HIGH");
        }
        // The label text was just replaced, so the font is refreshed through UIManager for the new
        // string.
        UIManager.UpdateFont(m_textCertainty);
    }

    /// <summary>
    /// All listeners are removed before one is added, so repeated calls from Init and
    /// UpdateEmployees leave a single handler. The handler opens the chief doctor selector only
    /// when the active department has at least one doctor.
    /// </summary>
    void AddSeletionListeners() {
        m_chiefDoctorSegmentStatic.GetComponent<SegmentController>().GetItemComponent<Button>(0).onClick.RemoveAllListeners();
        m_chiefDoctorSegmentStatic.GetComponent<SegmentController>().GetItemComponent<Button>(0).onClick.AddListener(() => {
            if (Hospital.Instance.m_activeDepartment.GetEntity().m_departmentPersistentData.m_doctors.Count > 0) { 
                m_selectChiefDoctorPanel.SetActive(true);
            }
        });
    }

    /// <summary>
    /// Passes the selector's index straight to SetChiefDoctor and returns true unconditionally.
    /// </summary>
    public bool OnDoctorSelected( int index) {
        Hospital.Instance.GetActiveDepartment().SetChiefDoctor( index);
        return true;
    }

    /// <summary>
    /// Chooses one of the four requirement arrays, with the matching button list and panel, from
    /// the two flags. If the type has no such array, it returns without adding anything and the
    /// list stays empty. Buttons are placed column by column: 3 rows for clinic, 4 for
    /// hospitalization and 2 for either shared panel. Required rooms come first, and optional ones
    /// continue the same index.
    /// </summary>
    public void CreateRoomButtons(bool clinic, bool shared) {
        GameDBDepartment departmentType = Hospital.Instance.m_activeDepartment.GetEntity().GetDepartmentType();
        GameDBDepartmentRoomRequirement[] requirements;

        if (clinic) { 
            requirements = shared ? departmentType.SharedRoomsClinic : departmentType.RequiredRoomsClinic;
        } else { 
            requirements = shared ? departmentType.SharedRoomsHospitalization : departmentType.RequiredRoomsHospitalization;
        }

        List<GameObject> roomButtons = clinic ? shared ? m_roomButtonsShared : m_roomButtons
                                            : shared ? m_roomButtonsHospitalizationShared : m_roomButtonsHospitalization;

        if (requirements == null) { return; }

        GameObject parent = clinic ? shared ? m_roomPanelClinicShared : m_roomPanelClinic
                                            : shared ? m_roomPanelHospitalizationShared : m_roomPanelHospitalization;
        int index = 0;
        // For example, on the clinic panel with 3 rows, index 4 lands in column 1, row 1.
        int rows = clinic ? shared ? 2 : 3 : shared ? 2 : 4;
        foreach (GameDBDepartmentRoomRequirement requirement in requirements) {
            // The first pass takes requirements with MinCount above zero and the second takes
            // those equal to zero. This order is what UpdateRoomButtons relies on when it indexes
            // the list.
            if (requirement.MinCount > 0) {
                // Each button is keyed by the room entry's DatabaseID string, which also serves as
                // its localization key and its click argument.
                roomButtons.Add(CreateRoomButton(index++, requirement.RoomDatabaseEntryRef.Entry.DatabaseID.ToString(), parent, rows));
            }
        }
        foreach (GameDBDepartmentRoomRequirement requirement in requirements) {
            if (requirement.MinCount == 0) {
                roomButtons.Add(CreateRoomButton(index++, requirement.RoomDatabaseEntryRef.Entry.DatabaseID.ToString(), parent, rows));
            }
        }
    }
    /// <summary>
    /// Walks the requirement array in the same two passes as CreateRoomButtons, so position i
    /// matches the i-th button created. Required rooms get the success colour once the department
    /// has at least one such room with equipment. Optional rooms always use the success colour, and
    /// their icon index moves up by one when InsuranceManager reports the room locked. A hovered
    /// button scales its image to 1.1.
    /// </summary>
    public void UpdateRoomButtons(bool clinic, bool shared) {
        GameDBDepartment departmentType = Hospital.Instance.m_activeDepartment.GetEntity().GetDepartmentType();

        GameDBDepartmentRoomRequirement[] requirements;
        if (clinic) { 
            requirements = shared ? departmentType.SharedRoomsClinic : departmentType.RequiredRoomsClinic;
        } else { 
            requirements = shared ? departmentType.SharedRoomsHospitalization : departmentType.RequiredRoomsHospitalization;
        }

        List<GameObject> roomButtons = clinic ? shared ? m_roomButtonsShared : m_roomButtons
                                              : shared ? m_roomButtonsHospitalizationShared : m_roomButtonsHospitalization;
        
        if (requirements == null) { return; }

        int index = 0;
        foreach (GameDBDepartmentRoomRequirement requirement in requirements) {
            if (requirement.MinCount > 0) {
                // Required rooms are coloured from GetRoomCountWithEquipment. For example, a count
                // of 0 gives the hazard colour and 1 or more the success colour.
                Color color = (Hospital.Instance.m_activeDepartment.GetEntity().GetRoomCountWithEquipment(requirement.RoomDatabaseEntryRef.Entry.DatabaseID.ToString()) > 0)
                                ? UISettings.Instance.EXAMINATION_COLOR_SUCCESSFUL : UISettings.Instance.SYMPTOM_COLOR_HAZARD_LOW;
                UpdateRoomButton(roomButtons[index], requirement.RoomDatabaseEntryRef.Entry.DatabaseID.ToString(), requirement.RoomDatabaseEntryRef.Entry.IconIndex, color);
                HoverTooltipDelay hover = roomButtons[index].GetComponentInChildren<HoverTooltipDelay>();
                // The hover scale is reset to 1 when the mouse leaves, because this runs every
                // frame for every button.
                if (hover.IsMouseOver()) { 
                    roomButtons[index].GetComponentInChildren<Image>().gameObject.transform.localScale = new Vector3(1.1f, 1.1f, 1f);
                }
                else {
                    roomButtons[index].GetComponentInChildren<Image>().gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
                }
                index++;
            }
        }
        foreach (GameDBDepartmentRoomRequirement requirement in requirements) {
            if (requirement.MinCount == 0) {
                // For example, an optional room with icon index 120 shows icon 121 while it is
                // locked.
                bool locked = InsuranceManager.Instance.IsRoomLocked(requirement.RoomDatabaseEntryRef.Entry);
                UpdateRoomButton(roomButtons[index], requirement.RoomDatabaseEntryRef.Entry.DatabaseID.ToString(), requirement.RoomDatabaseEntryRef.Entry.IconIndex + (locked ? 1 : 0), UISettings.Instance.EXAMINATION_COLOR_SUCCESSFUL);
                HoverTooltipDelay hover = roomButtons[index].GetComponentInChildren<HoverTooltipDelay>();
                if (hover.IsMouseOver()) { 
                    roomButtons[index].GetComponentInChildren<Image>().gameObject.transform.localScale = new Vector3(1.1f, 1.1f, 1f);
                }
                else {
                    roomButtons[index].GetComponentInChildren<Image>().gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
                }
                index++;
            }
        }
    }

    /// <summary>
    /// Turns index into column and row. Each column is 115 wide and starts at x 50, and each row is
    /// 26 high and starts at y -18. For example, index 5 with 4 rows gives column 1, row 1, at
    /// (165, -44). The typeID captured in the click lambda is this button's own copy, so each
    /// button reports its own room type.
    /// </summary>
    private GameObject CreateRoomButton(int index, string typeID, GameObject roomPanel, int rows) {
        // Create a game object with the right prefab
        GameObject buttonObject = Instantiate(StreamingAssetManager.GetInstance().m_segmentItemSmallIconTextTextPrefab, new Vector3(0, 0, 0), Quaternion.identity);
        int kolumn = index / rows;
        int row = index % rows;

        buttonObject.transform.SetParent(roomPanel.transform, false);
        buttonObject.GetComponent<RectTransform>().anchoredPosition = new Vector3(50 + kolumn * 115, -18 - row*26, 1000);

        // Set the onclick function
        buttonObject.GetComponentInChildren<Button>().onClick.AddListener(() => { MapEditorUIController.Instance.OnRoomButtonAction(typeID); });
        // UpdateRoomButtons finds this HoverTooltipDelay with GetComponentInChildren to scale a
        // hovered button. BuildingModeButtonController is initialised with the same room type id
        // that the click passes to the map editor.
        buttonObject.GetComponentInChildren<Button>().gameObject.AddComponent<HoverTooltipDelay>();
        buttonObject.GetComponentInChildren<Button>().gameObject.AddComponent<BuildingModeButtonController>().Init(BuildingModeItemType.ROOM, typeID);

        return buttonObject;
    }

    /// <summary>
    /// The count shown is the active department's number of rooms of that type with equipment. The
    /// label is the type id passed through the string table.
    /// </summary>
    private void UpdateRoomButton(GameObject prefabButon, string typeID, int iconIndex, Color color) {
        int count = Hospital.Instance.GetActiveDepartment().GetRoomCountWithEquipment(typeID);
        prefabButon.GetComponentInChildren<SegmentItemIconTextTextIconController>().UpdateData(StringTable.GetInstance().GetLocalizedText(typeID), count.ToString(), iconIndex, color);
    }


    /// <summary>
    /// Base size is 30 units per button. The selected button's 1.3 factor makes it 39 by 39.
    /// </summary>
    private void SetButtonSize(float low, float medium, float high) {
        m_buttonCertaintyLow.GetComponent<RectTransform>().sizeDelta = new Vector2(30f * low, 30f * low);
        m_buttonCertaintyMedium.GetComponent<RectTransform>().sizeDelta = new Vector2(30f * medium, 30f * medium);
        m_buttonCertaintyHigh.GetComponent<RectTransform>().sizeDelta = new Vector2(30f * high, 30f * high);
    }

    /// <summary>
    /// Fills the shared heading, text and icon tooltip. In clinic mode, the department that
    /// MapScriptInterface reports for the emergency type uses the general medicine skill name.
    /// Other clinic departments use the type's first doctor specialization and its custom or
    /// indexed icon. Both clinic texts list only the day clinic minimum. Hospitalization mode lists
    /// the day and night hospitalization minimums.
    /// </summary>
    public void ShowDoctorTooltip(Department department, bool clinic = false) {
        if (clinic) { 
            // This compares the department object with the one found for the emergency type,
            // whereas the row code compares type entries.
            if (department == MapScriptInterface.Instance.GetDepartmentOfType(Database.Instance.GetEntry<GameDBDepartment>("DPT_EMERGENCY"))) {
                TooltipManager.Instance.GetTooltipComponent<TooltipHeadingIconSmallTextController>().UpdateData(StringTable.GetInstance().GetLocalizedText("DOCTOR"), 
                    StringTable.GetInstance().GetLocalizedText("DOCTOR_CLINIC_DESCRIPTION") + " " + StringTable.GetInstance().GetLocalizedText(Database.Instance.GetEntry<GameDBSkill>("SKILL_DOC_QUALIF_GENERAL_MEDICINE").DatabaseID.ToString()) + "\n\n" +
                    StringTable.GetInstance().GetLocalizedText("STAFF_HOSPITALIZATION_REQUIRED") + "\n" + 
                    StringTable.GetInstance().GetLocalizedText("STAFF_HOSPITALIZATION_COUNT_DAY") + department.m_departmentPersistentData.m_departmentType.Entry.MinClinicnDoctorsDay + "\n",
                    IconManager.ICON_DOCTOR_MANAGEMENT - 5, TextAnchor.UpperLeft);
            }
            else {
                Sprite sprite;
                GameDBSkill skill = department.m_departmentPersistentData.m_departmentType.Entry.FirstDoctorSpecialization.Entry;

                // A skill with a custom icon asset uses that asset's XmlID; otherwise its
                // IconIndex is used.
                if (skill.CustomIconAssetRef != null) {
                    sprite = IconManager.Instance.GetIcon(skill.CustomIconAssetRef.XmlID);
                }
                else {
                    sprite = IconManager.Instance.GetIcon(skill.IconIndex);
                }
                TooltipManager.Instance.GetTooltipComponent<TooltipHeadingIconSmallTextController>().UpdateData(StringTable.GetInstance().GetLocalizedText("DOCTOR"),
                    StringTable.GetInstance().GetLocalizedText("DOCTOR_CLINIC_DESCRIPTION") + " " + StringTable.GetInstance().GetLocalizedText(department.m_departmentPersistentData.m_departmentType.Entry.FirstDoctorSpecialization.Entry) + "\n\n" +
                    StringTable.GetInstance().GetLocalizedText("STAFF_HOSPITALIZATION_REQUIRED") + "\n" +
                    StringTable.GetInstance().GetLocalizedText("STAFF_HOSPITALIZATION_COUNT_DAY") + department.m_departmentPersistentData.m_departmentType.Entry.MinClinicnDoctorsDay,
                    sprite, TextAnchor.UpperLeft);
            }
        }

        else {
            Sprite sprite;
            GameDBSkill skill = department.m_departmentPersistentData.m_departmentType.Entry.FirstDoctorSpecialization.Entry;

            if (skill.CustomIconAssetRef != null) {
                sprite = IconManager.Instance.GetIcon(skill.CustomIconAssetRef.XmlID);
            }
            else {
                sprite = IconManager.Instance.GetIcon(skill.IconIndex);
            }

            // Hospitalization mode uses the hospitalization description text and adds the night
            // doctor minimum on its own line.
            TooltipManager.Instance.GetTooltipComponent<TooltipHeadingIconSmallTextController>().UpdateData(StringTable.GetInstance().GetLocalizedText("DOCTOR"),
                StringTable.GetInstance().GetLocalizedText("DOCTOR_HOSPITALIZATION_DESCRIPTION") + " " + StringTable.GetInstance().GetLocalizedText(department.m_departmentPersistentData.m_departmentType.Entry.FirstDoctorSpecialization.Entry) + "\n\n" +
                StringTable.GetInstance().GetLocalizedText("STAFF_HOSPITALIZATION_REQUIRED") + "\n" +
                StringTable.GetInstance().GetLocalizedText("STAFF_HOSPITALIZATION_COUNT_DAY") + department.m_departmentPersistentData.m_departmentType.Entry.MinHospitalizationDoctorsDay + "\n" + 
                StringTable.GetInstance().GetLocalizedText("STAFF_HOSPITALIZATION_COUNT_NIGHT") + department.m_departmentPersistentData.m_departmentType.Entry.MinHospitalizationDoctorNight,
                sprite, TextAnchor.UpperLeft);
        }
    }
    /// <summary>
    /// The heading icon comes from the first doctor specialization, while the text names the
    /// surgery specialization and the day surgeon minimum.
    /// </summary>
    public void ShowHospitalizationSurgeonTooltip(Department department) {
        Sprite sprite;
        GameDBSkill skill = department.m_departmentPersistentData.m_departmentType.Entry.FirstDoctorSpecialization.Entry;

        if (skill.CustomIconAssetRef != null) {
            sprite = IconManager.Instance.GetIcon(skill.CustomIconAssetRef.XmlID);
        }
        else {
            sprite = IconManager.Instance.GetIcon(skill.IconIndex);
        }
        TooltipManager.Instance.GetTooltipComponent<TooltipHeadingIconSmallTextController>().UpdateData(StringTable.GetInstance().GetLocalizedText("SURGEON"),
       StringTable.GetInstance().GetLocalizedText("SURGEON_DESCRIPTION") + " " + StringTable.GetInstance().GetLocalizedText(department.m_departmentPersistentData.m_departmentType.Entry.SurgerySpecialization.Entry) + "\n\n" +
       StringTable.GetInstance().GetLocalizedText("STAFF_HOSPITALIZATION_REQUIRED") + "\n" +
       StringTable.GetInstance().GetLocalizedText("STAFF_HOSPITALIZATION_COUNT_DAY") + department.m_departmentPersistentData.m_departmentType.Entry.MinSurgeonsDay,
       sprite, TextAnchor.UpperLeft);
    }
    public void ShowHospitalizationAnesthesiologistTooltip(Department department) {
        // The anesthesiology skill name and MinAnestezilogistDay fill the text, and the icon index
        // is ICON_ANESTEZIOLOGIST_MANAGEMENT - 5.
        TooltipManager.Instance.GetTooltipComponent<TooltipHeadingIconSmallTextController>().UpdateData(StringTable.GetInstance().GetLocalizedText("ANESTHESIOLOGIST"), 
                StringTable.GetInstance().GetLocalizedText("ANESTHESIOLOGIST_DESCRIPTION") + " " + StringTable.GetInstance().GetLocalizedText(Database.Instance.GetEntry<GameDBSkill>("SKILL_DOC_SPEC_ANESTHESIOLOGY").DatabaseID.ToString()) + "\n\n" +
                StringTable.GetInstance().GetLocalizedText("STAFF_HOSPITALIZATION_REQUIRED") + "\n" +
                StringTable.GetInstance().GetLocalizedText("STAFF_HOSPITALIZATION_COUNT_DAY") + department.m_departmentPersistentData.m_departmentType.Entry.MinAnestezilogistDay,
                IconManager.ICON_ANESTEZIOLOGIST_MANAGEMENT - 5, TextAnchor.UpperLeft);
    }
    public void ShowHospitalizationNurseTooltip(Department department) {
        // Lists both the day and the night nurse minimums, since the day and night nurse rows
        // share this tooltip.
        TooltipManager.Instance.GetTooltipComponent<TooltipHeadingIconSmallTextController>().UpdateData(StringTable.GetInstance().GetLocalizedText("NURSE"), 
            StringTable.GetInstance().GetLocalizedText("NURSE_DESCRIPTION") + " " + StringTable.GetInstance().GetLocalizedText(Database.Instance.GetEntry<GameDBSkill>("SKILL_NURSE_QUALIF_PATIENT_CARE").DatabaseID.ToString()) + "\n\n" +
            StringTable.GetInstance().GetLocalizedText("STAFF_HOSPITALIZATION_REQUIRED") + "\n" +
            StringTable.GetInstance().GetLocalizedText("STAFF_HOSPITALIZATION_COUNT_DAY") + department.m_departmentPersistentData.m_departmentType.Entry.MinHospitalizationNursesDay + "\n" +
            StringTable.GetInstance().GetLocalizedText("STAFF_HOSPITALIZATION_COUNT_NIGHT") + department.m_departmentPersistentData.m_departmentType.Entry.MinHospitalizationNursesNight,
            IconManager.ICON_NURSE_MANAGEMENT - 5, TextAnchor.UpperLeft);
    }
    public void ShowHospitalizationSurgeryNurseTooltip(Department department) {
        // Only the day surgery nurse minimum is listed, matching the fixed "/0" on the night row.
        TooltipManager.Instance.GetTooltipComponent<TooltipHeadingIconSmallTextController>().UpdateData(StringTable.GetInstance().GetLocalizedText("SURGERY_NURSE"),
            StringTable.GetInstance().GetLocalizedText("SURGERY_NURSE_DESCRIPTION") + " " + StringTable.GetInstance().GetLocalizedText(Database.Instance.GetEntry<GameDBSkill>("SKILL_NURSE_SPEC_MEDICAL_SURGERY").DatabaseID.ToString()) + "\n\n" +
            StringTable.GetInstance().GetLocalizedText("STAFF_HOSPITALIZATION_REQUIRED") + "\n" +
            StringTable.GetInstance().GetLocalizedText("STAFF_HOSPITALIZATION_COUNT_DAY") + department.m_departmentPersistentData.m_departmentType.Entry.MinSurgeryNurseDay,
            IconManager.ICON_SURGERY_NURSE_MANAGEMENT - 5, TextAnchor.UpperLeft);
    }
    public void ShowReceptionistTooltip() {
        // Receptionists have no minimum, so only the description and the skill name are shown.
        TooltipManager.Instance.GetTooltipComponent<TooltipHeadingIconSmallTextController>().UpdateData(StringTable.GetInstance().GetLocalizedText("RECEPTIONIST"),
            StringTable.GetInstance().GetLocalizedText("RECEPTIONIST_DESCRIPTION") + " " + StringTable.GetInstance().GetLocalizedText(Database.Instance.GetEntry<GameDBSkill>("SKILL_NURSE_SPEC_RECEPTIONIST").DatabaseID.ToString()),
            IconManager.ICON_RECEPTIONOIST_MANAGEMENT - 5, TextAnchor.UpperLeft);
    }
    /// <summary>
    /// Defaults to the technologist icon and the science education qualification when the type has
    /// no lab qualification. Otherwise it uses the qualification's custom or indexed icon and its
    /// localized name. Radiology adds the day clinic technologist minimum, while other types show
    /// only the description line.
    /// </summary>
    public void ShowClinicTechnologistTooltip(Department department) {
        Sprite sprite = IconManager.Instance.GetIcon(IconManager.ICON_TECHNOLOGIST_MANAGEMENT - 5);
        if (department.m_departmentPersistentData.m_departmentType.Entry.LabQualification != null) {
            if (department.m_departmentPersistentData.m_departmentType.Entry.LabQualification.Entry.CustomIconAssetRef != null) {
                sprite = IconManager.Instance.GetIcon(department.m_departmentPersistentData.m_departmentType.Entry.LabQualification.Entry.CustomIconAssetRef.XmlID);
            }
            else {
                sprite = IconManager.Instance.GetIcon(department.m_departmentPersistentData.m_departmentType.Entry.LabQualification.Entry.IconIndex);
            }
        }

        string qualification = department.m_departmentPersistentData.m_departmentType.Entry.LabQualification == null ? StringTable.GetInstance().GetLocalizedText(Database.Instance.GetEntry<GameDBSkill>("SKILL_LAB_SPECIALIST_QUALIF_SCIENCE_EDUCATION").DatabaseID.ToString())
                                                                                                                : StringTable.GetInstance().GetLocalizedText(department.m_departmentPersistentData.m_departmentType.Entry.LabQualification.Entry);
        GameDBDepartment radiologyDepartmentType = Database.Instance.GetEntry<GameDBDepartment>("DPT_RADIOLOGY");
        if (department.m_departmentPersistentData.m_departmentType.Entry == radiologyDepartmentType) {
            TooltipManager.Instance.GetTooltipComponent<TooltipHeadingIconSmallTextController>().UpdateData(StringTable.GetInstance().GetLocalizedText("LAB_TECHNOLOGIST_RADIOLOGIST"),
                        StringTable.GetInstance().GetLocalizedText("LAB_TECHNOLOGIST_DESCRIPTION") + " " + qualification + "\n\n" + 
                        StringTable.GetInstance().GetLocalizedText("STAFF_HOSPITALIZATION_REQUIRED") + "\n" +
                        StringTable.GetInstance().GetLocalizedText("STAFF_HOSPITALIZATION_COUNT_DAY") + department.m_departmentPersistentData.m_departmentType.Entry.MinClinicnTechnologistDay,
                        sprite, TextAnchor.UpperLeft);
        } else {
            TooltipManager.Instance.GetTooltipComponent<TooltipHeadingIconSmallTextController>().UpdateData(StringTable.GetInstance().GetLocalizedText("LAB_TECHNOLOGIST"),
            StringTable.GetInstance().GetLocalizedText("LAB_TECHNOLOGIST_DESCRIPTION") + " " + qualification, sprite, TextAnchor.UpperLeft);
        }       
    }
    public void ShowCardiologistTooltip(Department department) {
        // The cardiology skill name fills the text; the department argument is not read.
        TooltipManager.Instance.GetTooltipComponent<TooltipHeadingIconSmallTextController>().UpdateData(StringTable.GetInstance().GetLocalizedText("LAB_TECHNOLOGIST_CARDIO"),
            StringTable.GetInstance().GetLocalizedText("LAB_TECHNOLOGIST_CARDIO_DESCRIPTION") + " " + StringTable.GetInstance().GetLocalizedText(Database.Instance.GetEntry<GameDBSkill>("SKILL_LAB_SPECIALIST_SPEC_CARDIOLOGY").DatabaseID.ToString()),
            IconManager.ICON_CARDIOLOGIST_MANAGEMENT - 5, TextAnchor.UpperLeft);
    }
    public void ShowSpecialTechnologistTooltip(Department department) {
        // Neurology gets the neurology technician heading, icon and skill. Every other type gets
        // the USG technician tooltip, matching how the row was labelled.
        if (department.m_departmentPersistentData.m_departmentType.Entry != Database.Instance.GetEntry<GameDBDepartment>("DPT_NEUROLOGY"))
            TooltipManager.Instance.GetTooltipComponent<TooltipHeadingIconSmallTextController>().UpdateData(StringTable.GetInstance().GetLocalizedText("LAB_TECHNOLOGIST_USG"),
                StringTable.GetInstance().GetLocalizedText("LAB_TECHNOLOGIST_USG_DESCRIPTION") + " " + StringTable.GetInstance().GetLocalizedText(Database.Instance.GetEntry<GameDBSkill>("SKILL_LAB_SPECIALIST_SPEC_USG").DatabaseID.ToString()),
                IconManager.ICON_USG_TECHNOLOGIST_MANAGEMENT - 5, TextAnchor.UpperLeft);
        else
            TooltipManager.Instance.GetTooltipComponent<TooltipHeadingIconSmallTextController>().UpdateData(StringTable.GetInstance().GetLocalizedText("LAB_TECHNOLOGIST_NEURO"),
                StringTable.GetInstance().GetLocalizedText("LAB_TECHNOLOGIST_DESCRIPTION") + " " + StringTable.GetInstance().GetLocalizedText(Database.Instance.GetEntry<GameDBSkill>("SKILL_LAB_SPECIALIST_SPEC_NEUROLOGY").DatabaseID.ToString()),
                IconManager.ICON_NEUROLOG_MANAGEMENT - 5, TextAnchor.UpperLeft);
    }
    public void ShowJanitorsTooltip() {
        // The janitor tooltip has no minimum or skill line, only the heading and the description.
        TooltipManager.Instance.GetTooltipComponent<TooltipHeadingIconSmallTextController>().UpdateData(StringTable.GetInstance().GetLocalizedText("JANITOR"), 
            StringTable.GetInstance().GetLocalizedText("JANITOR_DESCRIPTION"), IconManager.ICON_JANITOR_MANAGEMENT - 5, TextAnchor.UpperLeft);
    }

    void ShowStretchersTooltip(Department department) {
        // The MinStretchers value is appended directly after the localized required label, with no
        // newline in between.
        TooltipManager.Instance.GetTooltipComponent<TooltipHeadingIconSmallTextController>().UpdateData(StringTable.GetInstance().GetLocalizedText("STRETCHERS"),
                    StringTable.GetInstance().GetLocalizedText("STRETCHERS_DESCRIPTION") + " " +
                    "\n\n" + StringTable.GetInstance().GetLocalizedText("STAFF_HOSPITALIZATION_REQUIRED") + department.m_departmentPersistentData.m_departmentType.Entry.MinStretchers,
                        214, TextAnchor.UpperLeft);

    }
}
