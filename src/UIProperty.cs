using UnityEngine;

/// <summary>
/// Data hung on a widget: the model a button acts on (obj, obj2) and an animation curve set on
/// the prefab.
/// </summary>
public class UIProperty : MonoBehaviour
{
    public object obj;
    public object obj2;
    public AnimationCurve animationCurve = new AnimationCurve();
}
