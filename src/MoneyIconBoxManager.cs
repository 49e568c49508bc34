using System.Collections;
using UnityEngine;

/// <summary>
/// The reward fly-out: an icon with its count rising from a button, or a floating "+n" label. It
/// only shows what the stores have already credited (LevelUpStore adds the golds that
/// LevelUpUIHolder then plays), so it changes no balance.
/// </summary>
public static class MoneyIconBoxManager
{
    const float Duration = 1f;

    public static void Play(GameObject from, string icon, int count)
    {
        Spawn(from.transform.position, icon, "+" + count);
    }

    public static void PlayLabel(string icon, string text)
    {
        Spawn(GameObject.Find("UIRoot").transform.position, icon, text);
    }

    static void Spawn(Vector3 position, string icon, string text)
    {
        var box = new GameObject("MoneyIconBox");
        box.transform.parent = GameObject.Find("UIRoot").transform;
        box.transform.position = position;
        box.AddComponent<UISprite>().spriteName = icon;
        var txt = new GameObject("txtcount");
        txt.transform.parent = box.transform;
        txt.AddComponent<UILabel>().text = text;
        UFDispatcher.RunCoroutine(Fly(box));
    }

    /// <summary>
    /// Rises and fades over one second of real time, so it also plays under a paused dialog, then
    /// goes away. A scene load that takes it first ends the flight.
    /// </summary>
    static IEnumerator Fly(GameObject box)
    {
        var start = Time.realtimeSinceStartup;
        var from = box.transform.localPosition;
        for (float t = 0; t < 1; t = (Time.realtimeSinceStartup - start) / Duration)
        {
            if (!box)
            {
                yield break;
            }
            box.transform.localPosition = from + Vector3.up * 100 * t;
            box.UISprite().alpha = 1 - t;
            yield return null;
        }
        Object.Destroy(box);
    }
}
