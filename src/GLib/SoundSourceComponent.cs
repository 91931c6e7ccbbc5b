// Stand-in for the sound engine's emitter on an entity: it plays nothing. It is in src/ because
// it is a game component (GLib.Component).
namespace GLib
{
    public enum SoundEventCategory
    {
        SFX
    }

    /// <summary>
    /// Stand-in for the sound engine's emitter on an entity: nothing is played, PlaySoundEvent
    /// does nothing.
    /// </summary>
    public class SoundSourceComponent : Component
    {
        public SoundSourceComponent(Entity parent) : base(parent)
        {
        }

        public void PlaySoundEvent(string soundEvent, SoundEventCategory category, float volume, float delay, bool attached, bool loop)
        {
        }
    }
}
