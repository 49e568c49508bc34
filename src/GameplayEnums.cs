/// <summary>
/// The run level of the shooting scene. High is 0, and Start its other name: FluxShooting adds the
/// tutorial middleware and ShootingStore sets the sky light only then.
/// </summary>
public enum RunLevel
{
	High = 0,
	Start = High,
	Low,
}

/// <summary>
/// Enemies AIContext can spawn alone when TestEnemy is set; each name is an EnemyInfo ID.
/// </summary>
public enum TestEnemyID
{
	Normal_Slow_Fast_01,
}

/// <summary>
/// What a SpawnInfo row spawns; the names are the rows' type values.
/// </summary>
public enum SpawnType
{
	Enemy,
	Item,
	Char,
}

/// <summary>
/// The SpawnInfo tag values.
/// </summary>
public enum SpawnTag
{
	Patrol,
	ProtectedItem,
	Test_Gun_Box,
	Trash,
	Trash_Real,
}

/// <summary>
/// The MissionInfo type values.
/// </summary>
public enum MissionType
{
	Offense,
	Collect,
	Defense,
}

/// <summary>
/// Where a drop comes from: a crate dropped by an enemy, or a collection item found in a trash
/// container.
/// </summary>
public enum DropPointType
{
	BoxPoint,
	CollectionPoint,
}

/// <summary>
/// Who casts a skill: an item of the scene (passives, the exploding car) or a support the player
/// uses.
/// </summary>
public enum SkillCastorType
{
	Item,
	Support,
}

/// <summary>
/// How the hero holds the gun in hand; the names are the Weapon rows' gun_pose values.
/// </summary>
public enum GunPose
{
	Handgun,
	Rifle,
}
