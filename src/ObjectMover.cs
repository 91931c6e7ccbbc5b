using GLib;
using Lopital;
using System.Collections.Generic;

/// <summary>
/// An object standing on a moved object (a computer on a desk), and how it is turned from it.
/// </summary>
public class MovedAttachment
{
    public TileObject m_attachmentObject;
    public Direction m_relativeOrientation;
}

/// <summary>
/// Holds what the player picked up in building mode: it is off the floor until it is put down.
/// </summary>
public class ObjectMover
{
    public TileObject m_movedObject;
    public CompositeObject m_movedCompositeObject;
    public Prefab m_movedPrefab;
    /// <summary>
    /// One for each part of the moved object, in the order of the parts; its object is null for a
    /// part with nothing on it.
    /// </summary>
    public List<MovedAttachment> m_attachments = new List<MovedAttachment>();

    public void PickUpObject(TileObject tileObject, Floor floor)
    {
        m_movedObject = tileObject;
        m_attachments.Clear();
        PickUpAttachment(tileObject, floor);
        m_attachments.RemoveAll(movedAttachment => movedAttachment.m_attachmentObject == null);
        floor.RemoveObject(tileObject);
    }

    public void PickUpCompositeObject(CompositeObject compositeObject, Floor floor)
    {
        m_movedCompositeObject = compositeObject;
        m_attachments.Clear();
        foreach (EntityIDPointer<TileObject> part in compositeObject.m_compositeObjectPersistentData.m_parts)
        {
            PickUpAttachment(part.GetEntity(), floor);
            floor.RemoveObject(part.GetEntity());
        }
    }

    private void PickUpAttachment(TileObject tileObject, Floor floor)
    {
        MovedAttachment movedAttachment = new MovedAttachment();
        movedAttachment.m_attachmentObject = tileObject.m_state.m_attachment.GetEntity();
        if (movedAttachment.m_attachmentObject != null)
        {
            movedAttachment.m_relativeOrientation = (Direction)(((int)movedAttachment.m_attachmentObject.Orientation - (int)tileObject.Orientation + 4) % 4);
            floor.RemoveObject(movedAttachment.m_attachmentObject);
        }
        m_attachments.Add(movedAttachment);
    }

    public void OnPrefabPlaced()
    {
        m_movedPrefab = null;
    }

    /// <summary>
    /// Ends a composite object's move. One still held was deleted instead of put down: it leaves
    /// the game with what stood on it.
    /// </summary>
    public void OnCompositeObjectPlaced()
    {
        if (m_movedCompositeObject == null)
        {
            return;
        }
        foreach (EntityIDPointer<TileObject> part in m_movedCompositeObject.m_compositeObjectPersistentData.m_parts)
        {
            part.GetEntity().Destroy();
        }
        foreach (MovedAttachment movedAttachment in m_attachments)
        {
            if (movedAttachment.m_attachmentObject != null)
            {
                movedAttachment.m_attachmentObject.Destroy();
            }
        }
        m_movedCompositeObject.Destroy();
        m_movedCompositeObject = null;
        ResetAttachments();
    }

    public void ResetAttachments()
    {
        m_attachments.Clear();
    }
}
