/*
 * Holds each static data table as a list of row models, all read on the first access to Instance,
 * which builds the single manager and so runs every field initializer. Each initializer calls Load
 * with the table's asset name, and Load turns that asset's JSON array into the table's rows.
 */
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// One static data table: its rows in file order.
/// </summary>
public class StaticDataTable<T>
{
	public List<T> Data;
}

/// <summary>
/// Loads every static data table once, from the text assets Data/&lt;Table&gt; under Resources.
/// </summary>
public class StaticDataManager
{
	private static StaticDataManager instance;

	public static StaticDataManager Instance
	{
		get
		{
			// The manager is built on first use only, so later reads return the same tables
			// without loading again.
			if (instance == null)
			{
				instance = new StaticDataManager();
			}
			return instance;
		}
	}

	public StaticDataTable<ItemInfoModel> ItemInfo = Load<ItemInfoModel>("ItemInfo");
	public StaticDataTable<WeaponInfoModel> Weapon = Load<WeaponInfoModel>("Weapon");
	public StaticDataTable<MissionInfoModel> MissionInfo = Load<MissionInfoModel>("MissionInfo");
	public StaticDataTable<TaskInfoModel> TaskInfo = Load<TaskInfoModel>("TaskInfo");
	public StaticDataTable<SpawnInfoModel> SpawnInfo = Load<SpawnInfoModel>("SpawnInfo");
	public StaticDataTable<EnemyInfoModel> EnemyInfo = Load<EnemyInfoModel>("EnemyInfo");
	public StaticDataTable<CharInfoModel> CharInfo = Load<CharInfoModel>("CharInfo");
	public StaticDataTable<CurrencyModel> Currency = Load<CurrencyModel>("Currency");
	public StaticDataTable<AchievementModel> Achievement = Load<AchievementModel>("Achievement");
	public StaticDataTable<DailyRewardInfoModel> DailyRewardInfo = Load<DailyRewardInfoModel>("DailyRewardInfo");
	public StaticDataTable<RewardInfoModel> RewardInfo = Load<RewardInfoModel>("RewardInfo");
	public StaticDataTable<LevelupModel> Levelup = Load<LevelupModel>("Levelup");
	public StaticDataTable<ImpactModel> Impact = Load<ImpactModel>("Impact");

	private static StaticDataTable<T> Load<T>(string table)
	{
		string json = Resources.Load<TextAsset>("Data/" + table).text;
		var loaded = new StaticDataTable<T>();
		// IncludeFields is needed because the row models expose public fields, which
		// System.Text.Json skips by default; without it every row would keep default values.
		loaded.Data = JsonSerializer.Deserialize<List<T>>(json, new JsonSerializerOptions { IncludeFields = true });
		return loaded;
	}
}
