// Stand-in for the animated-model renderer's model instance (its pose and texture slices); it
// keeps its model and draws nothing. It is in src/ because its slice offsets are GLib.Vector2f.
namespace GLib.XML
{
    public class AnimModelInstance
    {
        public AnimModel m_animModel;

        public AnimModelInstance(AnimModel animModel, object skeleton)
        {
            m_animModel = animModel;
        }

        public void resetSliceOffsets()
        {
        }

        public void setSliceOffset(string sliceID, Vector2f offset)
        {
        }

        public void update(object animation)
        {
        }
    }
}
