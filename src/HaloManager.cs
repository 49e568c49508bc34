using UnityEngine;

/// <summary>
/// The halo flash around a tapped button. It is only seen: no game state depends on it.
/// </summary>
public static class HaloManager
{
    public static void Play(GameObject go)
    {
    }
}
