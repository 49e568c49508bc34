// Stands in for NGUI's tweens (UITweener, TweenPosition, TweenScale) and the project's own tweens
// built the same way (TweenUIAnchor, TweenUIStretch, TweenVector3). Nothing animates: they hold
// their values.
using UnityEngine;

public class UITweener : MonoBehaviour
{
    public void ResetToBeginning() { }
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;
}

public class TweenScale : UITweener
{
}

public class TweenUIAnchor : UITweener
{
    public Vector2 from;
    public Vector2 to;
}

public class TweenUIStretch : UITweener
{
}

public class TweenVector3 : UITweener
{
    public Vector3 current;
}
