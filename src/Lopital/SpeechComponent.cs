/*
 * Keeps a character's current speech bubble in persistent state and counts its time down on each
 * update. SetBubble sets the ID and the duration; Update subtracts the frame time and clears the
 * ID once the time reaches zero.
 */
using GLib;

namespace Lopital
{
    public class SpeechComponentStateData
    {
        public string m_bubbleID;
        // seconds left, -1 = until hidden
        public float m_bubbleTime;
    }

    /// <summary>
    /// The speech bubble over a character; the renderer draws m_state.m_bubbleID while it is set.
    /// </summary>
    public class SpeechComponent : GLib.Component
    {
        public SpeechComponentStateData m_state;

        public SpeechComponent( Entity parent ) : base( parent )
        {
            m_state = new SpeechComponentStateData();
        }

        public SpeechComponent( Entity parent, SpeechComponentStateData state ) : base( parent )
        {
            m_state = state;
        }

        public override object GetPersistentData()
        {
            return m_state;
        }

        public override void Update( float deltaTime )
        {
            // Only a time of 0 or more counts down, so any negative time, such as -1, keeps the
            // bubble until HideBubble; a time of exactly 0 is cleared on the next update.
            if( m_state.m_bubbleID != null && m_state.m_bubbleTime >= 0.0f )
            {
                m_state.m_bubbleTime -= deltaTime;
                if( m_state.m_bubbleTime <= 0.0f )
                {
                    HideBubble();
                }
            }
        }

        public void SetBubble( string bubbleID, float seconds )
        {
            m_state.m_bubbleID = bubbleID;
            m_state.m_bubbleTime = seconds;
        }

        public void HideBubble()
        {
            // Only the ID is cleared; the old time stays but is ignored while the ID is null.
            m_state.m_bubbleID = null;
        }
    }
}
