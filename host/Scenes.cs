// The scene table: what each scene carries, as the Unity editor would have laid it out. The tests
// load the same scenes.
using UnityEngine;

public static class Scenes
{
	/// <summary>Set when the host starts in the shooting scene, to play it alone as the editor does.</summary>
	public static bool mainAlone;

	public static void Fill()
	{
		Engine.Scenes["Menu"] = Engine.Scenes["Menu_Low"] = MenuScene;
		Engine.Scenes["Main"] = Engine.Scenes["Main_Low"] = MainScene;
	}

	static void MenuScene()
	{
		// The offer's countdown is drawn on its button.
		GameObject.Find("UIRoot/UI_main01/limited/txtlimited");
		// The 3-D menu's props open their screens, as wired in the editor.
		Prop("CombinedMenu/Touch_Map", "UI_mission01");
		// Menu_Low leaves out the parts of the screens that only Menu registers.
		if (Application.loadedLevelName == "Menu")
		{
			// The weapon screen's drop targets are found by their tags, where nothing else stands.
			Tag("UIRoot/UI_weapon01/showman/gunbox01", "HandgunBox", 10);
			Tag("UIRoot/UI_weapon01/showman/gunbox02", "OtherGunBox1", 12);
			Tag("UIRoot/UI_weapon01/showman/supportbox01", "SupportBox1", 14);
			Tag("UIRoot/UI_weapon01/showman/supportbox02", "SupportBox2", 16);
			// Screen parts that the holders find by name and the tutorial by their full paths.
			foreach (var part in new[] { "UI_shop01/panel01/content/crates/crate1", "UI_shop01/panel01/content/crates/crate2", "UI_shop01/panel01/content/crates/crate3", "UI_shop01/panel01/content/weapons/weapon1", "UI_shop01/panel01/content/weapons/weapon2", "UI_shop01/panel01/content/weapons/weapon3", "UI_weapon01/gunlist/weaponListView", "UI_weapon01/gunlist/supportListView", "UI_weapon01/gunlist/supportlisttitlebg", "UI_shopinfo01/part1/txtpart1name", "UI_shopinfo01/part1/txtpart1count", "UI_shopinfo01/part1/part1bg" })
			{
				GameObject.Find("UIRoot/" + part);
			}
			Prop("CombinedMenu/Touch_Gun", "UI_weapon01");
			Prop("CombinedMenu/Touch_Skill", "UI_skill01");
		}
		var scene = new GameObject(Application.loadedLevelName);
		scene.AddComponent<UIRouterFilterTiming>();
		scene.AddComponent<TickManager>();
		scene.AddComponent<FluxMenu>();
	}

	static void MainScene()
	{
		var hero = new GameObject("Hero") { tag = "Hero" };
		hero.AddComponent<Rigidbody>();
		hero.AddComponent<HeroAnimation>();
		hero.AddComponent<BattleAgent>();
		new GameObject("__GameInit").AddComponent<GameInit>().enabled = false;
		var scene = new GameObject(Application.loadedLevelName);
		scene.AddComponent<UIRouterFilterTiming>();
		scene.AddComponent<TickManager>();
		scene.AddComponent<SkyColorManager>();
		scene.AddComponent<MapGenerater>();
		var ai = scene.AddComponent<AIContext>();
		// Main is the high-quality scene, Main_Low the low one.
		ai.runLevel = Application.loadedLevelName == "Main_Low" ? RunLevel.Low : RunLevel.High;
		ai.Hero = hero;
		ai.MonsterPrefab = (GameObject)Resources.Load("Prefab/Monster");
		ai.MonsterHpPrefab = (GameObject)Resources.Load("UIPart/MonsterHp");
		ai.MonsterHUDPrefab = (GameObject)Resources.Load("UIPart/MonsterHUD");
		// Played alone, the scene starts its own screens and chain; loaded from the menu, it has them.
		if (mainAlone)
		{
			mainAlone = false;
			scene.AddComponent<FluxShooting>();
		}
	}

	static void Prop(string path, string screen)
	{
		UIEventListener.Get(GameObject.Find(path)).onClick = go => Menu3DManager.Go(screen);
	}

	static void Tag(string path, string tag, float x)
	{
		var go = GameObject.Find(path);
		go.tag = tag;
		go.transform.position = new Vector3(x, 0, 0);
	}
}
