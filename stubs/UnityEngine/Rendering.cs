// Stand-in for the Unity engine's cameras and render textures: they keep the values they
// are given; nothing is rendered, so a texture's pixels stay blank.
namespace UnityEngine
{
    public enum TransparencySortMode
    {
        Default,
        Orthographic
    }

    public enum RenderTextureFormat
    {
        Default
    }

    public class Camera : Behaviour
    {
        public TransparencySortMode transparencySortMode;
        public RenderTexture targetTexture;
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
        }
    }
}
