/*
 * Drives a mission start through the game's own action dispatch, then checks the shooting screen
 * and the path an enemy takes when a skill kills it. StartMission sets the tutorial flag, starts
 * the menu and sets MissionInfo_01 as the current mission. It then dispatches the before-loading
 * and loading actions and taps the loading screen, running the engine between steps. Both tests
 * call it first, after returning at once when Isolated() is true.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ShootingTests : World
{
	/// <summary>Plays MissionInfo_01 from the menu as the mission screen starts it, past the tutorial.</summary>
	static void StartMission()
	{
		// Set before StartMenu, so the menu starts with the tutorial flag already on.
		GameContextModel.Instance.tut_all_is_finish = true;
		StartMenu();
		GameContextModel.Instance.current_mission_ID = "MissionInfo_01";
		new UFAction("Action_BeforeLoading").PriorityHigh().Dispatch();
		new UFAction("Action_Loading").AddProp("showAfterLoading", "UI_shooting01").AddProp("sceneName", "Main").AddProp("useTap", true).AddProp("isInGame", true).PriorityHigh().Dispatch();
		Engine.Run(2);
		Click("UIRootLoading/UI_loading01/loading");
		Engine.Run(3);
	}

	[Fact]
	public void StartedMissionShowsAFullMagazineAndSpawnsItsFirstEnemy()
	{
		if (Isolated()) return;
		StartMission();
		Assert.True(Showing("UI_shooting01"));
		// The expected magazine comes from the hero's first gun: its item record gives a
		// Weapon_ID, and that weapon's current-level cart count is shown twice, so 12 would read
		// "12/12".
		var gun = StaticDataManager.Instance.Weapon.Data.First(e => e.ID == StaticDataManager.Instance.ItemInfo.Data.First(i => i.ID == GameContextModel.Instance.hero_gun1_ID).Weapon_ID);
		var rounds = InfoModelHelper.GetWeaponCurrentLevelCart(gun);
		Assert.Equal(rounds + "/" + rounds, Label("UIRoot/UI_shooting01/changegun/txtbullets"));
		Assert.NotEmpty(AIContext.Instance.Monsters);
	}

	[Fact]
	public void EnemyKilledBySkillIsCountedAndRemoved()
	{
		if (Isolated()) return;
		StartMission();
		var enemy = AIContext.Instance.Monsters[0];
		var car = new GameObject("car").AddComponent<BattleAgent>();
		car.transform.position = enemy.transform.position;
		car.BaseData.dmg = 100000;
		car.BaseData.dmg_range = 1;
		// The victims are gathered before the skill fires, so the list still holds the enemies
		// that the blast must count and then remove from Monsters.
		var victims = AIContext.Instance.GetClosedEnemiesByDistnace(car.gameObject, 1);
		new Skill("skill_bang", SkillCastorType.Item).Emit(car);
		Engine.Run(0.2f);
		Assert.Contains(enemy, victims);
		Assert.Equal(victims.Count, GameContextModel.Instance.og_enemy_killed);
		Assert.Empty(victims.Intersect(AIContext.Instance.Monsters));
	}
}
