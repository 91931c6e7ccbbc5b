/*
 * Keeps an entity's grid position inside a serializable state object. GetPersistentData hands back
 * that same object, so a position set through SetGridPosition is what gets saved. The second
 * constructor adopts previously loaded state instead of starting at the default position.
 */
using System.Xml.Serialization;
using GLib;

namespace Lopital
{
  [XmlRootAttribute]
  public class GridComponentPersistentData
  {
    [XmlElementAttribute]
    public Vector2i m_gridPosition;
  }

  public class GridComponent : GLib.Component, GridObject
  {
    private GridComponentPersistentData m_state;

    public GridComponent(Entity parent) : base(parent)
    {
      m_state = new GridComponentPersistentData();
    }

    public GridComponent(Entity parent, GridComponentPersistentData state) : base(parent)
    {
      m_state = state;
    }

    public override object GetPersistentData()
    {
      return m_state;
    }

    public override void Update(float deltaTime)
    {
    }

    public Vector2i GetGridPosition()
    {
      return m_state.m_gridPosition;
    }

    public void SetGridPosition(Vector2i position)
    {
      m_state.m_gridPosition = position;
    }
  }
}
