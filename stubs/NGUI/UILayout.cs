// Stands in for NGUI's UIAnchor, UIStretch, UIFollowTarget and UICamera (NGUI 3.x).
// Nothing is laid out or rendered: they hold their values.
using System.Collections.Generic;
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
/// Put on the UI camera's object. currentCamera is the camera of the last UICamera made, as NGUI's
/// is the camera of the last event; mainCamera is the camera of the first live UICamera.
/// </summary>
public class UICamera : MonoBehaviour
{
    static List<UICamera> list = new List<UICamera>();

    public static Camera currentCamera;

    public static Camera mainCamera
    {
        get { return list.Count > 0 ? list[0].GetComponent<Camera>() : null; }
    }

    void Awake()
    {
        list.Add(this);
        currentCamera = GetComponent<Camera>();
    }

    void OnDestroy()
    {
        list.Remove(this);
    }
}
