/*
 * Exercises GLib's entity pointers and component lookup. An EntityIDPointer resolves to its entity
 * until that entity is destroyed. It equals null only while it is unset, and it survives XML
 * serialization together with a Vector2i. GetComponent finds components by their base type as well
 * as their exact type.
 */
using System.IO;
using System.Xml.Serialization;
using GLib;
using Lopital;
using Xunit;

public class GLibTests
{
    /// <summary>
    /// Public fields let XmlSerializer write both values. The loaded pointer must resolve to the
    /// same live entity.
    /// </summary>
    public class Saved
    {
        public EntityIDPointer<Entity> m_pointer;
        public Vector2i m_position;
    }

    [Fact]
    public void PointerToADestroyedEntityStaysSetButNoLongerResolves()
    {
        Entity entity = new Entity("Patient");
        // An Entity converts to a pointer implicitly.
        EntityIDPointer<Entity> pointer = entity;
        Assert.Same(entity, pointer.GetEntity());
        entity.Destroy();
        Assert.Null(pointer.GetEntity());
        Assert.False(pointer.CheckEntity());
        // After the entity is destroyed, the pointer still holds its target, so it is not equal to
        // null even though GetEntity returns null and CheckEntity fails.
        Assert.True(pointer != null);
        Assert.True(entity.DEBUG_destroyed);
    }

    [Fact]
    public void UnsetPointerEqualsNullAndPassesCheck()
    {
        EntityIDPointer<Entity> unset = new EntityIDPointer<Entity>();
        Assert.True(unset == null);
        // CheckEntity passes for an unset pointer. It fails only when a pointer is set and its
        // entity is gone.
        Assert.True(unset.CheckEntity());
        Assert.Null(unset.GetEntity());
        unset = null;
        Assert.True(unset == null);

        Entity a = new Entity();
        Entity b = new Entity();
        EntityIDPointer<Entity> pointer = a;
        // Equality works with the pointer on either side and through the implicit conversion.
        Assert.True(pointer == a && a == pointer && pointer != b);
        Assert.True(pointer == (EntityIDPointer<Entity>)a && pointer != (EntityIDPointer<Entity>)b);
        Assert.False(pointer == null);
        Assert.False(pointer == unset);
    }

    [Fact]
    public void GetComponentFindsASubclass()
    {
        Entity entity = new Entity();
        GridComponent grid = new GridComponent(entity);
        SoundSourceComponent sound = new SoundSourceComponent(entity);
        entity.AddComponent(sound);
        entity.AddComponent(grid);
        // Sound was added first, so it is the one returned for the base Component type.
        Assert.Same(sound, entity.GetComponent<GLib.Component>());
        // A component can look up its entity's other components, and the GridComponent is returned
        // when GridObject is requested.
        Assert.Same(grid, sound.GetComponent<GridObject>());
        Assert.Null(entity.GetComponent<EmptyComponent>());
    }

    private class EmptyComponent : GLib.Component
    {
        public EmptyComponent(Entity parent) : base(parent)
        {
        }
    }

    [Fact]
    public void PointerAndVectorSurviveAnXmlRoundTrip()
    {
        Entity entity = new Entity();
        Saved saved = new Saved { m_pointer = entity, m_position = new Vector2i(3, -4) };
        XmlSerializer serializer = new XmlSerializer(typeof(Saved));
        StringWriter writer = new StringWriter();
        serializer.Serialize(writer, saved);
        Saved loaded = (Saved)serializer.Deserialize(new StringReader(writer.ToString()));
        Assert.Same(entity, loaded.m_pointer.GetEntity());
        Assert.Equal(new Vector2i(3, -4), loaded.m_position);
    }
}
