using UnityEngine;

/// <summary>
/// A window the player can bring to the front of its siblings.
/// </summary>
public class DraggablePanelController : MonoBehaviour
{
    public void MoveToFront()
    {
        if (transform.parent != null)
        {
            transform.SetSiblingIndex(transform.parent.childCount - 1);
        }
    }
}
