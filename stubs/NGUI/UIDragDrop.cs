// Stands in for the game's version of NGUI's UIDragDropItem / UIDragDropRoot. The engine stand-in
// sends "OnDragStart" and "OnDragEnd" to the dragged object's components, as NGUI's UICamera does.
using UnityEngine;

public class UIDragDropItem : MonoBehaviour
{
    public UIEventListener.VoidDelegate OnDragBegin;
    public UIEventListener.VoidDelegate OnDragFinish;

    void OnDragStart()
    {
        if (!enabled) return;
        UIDragDropRoot.DragingItem = gameObject;
        if (OnDragBegin != null) OnDragBegin(gameObject);
    }

    void OnDragEnd()
    {
        if (!enabled) return;
        if (OnDragFinish != null) OnDragFinish(gameObject);
        UIDragDropRoot.DragingItem = null;
    }
}

public class UIDragDropRoot : MonoBehaviour
{
    /// <summary>
    /// The object being dragged, or null.
    /// </summary>
    public static GameObject DragingItem;
}
