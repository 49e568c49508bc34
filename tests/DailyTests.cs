/*
 * Checks the daily bonus streak and the achievements list through saved PlayerPrefs and clicks on
 * the menu panels. Each test first writes the saved state it needs, either directly or through
 * Streak. It then starts the menu with StartMenu or Start and asserts on the saved keys, on
 * DailyBonusStore.CanGet and on which panels show. In the saved day list, as the assertions bear
 * out, 2 marks a claimed day, 1 the day that can be claimed and 0 a day not yet reached. The
 * achievement tests read expected names and rewards from StaticDataManager, so they follow its
 * data.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The daily bonus streak, its panel and auto-popup, and the achievements list.</summary>
public class DailyTests : World
{
	const string Main = "UIRoot/UI_main01/";
	const string Daily = "UIRoot/UI_daliy01/";
	const string List = "UIRoot/UI_achiev01/ListView/";

	/// <summary>
	/// Gives midnight of today minus days, formatted by DateTime.ToString in the current culture.
	/// The saved check time is compared as this same string, so DaysAgo(0) is what a check made
	/// today leaves behind.
	/// </summary>
	static string DaysAgo(int days)
	{
		return DateTime.Today.AddDays(-days).ToString();
	}

	/// <summary>A saved streak, checked last `days` calendar days ago; the tutorial is done.</summary>
	static void Streak(string state, int continuous, int days)
	{
		PlayerPrefs.SetInt("tut_all_is_finish", 1);
		PlayerPrefs.SetString("daily_days", state);
		PlayerPrefs.SetInt("daily_continuous", continuous);
		PlayerPrefs.SetString("daily_prev_check_time", DaysAgo(days));
	}

	/// <summary>The start, then long enough for the first screen and the navigation cooldown.</summary>
	static void Start()
	{
		StartMenu();
		Engine.Run(0.5f);
	}

	[Fact]
	public void FirstStartMakesDayOneClaimable()
	{
		if (Isolated()) return;
		StartMenu();
		Assert.Equal("1,0,0,0,0,0,0", PlayerPrefs.GetString("daily_days"));
		Assert.Equal(1, PlayerPrefs.GetInt("daily_continuous"));
		Assert.Equal(DaysAgo(0), PlayerPrefs.GetString("daily_prev_check_time"));
		Assert.True(DailyBonusStore.CanGet());
	}

	[Fact]
	public void NextDayExtendsTheStreakSameDayKeepsItAndDayEightStartsOver()
	{
		if (Isolated()) return;
		// Six claimed days checked yesterday: the start opens day seven, raising the count from 6
		// to 7 and setting st_continuously_7.
		Streak("2,2,2,2,2,2,0", 6, 1);
		Start();
		Assert.Equal("2,2,2,2,2,2,1", PlayerPrefs.GetString("daily_days"));
		Assert.Equal(7, PlayerPrefs.GetInt("daily_continuous"));
		Assert.Equal(1, PlayerPrefs.GetInt("st_continuously_7"));

		// The server time comes again after each mission: the same day changes nothing.
		AndroidJavaManager.GetServerTime();
		Assert.Equal("2,2,2,2,2,2,1", PlayerPrefs.GetString("daily_days"));
		Assert.Equal(7, PlayerPrefs.GetInt("daily_continuous"));

		// Moving the check time back to yesterday makes the next GetServerTime a new day. After
		// day seven the list starts over at one claimable day, the count returns to 1 and
		// st_continuously_7 is cleared.
		PlayerPrefs.SetString("daily_prev_check_time", DaysAgo(1));
		AndroidJavaManager.GetServerTime();
		Assert.Equal("1,0,0,0,0,0,0", PlayerPrefs.GetString("daily_days"));
		Assert.Equal(1, PlayerPrefs.GetInt("daily_continuous"));
		Assert.Equal(0, PlayerPrefs.GetInt("st_continuously_7"));
		Assert.Equal(DaysAgo(0), PlayerPrefs.GetString("daily_prev_check_time"));
	}

	[Fact]
	public void AGapOfMoreThanADayRestartsTheStreak()
	{
		if (Isolated()) return;
		// Last checked two days ago, so the three-day streak is lost rather than extended.
		Streak("2,2,1,0,0,0,0", 3, 2);
		Start();
		Assert.Equal("1,0,0,0,0,0,0", PlayerPrefs.GetString("daily_days"));
		Assert.Equal(1, PlayerPrefs.GetInt("daily_continuous"));
	}

	[Fact]
	public void BackFromTheShopTheDailyPanelOpensOnceWhileADayIsClaimable()
	{
		if (Isolated()) return;
		// One claimed day checked yesterday, so the start makes day two claimable; that is the day
		// the claim below takes.
		Streak("2,0,0,0,0,0,0", 1, 1);
		Start();
		Click(Main + "shopbtn");
		Click("UIRoot/UI_shop01/back_button");
		Assert.True(Showing("UI_daliy01"));
		Click(Daily + "close_button");
		// The offer countdown redraws the main menu every second; the panel stays closed.
		Engine.Run(2.5f);
		Assert.True(Showing("UI_main01"));
		Assert.False(Showing("UI_daliy01"));

		// With the day claimed, the shop visit no longer raises it.
		Click(Main + "daily");
		Click(Daily + "day02/claim");
		Click(Main + "shopbtn");
		Click("UIRoot/UI_shop01/back_button");
		Assert.True(Showing("UI_main01"));
		Assert.False(Showing("UI_daliy01"));
	}

	[Fact]
	public void ClaimingACurrencyDayCreditsItPlaysTheRewardAndReturnsToMain()
	{
		if (Isolated()) return;
		PlayerPrefs.SetInt("tut_all_is_finish", 1);
		Start();
		// Day one's reward row; the expected labels and gold total are read from it, so they hold
		// for any count in the data.
		var day1 = StaticDataManager.Instance.DailyRewardInfo.Data[0];
		Assert.Equal("golds_01", day1.reward_id);
		Click(Main + "daily");
		Assert.Equal("X " + day1.reward_count, Label(Daily + "day01/txtcount"));
		Assert.True(Find(Daily + "day01/claim").activeSelf);
		Assert.False(Find(Daily + "day02/claim").activeSelf);

		Click(Daily + "day01/claim");
		Assert.Equal("+" + day1.reward_count, Label("UIRoot/MoneyIconBox/txtcount"));
		Assert.True(Showing("UI_main01"));
		Assert.False(Showing("UI_daliy01"));
		Assert.Equal("2,0,0,0,0,0,0", PlayerPrefs.GetString("daily_days"));
		Assert.Equal(day1.reward_count, PlayerPrefs.GetInt("golds"));
		Assert.Equal(day1.reward_count.ToString(), Label(Main + "txtgolds"));
		Engine.Run(1);
		Assert.DoesNotContain(Find("UIRoot").transform.Cast<Transform>(), e => e.name == "MoneyIconBox");

		Click(Main + "daily");
		Assert.True(Find(Daily + "day01/completed").activeSelf);
		Assert.False(Find(Daily + "day01/claim").activeSelf);
	}

	[Fact]
	public void ClaimingTheCrateDayOpensTheBoxAndRecordsTheClaim()
	{
		if (Isolated()) return;
		Streak("2,2,2,2,2,2,0", 6, 1);
		Start();
		Click(Main + "daily");
		// Day seven's claim opens UI_box01 instead of crediting at once; the eight seconds let the
		// box run before the list and st_box_opened are checked.
		Click(Daily + "day07/claim");
		Assert.True(Showing("UI_box01"));
		Engine.Run(8);
		Assert.Equal("2,2,2,2,2,2,2", PlayerPrefs.GetString("daily_days"));
		Assert.Equal(1, PlayerPrefs.GetInt("st_box_opened"));
	}

	[Fact]
	public void TheListShowsOneRowPerGroupClaimableFirstAndTheRedDot()
	{
		if (Isolated()) return;
		PlayerPrefs.SetInt("tut_all_is_finish", 1);
		// Two owned weapons and seven kills make one achievement claimable, which lights
		// achredpoint, and leave another at 7 of 10.
		PlayerPrefs.SetInt("st_weapon_owned", 2);
		PlayerPrefs.SetInt("st_enemy_killed_total", 7);
		Start();
		Assert.True(Find(Main + "achredpoint").activeSelf);
		Click(Main + "achievement");
		Assert.True(Showing("UI_achiev01"));

		var data = StaticDataManager.Instance.Achievement.Data;
		// Rows are numbered from 1, one per distinct group_id, so row groups has a name and row
		// groups + 1 is blank; with five groups, row 5 is filled and row 6 empty.
		var groups = data.Select(e => e.group_id).Distinct().Count();
		Assert.NotEqual("", Label(List + groups + "/txtname"));
		Assert.Equal("", Label(List + (groups + 1) + "/txtname"));

		// Row 1 is the reachable step, whatever its place in the data; its group has three steps.
		Assert.Equal("Collector I", Label(List + "1/txtname"));
		Assert.True(Find(List + "1/claim").activeSelf);
		Assert.Equal("2/2", Label(List + "1/txtstatuscount"));
		Assert.Equal(new[] { false, true, true, true, false }, new[] { "star01", "star02", "star03", "star04", "star05" }.Select(e => Find(List + "1/" + e).activeSelf));
		Assert.Equal("star03", Find(List + "1/star02").UISprite().spriteName);
		Assert.Equal("star04", Find(List + "1/star03").UISprite().spriteName);
		// The rest follow in data order, in progress, with their counters.
		Assert.Equal("Hunter I", Label(List + "2/txtname"));
		Assert.Equal("7/10", Label(List + "2/txtstatuscount"));
		// The bar fills by count over goal: 7 / 10 gives 0.7, compared to three decimal places.
		Assert.Equal(0.7f, Find(List + "2/statusbar").UISprite().fillAmount, 3);
		Assert.False(Find(List + "2/claim").activeSelf);
	}

	[Fact]
	public void ClaimingAnAchievementSavesItCreditsItAndRedrawsTheList()
	{
		if (Isolated()) return;
		PlayerPrefs.SetInt("tut_all_is_finish", 1);
		// One opened box makes ach_box_1 claimable, so it sorts into row 1.
		PlayerPrefs.SetInt("st_box_opened", 1);
		Start();
		var ach = StaticDataManager.Instance.Achievement.Data.First(e => e.id == "ach_box_1");
		Assert.Equal("bucks_01", ach.reward_id);
		Click(Main + "achievement");
		Assert.Equal(ach.name, Label(List + "1/txtname"));
		Click(List + "1/claim");
		// list_ach_completes holds the claimed ids joined by commas.
		Assert.Contains("ach_box_1", PlayerPrefs.GetString("list_ach_completes").Split(','));
		Assert.Equal(ach.reward_count, PlayerPrefs.GetInt("bucks"));
		// Nothing is claimable now: the first row is in progress and the box group shows its next step.
		Assert.False(Find(List + "1/claim").activeSelf);
		// The box group's next step is searched across rows 1 to 16, since its row no longer has
		// to be first.
		Assert.Contains(Enumerable.Range(1, 16), i => Label(List + i + "/txtname") == "Opener II");
		Assert.DoesNotContain(Enumerable.Range(1, 16), i => Label(List + i + "/txtname") == ach.name);

		Click("UIRoot/UI_achiev01/close_button");
		// With no claim left, the red dot is off once the panel closes.
		Assert.False(Find(Main + "achredpoint").activeSelf);
		Assert.Equal(ach.reward_count.ToString(), Label(Main + "txtbucks"));
	}
}
