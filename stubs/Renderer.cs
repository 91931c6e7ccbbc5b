// Stand-in for the game's animated-model renderer: a model names its texture, a renderer object
// is a plain GameObject that holds no geometry; nothing is drawn.
using UnityEngine;

namespace GLib.XML
{
    public class AnimModel
    {
        public string m_textureFilename;
    }
}

public enum AnimatedModelType
{
    PORTRAIT
}

public enum AnimatedModelRendererFilter
{
    ALL
}

public class RendererObject
{
    public GameObject m_gameObject;

    public RendererObject(string name)
    {
        m_gameObject = new GameObject(name);
    }

    public void Destroy()
    {
        Object.DestroyImmediate(m_gameObject);
    }
}
