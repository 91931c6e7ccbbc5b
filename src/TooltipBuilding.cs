/// <summary>
/// The tooltips of the building-mode buttons: the entry's name, and its price where it has one.
/// </summary>
public class TooltipFloor : TooltipPanel
{
    public void UpdateData(GameDBFloorType floorType)
    {
        // Floors, walls and doors show only their localized name; the null icon clears the panel's
        // Image sprite.
        Show(StringTable.GetInstance().GetLocalizedText(floorType), null);
    }
}

public class TooltipWall : TooltipPanel
{
    public void UpdateData(GameDBWall wall)
    {
        Show(StringTable.GetInstance().GetLocalizedText(wall), null);
    }
}

public class TooltipDoor : TooltipPanel
{
    public void UpdateData(GameDBDoor door)
    {
        Show(StringTable.GetInstance().GetLocalizedText(door), null);
    }
}

public class TooltipObject : TooltipPanel
{
    public void UpdateData(GameDBObject objectType)
    {
        // Objects add their price on a second line after a dollar sign: a Cost of 250 shows the
        // name, then $250.
        Show(StringTable.GetInstance().GetLocalizedText(objectType) + "\n$" + objectType.Cost, null);
    }
}

public class TooltipCompositeObject : TooltipPanel
{
    public void UpdateData(GameDBCompositeObject compositeObject)
    {
        // Composite objects and prefabs follow the same name-then-price layout as TooltipObject.
        Show(StringTable.GetInstance().GetLocalizedText(compositeObject) + "\n$" + compositeObject.Cost, null);
    }
}

public class TooltipPrefabObject : TooltipPanel
{
    public void UpdateData(GameDBPrefabObject prefab)
    {
        Show(StringTable.GetInstance().GetLocalizedText(prefab) + "\n$" + prefab.Cost, null);
    }
}

public class TooltipRoom : TooltipPanel
{
    public void UpdateData(GameDBRoomType roomType, bool showName, bool showRequirements)
    {
        // Rooms show their localized name with the icon found by the room type's IconIndex, and no
        // price line.
        Show(StringTable.GetInstance().GetLocalizedText(roomType), IconManager.Instance.GetIcon(roomType.IconIndex));
    }
}
