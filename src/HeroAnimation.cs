using UnityEngine;

/// <summary>
/// The hero's animation; ShootingStore puts the hero in the reload pose while a reload runs. It is
/// only seen: no game state depends on it.
/// </summary>
public class HeroAnimation : MonoBehaviour
{
	public void StartReload()
	{
	}

	public void StopReload()
	{
	}
}
