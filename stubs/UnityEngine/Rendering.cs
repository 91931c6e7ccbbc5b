// Stand-in for the Unity engine's cameras, textures and render textures: they keep the values they
// are given; nothing is rendered, so a texture's pixels stay blank.
namespace UnityEngine
{
    public enum TransparencySortMode
    {
        Default,
        Orthographic
    }

    public enum TextureFormat
    {
        ARGB32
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

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
        }

        public void ReadPixels(Rect source, int destX, int destY)
        {
        }

        public void Apply()
        {
        }
    }
}
