using GLib;
using System.Collections.Generic;

namespace Lopital
{
    public class TileObjectPersistentData
    {
        public GameDBPointer<GameDBObject> m_gameDBObject;
        public Vector2i m_position;
        public int m_floorIndex;
        public Direction m_orientation;
        public PlacementValidationResult m_placementValidity;
        public EntityIDPointer<Entity> m_user;
        public EntityIDPointer<Entity> m_owner;
        public EntityIDPointer<Entity> m_workspaceOwnerDay;
        public EntityIDPointer<Entity> m_workspaceOwnerNight;
        public EntityIDPointer<CompositeObject> m_compositeParent;
        public EntityIDPointer<PrefabInstance> m_prefabParent;
        /// <summary>
        /// The object standing on this one (a computer on a desk).
        /// </summary>
        public EntityIDPointer<TileObject> m_attachment;
        public UnityEngine.Color m_materialColor;
        /// <summary>
        /// Objects that serve this one, by slot (slot 0 of a bed is its food tray).
        /// </summary>
        public List<EntityIDPointer<TileObject>> m_connectedSlotObjects = new List<EntityIDPointer<TileObject>>();
    }

    /// <summary>
    /// A placed object: bed, desk, chair, machine or decoration.
    /// </summary>
    public class TileObject : Entity
    {
        public TileObjectPersistentData m_state;

        public TileObject(TileObjectPersistentData state) : base("TileObject", (uint)LopitalTypes.TileObject)
        {
            m_state = state;
        }

        public override object GetPersistentData()
        {
            return m_state;
        }

        public Entity User
        {
            get { return m_state.m_user.GetEntity(); }
            set { m_state.m_user = value; }
        }

        public Entity Owner
        {
            get { return m_state.m_owner.GetEntity(); }
            set { m_state.m_owner = value; }
        }

        public Direction Orientation
        {
            get { return m_state.m_orientation; }
        }

        public int GetFloorIndex()
        {
            return m_state.m_floorIndex;
        }

        /// <summary>
        /// Someone uses the object (unless only owners count), owns it, or has it as a workspace on
        /// that shift (ANY: on either shift).
        /// </summary>
        public bool HasAnyUserOwner(Shift shift, bool ownersOnly)
        {
            return (!ownersOnly && User != null) || Owner != null
                || (shift != Shift.NIGHT && GetWorkspaceOwner(Shift.DAY) != null)
                || (shift != Shift.DAY && GetWorkspaceOwner(Shift.NIGHT) != null);
        }

        /// <summary>
        /// Turns an offset given for an object facing NE so that it follows the object facing dir.
        /// </summary>
        public static Vector2i TransformUsePositionForDirection(Vector2i offset, Direction dir)
        {
            switch (dir)
            {
                case Direction.SE:
                    return new Vector2i(offset.m_y, -offset.m_x);
                case Direction.SW:
                    return new Vector2i(-offset.m_x, -offset.m_y);
                case Direction.NW:
                    return new Vector2i(-offset.m_y, offset.m_x);
                default:
                    return offset;
            }
        }

        public bool HasTag(string tag)
        {
            string[] tags = m_state.m_gameDBObject.Entry.Tags;
            return tags != null && System.Array.IndexOf(tags, tag) >= 0;
        }

        /// <summary>
        /// An object placed where it is not allowed counts as broken.
        /// </summary>
        public bool IsValid()
        {
            return m_state.m_placementValidity == PlacementValidationResult.ALLOWED;
        }

        /// <summary>
        /// Chairs and beds are used where they stand; anything else from the tile it faces.
        /// </summary>
        public Vector2i GetDefaultUseTile()
        {
            if (HasTag("sitting") || HasTag("hospitalization"))
            {
                return m_state.m_position;
            }
            switch (m_state.m_orientation)
            {
                case Direction.NE:
                    return m_state.m_position + new Vector2i(0, 1);
                case Direction.SE:
                    return m_state.m_position + new Vector2i(1, 0);
                case Direction.SW:
                    return m_state.m_position + new Vector2i(0, -1);
                default:
                    return m_state.m_position + new Vector2i(-1, 0);
            }
        }

        public Vector2i GetDefaultUsePosition()
        {
            return GetDefaultUseTile();
        }

        public TileObject GetConnectedSlotObject(int slot)
        {
            return slot < m_state.m_connectedSlotObjects.Count ? m_state.m_connectedSlotObjects[slot].GetEntity() : null;
        }

        /// <summary>
        /// This object, or the part of its composite object, that has the tag.
        /// </summary>
        public TileObject GetPartWithTag(string tag)
        {
            if (HasTag(tag))
            {
                return this;
            }
            if (m_state.m_compositeParent.GetEntity() == null)
            {
                return null;
            }
            foreach (EntityIDPointer<TileObject> part in m_state.m_compositeParent.GetEntity().m_compositeObjectPersistentData.m_parts)
            {
                if (part.GetEntity() != null && part.GetEntity().HasTag(tag))
                {
                    return part.GetEntity();
                }
            }
            return null;
        }

        public Entity GetWorkspaceOwner(Shift shift)
        {
            return shift == Shift.DAY ? m_state.m_workspaceOwnerDay.GetEntity() : m_state.m_workspaceOwnerNight.GetEntity();
        }
    }

    public class CompositeObjectPersistentData
    {
        public GameDBPointer<GameDBCompositeObject> m_compositeObject;
        public List<EntityIDPointer<TileObject>> m_parts = new List<EntityIDPointer<TileObject>>();
    }

    /// <summary>
    /// Objects placed and owned together; the first part is the main one.
    /// </summary>
    public class CompositeObject : Entity
    {
        public CompositeObjectPersistentData m_compositeObjectPersistentData;

        public CompositeObject(CompositeObjectPersistentData state) : base("CompositeObject", (uint)LopitalTypes.CompositeObject)
        {
            m_compositeObjectPersistentData = state;
        }

        public override object GetPersistentData()
        {
            return m_compositeObjectPersistentData;
        }

        /// <summary>
        /// A composite in use or owned by someone (a bed with its patient) stays where it is.
        /// </summary>
        public bool CanBeDeleted()
        {
            foreach (EntityIDPointer<TileObject> part in m_compositeObjectPersistentData.m_parts)
            {
                if (part.GetEntity().HasAnyUserOwner(Shift.ANY, false))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The parts are drawn by the renderer, which is not part of the game logic.
        /// </summary>
        public void DirtyAllParts(Floor floor)
        {
        }

        public void SetOwnerToAllParts(Entity owner)
        {
            foreach (EntityIDPointer<TileObject> part in m_compositeObjectPersistentData.m_parts)
            {
                part.GetEntity().Owner = owner;
            }
        }
    }
}
