using UnityEngine;

/// <summary>
/// The scene's sky light; ShootingStore gives it the colour and intensity of the mission's sky.
/// The light is on the manager's own object.
/// </summary>
public class SkyColorManager : MonoBehaviour
{
	public static SkyColorManager Instance;

	public Light light;

	void Awake()
	{
		Instance = this;
		light = gameObject.AddComponent<Light>();
	}
}
