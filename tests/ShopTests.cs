/*
 * Exercises the shop from the main menu: the daily weapons, the crate slots, the box that opens a
 * crate, the limited offer and the shop badge. Start seeds PlayerPrefs with the finished tutorial
 * flags, both balances and the crate storage string before StartMenu, so a test sets any further
 * prefs before calling it. Tests click paths built from the Shop, Weapons and Crates prefixes and
 * check GameContextModel, PlayerPrefs and labels. BoxGolds reads back what the open box drew, so
 * gold totals can be checked although the draws vary, and TapThroughBox clicks the box until it
 * closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ShopTests : World
{
	const string Shop = "UIRoot/UI_shop01/";
	/// <summary>
	/// Weapons and Crates both sit under panel01/content; the weapon button switches which of the
	/// two is active.
	/// </summary>
	const string Weapons = Shop + "panel01/content/weapons/";
	const string Crates = Shop + "panel01/content/crates/";

	/// <summary>A player past the tutorials, on the main menu.</summary>
	static void Start(int golds, int bucks, string storage = "0,0,0")
	{
		foreach (var flag in new[] { "tut_all_is_finish", "tut_main_is_finish", "tut_start_shop_is_finish", "tut_shop_is_finish" })
		{
			PlayerPrefs.SetInt(flag, 1);
		}
		// tut_box is set to 0 on its own, while the four flags above are set to 1.
		PlayerPrefs.SetInt("tut_box", 0);
		PlayerPrefs.SetInt("golds", golds);
		PlayerPrefs.SetInt("bucks", bucks);
		// One count per crate slot, comma separated: "2,0,0" puts two crates in slot one.
		PlayerPrefs.SetString("crates_storage_count", storage);
		StartMenu();
	}

	static ItemInfoModel Item(string id)
	{
		// First throws when no item has this id, so a wrong id fails the test at once.
		return StaticDataManager.Instance.ItemInfo.Data.First(e => e.ID == id);
	}

	/// <summary>The golds that the open box gave back, as its store drew them.</summary>
	static int BoxGolds()
	{
		// boxState is a list of tuples; entries whose first value is 2 are summed on their third
		// value.
		var drawn = (List<Tuple<int, ItemInfoModel, int, int>>)UFStore<BoxStore>.Instance.CreateBindingDict()["boxState"];
		return drawn.Where(e => e.Item1 == 2).Sum(e => e.Item3);
	}

	/// <summary>Taps through every reward of the open box.</summary>
	static void TapThroughBox()
	{
		// At most five taps, four seconds apart; the loop stops as soon as UI_box01 no longer
		// shows.
		for (int i = 0; i < 5 && Showing("UI_box01"); i++)
		{
			Click("UIRoot/UI_box01/_bg");
			Engine.Run(4);
		}
	}

	[Fact]
	public void OpeningTheShopRollsOneDailyWeaponPerRankAndDrawsTheCrateSlots()
	{
		if (Isolated()) return;
		Start(0, 0);
		Click("UIRoot/UI_main01/shopbtn");
		Assert.True(Showing("UI_shop01"));
		var game = GameContextModel.Instance;
		// Each daily slot must hold an item whose rank equals its position: slot 1 rank 1, slot 2
		// rank 2, slot 3 rank 3.
		Assert.Equal(new[] { 1, 2, 3 }, new[] { game.shop_daily_weapon1, game.shop_daily_weapon2, game.shop_daily_weapon3 }.Select(e => Item(e).rank));
		Assert.Equal("LOCKED", Label(Crates + "crate1/txtlockstate"));
		Assert.Equal("2 Hours", Label(Crates + "crate1/txtstate"));
		Assert.True(Find(Crates + "crate1/moneybutton").activeSelf);
		Assert.True(Find(Shop + "weaponbtn/weaponredpoint").activeSelf);

		Click(Shop + "weaponbtn");
		Engine.Run(1);
		Assert.False(Find(Shop + "panel01/content/crates").activeSelf);
		Assert.True(Find(Shop + "panel01/content/weapons").activeSelf);
		// Opening the weapon tab clears its red point.
		Assert.False(Find(Shop + "weaponbtn/weaponredpoint").activeSelf);
		// The escaped brackets match the label's tags literally around a two-digit hh:mm:ss
		// countdown.
		Assert.Matches(@"^NEW WEAPONS WILL APPEAR IN \[FF0000\]\d\d:\d\d:\d\d\[-\]$", Label(Shop + "txtweaponslabel"));
		// These are the prices of slots that have no buys today.
		Assert.Equal(new[] { "200", "500", "3000" }, new[] { 1, 2, 3 }.Select(i => Label(Weapons + "weapon" + i + "/txtmoney")));
	}

	[Fact]
	public void ADailyWeaponIsBoughtWithBucksUntilTheyRunShort()
	{
		if (Isolated()) return;
		// The day's rank-1 weapon is one the new player does not own yet.
		PlayerPrefs.SetString("shop_daily_weapon1", "shotgun_01");
		PlayerPrefs.SetString("shop_daily_weapon2", "sniper_01");
		PlayerPrefs.SetString("shop_daily_weapon3", "ray_01");
		// 200 + 231 is exactly the first two prices of slot one, so the second buy leaves 0 and
		// the third cannot be paid.
		Start(0, 200 + 231);
		Click("UIRoot/UI_main01/shopbtn");
		Click(Shop + "weaponbtn");
		Click(Weapons + "weapon1/moneybutton");
		// The first buy charges 200 from 431, and the label moves on to the next price, 231.
		Assert.Equal(231, GameContextModel.Instance.bucks);
		Assert.Equal("handgun_01,shotgun_01", GameContextModel.Instance.list_own_guns);
		Assert.Equal("handgun_01,shotgun_01", PlayerPrefs.GetString("list_own_guns"));
		Assert.Equal("231", Label(Weapons + "weapon1/txtmoney"));
		// An exact balance is accepted and leaves 0.
		Click(Weapons + "weapon1/moneybutton");
		Assert.Equal(0, GameContextModel.Instance.bucks);
		// weapons_day_buy_count holds one count per daily slot, comma separated.
		Assert.Equal("2,0,0", GameContextModel.Instance.weapons_day_buy_count);
		// Owned now, so the second buy adds a part.
		Assert.Equal("1,2", GameContextModel.Instance.list_own_guns_count);
		Assert.Equal("265", Label(Weapons + "weapon1/txtmoney"));

		Click(Weapons + "weapon1/moneybutton");
		// With 0 bucks the third buy opens the cash screen and leaves the day's count at 2.
		Assert.True(Showing("UI_cash01"));
		Assert.Equal("Bucks", Label("UIRoot/UI_cash01/txttitle"));
		Assert.Equal("2,0,0", GameContextModel.Instance.weapons_day_buy_count);
	}

	[Fact]
	public void AnEmptySlotBuysACrateWithGoldsAndOpensIt()
	{
		if (Isolated()) return;
		Start(70, 0);
		Click("UIRoot/UI_main01/shopbtn");
		Click(Crates + "crate2/moneybutton");
		// The click takes golds from 70 down to 10.
		Assert.Equal(10, GameContextModel.Instance.golds);
		Assert.True(Showing("UI_box01"));
		// A crate bought from an empty slot opens at once, so the storage counts stay at zero.
		Assert.Equal("0,0,0", GameContextModel.Instance.crates_storage_count);
	}

	[Fact]
	public void AStoredCrateUnlocksWithItsFinishTimeSavedAndTheRestCanBeSkippedForGolds()
	{
		if (Isolated()) return;
		Start(25, 0, "2,0,0");
		Click("UIRoot/UI_main01/shopbtn");
		Assert.Equal("x2", Label(Crates + "crate1/txtcratecount"));
		// Unlocking takes one crate out of storage ("2,0,0" becomes "1,0,0") and saves a finish
		// time two hours ahead; the 7190 to 7200 second window allows for the time the clicks
		// take.
		Click(Crates + "crate1/statebutton");
		var finish = DateTime.Parse(GameContextModel.Instance.crate_finish_time);
		Assert.InRange((finish - DateTime.Now).TotalSeconds, 7190, 7200);
		Assert.Equal("1,0,0", GameContextModel.Instance.crates_storage_count);
		Assert.True(GameContextModel.Instance.crate_is_unlocking);
		Assert.Equal("OPEN-NOW", Label(Crates + "crate1/txtstate"));
		// A few seconds after the unlock, the remaining time reads 01:59:5x.
		Assert.StartsWith("01:59:5", Label(Crates + "crate1/txttime"));

		Click(Crates + "crate1/moneybutton");
		// The skip costs the finish price (20); the box gives back what it drew.
		Assert.Equal(25 - 20 + BoxGolds(), GameContextModel.Instance.golds);
		Assert.True(Showing("UI_box01"));
		Assert.False(GameContextModel.Instance.crate_is_unlocking);
		// The skip also clears the saved finish time, so no unlock is left running.
		Assert.Equal("", GameContextModel.Instance.crate_finish_time);
	}

	[Fact]
	public void ACrateWhoseTimerEndsOnTheScreenOpensFree()
	{
		if (Isolated()) return;
		Start(0, 0);
		var game = GameContextModel.Instance;
		// The unlocking state is set straight on the model, with the finish two seconds ahead in
		// the round-trip "o" format.
		game.crates_is_unlocking = "true,false,false";
		game.crate_is_unlocking = true;
		var finish = DateTime.Now.AddSeconds(2);
		game.crate_finish_time = finish.ToString("o");
		Click("UIRoot/UI_main01/shopbtn");
		Assert.Equal("OPEN-NOW", Label(Crates + "crate1/txtstate"));
		// The crate clock is the device's own: wait until it has passed the finish time.
		System.Threading.Thread.Sleep(TimeSpan.FromMilliseconds(Math.Max(0, (finish - DateTime.Now).TotalMilliseconds) + 50));
		Engine.Run(1);
		Assert.Equal("UNLOCKED", Label(Crates + "crate1/txtlockstate"));
		// crates_is_open is written with bool casing, "True" and "False".
		Assert.Equal("True,False,False", game.crates_is_open);
		// A paid skip at price 0 charges nothing.
		Click(Crates + "crate1/statebutton");
		Assert.True(Showing("UI_box01"));
		// The player started with 0 golds, so the balance now equals what the box gave back.
		Assert.Equal(BoxGolds(), game.golds);
		Assert.Equal("False,False,False", game.crates_is_open);
	}

	[Fact]
	public void TheBoxCreditsItsDrawAndRevealsOneItemATapThenGoesBack()
	{
		if (Isolated()) return;
		Start(120, 0);
		Click("UIRoot/UI_main01/shopbtn");
		Click(Crates + "crate3/moneybutton");
		Engine.Run(8);
		var game = GameContextModel.Instance;
		Assert.Equal(1, game.st_box_opened);
		// Crate_03 draws two of bucks, ray_01 and gatling_01 without replacement; bucks show first.
		var guns = game.list_own_guns.Split(',').Skip(1).ToList();
		// Bucks above 0 mean one of the two draws was bucks, leaving one gun; otherwise both draws
		// were guns.
		Assert.Equal(game.bucks > 0 ? 1 : 2, guns.Count);
		Assert.Equal("1", Label("UIRoot/UI_box01/txtpointcount"));
		if (game.bucks > 0)
		{
			Assert.Equal("x" + game.bucks, Label("UIRoot/UI_box01/txtmoneycount"));
		}
		Click("UIRoot/UI_box01/_bg");
		Engine.Run(1);
		// The first tap reveals the gun drawn last.
		Assert.Equal(Item(guns.Last()).name, Label("UIRoot/UI_box01/txtname"));
		Assert.False(Find("UIRoot/UI_box01/redpoint").activeSelf);
		Click("UIRoot/UI_box01/_bg");
		Engine.Run(4);
		Assert.True(Showing("UI_shop01"));
		Assert.False(Showing("UI_box01"));
	}

	[Fact]
	public void ARankThreeWeaponAfterALowerOneShowsAllThreeStars()
	{
		if (Isolated()) return;
		// 180 golds pay for both crates, one after the other.
		Start(180, 0);
		Click("UIRoot/UI_main01/shopbtn");
		// Crate_02 draws a rank-2 weapon at least, Crate_03 a rank-3 one, shown last.
		Click(Crates + "crate2/moneybutton");
		Engine.Run(8);
		TapThroughBox();
		Click(Crates + "crate3/moneybutton");
		Engine.Run(8);
		Click("UIRoot/UI_box01/_bg");
		Engine.Run(1);
		// The shown name is looked up in the item info to get its rank.
		Assert.Equal(3, StaticDataManager.Instance.ItemInfo.Data.First(e => e.name == Label("UIRoot/UI_box01/txtname")).rank);
		Assert.All(new[] { "star01", "star02", "star03" }, e => Assert.True(Find("UIRoot/UI_box01").FindChild(e).activeSelf));
	}

	[Fact]
	public void TheLimitedOfferCountsDownSellsTheCrateLimitBoxAndLeavesTheMainMenu()
	{
		if (Isolated()) return;
		Start(100, 0);
		// StartMenu has already saved an offer finish time; the 47.9 to 48 hour window allows for
		// the time spent since then.
		var finish = DateTime.Parse(GameContextModel.Instance.limited_offer_finish_time);
		Assert.InRange((finish - DateTime.Now).TotalHours, 47.9, 48);
		Assert.True(Find("UIRoot/UI_main01/limited").activeSelf);
		Click("UIRoot/UI_main01/limited");
		Engine.Run(1);
		Assert.True(Showing("UI_limitedtimeoffer01"));
		// The \n in the label puts the countdown on its own line.
		Assert.Matches(@"^Time Limited: \n47:59:5\d$", Label("UIRoot/UI_limitedtimeoffer01/txttime"));
		Assert.Equal(Item("Crate_Limit").name, Label("UIRoot/UI_limitedtimeoffer01/txttitle"));

		Click("UIRoot/UI_limitedtimeoffer01/buy");
		// The 100 golds are taken; the box may give back up to 30.
		Assert.InRange(GameContextModel.Instance.golds, 0, 30);
		Assert.True(GameContextModel.Instance.limited_offer_is_finish);
		Assert.True(Showing("UI_box01"));
		// After the box animation, TapThroughBox closes the box; the menu's limited button stays
		// hidden once the offer is finished.
		Engine.Run(7);
		TapThroughBox();
		Assert.True(Showing("UI_main01"));
		Assert.False(Find("UIRoot/UI_main01/limited").activeSelf);
	}

	[Fact]
	public void CrateInfoShowsTheContentsOfTheSlotsCrate()
	{
		if (Isolated()) return;
		Start(0, 0);
		Click("UIRoot/UI_main01/shopbtn");
		Click(Crates + "crate2/infoicon");
		Assert.True(Showing("UI_shopinfo01"));
		// crate2_info is a comma list read by position: 0 is the bucks count, 1 the weapon count
		// and 5 the part-2 count, which the screen shows with an "X" prefix.
		var info = GameContextModel.crate2_info.Split(',');
		Assert.Equal(info[0], Label("UIRoot/UI_shopinfo01/txtbuckscount"));
		Assert.Equal(info[1], Label("UIRoot/UI_shopinfo01/txtweaponcount"));
		Assert.Equal("X" + info[5], Label("UIRoot/UI_shopinfo01/txtpart2count"));
		Click("UIRoot/UI_shopinfo01/close_button");
		Assert.True(Showing("UI_shop01"));
	}

	[Fact]
	public void ABoxThatGivesTheSameNewWeaponTwiceAddsBothParts()
	{
		if (Isolated()) return;
		Start(0, 0);
		// Crate_01 draws twice with replacement out of weights 5, 2, 3, 3: shotgun_01 is the last 3.
		int seed = Enumerable.Range(0, 1000).First(e => { var r = new System.Random(e); return r.NextDouble() >= 10 / 13.0 && r.NextDouble() >= 10 / 13.0; });
		UnityEngine.Random.InitState(seed);
		// The box window is dispatched straight with Crate_01, bypassing the shop's buttons and
		// prices.
		new UFAction("Action_ShowWindow").AddProp("currentShow", "UI_box01").AddProp("ShopItem", Item("Crate_01")).PriorityHigh().Dispatch();
		Engine.Run(0.5f);
		var game = GameContextModel.Instance;
		Assert.Equal("handgun_01,shotgun_01", game.list_own_guns);
		// After both draws the shotgun's part count must lie between 2 and 4.
		Assert.InRange(int.Parse(game.list_own_guns_count.Split(',')[1]), 2, 4);
		Assert.Equal(1, game.st_box_opened);
	}

	[Fact]
	public void ADailyWeaponAtMaxLevelShowsAFullBarAndOffersNoUpgrade()
	{
		if (Isolated()) return;
		PlayerPrefs.SetString("shop_daily_weapon1", "handgun_01");
		PlayerPrefs.SetString("shop_daily_weapon2", "sniper_01");
		PlayerPrefs.SetString("shop_daily_weapon3", "ray_01");
		// One level for the single owned gun, handgun_01, which is also the day's rank-1 weapon.
		PlayerPrefs.SetString("list_own_guns_level", "5");
		Start(0, 0);
		Click("UIRoot/UI_main01/shopbtn");
		Click(Shop + "weaponbtn");
		Assert.EndsWith("/MAX", Label(Weapons + "weapon1/txtweaponcount"));
		// At the maximum level the bar is full, the flashlight is off, and tapping the bar keeps
		// the shop showing instead of opening UI_weapon01.
		Assert.Equal(1f, Find(Weapons + "weapon1/progross").UISprite().fillAmount);
		Assert.False(Find(Weapons + "weapon1/flashlight").activeSelf);
		Click(Weapons + "weapon1/prograssbg");
		Assert.True(Showing("UI_shop01"));
		Assert.False(Showing("UI_weapon01"));
	}

	[Fact]
	public void TheDailyWeaponsRollAnewWhenTheirTimeIsUp()
	{
		if (Isolated()) return;
		// A change time already one second past makes the start roll the daily weapons again and
		// reset the day counts.
		PlayerPrefs.SetString("shop_weapon_change_time", DateTime.Now.AddSeconds(-1).ToString());
		PlayerPrefs.SetString("weapons_day_buy_count", "3,1,0");
		Start(0, 0);
		Engine.Run(1);
		Assert.Equal("0,0,0", GameContextModel.Instance.weapons_day_buy_count);
		Assert.Equal(3, Item(GameContextModel.Instance.shop_daily_weapon3).rank);
		// The new change time is saved as ShopWeaponClock's value, so the two are compared as
		// strings.
		Assert.Equal(ClientBuildData.ShopWeaponClock.GetShopWeaponChangeTime().ToString(), PlayerPrefs.GetString("shop_weapon_change_time"));
	}

	[Fact]
	public void TheDailyWeaponsStayWhileTheShopShowsSoEachIsChargedAtItsCountsPrice()
	{
		if (Isolated()) return;
		PlayerPrefs.SetString("weapons_day_buy_count", "3,1,0");
		// Three seconds ahead, so the change time passes while the weapon tab is open.
		var change = DateTime.Now.AddSeconds(3);
		PlayerPrefs.SetString("shop_weapon_change_time", change.ToString());
		Start(0, 1000);
		Click("UIRoot/UI_main01/shopbtn");
		Click(Shop + "weaponbtn");
		// The change time is the device's own clock: wait in the shop until it has passed.
		System.Threading.Thread.Sleep(TimeSpan.FromMilliseconds(Math.Max(0, (change - DateTime.Now).TotalMilliseconds) + 50));
		Engine.Run(1.5f);
		Click(Weapons + "weapon1/moneybutton");
		// The charge is the price of the slot's count before this buy: 200, 231, 265, 304.
		int count = int.Parse(GameContextModel.Instance.weapons_day_buy_count.Split(',')[0]);
		// For example, if the saved count 3 is kept, the buy makes it 4 and index 3 gives 304; if
		// the weapons had rolled anew, the count would be 1 and the charge 200.
		Assert.Equal(new[] { 200, 231, 265, 304 }[count - 1], 1000 - GameContextModel.Instance.bucks);
	}

	[Fact]
	public void TheShopBadgeCountsStoredCratesButNotWhileOneIsUnlocking()
	{
		if (Isolated()) return;
		PlayerPrefs.SetString("shop_daily_weapon1", "handgun_01");
		Start(0, 0, "0,0,0");
		var shop = UFStore<ShopStore>.Instance;
		// With no stored crates there is no badge.
		Assert.False(shop.IsShowRedPoint());
		GameContextModel.Instance.crates_storage_count = "0,2,0";
		Assert.True(shop.IsShowRedPoint());
		GameContextModel.Instance.crates_is_unlocking = "true,false,false";
		// A crate that is unlocking turns the badge off, even with crates stored.
		Assert.False(shop.IsShowRedPoint());
		GameContextModel.Instance.tut_main_is_finish = false;
		GameContextModel.Instance.crates_is_unlocking = "false,false,false";
		// With the main tutorial unfinished there is no badge, even with stored crates and none
		// unlocking.
		Assert.False(shop.IsShowRedPoint());
	}
}
