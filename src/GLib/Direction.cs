/*
 * Four diagonal directions, a helper that turns one to its opposite, and the interface for objects
 * placed on a grid.
 */
namespace GLib
{
    public enum Direction
    {
        NE,
        SE,
        SW,
        NW
    }

    public class Pathfinder
    {
        public static Direction GetOppositeDirection(Direction direction)
        {
            switch (direction)
            {
                case Direction.NE:
                    return Direction.SW;
                case Direction.SW:
                    return Direction.NE;
                case Direction.NW:
                    return Direction.SE;
                // SE lands here and turns to NW, as does any value outside the four named ones.
                default:
                    return Direction.NW;
            }
        }
    }

    public interface GridObject
    {
        Vector2i GetGridPosition();
        void SetGridPosition(Vector2i position);
    }
}
