/// <summary>
/// What the building panel lists: objects, or the prefabs of a category.
/// </summary>
public enum BuildingModeCategories
{
    OBJECTS,
    PREFAB_CATEGORY
}

/// <summary>
/// The kind of database entry a building-mode button stands for.
/// </summary>
public enum BuildingModeItemType
{
    NONE,
    FLOOR,
    WALL,
    DOOR,
    OBJECT,
    PREFAB,
    COMPOSITEOBJECT,
    ROOM
}
