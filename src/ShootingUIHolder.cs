using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// In-game HUD: ammo and reload, hero HP, supports and their cool-downs, trial gun, mission clock,
/// collection and bags from ShootingStore; its controls send the player's actions: gun change,
/// reload, pause, the two supports, the move stick and the fire stick.
/// </summary>
public class ShootingUIHolder : UFUIHolder<ShootingUIHolder>
{
	private GameObject root;

	private GameObject changegun;

	private GameObject changebullets;

	private GameObject txtbullets;

	private GameObject bulletprogress;

	private GameObject txtreload;

	private GameObject testgun;

	private GameObject stop01;

	private GameObject p1blood01;

	private GameObject txthp;

	private GameObject txttime;

	private GameObject txtcollection;

	private GameObject txtbag;

	private GameObject txtxp;

	private GameObject skillbt01;

	private GameObject txtcount01;

	private GameObject coldtime01;

	private GameObject txtcoldtime01;

	private GameObject skillbt02;

	private GameObject txtcount02;

	private GameObject coldtime02;

	private GameObject txtcoldtime02;

	private GameObject move01;

	private GameObject move02;

	/// <summary>
	/// Walking speed of the hero while the move stick is held, in units a second.
	/// </summary>
	private const float heroSpeed = 5f;

	private bool moving;

	private bool firing;

	private bool controlRunning;

	/// <summary>
	/// Set when a shot is sent and cleared by the store's next change, so held fire never queues
	/// more shots than the store takes.
	/// </summary>
	private bool shotPending;

	[Binding]
	private int support1Count;

	[Binding]
	private int support2Count;

	[Binding]
	private BattleAgent heroBattleAgent;

	[Binding]
	private bool isChangeTime;

	[Binding]
	private int bagCount;

	[Binding]
	private float bulletProgress;

	[Binding]
	private string gunID;

	[Binding]
	private string collectionStr;

	[Binding]
	private bool isColdTime;

	[Binding]
	private float coldTimeleft;

	[Binding]
	private float support01Progress;

	[Binding]
	private float support02Progress;

	[Binding]
	private bool isSupport01ColdTime;

	[Binding]
	private bool isSupport02ColdTime;

	[Binding]
	private int support01ColdTimeLeft;

	[Binding]
	private int support02ColdTimeLeft;

	[Binding]
	private string bulletStr;

	[Binding]
	private bool isCollection;

	[Binding]
	private int og_xp;

	[Binding]
	private Dictionary<string, ItemInfoModel> gpToIIM;

	[Binding]
	private bool isTestGunTime;

	[Binding]
	private float testGunProgress;

	public override void Init()
	{
		var uiRoot = GameObject.Find("UIRoot");
		root = uiRoot.FindChild("UI_shooting01");
		// Paths are walked one name at a time, so each object sits where TutManager looks for it.
		changegun = GetRoot().FindChild("changegun");
		changebullets = changegun.FindChild("changebullets");
		txtbullets = changegun.FindChild("txtbullets");
		bulletprogress = changegun.FindChild("bulletprogress");
		txtreload = changegun.FindChild("txtreload");
		testgun = changegun.FindChild("testgun");

		var panel01 = GetRoot().FindChild("panel01");
		stop01 = panel01.FindChild("stop01");
		p1blood01 = panel01.FindChild("p1blood01");
		txthp = panel01.FindChild("txthp");
		txttime = panel01.FindChild("txttime");
		txtcollection = panel01.FindChild("txtcollection");
		txtbag = panel01.FindChild("txtbag");
		txtxp = panel01.FindChild("txtxp");

		var panel02 = GetRoot().FindChild("panel02");
		var skillbox = panel02.FindChild("skillbox");
		var skill01 = skillbox.FindChild("skill01");
		skillbt01 = skill01.FindChild("skillbt01");
		txtcount01 = skill01.FindChild("txtcount");
		coldtime01 = skill01.FindChild("coldtime");
		txtcoldtime01 = skill01.FindChild("txtcoldtime");
		var skill02 = skillbox.FindChild("skill02");
		skillbt02 = skill02.FindChild("skillbt02");
		txtcount02 = skill02.FindChild("txtcount");
		coldtime02 = skill02.FindChild("coldtime");
		txtcoldtime02 = skill02.FindChild("txtcoldtime");

		move01 = panel02.FindChild("movebg").FindChild("move01");
		move02 = panel02.FindChild("movebg1").FindChild("move02");

		// A new level stops every run of the old one, the stick loop included.
		moving = false;
		firing = false;
		controlRunning = false;
		shotPending = false;

		// The gun button inside the ammo box changes the gun (the tutorial points at it for that);
		// the ammo box around it reloads.
		UIEventListener.Get(changebullets).onClick = (go) => {
			new UFAction("Action_ChangeGun").Dispatch();
		};

		UIEventListener.Get(changegun).onClick = (go) => {
			new UFAction("Action_ReloadBullets").Dispatch();
		};

		UIEventListener.Get(stop01).onClick = (go) => {
			new UFAction("Action_ShowDialog").AddProp("currentShow", "UI_pause01").PriorityHigh().Dispatch();
		};

		// A support cannot be used again while its cool-down runs.
		UIEventListener.Get(skillbt01).onClick = (go) => {
			if (!isSupport01ColdTime)
			{
				new UFAction("Action_UseSupport01").Dispatch();
			}
		};

		UIEventListener.Get(skillbt02).onClick = (go) => {
			if (!isSupport02ColdTime)
			{
				new UFAction("Action_UseSupport02").Dispatch();
			}
		};

		// Added to, not replaced: the tutorial adds its own handlers to the sticks.
		UIEventListener.Get(move01).onPress += (go, state) => {
			moving = state;
			startControl();
		};

		UIEventListener.Get(move02).onPress += (go, state) => {
			firing = state;
			startControl();
		};

		UFStore<ShootingStore>.Instance.AddChangeListener(OnUpdate);
	}

	private void startControl()
	{
		if ((moving || firing) && !controlRunning)
		{
			AIContext.Instance.Run(control());
		}
	}

	/// <summary>
	/// Runs while a stick is held. The move stick walks the hero to what lies ahead: the nearest
	/// enemy, else the nearest thing to open or pick up, else the open door of the current part. The
	/// fire stick turns the hero to the nearest enemy and shoots at the current gun's frequency
	/// (shots a second), except while reloading or while its last shot is still waiting for the
	/// store.
	/// </summary>
	private IEnumerator control()
	{
		controlRunning = true;
		float lastFire = float.MinValue;
		while (moving || firing)
		{
			var hero = GameObject.FindGameObjectWithTag("Hero");
			var enemy = AIContext.Instance.GetClosedEnemy(hero);

			if (moving)
			{
				int part = AIContext.Instance.currentPartIndex - 1;
				GameObject target = enemy ? enemy : nearestPickUp(hero);
				if (!target && AIContext.Instance.MapDoors.Count > part && AIContext.Instance.MapDoors[part].IsOpen && !AIContext.Instance.MapDoors[part].Used)
				{
					target = AIContext.Instance.MapDoors[part].gameObject;
				}
				if (target)
				{
					var position = target.transform.position;
					position.y = hero.transform.position.y;
					hero.transform.LookAt(position);
					hero.transform.position = Vector3.MoveTowards(hero.transform.position, position, heroSpeed * Time.deltaTime);
				}
			}

			if (firing)
			{
				if (enemy)
				{
					var position = enemy.transform.position;
					position.y = hero.transform.position.y;
					hero.transform.LookAt(position);
				}
				if (!isColdTime && !shotPending && Time.time - lastFire >= 1f / InfoModelHelper.GetWeaponCurrentLevelFrequency(currentWeapon()))
				{
					lastFire = Time.time;
					shotPending = true;
					new UFAction("Action_Shooting").Dispatch();
				}
			}

			yield return null;
		}
		controlRunning = false;
	}

	/// <summary>
	/// The nearest thing the hero opens or picks up by walking to it: a trash container not yet
	/// opened or a trial gun box; null when there is none.
	/// </summary>
	private GameObject nearestPickUp(GameObject hero)
	{
		return Object.FindObjectsOfType(typeof(TrashManager)).Cast<Behaviour>().Where(e => e.enabled)
			.Concat(Object.FindObjectsOfType(typeof(TestBoxManager)).Cast<Behaviour>())
			.Select(e => e.gameObject)
			.OrderBy(e => (e.transform.position - hero.transform.position).magnitude)
			.FirstOrDefault();
	}

	/// <summary>
	/// The weapon row of the gun in hand; the trial gun is not among the equipped items, and its
	/// weapon row has the item's ID, as ShootingStore looks it up.
	/// </summary>
	private WeaponInfoModel currentWeapon()
	{
		if (gpToIIM.ContainsKey(gunID))
		{
			return StaticDataManager.Instance.Weapon.Data.Where(e => e.ID == gpToIIM[gunID].Weapon_ID).First();
		}
		return StaticDataManager.Instance.Weapon.Data.Where(e => e.ID == gunID).First();
	}

	public IEnumerator OnUpdate(Dictionary<string, object> state)
	{
		BindingUtils.Bind(state, this);
		shotPending = false;

		txtbullets.UILabel().text = bulletStr;
		bulletprogress.UISprite().fillAmount = bulletProgress;
		// Seconds left of the reload, e.g. "1.3".
		if (isColdTime)
		{
			txtreload.Show();
			txtreload.UILabel().text = coldTimeleft.ToString("0.0");
		}
		else
		{
			txtreload.Hide();
		}
		if (isTestGunTime)
		{
			testgun.Show();
			testgun.UISprite().fillAmount = testGunProgress;
		}
		else
		{
			testgun.Hide();
		}

		p1blood01.UISprite().fillAmount = heroBattleAgent.BaseData.Hp / heroBattleAgent.BaseData.HpLimit;
		txthp.UILabel().text = (int)heroBattleAgent.BaseData.Hp + "/" + (int)heroBattleAgent.BaseData.HpLimit;

		// The clock shows the mission time from its first tick, e.g. 75 s gives "01:15".
		if (isChangeTime)
		{
			txttime.Show();
			int seconds = (int)GameContextModel.Instance.og_time_used;
			txttime.UILabel().text = (seconds / 60).ToString("00") + ":" + (seconds % 60).ToString("00");
		}
		else
		{
			txttime.Hide();
		}

		if (isCollection)
		{
			txtcollection.Show();
			txtcollection.UILabel().text = collectionStr;
		}
		else
		{
			txtcollection.Hide();
		}
		txtbag.UILabel().text = bagCount.ToString();
		txtxp.UILabel().text = og_xp.ToString();

		txtcount01.UILabel().text = support1Count.ToString();
		coldtime01.UISprite().fillAmount = support01Progress;
		if (isSupport01ColdTime)
		{
			txtcoldtime01.Show();
			txtcoldtime01.UILabel().text = support01ColdTimeLeft.ToString();
		}
		else
		{
			txtcoldtime01.Hide();
		}

		txtcount02.UILabel().text = support2Count.ToString();
		coldtime02.UISprite().fillAmount = support02Progress;
		if (isSupport02ColdTime)
		{
			txtcoldtime02.Show();
			txtcoldtime02.UILabel().text = support02ColdTimeLeft.ToString();
		}
		else
		{
			txtcoldtime02.Hide();
		}

		yield return 0;
	}

	public override GameObject GetRoot()
	{
		return root;
	}
}
