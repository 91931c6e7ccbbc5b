/*
 * Drives a Unity UI table that lists the staff of one hospital department, filtered by role. Awake
 * localizes the heading, then SetStandlone adds and initializes a TableController if none exists,
 * registers this component as its selection listener and applies the stored filter. The filter
 * buttons call SwitchFilter, which sets the heading and calls Update; Unity also calls Update each
 * frame. Update counts matching employees, resizes the row pool and calls FillData, which writes
 * each visible row through FillCharacterRow. OnRowSelected maps a clicked data index back to an
 * employee, so the three walks over the staff lists must keep the same order: doctors, nurses, lab
 * specialists, civilian employees.
 */
using System;
using GLib;
using Lopital;
using UnityEngine;
using UnityEngine.UI;

/**
 * Table for employees.
 */
public class EmployeesTable : MonoBehaviour, TableSelectionListener {

	/** Buttons for switching displayed characters. */
	public GameObject m_buttonDoctors;
	/// <summary>
	/// Each filter button below gets a click delegate in Awake that passes its own
	/// DisplayedCharacterType to SwitchFilter.
	/// </summary>
	public GameObject m_buttonNurses;
	public GameObject m_buttonLabSpecialists;
    public GameObject m_buttonJanitors;
    public GameObject m_buttonAllEmployees;

	/** Used to show extended info of character when selected. */
	public GameObject m_characterPanelController;

    //type of characters to be displayed
    private DisplayedCharacterType m_characterType = DisplayedCharacterType.ALL_EMPLOYEES;

    /** The department which displayed room has been selected for all characters. */
    public Lopital.Department m_currentDepartment = null;

    /** Backgrounds for character display buttons */
    public GameObject[] m_buttonBackgrounds;

    // Initialize component
	void Awake () {

        // Sets the heading before SetStandlone runs, and SwitchFilter then overwrites it with the
        // heading for the current filter.
        gameObject.GetComponentInChildren<Text>().text = StringTable.GetInstance().GetLocalizedText("TABLE_EMPLOYEES_HEADING_ALL");
        //so a table would work even if its initialized outside of the table window (so without the table controller having ever been initialized)
        SetStandlone();

		// Prepare buttons:
		m_buttonDoctors
			.GetComponent<IconButtonController>()
			.SetOnClickedDelegate(() => {
                // Each button delegate only changes the filter; SwitchFilter then rebuilds the
                // rows right away instead of waiting for the next frame.
                SwitchFilter(DisplayedCharacterType.DOCTOR);
			});

		m_buttonNurses
			.GetComponent<IconButtonController>()
			.SetOnClickedDelegate(() => {
                SwitchFilter(DisplayedCharacterType.NURSE);
			});

		m_buttonLabSpecialists
			.GetComponent<IconButtonController>()
			.SetOnClickedDelegate(() => {
                SwitchFilter(DisplayedCharacterType.LAB_SPECIALIST);
			});

        m_buttonJanitors
            .GetComponent<IconButtonController>()
            .SetOnClickedDelegate(() => {
                SwitchFilter(DisplayedCharacterType.JANITOR);
            });

        m_buttonAllEmployees
			.GetComponent<IconButtonController>()
			.SetOnClickedDelegate(() => {
                SwitchFilter(DisplayedCharacterType.ALL_EMPLOYEES);
			});
	}

    //sets a standalone table as a displayer for an emplyee list
    public void SetStandlone()
    {
        // This must run before the next line, because the listener is set on the TableController
        // that AddTableController may have just created.
        AddTableController();
        // Registering this component as listener is what makes SwitchFilter show role headings and
        // lets SelectCharacter open the character panel; if another component later takes the
        // listener role, both fall back.
        gameObject.GetComponent<TableController>().SetTableSelectionListener(this);
        // Clearing the department makes Update, FillData and OnRowSelected fall back to the
        // hospital's active department.
        m_currentDepartment = null;

        //hospital department specific filters that are no longer valid
        if (m_characterType == DisplayedCharacterType.DOCTOR_CLINIC || m_characterType == DisplayedCharacterType.DOCTOR_HOSPITALIZATION)
        {
            m_characterType = DisplayedCharacterType.ALL_EMPLOYEES;
        }

        // Reapplies the kept or reset filter so the heading and rows match it at once.
        SwitchFilter(m_characterType);
    }

    /**
     * Adds table controller for this table.
     */
    private void AddTableController()
    {
        // The controller is created and initialized only once, so calling SetStandlone again keeps
        // the existing rows and column setup.
        TableController controller = gameObject.GetComponent<TableController>();

        if (controller == null)
        {
            gameObject.AddComponent<TableController>();
            // The header, width and item-type arrays each hold 12 entries and must stay aligned
            // with column indices 0 to 11 used in FillCharacterRow; for example, index 3 is a
            // LEVEL_DOCTOR item, which is why FillCharacterRow looks up a GaugeIconsController in
            // that column.
            gameObject.GetComponent<TableController>().Init(
                Hospital.Instance.m_departments.Count,
                new string [] {
                    "TABLE_DOCTORS_DOCTOR", "TABLE_DOCTORS_DEPARTMENT", "TABLE_DOCTORS_OCCUPATION", "TABLE_DOCTORS_LEVEL",
                    "TABLE_DOCTORS_SPEC1", "TABLE_DOCTORS_SPEC2", "TABLE_DOCTORS_SHIFT", "TABLE_DOCTORS_SUPERVISOR", "TABLE_DOCTORS_GENDER",
                    "TABLE_DOCTORS_SALARY", "TABLE_DOCTORS_EMPLOYED", "TABLE_DOCTORS_SATISFACTION"
                },
                new int[] {120, 90, 90, 90, 90, 80, 95, 70, 70, 70, 70, 90},
                new TableItemType[]
                {TableItemType.BUTTON_PORTRAIT, TableItemType.ICON_TEXT_SMALL, TableItemType.TEXT, TableItemType.LEVEL_DOCTOR, TableItemType.ICON_TEXT_SMALL,
                TableItemType.ICON_TEXT_SMALL, TableItemType.ICON, TableItemType.ICON_TEXT_SMALL, TableItemType.TEXT, TableItemType.TEXT, TableItemType.TEXT, TableItemType.STARS},
                15);
        }
    }

    /** Switches filter for displayed characters. */
    public void SwitchFilter(DisplayedCharacterType filter)
    {

        // The filter is stored before any other step, so Update reads the new value even when the
        // heading step below throws.
        m_characterType = filter;

        // When another component is the table's listener, the heading shows a prompt to select an
        // employee and not the role name.
        if (!(GetComponent<TableController>().GetTableSelectionListener() is EmployeesTable))
        {
            gameObject.GetComponentInChildren<Text>().text = StringTable.GetInstance().GetLocalizedText("TABLE_EMPLOYEES_SELECT");
        }
        else
        {
            // Only the six values listed below have a heading. While this table is its own
            // listener, any other value, such as the clinic and hospitalization doctor filters,
            // reaches the default case and throws before Update runs.
            switch (filter)
            {
                case DisplayedCharacterType.DOCTOR:
                    gameObject.GetComponentInChildren<Text>().text = StringTable.GetInstance().GetLocalizedText("TABLE_EMPLOYEES_HEADING_DOCTORS");
                    break;

                case DisplayedCharacterType.NURSE:
                    gameObject.GetComponentInChildren<Text>().text = StringTable.GetInstance().GetLocalizedText("TABLE_EMPLOYEES_HEADING_NURSES");
                    break;

                case DisplayedCharacterType.LAB_SPECIALIST:
                    gameObject.GetComponentInChildren<Text>().text = StringTable.GetInstance().GetLocalizedText("TABLE_EMPLOYEES_HEADING_LAB");
                    break;

                case DisplayedCharacterType.JANITOR:
                    gameObject.GetComponentInChildren<Text>().text = StringTable.GetInstance().GetLocalizedText("TABLE_EMPLOYEES_HEADING_JANITORS");
                    break;

                case DisplayedCharacterType.ALL_EMPLOYEES:
                    gameObject.GetComponentInChildren<Text>().text = StringTable.GetInstance().GetLocalizedText("TABLE_EMPLOYEES_HEADING_ALL");
                    break;

                case DisplayedCharacterType.DOCTORS_NURSES:
                    gameObject.GetComponentInChildren<Text>().text = StringTable.GetInstance().GetLocalizedText("TABLE_EMPLOYEES_HEADING_DOCTORS_NURSES");
                    break;

                default:
                    throw new ArgumentOutOfRangeException("filter", filter, null);
            }
        }

        // Calling Update directly refreshes the rows without waiting for the next frame.
        Update();
    }

    /** Update method. */
	public void Update () {
	    // Holds the number of data rows the current filter yields; it must match the number of
	    // rows FillData writes for the same filter.
	    int dataCount = 0;
	    // An explicitly set department takes priority; when it is null the active department is
	    // used, as in FillData and OnRowSelected.
	    Department  currentDepartment = (m_currentDepartment != null) ? m_currentDepartment : Hospital.Instance.m_activeDepartment.GetEntity ();

        switch (m_characterType)
        {
            // Counts only the doctors whose home room type's AcceptsOutpatients matches the
            // filter, so clinic means true and hospitalization means false. Doctors without a home
            // room type are skipped. FillData and OnRowSelected repeat the same test so that the
            // indices line up.
            case DisplayedCharacterType.DOCTOR_CLINIC:
            case DisplayedCharacterType.DOCTOR_HOSPITALIZATION:
                for (int i = 0; i < currentDepartment.m_departmentPersistentData.m_doctors.Count; i++)
                {
                    Entity doc = currentDepartment.m_departmentPersistentData.m_doctors[i].GetEntity();
                    bool isForOutpatientsFilter = m_characterType == DisplayedCharacterType.DOCTOR_CLINIC;
                    GameDBRoomType gameDBRoom = doc.GetComponent<EmployeeComponent>().
                    GetHomeRoomType();
                    //collecting doctors from rooms that have the correct "accepts outpatients" property only
                    if(gameDBRoom==null || gameDBRoom.AcceptsOutpatients!=isForOutpatientsFilter)
                    {
                        continue;
                    }
                    dataCount++;
                }
                break;

            case DisplayedCharacterType.DOCTOR:
                dataCount = currentDepartment.m_departmentPersistentData.m_doctors.Count;
                // Background indices follow the button order: 0 doctors, 1 nurses, 2 lab
                // specialists, 3 janitors, 4 all employees.
                SetBackGroundForButton(0);
                break;

            case DisplayedCharacterType.NURSE:
                SetBackGroundForButton(1);
                dataCount = currentDepartment.m_departmentPersistentData.m_nurses.Count;
                break;

            case DisplayedCharacterType.LAB_SPECIALIST:
                SetBackGroundForButton(2);
                dataCount = currentDepartment.m_departmentPersistentData.m_labSpecialists.Count;
                break;

            case DisplayedCharacterType.JANITOR:
                SetBackGroundForButton(3);
                // The janitor filter counts the civilian employees list.
                dataCount = currentDepartment.m_departmentPersistentData.m_civilianEmployees.Count;
                break;

            case DisplayedCharacterType.ALL_EMPLOYEES:
                SetBackGroundForButton(4);
                // This sum must match the four loops that FillData runs for this filter; for
                // example, 3 doctors, 2 nurses, 1 lab specialist and 4 civilians give 10.
                dataCount = currentDepartment.m_departmentPersistentData.m_doctors.Count + currentDepartment.m_departmentPersistentData.m_nurses.Count
                        + currentDepartment.m_departmentPersistentData.m_labSpecialists.Count + currentDepartment.m_departmentPersistentData.m_civilianEmployees.Count;
                    break;
            case DisplayedCharacterType.DOCTORS_NURSES:
                // This filter sets no button background, so the background from the previous
                // filter stays shown.
                dataCount = currentDepartment.m_departmentPersistentData.m_doctors.Count + currentDepartment.m_departmentPersistentData.m_nurses.Count;
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        TableController tableController = GetComponent<TableController>();
        if (tableController != null)
        {
            //assures there are no more rows than required
            int rowCount = Math.Min(dataCount, tableController.MaxRowCount);
            // Rows are destroyed and rebuilt only when the needed count changes, so the per-frame
            // Update usually only refills existing rows.
            if (rowCount != tableController.RowCount)
            {
                tableController.Destroy();
                tableController.RowCount = rowCount;
                tableController.CreateRows();
            }
            // DataCount is set on every call, even when the row count is unchanged.
            tableController.DataCount = dataCount;

            // Rows are filled again on every call, so names, satisfaction and other values follow
            // game state each frame.
            FillData();
        }
	}

    /** Fills data into the table. */
    private void FillData()
    {
        TableController tableController = GetComponent<TableController>();
        Department currentDepartment = (m_currentDepartment != null) ? m_currentDepartment : Hospital.Instance.m_activeDepartment.GetEntity();

        if (tableController != null)
        {
            // Running data index across all role loops; FillCharacterRow turns it into a visible
            // row index.
            int rowCount = 0;
            // DOCTORS_NURSES and ALL_EMPLOYEES enter several of the blocks below, so their rows
            // are the role lists joined in this order.
            if (m_characterType == DisplayedCharacterType.DOCTOR || m_characterType == DisplayedCharacterType.DOCTORS_NURSES
            || m_characterType == DisplayedCharacterType.ALL_EMPLOYEES)
            {
                // Doctors:
                for (int i = 0; i < currentDepartment.m_departmentPersistentData.m_doctors.Count; i++)
                {
                    Entity doc = currentDepartment.m_departmentPersistentData.m_doctors[i].GetEntity();
                    FillCharacterRow(doc, rowCount, tableController);
                    rowCount++;
                }
            }

            // clinic/hospitalization filter for doctors
            if(m_characterType == DisplayedCharacterType.DOCTOR_CLINIC || m_characterType == DisplayedCharacterType.DOCTOR_HOSPITALIZATION)
            {
                // Skipped doctors do not advance rowCount, so the indices stay dense and match the
                // count from Update.
                for (int i = 0; i < currentDepartment.m_departmentPersistentData.m_doctors.Count; i++)
                {
                    Entity doc = currentDepartment.m_departmentPersistentData.m_doctors[i].GetEntity();
                    bool isForOutpatientsFilter = m_characterType == DisplayedCharacterType.DOCTOR_CLINIC;
                    GameDBRoomType gameDBRoom = doc.GetComponent<EmployeeComponent>().
                    GetHomeRoomType();
                    //collecting doctors from rooms that have the correct "accepts outpatients" property only
                    if(gameDBRoom==null || gameDBRoom.AcceptsOutpatients != isForOutpatientsFilter)
                    {
                        // The continue comes before the increment on purpose, so a skipped doctor
                        // uses no data index.
                        continue;
                    }
                    FillCharacterRow(doc, rowCount, tableController);
                    rowCount++;
                }
            } 

            // Nurse indices continue from where the doctor loop stopped; for example, with 3
            // doctors the first nurse is data row 3.
            if (m_characterType == DisplayedCharacterType.NURSE || m_characterType == DisplayedCharacterType.DOCTORS_NURSES
                                                                || m_characterType == DisplayedCharacterType.ALL_EMPLOYEES)
            {
                // nurses:
                for (int i = 0; i < currentDepartment.m_departmentPersistentData.m_nurses.Count; i++)
                {
                    Entity nur = currentDepartment.m_departmentPersistentData.m_nurses[i].GetEntity();
                    FillCharacterRow(nur, rowCount, tableController);
                    rowCount++;
                }
            }

            // Lab specialist rows follow the nurse rows only for ALL_EMPLOYEES; with the
            // LAB_SPECIALIST filter they start at 0.
            if (m_characterType == DisplayedCharacterType.LAB_SPECIALIST || m_characterType == DisplayedCharacterType.ALL_EMPLOYEES)
            {
                // Lab specialists:
                for (int i = 0; i < currentDepartment.m_departmentPersistentData.m_labSpecialists.Count; i++)

                {
                    Entity lab = currentDepartment.m_departmentPersistentData.m_labSpecialists[i].GetEntity();
                    FillCharacterRow(lab, rowCount, tableController);
                    rowCount++;
                }
            }

            // Civilian employees come last; OnRowSelected relies on this same order.
            if (m_characterType == DisplayedCharacterType.JANITOR || m_characterType == DisplayedCharacterType.ALL_EMPLOYEES)
            {
                // Civilian employees:
                for (int i = 0; i < currentDepartment.m_departmentPersistentData.m_civilianEmployees.Count; i++)

                {
                    Entity civ = currentDepartment.m_departmentPersistentData.m_civilianEmployees[i].GetEntity();
                    FillCharacterRow(civ, rowCount, tableController);
                    rowCount++;
                }
            }
        }
    }

    /** Fills row with data from given entity. */
    private void FillCharacterRow(Entity employee, int rowIndex, TableController tableController)
    {
        // Converts the data index into the index of the visible table row that shows it.
        int rowToFillIndex = tableController.GetRowIndexForDataRow(rowIndex);
        
        if (rowToFillIndex == -1)
        {
            //table row invisible (filtered out from the data by a scrollbar)
            return;
        }

        EmployeeComponent employeeComp = employee.GetComponent<EmployeeComponent>();
        // The department shown is the employee's own, read from the employee's state, not the
        // table's current department.
        Department department = employeeComp.m_state.m_department.GetEntity();


        // Either specialization may be null; each specialization column below shows a none text
        // and icon when it is.
        Skill spec1 = employee.GetComponent<EmployeeComponent>().m_state.m_skillSet.m_specialization1;
        Skill spec2 = employee.GetComponent<EmployeeComponent>().m_state.m_skillSet.m_specialization2;

        // Name + Portrait:
        tableController.GetItem(rowToFillIndex, 0).
                m_gameObject.GetComponentInChildren<Text>().
                text = employee.GetComponent<CharacterPersonalInfoComponent>().m_personalInfo.GetFullName();
        tableController.GetItem(rowToFillIndex, 0).
                m_gameObject.GetComponentInChildren<RawImage>().texture =
                    PortraitManager.Instance.GetSlot(employee).GetTexture();

        // Department:
        tableController.GetItem(rowToFillIndex, 1).
                m_gameObject.GetComponentInChildren<Text>().
                text = StringTable.GetInstance().GetLocalizedText(department.GetDepartmentType());
        // A custom light-background icon asset wins over the numeric icon ID.
        if (department.GetDepartmentType().CustomIcon_2_LightBackgroundAssetRef != null)
        {
            tableController.GetItem(rowToFillIndex, 1).
                m_gameObject.GetComponentInChildren<Image>().sprite =
                    IconManager.Instance.GetIcon(department.GetDepartmentType().CustomIcon_2_LightBackgroundAssetRef.XmlID);
        } else
        {
            // +2 because index is for a large icon and starting at 1 instead of 0 
            tableController.GetItem(rowToFillIndex, 1).
                m_gameObject.GetComponentInChildren<Image>().sprite =
                    IconManager.Instance.GetIcon(department.GetDepartmentType().IconID + 2);
        }

        // Occupation:
        string employeeOccupation = StringTable.GetInstance().GetLocalizedText(employee.GetComponent<CharacterPersonalInfoComponent>().m_personalInfo.m_occupation.Entry);

        // Doctors and nurses show a title looked up by their level in the matching localization ID
        // array, so m_level must be a valid index into that array. Other staff keep the localized
        // occupation entry.
        if (employee.GetComponent<BehaviorDoctor>() != null)
        {
            employeeOccupation = StringTable.GetInstance().GetLocalizedText(EmployeeComponent.sm_levelLocalizationIDsDoctor[employee.GetComponent<EmployeeComponent>().m_state.m_level]);
        }   else if (employee.GetComponent<BehaviorNurse>() != null)
        {
            employeeOccupation = StringTable.GetInstance().GetLocalizedText(EmployeeComponent.sm_levelLocalizationIDsNurse[employee.GetComponent<EmployeeComponent>().m_state.m_level]);
        }

        // All three branches write the same occupation text to column 2.
        if (spec2 != null && employee.GetComponent<BehaviorDoctor>() != null)
        {
            tableController.GetItem(rowToFillIndex, 2).
                m_gameObject.GetComponentInChildren<Text>().
                text = employeeOccupation;
        }
        else if (spec1 != null && employee.GetComponent<BehaviorDoctor>() != null)
        {
            tableController.GetItem(rowToFillIndex, 2).
                m_gameObject.GetComponentInChildren<Text>().
                text = employeeOccupation;
        }
        else
        {
            tableController.GetItem(rowToFillIndex, 2).
                m_gameObject.GetComponentInChildren<Text>().
                text = employeeOccupation;
        }

        // Level:
        tableController.GetItem(rowToFillIndex, 3).
                m_gameObject.GetComponentInChildren<GaugeIconsController>().
                SetValues(employee.GetComponent<EmployeeComponent>().m_state.m_level,
                    5);

        // Specialization1:
        tableController.GetItem(rowToFillIndex, 4).
                m_gameObject.GetComponentInChildren<Text>().
                text = (spec1 == null) ? StringTable.GetInstance().GetLocalizedText("SEGMENT_NONE") : (int)((spec1.m_level - 1f) * 25f) + "%";

        if (spec1 == null)
        {
            tableController.GetItem(rowToFillIndex, 4).m_gameObject.GetComponentInChildren<Image>().sprite =
                IconManager.Instance.GetIcon(IconManager.ICON_NONE);
        } else if (spec1.m_gameDBSkill.Entry.CustomIconLightBackgroundAssetRef != null)
        {
            tableController.GetItem(rowToFillIndex, 4).m_gameObject.GetComponentInChildren<Image>().sprite =
                IconManager.Instance.GetIcon(spec1.m_gameDBSkill.Entry.CustomIconLightBackgroundAssetRef.XmlID);
        }
        else
        {
            // Without a custom icon, the icon is looked up at the skill's IconIndex + 1.
            tableController.GetItem(rowToFillIndex, 4).m_gameObject.GetComponentInChildren<Image>().sprite =
                IconManager.Instance.GetIcon(spec1.m_gameDBSkill.Entry.IconIndex + 1);
        }

        // Specialization2:
        tableController.GetItem(rowToFillIndex, 5).
                m_gameObject.GetComponentInChildren<Text>().
                text = (spec2 == null) ? StringTable.GetInstance().GetLocalizedText("SEGMENT_NONE") : (int)((spec2.m_level - 1f) * 25f) + "%";
        if (spec2 == null)
        {
            tableController.GetItem(rowToFillIndex, 5).m_gameObject.GetComponentInChildren<Image>().sprite =
                IconManager.Instance.GetIcon(IconManager.ICON_NONE);
        } else if (spec2.m_gameDBSkill.Entry.CustomIconLightBackgroundAssetRef != null)
        {
            tableController.GetItem(rowToFillIndex, 5).m_gameObject.GetComponentInChildren<Image>().sprite =
                IconManager.Instance.GetIcon(spec2.m_gameDBSkill.Entry.CustomIconLightBackgroundAssetRef.XmlID);
        }
        else
        {
            tableController.GetItem(rowToFillIndex, 5).m_gameObject.GetComponentInChildren<Image>().sprite =
                IconManager.Instance.GetIcon(spec2.m_gameDBSkill.Entry.IconIndex + 1);
        }

        // Shift:
        if (employeeComp.m_state.m_shift == Shift.DAY)
        {
            
            tableController.GetItem(rowToFillIndex, 6).m_gameObject.GetComponentInChildren<Image>().sprite =
                IconManager.Instance.GetIcon((employeeComp.m_state.m_workDesk != null) ? 103 : IconManager.ICON_NONE);
        }           
        else
        {
            tableController.GetItem(rowToFillIndex, 6).m_gameObject.GetComponentInChildren<Image>().sprite =
                IconManager.Instance.GetIcon((employeeComp.m_state.m_workDesk != null) ? 104 : IconManager.ICON_NONE);
        }

        // Supervisor:
        if (employeeComp.m_state.m_supervisor != null && employeeComp.m_state.m_supervisor.GetEntity() != null)
        {
            tableController.GetItem(rowToFillIndex, 7).
                    m_gameObject.GetComponentInChildren<Image>().sprite =
                        IconManager.Instance.GetIcon(IconManager.ICON_DOCTOR);
            tableController.GetItem(rowToFillIndex, 7).
                    m_gameObject.GetComponentInChildren<Text>().
                    text = employeeComp.m_state.m_supervisor.GetEntity().GetComponent<CharacterPersonalInfoComponent>().m_personalInfo.GetFullName();
        }
        else
        {
            tableController.GetItem(rowToFillIndex, 7).
                    m_gameObject.GetComponentInChildren<Image>().sprite =
                        IconManager.Instance.GetIcon(IconManager.ICON_NONE);
            tableController.GetItem(rowToFillIndex, 7).
                    m_gameObject.GetComponentInChildren<Text>().
                    text = StringTable.GetInstance().GetLocalizedText("SEGMENT_NONE");
        }

        // Gender:
        tableController.GetItem(rowToFillIndex, 8).
                m_gameObject.GetComponentInChildren<Text>().
                text = employee.GetComponent<CharacterPersonalInfoComponent>().m_personalInfo.GetGendrage();

        // Salary:
        tableController.GetItem(rowToFillIndex, 9).
                m_gameObject.GetComponentInChildren<Text>().
                text = "$" + employee.GetComponent<EmployeeComponent>().m_state.m_salary;

        // Employed for:
        tableController.GetItem(rowToFillIndex, 10).
                m_gameObject.GetComponentInChildren<Text>().
                text = 
            (1 - employee.GetComponent<EmployeeComponent>().m_state.m_startDay + DayTime.Instance.GetDay()) + StringTable.GetInstance().GetLocalizedText("DAY_ABBREVIATION");

        // Satisfaction:
        tableController.GetItem(rowToFillIndex, 11).
                m_gameObject.GetComponentInChildren<GaugeIconsController>().
                SetValues(employee.GetComponent<MoodComponent>().GetTotalSatisfaction(), 100);
    }

    /** On row selected callback. */
    public void OnRowSelected(int indexToSelect)
    {
        // Uses the same department fallback as Update and FillData, so the clicked index refers to
        // the same list that was drawn.
        Department department = (m_currentDepartment != null) ? m_currentDepartment : Hospital.Instance.m_activeDepartment.GetEntity();

        // Walks the role lists in the FillData order and counts data rows until it reaches
        // indexToSelect; an index past the end selects nothing.
        int rowCount = 0;
        if (m_characterType == DisplayedCharacterType.DOCTOR || m_characterType == DisplayedCharacterType.DOCTORS_NURSES
            || m_characterType == DisplayedCharacterType.ALL_EMPLOYEES)
        {
            // Doctors:
            for (int i = 0; i < department.m_departmentPersistentData.m_doctors.Count; i++)
            {
                if (rowCount == indexToSelect)
                {
                    Entity doc = department.m_departmentPersistentData.m_doctors[i].GetEntity();

                    SelectCharacter(doc);
                    return;
                }

                rowCount++;
            }
        }

        if (m_characterType == DisplayedCharacterType.DOCTOR_CLINIC || m_characterType == DisplayedCharacterType.DOCTOR_HOSPITALIZATION)
        {
            // Doctors:
            for (int i = 0; i < department.m_departmentPersistentData.m_doctors.Count; i++)
            {
                // Uses the home-room test from FillData; skipped doctors are not counted, so a
                // clicked index reaches the same doctor that was drawn there.
                Entity doc = department.m_departmentPersistentData.m_doctors[i].GetEntity();
                bool isForOutpatientsFilter = m_characterType == DisplayedCharacterType.DOCTOR_CLINIC;
                GameDBRoomType gameDBRoom = doc.GetComponent<EmployeeComponent>().
                GetHomeRoomType();
                //collecting doctors from rooms that have the correct "accepts outpatients" property only
                if(gameDBRoom==null || gameDBRoom.AcceptsOutpatients!=isForOutpatientsFilter)
                {
                    continue;
                }

                if (rowCount == indexToSelect)
                {
                    SelectCharacter(doc);
                    return;
                }

                rowCount++;
            }
        }

        // Nurse counting picks up where the doctor loop stopped, as it does in FillData.
        if (m_characterType == DisplayedCharacterType.NURSE || m_characterType == DisplayedCharacterType.DOCTORS_NURSES
            || m_characterType == DisplayedCharacterType.ALL_EMPLOYEES)
        {
            // Nurses:
            for (int i = 0; i < department.m_departmentPersistentData.m_nurses.Count; i++)
            {
                if (rowCount == indexToSelect)
                {
                    Entity nur = department.m_departmentPersistentData.m_nurses[i].GetEntity();

                    SelectCharacter(nur);
                    return;
                }

                rowCount++;
            }
        }

        if (m_characterType == DisplayedCharacterType.LAB_SPECIALIST || m_characterType == DisplayedCharacterType.ALL_EMPLOYEES)
        {
            // Lab specialists:
            for (int i = 0; i < department.m_departmentPersistentData.m_labSpecialists.Count; i++)
            {
                if (rowCount == indexToSelect)
                {
                    Entity lab = department.m_departmentPersistentData.m_labSpecialists[i].GetEntity();

                    SelectCharacter(lab);
                    return;
                }

                rowCount++;
            }
        }

        if (m_characterType == DisplayedCharacterType.JANITOR || m_characterType == DisplayedCharacterType.ALL_EMPLOYEES)
        {
            // Civilian employees:
            for (int i = 0; i < department.m_departmentPersistentData.m_civilianEmployees.Count; i++)
            {
                if (rowCount == indexToSelect)
                {
                    Entity civ = department.m_departmentPersistentData.m_civilianEmployees[i].GetEntity();

                    SelectCharacter(civ);
                    return;
                }

                rowCount++;
            }
        }
    }

    /** Select new character to display. */
    private void SelectCharacter(Entity character)
    { 
        // The panel opens only when it is assigned and this table is its own listener; in every
        // other case, including a missing panel, only a warning is logged.
        if (m_characterPanelController != null && (GetComponent<TableController>().GetTableSelectionListener() is EmployeesTable))
        {
            m_characterPanelController.GetComponent<CharacterPanelController>().Character = character;
            // The character is assigned before the panel is activated, and the panel is then moved
            // in front of other draggable panels.
            m_characterPanelController.SetActive(true);
            m_characterPanelController.GetComponent<DraggablePanelController>().MoveToFront();
        }
        else
        {
            Debug.LogWarning("TODO plug in m_characterPanelController in " + gameObject.name);
        }
    }

    public void SetBackGroundForButton(int index)
    {
        // Shows only the background at the given index; an index outside the array hides all of
        // them.
        for (int i = 0; i < m_buttonBackgrounds.Length; i++)
        {
            m_buttonBackgrounds[i].SetActive((i == index));
        }
    }
}
