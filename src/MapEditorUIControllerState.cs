using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The map editor's input: each frame it reads the pointer, finds the tile under it and, as the
/// editor's state asks, places a prefab, places or moves an object, or picks and hovers. It also
/// fills the building panel's object palette.
/// </summary>
public partial class MapEditorUIController : MonoBehaviour
{
	public enum MouseSelectionMode
	{
		None,
		Rectangle,
		SingleTile,
		Composite
	}

	public enum SelectionValidationHighlighting
	{
		VALID,
		NOT_VALID,
		PLACING_WITH_FOUNDATIONS
	}

	public static MapEditorUIController Instance;

	public GameObject m_buildingPanel;
	public GameObject m_hiringPanel;
	public GameObject m_logisticsPanel;
	public GameObject m_gameModePanel;
	public GameObject m_textBalance;
	public GameObject m_debugInspectorController;
	public List<GameObject> m_panelsBlockingInput = new List<GameObject>();

	/// <summary>
	/// This frame's turn of the mouse wheel, above zero when turned up.
	/// </summary>
	public float m_scroll;
	public MouseSelectionMode m_mouseMode;
	/// <summary>
	/// The screen tile under the pointer.
	/// </summary>
	public GLib.Vector2i m_mouseTilePosition;
	/// <summary>
	/// The screen tile an attachment of a moved composite object is put back on.
	/// </summary>
	public GLib.Vector2i m_objectPlacementPosition;

	private GLib.Direction m_selectedEdge;
	private GLib.Entity m_selectedObject;
	private GLib.Entity m_hoverOverObject;
	private Lopital.PlacementValidationResult m_lastLocationValid;
	private GLib.EntityIDPointer<Lopital.Room> m_roomToValidateObjects;
	private List<Lopital.TileObject> m_objectsToValidateObjects = new List<Lopital.TileObject>();
	private GameDBColorSet m_currentColorSetObjects;
	private Dictionary<GameDBColorSet, int> m_materialColorObjects = new Dictionary<GameDBColorSet, int>();
	/// <summary>
	/// The palette lists objects with one of these tags; null lists every object.
	/// </summary>
	private string[] m_objectFilter;

	private void Awake()
	{
		Instance = this;
	}

	private void Start()
	{
		this.UpdateObjectButtons();
	}

	private void Update()
	{
		Vector2 mouseCoords = Input.mousePosition;
		this.m_scroll = Input.mouseScrollDelta.y;
		foreach (GameObject panel in this.m_panelsBlockingInput)
		{
			if (panel.activeInHierarchy && RectTransformUtility.RectangleContainsScreenPoint(panel.GetComponent<RectTransform>(), mouseCoords))
			{
				return;
			}
		}

		// Off the floor there is nothing to pick or place.
		GLib.Vector2i tilePosition = this.GetTilePosition();
		GLib.Vector2i mapPosition = IsometricCameraUtils.GetRotatedPosition(tilePosition.m_x, tilePosition.m_y);
		Lopital.Floor floor = Lopital.Hospital.Instance.GetCurrentFloor();
		if (mapPosition.m_x < 0 || mapPosition.m_y < 0 || mapPosition.m_x >= floor.GetWidth() || mapPosition.m_y >= floor.GetHeight())
		{
			return;
		}
		this.m_mouseTilePosition = tilePosition;

		if (PrefabManager.sm_instance.m_selectedGameDBPrefab != null || MapEditorController.sm_instance.m_objectMover.m_movedPrefab != null)
		{
			this.UpdatePlacingOrMovingPrefab();
		}
		else if (this.m_mouseMode == MouseSelectionMode.Composite || this.m_mouseMode == MouseSelectionMode.SingleTile)
		{
			this.UpdateMouseComposite();
		}
		else
		{
			this.UpdateMouseIdle(mouseCoords);
		}
	}

	/// <summary>
	/// Starts building a room of the type: the first prefab holding one is taken up for placing.
	/// </summary>
	public void OnRoomButtonAction(string roomTypeID)
	{
		foreach (GameDBPrefabObject prefab in Database.Instance.GetEntries<GameDBPrefabObject>())
		{
			if (PrefabManager.sm_instance.m_devPrefabs[prefab.PrefabNE].m_persistentData.m_rooms.Exists(room => room.m_roomType.m_databaseID == roomTypeID))
			{
				ViewModeController.Instance.SwitchMode(ViewModes.BUILDING);
				this.m_gameModePanel.GetComponent<GameModePanelController>().SwitchToBuilding();
				PrefabManager.sm_instance.m_selectedGameDBPrefab = prefab;
				return;
			}
		}
	}

	/// <summary>
	/// A prefab palette follows the active department: it lists that department's prefabs.
	/// </summary>
	public void UpdateRoomButtons()
	{
		BuildingPanelController buildingPanel = this.m_buildingPanel.GetComponent<BuildingPanelController>();
		if (buildingPanel.m_mainCategory == BuildingModeCategories.PREFAB_CATEGORY)
		{
			buildingPanel.SwitchMainCategory(BuildingModeCategories.PREFAB_CATEGORY, Lopital.Hospital.Instance.GetActiveDepartment().GetDepartmentType().PrefabTag);
		}
	}

	/// <summary>
	/// The palette lists the objects that pass the filter, also after it listed prefabs.
	/// </summary>
	public void SetObjectFilter(string[] tags)
	{
		this.m_objectFilter = tags;
		this.m_buildingPanel.GetComponent<BuildingPanelController>().SwitchMainCategory(BuildingModeCategories.OBJECTS, null);
	}

	/// <summary>
	/// The highlighted tiles are drawn by the renderer, which is not part of the game logic.
	/// </summary>
	public void UpdateTileSelection(GLib.Vector2i start, GLib.Vector2i end, SelectionValidationHighlighting highlighting, bool visible)
	{
	}

	/// <summary>
	/// The ALLOWED results permit placing; with foundations, so do those that add foundations or
	/// crop a room.
	/// </summary>
	public bool CanPlacePrefab(Lopital.PlacementValidationResult result, bool withFoundations)
	{
		return result == Lopital.PlacementValidationResult.ALLOWED || result == Lopital.PlacementValidationResult.ALLOWED_ROOM || result == Lopital.PlacementValidationResult.ALLOWED_NOT_ACCESSIBLE
			|| (withFoundations && (result == Lopital.PlacementValidationResult.ALLOWED_ADDS_FOUNDATIONS || result == Lopital.PlacementValidationResult.ALLOWED_CROPS_ROOM));
	}

	public GLib.Vector2i GetTilePosition()
	{
		return IsometricCameraUtils.GetScreenTile(Input.mousePosition);
	}

	/// <summary>
	/// An attachment keeps its turn from the part it stands on.
	/// </summary>
	public GLib.Direction GetAttachmentOrientation(MovedAttachment movedAttachment)
	{
		return (GLib.Direction)(((int)MapEditorController.sm_instance.m_currentObjectOrientation + (int)movedAttachment.m_relativeOrientation) % 4);
	}

	/// <summary>
	/// Lists in the building panel the objects and composite objects that pass the filter; a
	/// pressed one is taken up for placing.
	/// </summary>
	public void UpdateObjectButtons()
	{
		BuildingPanelController buildingPanel = this.m_buildingPanel.GetComponent<BuildingPanelController>();
		if (buildingPanel.m_mainCategory != BuildingModeCategories.OBJECTS)
		{
			return;
		}
		buildingPanel.ClearItemButtons();
		foreach (GameDBObject objectType in Database.Instance.GetEntries<GameDBObject>())
		{
			if (this.PassesObjectFilter(objectType))
			{
				string databaseID = objectType.DatabaseID;
				buildingPanel.CreateItemButton(BuildingModeItemType.OBJECT, databaseID, () => this.SelectObjectToPlace(databaseID));
			}
		}
		foreach (GameDBCompositeObject compositeObject in Database.Instance.GetEntries<GameDBCompositeObject>())
		{
			if (Array.Exists(compositeObject.CompositeObjectParts, part => this.PassesObjectFilter(part.Object)))
			{
				string databaseID = compositeObject.DatabaseID;
				buildingPanel.CreateItemButton(BuildingModeItemType.COMPOSITEOBJECT, databaseID, () => this.SelectObjectToPlace(databaseID));
			}
		}
	}

	private bool PassesObjectFilter(GameDBObject objectType)
	{
		return this.m_objectFilter == null || (objectType.Tags != null && objectType.Tags.Intersect(this.m_objectFilter).Any());
	}

	private void SelectObjectToPlace(string databaseID)
	{
		PrefabManager.sm_instance.m_selectedGameDBPrefab = null;
		MapEditorController.sm_instance.SetState(MapEditorState.PlacingObject, databaseID);
		this.m_mouseMode = MouseSelectionMode.Composite;
	}

	/// <summary>
	/// Every object is painted from the default colour set.
	/// </summary>
	private GameDBColorSet GetColorSet(DatabaseEntry objectType)
	{
		return Database.Instance.GetEntry<GameDBColorSet>("COLOR_SET_DEFAULT");
	}

	/// <summary>
	/// The colour swatches are drawn by the renderer from m_materialColorObjects.
	/// </summary>
	private void UpdateObjectPalette()
	{
	}

	/// <summary>
	/// A character of the current floor standing on the map tile under the point, or null.
	/// </summary>
	private GLib.Entity RayCastCharacter(Vector2 mouseCoords)
	{
		GLib.Vector2i tile = IsometricCameraUtils.GetScreenTile(mouseCoords);
		GLib.Vector2i mapTile = IsometricCameraUtils.GetRotatedPosition(tile.m_x, tile.m_y);
		return Lopital.Hospital.Instance.GetCurrentFloor().m_characters.Find(character => character.GetComponent<Lopital.WalkComponent>().GetCurrentTile() == mapTile);
	}
}
