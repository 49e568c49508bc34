// Stands in for NGUI's widgets and panel (UIWidget, UILabel, UISprite, UIPanel; NGUI 3.x).
// Nothing is drawn: they hold their values.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;
    public int depth;

    public float alpha
    {
        get { return color.a; }
        set { Color c = color; c.a = value; color = c; }
    }

    /// <summary>
    /// Fits the box collider to the widget; nothing has a size here, so it does nothing.
    /// </summary>
    public void ResizeCollider() { }
}

public class UILabel : UIWidget
{
    public string text = "";
}

public class UISprite : UIWidget
{
    public string spriteName = "";
    public float fillAmount = 1f;
}

public class UIPanel : MonoBehaviour
{
    public float alpha = 1f;
    public Vector2 clipOffset;
    public int depth;
}
