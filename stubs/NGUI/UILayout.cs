// Stands in for NGUI's UIAnchor, UIStretch, UIFollowTarget and UICamera (NGUI 3.x).
// Nothing is laid out or rendered: they hold their values.
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
    public GameObject container;
    public Vector2 relativeOffset = Vector2.zero;
}

public class UIStretch : MonoBehaviour
{
    public Vector2 relativeSize = Vector2.one;
}

public class UIFollowTarget : MonoBehaviour
{
    public Transform target;
    public Camera gameCamera;
    public Camera uiCamera;
}

/// <summary>
/// NGUI's event camera. Input here is sent straight to the objects, so the camera of the last event
/// is the UI camera: the camera of the first UICamera in the scene, or the main camera if none.
/// </summary>
public class UICamera : MonoBehaviour
{
    public static Camera currentCamera { get { return mainCamera; } }

    public static Camera mainCamera
    {
        get
        {
            UICamera ui = FindObjectOfType<UICamera>();
            return ui != null ? ui.GetComponent<Camera>() : Camera.main;
        }
    }
}
