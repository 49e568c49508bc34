using System;
using System.Linq;
using UnityEngine;
using ClientBuildData;

/// <summary>
/// Sends the timer actions the stores wait for, once a second, and turns Android's back key on the
/// main window into the quit prompt. Carried by the Menu and Main scenes.
/// </summary>
public class TickManager : MonoBehaviour
{
	private float lastTick;

	private float missionTime;

	private DateTime weaponChangeTime;

	void Awake()
	{
		lastTick = Time.realtimeSinceStartup;
		// The end of the weapons of the day is kept, so a day that passed while the game was closed
		// still rolls them.
		if (!PlayerPrefs.HasKey("shop_weapon_change_time"))
		{
			PlayerPrefs.SetString("shop_weapon_change_time", ShopWeaponClock.GetShopWeaponChangeTime().ToString());
		}
		weaponChangeTime = DateTime.Parse(PlayerPrefs.GetString("shop_weapon_change_time"));
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape) && UIRouter.Instance.currentShow == "UI_main01")
		{
			new UFAction("Action_ShowDialog").AddProp("currentShow", "UI_exit1").PriorityHigh().Dispatch();
		}

		// The menu clocks count real time, so they keep going while a dialog has stopped the game.
		if (Time.realtimeSinceStartup - lastTick >= 1)
		{
			lastTick = Time.realtimeSinceStartup;
			tick();
		}

		// The mission clock counts game time, so pausing stops it.
		if (AIContext.Instance && AIContext.Instance.BeginGame && !AIContext.Instance.FinishGame)
		{
			missionTime += Time.deltaTime;
			if (missionTime >= 1)
			{
				missionTime -= 1;
				GameContextModel.Instance.og_time_used += 1;
				new UFAction("Action_ChangeTime").Dispatch();
			}
		}
	}

	private void tick()
	{
		// Each clock is sent only to the screen that shows it, since every action passes all stores.
		string show = UIRouter.Instance.currentShow;
		if (show == "UI_main01" || show == "UI_limitedtimeoffer01")
		{
			new UFAction("Action_HandleLimitedTime").Dispatch();
		}
		if (show == "UI_shop01")
		{
			new UFAction("Action_HandleShopCrateTime").Dispatch();
			new UFAction("Action_HandleShopWeaponTime").Dispatch();
		}

		// The shop's weapons of the day are rolled again when the day changes, but not while the
		// shop is the current screen: its own entry then draws the new weapons at their prices.
		if (show != "UI_shop01" && ShopWeaponClock.GetNow() >= weaponChangeTime)
		{
			weaponChangeTime = ShopWeaponClock.GetShopWeaponChangeTime();
			PlayerPrefs.SetString("shop_weapon_change_time", weaponChangeTime.ToString());
			new UFAction("Action_ChangeShopWeapon").Dispatch();
		}

		// A crate whose unlock time ends away from the shop is opened here; in the shop its row
		// opens it when it draws the empty timer.
		if (show != "UI_shop01"
			&& !string.IsNullOrEmpty(GameContextModel.Instance.crate_finish_time)
			&& DateTime.Parse(GameContextModel.Instance.crate_finish_time) <= ShopCrateItem.GetNow())
		{
			int index = StringHelper.GetSplitList(GameContextModel.Instance.crates_is_unlocking, ",").Select(e => bool.Parse(e)).ToList().IndexOf(true);
			if (index >= 0)
			{
				new UFAction("Action_ShopTimeToOpen2").AddProp("ShopTimeToOpen_index", index).Dispatch();
			}
		}
	}
}
