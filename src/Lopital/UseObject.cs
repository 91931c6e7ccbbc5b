/*
 * Declares the tile-object validity, use-component mode and use-component state enums, each
 * numbered implicitly from zero.
 */
using UnityEngine;

namespace Lopital
{
    public enum TileObjectValidity
    {
        Ok,
        Blocked,
        MisisngRequirement
    }

    public enum UseComponentMode
    {
        SINGLE_USE,
        UNTIL_INTERRUPTED
    }

    public enum UseComponentState
    {
        IDLE,
        STARTING,
        USING,
        FINISHING
    }
}
