using UnityEngine;

/// <summary>
/// One enemy waiting in AIContext's spawn queue.
/// </summary>
public class GenEnemyInfo
{
	public EnemyInfoModel enemyInfo;
	public int groupIndex;
	public int count;
	public Transform SpawnerPoint;
	public MissionInfoModel MissionInfo;
	public bool isWander;
	public SpawnInfoModel SpawnInfo;
}

/// <summary>
/// One item (trash container, test gun box, …) waiting in AIContext's spawn queue.
/// </summary>
public class GenItemInfo
{
	public ItemInfoModel itemInfo;
	public Transform SpawnerPoint;
	public MissionInfoModel MissionInfo;
	public SpawnInfoModel SpawnInfo;
}

/// <summary>
/// One character (the protected robot) waiting in AIContext's spawn queue.
/// </summary>
public class GenCharInfo
{
	public CharInfoModel CharInfo;
	public Transform SpawnerPoint;
	public MissionInfoModel MissionInfo;
	public SpawnInfoModel SpawnInfo;
}
