/*
 * Starts the menu from saved golds and bucks, then checks that only the main screen shows and that
 * it carries those balances and level 1. It also checks that the loading root is hidden and that
 * StartMenu wrote a setup time and a notification option of 1.
 */
using UnityEngine;
using Xunit;

public class StartTests : World
{
	[Fact]
	public void MenuOpensOnTheMainScreenWithTheSavedBalances()
	{
		if (Isolated()) return;
		PlayerPrefs.SetInt("golds", 120);
		PlayerPrefs.SetInt("bucks", 7);
		StartMenu();
		Assert.True(Showing("UI_main01"));
		Assert.Equal("120", Label("UIRoot/UI_main01/txtgolds"));
		Assert.Equal("7", Label("UIRoot/UI_main01/txtbucks"));
		Assert.Equal("Lv.1", Label("UIRoot/UI_main01/txtplayerlv"));
		foreach (var screen in new[] { "UI_mission01", "UI_cash01", "UI_daliy01", "UI_exit1", "UI_exit2", "UI_setting01",
			"UI_skill01", "UI_weapon01", "UI_achiev01", "UI_shop01", "UI_shopinfo01", "UI_box01", "UI_resetskill01",
			"UI_limitedtimeoffer01", "UI_weaponinfo", "UI_credit", "UI_shopupgrade", "UI_info" })
		{
			// The screen name is passed as the message, so a failure names the screen that showed.
			Assert.False(Showing(screen), screen);
		}
		Assert.False(Find("UIRootLoading/UI_loading01").activeSelf);
		Assert.False(string.IsNullOrEmpty(PlayerPrefs.GetString("game_setup_time")));
		Assert.Equal(1, PlayerPrefs.GetInt("notification_option", 0));
	}
}
