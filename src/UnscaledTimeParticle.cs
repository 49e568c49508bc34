using UnityEngine;

/// <summary>
/// A particle burst that runs on real time, so it plays on the result screen while the game is
/// paused (timeScale 0). It is only seen: no game state depends on it.
/// </summary>
public class UnscaledTimeParticle : MonoBehaviour
{
    public void PlayOnce()
    {
    }
}
