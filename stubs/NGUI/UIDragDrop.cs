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
    }
}

public class UIDragDropRoot : MonoBehaviour
{
    /// <summary>
    /// The object of the last drag. It stays set after the drag ends: the cancel action sent by
    /// OnDragFinish is queued and reads it, with the object's drop position, when it runs.
    /// </summary>
    public static GameObject DragingItem;
}
