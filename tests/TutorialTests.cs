/*
 * Walks the tutorial through real clicks and engine time, checking the parts it spawns under
 * UIRoot/Other, the text of its message box and the per-step flags in PlayerPrefs. Done marks
 * steps as finished before StartMenu, so a test can start at a later step, and Saved reads a
 * step's flag back. Part, Shown and Msg find the spawned parts by name, KillAll sets every enemy's
 * HP to zero, and Play goes from the mission screen through loading into a mission. Logged
 * captures console output around an action.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class TutorialTests : World
{
	const string Hud = "UIRoot/UI_shooting01/";

	/// <summary>A tutorial part spawned under UIRoot/Other, or null while there is none.</summary>
	static GameObject Part(string name)
	{
		foreach (Transform t in Find("UIRoot/Other").transform)
		{
			// Unity names instantiated copies with a "(Clone)" suffix, so the prefab name alone
			// would not match.
			if (t.name == name + "(Clone)") return t.gameObject;
		}
		return null;
	}

	static bool Shown(string name)
	{
		var part = Part(name);
		// A part that exists but is inactive counts as not shown.
		return part != null && part.activeSelf;
	}

	static string Msg()
	{
		// Null when no message box shows, so Assert.Null(Msg()) checks that the box has gone.
		return Shown("tutmsgbox") ? Label("UIRoot/Other/tutmsgbox(Clone)/txtmsg") : null;
	}

	static void Done(params string[] steps)
	{
		// The key is "tut_" + step + "_is_finish", the same key that Saved reads; an unset key
		// reads as 0.
		foreach (var step in steps) PlayerPrefs.SetInt("tut_" + step + "_is_finish", 1);
	}

	static bool Saved(string step)
	{
		return PlayerPrefs.GetInt("tut_" + step + "_is_finish") == 1;
	}

	static string Logged(Action action)
	{
		var log = new StringWriter();
		var stdout = Console.Out;
		Console.SetOut(log);
		// Console.Out is restored in finally, so a throwing action does not leave output
		// redirected.
		try { action(); } finally { Console.SetOut(stdout); }
		return log.ToString();
	}

	/// <summary>The hero's shots, in one go: every live enemy falls.</summary>
	static void KillAll()
	{
		// ToList iterates over a copy instead of the live Monsters list.
		foreach (var enemy in AIContext.Instance.Monsters.ToList()) enemy.GetComponent<BattleAgent>().BaseData.Hp = 0;
		// The 0.2 seconds let the game act on the zero HP.
		Engine.Run(0.2f);
	}

	static void Play(int mission)
	{
		Click("UIRoot/UI_main01/missionbtn");
		// The number builds both map0N and C_N, so 3 gives map03/C_3; only 1 to 9 fit this
		// pattern.
		Click("UIRoot/UI_mission01/mapTouch/maps/map0" + mission + "/C_" + mission);
		Click("UIRoot/UI_mission01/panel01/start01");
		Engine.Run(2);
		Click("UIRootLoading/UI_loading01/loading");
	}

	[Fact]
	public void NewPlayerIsLedFromTheMapThroughTheFirstFightToTheResult()
	{
		if (Isolated()) return;
		StartMenu();
		// A fresh player gets the bg and arrow parts on the menu, with the tutorial camera
		// enabled.
		Assert.True(Shown("bg") && Shown("arrow"));
		Assert.True(Camera.main.gameObject.FindChild("TutCamera").camera.enabled);
		Click("CombinedMenu/Touch_Map");
		Assert.False(Shown("arrow"));
		Engine.Run(2);
		Click("UIRootLoading/UI_loading01/loading");
		Assert.Equal("Welcome! Let's learn how to fight.", Msg());
		// Early in the first fight the weapon changer is transparent and the pause button takes no
		// taps.
		Assert.True(Find(Hud + "changegun").UIWidget().alpha < 0.001f);
		Assert.False(Find(Hud + "panel01/stop01").collider.enabled);

		Engine.Run(2);
		Assert.Equal("Drag the left stick to move.", Msg());
		Assert.True(Shown("finger"));
		// Pressing the left stick sets Tut_IsLeft; the next message follows after engine time.
		Engine.Press(Find(Hud + "panel02/movebg/move01"), true);
		Assert.True(GameContextModel.Instance.Tut_IsLeft);
		Engine.Run(2.2f);
		Assert.Equal("Drag the right stick to aim and shoot.", Msg());
		Engine.Press(Find(Hud + "panel02/movebg1/move02"), true);
		Engine.Run(0.2f);
		Assert.False(Shown("finger"));

		KillAll();
		Engine.Run(1);
		Assert.Equal("Tap here to change your weapon.", Msg());
		Assert.True(Shown("arrow"));
		Click(Hud + "changegun/changebullets");
		Assert.Equal("Kill all the enemies!", Msg());
		Assert.False(Shown("arrow"));
		Assert.True(GameContextModel.Instance.Tut_IsChangeGun);

		KillAll();
		Engine.Run(1);
		Assert.Equal("Tap here to heal yourself.", Msg());
		// The tutorial's blow of 100 HP leaves the run going.
		Assert.False(AIContext.Instance.FinishGame);
		Assert.True(Shown("borderbox") && Shown("arrow"));
		Click(Hud + "panel02/skillbox/skill01/skillbt01");
		Assert.False(Shown("borderbox"));
		Assert.True(GameContextModel.Instance.Tut_IsSupport);
		Assert.Equal("The gate is open. Go to the next area.", Msg());
		Engine.Run(3);
		Assert.Null(Msg());
		// The main step is not saved yet; it is saved once the result screen shows after the last
		// wave.
		Assert.False(Saved("main"));

		KillAll();
		Engine.Run(2);
		Assert.True(Showing("UI_failandsuccess01"));
		Assert.True(Saved("main"));
		Assert.Equal(1, PlayerPrefs.GetInt("st_finish_tutorial"));
		Engine.Run(8);
		Click("UIRoot/UI_failandsuccess01/goshop(Clone)");
		Engine.Run(2);
		Assert.True(Showing("UI_main01"));
		Assert.True(Shown("shopbtn") && Shown("bg"));
	}

	[Fact]
	public void ShopStepOpensTheShopThroughItsCopyAndPointsAtTheChest()
	{
		if (Isolated()) return;
		Done("main");
		// One stored crate in slot one gives the chest step a crate to open.
		PlayerPrefs.SetString("crates_storage_count", "1,0,0,0,0,0");
		StartMenu();
		Assert.True(Shown("bg") && Shown("shopbtn") && Shown("arrow"));
		// The tap goes to the spawned copy of the shop button, and the copy is destroyed once the
		// shop opens.
		Click("UIRoot/Other/shopbtn(Clone)");
		Assert.True(Showing("UI_shop01"));
		Assert.False(Shown("bg"));
		Assert.Null(Part("shopbtn"));
		Assert.True(Saved("start_shop") && Saved("shop"));
		Assert.True(Shown("arrow"));
		var log = Logged(() => Click("UIRoot/UI_shop01/panel01/content/crates/crate1/statebutton"));
		// The chest step's completion shows only in console output, so it is checked through
		// Logged.
		Assert.Contains("Tutorial_Complete(Tut_Open_Chest)", log);
		Assert.False(Shown("arrow"));
	}

	[Fact]
	public void WeaponStepsPointAtTheGunsThenShowTheDragsThenTheMapIsNext()
	{
		if (Isolated()) return;
		Done("main", "start_shop", "shop");
		PlayerPrefs.SetString("list_new_guns", "0");
		PlayerPrefs.SetString("list_own_supports_num", "3,0,1,1,3");
		StartMenu();
		Assert.True(Shown("arrow") && Part("arrow").GetComponent<TweenUIAnchor>().enabled);
		Click("CombinedMenu/Touch_Gun");
		Assert.True(Shown("finger"));
		Assert.False(Shown("arrow"));
		Assert.True(Saved("weapon_replace"));

		Click("UIRoot/UI_weapon01/back_button");
		Assert.True(Shown("arrow"));
		// On the second visit the arrow is shown again, but its anchor tween is off.
		Assert.False(Part("arrow").GetComponent<TweenUIAnchor>().enabled);
		Click("CombinedMenu/Touch_Gun");
		Assert.True(Shown("arrow") && !Shown("finger"));
		Click("UIRoot/UI_weapon01/gunlist/supportlisttitlebg");
		Assert.True(Shown("finger"));
		// The finger's tween ends on the support box, the target of the drag it shows.
		Assert.Equal(Find("UIRoot/UI_weapon01/showman/supportbox01").transform.position, Part("finger").GetComponent<TweenPosition>().to);
		Assert.True(Saved("tap_to_support"));
		Assert.False(Saved("support_replace"));
		Click("UIRoot/UI_weapon01/rightmoveicon");
		Assert.True(Saved("support_replace"));
	}

	[Fact]
	public void MissionScreenPointsAtAMissionThenAtStart()
	{
		if (Isolated()) return;
		StartMenu();
		Click("UIRoot/UI_main01/missionbtn");
		Assert.Equal("Choose a mission.", Msg());
		Assert.True(Saved("start_mission"));
		Click("UIRoot/UI_mission01/mapTouch/maps/map01/C_1");
		Assert.Equal("Check the mission tasks, then start.", Msg());
		Assert.True(Saved("choose_mission") && Shown("arrow"));
		Click("UIRoot/UI_mission01/panel01/start01");
		Assert.True(Saved("check_mission"));
		Assert.Null(Msg());
		Assert.False(Shown("arrow"));
	}

	[Fact]
	public void SkillStepForwardsTheTapOfItsCopyToTheSkill()
	{
		if (Isolated()) return;
		Done("main", "start_shop", "shop", "weapon_replace", "start_mission");
		StartMenu();
		Click("CombinedMenu/Touch_Skill");
		Assert.Equal("Tap a skill to see what it does.", Msg());
		Assert.True(Shown("bg") && Shown("icon01"));
		Click("UIRoot/Other/icon01(Clone)");
		Assert.Null(Part("icon01"));
		Assert.False(Shown("bg") || Shown("arrow"));
		Assert.True(Saved("skill"));
		// Full alpha on selected01 shows that the tap on the copy reached the first skill.
		Assert.Equal(1f, Find("UIRoot/UI_skill01/def01/selected01").UISprite().alpha);
	}

	[Fact]
	public void CollectStepPointsAtTheFirstTrashUntilItIsOpened()
	{
		if (Isolated()) return;
		Done("main", "start_shop", "shop", "weapon_replace", "start_mission", "choose_mission", "check_mission");
		PlayerPrefs.SetString("mission_new_mission", "MissionInfo_03");
		StartMenu();
		Play(2);
		Assert.Equal("Search the trash to find the items.", Msg());
		Engine.Run(2.5f);
		// The arrow points at the trash with Index 0; moving the hero onto it finishes the step.
		var trash = UnityEngine.Object.FindObjectsOfType(typeof(TrashManager)).Cast<TrashManager>().First(e => e.Index == 0);
		Assert.True(Shown("arrow"));
		AIContext.Instance.Hero.transform.position = trash.transform.position;
		Engine.Run(0.2f);
		Assert.False(Shown("arrow"));
		Assert.True(Saved("collect"));
	}

	[Fact]
	public void ProtectStepPointsAtTheRobotForFiveSecondsWithoutPause()
	{
		if (Isolated()) return;
		PlayerPrefs.SetString("mission_new_mission", "MissionInfo_03");
		Done("main", "start_shop", "shop", "weapon_replace", "start_mission", "choose_mission", "check_mission");
		StartMenu();
		Play(3);
		Assert.Equal("Protect the robot!", Msg());
		Assert.True(Shown("arrow"));
		Assert.False(Find(Hud + "panel01/stop01").collider.enabled);
		// After five seconds the message and arrow are gone and the pause button takes taps again.
		Engine.Run(5);
		Assert.Null(Msg());
		Assert.False(Shown("arrow"));
		Assert.True(Find(Hud + "panel01/stop01").collider.enabled);
	}

	[Fact]
	public void FirstFailurePointsOnceAtUpgrade()
	{
		if (Isolated()) return;
		Done("main", "start_shop", "shop", "weapon_replace", "start_mission", "choose_mission", "check_mission");
		StartMenu();
		Play(1);
		// Zero HP for the hero, then five seconds to reach the result screen.
		AIContext.Instance.Hero.GetComponent<BattleAgent>().BaseData.Hp = 0;
		Engine.Run(5);
		Assert.True(Showing("UI_failandsuccess01"));
		Assert.True(Shown("arrow"));
		Assert.True(Saved("fail"));
		Click("UIRoot/UI_failandsuccess01/upgrade");
		Assert.False(Shown("arrow"));
	}

	[Fact]
	public void FinishedStepsDoNotComeBack()
	{
		if (Isolated()) return;
		Done("main", "start_shop", "shop", "weapon_replace", "start_mission", "choose_mission", "check_mission");
		StartMenu();
		Assert.False(Shown("arrow") || Shown("bg"));
		Click("CombinedMenu/Touch_Map");
		Assert.True(Showing("UI_mission01"));
		Click("UIRoot/UI_mission01/mapTouch/maps/map01/C_1");
		Assert.Null(Msg());
		Assert.False(Shown("arrow"));
	}

	[Fact]
	public void LastStepEndsTheTutorialAndItsFlagIsSaved()
	{
		if (Isolated()) return;
		// Twelve steps are marked as done; the protect step is left out, so the overall flag stays
		// false until it runs.
		Done("main", "start_shop", "shop", "weapon_replace", "support_replace", "tap_to_support", "start_mission", "choose_mission", "check_mission", "skill", "collect", "fail");
		PlayerPrefs.SetString("mission_new_mission", "MissionInfo_03");
		StartMenu();
		// The twelve other steps are saved, but the protect step has not run yet.
		Assert.False(GameContextModel.Instance.tut_all_is_finish);
		Play(3);
		Assert.Equal("Protect the robot!", Msg());
		Engine.Run(5);
		Click(Hud + "panel01/stop01");
		Assert.True(GameContextModel.Instance.tut_all_is_finish);
		PlayerPrefs.Save();
		// The reload reads the overall flag back from the saved prefs.
		Engine.Reset();
		Assert.True(GameContextModel.Instance.tut_all_is_finish);
	}

	[Fact]
	public void StartAfterTheTutorialLeavesTutManagerOutOfTheChain()
	{
		if (Isolated()) return;
		PlayerPrefs.SetInt("tut_all_is_finish", 1);
		StartMenu();
		Assert.Null(Part("bg"));
		Assert.Null(Part("arrow"));
		Click("UIRoot/UI_main01/missionbtn");
		Assert.True(Showing("UI_mission01"));
		Assert.Null(Part("tutmsgbox"));
		// With the overall flag set, no tutorial parts spawn and the start_mission step is never
		// saved.
		Assert.False(Saved("start_mission"));
	}
}
