// Stand-in for Unity's sprites, the UI Image that shows one, the text anchors the tooltips take and
// the text alignment a panel names:
// an Image keeps the sprite and colour it is given, a sprite is a handle with a name; nothing is drawn.
namespace UnityEngine
{
    public class Sprite : Object
    {
    }

    public enum TextAnchor
    {
        UpperLeft,
        UpperCenter
    }

    public enum TextAlignment
    {
        Left
    }
}

namespace UnityEngine.UI
{
    public class Image : Graphic
    {
        public Sprite sprite;
    }
}
