/*
 * Holds the shop screen's state and changes it in response to UI actions sent to Execute. That
 * state is three crate slots, plus three daily weapons with a price per rank. Persistent data
 * lives as comma-separated strings on GameContextModel.Instance: each action parses the strings it
 * needs into lists, edits them by slot index, joins them back and writes them. It then rebuilds
 * derived fields through genPrices, genGunStates, genCrateStates and genCrateCount before yielding
 * EmitChange. genCrateCount reads crateStates, so it must run after genCrateStates, and
 * genGunStates needs weaponItems and weapons to be set first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Airfight;
using ClientBuildData;
/// <summary>
/// Slot and rank lists here are indexed 0 to 2, matching the three-entry strings stored on the game
/// context.
/// </summary>
public class ShopStore : UFStore<ShopStore>
{
	// all fields with [Binding] attribute will be created as uf properties
	[Binding]
	private List<ItemInfoModel> items;

	/// <summary>
	/// Weapon table record for each entry of weaponItems, matched by its Weapon_ID and kept in the
	/// same order.
	/// </summary>
	[Binding]
	private List<WeaponInfoModel> weapons;

	/// <summary>
	/// Purchases made today per rank slot, parsed in genPrices; this count drives the price curve.
	/// </summary>
	[Binding]
	private List<int> current_day_buy_count;

	/// <summary>
	/// End time of the crate unlock timer; falls back to the current time when none is stored.
	/// </summary>
	[Binding]
	private DateTime crateFinishTime;
	// properties

	[Binding]
	private int crateCount = 0;

	/// <summary>
	/// Set to 3 when a fresh daily set is picked, and to 0 when the stored set is reloaded or the
	/// weapon tab is opened; any value above zero turns on the red dot.
	/// </summary>
	[Binding]
	private int weaponCount = 0;

	/// <summary>
	/// Countdown to the next weapon rotation as HH:MM:SS, refreshed only while the weapon tab is
	/// visible.
	/// </summary>
	[Binding]
	private string weaponChangeTime;

	/// <summary>
	/// The three offered weapon items, one each for ranks 1, 2 and 3, in that order.
	/// </summary>
	[Binding]
	private List<ItemInfoModel> weaponItems = new List<ItemInfoModel>();

	[Binding]
	private bool showBoxes = true;

	/// <summary>
	/// True while the crate tab is shown and false on the weapon tab; it gates the weapon countdown
	/// refresh.
	/// </summary>
	[Binding]
	private bool isShowCrate = true;

	/// <summary>
	/// Price of the next purchase per rank slot, rebuilt by genPrices.
	/// </summary>
	[Binding]
	private List<int> prices = new List<int>();

	/// <summary>
	/// For each offered weapon, the pair (owned count, parts needed for its current level-up).
	/// </summary>
	[Binding]
	private List<Tuple<int, int>> gunStates = new List<Tuple<int, int>>();

	/// <summary>
	/// For each crate slot, the crate item, its derived state and its stored count.
	/// </summary>
	[Binding]
	private List<Tuple<ItemInfoModel, ShopCrateState, int>> crateStates = new List<Tuple<ItemInfoModel, ShopCrateState, int>>();

	//Others
	private List<string> funcs;
	//当前正在倒计时的箱子的索引
	private int currentUnlockingCrateIndex;

	/// <summary>
	/// Cubic price curve per rank slot from today's purchase count; an unknown slot costs 0. At
	/// count 0 the prices are 200, 500 and 3000. At count 2, slot 0 gives 1.6 + 4 + 60 + 200 =
	/// 265.6, truncated to 265, and slot 1 gives 4 + 40 + 300 + 500 = 844.
	/// </summary>
	private int getPrice(int i, int count)
	{
		if (i == 0)
		{
			return (int)(0.2f * count * count * count + 1f * count * count + 30f * count + 200f);
		}
		else if (i == 1)
		{
			return (int)(1f * count * count * 1 + 10f * count * count * 1 + 150f * count + 500);
		}
		else if (i == 2)
		{
			return (int)(10f * count * count * count + 100f * count * count + 1000f * count + 3000);
		}
		return 0;
	}

	/// <summary>
	/// Reads today's buy counts from weapons_day_buy_count and recomputes all three prices; the
	/// string must hold at least three integers or the indexing below throws.
	/// </summary>
	private void genPrices()
	{
		current_day_buy_count = StringHelper.GetSplitList(GameContextModel.Instance.weapons_day_buy_count, ",").Select(e => int.Parse(e)).ToList();
		prices.Clear();
		for (int i = 0; i < 3; i++)
		{
			prices.Add(getPrice(i, current_day_buy_count[i]));
		}
	}

	/// <summary>
	/// Rebuilds gunStates from weaponItems; returns without changes until a weapon set has been
	/// chosen, which the null check on weapons detects.
	/// </summary>
	private void genGunStates()
	{
		if (weapons == null)
		{
			return;
		}

		gunStates.Clear();
		for (int i = 0; i < weapons.Count; i++)
		{
			var weapon_item = weaponItems[i];
			var weapon_level = InfoModelHelper.GetWeaponLevel(weapon_item);
			var gun_count = InfoModelHelper.GetWeaponCount(weapon_item);
			var levelUpPartCount = InfoModelHelper.GetWeaponCurrentLevelUpPartCount(weapon_item);
			gunStates.Add(new Tuple<int, int>(gun_count, levelUpPartCount));
		}
	}

	/// <summary>
	/// Is the red dot displayed.
	/// </summary>
	/// <returns><c>true</c>, if show red dot was ised, <c>false</c> otherwise.</returns>
	public bool IsShowRedPoint()
	{
		// The badge stays off until the main tutorial is complete.
		if (!GameContextModel.Instance.tut_main_is_finish)
		{
			return false;
		}
		// No daily weapons chosen yet means a new set will be offered, so the weapon side counts
		// as new.
		if (string.IsNullOrEmpty(GameContextModel.Instance.shop_daily_weapon1))
		{
			weaponCount = 3;
		}

		// States are regenerated from the game context here, so the result is current even if the
		// shop screen was never opened.
		genGunStates();
		genCrateStates();
		genCrateCount();
		Debug.Log("######crateCount:" + crateCount);
		Debug.Log("######weaponCount:" + weaponCount);
		if (crateCount > 0 || weaponCount > 0)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Rebuilds crateStates for the three slots from the stored strings. The first three crate
	/// items fill the slots, and the tutorial crate replaces slot 0 while tut_box is set. Each slot
	/// takes the first match in this order: open, unlocking, stored count above zero (Locked),
	/// otherwise CanBuy. For example, open false, unlocking false and storage 2 give Locked.
	/// </summary>
	private void genCrateStates()
	{
		crateStates.Clear();
		items = StaticDataManager.Instance.ItemInfo.Data.Where(e => e.type == "crate").Take(3).ToList();
		if (GameContextModel.Instance.tut_box)
		{
			items[0] = StaticDataManager.Instance.ItemInfo.Data.Where(e => e.type == "crate" && e.ID == "Crate_Tutorial").First();
		}
		// Each of these strings needs at least three entries; bool.Parse accepts true and false in
		// any letter case.
		List<int> storageCount = StringHelper.GetSplitList(GameContextModel.Instance.crates_storage_count, ",").Select(e => int.Parse(e)).ToList();
		List<bool> cratesIsUnlocking = StringHelper.GetSplitList(GameContextModel.Instance.crates_is_unlocking, ",").Select(e => bool.Parse(e)).ToList();
		List<bool> cratesIsOpen = StringHelper.GetSplitList(GameContextModel.Instance.crates_is_open, ",").Select(e => bool.Parse(e)).ToList();
		// The stored time is parsed as a local date string; when none is stored the current time
		// is used.
		crateFinishTime = !string.IsNullOrEmpty(GameContextModel.Instance.crate_finish_time) ? DateTime.Parse(GameContextModel.Instance.crate_finish_time) : DateTime.Now;

		for (int i = 0; i < 3; i++)
		{
			ShopCrateState s = ShopCrateState.CanBuy;
			if (cratesIsOpen[i])
			{
				s = ShopCrateState.Open;
			}
			else if (cratesIsUnlocking[i])
			{
				s = ShopCrateState.Unlocking;
			}
			else if (storageCount[i] > 0)
			{
				s = ShopCrateState.Locked;
			}
			else
			{
				s = ShopCrateState.CanBuy;
			}

			Debug.Log("#####:" + i + ":" + s);
			crateStates.Add(new Tuple<ItemInfoModel, ShopCrateState, int>(items[i], s, storageCount[i]));
		}
	}

	/// <summary>
	/// Turns crate states into a badge count: 0 while any slot is unlocking, else 1 if any slot is
	/// locked, else the number of open slots. Open, Locked, CanBuy gives 1; Open, Open, CanBuy
	/// gives 2; Unlocking, Open, Locked gives 0.
	/// </summary>
	private void genCrateCount()
	{
		int _opencount = 0;
		bool _islocked = false;
		bool _isunlocking = false;

		for (int i = 0; i < 3; i++)
		{
			var crateState = crateStates[i];
			if (crateState.Item2 == ShopCrateState.Locked)
			{
				_islocked = true;
			}
			else if (crateState.Item2 == ShopCrateState.Open)
			{
				_opencount++;
			}
			else if (crateState.Item2 == ShopCrateState.Unlocking)
			{
				_isunlocking = true;
			}
		}

		Debug.Log("######isunlocking:" + _isunlocking);
		Debug.Log("######islocked:" + _islocked);
		Debug.Log("######opencount:" + _opencount);
		crateCount = _isunlocking ? 0 : (_islocked ? 1 : _opencount);
	}


	/// <summary>
	/// Formats the time left until the weapon rotation as zero-padded hours, minutes and seconds,
	/// with hours not wrapped at 24. For 3725 seconds: H = 1, M = 125 / 60 = 2, S = 125 % 60 = 5,
	/// giving 01:02:05.
	/// </summary>
	public static string GetLeftTime()
	{
		TimeSpan s = ShopWeaponClock.GetShopWeaponChangeTime() - ShopWeaponClock.GetNow();

		int totalSecend = (int)s.TotalSeconds;
		int H = totalSecend / 3600;
		int M = (totalSecend % 3600) / 60;
		int S = (totalSecend % 3600) % 60;
		string h = H < 10 ? "0" + H : H.ToString();
		string m = M < 10 ? "0" + M : M.ToString();
		string sec = S < 10 ? "0" + S : S.ToString();
		return h + ":" + m + ":" + sec;
	}

	/// <summary>
	/// Coroutine that handles one shop action chosen by its Type string. Cases that change visible
	/// state end with yield return EmitChange so bindings pick up the new values; a break inside a
	/// case skips that emission.
	/// </summary>
	public override IEnumerator Execute(UFAction action)
	{
		switch (action.Type)
		{
			case "Action_HandleViewInside_UI_shop01":
				GameContextModel.IsShowingDailyBonus = false;
				AndroidJavaManager.CloseFeatureView();
				// Slot items are reloaded on each opening so the tutorial override follows the
				// current tut_box flag.
				items = StaticDataManager.Instance.ItemInfo.Data.Where(e => e.type == "crate").Take(3).ToList();
				if (GameContextModel.Instance.tut_box)
				{
					items[0] = StaticDataManager.Instance.ItemInfo.Data.Where(e => e.type == "crate" && e.ID == "Crate_Tutorial").First();
				}

				showBoxes = true;
				weaponItems.Clear();
				//武器商店
				if (string.IsNullOrEmpty(GameContextModel.Instance.shop_daily_weapon1))
				{
					// With no stored set, one level-1 weapon is picked at random from each rank.
					// Integer Random.Range excludes its upper bound, so each rank needs at least
					// one level-1 weapon.
					var rank1 = StaticDataManager.Instance.ItemInfo.Data.Where(e => e.type == "weapon" && e.rank == 1 && e.level == 1).ToList();
					var rank2 = StaticDataManager.Instance.ItemInfo.Data.Where(e => e.type == "weapon" && e.rank == 2 && e.level == 1).ToList();
					var rank3 = StaticDataManager.Instance.ItemInfo.Data.Where(e => e.type == "weapon" && e.rank == 3 && e.level == 1).ToList();

					weaponItems.Add(rank1[UnityEngine.Random.Range(0, rank1.Count)]);
					weaponItems.Add(rank2[UnityEngine.Random.Range(0, rank2.Count)]);
					weaponItems.Add(rank3[UnityEngine.Random.Range(0, rank3.Count)]);


					// Maps each picked item to its weapon record; First throws if no record
					// matches the Weapon_ID.
					weapons = weaponItems.Select(e => StaticDataManager.Instance.Weapon.Data.Where(e1 => e1.ID == e.Weapon_ID).First()).ToList();
					// Storing the IDs makes later openings reload the same set through the else
					// branch.
					GameContextModel.Instance.shop_daily_weapon1 = weaponItems[0].ID;
					GameContextModel.Instance.shop_daily_weapon2 = weaponItems[1].ID;
					GameContextModel.Instance.shop_daily_weapon3 = weaponItems[2].ID;
					weaponCount = 3;
				}
				else
				{
					weaponItems.Add(StaticDataManager.Instance.ItemInfo.Data.Where(e1 => e1.ID == GameContextModel.Instance.shop_daily_weapon1).First());
					weaponItems.Add(StaticDataManager.Instance.ItemInfo.Data.Where(e1 => e1.ID == GameContextModel.Instance.shop_daily_weapon2).First());
					weaponItems.Add(StaticDataManager.Instance.ItemInfo.Data.Where(e1 => e1.ID == GameContextModel.Instance.shop_daily_weapon3).First());
					weapons = weaponItems.Select(e => StaticDataManager.Instance.Weapon.Data.Where(e1 => e1.ID == e.Weapon_ID).First()).ToList();
					weaponCount = 0;
				}


				funcs = StringHelper.GetSplitList(GameContextModel.weapon_ranks_func, ",").ToList();
				// Order matters: prices first, then crate states, because genCrateCount reads
				// crateStates; genGunStates needs the weaponItems and weapons set above.
				genPrices();

				//箱子商店
				genCrateStates();
				genCrateCount();
				genGunStates();
				yield return EmitChange();
				break;
			case "Action_HideShop3DBox":
				items = StaticDataManager.Instance.ItemInfo.Data.Where(e => e.type == "crate").Take(3).ToList();
				if (GameContextModel.Instance.tut_box)
				{
					items[0] = StaticDataManager.Instance.ItemInfo.Data.Where(e => e.type == "crate" && e.ID == "Crate_Tutorial").First();
				}
				showBoxes = false;
				yield return EmitChange();
				break;
			case "Action_ShowShopCrate":
				//显示箱子商店
				//具体的箱子显示逻辑在Store里进行
				isShowCrate = true;
				yield return EmitChange();
				break;
			case "Action_ShowShopWeapon":
				//显示武器商店
				//具体的武器显示逻辑在Store里进行
				isShowCrate = false;
				// Opening the weapon tab clears the weapon part of the red dot.
				weaponCount = 0;
				genGunStates();
				yield return EmitChange();
				break;
			case "Action_BuyWeapon":
				if (!action.Props.ContainsKey("BuyWeapon"))
				{
					break;
				}
				if (!action.Props.ContainsKey("BuyWeapon_index"))
				{
					break;
				}
				// Props carry the chosen item and its rank slot; the slot indexes the daily buy
				// counts.
				var item = action.Props["BuyWeapon"] as ItemInfoModel;
				var buyIndex = (int)action.Props["BuyWeapon_index"];
				// The owned-gun lists are parallel, so one index refers to the same gun across
				// IDs, levels and counts, while list_new_guns holds indices into that list.
				List<string> guns = StringHelper.GetSplitList(GameContextModel.Instance.list_own_guns, ",");
				List<string> gunLevels = StringHelper.GetSplitList(GameContextModel.Instance.list_own_guns_level, ",");
				List<string> newGuns = StringHelper.GetSplitList(GameContextModel.Instance.list_new_guns, ",");
				List<string> gunCounts = StringHelper.GetSplitList(GameContextModel.Instance.list_own_guns_count, ",");
				List<string> buyCounts = StringHelper.GetSplitList(GameContextModel.Instance.weapons_day_buy_count, ",");
				// An owned gun only gains a copy. A new gun is appended to every parallel list and
				// its index is flagged as new: with guns a,b, buying c gives a,b,c and adds 2 to
				// newGuns.
				if (guns.Contains(item.ID))
				{
					int gunIndex = guns.IndexOf(item.ID);
					int count = int.Parse(gunCounts[gunIndex]);
					gunCounts[gunIndex] = (count + 1).ToString();
				}
				else
				{
					guns.Add(item.ID);
					newGuns.Add((guns.Count - 1).ToString());
					gunLevels.Add(item.level.ToString());
					gunCounts.Add("1");
				}
				// Raising today's count moves the slot's price up the curve: slot 0 goes from 200
				// to 231 after the first buy (0.2 + 1 + 30 + 200 = 231.2).
				int c = int.Parse(buyCounts[buyIndex]) + 1;
				buyCounts[buyIndex] = c.ToString();
				//改变数据中心数据
				GameContextModel.Instance.list_own_guns = StringHelper.JoinList(guns, ",");
				GameContextModel.Instance.list_own_guns_level = StringHelper.JoinList(gunLevels, ",");
				GameContextModel.Instance.list_new_guns = StringHelper.JoinList(newGuns, ",");
				GameContextModel.Instance.list_own_guns_count = StringHelper.JoinList(gunCounts, ",");
				GameContextModel.Instance.weapons_day_buy_count = StringHelper.JoinList(buyCounts, ",");
				// The owned total is set before CheckAchievement so the check sees the new count.
				GameContextModel.Instance.st_weapon_owned = guns.Count;
				GameContextModel.Instance.CheckAchievement();
				genPrices();
				genGunStates();
				yield return EmitChange();
				break;
			case "Action_ShopTapToUnlock":
				//箱子点击开始解锁功能
				//具体点击的箱子由Store自行分辨
				if (!action.Props.ContainsKey("ShopTapToUnlock_index"))
				{
					break;
				}
				var index2 = (int)action.Props["ShopTapToUnlock_index"];
				DateTime now = DateTime.Now;
				// The finish time is kept twice: as a local date string on the model, which
				// genCrateStates parses, and as UTC Unix time in PlayerPrefs under
				// crate_finish_time.
				DateTime finishTime = now.AddSeconds(GameContextModel.Instance.GetCrateTime(items[index2]));
				GameContextModel.Instance.crate_finish_time = finishTime.ToString();
				PlayerPrefs.SetString("crate_finish_time", (System.DateTime.UtcNow.AddSeconds(GameContextModel.Instance.GetCrateTime(items[index2])).ToUnixTime()).ToString());
				GameContextModel.Instance.crate_is_unlocking = true;
				PlayerPrefs.SetInt("crate_is_unlocking", 1);
				Debug.Log("Action_ShopTapToUnlock######crate_is_unlocking:" + PlayerPrefs.GetInt("crate_is_unlocking", -1));

				List<int> boxStorageCount = StringHelper.GetSplitList(GameContextModel.Instance.crates_storage_count, ",").Select(e => int.Parse(e)).ToList();
				List<bool> cratesIsUnlocking = StringHelper.GetSplitList(GameContextModel.Instance.crates_is_unlocking, ",").Select(e => bool.Parse(e)).ToList();
				// Starting an unlock uses up one stored crate when any remain, so the count never
				// drops below zero.
				if (boxStorageCount[index2] > 0)
				{
					boxStorageCount[index2]--;
				}
				cratesIsUnlocking[index2] = true;
				GameContextModel.Instance.crates_is_unlocking = StringHelper.JoinList(cratesIsUnlocking, ",");
				GameContextModel.Instance.crates_storage_count = StringHelper.JoinList(boxStorageCount, ",");

				PlayerPrefs.SetInt("crate_storage_all_count", boxStorageCount.Sum());
				// Only this slot's entry is replaced instead of rebuilding every state;
				// genCrateCount then sees an Unlocking slot and sets crateCount to 0.
				crateStates[index2] = new Tuple<ItemInfoModel, ShopCrateState, int>(items[index2], ShopCrateState.Unlocking, boxStorageCount[index2]);
				currentUnlockingCrateIndex = index2;
				crateFinishTime = finishTime;
				genCrateCount();
				PlayerPrefs.Save();
				yield return EmitChange();
				break;
			case "Action_ShopTapToOpen":
				if (!action.Props.ContainsKey("ShopTapToOpen_index"))
				{
					break;
				}
				int index = (int)action.Props["ShopTapToOpen_index"];
				List<bool> cratesIsUnlocking2 = StringHelper.GetSplitList(GameContextModel.Instance.crates_is_unlocking, ",").Select(e => bool.Parse(e)).ToList();
				List<bool> cratesIsOpen2 = StringHelper.GetSplitList(GameContextModel.Instance.crates_is_open, ",").Select(e => bool.Parse(e)).ToList();
				// The global timer is cleared only when the tapped slot was the one unlocking.
				if (cratesIsUnlocking2[index])
				{
					GameContextModel.Instance.crate_finish_time = "";
					PlayerPrefs.SetString("crate_finish_time", "0");
					GameContextModel.Instance.crate_is_unlocking = false;
					PlayerPrefs.SetInt("crate_is_unlocking", 0);
					PlayerPrefs.Save();
					Debug.Log("Action_ShopTapToOpen######crate_is_unlocking:" + PlayerPrefs.GetInt("crate_is_unlocking", -1));
				}
				// Both flags are cleared, so on rebuild the slot falls back to Locked or CanBuy
				// according to its stored count.
				cratesIsUnlocking2[index] = false;
				cratesIsOpen2[index] = false;
				GameContextModel.Instance.crates_is_unlocking = StringHelper.JoinList(cratesIsUnlocking2, ",");
				GameContextModel.Instance.crates_is_open = StringHelper.JoinList(cratesIsOpen2, ",");
				genCrateStates();
				genCrateCount();
				// tut_box is cleared after states are rebuilt, so slot 0 keeps the tutorial item
				// until the next rebuild.
				if (index == 0 && GameContextModel.Instance.tut_box)
				{
					GameContextModel.Instance.tut_box = false;
				}
				break;
			case "Action_ShopTimeToOpen":
				// The timer has run out: the slot is marked open and the timer keys are reset. C#
				// forbids yield return inside a try that has a catch, so exceptions are only
				// logged and the change is emitted after the block.
				try
				{
					if (!action.Props.ContainsKey("ShopTimeToOpen_index"))
					{
						break;
					}
					Debug.Log("Action_ShopTimeToOpen###############################################################");
					int index1 = (int)action.Props["ShopTimeToOpen_index"];
					List<bool> cratesIsOpen1 = StringHelper.GetSplitList(GameContextModel.Instance.crates_is_open, ",").Select(e => bool.Parse(e)).ToList();
					cratesIsOpen1[index1] = true;
					GameContextModel.Instance.crates_is_open = StringHelper.JoinList(cratesIsOpen1, ",");
					GameContextModel.Instance.crate_finish_time = "";
					PlayerPrefs.SetString("crate_finish_time", "0");
					GameContextModel.Instance.crate_is_unlocking = false;
					PlayerPrefs.SetInt("crate_is_unlocking", 0);
					Debug.Log("Action_ShopTimeToOpen######crate_is_unlocking:" + PlayerPrefs.GetInt("crate_is_unlocking", -1));
					// Resets the unlocking flags of all three slots at once, not just index1.
					GameContextModel.Instance.crates_is_unlocking = "false,false,false";
					genCrateStates();
					genCrateCount();
					PlayerPrefs.Save();
					if (index1 == 0 && GameContextModel.Instance.tut_box)
					{
						GameContextModel.Instance.tut_box = false;
					}
				}
				catch (Exception e)
				{
					Debug.Log(e);
				}

				yield return EmitChange();
				break;
			// Same steps as Action_ShopTimeToOpen, but this case ends without emitting a change.
			case "Action_ShopTimeToOpen2":
				try
				{
					if (!action.Props.ContainsKey("ShopTimeToOpen_index"))
					{
						break;
					}
					Debug.Log("Action_ShopTimeToOpen2###############################################################");
					int index1 = (int)action.Props["ShopTimeToOpen_index"];
					List<bool> cratesIsOpen1 = StringHelper.GetSplitList(GameContextModel.Instance.crates_is_open, ",").Select(e => bool.Parse(e)).ToList();
					cratesIsOpen1[index1] = true;
					GameContextModel.Instance.crates_is_open = StringHelper.JoinList(cratesIsOpen1, ",");
					GameContextModel.Instance.crate_finish_time = "";
					PlayerPrefs.SetString("crate_finish_time", "0");
					GameContextModel.Instance.crate_is_unlocking = false;
					PlayerPrefs.SetInt("crate_is_unlocking", 0);
					Debug.Log("Action_ShopTimeToOpen2######crate_is_unlocking:" + PlayerPrefs.GetInt("crate_is_unlocking", -1));
					GameContextModel.Instance.crates_is_unlocking = "false,false,false";
					genCrateStates();
					genCrateCount();
					PlayerPrefs.Save();
					if (index1 == 0 && GameContextModel.Instance.tut_box)
					{
						GameContextModel.Instance.tut_box = false;
					}
				}
				catch (Exception e)
				{
					Debug.Log(e);
				}
				break;
			case "Action_HandleShopCrateTime":
				//箱子倒计时相关刷新
				if (UIRouter.Instance.currentShow != "UI_shop01")
				{
					yield break;
				}
				yield return EmitChange();
				break;
			case "Action_UpdateCurrencyNum":
				// Currency updates refresh the shop only when it was the previous screen.
				if (UIRouter.Instance.GetPrevShow() != "UI_shop01")
				{
					yield break;
				}
				yield return EmitChange();
				break;
			case "Action_HandleShopWeaponTime":
				// The weapon countdown is skipped while the crate tab is shown or the shop is not
				// displayed.
				if (UIRouter.Instance.currentShow != "UI_shop01" || isShowCrate)
				{
					yield break;
				}
				weaponChangeTime = GetLeftTime();
				yield return EmitChange();
				break;
			case "Action_ChangeShopWeapon":
				//进入商店的时候可能跨天，重新生成当天武器
				weaponItems.Clear();
				// Rerolls the daily weapons and resets today's buy counts to 0,0,0; prices and
				// crate states are not regenerated here. weaponCount of 3 marks the new set, and
				// the case ends without emitting a change.
				var gun1 = StaticDataManager.Instance.ItemInfo.Data.Where(e => e.type == "weapon" && e.rank == 1 && e.level == 1).ToList();
				var gun2 = StaticDataManager.Instance.ItemInfo.Data.Where(e => e.type == "weapon" && e.rank == 2 && e.level == 1).ToList();
				var gun3 = StaticDataManager.Instance.ItemInfo.Data.Where(e => e.type == "weapon" && e.rank == 3 && e.level == 1).ToList();
				weaponItems.Add(gun1[UnityEngine.Random.Range(0, gun1.Count)]);
				weaponItems.Add(gun2[UnityEngine.Random.Range(0, gun2.Count)]);
				weaponItems.Add(gun3[UnityEngine.Random.Range(0, gun3.Count)]);
				weapons = weaponItems.Select(e => StaticDataManager.Instance.Weapon.Data.Where(e1 => e1.ID == e.Weapon_ID).First()).ToList();
				GameContextModel.Instance.shop_daily_weapon1 = weaponItems[0].ID;
				GameContextModel.Instance.shop_daily_weapon2 = weaponItems[1].ID;
				GameContextModel.Instance.shop_daily_weapon3 = weaponItems[2].ID;
				GameContextModel.Instance.weapons_day_buy_count = "0,0,0";
				funcs = StringHelper.GetSplitList(GameContextModel.weapon_ranks_func, ",").ToList();
				genGunStates();
				weaponCount = 3;
				yield break;
		}
		yield break;
	}

	/// <summary>
	/// The initial binding state is built from this store instance through BindingUtils.
	/// </summary>
	public override Dictionary<string, object> GetInitState()
	{
		return BindingUtils.CreateBindingDict(this);
	}
}
