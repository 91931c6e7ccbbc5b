// Stand-in for the Unity engine's image textures and its web/file loader (Texture2D, WWW and their
// enums): a texture keeps its size and sampling settings; no image is decoded or drawn.
namespace UnityEngine
{
    public enum TextureFormat
    {
        ARGB32
    }

    public enum FilterMode
    {
        Point,
        Bilinear,
        Trilinear
    }

    public enum TextureWrapMode
    {
        Repeat,
        Clamp
    }

    public sealed class Texture2D : Texture
    {
        public int width;
        public int height;
        public FilterMode filterMode;
        public TextureWrapMode wrapMode;

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
        }

        public void ReadPixels(Rect source, int destX, int destY)
        {
        }

        public void Apply()
        {
        }
    }

    /// <summary>
    /// A request that is done at once; the image is not read, so the texture keeps its size.
    /// </summary>
    public class WWW
    {
        public string url;
        public bool isDone = true;

        public WWW(string url)
        {
            this.url = url;
        }

        public void LoadImageIntoTexture(Texture2D texture)
        {
        }
    }
}
