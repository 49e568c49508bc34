using UnityEngine;

/// <summary>
/// On the scene's "__GameInit" object; ShootingStore enables it when play starts. The mission clock
/// is TickManager's and the spawns are AIContext's, so nothing is left for it to start here.
/// </summary>
public class GameInit : MonoBehaviour
{
}
