/// <summary>
/// What the map editor is doing; None is idle.
/// </summary>
public enum MapEditorState
{
    None,
    PlacingObject,
    MovingObject,
    MovingCompositeObject,
    MovingPrefab,
    CreatingPrefabToMove,
    AssigningWorkspace
}
