namespace Lopital
{
    public enum FoundationTile
    {
        NONE,
        FOUNDATION_SLOT_SPECIAL
    }

    /// <summary>
    /// What lies under each tile of a floor; a special slot holds an object that cannot be moved.
    /// </summary>
    public class FoundationsLayer
    {
        public FoundationTile[,] m_foundations;
    }

    public class MapPersistentData
    {
        public FoundationsLayer m_foundationsLayer = new FoundationsLayer();
    }
}
