/*
 * Shows a statistics page for the hospital's active department, with buttons to step through
 * earlier days. Start wires the previous and next buttons to move m_day, OnEnable jumps back to
 * today, and Update runs every frame to clamp m_day and rebuild every text block and gauge. The
 * figures for a day come from one of three places: the department's live record for today, the
 * stored entry at index m_day - 1, or a freshly built DailyStatistics when no entry exists.
 * Patient gauges, workloads, staff workload, hungry patients and satisfaction modifiers are read
 * from the department's current state, whatever day is selected.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class HospitalManagementDepartmentStatisticsController : MonoBehaviour
{
	// Use this for initialization
	public void Start()
	{
		// Days are numbered from 1, so stepping back stops at day 1 and never reaches index -1 of
		// the history list.
		m_buttonPreviousDay.GetComponent<Button>().onClick.AddListener(delegate
		{
			m_day--;

			if (m_day < 1)
			{
				m_day = 1;
			}
		});

		// Stepping forward stops at the current game day, where the live record for today is
		// shown.
		m_buttonNextDay.GetComponent<Button>().onClick.AddListener(delegate
		{
			m_day++;

			if (m_day > Lopital.DayTime.Instance.GetDay())
			{
				m_day = Lopital.DayTime.Instance.GetDay();
			}
		});
	}

	// Opening the page shows today.
	public void OnEnable()
	{
		// Opening the page shows today.
		m_day = Lopital.DayTime.Instance.GetDay();
	}

	// Update is called once per frame
	public void Update()
	{
		// The active department is fetched again every frame, so switching departments changes the
		// figures on the next frame without any reset.
		Lopital.Department department = Lopital.Hospital.Instance.GetActiveDepartment();

		// Example with current day 5: m_day 5 uses the live todaysStatistics, m_day 3 uses
		// m_statistics[2], and m_day 4 with only two stored entries falls back to a new
		// DailyStatistics. The choice is made before the clamps below, and the gauges use it. The
		// Update* helpers choose again after clamping.
		var departementStat = m_day == Lopital.DayTime.Instance.GetDay()
			? department.m_departmentPersistentData.m_todaysStatistics
			: m_day >= 1 && department.m_departmentPersistentData.m_statistics.Count > (m_day - 1)
				? department.m_departmentPersistentData.m_statistics[m_day - 1]
				: new Lopital.DailyStatistics();



		// With no stored history, only today has data, so the selection is forced back to today.
		if (Lopital.Hospital.Instance.GetActiveDepartment().m_departmentPersistentData.m_statistics.Count == 0)
		{
			m_day = Lopital.DayTime.Instance.GetDay();
		}

		// Keeps m_day from passing the current day, for example when it was set above that value
		// in the inspector.
		if (m_day >= Lopital.DayTime.Instance.GetDay())
		{
			m_day = Lopital.DayTime.Instance.GetDay();
		}

		if (m_day < 1)
		{
			m_day = 1;
		}

		// Today is labelled with the TODAY text. Any other day is built as the period label, a
		// space, the number and the suffix, so m_day 3 gives the period text followed by " 3" and
		// the suffix.
		m_todayYesterdayText.GetComponentInChildren<Text>().text = m_day == Lopital.DayTime.Instance.GetDay() ? StringTable.GetInstance().GetLocalizedText("TODAY") : StringTable.GetInstance().GetLocalizedText("STATISTICS_PERIOD_DAY") + " " + m_day + StringTable.GetInstance().GetLocalizedText("DAY_SUFFIX");


		// Each helper writes only its own UI element and reads the clamped m_day, so their order
		// does not matter. They rely on the clamps above having kept m_day at 1 or more.
		UpdateClinicStatistics();
		UpdateHospitalizationStatistics();
		UpdateWorkloads();
		UpdateWorkloadsStaff();
		UpdatePatients();
		UpdateProcedureStatistics();
		UpdateSatisfactionStatistics();

		// The gauges take whole numbers out of 100, so the stored fraction is scaled and
		// truncated: a reputation of 0.456 shows as 45.
		m_gaugePrestige.GetComponentInChildren<GaugeIconsController>().SetValues((int)(100 * departementStat.m_reputation), 100);
		m_gaugeEmployeeSatifaction.GetComponentInChildren<GaugeIconsController>().SetValues((int)(100 * departementStat.m_averageSatisfactionStaff), 100);
		m_gaugePatientSatisfacion.GetComponentInChildren<GaugeIconsController>().SetValues((int)(100 * departementStat.m_averageSatisfactionPatients), 100);
		// The cover object is active exactly when the department type has NoDiagnoses set.
		m_coverPatientSatisfacion.SetActive(department.m_departmentPersistentData.m_departmentType.Entry.NoDiagnoses);

		// The profit is joined to "$" with its default number formatting, with no separators or
		// rounding.
		m_textProfit.GetComponent<Text>().text = "$" + departementStat.m_runningProfit;

		// The tooltip field may be left unassigned. When it is set, the tooltip is filled only
		// once the hover delay reports that it should show.
		if (m_departmentTooltip != null && m_departmentTooltip.GetComponent<HoverTooltipDelay>().ShouldShowToolTip())
		{
			GameObject tooltip = TooltipManager.Instance.GetTooltip<TooltipPrestigeDepartment>();

			tooltip.GetComponent<TooltipPrestigeDepartment>().UpdateData(
				StringTable.GetInstance().GetLocalizedText("TOOLTIP_HOSPITAL_PRESTIGE"), 14,
				StringTable.GetInstance().GetLocalizedText("TOOLTIP_HOSPITAL_PRESTIGE_DEPARTMENT_DESCRIPTION"),
				TextAnchor.UpperCenter, department);
		}
	}

	/// <summary>
	/// Counts patients whose behavior reports waiting, then pairs each count with a capacity taken
	/// from the number of tagged objects in matching rooms. The values are live and ignore the
	/// selected day.
	/// </summary>
	private void UpdatePatients()
	{
		Lopital.Department department = Lopital.Hospital.Instance.GetActiveDepartment();
		int waitingCounter = 0;

		foreach (GLib.EntityIDPointer<GLib.Entity> patient in department.m_departmentPersistentData.m_patients)
		{
			if (patient.GetEntity().GetComponent<Lopital.BehaviorPatient>().IsWaiting())
			{
				waitingCounter++;
			}
		}

		int waitingSlotNumbers = department.GetObjectCountByRoomTag("sitting", "waiting_room");
		int hospitalizationNormalSlotNumbers = department.GetObjectCountByRoomTag("hospitalization", "hospitalization_normal");
		int hospitalizationHighSlotNumbers = department.GetObjectCountByRoomTag("hospitalization", "hospitalization_high");

		int hospitalizedNormal = department.CountHospitalizedPatientsByRoomType("hospitalization_normal");
		int hospitalizedHigh = department.CountHospitalizedPatientsByRoomType("hospitalization_high");

		m_patientsGaugeWaiting.GetComponentInChildren<GaugeController>().SetValues(waitingCounter, waitingSlotNumbers);
		m_patientsGaugeNormal.GetComponentInChildren<GaugeController>().SetValues(hospitalizedNormal, hospitalizationNormalSlotNumbers);
		m_patientsGaugeHigh.GetComponentInChildren<GaugeController>().SetValues(hospitalizedHigh, hospitalizationHighSlotNumbers);
		// The dead gauge gets today's death count as both its value and its maximum.
		m_patientsGaugeDead.GetComponentInChildren<GaugeController>().SetValues(department.m_departmentPersistentData.m_todaysStatistics.m_deadPatients, department.m_departmentPersistentData.m_todaysStatistics.m_deadPatients);
	}

	/// <summary>
	/// Tests the tweakable thresholds in rising order with a strict less-than and returns the first
	/// level that fits. With thresholds of, say, 10, 30, 60 and 90, a usage of 45 gives MEDIUM and
	/// a usage of 90 gives CRITICAL. The thresholds have to be set in rising order for this to
	/// work.
	/// </summary>
	private string GetWorkloadDescription(float usage)
	{
		if (usage < Database.Instance.GetEntry<GameDBTweakableInt>("TWEAKABLE_WORKLOAD_NONE").Value)
		{
			return StringTable.GetInstance().GetLocalizedText("WORKLOAD_NONE");
		}

		if (usage < Database.Instance.GetEntry<GameDBTweakableInt>("TWEAKABLE_WORKLOAD_LOW").Value)
		{
			return StringTable.GetInstance().GetLocalizedText("WORKLOAD_LOW");
		}

		if (usage < Database.Instance.GetEntry<GameDBTweakableInt>("TWEAKABLE_WORKLOAD_MEDIUM").Value)
		{
			return StringTable.GetInstance().GetLocalizedText("WORKLOAD_MEDIUM");
		}

		if (usage < Database.Instance.GetEntry<GameDBTweakableInt>("TWEAKABLE_WORKLOAD_HIGH").Value)
		{
			return StringTable.GetInstance().GetLocalizedText("WORKLOAD_HIGH");
		}

		return StringTable.GetInstance().GetLocalizedText("WORKLOAD_CRITICAL");
	}

	/// <summary>
	/// Measures how busy the on-call doctors and station nurses of the current shift are, as the
	/// percentage of them in a busy state. Staff on the other shift, or whose home room is a
	/// different room type, are not counted.
	/// </summary>
	private void UpdateWorkloadsStaff()
	{
		Lopital.Department department = Lopital.Hospital.Instance.GetActiveDepartment();
		int doctorOnCalRoomTotal = 0;
		int doctorOnCalRoomOnPlatform = 0;

		foreach (GLib.EntityIDPointer<GLib.Entity> doctorEntityId in department.m_departmentPersistentData.m_doctors)
		{
			Lopital.EmployeeComponent emp = doctorEntityId.GetEntity().GetComponent<Lopital.EmployeeComponent>();

			if (emp.m_state.m_shift == Lopital.DayTime.Instance.GetShift() && emp.GetHomeRoomType() == Database.Instance.GetEntry<GameDBRoomType>("ROOM_TYPE_ON_CALL_ROOM"))
			{
				doctorOnCalRoomTotal++;
				Lopital.BehaviorDoctor doctor = doctorEntityId.GetEntity().GetComponent<Lopital.BehaviorDoctor>();

				// Procedure states and doctor's rounds count a doctor as busy. Any other state
				// counts as available.
				if (doctor.m_state.m_doctorState == Lopital.DoctorState.OverridenByProcedureScript ||
					doctor.m_state.m_doctorState == Lopital.DoctorState.OverridenReservedForProcedure ||
					doctor.m_state.m_doctorState == Lopital.DoctorState.DoctorsRounds)
				{
					doctorOnCalRoomOnPlatform++;
				}
			}
		}

		int nurseInNurseStationTotal = 0;
		int nurseInNurseStationOnPlatform = 0;

		foreach (GLib.EntityIDPointer<GLib.Entity> nurseEntityId in department.m_departmentPersistentData.m_nurses)
		{
			Lopital.EmployeeComponent emp = nurseEntityId.GetEntity().GetComponent<Lopital.EmployeeComponent>();

			if (emp.m_state.m_shift == Lopital.DayTime.Instance.GetShift() && emp.GetHomeRoomType() == Database.Instance.GetEntry<GameDBRoomType>("ROOM_TYPE_NURSES_STATION"))
			{
				nurseInNurseStationTotal++;
				Lopital.BehaviorNurse nurse = nurseEntityId.GetEntity().GetComponent<Lopital.BehaviorNurse>();

				// For nurses, busy covers procedures, stretcher transport, food and medicine
				// delivery, check-ups, and waiting with a patient after a procedure.
				if (nurse.m_state.m_nurseState == Lopital.NurseState.OverridenByProcedureScript ||
					nurse.m_state.m_nurseState == Lopital.NurseState.OverridenReservedForProcedure ||
					nurse.m_state.m_nurseState == Lopital.NurseState.OverridenGoingToStretcher ||
					nurse.m_state.m_nurseState == Lopital.NurseState.OverridenMovingStretcher ||
					nurse.m_state.m_nurseState == Lopital.NurseState.OverridenReturningStretcher ||
					nurse.m_state.m_nurseState == Lopital.NurseState.DeliveringFood ||
					nurse.m_state.m_nurseState == Lopital.NurseState.DeliveringMedicine ||
					nurse.m_state.m_nurseState == Lopital.NurseState.PatientCheckUp ||
					nurse.m_state.m_nurseState == Lopital.NurseState.FinishedProcedureWaitWithPatient)
				{
					nurseInNurseStationOnPlatform++;
				}
			}
		}

		// Example: 4 on-call doctors with 1 busy gives 25. With no staff at all the workload is 0,
		// which also avoids dividing by zero and reports the lowest level.
		float workloadDoctorOnCallRoom = doctorOnCalRoomTotal == 0 ? 0 : (100f * doctorOnCalRoomOnPlatform) / doctorOnCalRoomTotal;
		float workloadNurseInNurseStation = nurseInNurseStationTotal == 0 ? 0 : (100f * nurseInNurseStationOnPlatform) / nurseInNurseStationTotal;

		StringBuilder sb = new StringBuilder();

		sb.Append(StringTable.GetInstance().GetLocalizedText("WORKLOAD_ON_CALL_ROOM"));
		sb.Append(": ");

		// This test matches exactly the case where GetWorkloadDescription returns CRITICAL, so
		// only critical text is red. The opening and closing tests must stay the same, or the
		// rich-text color tag is left unclosed.
		if (workloadDoctorOnCallRoom >= Database.Instance.GetEntry<GameDBTweakableInt>("TWEAKABLE_WORKLOAD_HIGH").Value)
		{
			sb.Append(RED_COLOR_TAG);
		}

		sb.Append(GetWorkloadDescription(workloadDoctorOnCallRoom));

		if (workloadDoctorOnCallRoom >= Database.Instance.GetEntry<GameDBTweakableInt>("TWEAKABLE_WORKLOAD_HIGH").Value)
		{
			sb.Append("</color>");
		}

		sb.Append("\n");
		sb.Append(StringTable.GetInstance().GetLocalizedText("WORKLOAD_NURSES_STATION"));
		sb.Append(": ");

		// The same red highlight as for the on-call room, applied to the nurses' station line.
		if (workloadNurseInNurseStation >= Database.Instance.GetEntry<GameDBTweakableInt>("TWEAKABLE_WORKLOAD_HIGH").Value)
		{
			sb.Append(RED_COLOR_TAG);
		}

		sb.Append(GetWorkloadDescription(workloadNurseInNurseStation));

		if (workloadNurseInNurseStation >= Database.Instance.GetEntry<GameDBTweakableInt>("TWEAKABLE_WORKLOAD_HIGH").Value)
		{
			sb.Append("</color>");
		}

		sb.Append("\n");

		m_textWorkloadsStaff.GetComponent<Text>().text = sb.ToString();
	}

	/// <summary>
	/// Lists the clinic outcome counts and average waiting times for the selected day.
	/// </summary>
	private void UpdateClinicStatistics()
	{
		Lopital.Department department = Lopital.Hospital.Instance.GetActiveDepartment();

		StringBuilder sb = new StringBuilder();

		// Unlike the selection in Update, this one does not check m_day >= 1. It depends on Update
		// having clamped m_day before calling, because index m_day - 1 would be -1 for day 0.
		var departementStat = m_day == Lopital.DayTime.Instance.GetDay()
			? department.m_departmentPersistentData.m_todaysStatistics
			: department.m_departmentPersistentData.m_statistics.Count > (m_day - 1)
				? department.m_departmentPersistentData.m_statistics[m_day - 1]
				: new Lopital.DailyStatistics();

		sb.Append(StringTable.GetInstance().GetLocalizedText("CLINIC_STATISTICS_TREATED"));
		sb.Append(": ");
		sb.Append(departementStat.m_clinicTreated);
		sb.Append("\n");
		sb.Append(StringTable.GetInstance().GetLocalizedText("CLINIC_STATISTICS_HOSPITALIZED"));
		sb.Append(": ");
		sb.Append(departementStat.m_clinicHospitalized);
		sb.Append("\n");
		sb.Append(StringTable.GetInstance().GetLocalizedText("CLINIC_STATISTICS_COLLAPSED"));
		sb.Append(": ");
		sb.Append(departementStat.m_clinicCollapsed);
		sb.Append("\n");
		sb.Append(StringTable.GetInstance().GetLocalizedText("CLINIC_STATISTICS_UNTREATED"));
		sb.Append(": ");
		sb.Append(departementStat.m_clinicUntreated);
		sb.Append("\n");

		//skip for emergency and laboratory
		if (!department.GetDepartmentType().NoDiagnoses)
		{
			sb.Append(StringTable.GetInstance().GetLocalizedText("CLINIC_STATISTICS_TIME_TO_SEE_DOCTOR"));
			sb.Append(": ");
			// The stored averages are converted to a day-time value and shown as hours and
			// minutes.
			sb.Append(Lopital.DayTime.GetDayTimeHMS(departementStat.m_averageTimeToSeeDoctor).ToStringHHMM());
			sb.Append("\n");
		}

		sb.Append(StringTable.GetInstance().GetLocalizedText("CLINIC_STATISTICS_TIME_TO_SEE_SPECIALIST"));
		sb.Append(": ");
		sb.Append(Lopital.DayTime.GetDayTimeHMS(departementStat.m_averageTimeToSeeSpecialist).ToStringHHMM());
		sb.Append("\n");

		m_textClinic.GetComponentInChildren<Text>().text = sb.ToString();
	}

	/// <summary>
	/// Departments with NoDiagnoses set hide the whole hospitalization block, and none of its text
	/// is built for them.
	/// </summary>
	private void UpdateHospitalizationStatistics()
	{
		Lopital.Department department = Lopital.Hospital.Instance.GetActiveDepartment();

		bool noDiagnosis = department.GetDepartmentType().NoDiagnoses;

		if (noDiagnosis)
		{
			m_textHospitalization.SetActive(false);
		}
		else
		{
			m_textHospitalization.SetActive(true);

			var departementStat = m_day == Lopital.DayTime.Instance.GetDay()
				? department.m_departmentPersistentData.m_todaysStatistics
				: department.m_departmentPersistentData.m_statistics.Count > (m_day - 1)
					? department.m_departmentPersistentData.m_statistics[m_day - 1]
					: new Lopital.DailyStatistics();

			StringBuilder sb = new StringBuilder();

			sb.Append(StringTable.GetInstance().GetLocalizedText("HOSPITALIZATION_STATISTICS_RELEASED"));
			sb.Append(": ");
			sb.Append(departementStat.m_hospitalizationReleased);
			sb.Append("\n");
			sb.Append(StringTable.GetInstance().GetLocalizedText("HOSPITALIZATION_STATISTICS_DEAD"));
			sb.Append(": ");
			sb.Append(departementStat.m_deadPatients);
			sb.Append("\n");
			sb.Append(StringTable.GetInstance().GetLocalizedText("HOSPITALIZATION_STATISTICS_COLLAPSED"));
			sb.Append(": ");
			sb.Append(departementStat.m_hospitalizationCollapsed);
			sb.Append("\n");
			sb.Append(StringTable.GetInstance().GetLocalizedText("HOSPITALIZATION_STATISTICS_UNTREATED"));
			sb.Append(": ");
			sb.Append(departementStat.m_hospitalizationUntreated);
			sb.Append("\n");
			sb.Append(StringTable.GetInstance().GetLocalizedText("CLINIC_STATISTICS_SENT_TO_OTHER_DPT"));
			sb.Append(": ");
			sb.Append(departementStat.m_sentToOtherDepartment);
			sb.Append("\n");
			sb.Append("\n");
			sb.Append(StringTable.GetInstance().GetLocalizedText("HOSPITALIZATION_STATISTICS_HUNGRY"));
			sb.Append(": ");
			// The hungry count is read live from the department, even when an earlier day is
			// selected.
			sb.Append(department.GetNumberOfHungryHospitalizedPatients());
			sb.Append("\n");

			m_textHospitalization.GetComponentInChildren<Text>().text = sb.ToString();
		}
	}

	/// <summary>
	/// Writes the first three staff modifiers and the first three patient modifiers, in the order
	/// the department returns them. Each key is localized and its value appended. A list with fewer
	/// than three entries shows only what it has.
	/// </summary>
	private void UpdateSatisfactionStatistics()
	{
		Lopital.Department department = Lopital.Hospital.Instance.GetActiveDepartment();

		var departementStat = m_day == Lopital.DayTime.Instance.GetDay()
			? department.m_departmentPersistentData.m_todaysStatistics
			: department.m_departmentPersistentData.m_statistics.Count > (m_day - 1)
				? department.m_departmentPersistentData.m_statistics[m_day - 1]
				: new Lopital.DailyStatistics();


		var staffModifiers = department.GetModifiersStaff();
		StringBuilder sb1 = new StringBuilder();
		sb1.Append(StringTable.GetInstance().GetLocalizedText("MOST_FREQUENT_MODIFIERS"));
		sb1.Append("\n");

		for (int i = 0; i < staffModifiers.Count && i < 3; i++)
		{
			sb1.Append(" - ");
			sb1.Append(StringTable.GetInstance().GetLocalizedText(staffModifiers[i].Key));
			sb1.Append(": ");
			sb1.Append(staffModifiers[i].Value);
			sb1.Append("\n");
		}

		m_textSatisfactionStaff.GetComponentInChildren<Text>().text = sb1.ToString();


		var patientModifiers = department.GetModifiersPatients();
		StringBuilder sb2 = new StringBuilder();
		sb2.Append(StringTable.GetInstance().GetLocalizedText("MOST_FREQUENT_MODIFIERS"));
		sb2.Append("\n");

		for (int i = 0; i < patientModifiers.Count && i < 3; i++)
		{
			sb2.Append(" - ");
			sb2.Append(StringTable.GetInstance().GetLocalizedText(patientModifiers[i].Key));
			sb2.Append(": ");
			sb2.Append(patientModifiers[i].Value);
			sb2.Append("\n");
		}

		m_textSatisfactionPatients.GetComponentInChildren<Text>().text = sb2.ToString();
	}

	/// <summary>
	/// Examinations are always listed. Treatments and stabilizations are listed only for
	/// departments with diagnoses, and surgeries only when the department type also has a surgery
	/// specialization.
	/// </summary>
	private void UpdateProcedureStatistics()
	{
		Lopital.Department department = Lopital.Hospital.Instance.GetActiveDepartment();

		var departementStat = m_day == Lopital.DayTime.Instance.GetDay()
			? department.m_departmentPersistentData.m_todaysStatistics
			: department.m_departmentPersistentData.m_statistics.Count > (m_day - 1)
				? department.m_departmentPersistentData.m_statistics[m_day - 1]
				: new Lopital.DailyStatistics();

		StringBuilder sb = new StringBuilder();

		sb.Append(StringTable.GetInstance().GetLocalizedText("PROCEDURE_STATISTICS_EXAMINATIONS"));
		sb.Append(": ");
		sb.Append(departementStat.m_examinations);
		sb.Append("\n");

		if (!department.GetDepartmentType().NoDiagnoses)
		{
			sb.Append(StringTable.GetInstance().GetLocalizedText("PROCEDURE_STATISTICS_TREATMENTS"));
			sb.Append(": ");
			sb.Append(departementStat.m_treatments);
			sb.Append("\n");

			sb.Append(StringTable.GetInstance().GetLocalizedText("PROCEDURE_STATISTICS_STABILIZATIONS"));
			sb.Append(": ");
			sb.Append(departementStat.m_stabilizations);
			sb.Append("\n");

			if (department.GetDepartmentType().SurgerySpecialization != null)
			{
				sb.Append(StringTable.GetInstance().GetLocalizedText("PROCEDURE_STATISTICS_SURGERIES"));
				sb.Append(": ");
				sb.Append(departementStat.m_surgeries);
				sb.Append("\n");
			}
		}

		m_textProcedures.GetComponentInChildren<Text>().text = sb.ToString();
	}

	/// <summary>
	/// Builds the same five-line breakdown twice, once for the day shift and once for the night
	/// shift. Each line gives the count the department reports for that workload level.
	/// </summary>
	private void UpdateWorkloads()
	{
		Lopital.Department department = Lopital.Hospital.Instance.GetActiveDepartment();

		var workloadsDay = department.GetWorkloadLevels(Lopital.Shift.DAY);

		StringBuilder sb = new StringBuilder();
		sb.Append(StringTable.GetInstance().GetLocalizedText("WORKLOAD_NONE"));
		sb.Append(": ");
		sb.Append(workloadsDay[Lopital.WorkloadLevel.NONE]);
		sb.Append("\n");
		sb.Append(StringTable.GetInstance().GetLocalizedText("WORKLOAD_LOW"));
		sb.Append(": ");
		sb.Append(workloadsDay[Lopital.WorkloadLevel.LOW]);
		sb.Append("\n");
		sb.Append(StringTable.GetInstance().GetLocalizedText("WORKLOAD_MEDIUM"));
		sb.Append(": ");
		sb.Append(workloadsDay[Lopital.WorkloadLevel.MEDIUM]);
		sb.Append("\n");
		sb.Append(StringTable.GetInstance().GetLocalizedText("WORKLOAD_HIGH"));
		sb.Append(": ");
		sb.Append(workloadsDay[Lopital.WorkloadLevel.HIGH]);
		sb.Append("\n");

		// The critical line turns red only when its count is above zero. The open and close checks
		// must match so the rich-text tag stays balanced.
		if (workloadsDay[Lopital.WorkloadLevel.CRITICAL] > 0)
		{
			sb.Append(RED_COLOR_TAG);
		}
		sb.Append(StringTable.GetInstance().GetLocalizedText("WORKLOAD_CRITICAL"));
		sb.Append(": ");
		sb.Append(workloadsDay[Lopital.WorkloadLevel.CRITICAL]);
		if (workloadsDay[Lopital.WorkloadLevel.CRITICAL] > 0)
		{
			sb.Append("</color>");
		}
		sb.Append("\n");

		m_textWorkloadsDay.GetComponentInChildren<Text>().text = sb.ToString();

		var workloadsNight = department.GetWorkloadLevels(Lopital.Shift.NIGHT);

		StringBuilder sb2 = new StringBuilder();
		sb2.Append(StringTable.GetInstance().GetLocalizedText("WORKLOAD_NONE"));
		sb2.Append(": ");
		sb2.Append(workloadsNight[Lopital.WorkloadLevel.NONE]);
		sb2.Append("\n");
		sb2.Append(StringTable.GetInstance().GetLocalizedText("WORKLOAD_LOW"));
		sb2.Append(": ");
		sb2.Append(workloadsNight[Lopital.WorkloadLevel.LOW]);
		sb2.Append("\n");
		sb2.Append(StringTable.GetInstance().GetLocalizedText("WORKLOAD_MEDIUM"));
		sb2.Append(": ");
		sb2.Append(workloadsNight[Lopital.WorkloadLevel.MEDIUM]);
		sb2.Append("\n");
		sb2.Append(StringTable.GetInstance().GetLocalizedText("WORKLOAD_HIGH"));
		sb2.Append(": ");
		sb2.Append(workloadsNight[Lopital.WorkloadLevel.HIGH]);
		sb2.Append("\n");

		// The same red highlight as for the day shift, applied to the night shift's critical line.
		if (workloadsNight[Lopital.WorkloadLevel.CRITICAL] > 0)
		{
			sb2.Append(RED_COLOR_TAG);
		}
		sb2.Append(StringTable.GetInstance().GetLocalizedText("WORKLOAD_CRITICAL"));
		sb2.Append(": ");
		sb2.Append(workloadsNight[Lopital.WorkloadLevel.CRITICAL]);
		if (workloadsNight[Lopital.WorkloadLevel.CRITICAL] > 0)
		{
			sb2.Append("</color>");
		}
		sb2.Append("\n");

		m_textWorkloadsNight.GetComponentInChildren<Text>().text = sb2.ToString();
	}

	/// <summary>
	/// An opening Unity rich-text color tag, always closed with "&lt;/color&gt;" by the code that
	/// appends it.
	/// </summary>
	private static string RED_COLOR_TAG = "<color=#e0706e>";

	/// <summary>
	/// Inspector-assigned objects whose Text component, on the object or a child, receives the
	/// built strings.
	/// </summary>
	public GameObject m_textWorkloadsDay;
	public GameObject m_textWorkloadsNight;
	public GameObject m_textWorkloadsStaff;

	public GameObject m_textClinic;
	public GameObject m_textHospitalization;
	public GameObject m_textProcedures;
	public GameObject m_textSatisfactionStaff;
	public GameObject m_textSatisfactionPatients;

	/// <summary>
	/// Each gauge object carries a GaugeController in its children that takes a current value and a
	/// maximum.
	/// </summary>
	public GameObject m_patientsGaugeWaiting;
	public GameObject m_patientsGaugeNormal;
	public GameObject m_patientsGaugeHigh;
	public GameObject m_patientsGaugeDead;

	/// <summary>
	/// The button objects must carry a Button component by the time Start runs, or the listeners
	/// cannot be attached.
	/// </summary>
	public GameObject m_buttonPreviousDay;
	public GameObject m_buttonNextDay;
	public GameObject m_todayYesterdayText;

	/// <summary>
	/// These gauges use GaugeIconsController and are fed values scaled to 100.
	/// </summary>
	public GameObject m_gaugePrestige;
	public GameObject m_gaugeEmployeeSatifaction;
	public GameObject m_gaugePatientSatisfacion;

	public GameObject m_coverPatientSatisfacion;

	/// <summary>
	/// May be left unassigned, which turns off the department tooltip.
	/// </summary>
	public GameObject m_departmentTooltip;
	public GameObject m_textProfit;

	/// <summary>
	/// The selected 1-based day. It is public, so the inspector can set it, but Update clamps it to
	/// the range 1 to the current day every frame.
	/// </summary>
	public int m_day;
}
