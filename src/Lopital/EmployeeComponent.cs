/*
 * Holds an employee's saved state in m_state and keeps it in step with the map, the database and
 * the entity's other components. Workplace flow: FindWorkplace either claims a desk for the
 * employee's shift through SetWorkspaceObject, which then recomputes roles with CacheRoleCount, or
 * falls back to GoToCommonRoom. ResetWorkspace releases everything a claim set up. Update
 * recomputes the salary on every call. Experience feeds levels, and levels feed specializations,
 * notifications and salary. Role permissions are bits in m_allowedRolesFlags: ResetRoles rebuilds
 * them, and CacheRoleCount only clears them.
 */
using System;
using System.Collections.Generic;
using GLib;
using UnityEngine;

namespace Lopital
{
	/// <summary>
	/// Desk ownership is stored on the desk's TileObject, with a separate owner for the day and the
	/// night shift, so claim and release code must only touch the slot for this employee's own
	/// shift.
	/// </summary>
	public class EmployeeComponent : GLib.Component
	{
		/// <summary>
		/// Everything GetPersistentData returns for saving; other code reads and writes these
		/// fields directly.
		/// </summary>
		public EmployeeComponentPersistentData m_state;
		/// <summary>
		/// Set only by CacheRoleCount and kept outside m_state, so it is not returned for saving
		/// and stays 0 until CacheRoleCount runs.
		/// </summary>
		private int m_cachedRoleCount;

		/// <summary>
		/// A new employee starts at efficiency 1 and level 1 with every role bit set;
		/// CacheRoleCount or ResetRoles later clears the roles that do not apply.
		/// </summary>
		public EmployeeComponent( Entity parent ) : base( parent )
		{
			m_state = new EmployeeComponentPersistentData();
			m_state.m_efficiency = 1.0f;
			m_state.m_level = 1;
			m_state.m_supervisedEmployees = new List<EntityIDPointer<Entity>>();
			m_state.m_allowedRolesFlags = uint.MaxValue;
		}

		/// <summary>
		/// The given state is kept as is; FixCompatibility fills in the fields that are zero or
		/// null.
		/// </summary>
		public EmployeeComponent( Entity parent, EmployeeComponentPersistentData state ) : base( parent )
		{
			m_state = state;
		}

		/// <summary>
		/// Each check maps a zero, negative or null field to the value the first constructor uses.
		/// A saved mask of 0 therefore returns as all roles allowed, not as no roles.
		/// </summary>
		public void FixCompatibility()
		{
			if( m_state.m_supervisedEmployees == null )
			{
				m_state.m_supervisedEmployees = new List<EntityIDPointer<Entity>>();
			}

			if(m_state.m_efficiency <= 0)
			{
				m_state.m_efficiency = 1.0f;
			}

			if(m_state.m_level <= 0)
			{
				m_state.m_level = 1;
			}

			if(m_state.m_allowedRolesFlags == 0)
			{
				m_state.m_allowedRolesFlags = uint.MaxValue;
			}

			// An unset employee type is inferred from the behavior component, tested in this
			// order; an entity with none of the four listed behaviors becomes a janitor.
			if( m_state.m_employeeType == 0 )
			{
				if( m_entity.GetComponent<BehaviorDoctor>() != null )
				{
					m_state.m_employeeType = LopitalTypes.CharacterDoctor;
				}
				else if( m_entity.GetComponent<BehaviorNurse>() != null )
				{
					m_state.m_employeeType = LopitalTypes.CharacterNurse;
				}
				else if( m_entity.GetComponent<BehaviorLabSpecialist>() != null )
				{
					m_state.m_employeeType = LopitalTypes.CharacterLabSpecialist;
				}
				else if( m_entity.GetComponent<BehaviorParamedic>() != null )
				{
					m_state.m_employeeType = LopitalTypes.CharacterParamedic;
				}
				else
				{
					m_state.m_employeeType = LopitalTypes.CharacterJanitor;
				}
			}

			// The skill set is repaired last and needs the owning entity.
			m_state.m_skillSet.FixCompatibility( m_entity );
		}

		/// <summary>
		/// Counts the roles whose allowed occupations include this employee's occupation. It never
		/// grants a role, it only clears bits: a role is cleared when the occupation does not
		/// match, or when it matches but the skill or workspace check fails. Example: three roles,
		/// two matching the occupation and one of those lacking skill, gives a count of 2 with two
		/// bits cleared. The count still includes matching roles whose bit was cleared.
		/// </summary>
		public void CacheRoleCount()
		{
			m_cachedRoleCount = 0;

			foreach( var role in Database.Instance.GetEntries<GameDBEmployeeRole>() )
			{
				if( HasOccupationForRole( role ) )
				{
					m_cachedRoleCount++;

					if( !HasSkillForRole( role ) || !HasWorkspaceForRole( role ) )
					{
						SetAllowedRole( role.FlagBit, false );
					}
				}
				else
				{
					SetAllowedRole( role.FlagBit, false );
				}
			}
		}

		// SERIALIZABLE_METHOD
		public override object GetPersistentData()
		{
			return m_state;
		}

		/// <summary>
		/// Salary is recomputed on every update rather than being cached.
		/// </summary>
		public override void Update( float deltaTime )
		{
			ComputeSalary();
		}

		/// <summary>
		/// Salary is base plus level pay plus hiring extra. The hiring extra is hiredLevel times a
		/// value interpolated between the per-level min and max by the stored randomization,
		/// truncated to int. Example: min 10, max 30, randomization 0.5 and hired level 2 give 2 *
		/// (10 + 0.5 * 20) = 40.
		/// </summary>
		public void ComputeSalary()
		{
			GameDBOccupation occ = m_entity.GetComponent<CharacterPersonalInfoComponent>().m_personalInfo.m_occupation.Entry;

			int staffingExperiencePay = (int)(m_state.m_hiredLevel * ( occ.SalaryHiredExtraPerLevelMin + m_state.m_hiredSalaryRandomization * ( occ.SalaryHiredExtraPerLevelMax - occ.SalaryHiredExtraPerLevelMin ) ));
			int levelPay = occ.SalaryPerLevel * m_state.m_level;

			// A loyal employee who levelled up after hiring gets 20% less level pay. The
			// multiplication runs before the integer division: 155 loses 3100 / 100 = 31 and
			// becomes 124.
			if(m_state.m_leveledUpAfterHire && m_entity.GetComponent<PerkComponent>().m_perkSet.HasPerk( "PERK_LOYAL" ))
			{
				// The hidden perk is revealed on the first salary update where the condition
				// holds; after that, HasHiddenPerk stops the repeated reveal.
				if(m_entity.GetComponent<PerkComponent>().m_perkSet.HasHiddenPerk( "PERK_LOYAL" ))
				{
					m_entity.GetComponent<PerkComponent>().RevealPerk( "PERK_LOYAL", m_entity.GetComponent<Behavior>().IsBookmarked() );
				}

				levelPay -= 20 * levelPay / 100;
			}

			m_state.m_salary = (occ.SalaryBase + levelPay + staffingExperiencePay);
		}

		// cleanup all associated components, pointers to workspace stuff
		public void ResetWorkspace( bool resetRoom = false )
		{
			if( MapScriptInterface.Instance.GetTileReservedBy( m_state.m_workPlacePosition, m_state.m_workPlaceFloorIndex ) == m_entity )
			{
				MapScriptInterface.Instance.FreeTile( m_state.m_workPlacePosition, m_state.m_workPlaceFloorIndex );
			}
			if( m_state.m_workDesk.GetEntity() != null 
				&& m_state.m_workDesk.GetEntity().m_state.m_workspaceOwnerDay == m_entity )
			{
				m_state.m_workDesk.GetEntity().m_state.m_workspaceOwnerDay = null;
			}
			if( m_state.m_workDesk.GetEntity() != null
			    && m_state.m_workDesk.GetEntity().m_state.m_workspaceOwnerNight == m_entity )
			{
				m_state.m_workDesk.GetEntity().m_state.m_workspaceOwnerNight = null;
			}
			// Must run while m_workDesk is still set, because GetWorkChair finds the chair through
			// the desk.
			ResetWorkChair();
			m_state.m_workDesk = null;
			// FindWorkplace treats a null desk together with the zero position as "search for a
			// workspace".
			m_state.m_workPlacePosition = Vector2i.ZERO_VECTOR; //important, otherwise they will fake-attach to non-existing workspace, avoid this

			if( resetRoom )
			{
				m_state.m_homeRoom = null;
			}
		}

		/// <summary>
		/// Only clears the chair's user when that user is this employee, so someone else sitting
		/// there is left alone.
		/// </summary>
		public void ResetWorkChair()
		{
			if( GetWorkChair() != null && GetWorkChair().User == m_entity ) // if employee current employee, reset him
			{
				GetWorkChair().User = null;
			}
		}

		// find workspace (using database etc.)
		public void FindWorkplace()
		{
			// A desk reference whose entity is gone is dropped first, so the branches below see it
			// as having no workspace.
			if( m_state.m_workDesk != null && m_state.m_workDesk.GetEntity() == null ) // was deleted?
			{
				m_state.m_workDesk = null;
				m_state.m_workPlacePosition = Vector2i.ZERO_VECTOR;
			}

			if (m_state.m_homeRoom != null && !m_state.m_homeRoom.GetEntity().GetEquipmentOk ()) { // check for required equipment (e.g. common room lost its chairs, move employees from there)
				ResetWorkspace (true); // also can go back to the room we just left, e.g. salesman when he does nothing, has no workspace
				GoToCommonRoom ();
            } else if (m_state.m_workDesk == null && m_state.m_workPlacePosition == Vector2i.ZERO_VECTOR && m_state.m_homeRoom.GetEntity() != null ) { // find chair (no workspace, but ok home room)
                // The search starts at the walk destination on the stored floor and uses the
                // behavior's department, so it looks near where the employee is heading.
                TileObject ws = MapScriptInterface.Instance.FindClosestWorkspace( m_entity.GetComponent<WalkComponent>().GetDestinationTile(), m_state.m_workPlaceFloorIndex, m_entity.GetComponent<Behavior>().GetDepartment(), m_entity.GetComponent<Behavior>().GetWorkspaceRoomTag(), m_state.m_shift, this );
				if( ws != null )
				{
					// A workspace found outside any room is not claimed; the employee is sent to
					// the common room instead.
					Room foundWorkspaceRoom = MapScriptInterface.Instance.GetRoomAt( ws.m_state.m_position, ws.GetFloorIndex() );
					if( foundWorkspaceRoom != null )
					{
                        SetWorkspaceObject( ws );
                    }
                    else
                    {
                        m_state.m_homeRoom = null; // go back to common room
                        GoToCommonRoom();
                    }
				}
				else
				{
					m_state.m_homeRoom = null; // go back to common room
					GoToCommonRoom();
				}
			} else if( m_state.m_workDesk == null && m_state.m_workPlacePosition == Vector2i.ZERO_VECTOR && m_state.m_homeRoom.GetEntity() == null ) // nurse who is free , salesman... try to go to some room
			{
				// With no home room, the search starts at the current tile and floor and uses the
				// department stored in m_state rather than the behavior's department.
				TileObject ws = MapScriptInterface.Instance.FindClosestWorkspace( m_entity.GetComponent<WalkComponent>().GetCurrentTile(), m_entity.GetComponent<WalkComponent>().GetFloorIndex(), m_state.m_department.GetEntity(), m_entity.GetComponent<Behavior>().GetWorkspaceRoomTag(), m_state.m_shift, this );
				if( ws != null )
				{
                    SetWorkspaceObject( ws );
                }
				else
				{
					GoToCommonRoom(); // ugly bug ('nurse without workplace' walking on place)
				}
			}
			else if(m_state.m_workDesk != null)
            {
				ResetNoWorkSpaceFlags(); // otherwise he shouts forever even if he is assigned to existing workspace, e.g. when he was Nurse and then was changed to doctor in spec room, GoToCommonRoom() sets new report timer, but this code can call first - every frame,
				
				// The home room and work position are re-derived from the desk on every call, so
				// moving the desk moves them as well.
				m_state.m_homeRoom = MapScriptInterface.Instance.GetRoomAt(m_state.m_workDesk.GetEntity().m_state.m_position, m_state.m_workDesk.GetEntity().GetFloorIndex());
                if(m_state.m_shift == Shift.DAY)
                {
                    m_state.m_workPlacePosition = m_state.m_workDesk.GetEntity().GetDefaultUseTile();
                }
                else
                {
                    m_state.m_workPlacePosition = m_state.m_workDesk.GetEntity().GetDefaultUseTile();
                }                
			}
		}

		/// <summary>
		/// Claims the desk in the slot for this employee's shift, stores the desk, use tile and
		/// floor, and walks there only if the behavior allows it.
		/// </summary>
		private void SetWorkspaceObject(TileObject deskObject)
		{
			if( m_state.m_shift == Shift.DAY )
			{
				deskObject.m_state.m_workspaceOwnerDay = m_entity;
			}
			else
			{
				deskObject.m_state.m_workspaceOwnerNight = m_entity;
			}
			m_state.m_workDesk = deskObject;
			Vector2i wp = deskObject.GetDefaultUseTile();
			m_state.m_workPlacePosition = wp;
			m_state.m_workPlaceFloorIndex = deskObject.GetFloorIndex();
			
			if (m_entity.GetComponent<Behavior>().ShouldMoveToNewWorkspace())
			{
				m_entity.GetComponent<WalkComponent>().SetDestination(m_state.m_workPlacePosition, deskObject.GetFloorIndex(), MovementType.WALKING);       // do not END actions!
			}

            ResetNoWorkSpaceFlags(); // reset bubble etc.
            // The home room must be set before CacheRoleCount, because HasWorkspaceForRole reads
            // the home room type.
            m_state.m_homeRoom = MapScriptInterface.Instance.GetRoomAt(deskObject.m_state.m_position, deskObject.GetFloorIndex());
            CacheRoleCount();
        }

		// workspace to retrieve object from
		public TileObject GetWorkChair()
		{
			if( m_state.m_workDesk == null )
			{
				return null;
			}

			if( m_state.m_workDesk.GetEntity() == null )
			{
				m_entity.LogError( "Had to delete broken workplace!" );
				m_state.m_workDesk = null;
				return null;
			}

			// assume it was saved/loaded correctly
			Vector2i wu = m_state.m_workDesk.GetEntity().GetDefaultUseTile();
			TileObject co = MapScriptInterface.Instance.GetCenterObjectAt( wu, m_state.m_workDesk.GetEntity().GetFloorIndex() );
			if( co != null && co.HasTag( "office_chair" ) )
			{
				return co;
			}

			return null;
		}

		// everyone can be there, this should be always available "room required"
		public void GoToCommonRoom()
		{
			GameDBRoomType commonRoomType = Database.Instance.GetEntry<GameDBRoomType>( "ROOM_TYPE_COMMON_ROOM" );
			m_state.m_homeRoom = MapScriptInterface.Instance.FindValidRoomWithType( commonRoomType, m_state.m_department.GetEntity() );

            if(!m_state.m_noWorkSpaceReported && !(m_entity.GetComponent<BehaviorJanitor>() != null || IsFired()) )
			{
				NotificationManager.GetInstance().AddMessage( m_entity, "NOTIF_NO_WORKSPACE" );
				m_state.m_noWorkSpaceReported = true;
			}

			if( m_state.m_homeRoom != null )
			{
				// The random free staff-accessible tile becomes the work position, which is
				// nonzero in most cases, so FindWorkplace's search branches stop running until
				// something resets it.
				m_state.m_workPlacePosition = MapScriptInterface.Instance.GetRandomFreePosition( m_state.m_homeRoom.GetEntity(), AccessRights.STAFF );
				m_state.m_workPlaceFloorIndex = m_state.m_homeRoom.GetEntity().GetFloorIndex();
			}
			else
			{
				// No common room was found, so m_homeRoom is now null and the long-wait flag is
				// raised.
				m_state.m_noWorkSpaceForLongTime = true;
			}
		}

		// assign to workplace where point is located (for auto-generated employees from database)
		public void SetWorkplace(Vector2i position, int floorIndex, Shift shift, TileObject workspaceObject = null)
		{
			TileObject workplaceObject = workspaceObject;
			if (workplaceObject == null) {
				workplaceObject = Hospital.Instance.m_floors [floorIndex].m_tileObjects [position.m_x, position.m_y].m_attachmentObject;
			}
			if( workplaceObject == null && Hospital.Instance.m_floors[floorIndex].m_tileObjects[position.m_x, position.m_y].m_centerObject != null && Hospital.Instance.m_floors[floorIndex].m_tileObjects[position.m_x, position.m_y].m_centerObject.HasTag("janitor_workspace") ) // janitors etc.
			{
				workplaceObject = Hospital.Instance.m_floors[floorIndex].m_tileObjects[position.m_x, position.m_y].m_centerObject;
			}

			if( workplaceObject != null )
			{
				// Only DAY and NIGHT claim the desk; any other shift value leaves both owner slots
				// untouched.
				switch (shift)
				{
					case Shift.DAY:
						workplaceObject.m_state.m_workspaceOwnerDay = m_entity;
						break;
					case Shift.NIGHT:
						workplaceObject.m_state.m_workspaceOwnerNight = m_entity;
						break;
				}
				m_state.m_shift = shift;
				m_state.m_workDesk = workplaceObject;
				Vector2i wp = workplaceObject.GetDefaultUseTile();
				m_state.m_workPlacePosition = wp;
				if (m_entity.GetComponent<Behavior>().ShouldMoveToNewWorkspace())
				{
					m_entity.GetComponent<WalkComponent>().SetDestination(m_state.m_workPlacePosition, floorIndex, MovementType.WALKING);       // do not END actions!
				}
            }

            m_state.m_workPlaceFloorIndex = floorIndex; // set anyway, useful for searches
		}

		/// <summary>
		/// Resets efficiency and rolls the day's commute: 0.25 to 2.0 with the long-commute perk,
		/// otherwise 0.125 plus up to 0.125.
		/// </summary>
		public void OnDayStart()
		{
			m_state.m_efficiency = 1.0f;

			if( m_entity.GetComponent<PerkComponent>().m_perkSet.HasPerk( "PERK_LONG_COMMUTE" ) )
			{
				m_state.m_commuteTime = UnityEngine.Random.Range( 0.25f, 2.0f );
			}
			else
			{
				m_state.m_commuteTime = 0.125f + UnityEngine.Random.Range( 0.0f, 0.125f );
			}

			// The integer overload of Random.Range excludes its upper bound, so values 0 to 99 are
			// drawn and below 4 gives a 4% chance per day shift. A hangover means a commute of 2
			// to 4, half efficiency and a mood modifier. The perk is revealed, with a
			// notification, only while it is still hidden.
			if( m_entity.GetComponent<PerkComponent>().m_perkSet.HasPerk( "PERK_ALCOHOLISM" ) && m_state.m_shift == Shift.DAY && UnityEngine.Random.Range( 0, 100 ) < 4 )
			{
				m_state.m_commuteTime = 2.0f + UnityEngine.Random.Range( 0.0f, 2.0f );
				m_state.m_efficiency = 0.5f;

				if( m_entity.GetComponent<PerkComponent>().m_perkSet.HasHiddenPerk( "PERK_ALCOHOLISM" ) )
				{
					NotificationManager.GetInstance().AddMessage( m_entity, "NOTIF_EMPLOYEE_GOT_DRUNK" );
					m_entity.GetComponent<PerkComponent>().m_perkSet.RevealPerk( "PERK_ALCOHOLISM" );
				}

				m_entity.GetComponent<MoodComponent>().AddSatisfactionModifier( "SAT_MOD_HUNGOVER" );
			}
		}

		public bool HasSkill(string skillDatabaseID)
		{
			return m_state.m_skillSet.HasSkill(skillDatabaseID);
		}

		public bool HasSkill(GameDBSkill gameDBSkill)
		{
			return m_state.m_skillSet.HasSkill(gameDBSkill);
		}

		/// <summary>
		/// Returns on the first skill the set contains; an empty array gives false.
		/// </summary>
		public bool HasAnySkill( DatabaseEntryRef<GameDBSkill>[] skills )
		{
			for(int i = 0; i < skills.Length; ++i)
			{
				if(m_state.m_skillSet.HasSkill( skills[i].Entry ))
				{
					return true;
				}
			}

			return false;
		}

		public float GetSkillLevel(string skillDatabaseID)
		{
			return m_state.m_skillSet.GetSkillLevel(skillDatabaseID);
		}

		public float GetSkillLevel(GameDBSkill gameDBSkill)
		{
			return m_state.m_skillSet.GetSkillLevel(gameDBSkill);
		}


		/// <summary>
		/// A skill the employee does not have gets no points and also adds no experience.
		/// </summary>
		public void AddSkillPoints(string skillDatabaseID, int points)
		{
			Skill skill = m_state.m_skillSet.GetSkill( Database.Instance.GetEntry<GameDBSkill>( skillDatabaseID ) );

			if(skill != null)
			{
				skill.AddPoints( points, m_entity );
				AddExperiencePoints( points );
			}
		}

		/// <summary>
		/// Assumes at least one qualification exists at index 0.
		/// </summary>
		public void AddSkillPointsToMainQualification( int points )
		{
			m_state.m_skillSet.m_qualifications[ 0 ].AddPoints( points, m_entity );
			AddExperiencePoints( points );
		}

		/// <summary>
		/// Points are scaled by the tweakable rate percent and truncated before the perk factor.
		/// Example: 50 points at rate 150 give 75; a fast learner gets 75 * 110 / 100 = 82 and a
		/// slow learner 67.
		/// </summary>
		public void AddExperiencePoints( int points )
		{
			float pointsMultiplied = points * ( Database.Instance.GetEntry<GameDBTweakableFloat>( "LEVELING_RATE_PERCENT" ).Value / 100.0f );
			if(m_entity.GetComponent<PerkComponent>().m_perkSet.HasPerk( "PERK_FAST_LEARNER" ))
			{
				m_state.m_points += ((int)pointsMultiplied) * 110 / 100;
			}
			else if(m_entity.GetComponent<PerkComponent>().m_perkSet.HasPerk( "PERK_SLOW_LEARNER" ))
			{
				m_state.m_points += ((int)pointsMultiplied) * 90 / 100;
			}
			else
			{
				m_state.m_points += ( int ) pointsMultiplied;
			}
			// Doctors cap at level 5 and everyone else at 3. At the cap, points keep piling up
			// without levelling.
			int maxLevel = m_entity.GetComponent<BehaviorDoctor>() != null ? 5 : 3;
			// A single if, so one call raises the level by at most one. Surplus points carry over:
			// 390 + 30 becomes level + 1 with 20 points left.
			if(m_state.m_points >= GetPointsNeededForNextLevel() && m_state.m_level < maxLevel)
			{
				m_state.m_points -= GetPointsNeededForNextLevel();
				m_state.m_level++;
				m_state.m_leveledUpAfterHire = true;
				if( m_entity.GetComponent<PerkComponent>().m_perkSet.HasHiddenPerk( "PERK_FAST_LEARNER" ) )
				{
					m_entity.GetComponent<PerkComponent>().m_perkSet.RevealPerk( "PERK_FAST_LEARNER" );
				}
				if( m_entity.GetComponent<PerkComponent>().m_perkSet.HasHiddenPerk( "PERK_SLOW_LEARNER" ) )
				{
					m_entity.GetComponent<PerkComponent>().m_perkSet.RevealPerk( "PERK_SLOW_LEARNER" );
				}

				// Level 2 always uses the first-specialization message; level 4 uses the
				// second-specialization message for doctors only.
				string notifID = "NOTIF_CHARACTER_LEVELED_UP";
				if(m_state.m_level == 2)
				{
					notifID = "NOTIF_CHARACTER_LEVELED_UP_FIRST_SPECIALIZATION";
				}
				else if(m_state.m_level == 4 && m_entity.GetComponent<BehaviorDoctor>() != null)
				{
					notifID = "NOTIF_CHARACTER_LEVELED_UP_SECOND_SPECIALIZATION";
				}
				//level up for each role
				if (m_entity.GetComponent<BehaviorDoctor>() != null)
				{
					// A doctor's missing specializations are filled in by level: the first above
					// level 1, and the second above level 3 from the department type, but only
					// once the first exists.
					if(m_state.m_level > 1 && m_state.m_skillSet.m_specialization1 == null)
					{
						m_state.m_skillSet.AddFirstSpecialization();
					}
					if(m_state.m_level > 3 && m_state.m_skillSet.m_specialization1 != null && m_state.m_skillSet.m_specialization2 == null)
					{
                        m_state.m_skillSet.AddSecondSpecialization(m_state.m_department.GetEntity().GetDepartmentType(), 1.0f);
                    }

					// The localization arrays are indexed by level, with index 0 unused; the
					// doctor array covers levels up to 5, the others up to 3, matching the caps.
					NotificationManager.GetInstance().AddMessage( m_entity, notifID, StringTable.GetInstance().GetLocalizedText(sm_levelLocalizationIDsDoctor[m_state.m_level]) ); // levelPic, levelPicSlovak...
				}
				else if(m_entity.GetComponent<BehaviorNurse>() != null)
				{
					if(m_state.m_level > 1 && m_state.m_skillSet.m_specialization1 == null)
					{
						GameDBSkill[] skills = { Database.Instance.GetEntry<GameDBSkill>( "SKILL_NURSE_SPEC_RECEPTIONIST" ), Database.Instance.GetEntry<GameDBSkill>( "SKILL_NURSE_SPEC_MEDICAL_SURGERY" ), Database.Instance.GetEntry<GameDBSkill>( "SKILL_NURSE_SPEC_CLINICAL_SPECIALIST" ) };
						// The integer Random.Range excludes the upper bound, so each listed
						// specialization is equally likely.
						m_state.m_skillSet.m_specialization1 = new Skill( skills[ UnityEngine.Random.Range( 0, skills.Length ) ], 1.0f );
					}
					NotificationManager.GetInstance().AddMessage( m_entity, notifID, StringTable.GetInstance().GetLocalizedText(sm_levelLocalizationIDsNurse[m_state.m_level]) );
				}
				else if( m_entity.GetComponent<BehaviorLabSpecialist>() != null )
				{
					if( m_state.m_level > 1 && m_state.m_skillSet.m_specialization1 == null )
					{
						GameDBSkill[] skills = { Database.Instance.GetEntry<GameDBSkill>( "SKILL_LAB_SPECIALIST_SPEC_BIOCHEMISTRY" ), Database.Instance.GetEntry<GameDBSkill>( "SKILL_LAB_SPECIALIST_SPEC_USG" ), Database.Instance.GetEntry<GameDBSkill>( "SKILL_LAB_SPECIALIST_SPEC_CARDIOLOGY" ), Database.Instance.GetEntry<GameDBSkill>( "SKILL_LAB_SPECIALIST_SPEC_NEUROLOGY" ) };
						m_state.m_skillSet.m_specialization1 = new Skill( skills[ UnityEngine.Random.Range( 0, skills.Length ) ], 1.0f );
					}
					NotificationManager.GetInstance().AddMessage( m_entity, notifID, StringTable.GetInstance().GetLocalizedText( sm_levelLocalizationIDsLabSpecialist[ m_state.m_level ] ) );
				}
				else if (m_entity.GetComponent<BehaviorJanitor>() != null)
				{
					// no specialization, no second level
					NotificationManager.GetInstance().AddMessage( m_entity, notifID, StringTable.GetInstance().GetLocalizedText(sm_levelLocalizationIDsJanitor[m_state.m_level]) );
				}
				else
				{
					// Any behavior not handled above, paramedics among them, gets the generic
					// message.
					NotificationManager.GetInstance().AddMessage( m_entity, "NOTIF_CHARACTER_LEVELED_UP", "TODO" );
				}

			}
		}

		/// <summary>
		/// The same 400 points are needed at every level.
		/// </summary>
		public int GetPointsNeededForNextLevel()
		{
			return 400;
		}
		

		// check boss, update modifier - call every FN
		public void CheckBossModifiers()
		{
			Entity supervisor = m_state.m_supervisor != null ? m_state.m_supervisor.GetEntity() : null;
			if(supervisor != null) // has boss
			{
				if( supervisor.GetComponent<PerkComponent>().m_perkSet.HasPerk( "PERK_GOOD_BOSS" ) )
				{
					// The achievement unlock is attempted on every call while the supervisor has
					// the perk.
					AchievementManager.Instance.UnlockCustomAchievement( Database.Instance.GetEntry<GameDBAchievement>( "ACHIEVEMENT_RIGHT_BOSS" ) );
					if( supervisor.GetComponent<PerkComponent>().m_perkSet.HasHiddenPerk( "PERK_GOOD_BOSS" ) )
					{
						supervisor.GetComponent<PerkComponent>().m_perkSet.RevealPerk( "PERK_GOOD_BOSS" );
					}

					if( m_entity.GetComponent<MoodComponent>().HasSatisfactionModifier( "SAT_MOD_HAS_BOSS" ) )
					{
						m_entity.GetComponent<MoodComponent>().RemoveSatisfactionModifier( "SAT_MOD_HAS_BOSS" );
					}

					m_entity.GetComponent<MoodComponent>().AddSatisfactionModifier( "SAT_MOD_GOOD_BOSS" );

				}
				else
				{
					if( m_entity.GetComponent<MoodComponent>().HasSatisfactionModifier( "SAT_MOD_GOOD_BOSS" ) )
					{
						m_entity.GetComponent<MoodComponent>().RemoveSatisfactionModifier( "SAT_MOD_GOOD_BOSS" );
					}

					m_entity.GetComponent<MoodComponent>().AddSatisfactionModifier( "SAT_MOD_HAS_BOSS" );
				}

				// remove general case in any case
				if( m_entity.GetComponent<MoodComponent>().HasSatisfactionModifier( "SAT_MOD_NO_BOSS" ) )
				{
					m_entity.GetComponent<MoodComponent>().RemoveSatisfactionModifier( "SAT_MOD_NO_BOSS" );
				}
			}
			else // no boss
			{
				if( m_entity.GetComponent<MoodComponent>().HasSatisfactionModifier( "SAT_MOD_HAS_BOSS" ) )
				{
					m_entity.GetComponent<MoodComponent>().RemoveSatisfactionModifier( "SAT_MOD_HAS_BOSS" );
				}

				if( m_entity.GetComponent<MoodComponent>().HasSatisfactionModifier( "SAT_MOD_GOOD_BOSS" ) )
				{
					m_entity.GetComponent<MoodComponent>().RemoveSatisfactionModifier( "SAT_MOD_GOOD_BOSS" );
				}

				m_entity.GetComponent<MoodComponent>().AddSatisfactionModifier( "SAT_MOD_NO_BOSS" );
			}
		}

		/// <summary>
		/// Adds the depressed modifier on every call while the perk is present; the reveal happens
		/// only while the perk is hidden.
		/// </summary>
		public void CheckMoodModifiers(bool isBookmarked)
		{
			if( m_entity.GetComponent<PerkComponent>().m_perkSet.HasPerk( "PERK_DEPRESSED" ) )
			{
				if( m_entity.GetComponent<PerkComponent>().m_perkSet.HasHiddenPerk( "PERK_DEPRESSED" ) )
				{
					m_entity.GetComponent<PerkComponent>().RevealPerk( "PERK_DEPRESSED", isBookmarked );
				}

				m_entity.GetComponent<MoodComponent>().AddSatisfactionModifier( "SAT_MOD_DEPRESSED" );
			}
		}

		/// <summary>
		/// Does nothing without a home room. Otherwise, a free decoration object in the home room
		/// reachable by staff switches the mood to nice, and its absence switches it to ugly, each
		/// removing the opposite modifier.
		/// </summary>
		public void CheckRoomSatisfactionBonuses()
		{
			var employee = m_entity.GetComponent<EmployeeComponent>();
			if(employee.m_state.m_homeRoom != null)
			{
				TileObject decoration = MapScriptInterface.Instance.FindClosestFreeObjectWithTag( m_entity, null, m_entity.GetComponent<GridComponent>().GetGridPosition(), employee.m_state.m_homeRoom.GetEntity(), "decoration", AccessRights.STAFF );
				if(decoration != null) // NICE
				{
					if(m_entity.GetComponent<MoodComponent>().HasSatisfactionModifier("SAT_MOD_UGLY_ENVIRONMENT"))
					{
						m_entity.GetComponent<MoodComponent>().RemoveSatisfactionModifier("SAT_MOD_UGLY_ENVIRONMENT");
					}
					m_entity.GetComponent<MoodComponent>().AddSatisfactionModifier("SAT_MOD_NICE_ENVIRONMENT");
				}
				else // UGLY
				{
					if(m_entity.GetComponent<MoodComponent>().HasSatisfactionModifier("SAT_MOD_NICE_ENVIRONMENT"))
					{
						m_entity.GetComponent<MoodComponent>().RemoveSatisfactionModifier("SAT_MOD_NICE_ENVIRONMENT");
					}
					m_entity.GetComponent<MoodComponent>().AddSatisfactionModifier("SAT_MOD_UGLY_ENVIRONMENT");
				}
			}
		}

		// recompute home room from employee work place
		public void UpdateHomeRoom()
		{
			if( m_state.m_workDesk != null && m_state.m_workDesk.GetEntity() != null ) // in room
			{
				m_state.m_homeRoom = MapScriptInterface.Instance.GetRoomAt( m_state.m_workDesk.GetEntity().m_state.m_position, m_state.m_workDesk.GetEntity().m_state.m_floorIndex );
			}
			else // outside the room, but walking through it - we cannot have UNASSIGNED state in room
			{
				Room r = MapScriptInterface.Instance.GetRoomAt( m_entity.GetComponent<WalkComponent>() );
				if(r != null && r.GetEquipmentOk() ) // cannot home to room where there are no chairs (common room etc.)
				{
					m_state.m_homeRoom = r;
				}
			}
		}

		/// <summary>
		/// The old department must still be in m_state when RemoveCharacter runs, so the order of
		/// the first two lines matters.
		/// </summary>
		public void SwitchDepartment(Department department)
		{
			m_state.m_department.GetEntity().RemoveCharacter( m_entity );
			m_state.m_department = department;
			m_state.m_department.GetEntity().AddCharacter( m_entity );
			Hospital.Instance.ValidateDepartments();
			// Called without resetRoom, so the home room survives and SwitchDressCodeColors still
			// sees the old room type.
			ResetWorkspace(); // reset, go home

			SwitchDressCodeColors(department);
        }

		/// <summary>
		/// Each profession reads its own dress code category from the new department and applies
		/// one colour to coat, pants and top. Doctors pick on-call or clinic colours by the current
		/// home room type. A behavior not listed keeps its colours but is still marked dirty and
		/// reverted.
		/// </summary>
		public void SwitchDressCodeColors( Department department )
		{
			//if we are switching, department, update the dreescode
			if( m_entity.GetComponent<BehaviorNurse>() != null )
			{
				GameDBColor dressCode = department.m_departmentPersistentData.m_dressCodes[ DressCodeCategories.DRESS_CODE_NURSES ];

				m_entity.GetComponent<AnimModelComponent>().m_state.m_defaultClothes.m_colorClothesCoat = new Vector3( dressCode.R, dressCode.G, dressCode.B );
				m_entity.GetComponent<AnimModelComponent>().m_state.m_defaultClothes.m_colorClothesPants = new Vector3( dressCode.R, dressCode.G, dressCode.B );
				m_entity.GetComponent<AnimModelComponent>().m_state.m_defaultClothes.m_colorClothesTop = new Vector3( dressCode.R, dressCode.G, dressCode.B );
			}
			else if( m_entity.GetComponent<BehaviorDoctor>() != null )
			{
				GameDBColor dressCode;
				if(GetHomeRoomType() == Database.Instance.GetEntry<GameDBRoomType>( "ROOM_TYPE_ON_CALL_ROOM" ))
				{
					dressCode = department.m_departmentPersistentData.m_dressCodes[ DressCodeCategories.DRESS_CODE_DOCTORS_ON_CALL ];
				}
				else
				{
					dressCode = department.m_departmentPersistentData.m_dressCodes[ DressCodeCategories.DRESS_CODE_DOCTORS_CLINIC ];
				}

				m_entity.GetComponent<AnimModelComponent>().m_state.m_defaultClothes.m_colorClothesCoat = new Vector3( dressCode.R, dressCode.G, dressCode.B );
				m_entity.GetComponent<AnimModelComponent>().m_state.m_defaultClothes.m_colorClothesPants = new Vector3( dressCode.R, dressCode.G, dressCode.B );
				m_entity.GetComponent<AnimModelComponent>().m_state.m_defaultClothes.m_colorClothesTop = new Vector3( dressCode.R, dressCode.G, dressCode.B );
			}
			else if( m_entity.GetComponent<BehaviorLabSpecialist>() != null )
			{
				GameDBColor dressCode = department.m_departmentPersistentData.m_dressCodes[ DressCodeCategories.DRESS_CODE_TECHNOLOGISTS ];

				m_entity.GetComponent<AnimModelComponent>().m_state.m_defaultClothes.m_colorClothesCoat = new Vector3( dressCode.R, dressCode.G, dressCode.B );
				m_entity.GetComponent<AnimModelComponent>().m_state.m_defaultClothes.m_colorClothesPants = new Vector3( dressCode.R, dressCode.G, dressCode.B );
				m_entity.GetComponent<AnimModelComponent>().m_state.m_defaultClothes.m_colorClothesTop = new Vector3( dressCode.R, dressCode.G, dressCode.B );
			}
			else if( m_entity.GetComponent<BehaviorJanitor>() != null )
			{
				GameDBColor dressCode = department.m_departmentPersistentData.m_dressCodes[ DressCodeCategories.DRESS_CODE_JANITORS ];

				m_entity.GetComponent<AnimModelComponent>().m_state.m_defaultClothes.m_colorClothesCoat = new Vector3( dressCode.R, dressCode.G, dressCode.B );
				m_entity.GetComponent<AnimModelComponent>().m_state.m_defaultClothes.m_colorClothesPants = new Vector3( dressCode.R, dressCode.G, dressCode.B );
				m_entity.GetComponent<AnimModelComponent>().m_state.m_defaultClothes.m_colorClothesTop = new Vector3( dressCode.R, dressCode.G, dressCode.B );
			}
			m_entity.GetComponent<AnimModelComponent>().m_colorsDirty = true;
			m_entity.GetComponent<AnimModelComponent>().RevertToDefaultClothes(); // reload vertex colors
		}

		/// <summary>
		/// Idle means only one thing here: the home room is a common room.
		/// </summary>
		public bool IsIdleEmployee()
		{
			var commonRoomType = Database.Instance.GetEntry<GameDBRoomType>("ROOM_TYPE_COMMON_ROOM" );
			if( m_state.m_homeRoom != null && m_state.m_homeRoom.GetEntity() != null && m_state.m_homeRoom.GetEntity().m_roomPersistentData.m_roomType == commonRoomType ) // idle is only known employee - common room
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// The fired flag makes this idempotent: the notification, bubble, mood modifier and
		/// statistic happen only on the first call.
		/// </summary>
		public void GetFired()
		{
			if(!m_state.m_fired)
			{
				m_state.m_fired = true;
				NotificationManager.GetInstance().AddMessage( m_entity, "NOTIF_CHARACTER_FIRED" );

				m_entity.GetComponent<SpeechComponent>().SetBubble( "BUBBLE_FIRED" ,10.0f );
				m_entity.GetComponent<MoodComponent>().AddSatisfactionModifier( "SAT_MOD_FIRED" );

				PlayerStatistics.Instance.IncrementStatistic( "STAT_FIRE", 1 );
			}
		}

		public bool IsFired()
		{
			return m_state.m_fired;
		}

		public float GetFirstQualificationLevel()
		{
			return m_state.m_skillSet.GetFirstQualificationLevel();
		}

		/// <summary>
		/// Starts at 50 plus half the total satisfaction. Example: satisfaction 60 gives 80, plus 5
		/// for a good boss gives 85, and night owl on a day shift gives 65. Night owl and early
		/// bird together cancel out on either shift.
		/// </summary>
		private float GetEfficiencyPercent()
		{
			PerkComponent pc = m_entity.GetComponent<PerkComponent>();

			float eff = m_entity.GetComponent<MoodComponent>().GetTotalSatisfaction()*0.5f + 50.0f; // interpolation between 50-100

			Entity supervisor = m_state.m_supervisor != null ? m_state.m_supervisor.GetEntity() : null;
			if(supervisor != null)
			{
				if( supervisor.GetComponent<PerkComponent>().m_perkSet.HasPerk( "PERK_GOOD_BOSS" ) )
				{
					eff += 5.0f;
				}
			}

            if (pc.m_perkSet.HasPerk("PERK_NIGHT_OWL"))
            {
                if (m_state.m_shift == Shift.DAY)
                {
                    eff -= 20.0f;
                }
                else
                {
                    eff += 20.0f;
                }
            }

            if (pc.m_perkSet.HasPerk("PERK_EARLY_BIRD"))
            {
                if (m_state.m_shift == Shift.DAY)
                {
                    eff += 20.0f;
                }
                else
                {
                    eff -= 20.0f;
                }
            }

			return eff;
		}

		// multiplyer 0.5-2
		public float GetEfficiencyTimeMultiplier()
		{
			// The inverse of the percent: 80 gives 1.25 and 125 gives 0.8, so higher efficiency
			// shortens timed work.
			return 100.0f / GetEfficiencyPercent();
		}

		public float GetAnyApplicableSkillLevel( DatabaseEntryRef<GameDBSkill>[] requiredSkills )
		{
			return m_state.m_skillSet.GetAnyApplicableSkillLevel( requiredSkills );
		}

		// add training to any "OR" combination skill
		public void AddPointsToAnyApplicableSkillLevel( DatabaseEntryRef<GameDBSkill>[] requiredSkills, int value )
		{
			m_state.m_skillSet.AddPointsToAnyApplicableSkillLevel( requiredSkills, value, m_entity );
			// Experience is added with the full value whether or not a matching skill received
			// points.
			AddExperiencePoints( value );
		}

		// is in common room OR if it's under clinic department
		// if not sure acts like he belongs to clinic, because his workspace is not assigned yet
		public bool IsClinicEmployee()
		{
			return m_state.m_homeRoom == null || m_state.m_homeRoom.GetEntity().m_roomPersistentData.m_roomType.Entry.AcceptsOutpatients || m_state.m_homeRoom.GetEntity().m_roomPersistentData.m_roomType.Entry == Database.Instance.GetEntry<GameDBRoomType>( "ROOM_TYPE_RECEPTION" );
		}

        public bool HasValidHomeRoom()
        {
            return m_state.m_homeRoom != null && m_state.m_homeRoom.GetEntity().m_roomPersistentData.m_valid == RoomValidity.OK;
        }

		/// <summary>
		/// Returns null when there is no home room.
		/// </summary>
		public GameDBRoomType GetHomeRoomType()
		{
			if( m_state.m_homeRoom == null )
			{
				return null;
			}

			return m_state.m_homeRoom.GetEntity().m_roomPersistentData.m_roomType.Entry;
		}

		// gets number of roles whose occupation matches the employee
		public int GetRoleCount()
		{
			return m_cachedRoleCount;
		}

		// checks if employee<->occupation mapping is valid (this would actually not be possible..., should be set in editor: "role_occupation_mapping")
		public bool HasOccupationForRole(GameDBEmployeeRole employeeRole)
		{
			if(m_entity.GetComponent<CharacterPersonalInfoComponent>() != null)
			{
				var occupation = m_entity.GetComponent<CharacterPersonalInfoComponent>().m_personalInfo.m_occupation.Entry;

				if(occupation != null)
				{
					foreach( var allowedOcc in employeeRole.AllowedOccupations )
					{
						if(allowedOcc.Entry == occupation)
						{
							return true;
						}
					}
				}
			}

			return false;
		}

		// has skill for at least one of roles - if no reason to check skills, returnes true
		public bool HasSkillForRole(GameDBEmployeeRole employeeRole)
		{
			if(m_state.m_department.GetEntity() != null)
			{
				// emergency doctor (can be also in ICU etc., very rare)
				// emergency doctor has no effective specialization
				bool isEmergencyDoctor = m_state.m_department.GetEntity().m_departmentPersistentData.m_departmentType == Database.Instance.GetEntry<GameDBDepartment>( "DPT_EMERGENCY" );

				if( employeeRole.NoSkillRequiredOnEmergency && employeeRole.OnlyHospitalization && isEmergencyDoctor && GetHomeRoomType() == Database.Instance.GetEntry<GameDBRoomType>( "ROOM_TYPE_NURSES_STATION" ) ) // emergency general practitioner do not need skills if he stays in his nurse station room
				{
					return true;
				}

				// for this case we have check - surgery requires emergency skill, or any other. Or combinations as GP>SURG, ortopedy>SURG etc.
				if(employeeRole == Database.Instance.GetEntry<GameDBEmployeeRole>( "EMPL_ROLE_SURGERY" ))
				{
					if(isEmergencyDoctor)
					{
						return HasSkill( "SKILL_DOC_SPEC_ACUTE_MEDICINE" );
					}
					else // check other departments
					{
						var departments = Database.Instance.GetEntries<GameDBDepartment>();
						foreach(var department in departments)
						{
							if(department.SurgerySpecialization != null) // surgery requires department and this department can perform surgery
							{
								if(HasSkill( department.SurgerySpecialization.Entry ))
								{
									return true;
								}
							}
						}

						return false;
					}
				}

				if(employeeRole.RequiredSkills != null)
				{
					if(HasAnySkill( employeeRole.RequiredSkills ) == false)
					{
						return false;
					}
				}
			}

			return true;
		}

		// has correct workplace
		public bool HasWorkspaceForRole(GameDBEmployeeRole employeeRole)
		{
			if(m_state.m_homeRoom.GetEntity() != null)
			{
                var homeRoomType = GetHomeRoomType();
                bool isDutyRoom = homeRoomType == Database.Instance.GetEntry<GameDBRoomType>("ROOM_TYPE_ON_CALL_ROOM") ||
                                  homeRoomType == Database.Instance.GetEntry<GameDBRoomType>("ROOM_TYPE_NURSES_STATION") || 
                                  homeRoomType == Database.Instance.GetEntry<GameDBRoomType>("ROOM_TYPE_COMMON_ROOM");
                
                // Hospitalization-only roles need a duty room, unless the role also waives skills
                // in emergency.
                if( employeeRole.OnlyHospitalization && isDutyRoom == false && employeeRole.NoSkillRequiredOnEmergency == false )
				{
					return false;
				}

                if( employeeRole.OnlyClinic && !Department.IsRoomClinicRoom( m_state.m_homeRoom.GetEntity().m_roomPersistentData.m_department.GetEntity().GetDepartmentType(), homeRoomType ) )
				{
					return false;
				}

				if(employeeRole.OnlySpecializedDepartments)
				{
					if(m_state.m_department.GetEntity().GetDepartmentType() == Database.Instance.GetEntry<GameDBDepartment>( "DPT_EMERGENCY" ) || m_state.m_department.GetEntity().GetDepartmentType() == Database.Instance.GetEntry<GameDBDepartment>("DPT_ICU") )
					{
						return false;
					}
				}

				if( employeeRole.BlockedOnICU && ( m_state.m_department.GetEntity().GetDepartmentType() == Database.Instance.GetEntry<GameDBDepartment>( "DPT_ICU" ) ) )
				{
					return false;
				}
			}

			return true;
		}

		// check if role was assigned to him
		public bool HasRole(GameDBEmployeeRole employeeRole)
		{
			return (m_state.m_allowedRolesFlags & employeeRole.FlagBit) != 0;
		}

		// set role
		public void SetAllowedRole(uint flagBit, bool allowed)
		{
			if(allowed)
			{
				m_state.m_allowedRolesFlags |= flagBit;
			}
			else
			{
				m_state.m_allowedRolesFlags &= ~flagBit;
			}
		}

		/// <summary>
		/// Clears each role's bit and then sets it back only when the occupation matches, the role
		/// is not AlwaysChecked, and either the skill check passes or the emergency exception
		/// applies. AlwaysChecked roles therefore always end cleared. Unlike CacheRoleCount, it
		/// does not check the workspace.
		/// </summary>
		public void ResetRoles()
		{
			foreach(var employeeRole in Database.Instance.GetEntries<GameDBEmployeeRole>())
			{
				// no roles for non-existing ones etc.
				SetAllowedRole(employeeRole.FlagBit, false);

				// has occ OK?
				if(HasOccupationForRole( employeeRole ) && employeeRole.AlwaysChecked == false)
				{
					if(HasSkillForRole( employeeRole ) || ( employeeRole.NoSkillRequiredOnEmergency && m_entity.GetComponent<Behavior>().GetDepartment().GetDepartmentType() == Database.Instance.GetEntry<GameDBDepartment>( "DPT_EMERGENCY" ) && !IsClinicEmployee() ))
					{
						SetAllowedRole(employeeRole.FlagBit, true); // nurse specialization must be validated

						// The department is revalidated once for every role granted.
						m_entity.GetComponent<Behavior>().GetDepartment().Validate(); // when nurse gets this role, he overrides doctor with different department
					}
				}
			}
		}

		/// <summary>
		/// Clearing m_noWorkSpaceReported lets GoToCommonRoom send its notification again.
		/// </summary>
		public void ResetNoWorkSpaceFlags()
		{
			m_entity.GetComponent<SpeechComponent>().HideBubble();

			m_state.m_noWorkSpaceReported = false;
			m_state.m_noWorkSpaceForLongTime = false;
			m_state.m_noWorkSpaceTimeCounter = 0.0f;
		}

		public void SetReserved(string procedureLocID, Entity patient)
		{
			m_state.m_reservedByPatient = patient;
			m_state.m_reservedForProcedureLocID = procedureLocID;
		}

		/// <summary>
		/// Returns empty text once the patient entity is gone; otherwise a leading space, then the
		/// localized procedure, then " - " and the patient's full name.
		/// </summary>
		public string GetReservationText()
		{
			if( m_state.m_reservedByPatient.GetEntity() == null )
			{
				return string.Empty;
			}

			return " " + StringTable.GetInstance().GetLocalizedText(m_state.m_reservedForProcedureLocID) + " - " + m_state.m_reservedByPatient.GetEntity().GetComponent<CharacterPersonalInfoComponent>().m_personalInfo.GetFullName();
		}

		/// <summary>
		/// Mask bits that belong to no database role are ignored. The notification is sent again on
		/// every call while no role bit is set.
		/// </summary>
		public void CheckAnyRoleAssigned()
		{
			foreach(var role in Database.Instance.GetEntries<GameDBEmployeeRole>())
			{
				if((m_state.m_allowedRolesFlags & role.FlagBit) > 0)
				{
					return;
				}
			}

			NotificationManager.GetInstance().AddMessage( m_entity, "NOTIF_NO_ROLES" );
		}

		/// <summary>
		/// Employees of the radiology or lab departments get the emergency department's chief as
		/// supervisor when that chief exists, and their boss modifiers are then recomputed;
		/// everyone else is left unchanged.
		/// </summary>
		public void CheckChiefNodiagnoseDepartment()
		{
			Department emergencyDepartment = MapScriptInterface.Instance.GetDepartmentOfType( Database.Instance.GetEntry<GameDBDepartment>("DPT_EMERGENCY") );

			if(emergencyDepartment.m_departmentPersistentData.m_chiefDoctor != null)
			{
				if( m_state.m_department.GetEntity().GetDepartmentType() == Database.Instance.GetEntry<GameDBDepartment>( "DPT_RADIOLOGY" ) || m_state.m_department.GetEntity().GetDepartmentType() == Database.Instance.GetEntry<GameDBDepartment>( "DPT_LAB" ) )
				{
					m_state.m_supervisor = emergencyDepartment.m_departmentPersistentData.m_chiefDoctor;
					CheckBossModifiers();
				}
			}
		}

        // Get employee with whom the workspace is shared
        // Used in AI for nurses to go home after he finishes night shift or vice-versa
        public Entity GetOppositeShiftEmployee()
        {
            // Returns null when the desk entity is gone; a shift other than DAY or NIGHT throws.
            TileObject currentWorkplace = m_state.m_workDesk.GetEntity();
            if (currentWorkplace != null)
            {
                switch (m_state.m_shift)
                {
                    case Shift.DAY:
                        return currentWorkplace.GetWorkspaceOwner(Shift.NIGHT); // day ends, he goes to night people
                    case Shift.NIGHT:
                        return currentWorkplace.GetWorkspaceOwner(Shift.DAY);
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            return null;
        }

		/// <summary>
		/// Indexed by level; index 0 is never shown because levels start at 1.
		/// </summary>
		public static string [] sm_levelLocalizationIDsDoctor = { "NONE", "DOCTOR_LEVEL_1", "DOCTOR_LEVEL_2", "DOCTOR_LEVEL_3", "DOCTOR_LEVEL_4", "DOCTOR_LEVEL_5" };
		public static string[] sm_levelLocalizationIDsNurse = { "NONE", "NURSE_LEVEL_1", "NURSE_LEVEL_2", "NURSE_LEVEL_3" };
		public static string[] sm_levelLocalizationIDsLabSpecialist = { "NONE", "LAB_SPECIALIST_LEVEL_1", "LAB_SPECIALIST_LEVEL_2", "LAB_SPECIALIST_LEVEL_3" };
		public static string[] sm_levelLocalizationIDsJanitor = { "NONE", "JANITOR_LEVEL_1", "JANITOR_LEVEL_2", "JANITOR_LEVEL_3" };
	}
}
