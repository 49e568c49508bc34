/*
 * Fills the level-up window's state: it plays the level-up sound, looks up the Levelup rows for
 * the player's current and previous level and the reward item, and grants gold directly when that
 * item is golds_01.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class LevelUpStore : UFStore<LevelUpStore>
{
	[Binding]
	private LevelupModel levelup;

	[Binding]
	private LevelupModel prevLevelup;

	[Binding]
	private ItemInfoModel item;

	public override Dictionary<string, object> GetInitState()
	{
		return new Dictionary<string, object>();
	}

	public override IEnumerator Execute(UFAction action)
	{
		switch (action.Type)
		{
		case "Action_HandleViewInside_UI_levelup01":
			AndroidJavaManager.CloseFeatureView();
			SoundManager.Instance.PlayOneShot(SoundManager.Instance.fx_levelup);

			levelup = StaticDataManager.Instance.Levelup.Data
				.Where(e => e.level == GameContextModel.Instance.player_level)
				.First();

			// First throws when no row exists for the previous level, so the table needs a row for
			// player_level - 1.
			prevLevelup = StaticDataManager.Instance.Levelup.Data
				.Where(e => e.level == GameContextModel.Instance.player_level - 1)
				.First();

			item = StaticDataManager.Instance.ItemInfo.Data
				.Where(e => e.ID == levelup.ItemInfo_ID)
				.First();
			// Other reward items are not granted here.
			if(item.ID == "golds_01"){
				// 只有是写死的等级奖励才加钻石
				GameContextModel.Instance.AddGolds (levelup.count);
				FlurryLogger.Instance.Golds_Out (FlurryType.Hero_Level_Up.ToString(), levelup.count);
			}
			yield return EmitChange();
			break;
		}
	}
}
