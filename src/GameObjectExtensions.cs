using UnityEngine;

/// <summary>
/// Helpers on GameObject: child lookup by name, show/hide, and component getters.
/// The getters ask GetComponent each time, so a destroyed component is never handed back.
/// </summary>
public static class GameObjectExtensions
{
    /// <summary>
    /// Finds a descendant by name at any depth, inactive ones included, depth first. When none has
    /// the name it falls back to transform.Find.
    /// </summary>
    public static GameObject FindChild(this GameObject go, string name)
    {
        Transform found = FindDescendant(go.transform, name);
        if (found == null) found = go.transform.Find(name);
        return found == null ? null : found.gameObject;
    }

    static Transform FindDescendant(Transform parent, string name)
    {
        for (int i = 0; i < parent.childCount; i++)
        {
            Transform child = parent.GetChild(i);
            if (child.name == name) return child;
            Transform found = FindDescendant(child, name);
            if (found != null) return found;
        }
        return null;
    }

    /// <summary>
    /// Finds a direct child by name.
    /// </summary>
    public static GameObject FindChildFirstLevel(this GameObject go, string name)
    {
        for (int i = 0; i < go.transform.childCount; i++)
        {
            Transform child = go.transform.GetChild(i);
            if (child.name == name) return child.gameObject;
        }
        return null;
    }

    public static void Show(this GameObject go)
    {
        go.SetActive(true);
    }

    public static void Hide(this GameObject go)
    {
        go.SetActive(false);
    }

    public static UILabel UILabel(this GameObject go)
    {
        return go.GetCachedComponent<UILabel>();
    }

    public static UISprite UISprite(this GameObject go)
    {
        return go.GetCachedComponent<UISprite>();
    }

    public static UIWidget UIWidget(this GameObject go)
    {
        return go.GetCachedComponent<UIWidget>();
    }

    public static UIPanel UIPanel(this GameObject go)
    {
        return go.GetCachedComponent<UIPanel>();
    }

    public static T GetCachedComponent<T>(this GameObject go) where T : Component
    {
        return go.GetComponent<T>();
    }

    /// <summary>
    /// The T on the object or on its first active descendant that has one, depth first.
    /// </summary>
    public static T GetCachedComponentInChildren<T>(this GameObject go) where T : Component
    {
        if (go.activeInHierarchy)
        {
            T component = go.GetComponent<T>();
            if (component != null) return component;
        }
        for (int i = 0; i < go.transform.childCount; i++)
        {
            T component = go.transform.GetChild(i).gameObject.GetCachedComponentInChildren<T>();
            if (component != null) return component;
        }
        return null;
    }
}

public static class TransformExtensions
{
    public static void SetPositionY(this Transform t, float y)
    {
        Vector3 p = t.position;
        p.y = y;
        t.position = p;
    }

    public static void SetLocalPositionY(this Transform t, float y)
    {
        Vector3 p = t.localPosition;
        p.y = y;
        t.localPosition = p;
    }
}
