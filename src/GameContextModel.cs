using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The player's save and the values of the running mission. Saved members are properties kept
/// in PlayerPrefs under their own names (bools as 0/1, lists as comma strings), so each
/// assignment is stored at once. The og_* values, the arrays and the other plain fields live
/// only for the session. Condition strings of the static data are evaluated against this class.
/// </summary>
public class GameContextModel
{
	private static GameContextModel instance;

	public static GameContextModel Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new GameContextModel();
			}
			return instance;
		}
	}

	// ---- Statics ----

	public static int PlayCount;
	public static bool DailyCanShow;
	public static bool IsShowingDailyBonus;
	public static bool IsFinishMission4;
	public static string BucksPurchaseType;
	public static string GoldsPurchaseType;

	/// <summary>Crate contents for UI_shopinfo01: "bucks,weapons,part1rank,part1count,part2rank,part2count".</summary>
	public static string crate1_info = "50-100,2,1,2,1,1";
	public static string crate2_info = "100-200,2,0,0,2,2";
	public static string crate3_info = "200-400,2,0,0,3,1";
	public static string crate_limit_info = "500-1000,1,0,0,3,1";
	/// <summary>The three daily weapon price curves, by rank (see ShopStore.getPrice).</summary>
	public static string weapon_ranks_func = "0.2x^3+x^2+30x+200,11x^2+150x+500,10x^3+100x^2+1000x+3000";

	public static string txt_offense = "Kill all the enemies";
	public static string txt_collect = "Collect {0} the items";
	public static string txt_defense = "Protect the robot to the end of its path";
	public static string txt_boss = "Defeat the boss";
	public static string txt_loading_offense = "OFFENSE";
	public static string txt_loading_collect = "COLLECT";
	public static string txt_loading_defense = "DEFENSE";
	public static string txt_loading_boss = "BOSS";
	public static string txt_daily_tip = "Log in every day for a better reward. Miss a day and the streak starts over.";
	public static string txt_gunshop_info = "Three new weapons every day. Each one you buy of a weapon raises its price until the next change.";
	public static string txt_skill_info = "You earn one skill point each level. Spend points to raise skills; reset gives every point back.";
	public static string txt_tutorial_welcome = "Welcome! Let's learn how to fight.";
	public static string txt_tutorial_left_stick = "Drag the left stick to move.";
	public static string txt_tutorial_right_stick = "Drag the right stick to aim and shoot.";
	public static string txt_tutorial_change_weapon = "Tap here to change your weapon.";
	public static string txt_tutorial_kill_all = "Kill all the enemies!";
	public static string txt_tutorial_use_heal = "Tap here to heal yourself.";
	public static string txt_tutorial_next_gate = "The gate is open. Go to the next area.";
	public static string txt_tutorial_collect = "Search the trash to find the items.";
	public static string txt_tutorial_protect = "Protect the robot!";
	public static string txt_tutorial_skill = "Tap a skill to see what it does.";
	public static string txt_tutorial_choose_mission = "Choose a mission.";
	public static string txt_tutorial_check_mission = "Check the mission tasks, then start.";

	// ---- Saved: money, level, equipment ----

	public int golds { get { return PlayerPrefs.GetInt("golds", 0); } set { PlayerPrefs.SetInt("golds", value); } }
	public int bucks { get { return PlayerPrefs.GetInt("bucks", 0); } set { PlayerPrefs.SetInt("bucks", value); } }
	public int player_level { get { return PlayerPrefs.GetInt("player_level", 1); } set { PlayerPrefs.SetInt("player_level", value); } }
	/// <summary>Exp gathered inside the current level.</summary>
	public int exp_current { get { return PlayerPrefs.GetInt("exp_current", 0); } set { PlayerPrefs.SetInt("exp_current", value); } }
	public int total_power { get { return PlayerPrefs.GetInt("total_power", 0); } set { PlayerPrefs.SetInt("total_power", value); } }

	public string hero_gun1_ID { get { return PlayerPrefs.GetString("hero_gun1_ID", "handgun_01"); } set { PlayerPrefs.SetString("hero_gun1_ID", value); } }
	public string hero_gun2_ID { get { return PlayerPrefs.GetString("hero_gun2_ID", ""); } set { PlayerPrefs.SetString("hero_gun2_ID", value); } }
	public string hero_support1_ID { get { return PlayerPrefs.GetString("hero_support1_ID", "support_01"); } set { PlayerPrefs.SetString("hero_support1_ID", value); } }
	public string hero_support2_ID { get { return PlayerPrefs.GetString("hero_support2_ID", "support_02"); } set { PlayerPrefs.SetString("hero_support2_ID", value); } }
	public string current_gun { get { return PlayerPrefs.GetString("current_gun", ""); } set { PlayerPrefs.SetString("current_gun", value); } }

	/// <summary>Owned gun item IDs; the three lists after it run parallel to it.</summary>
	public string list_own_guns { get { return PlayerPrefs.GetString("list_own_guns", "handgun_01"); } set { PlayerPrefs.SetString("list_own_guns", value); } }
	public string list_own_guns_level { get { return PlayerPrefs.GetString("list_own_guns_level", "1"); } set { PlayerPrefs.SetString("list_own_guns_level", value); } }
	public string list_own_guns_count { get { return PlayerPrefs.GetString("list_own_guns_count", "1"); } set { PlayerPrefs.SetString("list_own_guns_count", value); } }
	/// <summary>Indexes into list_own_guns of the guns not yet looked at.</summary>
	public string list_new_guns { get { return PlayerPrefs.GetString("list_new_guns", ""); } set { PlayerPrefs.SetString("list_new_guns", value); } }
	/// <summary>One count per "support" item, in ItemInfo order.</summary>
	public string list_own_supports_num { get { return PlayerPrefs.GetString("list_own_supports_num", "3,3,1,1,3"); } set { PlayerPrefs.SetString("list_own_supports_num", value); } }

	/// <summary>Points spent on each "skill" item, in ItemInfo order (empty until the first point).</summary>
	public string list_skill_points { get { return PlayerPrefs.GetString("list_skill_points", ""); } set { PlayerPrefs.SetString("list_skill_points", value); } }
	public float skill_weapon_dmg_increase { get { return PlayerPrefs.GetFloat("skill_weapon_dmg_increase", 0); } set { PlayerPrefs.SetFloat("skill_weapon_dmg_increase", value); } }
	public float skill_item_dmg_increase { get { return PlayerPrefs.GetFloat("skill_item_dmg_increase", 0); } set { PlayerPrefs.SetFloat("skill_item_dmg_increase", value); } }
	public float skill_quick_reload { get { return PlayerPrefs.GetFloat("skill_quick_reload", 0); } set { PlayerPrefs.SetFloat("skill_quick_reload", value); } }
	/// <summary>Share added to the bucks that AddBucks pays.</summary>
	public float skill_bucks_increase { get { return PlayerPrefs.GetFloat("skill_bucks_increase", 0); } set { PlayerPrefs.SetFloat("skill_bucks_increase", value); } }

	// ---- Saved: missions ----

	public string current_mission_ID { get { return PlayerPrefs.GetString("current_mission_ID", "MissionInfo_01"); } set { PlayerPrefs.SetString("current_mission_ID", value); } }
	/// <summary>The newest unlocked mission.</summary>
	public string mission_new_mission { get { return PlayerPrefs.GetString("mission_new_mission", "MissionInfo_01"); } set { PlayerPrefs.SetString("mission_new_mission", value); } }
	/// <summary>Best stars of each cleared mission, in MissionInfo order.</summary>
	public string mission_stars { get { return PlayerPrefs.GetString("mission_stars", ""); } set { PlayerPrefs.SetString("mission_stars", value); } }
	public int mission_stars_count { get { return PlayerPrefs.GetInt("mission_stars_count", 0); } set { PlayerPrefs.SetInt("mission_stars_count", value); } }
	/// <summary>"taskID@missionID" of every task met.</summary>
	public string mission_finish_tasks { get { return PlayerPrefs.GetString("mission_finish_tasks", ""); } set { PlayerPrefs.SetString("mission_finish_tasks", value); } }
	public string list_mission_completed { get { return PlayerPrefs.GetString("list_mission_completed", ""); } set { PlayerPrefs.SetString("list_mission_completed", value); } }

	// ---- Saved: shop, crates, offer ----

	/// <summary>Stored crates, one count per "crate" item in ItemInfo order.</summary>
	public string crates_storage_count { get { return PlayerPrefs.GetString("crates_storage_count", string.Join(",", StaticDataManager.Instance.ItemInfo.Data.Where(e => e.type == "crate").Select(e => "0"))); } set { PlayerPrefs.SetString("crates_storage_count", value); } }
	public string crates_is_unlocking { get { return PlayerPrefs.GetString("crates_is_unlocking", "false,false,false"); } set { PlayerPrefs.SetString("crates_is_unlocking", value); } }
	public string crates_is_open { get { return PlayerPrefs.GetString("crates_is_open", "false,false,false"); } set { PlayerPrefs.SetString("crates_is_open", value); } }
	public bool crate_is_unlocking { get { return PlayerPrefs.GetInt("crate_is_unlocking", 0) == 1; } set { PlayerPrefs.SetInt("crate_is_unlocking", value ? 1 : 0); } }
	/// <summary>
	/// Local time text. Its key differs from the member name because ShopStore keeps the UTC Unix
	/// seconds of the same moment under "crate_finish_time".
	/// </summary>
	public string crate_finish_time { get { return PlayerPrefs.GetString("crate_finish_time_local", ""); } set { PlayerPrefs.SetString("crate_finish_time_local", value); } }
	public bool tut_box { get { return PlayerPrefs.GetInt("tut_box", 1) == 1; } set { PlayerPrefs.SetInt("tut_box", value ? 1 : 0); } }
	public string shop_daily_weapon1 { get { return PlayerPrefs.GetString("shop_daily_weapon1", ""); } set { PlayerPrefs.SetString("shop_daily_weapon1", value); } }
	public string shop_daily_weapon2 { get { return PlayerPrefs.GetString("shop_daily_weapon2", ""); } set { PlayerPrefs.SetString("shop_daily_weapon2", value); } }
	public string shop_daily_weapon3 { get { return PlayerPrefs.GetString("shop_daily_weapon3", ""); } set { PlayerPrefs.SetString("shop_daily_weapon3", value); } }
	public string weapons_day_buy_count { get { return PlayerPrefs.GetString("weapons_day_buy_count", "0,0,0"); } set { PlayerPrefs.SetString("weapons_day_buy_count", value); } }
	public string limited_offer_finish_time { get { return PlayerPrefs.GetString("limited_offer_finish_time", ""); } set { PlayerPrefs.SetString("limited_offer_finish_time", value); } }
	public bool limited_offer_is_finish { get { return PlayerPrefs.GetInt("limited_offer_is_finish", 0) == 1; } set { PlayerPrefs.SetInt("limited_offer_is_finish", value ? 1 : 0); } }

	// ---- Saved: daily bonus, achievements, options ----

	/// <summary>One state per day: 0 not yet, 1 claimable, 2 claimed.</summary>
	public string daily_days { get { return PlayerPrefs.GetString("daily_days", "0,0,0,0,0,0,0"); } set { PlayerPrefs.SetString("daily_days", value); } }
	public string daily_prev_check_time { get { return PlayerPrefs.GetString("daily_prev_check_time", ""); } set { PlayerPrefs.SetString("daily_prev_check_time", value); } }
	public int daily_continuous { get { return PlayerPrefs.GetInt("daily_continuous", 0); } set { PlayerPrefs.SetInt("daily_continuous", value); } }
	public string list_ach_completes { get { return PlayerPrefs.GetString("list_ach_completes", ""); } set { PlayerPrefs.SetString("list_ach_completes", value); } }
	public string game_setup_time { get { return PlayerPrefs.GetString("game_setup_time", ""); } set { PlayerPrefs.SetString("game_setup_time", value); } }
	public bool music_option { get { return PlayerPrefs.GetInt("music_option", 1) == 1; } set { PlayerPrefs.SetInt("music_option", value ? 1 : 0); } }
	public bool sound_option { get { return PlayerPrefs.GetInt("sound_option", 1) == 1; } set { PlayerPrefs.SetInt("sound_option", value ? 1 : 0); } }
	public bool notification_option { get { return PlayerPrefs.GetInt("notification_option", 1) == 1; } set { PlayerPrefs.SetInt("notification_option", value ? 1 : 0); } }
	public bool is_rate { get { return PlayerPrefs.GetInt("is_rate", 0) == 1; } set { PlayerPrefs.SetInt("is_rate", value ? 1 : 0); } }

	// ---- Saved: statistics read by the achievements (gc_key) ----

	public int st_enemy_killed_total { get { return PlayerPrefs.GetInt("st_enemy_killed_total", 0); } set { PlayerPrefs.SetInt("st_enemy_killed_total", value); } }
	public int st_box_opened { get { return PlayerPrefs.GetInt("st_box_opened", 0); } set { PlayerPrefs.SetInt("st_box_opened", value); } }
	public int st_weapon_owned { get { return PlayerPrefs.GetInt("st_weapon_owned", 1); } set { PlayerPrefs.SetInt("st_weapon_owned", value); } }
	public int st_weapon_upgrade { get { return PlayerPrefs.GetInt("st_weapon_upgrade", 0); } set { PlayerPrefs.SetInt("st_weapon_upgrade", value); } }
	public int st_support_used { get { return PlayerPrefs.GetInt("st_support_used", 0); } set { PlayerPrefs.SetInt("st_support_used", value); } }
	public int st_oildrum_explode { get { return PlayerPrefs.GetInt("st_oildrum_explode", 0); } set { PlayerPrefs.SetInt("st_oildrum_explode", value); } }
	public int st_star_count { get { return PlayerPrefs.GetInt("st_star_count", 0); } set { PlayerPrefs.SetInt("st_star_count", value); } }
	public int st_finish_tutorial { get { return PlayerPrefs.GetInt("st_finish_tutorial", 0); } set { PlayerPrefs.SetInt("st_finish_tutorial", value); } }
	public int st_continuously_7 { get { return PlayerPrefs.GetInt("st_continuously_7", 0); } set { PlayerPrefs.SetInt("st_continuously_7", value); } }
	public int st_heal_intime { get { return PlayerPrefs.GetInt("st_heal_intime", 0); } set { PlayerPrefs.SetInt("st_heal_intime", value); } }
	public int st_75hp_killboss { get { return PlayerPrefs.GetInt("st_75hp_killboss", 0); } set { PlayerPrefs.SetInt("st_75hp_killboss", value); } }

	// ---- Saved: tutorial steps ----

	public bool tut_all_is_finish { get { return PlayerPrefs.GetInt("tut_all_is_finish", 0) == 1; } set { PlayerPrefs.SetInt("tut_all_is_finish", value ? 1 : 0); } }
	public bool tut_main_is_finish { get { return PlayerPrefs.GetInt("tut_main_is_finish", 0) == 1; } set { PlayerPrefs.SetInt("tut_main_is_finish", value ? 1 : 0); } }
	public bool tut_start_shop_is_finish { get { return PlayerPrefs.GetInt("tut_start_shop_is_finish", 0) == 1; } set { PlayerPrefs.SetInt("tut_start_shop_is_finish", value ? 1 : 0); } }
	public bool tut_weapon_replace_is_finish { get { return PlayerPrefs.GetInt("tut_weapon_replace_is_finish", 0) == 1; } set { PlayerPrefs.SetInt("tut_weapon_replace_is_finish", value ? 1 : 0); } }
	public bool tut_start_mission_is_finish { get { return PlayerPrefs.GetInt("tut_start_mission_is_finish", 0) == 1; } set { PlayerPrefs.SetInt("tut_start_mission_is_finish", value ? 1 : 0); } }
	public bool tut_choose_mission_is_finish { get { return PlayerPrefs.GetInt("tut_choose_mission_is_finish", 0) == 1; } set { PlayerPrefs.SetInt("tut_choose_mission_is_finish", value ? 1 : 0); } }
	public bool tut_check_mission_is_finish { get { return PlayerPrefs.GetInt("tut_check_mission_is_finish", 0) == 1; } set { PlayerPrefs.SetInt("tut_check_mission_is_finish", value ? 1 : 0); } }
	public bool tut_shop_is_finish { get { return PlayerPrefs.GetInt("tut_shop_is_finish", 0) == 1; } set { PlayerPrefs.SetInt("tut_shop_is_finish", value ? 1 : 0); } }
	public bool tut_support_replace_is_finish { get { return PlayerPrefs.GetInt("tut_support_replace_is_finish", 0) == 1; } set { PlayerPrefs.SetInt("tut_support_replace_is_finish", value ? 1 : 0); } }
	public bool tut_tap_to_support_is_finish { get { return PlayerPrefs.GetInt("tut_tap_to_support_is_finish", 0) == 1; } set { PlayerPrefs.SetInt("tut_tap_to_support_is_finish", value ? 1 : 0); } }
	public bool tut_skill_is_finish { get { return PlayerPrefs.GetInt("tut_skill_is_finish", 0) == 1; } set { PlayerPrefs.SetInt("tut_skill_is_finish", value ? 1 : 0); } }
	public bool tut_fail_is_finish { get { return PlayerPrefs.GetInt("tut_fail_is_finish", 0) == 1; } set { PlayerPrefs.SetInt("tut_fail_is_finish", value ? 1 : 0); } }
	public bool tut_collect_is_finish { get { return PlayerPrefs.GetInt("tut_collect_is_finish", 0) == 1; } set { PlayerPrefs.SetInt("tut_collect_is_finish", value ? 1 : 0); } }
	public bool tut_protect_is_finish { get { return PlayerPrefs.GetInt("tut_protect_is_finish", 0) == 1; } set { PlayerPrefs.SetInt("tut_protect_is_finish", value ? 1 : 0); } }

	// ---- Session only ----

	public bool IsLoading;
	/// <summary>The date the platform's server time answer gave, as DateTime text.</summary>
	public string daily_test_now;
	/// <summary>The trial gun picked up in this mission.</summary>
	public string hero_test_gun_ID = "";

	public bool Tut_IsLeft;
	public bool Tut_IsChangeGun;
	public bool Tut_IsSupport;
	public bool Tut_Group1Dead;
	public bool Tut_Group2Dead;
	public bool Tut_Group3Dead;

	// The running mission, reset by ShootingStore before each run. Groups, doors (parts) and
	// trash are indexed from 0.
	public int[] group_n_killed = new int[20];
	public bool[] group_n_all_killed = new bool[20];
	public bool group_all_killed;
	public bool[] door_n_opened = new bool[20];
	public bool[] door_n_closed = new bool[20];
	public bool[] trash_n_opened = new bool[20];

	public bool og_result;
	public string og_box_list = "";
	public int og_combo_count;
	public int og_enemy_count;
	public int og_enemy_killed;
	public float og_hero_hp;
	public float og_hp_left;
	public float og_protectItem_hp;
	public bool og_items_get_all;
	public int og_items_num;
	public bool og_robot_end;
	/// <summary>Seconds played in the mission.</summary>
	public float og_time_used;
	public bool og_handgun_used;
	public bool og_shotgun_used;
	public bool og_assualt_used;
	public bool og_sniper_used;
	public bool og_ray_used;
	public bool og_lighter_used;
	public bool og_gatling_used;
	public int og_only_handgun;
	public int og_only_shotgun;
	public int og_only_assualt;
	public int og_only_sniper;
	public int og_mine_used;
	public int og_sentry_used;

	/// <summary>Achievements already reported to the platform in this session.</summary>
	private HashSet<string> reachedAchievements = new HashSet<string>();

	// ---- Methods ----

	public void AddGolds(int v)
	{
		golds += v;
	}

	/// <summary>
	/// Pays bucks raised by the bucks skill, e.g. 100 with a 0.2 bonus pays 120.
	/// </summary>
	public void AddBucks(int v)
	{
		bucks += (int)(v * (1 + skill_bucks_increase));
	}

	public void AddBucksWithoutSkillEffect(int v)
	{
		bucks += v;
	}

	/// <summary>
	/// Adds exp and raises the level while the exp reaches the current level's Levelup exp and a
	/// next level exists. Returns the number of levels gained.
	/// </summary>
	public int AddExp(int v)
	{
		int levels = 0;
		int exp = exp_current + v;
		int level = player_level;
		LevelupModel row = GetLevelup(level);
		while (row != null && GetLevelup(level + 1) != null && exp >= row.exp)
		{
			exp -= row.exp;
			level++;
			levels++;
			row = GetLevelup(level);
		}
		exp_current = exp;
		player_level = level;
		return levels;
	}

	/// <summary>
	/// Progress inside the current level, 0 to 1; full at the last level.
	/// </summary>
	public float GetExpRate()
	{
		LevelupModel row = GetLevelup(player_level);
		if (row == null || row.exp <= 0 || GetLevelup(player_level + 1) == null)
		{
			return 1;
		}
		return Mathf.Clamp01((float)exp_current / row.exp);
	}

	private LevelupModel GetLevelup(int level)
	{
		return StaticDataManager.Instance.Levelup.Data.Where(e => e.level == level).FirstOrDefault();
	}

	/// <summary>
	/// Whole days since the game was first set up; 0 on the first day.
	/// </summary>
	public int GetSetupDayCount()
	{
		if (string.IsNullOrEmpty(game_setup_time))
		{
			return 0;
		}
		return (DateTime.Now.Date - DateTime.Parse(game_setup_time).Date).Days;
	}

	/// <summary>
	/// Missions cleared so far: mission_stars holds one entry per cleared mission.
	/// </summary>
	public int GetCurrentCompleteMissionCount()
	{
		return StringHelper.GetSplitList(mission_stars, ",").Count;
	}

	/// <summary>
	/// Seconds the crate takes to unlock.
	/// </summary>
	public int GetCrateTime(ItemInfoModel crate)
	{
		return crate.unlock_time;
	}

	public T GetFieldValueByName<T>(string name)
	{
		return (T)GetType().GetField(name).GetValue(this);
	}

	public T GetPropertyValueByName<T>(string name)
	{
		return (T)GetType().GetProperty(name).GetValue(this, null);
	}

	/// <summary>
	/// Reports each achievement whose counted value has reached its goal, once a session. The
	/// platform's achievement service is not here, so the report is a log line.
	/// </summary>
	public void CheckAchievement()
	{
		foreach (var ach in StaticDataManager.Instance.Achievement.Data)
		{
			if (!reachedAchievements.Contains(ach.id) && GetPropertyValueByName<int>(ach.gc_key) >= ach.gc_value)
			{
				reachedAchievements.Add(ach.id);
				Debug.Log("Achievement reached: " + ach.id);
			}
		}
	}
}
