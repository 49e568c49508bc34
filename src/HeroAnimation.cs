using UnityEngine;

/// <summary>
/// The hero's animation; ShootingStore puts the hero in the reload pose while a reload runs.
/// </summary>
public class HeroAnimation : MonoBehaviour
{
	public bool IsReloading;

	public void StartReload()
	{
		IsReloading = true;
	}

	public void StopReload()
	{
		IsReloading = false;
	}
}
