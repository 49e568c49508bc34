using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Builds the mission map once BeginUpdate is set: the parts named in MapPartRefs (a comma list)
/// one after another along z, PartLength apart, each with its index, its navmesh data and the
/// spawn points the mission's SpawnInfo rows name for it (spawn_id), side by side across the far
/// third of the part; the gates named in MapDoors (a comma list) on the border of part i and part
/// i+1, handed to AIContext in that order; then StartPart, the part named before '#' in MapStart,
/// with the start marker named after '#' in its near third. Each part carries a car in its middle,
/// as the part's art does: it blows up when shot. The map turns by InitAngle around y.
/// </summary>
public class MapGenerater : MonoBehaviour
{
	public static MapGenerater Instance;

	public const float PartLength = 30;

	public const float PointSpacing = 3;

	public const float CarHp = 30;

	public const float CarDmg = 100;

	public const float CarDmgRange = 3;

	public bool UseCurrent;
	public string MapStart;
	public string MapDoors;
	public string MapPartRefs;
	public float InitAngle;
	public bool BeginUpdate;
	public MapPart StartPart;

	void Awake()
	{
		Instance = this;
	}

	void Update()
	{
		if (!BeginUpdate || StartPart)
		{
			return;
		}
		transform.eulerAngles = new Vector3(0, InitAngle, 0);

		List<SpawnInfoModel> spawns = StaticDataManager.Instance.SpawnInfo.Data.Where(e => e.MissionInfo_ID == AIContext.Instance.MissionID).ToList();
		List<MapPart> parts = new List<MapPart>();
		List<string> partNames = StringHelper.GetSplitList(MapPartRefs, ",");
		for (int i = 0; i < partNames.Count; i++)
		{
			GameObject part = new GameObject(partNames[i]);
			part.transform.parent = transform;
			part.transform.localPosition = new Vector3(0, 0, i * PartLength);
			MapPart mp = part.AddComponent<MapPart>();
			mp.Index = i + 1;
			parts.Add(mp);

			// AIContext hands each enemy the navmesh data of its part by this child's name.
			GameObject navMeshData = new GameObject("_NavMeshData_" + partNames[i]);
			navMeshData.transform.parent = part.transform;
			navMeshData.AddComponent<NavMeshData>();

			GameObject car = new GameObject("Car");
			car.transform.parent = part.transform;
			car.transform.localPosition = Vector3.zero;
			BattleAgent carAgent = car.AddComponent<BattleAgent>();
			carAgent.BaseData.Hp = carAgent.BaseData.HpLimit = CarHp;
			carAgent.BaseData.dmg = CarDmg;
			carAgent.BaseData.dmg_range = CarDmgRange;
			car.AddComponent<CarManager>();

			List<string> points = spawns.Where(e => e.part_index == mp.Index).SelectMany(e => StringHelper.GetSplitList(e.spawn_id, ",")).Distinct().ToList();
			for (int k = 0; k < points.Count; k++)
			{
				GameObject point = new GameObject(points[k]);
				point.transform.parent = part.transform;
				point.transform.localPosition = new Vector3((k - (points.Count - 1) / 2f) * PointSpacing, 0, PartLength / 3);
			}
		}

		List<MapDoor> doors = new List<MapDoor>();
		List<string> doorNames = StringHelper.GetSplitList(MapDoors, ",");
		for (int i = 0; i < doorNames.Count; i++)
		{
			GameObject door = new GameObject(doorNames[i]);
			door.transform.parent = transform;
			door.transform.localPosition = new Vector3(0, 0, (i + 0.5f) * PartLength);
			doors.Add(door.AddComponent<MapDoor>());
		}
		AIContext.Instance.MapDoors = doors;

		MapPart startPart = parts.Where(e => e.name == MapStart.Split('#')[0]).First();
		GameObject start = new GameObject(MapStart.Split('#')[1]);
		start.transform.parent = startPart.transform;
		start.transform.localPosition = new Vector3(0, 0, -PartLength / 3);
		StartPart = startPart;
	}
}

/// <summary>
/// One part of the mission map; Index is the 1-based part_index of the spawn data.
/// </summary>
public class MapPart : MonoBehaviour
{
	public int Index;
}

/// <summary>
/// A gate to the next part. AIContext opens it (IsOpen) when the part is cleared; the hero uses
/// it by walking up to it, within PassDistance, after it opened. A door is used once.
/// </summary>
public class MapDoor : MonoBehaviour
{
	public const float PassDistance = 2;

	public bool IsOpen;
	public bool Used;

	void Update()
	{
		if (IsOpen && !Used
			&& (AIContext.Instance.Hero.transform.position - transform.position).magnitude <= PassDistance)
		{
			Used = true;
		}
	}
}
