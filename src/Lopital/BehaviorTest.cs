using GLib;

namespace Lopital
{
    /// <summary>
    /// A character that a test script drives (LopitalTypes.CharacterTestScript); the character
    /// panel's dismiss deletes it outright.
    /// </summary>
    public class BehaviorTest : Behavior
    {
        public BehaviorTest( Entity parent ) : base( parent )
        {
        }

        public override bool IsBookmarked()
        {
            return false;
        }

        /// <summary>
        /// A test character holds no desk, room or patient, so nothing is let go before it is
        /// dismissed.
        /// </summary>
        public void OnDelete()
        {
        }
    }
}
