/*
 * Handles the map editor's per-frame mouse and key input. It places prefabs on the current floor
 * or on every non-roof floor, charging the hospital budget. It places or deletes a composite
 * object that has been picked up, re-creating its attachments on placement and paying a refund on
 * deletion. With no tool active, a click picks up objects or selects rooms, and the cursor
 * position drives hover highlighting. The methods share m_mouseTilePosition, m_hoverOverObject and
 * m_mouseMode with the MapEditorController singleton's editor state, database ID and orientation,
 * and the state set by one click decides which update path runs on later frames.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class MapEditorUIController : MonoBehaviour
{
	// Does all the checks for placing a prefab
	private void UpdatePlacingOrMovingPrefab()
    {
		// Read every frame, so the preview follows the prefab being moved, then the selected
		// database prefab for the current orientation, then the user prefab copy, in that order.
		Lopital.Prefab currentPrefab = this.GetCurrentPrefab();
		
		// Check for all floors
		bool isAllFloorsPlacement = PrefabManager.sm_instance.m_selectedGameDBPrefab != null && PrefabManager.sm_instance.m_selectedGameDBPrefab.AllFloors;
		
		// A database prefab flagged AllFloors takes the else branch, which validates and builds at
		// the same tile on every non-roof floor; any other prefab uses the current floor only.
		if (!isAllFloorsPlacement)
        {
        	// The result is kept in m_lastLocationValid so it is still available outside this
        	// frame's checks.
        	this.m_lastLocationValid = currentPrefab.CanBePlaced(Lopital.Hospital.Instance.GetCurrentFloor(), this.m_mouseTilePosition, false, 31);
			// Colour choice: a result CanPlacePrefab rejects gives NOT_VALID,
			// ALLOWED_ADDS_FOUNDATIONS or ALLOWED_CROPS_ROOM gives PLACING_WITH_FOUNDATIONS, and
			// anything else gives VALID. The end corner is the mouse tile plus size minus (2,2),
			// so size (5,4) at (10,10) ends at (13,12).
			this.UpdateTileSelection(this.m_mouseTilePosition, this.m_mouseTilePosition + currentPrefab.m_persistentData.m_size - new GLib.Vector2i(2, 2), (!this.CanPlacePrefab(this.m_lastLocationValid, true)) ? MapEditorUIController.SelectionValidationHighlighting.NOT_VALID : ((this.m_lastLocationValid != Lopital.PlacementValidationResult.ALLOWED_ADDS_FOUNDATIONS && this.m_lastLocationValid != Lopital.PlacementValidationResult.ALLOWED_CROPS_ROOM) ? MapEditorUIController.SelectionValidationHighlighting.VALID : MapEditorUIController.SelectionValidationHighlighting.PLACING_WITH_FOUNDATIONS), true);
			MapEditorController.sm_instance.CurrentFloorRenderer.Prefab = currentPrefab;
			MapEditorController.sm_instance.CurrentFloorRenderer.m_prefabPosition = this.m_mouseTilePosition;
			
			// CanPlacePrefab is evaluated again with the same arguments as for the highlight, so
			// colour and clickability agree.
			if (this.CanPlacePrefab(this.m_lastLocationValid, true))
			{
				if (Input.GetMouseButtonDown(0))
				{
	                // Re-placing a moved prefab skips the budget check and spending, uses
	                // m_selectedEdge instead of the current orientation, and passes null where the
	                // purchase path passes the selected database prefab.
	                if (MapEditorController.sm_instance.m_mapEditorState == MapEditorState.MovingPrefab)
                    {
						currentPrefab.Instantiate(Lopital.Hospital.Instance.GetCurrentFloor(), this.m_mouseTilePosition, this.m_selectedEdge, null, null, 31, false);
						
						// After the move the current floor's objects are dirtied and the three
						// accessibility passes rerun, so drawing and accessibility data reflect
						// the new layout.
						Lopital.Hospital.Instance.GetCurrentFloor().DirtyAllObjects();
						Lopital.Hospital.Instance.GetCurrentFloor().ValidateAccessibility();
						Lopital.Hospital.Instance.GetCurrentFloor().ValidateAccessibilityPatients();
						Lopital.Hospital.Instance.GetCurrentFloor().UpdateElevatorAccessibility();
						
						MapEditorController.sm_instance.m_objectMover.OnPrefabPlaced();
						this.m_buildingPanel.GetComponent<BuildingPanelController>().SetPrefabPanelToolHighlight(BuildingPanelController.PrefabSelectionTools.PICKER);
               	        // Clearing the selection and switching to CreatingPrefabToMove with
               	        // Rectangle mode sends the editor back to picking the next prefab, and the
               	        // return keeps the purchase code below from also running.
               	        PrefabManager.sm_instance.m_selectedGameDBPrefab = null;
						
               	        MapEditorController.sm_instance.SetState(MapEditorState.CreatingPrefabToMove, string.Empty);
                        this.m_mouseMode = MapEditorUIController.MouseSelectionMode.Rectangle;
                        return;
                    }

					// Only the sign of the balance is checked, not the prefab's cost: a balance of
					// 10 with a cost of 500 passes, and Spend is still called with 500.
					if (Lopital.Hospital.Instance.m_state.m_budget.m_currentBalance <= 0)
					{
						UISoundManager.sm_instance.PlaySoundEvent("SFX_UI_FORBIDDEN", 1f);
						this.m_textBalance.GetComponent<Blinker>().Blink();
						return;
					}

					// The purchase uses the current orientation and the selected database prefab,
					// which is null for a user prefab copy.
					currentPrefab.Instantiate(Lopital.Hospital.Instance.GetCurrentFloor(), this.m_mouseTilePosition, MapEditorController.sm_instance.m_currentObjectOrientation, null, PrefabManager.sm_instance.m_selectedGameDBPrefab, 31, false);

                    // The event and the statistic are raised before the money is spent.
                    Lopital.GlobalEventManager.Instance.OnGlobalEvent(new Lopital.GlobalEvent
					{
						m_eventType = Lopital.GlobalEventType.GAME_MODE_PREFAB_PLACED
					});

					PlayerStatistics.Instance.IncrementStatistic("STAT_BUILD_PREFAB_ROOMS", 1);

					// A positive database Cost is charged and shown; otherwise the prefab's
					// computed m_costEstimation is used, e.g. Cost 0 with an estimation of 750
					// charges 750 and shows "$750".
					if (PrefabManager.sm_instance.m_selectedGameDBPrefab != null && PrefabManager.sm_instance.m_selectedGameDBPrefab.Cost > 0)
					{
						Lopital.Hospital.Instance.Spend(PrefabManager.sm_instance.m_selectedGameDBPrefab.Cost, Lopital.ExpenseCategory.BUILDING);
						
						Lopital.NotificationManager.GetInstance().AddFloatingIngameNotification(this.m_mouseTilePosition, "$" + PrefabManager.sm_instance.m_selectedGameDBPrefab.Cost, Color.white);
					}
					else
					{
						Debug.LogWarning("Prefab uses computed cost estimation");
						Lopital.Hospital.Instance.Spend(currentPrefab.m_costEstimation, Lopital.ExpenseCategory.BUILDING);
						
						Lopital.NotificationManager.GetInstance().AddFloatingIngameNotification(this.m_mouseTilePosition, "$" + currentPrefab.m_costEstimation, Color.white);
					}
				}
			}
			else if (Input.GetMouseButtonDown(0))
			{
				// A click on an invalid spot places nothing and only gives feedback: the status
				// bar blinks and the forbidden sound plays.
				this.m_buildingPanel.GetComponent<BuildingPanelController>().m_textStatusBar.GetComponent<Blinker>().Blink();
				UISoundManager.sm_instance.PlaySoundEvent("SFX_UI_FORBIDDEN", 1f);
			}
        }
        else
        {
			// Starts true and is cleared by any non-roof floor that fails validation.
			bool canBePlacedAllFloors = true;
			foreach (Lopital.Floor floor in Lopital.Hospital.Instance.m_floors)
			{
				if (!floor.IsRoof())
				{
					// Every non-roof floor is validated at the same tile position, with no
					// per-floor offset.
					Lopital.PlacementValidationResult placementValidation = currentPrefab.CanBePlaced(floor, this.m_mouseTilePosition, false, 31);
					if (!CanPlacePrefab(placementValidation, true))
					{
						canBePlacedAllFloors = false;
						// Only a failure writes m_lastLocationValid in this branch; when every
						// floor passes, the field keeps whatever value it already had.
						this.m_lastLocationValid = Lopital.PlacementValidationResult.NOT_ALLOWED_BLOCKED;
					}
					// The selection and preview are set once per non-roof floor from that floor's
					// result. Here CanPlacePrefab gets false as its second argument, while the
					// check that sets canBePlacedAllFloors passes true.
					this.UpdateTileSelection(this.m_mouseTilePosition, this.m_mouseTilePosition + currentPrefab.m_persistentData.m_size - new GLib.Vector2i(2, 2), (!this.CanPlacePrefab(placementValidation, false)) ? MapEditorUIController.SelectionValidationHighlighting.NOT_VALID : MapEditorUIController.SelectionValidationHighlighting.VALID, true);
					MapEditorController.sm_instance.CurrentFloorRenderer.Prefab = currentPrefab;
					MapEditorController.sm_instance.CurrentFloorRenderer.m_prefabPosition = this.m_mouseTilePosition;
				}
			}
			// A click acts only when every non-roof floor passed; otherwise this branch does
			// nothing.
			if (Input.GetMouseButtonDown(0))
			{
				if (canBePlacedAllFloors)
				{
					// Counts the floors actually built so the notification can show the combined
					// cost.
					int floorsBuilt = 0;
					// The balance is checked once before the loop, and Spend runs per floor with
					// m_costEstimation; the database Cost is not used here. With three non-roof
					// floors and an estimation of 400 that is three Spend(400) calls and "$1200".
					if (Lopital.Hospital.Instance.m_state.m_budget.m_currentBalance > 0)
					{
						foreach (Lopital.Floor floor in Lopital.Hospital.Instance.m_floors)
						{
							if (!floor.IsRoof() )
							{
								floorsBuilt++;
								currentPrefab.Instantiate(floor, this.m_mouseTilePosition, MapEditorController.sm_instance.m_currentObjectOrientation, null, PrefabManager.sm_instance.m_selectedGameDBPrefab, 31, false);
								Lopital.Hospital.Instance.Spend(currentPrefab.m_costEstimation, Lopital.ExpenseCategory.BUILDING);
							}
						}
						Lopital.NotificationManager.GetInstance().AddFloatingIngameNotification(this.m_mouseTilePosition, "$" + currentPrefab.m_costEstimation * floorsBuilt, Color.white);
					}
					else
					{
						UISoundManager.sm_instance.PlaySoundEvent("SFX_UI_FORBIDDEN", 1f);
						this.m_textBalance.GetComponent<Blinker>().Blink();
					}
				}
			}
		}
    }
	
	// Update the tile which the mouse is hoovering over, so it can be highlighted
	private void UpdateMouseComposite()
	{
		// Refreshed every frame so the composite footprint follows the cursor.
		this.m_mouseTilePosition = this.GetTilePosition();
		
		// The minimums start at int.MaxValue and the maximums at -1, so the first part sets all
		// four. With no database entry or no parts they keep these values and the selection gets
		// (MaxValue,MaxValue) to (-1,-1).
		int left = int.MaxValue;
		int bottom = int.MaxValue;
		int right = -1;
		int top = -1;
		
		// Loop over all the tile positions of every tile in the current composite object
		GameDBCompositeObject compositeObject = Database.Instance.GetEntry<GameDBCompositeObject>(MapEditorController.sm_instance.m_currentObjectDatabaseID);
		if (compositeObject != null)
		{
			foreach (GameDBCompositeObjectPart part in compositeObject.CompositeObjectParts)
			{
				// Each part offset is turned by the current orientation, then added to the mouse
				// tile. If the transform leaves them unchanged, offsets (0,0),(1,0),(0,1) at mouse
				// (5,5) give a box from (5,5) to (6,6).
				GLib.Vector2i tilePos = this.m_mouseTilePosition + Lopital.TileObject.TransformUsePositionForDirection(part.TileOffset, MapEditorController.sm_instance.m_currentObjectOrientation);
				left = Mathf.Min(tilePos.m_x, left);
				bottom = Mathf.Min(tilePos.m_y, bottom);
				right = Mathf.Max(tilePos.m_x, right);
				top = Mathf.Max(tilePos.m_y, top);
			}
		}
		
		// Update the selection to show the region the current composite object occupies
		this.UpdateTileSelection(new GLib.Vector2i(left, bottom), new GLib.Vector2i(right, top), MapEditorUIController.SelectionValidationHighlighting.VALID, true);
		
		
		// Check for a button press to finish placing
		if (Input.GetMouseButtonDown(0))
		{
			// Clicks only act in these three editor states; in any other state this block is
			// skipped.
			if (MapEditorController.sm_instance.m_mapEditorState == MapEditorState.PlacingObject || MapEditorController.sm_instance.m_mapEditorState == MapEditorState.MovingObject || MapEditorController.sm_instance.m_mapEditorState == MapEditorState.MovingCompositeObject)
			{
				if (MapEditorController.sm_instance.m_mapEditorState != MapEditorState.MovingCompositeObject)
				{
					// The balance check applies only to placing or moving a single object;
					// dropping a moved composite object is not charged here.
					if (Lopital.Hospital.Instance.m_state.m_budget.m_currentBalance <= 0)
					{
						// Placement is refused with the forbidden sound and a blinking balance
						// text, and the return also skips the object-button refresh below.
						UISoundManager.sm_instance.PlaySoundEvent("SFX_UI_FORBIDDEN", 1f);
						this.m_textBalance.GetComponent<Blinker>().Blink();
						return;
					}
				
					// Place the object
					MapEditorController.sm_instance.UpdateObject(MapEditorController.sm_instance.m_currentObjectOrientation, true);
				}
				else if (MapEditorController.sm_instance.m_mapEditorState == MapEditorState.MovingCompositeObject && MapEditorController.sm_instance.CanPlaceCompositeObject(compositeObject, this.m_mouseTilePosition, MapEditorController.sm_instance.m_currentObjectOrientation, Lopital.Hospital.Instance.GetCurrentFloor()) == Lopital.PlacementValidationResult.ALLOWED)
				{
					// Place the composite object
					MapEditorController.sm_instance.UpdateObject(MapEditorController.sm_instance.m_currentObjectOrientation, false);
					
					// We need to create the attachments based on their composite part
					int i = 0;
					// Attachments are matched to composite parts by position in the list: i
					// advances even for null attachments, so attachment 2 is always placed at part
					// 2's offset.
					List<MovedAttachment> attachments = MapEditorController.sm_instance.m_objectMover.m_attachments;
					foreach (MovedAttachment movedAttachment in attachments)
					{
						if (movedAttachment.m_attachmentObject != null)
						{
							GLib.Direction attachmentDirection = this.GetAttachmentOrientation(movedAttachment);
							// m_objectPlacementPosition and m_currentObjectDatabaseID are
							// overwritten before each UpdateObject call; after the loop they hold
							// the last attachment's values until the ID is cleared below.
							this.m_objectPlacementPosition = this.m_mouseTilePosition + Lopital.TileObject.TransformUsePositionForDirection(compositeObject.CompositeObjectParts[i].TileOffset, MapEditorController.sm_instance.m_currentObjectOrientation);
							MapEditorController.sm_instance.m_currentObjectDatabaseID = movedAttachment.m_attachmentObject.m_state.m_gameDBObject.Entry.DatabaseID.ToString();
							MapEditorController.sm_instance.UpdateObject(attachmentDirection, false);
						}
						i++;
					}
					
					// We can cleanup
					MapEditorController.sm_instance.m_objectMover.OnCompositeObjectPlaced();
					// Runs only after the loop, because the loop reads m_attachments.
					MapEditorController.sm_instance.m_objectMover.ResetAttachments();
					MapEditorController.sm_instance.m_currentObjectDatabaseID = string.Empty;
					// Returning the editor state and mouse mode to None ends the move, so
					// UpdateMouseComposite's placement path no longer runs.
					MapEditorController.sm_instance.m_mapEditorState = MapEditorState.None;
					this.m_mouseMode = MapEditorUIController.MouseSelectionMode.None;
				}
				else
				{
					// Play invalid placement effects
					if (this.m_buildingPanel.GetComponent<BuildingPanelController>().m_textStatusBar != null)
					{
						// The blink happens only when the status bar reference is set; the
						// forbidden sound plays either way.
						this.m_buildingPanel.GetComponent<BuildingPanelController>().m_textStatusBar.GetComponent<Blinker>().Blink();
					}
					UISoundManager.sm_instance.PlaySoundEvent("SFX_UI_FORBIDDEN", 1f);
				}
				
				// Update UI if existing
				if (this.m_roomToValidateObjects.GetEntity() != null)
				{
					// Refreshes the object buttons only while a room chosen through
					// SelectRoomToValidate is held.
					this.UpdateObjectButtons();
				}
			}
		}
		
		// Check for the delete button while hovering over composite object
		if (Input.GetKeyDown(KeyCode.Delete) && MapEditorController.sm_instance.m_mapEditorState == MapEditorState.MovingCompositeObject)
		{
			// The refund multiplies before dividing, with integer arithmetic: 50 percent of a cost
			// of 1000 is 50*1000/100 = 500, and 33 percent of 999 is 32967/100 = 329 after
			// truncation.
			int refundAmountPercentage = Database.Instance.GetEntry<GameDBTweakableInt>("TWEAKABLE_BUILDING_REFUND_PERCENT").Value;
			int refundAmount = refundAmountPercentage * MapEditorController.sm_instance.m_objectMover.m_movedCompositeObject.m_compositeObjectPersistentData.m_compositeObject.Entry.Cost / 100;
			Lopital.Hospital.Instance.Pay(refundAmount, Lopital.PaymentCategory.BUILDING_REFUNDS);
			UISoundManager.sm_instance.PlaySoundEvent("SFX_ENV_PATIENT_PAYS", 1f);
			
			// We can cleanup
			MapEditorController.sm_instance.m_objectMover.OnCompositeObjectPlaced();
			// No UpdateObject call is made on this path, so the picked-up composite object is not
			// put back on the grid here. The editor and mouse return to None, and the hover
			// reference is dropped.
			MapEditorController.sm_instance.m_currentObjectDatabaseID = string.Empty;
			MapEditorController.sm_instance.m_mapEditorState = MapEditorState.None;
			this.m_mouseMode = MapEditorUIController.MouseSelectionMode.None;
			this.m_hoverOverObject = null;
		}
	}
	
	// Update the mouse when no mode is selected
	private void UpdateMouseIdle(Vector2 mouseCoords)
	{
		// Check for left mouse button press
		if (Input.GetMouseButtonDown(0))
		{
			// Holding either Ctrl key passes false, which changes what GetTopObject may return for
			// the tile.
			bool allowAttachments = !Input.GetKey(KeyCode.LeftControl) && !Input.GetKey(KeyCode.RightControl);
			GLib.Entity entityUnderCursor = this.GetEntityUnderCursor(allowAttachments);
			
			// Overwritten on every left click, and set to null when nothing is under the cursor.
			this.m_selectedObject = entityUnderCursor;
			// A room also becomes the room to validate. Its tile and composite casts below are
			// null, so it is never picked up.
			if (entityUnderCursor as Lopital.Room != null)
			{
				Lopital.Room mouseRoom = entityUnderCursor as Lopital.Room;
				this.SelectRoomToValidate(mouseRoom);
				UISoundManager.sm_instance.PlaySoundEvent("SFX_UI_OBJECT_SELECTED", 1f);
				// The debug inspector is only fed while it is active in the hierarchy.
				if (this.m_debugInspectorController.activeInHierarchy)
				{
					this.m_debugInspectorController.GetComponent<DebugInspectorController>().SetEntity(mouseRoom);
				}
			}
			
			// Building mode
			if (ViewModeController.Instance.m_currentMode == ViewModes.BUILDING )
			{
				// Either cast is null when the entity is not of that type, which decides which
				// branch below runs.
				Lopital.TileObject mouseObject = entityUnderCursor as Lopital.TileObject;
				Lopital.CompositeObject mouseCompositeObject = entityUnderCursor as Lopital.CompositeObject;
				
				// Un-place the mouse over object
				if (mouseObject != null && mouseObject.m_state.m_prefabParent == null && !(mouseObject.m_state.m_attachment.GetEntity() != null && mouseObject.m_state.m_attachment.GetEntity().HasAnyUserOwner(Lopital.Shift.ANY, false)))
				{
					// The foundations grid is indexed with the rotated position, while
					// m_mouseTilePosition keeps the unrotated one.
					this.m_mouseTilePosition = this.GetTilePosition();
					
					// Check if the mouse is not on a special foundation piece
					GLib.Vector2i isometricMousePosition = IsometricCameraUtils.GetRotatedPosition(this.m_mouseTilePosition.m_x, this.m_mouseTilePosition.m_y);
					// A special foundation slot refuses the pick-up before any editor state
					// changes.
					if (Lopital.Hospital.Instance.m_floors[Lopital.Hospital.Instance.m_currentFloorIndex].m_mapPersistentData.m_foundationsLayer.m_foundations[isometricMousePosition.m_x, isometricMousePosition.m_y] == Lopital.FoundationTile.FOUNDATION_SLOT_SPECIAL)
					{
						UISoundManager.sm_instance.PlaySoundEvent("SFX_UI_FORBIDDEN", 1f);
						return;
					}
					
					// The editor state is set before PickUpObject; the mover is then read back for
					// the database ID.
					MapEditorController.sm_instance.m_mapEditorState = MapEditorState.MovingObject;
					
					MapEditorController.sm_instance.m_objectMover.PickUpObject(mouseObject, Lopital.Hospital.Instance.GetCurrentFloor());
					MapEditorController.sm_instance.m_currentObjectDatabaseID = MapEditorController.sm_instance.m_objectMover.m_movedObject.m_state.m_gameDBObject.Entry.DatabaseID.ToString();
					MapEditorController.sm_instance.m_currentObjectOrientation = IsometricCameraUtils.GetRotatedDirection(mouseObject.Orientation);
					
					// Grouped as (TexturesBackwards and NE) or SW: at rotation SW the direction is
					// always flipped, at NE only for backwards textures, and at SE or NW never.
					if ((mouseObject.m_state.m_gameDBObject.Entry.TexturesBackwards && Lopital.Hospital.Instance.m_state.m_rotation == GLib.Direction.NE) || Lopital.Hospital.Instance.m_state.m_rotation == GLib.Direction.SW)
					{
						MapEditorController.sm_instance.m_currentObjectOrientation = GLib.Pathfinder.GetOppositeDirection(MapEditorController.sm_instance.m_currentObjectOrientation);
					}
					
					// The object's colour set is looked up, and SetClosestColor stores the index
					// nearest its current material colour, so the palette opens on that colour.
					this.m_currentColorSetObjects = this.GetColorSet(mouseObject.m_state.m_gameDBObject.Entry);
					this.SetClosestColor(this.m_currentColorSetObjects, mouseObject.m_state.m_materialColor);
					this.UpdateObjectPalette();
					
					// SingleTile mode is kept while the object is being carried.
					this.m_mouseMode = MapEditorUIController.MouseSelectionMode.SingleTile;
					UISoundManager.sm_instance.PlaySoundEvent("SFX_UI_OBJECT_SELECTED", 1f);
				}
				
				// Move existing composite object
				else if (mouseCompositeObject != null && mouseCompositeObject.CanBeDeleted())
				{
					// prefab objects need to be deleted from the Development Prefab Panel
					if (mouseCompositeObject.m_compositeObjectPersistentData.m_parts[0].GetEntity().m_state.m_prefabParent == null)
					{
						this.m_mouseTilePosition = this.GetTilePosition();
						
						// Remove the object from the grid so it does not conflict when rotating
						MapEditorController.sm_instance.m_mapEditorState = MapEditorState.MovingCompositeObject;
						// The editor state is set before the pick-up, and the mover's moved
						// composite then supplies the database ID.
						MapEditorController.sm_instance.m_objectMover.PickUpCompositeObject(mouseCompositeObject, Lopital.Hospital.Instance.GetCurrentFloor());
						
						// Update the editor to show which object we have picked up
						MapEditorController.sm_instance.m_currentObjectDatabaseID = MapEditorController.sm_instance.m_objectMover.m_movedCompositeObject.m_compositeObjectPersistentData.m_compositeObject.Entry.DatabaseID.ToString();
						MapEditorController.sm_instance.m_currentObjectOrientation = IsometricCameraUtils.GetRotatedDirection(mouseCompositeObject.m_compositeObjectPersistentData.m_parts[0].GetEntity().Orientation);
						
						this.m_currentColorSetObjects = this.GetColorSet(mouseCompositeObject.m_compositeObjectPersistentData.m_compositeObject.Entry);
						this.SetClosestColor(this.m_currentColorSetObjects, mouseCompositeObject.m_compositeObjectPersistentData.m_parts[0].GetEntity().m_state.m_materialColor);
						this.UpdateObjectPalette();
					
						// Composite mode is kept while the picked-up composite is carried.
						this.m_mouseMode = MapEditorUIController.MouseSelectionMode.Composite;
						UISoundManager.sm_instance.PlaySoundEvent("SFX_UI_OBJECT_SELECTED", 1f);
					}
				}
			}
		}
		else if (MapEditorController.sm_instance.m_mapEditorState == MapEditorState.None)
		{
			// Hover tracking runs only on frames without a left click and while no editor action
			// is active; characters are included.
			this.UpdateHoverOverObjects(true, mouseCoords);
			
			// Display name of object under mouse
			if (SettingsManager.Instance.m_debugSettings.m_debugObjectUsers.m_value)
			{
				// Debug status text: an attachment with an owner or a user takes precedence;
				// otherwise any centre object on the tile is shown, even one with neither.
				GLib.Vector2i mouseTilePos = this.GetTilePosition();
				Lopital.TileObject centerObject = Lopital.Hospital.Instance.GetCurrentFloor().m_tileObjects[mouseTilePos.m_x, mouseTilePos.m_y].m_centerObject;
				Lopital.TileObject attachmentObject = Lopital.Hospital.Instance.GetCurrentFloor().m_tileObjects[mouseTilePos.m_x, mouseTilePos.m_y].m_attachmentObject;
				if (attachmentObject != null && (attachmentObject.Owner != null || attachmentObject.User != null))
				{
					// A missing owner or user shows as an empty string after its label.
					string statusBarMessage = string.Concat(new object[]
					{
						"ATTACHMENT ",
						attachmentObject.m_state.m_gameDBObject.Entry.DatabaseID,
						" Owner ",
						(attachmentObject.Owner != null) ? attachmentObject.Owner.Name : string.Empty,
						" User ",
						(attachmentObject.m_state.m_user.GetEntity() != null) ? attachmentObject.m_state.m_user.GetEntity().Name : string.Empty
					});
					this.m_buildingPanel.GetComponent<BuildingPanelController>().SetStatusBarText(statusBarMessage);
				}
				else if (centerObject != null)
				{
					string statusBarMessage = string.Concat(new object[]
					{
						"CENTER OBJECT ",
						centerObject.m_state.m_gameDBObject.Entry.DatabaseID,
						" Owner ",
						(centerObject.Owner != null) ? centerObject.Owner.Name : string.Empty,
						" User ",
						(centerObject.m_state.m_user.GetEntity() != null) ? centerObject.m_state.m_user.GetEntity().Name : string.Empty
					});
					this.m_buildingPanel.GetComponent<BuildingPanelController>().SetStatusBarText(statusBarMessage);
				}
			}
		}
	}

	private void SetClosestColor(GameDBColorSet colorSet, Color color)
	{
		// The colour index starts at 0, so an empty colour set stores index 0.
		float closestDistance = float.MaxValue;
		int closestColorIndex = 0;
		for (int i = 0; i < colorSet.Colors.Length; i++)
		{
			GameDBColor objectColor = colorSet.Colors[i];
			// The distance is the sum of absolute channel differences on a 0..1 scale: target
			// (1,0,0) against (200,50,0) gives 0.216+0.196+0 ≈ 0.41, while (255,0,0) gives 0.
			float distance = Math.Abs(objectColor.R / 255f - color.r) + Math.Abs(objectColor.G / 255f - color.g) + Math.Abs(objectColor.B / 255f - color.b);
			// The strict comparison keeps the earlier index when two colours tie.
			if (distance < closestDistance)
			{
				closestDistance = distance;
				closestColorIndex = i;
			}
		}
		// Stored per colour set, so each set remembers its own selected index.
		this.m_materialColorObjects[colorSet] = closestColorIndex;
	}

	// Returns the prefab which should be placed in the current mode
	private Lopital.Prefab GetCurrentPrefab()
	{
		// Stays null if the orientation is none of the four cases below.
		Lopital.Prefab prefab = null;
		if (MapEditorController.sm_instance.m_objectMover.m_movedPrefab != null)
		{
			// A prefab being moved takes priority over any selection in the prefab panel.
			prefab = MapEditorController.sm_instance.m_objectMover.m_movedPrefab;
		}
		else if (PrefabManager.sm_instance.m_selectedGameDBPrefab != null)
		{
			switch (MapEditorController.sm_instance.m_currentObjectOrientation)
			{
				case GLib.Direction.NE:
					// Each orientation picks its own development prefab through the entry's
					// matching key.
					prefab = PrefabManager.sm_instance.m_devPrefabs[PrefabManager.sm_instance.m_selectedGameDBPrefab.PrefabNE];
					break;
				case GLib.Direction.SW:
					prefab = PrefabManager.sm_instance.m_devPrefabs[PrefabManager.sm_instance.m_selectedGameDBPrefab.PrefabSW];
					break;
				case GLib.Direction.SE:
					prefab = PrefabManager.sm_instance.m_devPrefabs[PrefabManager.sm_instance.m_selectedGameDBPrefab.PrefabSE];
					break;
				case GLib.Direction.NW:
					prefab = PrefabManager.sm_instance.m_devPrefabs[PrefabManager.sm_instance.m_selectedGameDBPrefab.PrefabNW];
					break;
			}
		}
		else
		{
			// With neither a moved prefab nor a database selection, the user prefab copy for the
			// current orientation is used.
			prefab = PrefabManager.sm_instance.GetUserPrefabCopy(MapEditorController.sm_instance.m_currentObjectOrientation);
		}
		return prefab;
	}
	
	// Check if the mouse is hovering over an object and update the tile highlighting accordingly
	private void UpdateHoverOverObjects(bool characters, Vector2 mouseCoords)
	{
		// Kept so a prefab instance that stops being hovered can be redrawn without its highlight.
		GLib.Entity prevHoverOverObject = this.m_hoverOverObject;
		bool allowAttachments = !Input.GetKey(KeyCode.LeftControl) && !Input.GetKey(KeyCode.RightControl);
		// In the no-walls, none and doctor view modes the cursor never resolves to an entity.
		GLib.Entity entityUnderCursor = (ViewModeController.Instance.m_currentMode != ViewModes.GAME_NO_WALLS && ViewModeController.Instance.m_currentMode != ViewModes.NONE && ViewModeController.Instance.m_currentMode != ViewModes.DOCTOR_MODE) ? this.GetEntityUnderCursor(allowAttachments) : null;
		
		// Reset all highlighting
		this.m_objectsToValidateObjects.Clear();
		
		// A destroyed hover target is logged and dropped. The prefab-instance check below still
		// uses prevHoverOverObject, captured before this clearing.
		if (this.m_hoverOverObject != null && this.m_hoverOverObject.DEBUG_destroyed)
		{
			if (this.m_hoverOverObject as Lopital.TileObject != null)
			{
				Debug.LogWarning("Hover over object has been destroyed, cleared! " + this.m_hoverOverObject.GetEntityID() + " " + ((Lopital.TileObject)this.m_hoverOverObject).m_state.m_gameDBObject.Entry.DatabaseID + " at " + ((Lopital.TileObject)this.m_hoverOverObject).m_state.m_position);
			}
			else if (this.m_hoverOverObject as Lopital.CompositeObject != null)
			{
				Debug.LogWarning("Hover over composite object has been destroyed, cleared! " + this.m_hoverOverObject.GetEntityID());
			}
			
			this.m_hoverOverObject = null;
		}
		
		// Update highlighting duty based on last hovering object and new hovering object
		if (prevHoverOverObject != entityUnderCursor && prevHoverOverObject as Lopital.PrefabInstance != null)
		{
			(prevHoverOverObject as Lopital.PrefabInstance).DirtyAllObjects(Lopital.Hospital.Instance.GetCurrentFloor());
		}
		else if (this.m_hoverOverObject as Lopital.TileObject != null)
		{
			// A single object is highlighted on its own tile. In the objects category, a missing
			// requirement adds it to the validation list and refreshes the buttons.
			Lopital.TileObject hoverOverObject = (Lopital.TileObject)this.m_hoverOverObject;
			if (hoverOverObject.m_state.m_placementValidity == Lopital.PlacementValidationResult.MISSING_REQUIREMENT && this.m_buildingPanel.GetComponent<BuildingPanelController>().m_mainCategory == BuildingModeCategories.OBJECTS)
			{
				this.m_objectsToValidateObjects.Add(hoverOverObject);
				this.UpdateObjectButtons();
			}
			// Object positions are stored in rotated grid space and turned back with the inverse
			// rotation for the on-screen selection.
			GLib.Vector2i isometricTilePos = IsometricCameraUtils.GetRotatedPositionInverse(hoverOverObject.m_state.m_position.m_x, hoverOverObject.m_state.m_position.m_y);
			this.UpdateTileSelection(isometricTilePos, isometricTilePos, MapEditorUIController.SelectionValidationHighlighting.VALID, true);
		}
		else if (this.m_hoverOverObject as Lopital.CompositeObject != null)
		{
			// Set when any part has a missing requirement, so the buttons are refreshed once after
			// the loop.
			bool requirementMissing = false;
			Lopital.CompositeObject hoverOverCompositeObject = (Lopital.CompositeObject)this.m_hoverOverObject;
			// The box starts inverted, so the first part sets all four bounds; parts at (3,7) and
			// (4,6) give a box from (3,6) to (4,7).
			int topLeftX = int.MaxValue;
			int topLeftY = int.MaxValue;
			int bottomRightX = int.MinValue;
			int bottomRightY = int.MinValue;
			
			foreach (GLib.EntityIDPointer<Lopital.TileObject> part in hoverOverCompositeObject.m_compositeObjectPersistentData.m_parts)
			{
				// Check for validation/missing requirements
				if (part.GetEntity().m_state.m_placementValidity == Lopital.PlacementValidationResult.MISSING_REQUIREMENT)
				{
					this.m_objectsToValidateObjects.Add(part.GetEntity());
					requirementMissing = true;
				}
				
				// Determine highlighting box
				GLib.Vector2i rotatedPosition = IsometricCameraUtils.GetRotatedPositionInverse(part.GetEntity().m_state.m_position.m_x, part.GetEntity().m_state.m_position.m_y);
				if (rotatedPosition.m_x > bottomRightX)
				{
					bottomRightX = rotatedPosition.m_x;
				}
				if (rotatedPosition.m_y > bottomRightY)
				{
					bottomRightY = rotatedPosition.m_y;
				}
				if (rotatedPosition.m_x < topLeftX)
				{
					topLeftX = rotatedPosition.m_x;
				}
				if (rotatedPosition.m_y < topLeftY)
				{
					topLeftY = rotatedPosition.m_y;
				}
			}
			
			// The box is NOT_VALID when the composite cannot be deleted, otherwise VALID.
			this.UpdateTileSelection(new GLib.Vector2i(topLeftX, topLeftY), new GLib.Vector2i(bottomRightX, bottomRightY), (!hoverOverCompositeObject.CanBeDeleted()) ? MapEditorUIController.SelectionValidationHighlighting.NOT_VALID : MapEditorUIController.SelectionValidationHighlighting.VALID, true);
			if (requirementMissing && BuildingPanelController.Instance != null && BuildingPanelController.Instance.m_mainCategory == BuildingModeCategories.OBJECTS)
			{
				this.UpdateObjectButtons();
			}
		}
		
		// The old target is dirtied, with its parts or tile, so it redraws without highlight. If
		// the cursor left it, the validation list is emptied and the buttons refreshed.
		if (this.m_hoverOverObject != null)
		{
			if (this.m_hoverOverObject as Lopital.CompositeObject != null)
			{
				((Lopital.CompositeObject)this.m_hoverOverObject).DirtyAllParts(Lopital.Hospital.Instance.GetCurrentFloor());
			}
			
			if (entityUnderCursor != this.m_hoverOverObject)
			{
				this.m_objectsToValidateObjects.Clear();
				if (BuildingPanelController.Instance != null && BuildingPanelController.Instance.m_mainCategory == BuildingModeCategories.OBJECTS)
				{
					this.UpdateObjectButtons();
				}
			}
			
			if (this.m_hoverOverObject as Lopital.TileObject != null)
			{
				GLib.Vector2i hoverOverIndex = ((Lopital.TileObject)this.m_hoverOverObject).m_state.m_position;
				// The tile record at the object's position is dirtied too, not just the object.
				Lopital.Hospital.Instance.GetCurrentFloor().m_tileObjects[hoverOverIndex.m_x, hoverOverIndex.m_y].SetDirty(true);
			}
			
			this.m_hoverOverObject.SetDirty(true);
		}
		
		// The raw entity is resolved to its owner. A tile object in a prefab becomes the prefab
		// instance, a composite part becomes the composite, and anything else is used as is.
		if (entityUnderCursor != null)
		{
			if (entityUnderCursor as Lopital.TileObject != null && ((Lopital.TileObject)entityUnderCursor).m_state.m_prefabParent != null)
			{
				// The whole prefab instance becomes the hover target and every object in it is
				// dirtied for redrawing.
				Lopital.PrefabInstance instance = ((Lopital.TileObject)entityUnderCursor).m_state.m_prefabParent.GetEntity();
				this.m_hoverOverObject = instance;
				instance.DirtyAllObjects(Lopital.Hospital.Instance.GetCurrentFloor());
			}
			else if (entityUnderCursor as Lopital.TileObject != null && ((Lopital.TileObject)entityUnderCursor).m_state.m_compositeParent != null)
			{
				// The composite becomes the hover target and all its parts are redrawn.
				Lopital.CompositeObject compositeObject = ((Lopital.TileObject)entityUnderCursor).m_state.m_compositeParent.GetEntity();
				this.m_hoverOverObject = compositeObject;
				compositeObject.DirtyAllParts(Lopital.Hospital.Instance.GetCurrentFloor());
			}
			else if (entityUnderCursor as Lopital.Room != null && ViewModeController.Instance.m_currentMode == ViewModes.LOGISTICS)
			{
				// Rooms get status-bar text only in logistics mode, and there GetEntityUnderCursor
				// only returns rooms.
				Lopital.Room hoverOverRoom = (Lopital.Room)entityUnderCursor;
				
				// Check for validation issues to display
				string validationText = hoverOverRoom.GetValidationText();
				// Newlines become ", " so several issues fit on one status line.
				validationText = validationText.Replace("\n", ", ");
				this.m_buildingPanel.GetComponent<BuildingPanelController>().m_panelDayNight.SetActive(false);
				
				// Finally update the text
				if (validationText.Length > 0)
				{
					// Drops the last two characters: a text of "No door\n" becomes "No door, " and
					// then "No door".
					this.m_buildingPanel.GetComponent<BuildingPanelController>().SetStatusBarText(StringTable.GetInstance().GetLocalizedText(hoverOverRoom.m_roomPersistentData.m_roomType.Entry) + ": " + validationText.Substring(0, validationText.Length - 2));
				}
				else
				{
					this.m_buildingPanel.GetComponent<BuildingPanelController>().SetStatusBarText(StringTable.GetInstance().GetLocalizedText(hoverOverRoom.m_roomPersistentData.m_roomType.Entry));
				}
				// The room type's icon is set and refreshed at once, so it matches the new text
				// this frame.
				this.m_buildingPanel.GetComponent<BuildingPanelController>().m_textStatusBar.GetComponentInChildren<IconController>().SetIcon(hoverOverRoom.m_roomPersistentData.m_roomType.Entry.IconIndex);
				this.m_buildingPanel.GetComponent<BuildingPanelController>().m_textStatusBar.GetComponentInChildren<IconController>().Update();

				this.m_hoverOverObject = entityUnderCursor;
				entityUnderCursor.SetDirty(true);
			}
			else
			{
				this.m_hoverOverObject = entityUnderCursor;
				entityUnderCursor.SetDirty(true);
			}
		}
		else
		{
			// With nothing under the cursor the hover target is cleared.
			this.m_hoverOverObject = null;
		}
		
		// Extra lookup for Characters
		if (characters)
		{
			// A character hit replaces whatever was resolved above; on a miss the raw entity is
			// used, not the resolved prefab instance or composite.
			GLib.Entity character = this.RayCastCharacter(mouseCoords);
			this.m_hoverOverObject = character;
			if (this.m_hoverOverObject == null && entityUnderCursor != null)
			{
				this.m_hoverOverObject = entityUnderCursor;
				this.m_hoverOverObject.SetDirty(true);
			}
		}
	}
	
	// Returns the object at the moise tile position
	private GLib.Entity GetEntityUnderCursor(bool allowAttachments)
	{
		// Returns null when the tile has neither an object nor a room.
		GLib.Entity bestMatch = null;
		GLib.Vector2i mouseTilePos = this.GetTilePosition();
		GLib.Vector2i isometricTilePos = IsometricCameraUtils.GetRotatedPosition(mouseTilePos.m_x, mouseTilePos.m_y);
		// The mouse tile is rotated into grid space before indexing. With Ctrl held, attachments
		// are excluded from the top-object lookup.
		Lopital.TileObject topObject = Lopital.Hospital.Instance.GetCurrentFloor().m_tileObjects[isometricTilePos.m_x, isometricTilePos.m_y].GetTopObject(allowAttachments);
		
		// In logistics mode tile objects are skipped, so only rooms can be returned.
		if (topObject != null && ViewModeController.Instance.m_currentMode != ViewModes.LOGISTICS)
		{
			if (topObject.m_state.m_prefabParent != null)
			{
				bestMatch = topObject.m_state.m_prefabParent.GetEntity();
				// The parent is dirtied during the lookup, so a plain query also causes a redraw.
				topObject.m_state.m_prefabParent.GetEntity().DirtyAllObjects(Lopital.Hospital.Instance.GetCurrentFloor());
			}
			else if (topObject.m_state.m_compositeParent != null)
			{
				bestMatch = topObject.m_state.m_compositeParent.GetEntity();
				topObject.m_state.m_compositeParent.GetEntity().DirtyAllParts(Lopital.Hospital.Instance.GetCurrentFloor());
			}
			else
			{
				bestMatch = topObject;
				Lopital.Hospital.Instance.GetCurrentFloor().m_tileObjects[isometricTilePos.m_x, isometricTilePos.m_y].SetDirty(true);
			}
		}
		else if (Lopital.Hospital.Instance.GetCurrentFloor().m_roomTiles[isometricTilePos.m_x, isometricTilePos.m_y] != null)
		{
			// The room tile entry is returned as the entity when no object is chosen.
			bestMatch = Lopital.Hospital.Instance.GetCurrentFloor().m_roomTiles[isometricTilePos.m_x, isometricTilePos.m_y];
		}
		return bestMatch;
	}
	
	// Selects the specified diagnostic room to validate and shows a list of objects for the room in building mode
	private void SelectRoomToValidate(Lopital.Room room)
	{
		// We only choose rooms in logistics mode and when building diagnostic rooms
		if (ViewModeController.Instance.m_currentMode == ViewModes.LOGISTICS || ViewModeController.Instance.m_currentMode == ViewModes.BUILDING || ViewModeController.Instance.m_currentMode == ViewModes.BUILDING_FLOORS)
		{
			// Diagnostic rooms always have the object filter tag set
			if (room.m_roomPersistentData.m_roomType.Entry.BuildingModeFilterTags != null && room.m_roomPersistentData.m_roomType.Entry.BuildingModeFilterTags.Length > 0)
			{
				// Only room types with building-mode filter tags are selected. Selection switches
				// to building mode, stores the room, raises the event and opens the objects
				// category filtered by those tags.
				ViewModeController.Instance.SwitchMode(ViewModes.BUILDING);
				
				// Change our validation room mode
				this.m_roomToValidateObjects = room;
				Lopital.GlobalEventManager.Instance.OnGlobalEvent(new Lopital.GlobalEvent
				{
					m_eventType = Lopital.GlobalEventType.GAME_MODE_ROOM_SELECTED
				});
				
				this.m_gameModePanel.GetComponent<GameModePanelController>().SwitchToBuilding();
				BuildingPanelController.Instance.SwitchMainCategory(BuildingModeCategories.OBJECTS, string.Empty);
				this.SetObjectFilter(room.m_roomPersistentData.m_roomType.Entry.BuildingModeFilterTags);
			}
		}
	}

	// Called when the user exits building mode
	public void ResetRoomToValidate()
	{
		// Clears the room, so IsRoomHighlighted is false for every non-null room and the
		// object-button refresh after composite clicks stops.
		this.m_roomToValidateObjects = null;
	}

	// Returns if the room should be highlighted in the diagnostic room selection screen in building mode
	public bool IsRoomHighlighted(Lopital.Room room)
	{
		// True only for the room last stored by SelectRoomToValidate.
		return this.m_roomToValidateObjects == room;
	}
}
