using GLib;
using UnityEngine;

namespace Lopital
{
	public partial class BehaviorPatient : Behavior
	{
		private void FindDoctorOrLabSpecialist( bool onlyAssignSpecialist = false )
		{
			// First, if we have samples to bring to a lab, do that ASAP.
			LabProcedure sampleToDeliver = this.GetComponent<ProcedureComponent>().m_state.m_procedureQueue.GetFirstLabSampleToDeliver();

			if ( sampleToDeliver != null )
			{
				// A pending sample comes first. The update ends here when the patient was sent
				// to the stat lab; otherwise the doctor search goes on.
				if( GetCalledToStatLab( "CONTROL_PROCEDURE_PATIENT_DELIVER_SAMPLE", sampleToDeliver, onlyAssignSpecialist ) )
					return;
			}
			
			// Now see if we need to pick up our stat lab results
			LabProcedure readyLabResult = this.GetComponent<ProcedureComponent>().m_state.m_procedureQueue.GetFirstLabProcedureWithResultReady();

			if( readyLabResult != null )
			{
				// Same gate as for sample delivery.
				if( GetCalledToStatLab("CONTROL_PROCEDURE_PATIENT_STAT_LAB_RESULTS", readyLabResult, onlyAssignSpecialist ) )
					return;
			}

			//Should we switch doctors?
			if( m_state.m_doctor.GetEntity() != null )
			{
				// The doctor is dropped only when both conditions hold: they work a different
				// shift than the current one, and they are not already busy with this patient.
				// This keeps an examination in progress from being cut off by a shift change.
				if( m_state.m_doctor.GetEntity().GetComponent<EmployeeComponent>().m_state.m_shift != DayTime.Instance.GetShift() && 
					m_state.m_doctor.GetEntity().GetComponent<BehaviorDoctor>().m_state.m_currentPatient != m_entity )
				{
					SetDoctor( null );
				}
			}

			//If the doctor was removed
			if( CheckDoctorValid() == false )
			{
				// Sending the patient to the waiting room re-validates the staff through
				// CheckStaff before anything else uses m_doctor.
				GoToWaitingRoom();
				return;
			}

			//If the observed room was removed
			if( m_state.m_waitingRoom != null && !m_state.m_waitingRoom.CheckEntity() )
				m_state.m_waitingRoom = null;

			//Try going to waiting room
			if( m_state.m_waitingRoom == null )
			{
				// GoToWaitingRoom assigns a waiting room through EnsureWaitingRoom, or makes the
				// patient leave if none can be found.
				GoToWaitingRoom();
				return;
			}

			//Are we still waiting for the examination?
			if( this.GetComponent<ProcedureComponent>().m_state.m_procedureQueue.m_plannedExaminationStates.Count > 0 )
			{
				// Check that it can be assigned now
				CheckScheduledExamination();
			}

			//Otherwise, while still undiagnosed, look for a clinic doctor
			else if( m_state.m_medicalCondition.m_diagnosedMedicalCondition == null )
				FindClinicDoctor();

			//Is there some doctor waiting for us?
			if( m_state.m_doctor != null &&
				m_state.m_labSpecialist == null &&
				m_state.m_doctor.GetEntity().GetComponent<BehaviorDoctor>().IsFree( m_entity ) &&
				m_state.m_waitingRoom.GetEntity().IsCharactersTurn( m_entity ) )
			{
				// Being picked from a common room only logs a warning. The patient is still called
				// by that doctor.
				GameDBRoomType commonRoomType = Database.Instance.GetEntry<GameDBRoomType>( "ROOM_TYPE_COMMON_ROOM" );
				
				if( m_state.m_doctor.GetEntity().GetComponent<EmployeeComponent>().m_state.m_homeRoom.GetEntity().m_roomPersistentData.m_roomType == commonRoomType )
				{
					Debug.LogWarning( "Wrong doctor seleced for walk-in patient (from common room)!" );
				}
					
				GetCalled( m_state.m_doctor.GetEntity() );
				return;
			}

			//Is there some lab specialist waiting for us?
			if( m_state.m_labSpecialist != null &&
				m_state.m_labSpecialist.GetEntity().GetComponent<BehaviorLabSpecialist>().IsFree( m_entity ) &&
				m_state.m_labSpecialist.GetEntity().GetComponent<BehaviorLabSpecialist>().IsAtWorkplace( m_state.m_labSpecialist.GetEntity().GetComponent<BehaviorLabSpecialist>().GetComponent<EmployeeComponent>() ) &&
				this.GetComponent<ProcedureComponent>().m_state.m_procedureQueue.m_plannedExaminationStates.Count > 0 )
			{
				//Is it her turn or it is radiology?
				if( m_state.m_waitingRoom.GetEntity().IsCharactersTurn( m_entity ) ||
					( m_state.m_labSpecialist.GetEntity().GetComponent<Behavior>().GetDepartment().GetDepartmentType() == Database.Instance.GetEntry<GameDBDepartment>( "DPT_RADIOLOGY" ) ) )
				{
					Room statLab = m_state.m_labSpecialist.GetEntity().GetComponent<EmployeeComponent>().m_state.m_homeRoom.GetEntity();

					if( statLab != null )
					{
						// The patient is called only when a free transport point exists in the
						// specialist's room. Otherwise the update returns without a call, and the
						// check repeats on a later update.
						TileObject transportPoint = MapScriptInterface.Instance.FindClosestFreeObjectWithTag( m_entity, null, GetComponent<GridComponent>().GetGridPosition(), statLab, "transport_point", AccessRights.PATIENT_PROCEDURE ); 
						if( transportPoint != null )
						{
							GetCalledToLabSpecialistExamination( m_state.m_labSpecialist.GetEntity() );
						}

						return;
					}
				}

				// ...otherwise go sit in the waiting room and wait
				else if( m_state.m_patientState != PatientState.WaitingSitting && m_state.m_patientState != PatientState.WaitingStandingIdle )
				{
					// Patients already seated or standing idle are left in place, so they do not
					// re-run waiting room placement on every update.
					GoToWaitingRoom();
				}
			}

			//NOW If we finished the examination and no longer need Lab Specialis
			//Try to release him
			else if( m_state.m_labSpecialist != null &&
					 this.GetComponent<ProcedureComponent>().m_state.m_procedureQueue.m_plannedExaminationStates.Count == 0 &&
					 this.GetComponent<ProcedureComponent>().m_state.m_procedureQueue.m_labProcedures.Count == 0 )
			{
				// The specialist's CurrentPatient is cleared only if it still points at this
				// patient, so a specialist who has moved on to someone else keeps that patient.
				BehaviorLabSpecialist labSpecialistBehavior = m_state.m_labSpecialist.GetEntity().GetComponent<BehaviorLabSpecialist>();

				//If he was the specialist that handles this specific patient right now
				if( labSpecialistBehavior != null && labSpecialistBehavior.CurrentPatient == m_entity )
					labSpecialistBehavior.CurrentPatient = null;

				m_state.m_labSpecialist = null;

				// The patient returns to waiting so a doctor can pick them up next.
				GoToWaitingRoom();
			}

			// This is a second chance to find a doctor, which also covers the case where
			// SetDoctor(null) above cleared an off-shift doctor.
			if( m_state.m_department != null &&
				m_state.m_doctor == null )
				FindClinicDoctor();

			//Is there some doctor waiting for us?
			if( m_state.m_labSpecialist == null &&
				m_state.m_doctor != null &&
				m_state.m_doctor.GetEntity().GetComponent<BehaviorDoctor>().IsFree( m_entity ) &&
				m_state.m_waitingRoom.GetEntity() != null && 
				m_state.m_waitingRoom.GetEntity().IsCharactersTurn( m_entity ) )
			{
				GameDBRoomType commonRoomType = Database.Instance.GetEntry<GameDBRoomType>( "ROOM_TYPE_COMMON_ROOM" );

				if( m_state.m_doctor.GetEntity().GetComponent<EmployeeComponent>().m_state.m_homeRoom.GetEntity().m_roomPersistentData.m_roomType == commonRoomType )
				{
					m_entity.LogWarning( "Common room doctor selected for a walk-in patient!" );
				}

				GetCalled( m_state.m_doctor.GetEntity() );
			}
		}

		/// <summary>
		/// Three passes are made. The first looks for a free qualified doctor, preferring the
		/// patient's waiting room. The second only checks whether a qualified doctor exists at all,
		/// busy or not, and its result is never assigned. Only when none exists does the third pass
		/// search for a free doctor with no waiting room preference.
		/// </summary>
		private void FindClinicDoctor()
		{
			// Find a doctor free right now who has the right skills, preferring a doctor with the right skills
			// in the room they are waiting in, if there is one.
			SetDoctor( MapScriptInterface.Instance.FindClosestFreeDoctorWithQualification(
				null, m_state.m_department.GetEntity(),
				m_state.m_waitingRoom == null ? null : m_state.m_waitingRoom.GetEntity(),
				this.GetComponent<WalkComponent>().GetCurrentTile(),
				this.GetComponent<WalkComponent>().GetFloorIndex(), null, m_entity,
				Database.Instance.GetEntry<GameDBEmployeeRole>("EMPL_ROLE_EXM_TRT") ) );

			// if nobody is available to treat us right now, find whether anybody will be available to treat us later on
			if( m_state.m_doctor == null )
			{
				// This variable stays null throughout, so the third search runs without a room
				// preference.
				Room room = null;
				GLib.Entity doctor = MapScriptInterface.Instance.FindClosestDoctorWithQualification(
					null,
					m_state.m_department.GetEntity(),
					m_state.m_waitingRoom == null ? room : m_state.m_waitingRoom.GetEntity(),
					this.GetComponent<WalkComponent>().GetCurrentTile(),
					this.GetComponent<WalkComponent>().GetFloorIndex(), null, false, m_entity,
					Database.Instance.GetEntry<GameDBEmployeeRole>("EMPL_ROLE_EXM_TRT") );

				// A qualified but busy doctor makes the patient keep waiting instead of being
				// given a different doctor.
				if( doctor == null )
				{
					// if no doctor that has the right skills exists at all, and we're not in a special department
					// (department can only get a doctor from common room, and the common room doctor can only treat us),
					// get the first free doctor from whatever common room exists
					SetDoctor( MapScriptInterface.Instance.FindClosestFreeDoctorWithQualification(
					null,
					m_state.m_department.GetEntity(),
					room,
					this.GetComponent<WalkComponent>().GetCurrentTile(),
					this.GetComponent<WalkComponent>().GetFloorIndex(), null, m_entity,
					Database.Instance.GetEntry<GameDBEmployeeRole>("EMPL_ROLE_EXM_TRT") ) );
				}
			}
		}

		public void UpdateStateFindQueueMachine()
		{
			// This can move the patient to the least busy emergency department. The check below
			// then rejects the patient if the department still does not take outpatients.
			EnsureDepartment();

			if( m_state.m_department == null || !m_state.m_department.GetEntity().AcceptsOutpatients() )
			{
				NotificationManager.GetInstance().AddMessage( m_entity, "NOTIF_DEPARTMENT_NOT_WORKING",
					string.Empty, string.Empty, 0, 0, 0, 0, null );
				Leave( true, false, false );
				return;
			}

			if (!EnsureWaitingRoom())
			{
				ReportMissingWaitingRoom();
				Leave(true, false, false);
				return;
			}
			
			// Only a free queue machine inside the patient's own waiting room counts.
			TileObject queueMachine = MapScriptInterface.Instance.FindClosestFreeObjectWithTag( m_entity, null, GetComponent<GridComponent>().GetGridPosition(), m_state.m_waitingRoom.GetEntity(), "queue", AccessRights.PATIENT );
			
			if( queueMachine != null )
			{
				//Add myself to a waiting room queue so that others can take my place
				m_state.m_waitingRoom.GetEntity().EnqueueCharacter( m_entity );

				// The patient is put in the waiting room queue before walking to the machine, so
				// their place in the order is fixed from the moment they head there.
				m_entity.GetComponent<WalkComponent>().SetDestination( queueMachine.GetDefaultUsePosition(), queueMachine.GetFloorIndex(), MovementType.WALKING );
				m_entity.GetComponent<UseComponent>().ReserveObject( queueMachine );
				
				SwitchState( PatientState.GoToQueueMachine );
			}
			else
			{
				// Without a free machine, the patient skips the ticket and goes straight to wait.
				GoToWaitingRoom();
			}
		}

		private void UpdateStateGoingToQueueMachine()
		{
			if( ! GetComponent<WalkComponent>().IsBusy() )
			{
				GetComponent<UseComponent>().Activate( UseComponentMode.SINGLE_USE );
				SwitchState( PatientState.UseQueueMachine );
			}	
		}

		private void UpdateStateUsingQueueMachine()
		{
			if( ! GetComponent<UseComponent>().IsBusy() )
			{
				// This flag is recorded only after the single use of the machine has finished.
				m_state.m_usedQueueMachine = true;
				GoToWaitingRoom();
			}
		}

		private void ReportMissingWaitingRoom()
		{
			if( m_state.m_labSpecialist != null )
			{
				// Radiology gets its own message. Other lab staff are named by the localized type
				// of their home room.
				if( m_state.m_labSpecialist.GetEntity().GetComponent<Behavior>().GetDepartment().GetDepartmentType() == Database.Instance.GetEntry<GameDBDepartment>( "DPT_RADIOLOGY" ) )
				{
					NotificationManager.GetInstance().AddMessage(m_entity, "NOTIF_NO_WAITING_ROOM_RADIOLOGY", string.Empty, string.Empty, 0, 0, 0, 0, null);
				}
				else if( m_state.m_labSpecialist.GetEntity().GetComponent<EmployeeComponent>().m_state.m_homeRoom != null )
				{
					string roomType = StringTable.GetInstance().GetLocalizedText( m_state.m_labSpecialist.GetEntity().GetComponent<EmployeeComponent>().m_state.m_homeRoom.GetEntity().m_roomPersistentData.m_roomType.Entry );
					NotificationManager.GetInstance().AddMessage( m_entity, "NOTIF_NO_WAITING_ROOM_LAB", roomType, string.Empty, 0, 0, 0, 0, null );
				}
				else
				{
					m_entity.LogError( "Going to a lab guy with no room." );
				}
			}
			else
			{
				string department = StringTable.GetInstance().GetLocalizedText( m_state.m_department.GetEntity().m_departmentPersistentData.m_departmentType.Entry );
				NotificationManager.GetInstance().AddMessage(m_entity, "NOTIF_NO_WAITING_ROOM", department, string.Empty, 0, 0, 0, 0, null );
			}
		}

		public void CheckStaff()
		{
			// This runs for both staff references on every EnsureWaitingRoom and GoToWaitingRoom
			// call, and drops any reference whose entity no longer exists.
			if( m_entity.GetComponent<BehaviorPatient>().m_state.m_doctor.CheckEntity() == false )
			{
				//This should never happen
				m_entity.LogError( "Patient had deleted doctor!" );
				m_entity.GetComponent<BehaviorPatient>().SetDoctor( null );
			}
			
			if( m_entity.GetComponent<BehaviorPatient>().m_state.m_labSpecialist.CheckEntity() == false )
			{
				//This should never happen
				m_entity.LogError( "Patient had deleted lab specialist!" );
				m_entity.GetComponent<BehaviorPatient>().m_state.m_labSpecialist = null;
			}
		}
		
		public void GoToWaitingRoom()
		{
			if (!EnsureWaitingRoom())
			{
				ReportMissingWaitingRoom();
				Leave(true, false, false);
				return;
			}

			// A remembered chair is forgotten if it has been destroyed or no longer stands inside
			// any room, so a new seat is searched for below.
			if ( m_state.m_chair != null && !m_state.m_chair.CheckEntity() )
			{
				m_state.m_chair = null;
			}

			if ( m_state.m_chair != null && MapScriptInterface.Instance.GetRoomAt( m_state.m_chair.GetEntity().m_state.m_position, m_state.m_chair.GetEntity().GetFloorIndex() ) == null )
			{
				m_state.m_chair = null;
			}

			CheckStaff();

			// A patient heading back to wait cannot stay a doctor's current patient. Otherwise
			// that doctor would never be treated as free for others.
			if (m_state.m_doctor != null && m_state.m_doctor.GetEntity().GetComponent<BehaviorDoctor>().CurrentPatient == m_entity)
			{
				m_entity.LogError("Released doctor of a patient that's going to waiting room");
				m_state.m_doctor.GetEntity().GetComponent<BehaviorDoctor>().CurrentPatient = null;
			}

			//If we are already sitting, that is.
			if (GetComponent<WalkComponent>().IsSitting() && GetComponent<WalkComponent>().m_state.m_objectSittingOn != null && GetComponent<WalkComponent>().m_state.m_objectSittingOn.GetEntity().HasTag("waiting") )
			{
				SwitchState( PatientState.WaitingSitting );
				m_entity.LogWarning("Already sitting!");
				return;
			}

			// Vector2i.ZERO_VECTOR serves as "no reserved tile" here and in TryToStand and the
			// calling code.
			if( m_state.m_chair == null && m_state.m_reservedWaitingRoomTile == Vector2i.ZERO_VECTOR )
			{
				//Go and seat
				TileObject sittingObj = MapScriptInterface.Instance.FindClosestFreeObjectWithTag( m_entity, null, GetComponent<GridComponent>().GetGridPosition(), m_state.m_waitingRoom.GetEntity(), "sitting", AccessRights.PATIENT );

				//Try again until a patient stands up, if not found
				if ( m_state.m_triedToSitAndFailed || !TryToSit( sittingObj ) )
				{
					if ( TryToStand() )
					{
						m_state.m_triedToSitAndFailed = false;
						
						SwitchState(PatientState.GoingToWaitingRoom);
					}
					else
					{
						// When there is neither a seat nor a free tile, the patient takes the free
						// tile closest to the room centre, reserves it and wanders there.
						Vector2i tile = MapScriptInterface.Instance.FindClosestTileToCollapseOn( m_state.m_waitingRoom.GetEntity().GetCenter().ToVector2i(), m_state.m_waitingRoom.GetEntity().GetFloorIndex() );

						GetComponent<WalkComponent>().SetDestination( tile, m_state.m_waitingRoom.GetEntity().GetFloorIndex(), MovementType.WALKING );
						m_state.m_reservedWaitingRoomTile = tile;
						MapScriptInterface.Instance.ReserveTile( tile, m_entity, m_state.m_waitingRoom.GetEntity().GetFloorIndex() );
						
						SwitchState(PatientState.Wandering);
					}
				}
			}
			else if( m_state.m_chair != null )
			{
				GetComponent<WalkComponent>().GoSit( m_state.m_chair.GetEntity(), MovementType.WALKING );
				
				SwitchState(PatientState.GoingToWaitingRoom);
			}
			else if( m_state.m_reservedWaitingRoomTile != Vector2i.ZERO_VECTOR )
			{
				GetComponent<WalkComponent>().SetDestination( m_state.m_reservedWaitingRoomTile, m_state.m_waitingRoom.GetEntity().GetFloorIndex(), MovementType.WALKING );
				
				SwitchState(PatientState.GoingToWaitingRoom);
			}
		}

		private bool EnsureDepartment()
		{
			// The default department counts as having no department. Any department that does not
			// take outpatients also triggers reassignment to the least busy emergency department.
			if ( m_state.m_department == null || m_state.m_department == MapScriptInterface.Instance.GetDefaultDepartment() || !m_state.m_department.GetEntity().AcceptsOutpatients() )
			{
				// If not at all, try to assign one, and if the department that we do find doesn't take outpatients, give up.
				// This is to prevent patients from getting lost when some departments are deleted and re-created without taking
				// into account that their patients won't have a department anymore.

				Department departmentToMoveTo = MapScriptInterface.Instance.GetLeastBusyDepartmentOfType( Database.Instance.GetEntry<GameDBDepartment>("DPT_EMERGENCY") );

				if( departmentToMoveTo != null )
				{
					// The patient is removed from the old department before being added to the new
					// one, so they are never counted in two departments.
					if( m_state.m_department != null  )
						m_state.m_department.GetEntity().RemovePatient( m_entity );
					m_state.m_department = departmentToMoveTo;
					departmentToMoveTo.AddPatient( m_entity );
					// The result can still be false if the emergency department found does not
					// take outpatients.
					return departmentToMoveTo.AcceptsOutpatients();
				}
				else
				{
					return false;
				}
			}
			else
			{
				// We have a department, it accepts outpatients, we're good to go
				return true;
			}
		}
		
		//Find a waiting room for the department or near the lab specialist's room
		private bool EnsureWaitingRoom()
		{
			// if there is no department, this doesn't make any sense
			if (m_state.m_department == null)
				return false;
			
			// Stale staff references are cleared first, because the specialist's components are
			// read below.
			CheckStaff();

			if (m_state.m_waitingRoom == null)
			{
				GameDBRoomType waitingRoomType = Database.Instance.GetEntry<GameDBRoomType>("ROOM_TYPE_WAITING");

				Room waitingRoom = null;
				// A patient with a lab specialist waits near that specialist's home room. If the
				// specialist has no home room, no waiting room is found and the method returns
				// false.
				if (m_state.m_labSpecialist != null)
				{
					EmployeeComponent labGuy = m_state.m_labSpecialist.GetEntity().GetComponent<EmployeeComponent>();
					if (labGuy.m_state.m_homeRoom != null)
					{
						waitingRoom = MapScriptInterface.Instance.FindRoomClosestToOtherRoom(waitingRoomType, labGuy.m_state.m_department.GetEntity(), labGuy.m_state.m_homeRoom.GetEntity());
					}
				}
				else
				{
					waitingRoom = MapScriptInterface.Instance.FindLeastFullRoomAroundOutpatientOffice(waitingRoomType, m_state.m_department.GetEntity());
				}

				if (waitingRoom != null)
				{
					m_state.m_waitingRoom = waitingRoom;
					// Assigning a waiting room always enqueues the patient in it as well.
					waitingRoom.EnqueueCharacter(m_entity);

					return true;
				}

				return false;
			}

			return true;
		}

		private void GetCalled( GLib.Entity doctorEntity )
		{
			//Store waiting time mapped to department and store waiting time
			Department dpt = doctorEntity.GetComponent<EmployeeComponent>().m_state.m_department.GetEntity();

			// This keeps at most 11 samples. For example, with 11 stored, the oldest is dropped
			// and then one is added, leaving 11 again.
			if( dpt.m_departmentPersistentData.m_waitingTimesDoctors.Count > 10 )
				dpt.m_departmentPersistentData.m_waitingTimesDoctors.RemoveAt( 0 );

			dpt.m_departmentPersistentData.m_waitingTimesDoctors.Add( m_state.m_continuousWaitingTime );
			// Continuous waiting restarts once a doctor calls the patient.
			m_state.m_continuousWaitingTime = 0;

			int machines = m_state.m_waitingRoom.GetEntity().GetObjectCountWithTags( new string[] { "queue" }, GetComponent<WalkComponent>().Floor );
			int queues = m_state.m_waitingRoom.GetEntity().GetObjectCountWithTags( new string[] { "queue_next" }, GetComponent<WalkComponent>().Floor );
			
			// The queue ticket flow runs only when the room on this floor has both a machine and a
			// "queue_next" object. Otherwise the patient is called straight into the office.
			if ( machines > 0 && queues > 0 )
			{
				//Someone must be waiting, let's go and use it
				
				//Reserve queue first to prevent others from taking it from us
				TileObject queueObject = m_state.m_waitingRoom.GetEntity().GetFirstObjectWithTag( "queue_next", GetComponent<WalkComponent>().Floor );

				if( queueObject != null )
				{
					// A "queue_next" user who is not in the process of being called is treated as
					// stale and removed. Otherwise that user would block the room's calling
					// system.
					if( queueObject.User != null && queueObject.User.GetComponent<BehaviorPatient>().m_state.m_patientState != PatientState.WaitingBeingCalled )
					{
						queueObject.User.LogError( "Cleared patient blocking waiting room calling system" );
						queueObject.User = null;
					}
					
					// Check that the queue has been completely cleaned up before we try to take it
					if( queueObject != null && queueObject.User == null )
					{
						BehaviorDoctor doctor = doctorEntity.GetComponent<BehaviorDoctor>();
						
						// The doctor is marked busy with this patient before the procedure starts,
						// so other patients see the doctor as taken.
						doctor.CurrentPatient = m_entity;

						//Store the doctor
						SetDoctor( doctorEntity );

						GetComponent<UseComponent>().ReserveObject( queueObject );

						GameDBProcedure procedure = Database.Instance.GetEntry<GameDBProcedure>( "CONTROL_PROCEDURE_CALL_PATIENT" );

						//Start the interaction
						GetComponent<ProcedureComponent>().StartProcedure( procedure, m_entity, m_state.m_department.GetEntity(), AccessRights.PATIENT_PROCEDURE );

						// A standing tile is freed once the patient is called, so another waiting
						// patient can use it.
						if( m_state.m_reservedWaitingRoomTile != Vector2i.ZERO_VECTOR )
						{
							MapScriptInterface.Instance.FreeTile( m_state.m_reservedWaitingRoomTile, GetComponent<WalkComponent>().GetFloorIndex() );
							m_state.m_reservedWaitingRoomTile = Vector2i.ZERO_VECTOR;
						}

						SwitchState( PatientState.WaitingBeingCalled );
					}
				}
			}

			//If nobody is handling the waiting room then try to go into the doctors office directly
			else
			{
				GameDBProcedure procedureCallDoctor = Database.Instance.GetEntry<GameDBProcedure>( "CONTROL_PROCEDURE_CALL_PATIENT_DOCTOR" );

				ProcedureSceneAvailability av = GetComponent<ProcedureComponent>().GetProcedureAvailabilty( procedureCallDoctor, m_entity, doctorEntity, AccessRights.PATIENT_PROCEDURE, doctorEntity.GetComponent<EmployeeComponent>().m_state.m_homeRoom.GetEntity() );

				if ( av == ProcedureSceneAvailability.AVAILABLE )
				{
					BehaviorDoctor doctor = doctorEntity.GetComponent<BehaviorDoctor>();

					doctor.CurrentPatient = m_entity;

					//Store the doctor
					SetDoctor( doctorEntity );

					//Start the interaction
					GetComponent<ProcedureComponent>().StartProcedure( procedureCallDoctor, m_entity, doctorEntity, null, null, AccessRights.PATIENT_PROCEDURE );

					if( m_state.m_reservedWaitingRoomTile != Vector2i.ZERO_VECTOR )
					{
						MapScriptInterface.Instance.FreeTile( m_state.m_reservedWaitingRoomTile, GetComponent<WalkComponent>().GetFloorIndex() );
						m_state.m_reservedWaitingRoomTile = Vector2i.ZERO_VECTOR;
					}

					SwitchState( PatientState.WaitingBeingCalled );
				}
				else if( av == ProcedureSceneAvailability.STAFF_UNAVAILABLE )
				{
					//if in our office all are busy then just leave
					m_state.m_waitingRoom.GetEntity().DequeueCharacter( m_entity );
					Leave( true, false, false );
				}
			}
		}

		private bool GetCalledToStatLab( string procedureName, LabProcedure labProcedure, bool onlyAssignSpecialist = false )
		{
			GameDBProcedure procedureCallToStatLab = Database.Instance.GetEntry<GameDBProcedure>( procedureName );
			Room statLab = labProcedure.m_state.m_statLab.GetEntity();
			GLib.Entity staffEntity;

			if ( statLab == null )
			{
				//The sample hasn't been associated with a stat lab yet
				GameDBExamination examination = labProcedure.m_state.m_examination.Entry.LabTestingExaminationRef.Entry;
				
				// A free specialist is preferred. A busy one is accepted only when
				// onlyAssignSpecialist is set.
				staffEntity = FindLabSpecialist( examination, true );

				//Assign any specialist, even if he's busy at the moment
				if (staffEntity == null && onlyAssignSpecialist)
				{
					staffEntity = FindLabSpecialist(examination, false);
				}
			}
			else
			{
				// Once a sample is tied to a stat lab, only a specialist assigned to that room is
				// used.
				staffEntity = MapScriptInterface.Instance.FindLabSpecialistAssingedToRoom( statLab.m_roomPersistentData.m_department.GetEntity(), statLab, true );
			}

			if ( staffEntity != null )
			{
				//Store waiting time mapped to department and store waiting time
				
				Department dpt = staffEntity.GetComponent<EmployeeComponent>().m_state.m_department.GetEntity();

				// This uses the same 11-entry cap as for doctors. Note that the waiting time is
				// not reset on this path unless the patient is actually sent.
				if( dpt.m_departmentPersistentData.m_waitingTimesSpecialists.Count > 10 )
					dpt.m_departmentPersistentData.m_waitingTimesSpecialists.RemoveAt( 0 );

				dpt.m_departmentPersistentData.m_waitingTimesSpecialists.Add( m_state.m_continuousWaitingTime );

				m_state.m_labSpecialist = staffEntity;

				// In assign-only mode, or without a waiting room, the specialist is recorded but
				// the patient is not called.
				if ( m_state.m_waitingRoom != null && !onlyAssignSpecialist )
				{
					staffEntity.GetComponent<BehaviorLabSpecialist>().CurrentPatient = m_entity;

					m_state.m_waitingRoom.GetEntity().DequeueCharacter( m_entity );
					m_state.m_chair = null;
					
					//Start the interaction, we can treat lab procedures as offices here as lab teck cannot switch to traveling
					GetComponent<ProcedureComponent>().StartProcedure( procedureCallToStatLab, m_entity, null, null, staffEntity, AccessRights.STAFF );

					m_state.m_continuousWaitingTime = 0;
					SwitchState( PatientState.GoingToStatLab );
					return true;
				}
				
				if (onlyAssignSpecialist)
				{
					return false;
				}
			}

			return false;
		}

		public GLib.Entity FindLabSpecialist( GameDBExamination examination, bool hasToBeFree )
		{
			GLib.Entity labSpecialist = null;

			// The first room tag that yields a specialist wins. The fallback department is
			// searched only when the patient's own department has none.
			foreach (string tag in examination.Procedure.RequiredRoomTags)
			{
				labSpecialist = MapScriptInterface.Instance.FindLabSpecialistAssingedToARoomTag(m_entity, m_state.m_department.GetEntity(), tag, examination.Procedure.RequiredStatLabQualificationRef, Database.Instance.GetEntry<GameDBEmployeeRole>("EMPL_ROLE_LAB"), hasToBeFree, DayTime.Instance.GetShift());

				if (labSpecialist != null)
					break;
			}

			if (labSpecialist == null && examination.Procedure.FallbackLabDepartmentRef != null)
			{
				Department fallbackDepartment = MapScriptInterface.Instance.GetDepartmentOfType(examination.Procedure.FallbackLabDepartmentRef.Entry);

				foreach (string tag in examination.Procedure.RequiredRoomTags)
				{
					labSpecialist = MapScriptInterface.Instance.FindLabSpecialistAssingedToARoomTag(m_entity, fallbackDepartment, tag, examination.Procedure.RequiredStatLabQualificationRef, Database.Instance.GetEntry<GameDBEmployeeRole>("EMPL_ROLE_LAB"), hasToBeFree, DayTime.Instance.GetShift());

					if (labSpecialist != null)
						break;
				}
			}

			return labSpecialist;
		}

		private void UpdateWaitingTimeModifiers()
		{
			// A wait under 1 hour adds the short-wait modifier, and a wait over 2 hours swaps it
			// for long-wait. A wait of 1 to 2 hours, inclusive, changes nothing.
			float waitingTimeHours = DayTime.Instance.RealTimeSecondsToIngameTimeHours(m_state.m_waitingTime);

			//If there is a short wait, triggered here
			if (waitingTimeHours < 1.0f)
			{
				this.GetComponent<MoodComponent>().AddSatisfactionModifier("SAT_MOD_SHORT_WAIT");
			}

			// if there is a long wait, triggered here.
			if (waitingTimeHours > 2.0f)
			{
				// If we had short wait, then remove the modifier and make it a long wait
				if (GetComponent<MoodComponent>().HasSatisfactionModifier("SAT_MOD_SHORT_WAIT"))
				{
					this.GetComponent<MoodComponent>().RemoveSatisfactionModifier("SAT_MOD_SHORT_WAIT");
				}

				this.GetComponent<MoodComponent>().AddSatisfactionModifier("SAT_MOD_LONG_WAIT");
			}
		}

		public void CheckPlayerControlTimes(float playerControledTime)
		{
			float playerControledTimeHours = DayTime.Instance.RealTimeSecondsToIngameTimeHours(playerControledTime);

			// Exactly 1.0 hours matches neither branch, so the modifiers are left as they are.
			if ( playerControledTimeHours < 1.0f )
			{
				if (!GetComponent<MoodComponent>().HasSatisfactionModifier("SAT_MOD_CARED_FOR"))
				{
					if (GetComponent<MoodComponent>().HasSatisfactionModifier("SAT_MOD_NEGLECTED"))
					{
						GetComponent<MoodComponent>().RemoveSatisfactionModifier("SAT_MOD_NEGLECTED");
					}

					this.GetComponent<MoodComponent>().AddSatisfactionModifier("SAT_MOD_CARED_FOR");
				}
			}
			else if( playerControledTimeHours > 1.0f )
			{
				if (!GetComponent<MoodComponent>().HasSatisfactionModifier("SAT_MOD_NEGLECTED"))
				{
					if (GetComponent<MoodComponent>().HasSatisfactionModifier("SAT_MOD_CARED_FOR"))
					{
						GetComponent<MoodComponent>().RemoveSatisfactionModifier("SAT_MOD_CARED_FOR");
					}

					this.GetComponent<MoodComponent>().AddSatisfactionModifier("SAT_MOD_NEGLECTED");
				}
			}

			// This threshold is independent of the modifiers above. Hospitalized patients never
			// unlock the achievement.
			if (playerControledTimeHours > 2.1f)
			{
				if (!GetComponent<HospitalizationComponent>().IsHospitalized())
				{
					AchievementManager.Instance.UnlockCustomAchievement(Database.Instance.GetEntry<GameDBAchievement>("ACHIEVEMENT_HELLO_ANYBODY"));
				}
			}
		}

		private void GetCalledToLabSpecialistExamination( GLib.Entity labSpecialist )
		{
			//Store waiting time mapped to department and store waiting time
			Department dpt = labSpecialist.GetComponent<EmployeeComponent>().m_state.m_department.GetEntity();
			
			// This uses the same 11-entry cap as for doctors and stat labs.
			if( dpt.m_departmentPersistentData.m_waitingTimesSpecialists.Count > 10 )
				dpt.m_departmentPersistentData.m_waitingTimesSpecialists.RemoveAt( 0 );
			
			dpt.m_departmentPersistentData.m_waitingTimesSpecialists.Add( m_state.m_continuousWaitingTime );
			m_state.m_continuousWaitingTime = 0;
			
			// The machine is searched across the patient's whole department, not only the waiting
			// room.
			TileObject machine = MapScriptInterface.Instance.FindClosestObjectWithTag( this.GetComponent<WalkComponent>().GetCurrentTile(), this.GetComponent<WalkComponent>().GetFloorIndex(), m_state.m_department.GetEntity(), "queue", AccessRights.PATIENT, null, false, true, false, false );

			if ( labSpecialist.GetComponent<EmployeeComponent>().m_state.m_homeRoom != null &&
			     labSpecialist.GetComponent<EmployeeComponent>().m_state.m_homeRoom.GetEntity().m_roomPersistentData.m_roomType.Entry == Database.Instance.GetEntry<GameDBRoomType>( "ROOM_TYPE_STAT_LAB" ) )
			{
				Debug.LogError( "Called to examination, but technologist is from stat lab!" );
			}

			//If there is a free machine then start using it
			if ( machine != null )
			{
				//first set new state, to prevent character from checking for ourselves
				BehaviorLabSpecialist labTech = labSpecialist.GetComponent<BehaviorLabSpecialist>();
				// This is set before the call procedure starts, so the specialist is not treated
				// as free for this or any other patient.
				labTech.CurrentPatient = m_entity;

				GameDBProcedure procedure = Database.Instance.GetEntry<GameDBProcedure>( "CONTROL_PROCEDURE_CALL_PATIENT" );
				
				//Start the interaction
				GetComponent<ProcedureComponent>().StartProcedure( procedure, m_entity, m_state.m_department.GetEntity(), AccessRights.PATIENT_PROCEDURE );

				if( m_state.m_reservedWaitingRoomTile != Vector2i.ZERO_VECTOR )
				{
					MapScriptInterface.Instance.FreeTile( m_state.m_reservedWaitingRoomTile, GetComponent<WalkComponent>().GetFloorIndex() );
					m_state.m_reservedWaitingRoomTile = Vector2i.ZERO_VECTOR;
				}

				SwitchState( PatientState.WaitingBeingCalled );
			}
			//Otherwise go to his office
			else
			{
				//first set new state, to prevent character from checking for ourselves
				BehaviorLabSpecialist labTech = labSpecialist.GetComponent<BehaviorLabSpecialist>();
				labTech.CurrentPatient = m_entity;

				// Without a machine, the patient walks directly to the specialist's office.
				GoToOffice();
			}
		}

		private bool TryToSit( TileObject chairObject )
		{
			// Returns false for a missing chair, an object without a grid component, or the chair
			// the patient is already sitting on.
			if ( chairObject != null && chairObject.GetComponent<GridComponent>() != null && !GetComponent<WalkComponent>().IsSittingOn( chairObject ) )
			{
				GetComponent<WalkComponent>().GoSit( chairObject, MovementType.WALKING );
				m_state.m_chair = chairObject;

				SwitchState( PatientState.WaitingGoingToChair );

				return true;
			}
			else
			{
				return false;
			}
		}

		private bool TryToStand()
		{
			Vector2i gridPos = MapScriptInterface.Instance.GetRandomFreePosition( m_state.m_waitingRoom.GetEntity(), GetAccessRights() );

			// A returned ZERO_VECTOR means no free position was found. On success, the tile is
			// reserved before the patient walks to it.
			if ( gridPos != Vector2i.ZERO_VECTOR )
			{
				MapScriptInterface.Instance.ReserveTile( gridPos, m_entity, m_state.m_waitingRoom.GetEntity().GetFloorIndex() );
				m_state.m_reservedWaitingRoomTile = gridPos;

				GetComponent<WalkComponent>().SetDestination( gridPos, m_state.m_waitingRoom.GetEntity().GetFloorIndex(), MovementType.WALKING );

				return true;
			}
			else
			{
				return false;
			}
		}
	}
}
