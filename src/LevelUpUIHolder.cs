/*
 * Binds the level-up window under UIRoot to LevelUpStore. Each change fills the level, old and new
 * HP, skill and reward labels, and the receive button plays a reward icon animation before sending
 * the player back to the result window.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 升级界面
/// </summary>
public class LevelUpUIHolder : UFUIHolder<LevelUpUIHolder>
{
	private GameObject root;
	private GameObject receive;

	private GameObject txtlvvalue;
	private GameObject txtbloodvalue1;
	private GameObject txtbloodvalue;
	private GameObject txtskillvalue;
	private GameObject txtmoneyvalue;
	private GameObject moneyicon;

	[Binding]
	private LevelupModel levelup;

	[Binding]
	private ItemInfoModel item;

	[Binding]
	private LevelupModel prevLevelup;

	public override void Init()
	{
		var uiRoot = GameObject.Find("UIRoot");
		root = uiRoot.FindChild("UI_levelup01");
		receive = GetRoot().FindChild("receive_button");
		txtlvvalue = GetRoot().FindChild("txtlvvalue");
		txtbloodvalue = GetRoot().FindChild("txtbloodvalue");
		txtbloodvalue1 = GetRoot().FindChild("txtbloodvalue1");
		txtskillvalue = GetRoot().FindChild("txtskillvalue");
		txtmoneyvalue = GetRoot().FindChild("txtmoneyvalue");
		moneyicon = GetRoot().FindChild("moneyicon");


		// The click looks the reward item up again from the bound levelup, so OnUpdate must have
		// run first. It then dispatches Action_ShowWindow for UI_failandsuccess01 with isFlash
		// false, the prop BalanceStore reads to skip its sound and ad.
		UIEventListener.Get(receive).onClick = delegate(GameObject go)
		{
			var rewardItem = StaticDataManager.Instance.ItemInfo.Data.Where(e => e.ID == levelup.ItemInfo_ID).First();
			MoneyIconBoxManager.Play (root, rewardItem.icon, levelup.count);

			// 切换回去显示的东西
			new UFAction("Action_ShowWindow")
				.AddProp("currentShow", "UI_failandsuccess01")
				.AddProp("isFlash", false)
				.PriorityHigh().Dispatch();
		};

		UFStore<LevelUpStore>.Instance.AddChangeListener(OnUpdate);
	}

	public IEnumerator OnUpdate(Dictionary<string, object> state)
	{
		BindingUtils.Bind(state, this);

		txtlvvalue.UILabel().text = levelup.level.ToString();
		// The two HP labels show the previous level's HP next to the new level's HP.
		txtbloodvalue.UILabel().text = prevLevelup.hp.ToString();
		txtbloodvalue1.UILabel().text = levelup.hp.ToString ();
		// The skill gain is shown as a fixed +1 rather than read from the data.
		txtskillvalue.UILabel().text = "+1";
		txtmoneyvalue.UILabel().text = "+" + levelup.count;
		moneyicon.UISprite().spriteName = item.icon;

		yield return 0;
	}

	public override GameObject GetRoot()
	{
		return root;
	}
}
