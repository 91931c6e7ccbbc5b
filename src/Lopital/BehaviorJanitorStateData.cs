/*
 * Plain mutable state record for a janitor behavior, with only public fields and no logic, so any
 * reader or writer of it must keep the fields consistent.
 */
namespace Lopital
{
    public class BehaviorJanitorStateData
    {
        /// <summary>
        /// Nothing here resets m_timeInState when this state changes.
        /// </summary>
        public BehaviorJanitorState m_janitorState;
        public float m_timeInState;
        public GLib.EntityIDPointer<Room> m_room;
        public GLib.EntityIDPointer<TileObject> m_object;
        public GLib.Vector2i m_reservedTile;
        public float m_cleaningTime;
        public float m_workingTime;
        public GLib.EntityIDPointer<TileObject> m_cart;
        public GLib.Vector2i m_cartHomeTile;
        public int m_cartHomeFloorIndex;
        public GLib.Direction m_cartHomeOrientation;
        public bool m_cartAvailable;
        public bool m_bookmarked;
        public bool m_finished;
        public bool m_hadLunch;
        public bool m_hadBreak;
    }
}
