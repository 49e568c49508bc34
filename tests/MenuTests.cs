/*
 * Drives the menu screens through clicks, keys and dispatched UFActions. It asserts which screens
 * show, their fade and depth, Time.timeScale, saved settings and what AndroidJavaManager writes to
 * the console. Tap and Toggle pair a click with enough run time for its effect, and Logged
 * captures console output around one action. The last two tests build their own UIRouter and
 * Recorder chain instead of starting the menu, to check the router's history and loading alone.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests : World
{
	const string Main = "UIRoot/UI_main01/";

	/// <summary>A tap, then long enough for the screen's drawing, its fade and the navigation cooldown to end.</summary>
	static void Tap(string path)
	{
		Click(path);
		Engine.Run(0.3f);
	}

	/// <summary>A tap on a button that changes no screen.</summary>
	static void Toggle(string path)
	{
		Engine.Click(Find(path));
		Engine.Run(0.1f);
	}

	/// <summary>What the platform stand-in logs while the action runs.</summary>
	static string Logged(Action action)
	{
		// The finally restores the console even if the action throws, so later output does not go
		// into the writer.
		var log = new StringWriter();
		var stdout = Console.Out;
		Console.SetOut(log);
		try { action(); } finally { Console.SetOut(stdout); }
		return log.ToString();
	}

	[Fact]
	public void DialogsStackAndPauseWindowsReplaceAndResumeBackReturns()
	{
		if (Isolated()) return;
		StartMenu();
		Assert.Equal(1f, Time.timeScale);

		Engine.Click(Find(Main + "setting_button"));
		Engine.Run(0.1f);
		// Read at 0.1 s, partway through the fade, so alpha must be strictly between 0 and 1; by
		// 0.7 s it is 1.
		var fading = Find("UIRoot/UI_setting01").UIPanel().alpha;
		Assert.True(fading > 0 && fading < 1, "fade " + fading);
		Engine.Run(0.6f);
		Assert.Equal(1f, Find("UIRoot/UI_setting01").UIPanel().alpha);
		Assert.Equal(500, Find("UIRoot/UI_setting01").UIPanel().depth);
		Assert.True(Showing("UI_main01") && Showing("UI_setting01"));
		// An open dialog pauses the game with timeScale 0; it is 1 again only after the last
		// dialog closes, as the steps below check.
		Assert.Equal(0f, Time.timeScale);

		Tap("UIRoot/UI_setting01/credit");
		Assert.True(Showing("UI_setting01") && Showing("UI_credit"));
		Tap("UIRoot/UI_credit/close_button");
		Assert.False(Showing("UI_credit"));
		Assert.True(Showing("UI_setting01"));
		Assert.Equal(0f, Time.timeScale);

		Tap("UIRoot/UI_setting01/close_button");
		Assert.True(Showing("UI_main01"));
		Assert.False(Showing("UI_setting01"));
		Assert.Equal(1f, Time.timeScale);

		// A second tap in the same moment is dropped by the cooldown.
		Engine.Click(Find(Main + "addgolds"));
		Engine.Click(Find(Main + "setting_button"));
		Engine.Run(0.8f);
		Assert.True(Showing("UI_cash01"));
		Assert.False(Showing("UI_setting01"));
	}

	[Fact]
	public void MainMenuShowsTheOfferCountdownAndEachButtonOpensItsScreen()
	{
		if (Isolated()) return;
		StartMenu();
		// The countdown reads hours from 40 to 49 with two-digit minutes and seconds.
		Assert.Matches(@"^4\d:\d\d:\d\d$", Label(Main + "limited/txtlimited"));
		Assert.True(Find(Main + "limited").activeSelf);
		Assert.False(Find(Main + "lowpart").activeSelf);

		foreach (var (button, screen) in new[] {
			("setting_button", "UI_setting01"), ("achievement", "UI_achiev01"), ("daily", "UI_daliy01"),
			("addgolds", "UI_cash01"), ("limited", "UI_limitedtimeoffer01"), ("missionbtn", "UI_mission01"),
			("shopbtn", "UI_shop01") })
		{
			Click(Main + button);
			Engine.Run(0.5f);
			Assert.True(Showing(screen), button);
			// Each screen is closed by showing the main window again; NotFilter keeps this from
			// being dropped by the cooldown of the click just before.
			new UFAction("Action_ShowWindow").AddProp("currentShow", "UI_main01").NotFilter().Dispatch();
			Engine.Run(0.2f);
			Assert.False(Showing(screen), screen);
		}
		// moregamebtn opens no screen; its effect shows only as the AndroidJavaManager call
		// written to the console.
		Assert.Contains("AndroidJavaManager.MoreGames", Logged(() => Click(Main + "moregamebtn")));
	}

	[Fact]
	public void LowQualityShowsTheLowPartAndHidesTheHeavyButtons()
	{
		if (Isolated()) return;
		// The "low" argument makes the start load Menu_Low instead of Menu.
		StartMenu("low");
		Assert.Equal("Menu_Low", Application.loadedLevelName);
		Assert.Equal(new[] { "UI_main01" }, Find("UIRoot").transform.Cast<Transform>().Where(e => e.gameObject.activeSelf).Select(e => e.name));
		Assert.True(Find(Main + "lowpart").activeSelf);
		foreach (var button in new[] { "achievement", "daily", "limited", "setting_button", "shopbtn" })
		{
			Assert.False(Find(Main + button).activeSelf, button);
		}
		Tap(Main + "missionbtn");
		Assert.True(Showing("UI_mission01"));
	}

	[Fact]
	public void SettingsTogglesAreSavedAndReadBackAfterARestart()
	{
		if (Isolated()) return;
		StartMenu();
		Tap(Main + "setting_button");
		Assert.Equal("onjmp", Find("UIRoot/UI_setting01/musicoption").UISprite().spriteName);
		// Each toggle flips its sprite between onjmp and offjmp. Music is flipped twice, so the
		// restart checks both an on and an off value.
		Toggle("UIRoot/UI_setting01/musicoption");
		Toggle("UIRoot/UI_setting01/soundoption");
		Toggle("UIRoot/UI_setting01/notificationoption");
		foreach (var option in new[] { "musicoption", "soundoption", "notificationoption" })
		{
			Assert.Equal("offjmp", Find("UIRoot/UI_setting01/" + option).UISprite().spriteName);
		}
		Toggle("UIRoot/UI_setting01/musicoption");
		Assert.Equal("onjmp", Find("UIRoot/UI_setting01/musicoption").UISprite().spriteName);
		// Turning music back on must restart the menu music, found as a playing AudioSource with
		// the m_startmenu clip.
		Assert.Contains(SoundManager.Instance.gameObject.GetComponents<AudioSource>(), e => e.clip == SoundManager.Instance.m_startmenu && e.isPlaying);

		// Saving before Engine.Reset keeps the prefs across the restart, so the model reads them
		// back.
		PlayerPrefs.Save();
		Engine.Reset();
		Assert.True(GameContextModel.Instance.music_option);
		Assert.False(GameContextModel.Instance.sound_option);
		Assert.False(GameContextModel.Instance.notification_option);
		// The default of 1 makes this fail if the key was never written, so a stored 0 is proven.
		Assert.Equal(0, PlayerPrefs.GetInt("notification_option", 1));
	}

	[Fact]
	public void InfoShowsItsTextAndClosesBackToTheShop()
	{
		if (Isolated()) return;
		StartMenu();
		Tap(Main + "shopbtn");
		Tap("UIRoot/UI_shop01/weaponinfoicon");
		Assert.True(Showing("UI_info"));
		Assert.Equal(GameContextModel.txt_gunshop_info, Label("UIRoot/UI_info/txtcontent"));
		Tap("UIRoot/UI_info/close_button");
		Assert.False(Showing("UI_info"));
		Assert.True(Showing("UI_shop01"));
	}

	[Fact]
	public void CashListsThePacksOfItsCurrencyAndGoesBack()
	{
		if (Isolated()) return;
		StartMenu();
		Tap(Main + "addbucks");
		// The title is the bucks_01 item name, and the rows follow Currency data order, named
		// item01, item02 and so on from the 1-based index.
		Assert.Equal(StaticDataManager.Instance.ItemInfo.Data.First(e => e.ID == "bucks_01").name, Label("UIRoot/UI_cash01/txttitle"));
		var packs = StaticDataManager.Instance.Currency.Data.Where(e => e.type == "bucks_01").ToList();
		for (int i = 0; i < packs.Count; i++)
		{
			Assert.Equal(packs[i].name, Label("UIRoot/UI_cash01/item0" + (i + 1) + "/txtname"));
		}
		Tap("UIRoot/UI_cash01/close_button");
		Assert.False(Showing("UI_cash01"));
		Assert.True(Showing("UI_main01"));
	}

	[Fact]
	public void ShortOfGoldsTheTopUpOpensOverTheOfferWithoutPausingAndGoesBackToIt()
	{
		if (Isolated()) return;
		StartMenu();
		Tap(Main + "limited");
		// Golds are 0, so the offer cannot be paid for and the buy opens the cash screen for
		// golds_01 instead.
		Tap("UIRoot/UI_limitedtimeoffer01/buy");
		Assert.True(Showing("UI_cash01"));
		Assert.Equal(StaticDataManager.Instance.ItemInfo.Data.First(e => e.ID == "golds_01").name, Label("UIRoot/UI_cash01/txttitle"));
		// The top-up keeps timeScale at 1 although it opens over the offer.
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(0, GameContextModel.Instance.golds);
		Tap("UIRoot/UI_cash01/close_button");
		Assert.True(Showing("UI_limitedtimeoffer01"));
		Assert.False(Showing("UI_cash01"));
	}

	[Fact]
	public void EscapeOpensTheQuitPromptWhoseButtonsReturnOrQuit()
	{
		if (Isolated()) return;
		StartMenu();
		// Escape writes a ShowFullScreenSmallExit call and opens UI_exit1, which pauses the game.
		Assert.Contains("ShowFullScreenSmallExit", Logged(() => { Engine.Key(KeyCode.Escape); Engine.Run(0.3f); }));
		Assert.True(Showing("UI_exit1"));
		Assert.Equal(0f, Time.timeScale);
		Click("UIRoot/UI_exit1/no");
		Assert.False(Showing("UI_exit1"));
		Assert.True(Showing("UI_main01"));

		new UFAction("Action_ShowDialog").AddProp("currentShow", "UI_exit2").Dispatch();
		Engine.Run(0.3f);
		Assert.Contains("AndroidJavaManager.MoreGames", Logged(() => Click("UIRoot/UI_exit2/moregames")));
		Assert.False(Showing("UI_exit2"));
		Assert.True(Showing("UI_main01"));

		Engine.Key(KeyCode.Escape);
		Engine.Run(0.3f);
		// Golds set just before quitting must survive Engine.Reset, so the yes button saves the
		// model on its way out.
		GameContextModel.Instance.golds = 5;
		Assert.Contains("AndroidJavaManager.CallOnQuit", Logged(() => Engine.Click(Find("UIRoot/UI_exit1/yes"))));
		Assert.True(Application.isQuitting);
		Engine.Reset();
		Assert.Equal(5, GameContextModel.Instance.golds);
	}

	[Fact]
	public void DialogNeedsAWindowAndShowingAnEarlierScreenPopsTheHistoryBackToIt()
	{
		if (Isolated()) return;
		var router = new UIRouter();
		var recorder = new Recorder();
		UFDispatcher.ApplyMiddleware(router, recorder);
		new UFAction("Action_ShowDialog").AddProp("currentShow", "UI_exit1").Dispatch();
		new UFAction("Action_HistroyBack").Dispatch();
		Engine.Run(0.2f);
		// With no window shown yet, the dialog and the back are both dropped, so nothing reaches
		// the recorder and the game stays unpaused.
		Assert.Empty(recorder.seen);
		Assert.Equal(1f, Time.timeScale);

		// Showing UI_setting01 a second time, after UI_credit, pops the history back to that
		// earlier entry, leaving UI_main01 as the screen before it.
		foreach (var screen in new[] { "UI_main01", "UI_setting01", "UI_credit", "UI_setting01" })
		{
			new UFAction(screen == "UI_main01" ? "Action_ShowWindow" : "Action_ShowDialog").AddProp("currentShow", screen).Dispatch();
		}
		Engine.Run(0.2f);
		Assert.Equal("UI_main01", router.GetPrevShow());
		new UFAction("Action_HistroyBack").Dispatch();
		Engine.Run(0.2f);
		// Back from the settings dialog returns to the main window, and closing the last dialog
		// resumes time.
		Assert.Equal("Action_HandleViewInside_UI_main01", recorder.seen.Last().Type);
		Assert.Equal(1f, Time.timeScale);

		// Back from a window opened on a dialog shows the dialog again, over its window, so a
		// further dialog can open on it.
		new UFAction("Action_ShowDialog").AddProp("currentShow", "UI_setting01").Dispatch();
		new UFAction("Action_ShowWindow").AddProp("currentShow", "UI_shop01").Dispatch();
		new UFAction("Action_HistroyBack").Dispatch();
		new UFAction("Action_ShowDialog").AddProp("currentShow", "UI_credit").Dispatch();
		Engine.Run(0.2f);
		Assert.Equal(new[] { "Action_HandleViewInside_UI_setting01", "Action_HandleViewInside_UI_credit" }, recorder.seen.Skip(recorder.seen.Count - 2).Select(e => e.Type));
	}

	[Fact]
	public void LoadingHandsItsIsInGameToTheScreenShownAfterIt()
	{
		if (Isolated()) return;
		var recorder = new Recorder();
		UFDispatcher.ApplyMiddleware(new UIRouter(), recorder);
		// useTap false lets the loading finish without a tap; the isInGame value given to the
		// loading is carried onto the action that shows UI_main01.
		new UFAction("Action_Loading").AddProp("showAfterLoading", "UI_main01").AddProp("sceneName", "Over")
			.AddProp("useTap", false).AddProp("isInGame", true).Dispatch();
		Engine.Run(1);
		Assert.Equal("Action_HandleViewInside_UI_main01", recorder.seen.Last().Type);
		Assert.Equal(true, recorder.seen.Last().Props["isInGame"]);
	}
}
