/*
 * Drives the weapon, support, shop and skill screens the way a player would, then checks labels,
 * saved PlayerPrefs strings and GameContextModel fields. Each test first calls Isolated(), so its
 * body runs again in a fresh load context with fresh game statics. Inside that context, Player()
 * and any extra prefs are written before Open() starts the program, so the started game reads that
 * state. Cells, Find, Label and Click all work by GameObject hierarchy path, and Click advances
 * the engine by half a second so each tap's effects land before the next assert.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class WeaponTests : World
{
	/// <summary>
	/// Path prefix of the weapon screen under UIRoot; every weapon-screen path below is built on
	/// it.
	/// </summary>
	const string W = "UIRoot/UI_weapon01/";

	/// <summary>
	/// A player past the tutorial with five guns: the sniper (index 3) is new, the pistol and the
	/// level-2 shotgun are equipped.
	/// </summary>
	static void Player(int bucks = 500)
	{
		PlayerPrefs.SetInt("tut_all_is_finish", 1);
		PlayerPrefs.SetInt("bucks", bucks);
		PlayerPrefs.SetInt("golds", 100);
		// The three gun lists run in parallel by index: ID, level, then parts count, so index 3 is
		// the sniper with level 1 and 5 parts.
		PlayerPrefs.SetString("list_own_guns", "handgun_01,shotgun_01,machinegun_01,sniper_01,ray_01");
		PlayerPrefs.SetString("list_own_guns_level", "1,2,1,1,1");
		PlayerPrefs.SetString("list_own_guns_count", "2,1,0,5,0");
		// Holds indexes into list_own_guns, not IDs; selecting the gun empties it.
		PlayerPrefs.SetString("list_new_guns", "3");
		// Only slot 2 is set; the drag test still finds handgun_01 in slot 1.
		PlayerPrefs.SetString("hero_gun2_ID", "shotgun_01");
	}

	/// <summary>Starts the program and opens a screen from its 3-D menu prop.</summary>
	static void Open(string prop = "Touch_Gun")
	{
		StartMenu();
		// Lets the menu settle before its prop is tapped.
		Engine.Run(0.2f);
		Click("CombinedMenu/" + prop);
	}

	static string[] Cells(string list)
	{
		// A page has four cells (0 to 3); inactive cells are skipped, so the last support page
		// yields just "Mine".
		return Enumerable.Range(0, 4).Where(i => Find(W + list + "/" + i).activeSelf).Select(i => Label(W + list + "/" + i + "/txtname")).ToArray();
	}

	[Fact]
	public void WeaponScreenListsNewThenEquippedThenTheRestAndPages()
	{
		if (Isolated()) return;
		Player();
		Open();
		Assert.True(Showing("UI_weapon01"));
		// The new sniper comes first, then the equipped pistol and shotgun, then the rest; the
		// fifth gun spills to page 2, hence "1/2".
		Assert.Equal(new[] { "Sniper Rifle", "Pistol", "Shotgun", "Ray Gun" }, Cells("gunlist/weaponListView"));
		Assert.Equal("1/2", Label(W + "txtpage"));
		Assert.Equal(10 + 35, GameContextModel.Instance.total_power);
		Click(W + "rightmove");
		Click(W + "rightmove");
		Assert.Equal("2/2", Label(W + "txtpage"));
		Assert.Equal("Assault Rifle", Label(W + "gunlist/weaponListView/0/txtname"));
		Click(W + "leftmove");
		// Back on page 1, the cells that were empty on page 2 show their levels again.
		Assert.Equal(new[] { "Lv.1", "Lv.1", "Lv.2", "Lv.1" }, Enumerable.Range(0, 4).Select(i => W + "gunlist/weaponListView/" + i + "/txtlv").Where(e => Find(e).activeSelf).Select(Label));
		// The support list is reached by tapping its title bar.
		Click(W + "gunlist/supportlisttitlebg");
		Assert.Equal(new[] { "Medkit", "Sentry Gun", "Fire Trap", "Bear Trap" }, Cells("gunlist/supportListView"));
		Click(W + "rightmoveicon");
		Assert.Equal(new[] { "Mine" }, Cells("gunlist/supportListView"));
		Click(W + "leftmoveicon");
		Assert.Equal(4, Cells("gunlist/supportListView").Length);
		Assert.Equal("Select An Support To Begin", Label(W + "showtip/txttip"));
	}

	[Fact]
	public void SelectingAWeaponShowsItsUpgradeAndClearsItsNewMark()
	{
		if (Isolated()) return;
		Player();
		Open();
		// Cell 0 is the new sniper.
		Click(W + "gunlist/weaponListView/0");
		Assert.Equal("LV.1", Label(W + "txtgunlv"));
		// The sniper costs 300 bucks and shows its 5 parts against the 3 it needs.
		Assert.Equal("300", Label(W + "txtupgrademoney"));
		Assert.Equal("5/3", Label(W + "txtupgradeprogresscount"));
		Assert.Equal("60[00cc00]+10[-]", Label(W + "txt_damage"));
		Assert.Equal("", PlayerPrefs.GetString("list_new_guns"));
	}

	[Fact]
	public void DraggingEquipsGunsAndSupportsOnlyWhenDroppedOnABox()
	{
		if (Isolated()) return;
		Player();
		Open();
		// Dropping on the page label, which is not a box, leaves both slots as they were.
		Engine.Drag(Find(W + "gunlist/weaponListView/3"), Find(W + "txtpage"));
		Engine.Run(0.5f);
		Assert.Equal("shotgun_01", PlayerPrefs.GetString("hero_gun2_ID"));
		Assert.Equal("handgun_01", GameContextModel.Instance.hero_gun1_ID);
		// Cell 3 on page 1 is the Ray Gun; dropped on box 2, it replaces the shotgun.
		Engine.Drag(Find(W + "gunlist/weaponListView/3"), Find(W + "showman/gunbox02"));
		Engine.Run(0.5f);
		Assert.Equal("ray_01", PlayerPrefs.GetString("hero_gun2_ID"));
		Assert.Equal("Ray Gun", Label(W + "txtgunname02"));
		Click(W + "gunlist/supportlisttitlebg");
		// Support cell 2 is the Fire Trap, stored as support_03; slot 1 keeps support_01.
		Engine.Drag(Find(W + "gunlist/supportListView/2"), Find(W + "showman/supportbox02"));
		Engine.Run(0.5f);
		Assert.Equal("support_03", PlayerPrefs.GetString("hero_support2_ID"));
		Assert.Equal("support_01", GameContextModel.Instance.hero_support1_ID);
	}

	[Fact]
	public void UpgradeSpendsPartsAndBucks()
	{
		if (Isolated()) return;
		Player();
		Open();
		Click(W + "gunlist/weaponListView/0");
		// Sniper upgrade traced: level 1 to 2, parts 5 - 3 = 2, bucks 500 - 300 = 200, all at
		// index 3 of the lists.
		Click(W + "upgrade");
		Assert.Equal("LV.2", Label(W + "txtgunlv"));
		Assert.Equal(200, GameContextModel.Instance.bucks);
		Assert.Equal("1,2,1,2,1", PlayerPrefs.GetString("list_own_guns_level"));
		Assert.Equal("2,1,0,2,0", PlayerPrefs.GetString("list_own_guns_count"));
		Assert.Equal(1, GameContextModel.Instance.st_weapon_upgrade);
		Click(W + "gunlist/weaponListView/3");
		// The Ray Gun has 0 parts, so the upgrade opens the upgrade shop instead of spending.
		Click(W + "upgrade");
		Assert.True(Showing("UI_shopupgrade"));
		Engine.Run(0.2f);
		Click("UIRoot/UI_shopupgrade/close_button");
		Assert.True(Showing("UI_weapon01"));
		Assert.False(Showing("UI_shopupgrade"));
	}

	[Fact]
	public void UpgradeWithoutTheBucksOpensTheTopUpAndTakesNothing()
	{
		if (Isolated()) return;
		// 50 bucks is below the 300 cost, so the top-up opens and nothing is charged.
		Player(50);
		Open();
		Click(W + "gunlist/weaponListView/0");
		Click(W + "upgrade");
		Assert.True(Showing("UI_cash01"));
		Assert.Equal(50, GameContextModel.Instance.bucks);
		Assert.Equal("1,2,1,1,1", PlayerPrefs.GetString("list_own_guns_level"));
	}

	[Fact]
	public void EmptyCellOpensTheShop()
	{
		if (Isolated()) return;
		Player();
		Open();
		Click(W + "rightmove");
		// After one right move, cell 1 holds no gun.
		Click(W + "gunlist/weaponListView/1");
		Assert.True(Showing("UI_shop01"));
	}

	[Fact]
	public void SupportsAreBoughtOneOrTenAtATime()
	{
		if (Isolated()) return;
		Player();
		Open();
		Click(W + "gunlist/supportlisttitlebg");
		Click(W + "gunlist/supportListView/0");
		// Medkit: 5 golds for one, 40 for ten.
		Assert.Equal("5", Label(W + "showsupport/txtmoney"));
		Assert.Equal("40", Label(W + "showsupport/txtmoney2"));
		Click(W + "showsupport/buysupport");
		Click(W + "showsupport/buysupport2");
		// Both buys traced: golds 100 - 5 - 40 = 55; the medkit count of 14 implies it started at
		// 3, plus 1 and 10.
		Assert.Equal(100 - 5 - 40, GameContextModel.Instance.golds);
		Assert.Equal("14,3,1,1,3", PlayerPrefs.GetString("list_own_supports_num"));
		Assert.Equal("x14", Label(W + "txtsupportcount01"));
		Click(W + "gunlist/supportListView/3");
		// The Bear Trap ten-pack opens the top-up instead, and bucks stay at the starting 500.
		Click(W + "showsupport/buysupport2");
		Assert.True(Showing("UI_cash01"));
		Assert.Equal(500, GameContextModel.Instance.bucks);
	}

	[Fact]
	public void WeaponInfoShowsEachStatOfTheShopWeapon()
	{
		if (Isolated()) return;
		Player();
		// The pistol's magazine (12) and crit (5) differ, so each label is told apart.
		PlayerPrefs.SetString("shop_daily_weapon1", "handgun_01");
		PlayerPrefs.SetString("shop_daily_weapon2", "sniper_01");
		PlayerPrefs.SetString("shop_daily_weapon3", "ray_01");
		Open();
		Click(W + "shopbtn");
		Click("UIRoot/UI_shop01/weaponbtn");
		Click("UIRoot/UI_shop01/panel01/content/weapons/weapon1/infoicon");
		Assert.True(Showing("UI_weaponinfo"));
		// Finds the shown item by its name, then its weapon row, and compares each stat list at
		// the weapon's level; levels are 1-based, so level 1 reads element 0.
		var item = StaticDataManager.Instance.ItemInfo.Data.First(e => e.name == Label("UIRoot/UI_weaponinfo/txtname"));
		var weapon = StaticDataManager.Instance.Weapon.Data.First(e => e.ID == item.Weapon_ID);
		int level = InfoModelHelper.GetWeaponLevel(item);
		Assert.Equal(weapon.cart_list.Split(',')[level - 1], Label("UIRoot/UI_weaponinfo/txt_cart"));
		Assert.Equal(weapon.cri_list.Split(',')[level - 1], Label("UIRoot/UI_weaponinfo/txt_crit"));
		Assert.Equal(weapon.dmg_list.Split(',')[level - 1], Label("UIRoot/UI_weaponinfo/txt_damage"));
	}

	[Fact]
	public void SkillPointsAreSpentAndResetForBucks()
	{
		if (Isolated()) return;
		Player();
		PlayerPrefs.SetInt("player_level", 4);
		// Level 4 gives 4 points and 2 + 0 + 1 + 0 = 3 are spent, so 1 remains; after the reset
		// all 4 come back.
		PlayerPrefs.SetString("list_skill_points", "2,0,1,0");
		Open("Touch_Skill");
		Assert.Equal("1", Label("UIRoot/UI_skill01/txtpointsremaining"));
		Click("UIRoot/UI_skill01/atk01");
		Assert.Equal(1f, Find("UIRoot/UI_skill01/atk01/selected01").UISprite().alpha);
		// mon01 is locked while rel01 is open at this state.
		Assert.True(Find("UIRoot/UI_skill01/mon01/lock01").activeSelf);
		Assert.False(Find("UIRoot/UI_skill01/rel01/lock01").activeSelf);
		Click("UIRoot/UI_skill01/addskillpoint");
		Assert.Equal("1/5", Label("UIRoot/UI_skill01/atk01/txtpoint01"));
		Assert.Equal("0", Label("UIRoot/UI_skill01/txtpointsremaining"));
		Assert.Equal(0.1f, GameContextModel.Instance.skill_weapon_dmg_increase, 4);
		// The reset costs 100 bucks here (500 to 400) and zeroes the skill bonuses.
		Click("UIRoot/UI_skill01/reset");
		Click("UIRoot/UI_resetskill01/reset");
		Assert.Equal("4", Label("UIRoot/UI_skill01/txtpointsremaining"));
		Assert.Equal("0/5", Label("UIRoot/UI_skill01/def01/txtpoint01"));
		Assert.Equal(400, GameContextModel.Instance.bucks);
		Assert.Equal(0f, GameContextModel.Instance.skill_item_dmg_increase);
	}

	[Fact]
	public void SkillResetWithoutTheBucksOpensTheTopUpAndKeepsThePoints()
	{
		if (Isolated()) return;
		// 50 bucks cannot pay the reset, so the top-up opens and the saved points are untouched.
		Player(50);
		PlayerPrefs.SetInt("player_level", 4);
		PlayerPrefs.SetString("list_skill_points", "2,0,1,0");
		Open("Touch_Skill");
		Click("UIRoot/UI_skill01/reset");
		Click("UIRoot/UI_resetskill01/reset");
		Assert.True(Showing("UI_cash01"));
		Assert.Equal("2,0,1,0", PlayerPrefs.GetString("list_skill_points"));
		Assert.Equal(50, GameContextModel.Instance.bucks);
	}

	[Fact]
	public void StatsAndCostsAreReadAtTheWeaponsOwnLevelAndMaxHasNoPrice()
	{
		if (Isolated()) return;
		Player();
		PlayerPrefs.SetString("list_own_guns", "handgun_01,shotgun_01");
		// The pistol sits at level 5, which the screen treats as max; the shotgun is at level 2.
		PlayerPrefs.SetString("list_own_guns_level", "5,2");
		PlayerPrefs.SetString("list_own_guns_count", "9,1");
		PlayerPrefs.SetString("list_new_guns", "");
		Open();
		// Tapping an equipped box selects that gun; the shotgun's stats come from level 2: damage
		// 35, crit 6%, 300 bucks and 1 of 4 parts.
		Click(W + "showman/gunbox02");
		Assert.Equal("35", Label(W + "txt_damage"));
		Assert.Equal("6%", Label(W + "txt_crit"));
		Assert.Equal("300", Label(W + "txtupgrademoney"));
		Assert.Equal("1/4", Label(W + "txtupgradeprogresscount"));
		Click(W + "showman/gunbox01");
		Assert.Equal("22", Label(W + "txt_damage"));
		Assert.Equal("MAX", Label(W + "txtupgrademoney"));
		Assert.Equal("9/MAX", Label(W + "txtupgradeprogresscount"));
		// At max the upgrade button's collider is off, so the tap below changes neither bucks nor
		// levels.
		Assert.False(Find(W + "upgrade").collider.enabled);
		Click(W + "upgrade");
		Assert.Equal(500, GameContextModel.Instance.bucks);
		Assert.Equal("5,2", PlayerPrefs.GetString("list_own_guns_level"));
	}
}
