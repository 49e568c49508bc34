/*
 * Plays missions from the menu or from the Main scene and asserts on the HUD, the loading and
 * result screens, saved progress in GameContextModel and battle state in AIContext. Play marks the
 * tutorial done and opens the mission, starts the menu, goes through the map with Choose and taps
 * the loading screen, so most tests begin on the HUD. The tests then drive the fight directly by
 * moving the hero, setting hit points or pressing HUD buttons, and run the engine for fixed
 * seconds before checking. KillAll and Int are helpers for the win flow and for reading numbers
 * off labels.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class MissionTests : World
{
	const string Hud = "UIRoot/UI_shooting01/";
	const string Result = "UIRoot/UI_failandsuccess01/";

	/// <summary>Opens the mission map, chooses mission n (1-based) and starts it; the loading screen waits for the tap.</summary>
	static void Choose(int n)
	{
		Click("UIRoot/UI_main01/missionbtn");
		Click("UIRoot/UI_mission01/mapTouch/maps/map0" + n + "/C_" + n);
		Click("UIRoot/UI_mission01/panel01/start01");
		Engine.Run(1.5f);
	}

	/// <summary>Plays mission n past the tutorial from the menu up to the HUD.</summary>
	static void Play(int n, params string[] device)
	{
		// mission_new_mission names the newest open mission, built as MissionInfo_0 plus n, so
		// MissionInfo_02 for n = 2; n runs from 1 to 9 in this form.
		GameContextModel.Instance.tut_all_is_finish = true;
		GameContextModel.Instance.mission_new_mission = "MissionInfo_0" + n;
		// device is passed on to StartMenu; "low" gives the low-quality scenes.
		StartMenu(device);
		Choose(n);
		Click("UIRootLoading/UI_loading01/loading");
	}

	static BattleAgent Hero()
	{
		return AIContext.Instance.Hero.GetCachedComponent<BattleAgent>();
	}

	/// <summary>The hero stands by each enemy that comes and hits it down, until the last one is dead.</summary>
	static void KillAll()
	{
		// Each pass moves the hero onto the first enemy left, zeroes its hit points and runs 0.1
		// s. The loop ends when group_all_killed is set or after 200 passes, about 20 s of game
		// time.
		for (int i = 0; i < 200 && !GameContextModel.Instance.group_all_killed; i++)
		{
			var enemy = AIContext.Instance.Monsters.FirstOrDefault();
			// Unity's bool test on an Object skips a null or destroyed enemy, so that pass only
			// waits.
			if (enemy)
			{
				AIContext.Instance.Hero.transform.position = enemy.transform.position;
				enemy.GetCachedComponent<BattleAgent>().BaseData.Hp = 0;
			}
			Engine.Run(0.1f);
		}
	}

	static int Int(string path)
	{
		// Takes the last space-separated word as a number, so a label ending in " 180" gives 180;
		// a last word that is not an integer makes int.Parse throw.
		return int.Parse(Label(path).Split(' ').Last());
	}

	[Fact]
	public void MapShowsSavedStarsAndStartLoadsTheMissionBehindItsGoal()
	{
		if (Isolated()) return;
		GameContextModel.Instance.mission_stars = "2";
		GameContextModel.Instance.mission_new_mission = "MissionInfo_02";
		StartMenu();
		Click("UIRoot/UI_main01/missionbtn");
		var map = "UIRoot/UI_mission01/mapTouch/maps/";
		// With mission_stars "2", mission 1's three star icons show two of one sprite and the
		// third another.
		Assert.Equal(new[] { "star03", "star03", "star04" }, new[] { 1, 2, 3 }.Select(s => Find(map + "map01/C_1/star0" + s).UISprite().spriteName));
		Assert.False(Find(map + "map02/C_2/lock01").activeSelf);
		// Mission 3 is beyond the newest open mission, so its button's collider is off and cannot
		// be clicked.
		Assert.False(Find(map + "map03/C_3").collider.enabled);
		Choose(2);
		Assert.Equal("Main", Application.loadedLevelName);
		Assert.True(Find("UIRootLoading/UI_loading01").activeSelf);
		Assert.Equal("Collect All the items", Label("UIRootLoading/UI_loading01/txttarget"));
		Assert.True(Find("UIRootLoading/UI_loading01/txttaptostart").activeSelf);
		Assert.False(Showing("UI_shooting01"));
	}

	[Fact]
	public void TapOpensTheHudOnceWithTheRunReset()
	{
		if (Isolated()) return;
		// Leftover run values, which opening the HUD must reset.
		GameContextModel.Instance.og_gatling_used = true;
		GameContextModel.Instance.og_enemy_killed = 4;
		Play(1);
		Assert.True(Showing("UI_shooting01"));
		Assert.False(Find("UIRootLoading/UI_loading01").activeSelf);
		Assert.Equal("12/12", Label(Hud + "changegun/txtbullets"));
		Assert.False(GameContextModel.Instance.og_gatling_used);
		Assert.Equal(0, GameContextModel.Instance.og_enemy_killed);
		Assert.True(AIContext.Instance.BeginUpdate && AIContext.Instance.BeginGame);
		Assert.NotEmpty(AIContext.Instance.Monsters);
		Engine.Run(2);
		// A second tap after 2 s must not open the HUD again, and the run clock has kept counting
		// meanwhile.
		Click("UIRootLoading/UI_loading01/loading");
		Assert.True(GameContextModel.Instance.og_time_used >= 2);
	}

	[Fact]
	public void LowQualityPlaysMainLowAndBackReturnsToMenuLow()
	{
		if (Isolated()) return;
		Play(1, "low");
		Assert.Equal("Main_Low", Application.loadedLevelName);
		Assert.Equal(RunLevel.Low, AIContext.Instance.runLevel);
		Assert.True(Showing("UI_shooting01"));
		// Hit points are raised so the hero outlives the fight; the same line recurs below.
		Hero().BaseData.Hp = Hero().BaseData.HpLimit = 10000;
		KillAll();
		Engine.Run(8);
		Assert.Equal("MISSION COMPLETE", Label(Result + "txttitle"));
		Click(Result + "back");
		Engine.Run(1);
		Assert.Equal("Menu_Low", Application.loadedLevelName);
		Assert.True(Showing("UI_mission01"));
	}

	[Fact]
	public void HighMissionsLightTheirSky()
	{
		if (Isolated()) return;
		Play(2);
		// Mission 2 puts the dusk colour and intensity from ColorHelper on the sky light.
		Assert.Equal(ColorHelper.Instance.dusk_color, SkyColorManager.Instance.light.color);
		Assert.Equal(ColorHelper.Instance.dusk_light_intensity, SkyColorManager.Instance.light.intensity);
	}

	[Fact]
	public void MainStartedAloneBuildsItsOwnChainAndItsResultLoadsTheMenu()
	{
		if (Isolated()) return;
		GameContextModel.Instance.tut_all_is_finish = true;
		GameContextModel.Instance.current_mission_ID = "MissionInfo_02";
		// Starting Main directly, without the menu, takes the mission from current_mission_ID
		// instead of a map choice.
		Program.Start("Main");
		Assert.True(Showing("UI_shooting01"));
		Assert.Equal("MissionInfo_02", AIContext.Instance.MissionID);
		// The collect step is unfinished, and TutManager is in the chain that the scene built.
		Assert.Equal("Search the trash to find the items.", Label("UIRoot/Other/tutmsgbox(Clone)/txtmsg"));
		Hero().BaseData.Hp = 0;
		Engine.Run(8);
		Assert.Equal("MISSION FAILED", Label(Result + "txttitle"));
		Click(Result + "back");
		Engine.Run(1);
		Assert.Equal("Menu", Application.loadedLevelName);
		// The menu starts as it does on a start, on the main screen, and its chain takes taps.
		Assert.True(Showing("UI_main01"));
		Click("UIRoot/UI_main01/missionbtn");
		Assert.True(Showing("UI_mission01"));
	}

	[Fact]
	public void HudShootsReloadsChangesGunAndUsesSupports()
	{
		if (Isolated()) return;
		GameContextModel.Instance.hero_gun2_ID = "shotgun_01";
		Play(1);
		Hero().BaseData.Hp = Hero().BaseData.HpLimit = 10000;
		Engine.Press(Find(Hud + "panel02/movebg1/move02"), true);
		Engine.Run(1);
		Engine.Press(Find(Hud + "panel02/movebg1/move02"), false);
		// After a second of fire the handgun has spent at least one and at most all twelve rounds,
		// so the count is 0 to 11.
		Assert.Matches("^([0-9]|1[01])/12$", Label(Hud + "changegun/txtbullets"));
		// Clicking the gun itself reloads: the count drops to 0/12 while txtreload shows, and 1.1
		// s later the magazine is full.
		Click(Hud + "changegun");
		Assert.Equal("0/12", Label(Hud + "changegun/txtbullets"));
		Assert.True(Find(Hud + "changegun/txtreload").activeSelf);
		Engine.Run(1.1f);
		Assert.Equal("12/12", Label(Hud + "changegun/txtbullets"));
		// changebullets swaps between handgun_01 and gun two, set above to shotgun_01, which holds
		// 6.
		Click(Hud + "changegun/changebullets");
		Assert.Equal("shotgun_01", GameContextModel.Instance.current_gun);
		Assert.Equal("6/6", Label(Hud + "changegun/txtbullets"));
		Click(Hud + "changegun/changebullets");
		Assert.Equal("handgun_01", GameContextModel.Instance.current_gun);
		Click(Hud + "panel02/skillbox/skill01/skillbt01");
		Click(Hud + "panel02/skillbox/skill01/skillbt01");
		// After two clicks the support shows 2 left, matching the first entry of
		// list_own_supports_num; its cooldown label clears within 9.5 s.
		Assert.Equal("2", Label(Hud + "panel02/skillbox/skill01/txtcount"));
		Assert.StartsWith("2,", GameContextModel.Instance.list_own_supports_num);
		Assert.True(Find(Hud + "panel02/skillbox/skill01/txtcoldtime").activeSelf);
		Engine.Run(9.5f);
		Assert.False(Find(Hud + "panel02/skillbox/skill01/txtcoldtime").activeSelf);
	}

	[Fact]
	public void FirePressedDuringAReloadStartsNoSecondReload()
	{
		if (Isolated()) return;
		GameContextModel.Instance.hero_gun2_ID = "shotgun_01";
		Play(1);
		Hero().BaseData.Hp = Hero().BaseData.HpLimit = 10000;
		Engine.Press(Find(Hud + "panel02/movebg1/move02"), true);
		Engine.Run(0.5f);
		Engine.Press(Find(Hud + "panel02/movebg1/move02"), false);
		Click(Hud + "changegun");
		Assert.Equal("0/12", Label(Hud + "changegun/txtbullets"));
		// Fire pressed on the empty gun while it reloads, then a switch, which stops the reload.
		new UFAction("Action_Shooting").Dispatch();
		Engine.Run(0.2f);
		Click(Hud + "changegun/changebullets");
		new UFAction("Action_Shooting").Dispatch();
		Engine.Run(2);
		// 5/6 means the shotgun fired the one shot pressed after the switch and started no reload
		// from the press made during the handgun's reload.
		Assert.Equal("5/6", Label(Hud + "changegun/txtbullets"));
	}

	[Fact]
	public void ASecondTrialBoxStartsTheTrialOverAndItsEndGivesTheGunBack()
	{
		if (Isolated()) return;
		Play(2);
		Hero().BaseData.Hp = Hero().BaseData.HpLimit = 10000;
		// The mission's trial box; its ItemInfo is reused for a second box placed under the hero.
		var box = UnityEngine.Object.FindObjectOfType<TestBoxManager>();
		var trial = box.ItemInfo;
		AIContext.Instance.Hero.transform.position = box.transform.position;
		Engine.Run(5);
		var second = new GameObject("Box_02").AddComponent<TestBoxManager>();
		second.ItemInfo = trial;
		second.transform.position = AIContext.Instance.Hero.transform.position;
		// Past the end of the first trial, the second still runs its whole time.
		Engine.Run(6);
		Assert.Equal("INF/INF", Label(Hud + "changegun/txtbullets"));
		// The second pickup, about 5 s in, runs to about 15 s, so at 11 s the gun is still
		// unlimited and at 15.5 s handgun_01 is back with 12 rounds.
		Engine.Run(4.5f);
		Assert.Equal("handgun_01", GameContextModel.Instance.current_gun);
		Assert.Equal("12/12", Label(Hud + "changegun/txtbullets"));
	}

	[Fact]
	public void TrialGunSurvivesPauseEndsOnReloadAndGivesTheGunBack()
	{
		if (Isolated()) return;
		// Console output is captured across the run so any exception text written to it fails the
		// test; finally puts the console back before the last assertion reads the log.
		var log = new StringWriter();
		var stdout = Console.Out;
		Console.SetOut(log);
		try
		{
			Play(2);
			AIContext.Instance.Hero.transform.position = UnityEngine.Object.FindObjectOfType<TestBoxManager>().transform.position;
			Engine.Run(1.5f);
			Assert.Equal("INF/INF", Label(Hud + "changegun/txtbullets"));
			// 10 s of trial: about a tenth is gone.
			Assert.InRange(Find(Hud + "changegun/testgun").UISprite().fillAmount, 0.85f, 0.95f);
			Click(Hud + "panel01/stop01");
			Click("UIRoot/UI_pause01/resume_button");
			Assert.True(Showing("UI_shooting01"));
			Assert.Equal("INF/INF", Label(Hud + "changegun/txtbullets"));
			// Reloading, by clicking the gun, ends the trial at once and gives handgun_01 back
			// full.
			Click(Hud + "changegun");
			Assert.Equal("handgun_01", GameContextModel.Instance.current_gun);
			Assert.Equal("12/12", Label(Hud + "changegun/txtbullets"));
		}
		finally
		{
			Console.SetOut(stdout);
		}
		Assert.DoesNotContain("Exception", log.ToString());
	}

	[Fact]
	public void LeavingDuringTheTrialStartsTheNextRunWithGunOne()
	{
		if (Isolated()) return;
		GameContextModel.Instance.tut_main_is_finish = true;
		Play(2);
		AIContext.Instance.Hero.transform.position = UnityEngine.Object.FindObjectOfType<TestBoxManager>().transform.position;
		Engine.Run(0.5f);
		Click(Hud + "panel01/stop01");
		// Leaving from the pause while the trial gun is held; the next run must begin with
		// handgun_01 rather than the trial gun.
		Click("UIRoot/UI_pause01/back_button");
		Engine.Run(1);
		Choose(1);
		Click("UIRootLoading/UI_loading01/loading");
		Assert.Equal("handgun_01", GameContextModel.Instance.current_gun);
		Assert.Equal("12/12", Label(Hud + "changegun/txtbullets"));
	}

	[Fact]
	public void EnemiesComeInOrderDieByFireAndSupportsAndTheDoorLeadsOn()
	{
		if (Isolated()) return;
		Play(2);
		Hero().BaseData.Hp = Hero().BaseData.HpLimit = 10000;
		// Mission 2's first part starts with two enemies; each is brought to the hero with 10 hit
		// points, so a short burst or one support kills it.
		Assert.Equal(2, AIContext.Instance.Monsters.Count);
		var first = AIContext.Instance.Monsters[0];
		first.transform.position = AIContext.Instance.Hero.transform.position;
		first.GetCachedComponent<BattleAgent>().BaseData.Hp = 10;
		Engine.Press(Find(Hud + "panel02/movebg1/move02"), true);
		Engine.Run(0.5f);
		Engine.Press(Find(Hud + "panel02/movebg1/move02"), false);
		Assert.Equal(1, GameContextModel.Instance.og_enemy_killed);
		Assert.Equal("30", Label(Hud + "panel01/txtxp"));
		var second = AIContext.Instance.Monsters.Single();
		second.transform.position = AIContext.Instance.Hero.transform.position;
		second.GetCachedComponent<BattleAgent>().BaseData.Hp = 10;
		// The second enemy dies by support skill02 rather than by fire.
		Click(Hud + "panel02/skillbox/skill02/skillbt02");
		Assert.Equal(2, GameContextModel.Instance.og_enemy_killed);
		// The door stays shut after both kills until the trash has been searched.
		Assert.False(AIContext.Instance.MapDoors[0].IsOpen);
		// Standing at each container for 0.2 s searches it; the collection then reads 1/1 and the
		// door opens.
		foreach (TrashManager trash in UnityEngine.Object.FindObjectsOfType(typeof(TrashManager)))
		{
			AIContext.Instance.Hero.transform.position = trash.transform.position;
			Engine.Run(0.2f);
		}
		Engine.Run(1);
		Assert.Equal("1/1", Label(Hud + "panel01/txtcollection"));
		Assert.True(AIContext.Instance.MapDoors[0].IsOpen);
		Assert.Empty(AIContext.Instance.Monsters);
		// Walking into the open door moves on to part 2, which spawns its own two enemies.
		AIContext.Instance.Hero.transform.position = AIContext.Instance.MapDoors[0].transform.position;
		Engine.Run(1.5f);
		Assert.Equal(2, AIContext.Instance.currentPartIndex);
		Assert.Equal(2, AIContext.Instance.Monsters.Count);
	}

	[Fact]
	public void TrashOfTheLastPartCountsAsOpenedOnlyWhenAllOfItIs()
	{
		if (Isolated()) return;
		// Mission 2 with two of its three containers in its second and last part.
		foreach (var row in StaticDataManager.Instance.SpawnInfo.Data.Where(e => e.ID == "SpawnInfo_203" || e.ID == "SpawnInfo_204"))
		{
			// The rows are changed in the shared static data before Play builds the mission, so
			// the mission is laid out with them in part 2.
			row.part_index = 2;
		}
		Play(2);
		Hero().BaseData.Hp = Hero().BaseData.HpLimit = 10000;
		// Ordered by Index: trash[0] is searched in part 1, while trash[1] and trash[2] are
		// searched in part 2.
		var trash = UnityEngine.Object.FindObjectsOfType(typeof(TrashManager)).Cast<TrashManager>().OrderBy(e => e.Index).ToList();
		foreach (var enemy in AIContext.Instance.Monsters.ToList())
		{
			enemy.GetCachedComponent<BattleAgent>().BaseData.Hp = 0;
		}
		AIContext.Instance.Hero.transform.position = trash[0].transform.position;
		Engine.Run(1);
		AIContext.Instance.Hero.transform.position = AIContext.Instance.MapDoors[0].transform.position;
		Engine.Run(1.5f);
		Assert.Equal(2, AIContext.Instance.currentPartIndex);
		AIContext.Instance.Hero.transform.position = trash[2].transform.position;
		Engine.Run(0.5f);
		// One of the two containers in the last part is not enough: entry 1 of CurrentTrashOpened
		// stays false until both have been searched.
		Assert.False(AIContext.Instance.CurrentTrashOpened[1]);
		AIContext.Instance.Hero.transform.position = trash[1].transform.position;
		Engine.Run(0.5f);
		Assert.True(AIContext.Instance.CurrentTrashOpened[1]);
	}

	[Fact]
	public void ShotCarOfTheMapBlowsUpOnceIntoItsDamagedModel()
	{
		if (Isolated()) return;
		Play(1);
		var car = UnityEngine.Object.FindObjectOfType<CarManager>().gameObject;
		var enemy = AIContext.Instance.Monsters[0];
		// The enemy stands behind the car, so the car is the nearer target.
		enemy.GetComponent<DynamicNavMeshAgent>().enabled = false;
		// The agent is switched off so the enemy stays where it is put, 2 units behind the car
		// along z, with the hero 2 units in front.
		enemy.transform.position = car.transform.position + new Vector3(0, 0, 2);
		AIContext.Instance.Hero.transform.position = car.transform.position - new Vector3(0, 0, 2);
		Engine.Press(Find(Hud + "panel02/movebg1/move02"), true);
		Engine.Run(1.5f);
		Engine.Press(Find(Hud + "panel02/movebg1/move02"), false);
		// The enemy is gone and counted as one kill, although the shots went to the car.
		Assert.DoesNotContain(enemy, AIContext.Instance.Monsters);
		Assert.Equal(1, GameContextModel.Instance.og_enemy_killed);
		Engine.Run(3);
		Assert.False(car.activeSelf);
		Assert.Equal(1, GameContextModel.Instance.st_oildrum_explode);
		// Single requires exactly one DamagedCar in the scene, so the car blew up once, and the
		// wreck stands where the car stood.
		var wreck = UnityEngine.Object.FindObjectsOfType(typeof(Transform)).Cast<Transform>().Single(e => e.name.StartsWith("DamagedCar"));
		Assert.Equal(car.transform.position, wreck.position);
	}

	[Fact]
	public void DefenseRobotWalksOnlyInPlayAndIsLostWhenEnemiesDestroyIt()
	{
		if (Isolated()) return;
		GameContextModel.Instance.tut_all_is_finish = true;
		GameContextModel.Instance.mission_new_mission = "MissionInfo_03";
		StartMenu();
		Choose(3);
		// Two seconds on the loading screen, before the tap, during which the robot must not move
		// from the hero's position.
		Engine.Run(2);
		var robot = AIContext.Instance.ProtectedItem.transform;
		Assert.Equal(AIContext.Instance.Hero.transform.position, robot.position);
		Click("UIRootLoading/UI_loading01/loading");
		Hero().BaseData.Hp = Hero().BaseData.HpLimit = 10000;
		Engine.Run(10);
		// Once in play the robot walks ahead of the hero along z; after 25 s in all, the enemies
		// have destroyed it and the mission is failed.
		Assert.True(robot.position.z > AIContext.Instance.Hero.transform.position.z);
		Assert.False(GameContextModel.Instance.og_robot_end);
		Assert.False(Showing("UI_failandsuccess01"));
		Engine.Run(15);
		Assert.True(GameContextModel.Instance.og_protectItem_hp <= 0);
		Assert.Equal("MISSION FAILED", Label(Result + "txttitle"));
	}

	[Fact]
	public void PauseShowsTheTasksResumesRestartsAndGoesBack()
	{
		if (Isolated()) return;
		Play(1);
		// One kill out of five, so the pause lists the task as 1/5.
		AIContext.Instance.Monsters[0].GetCachedComponent<BattleAgent>().BaseData.Hp = 0;
		Engine.Run(0.2f);
		Click(Hud + "panel01/stop01");
		Assert.True(Showing("UI_pause01"));
		// The pause is a dialog over the HUD, so timeScale is 0 until resume.
		Assert.Equal(0, Time.timeScale);
		Assert.Equal("DAY 1", Label("UIRoot/UI_pause01/txtmissionname"));
		Assert.Equal("Kill 5 enemies", Label("UIRoot/UI_pause01/task02/txttaskname"));
		Assert.Equal("1/5", Label("UIRoot/UI_pause01/task02/txttaskvalue"));
		Assert.Equal("star04", Find("UIRoot/UI_pause01/task01/star").UISprite().spriteName);
		Click("UIRoot/UI_pause01/resume_button");
		Assert.False(Showing("UI_pause01"));
		Assert.Equal(1, Time.timeScale);
		Click(Hud + "panel01/stop01");
		// Restart reloads the mission to its loading screen; after the tap the kill count is back
		// to 0.
		Click("UIRoot/UI_pause01/restart_button");
		Engine.Run(1);
		Click("UIRootLoading/UI_loading01/loading");
		Assert.True(Showing("UI_shooting01"));
		Assert.Equal(0, GameContextModel.Instance.og_enemy_killed);
		Click(Hud + "panel01/stop01");
		Click("UIRoot/UI_pause01/back_button");
		Engine.Run(1);
		Assert.Equal("Menu", Application.loadedLevelName);
		Assert.True(Showing("UI_mission01"));
	}

	[Fact]
	public void WinShowsCompleteWithStarsPaysUnlocksAndLevelsUp()
	{
		if (Isolated()) return;
		Play(1);
		Hero().BaseData.Hp = Hero().BaseData.HpLimit = 10000;
		KillAll();
		// Bags are read from the HUD before the result and compared with the sum of the
		// comma-separated counts in crates_storage_count; for example "1,2" sums to 3.
		int bags = Int(Hud + "panel01/txtbag");
		Engine.Run(8);
		Assert.Equal("MISSION COMPLETE", Label(Result + "txttitle"));
		Assert.All(new[] { 1, 2, 3 }, s => Assert.Equal("star03", Find(Result + "star0" + s).UISprite().spriteName));
		// A first win of mission 1 pays 180 bucks, shown on the result as well.
		Assert.Equal(180, GameContextModel.Instance.bucks);
		Assert.Equal(180, Int(Result + "txtcashvalue"));
		Assert.Equal("MissionInfo_02", GameContextModel.Instance.mission_new_mission);
		Assert.Equal("3", GameContextModel.Instance.mission_stars);
		Assert.Equal("MissionInfo_01", GameContextModel.Instance.list_mission_completed);
		Assert.Equal(bags, StringHelper.GetSplitList(GameContextModel.Instance.crates_storage_count, ",").Sum(int.Parse));
		// 270 exp from level 1 makes level 3; its reward is paid once.
		Assert.True(Showing("UI_levelup01"));
		Assert.Equal("3", Label("UIRoot/UI_levelup01/txtlvvalue"));
		Assert.True(Showing("UI_enjoy01"));
		Click("UIRoot/UI_enjoy01/close");
		Click("UIRoot/UI_failandsuccess01/ok_button");
		// The golds reach 10 only once ok_button is clicked, and Engine.Run(1) then brings up
		// mission 2's loading screen.
		Assert.Equal(10, GameContextModel.Instance.golds);
		Engine.Run(1);
		Assert.Equal("MissionInfo_02", GameContextModel.Instance.current_mission_ID);
		Assert.True(Find("UIRootLoading/UI_loading01/txttaptostart").activeSelf);
	}

	[Fact]
	public void WinWaitsForItsDelayAndAReplayPaysHalf()
	{
		if (Isolated()) return;
		GameContextModel.Instance.list_mission_completed = "MissionInfo_01";
		Play(1);
		Hero().BaseData.Hp = Hero().BaseData.HpLimit = 10000;
		KillAll();
		// The result appears between 1.2 s and 1.7 s after the last kill.
		Engine.Run(1.2f);
		Assert.False(Showing("UI_failandsuccess01"));
		Engine.Run(0.5f);
		Assert.True(Showing("UI_failandsuccess01"));
		Engine.Run(8);
		// With MissionInfo_01 already completed, the pay is half of the first win: 180 / 2 = 90.
		Assert.Equal(90, GameContextModel.Instance.bucks);
	}

	[Fact]
	public void LossShowsFailedPaysAFifthAndUpgradeOpensTheWeapons()
	{
		if (Isolated()) return;
		Play(1);
		// One enemy is killed before the hero dies, so the loss pay and exp come from a run with
		// one kill.
		AIContext.Instance.Monsters[0].GetCachedComponent<BattleAgent>().BaseData.Hp = 0;
		Engine.Run(0.2f);
		Hero().BaseData.Hp = 0;
		Engine.Run(8);
		Assert.Equal("MISSION FAILED", Label(Result + "txttitle"));
		Assert.Equal(4, GameContextModel.Instance.bucks);
		Assert.Equal(6, GameContextModel.Instance.exp_current);
		Assert.False(Find(Result + "ok_button").activeSelf);
		Assert.Equal("MissionInfo_01", GameContextModel.Instance.mission_new_mission);
		Click(Result + "upgrade");
		Engine.Run(1);
		Assert.True(Showing("UI_weapon01"));
	}

	[Fact]
	public void BloodRisesOnAHitAndFadesOut()
	{
		if (Isolated()) return;
		Play(1);
		// The hero is moved far from every enemy, so the only damage is the 10 taken here.
		AIContext.Instance.Hero.transform.position = Vector3.one * 1000;
		Hero().BaseData.Hp -= 10;
		Engine.Run(0.2f);
		// Shortly after the hit the Bloods panel is almost opaque; within 7 s it fades to 0.
		Assert.InRange(Find("UIRoot/Bloods").UIPanel().alpha, 0.9f, 1f);
		Engine.Run(7);
		Assert.True(Find("UIRoot/Bloods").UIPanel().alpha <= 0);
	}
}
