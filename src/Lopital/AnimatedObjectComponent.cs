/*
 * Keeps one integer frame per animated object as its saved state. ForceFrame sets it and Update
 * leaves it alone, so the frame changes only when it is set.
 */
using GLib;

namespace Lopital
{
    public class AnimatedObjectComponentStateData
    {
        public int m_frame;
    }

    /// <summary>
    /// The frame an animated object (bed cover, monitor, food tray) shows; the renderer draws it.
    /// </summary>
    public class AnimatedObjectComponent : GLib.Component
    {
        public AnimatedObjectComponentStateData m_state;

        public AnimatedObjectComponent( Entity parent ) : base( parent )
        {
            m_state = new AnimatedObjectComponentStateData();
        }

        /// <summary>
        /// On load, the saved state object is kept as given, so the frame stored before saving is
        /// shown again.
        /// </summary>
        public AnimatedObjectComponent( Entity parent, AnimatedObjectComponentStateData state ) : base( parent )
        {
            m_state = state;
        }

        public override object GetPersistentData()
        {
            return m_state;
        }

        public override void Update( float deltaTime )
        {
        }

        public void ForceFrame( int frame )
        {
            m_state.m_frame = frame;
        }
    }
}
