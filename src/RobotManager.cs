using System.Linq;
using UnityEngine;

/// <summary>
/// The robot the hero protects. Path names its route in the map data; the map here has no route
/// points, so the route is the map itself: the robot stands at the start marker and, while the run
/// is on, walks at speed straight to the far end of the last part, in the map's own frame; reaching
/// it sets og_robot_end.
/// </summary>
public class RobotManager : MonoBehaviour
{
	public string Path;
	public float speed;

	void Start()
	{
		transform.position = MapGenerater.Instance.StartPart.gameObject.FindChild(MapGenerater.Instance.MapStart.Split('#')[1]).transform.position;
	}

	void Update()
	{
		if (!AIContext.Instance.BeginGame || AIContext.Instance.FinishGame)
		{
			return;
		}
		MapPart last = FindObjectsOfType(typeof(MapPart)).Cast<MapPart>().OrderBy(e => e.Index).Last();
		Vector3 end = last.transform.TransformPoint(new Vector3(0, 0, MapGenerater.PartLength / 2));
		transform.position = Vector3.MoveTowards(transform.position, end, speed * Time.deltaTime);
		if (transform.position == end)
		{
			GameContextModel.Instance.og_robot_end = true;
			enabled = false;
		}
	}
}
