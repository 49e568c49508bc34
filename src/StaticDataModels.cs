/// <summary>
/// Row models of the static data tables (Resources/Data/<Table>.json), one class per table.
/// Fields carry the names of the JSON columns.
/// </summary>
public class ItemInfoModel
{
	public string ID;
	/// <summary>"currency", "reset", "crate", "weapon", "testgun", "support", "skill", "trash" or "collection".</summary>
	public string type;
	public string name;
	public string icon;
	/// <summary>Prefab path of crates and spawned items; GameObject name of a skill on UI_skill01.</summary>
	public string model;
	public int rank;
	public int level;
	public int buy_price;
	/// <summary>The ItemInfo ID of the currency paid: "golds_01" or "bucks_01".</summary>
	public string buy_price_type;
	public int finish_price;
	public string finish_price_type;
	public string Weapon_ID;
	/// <summary>Weapon class of a gun ("handgun", "shotgun", ...); the effect member a skill raises.</summary>
	public string tag;
	/// <summary>Skill description, a format string with {0}.</summary>
	public string tips;
	/// <summary>Skill value per point.</summary>
	public int default_count;
	/// <summary>Seconds a crate takes to unlock.</summary>
	public int unlock_time;
}

/// <summary>
/// Per-level values are comma lists, one entry per level (level 1 first); supports hold one value.
/// </summary>
public class WeaponInfoModel
{
	public string ID;
	public string gun_pose;
	/// <summary>Seconds a trial gun lasts.</summary>
	public float duration;
	public string fx;
	public string Skill_ID;
	public string dmg_list;
	public string cri_list;
	public string distance_list;
	public string frequency_list;
	public string cold_time_list;
	public string cart_list;
	/// <summary>Parts needed to go from each level to the next (no entry for the last level).</summary>
	public string up_part_count;
	/// <summary>Price of going from each level to the next (no entry for the last level).</summary>
	public string up_price;
	public string up_price_type;
	public float dmg_range;
}

public class MissionInfoModel
{
	public string ID;
	/// <summary>"Offense", "Collect", "Defense" or "Boss".</summary>
	public string type;
	/// <summary>Comma list of three TaskInfo IDs.</summary>
	public string tasks;
	public string win_trigger;
	public string lose_trigger;
	public int drop_count;
	public string drop_box;
	public string drop_rate;
	public string drop_collection;
	/// <summary>"&lt;part&gt;#&lt;child&gt;".</summary>
	public string map_start;
	public string map_gates;
	public string map_refs;
	public float init_angle;
	public string sky;
}

public class TaskInfoModel
{
	public string ID;
	public string description;
	public string condition;
	/// <summary>Name of the GameContextModel field that shows the progress.</summary>
	public string var;
	public int num;
}

public class SpawnInfoModel
{
	public string ID;
	public string MissionInfo_ID;
	/// <summary>"Enemy", "Item" or "Char".</summary>
	public string type;
	public string tag;
	/// <summary>EnemyInfo IDs (comma list), an ItemInfo ID or a CharInfo ID, by type.</summary>
	public string EnemyInfo_ID;
	public int group_id;
	public int enemy_count;
	public int part_index;
	public string spawn_id;
	public string gen_condition;
}

public class EnemyInfoModel
{
	public string ID;
	public string type;
	public string name;
	public string model_path;
	public string AI;
	public string action;
	public float hp;
	public float atk;
	public int money;
	public int exp;
}

public class CharInfoModel
{
	public string ID;
	public string model_path;
	public string speed;
}

public class CurrencyModel
{
	/// <summary>The ItemInfo ID of the currency: "golds_01" or "bucks_01".</summary>
	public string type;
	public string name;
	public string icon;
	public int count;
}

public class AchievementModel
{
	public string id;
	public string group_id;
	public string name;
	public string description;
	/// <summary>Name of the int property of GameContextModel that is counted.</summary>
	public string gc_key;
	public int gc_value;
	public string reward_id;
	public int reward_count;
}

public class DailyRewardInfoModel
{
	public string name;
	public string reward_id;
	public int reward_count;
}

public class RewardInfoModel
{
	/// <summary>The crate ID, or the value of a "package" row.</summary>
	public string key;
	/// <summary>Read on the first row of a key: the sign picks the draw mode, the size the number of draws.</summary>
	public int sample;
	/// <summary>"bucks", "golds", "weapon" or "package".</summary>
	public string type;
	public string value;
	public string ItemInfo_ID;
	public int min;
	public int max;
	public float weight;
}

public class LevelupModel
{
	public int level;
	/// <summary>Exp needed to go from this level to the next.</summary>
	public int exp;
	public float hp;
	public string ItemInfo_ID;
	public int count;
}

public class ImpactModel
{
	public string exp;
}
