// Stand-in for the game's animated-model renderer: it makes empty renderer objects and builds no
// geometry. It is in src/ because it takes the GLib.XML.AnimModelInstance.
using GLib.XML;
using UnityEngine;

public class AnimatedModelRenderer
{
    public static AnimatedModelRenderer Instance = new AnimatedModelRenderer();

    public static RendererObject CreateRendererObject(AnimatedModelType type, string name, Texture texture, GameObject parent, object material)
    {
        return new RendererObject(name);
    }

    public void CreateGeometry(bool reset, AnimModelInstance animModelInstance, RendererObject rendererObject, float scale, float depth, Vector3 colorHair, Vector3 colorSkin, Vector3 colorClothesTop, Vector3 colorClothesCoat, Vector3 colorClothesPants, Vector3 size, float alpha, bool flip, object mask, Vector2 offset, AnimatedModelRendererFilter filter, bool portrait)
    {
    }
}
