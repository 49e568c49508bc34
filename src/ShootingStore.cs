/*
 * Runs the in-level shooting state that the UI is bound to. Execute takes named actions, changes
 * the [Binding] fields and yields EmitChange so the bound view sees each new state; GetInitState
 * supplies the first snapshot. BeforeStartScene resets per-run stats in GameContextModel, loads
 * gun and support data through UpdateGunInfos, waits for the map's start part and places the hero.
 * Rounds are kept per gun in currentGunBullets; firing empties them and starts the countdown
 * coroutine, which refills the gun in hand. Supports and the trial gun each run their own timer
 * coroutine through AIContext.Run. Actions stop a running timer by setting its force flag and,
 * where needed, waiting until the coroutine clears it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

public class ShootingStore : UFStore<ShootingStore>
{

    /// <summary>
    /// Static, so it lives outside store state. BeforeStartScene sets it, and
    /// Action_HandleViewInside_UI_shooting01 runs BeforeStartScene only while it is still false.
    /// </summary>
    public static bool IsStartScene = false;

    private int boxCount;

    private float remainingBullets;

    private bool shooting;

    /// <summary>
    /// Uses left for each support slot. BeforeStartScene reads them from list_own_supports_num, and
    /// each use lowers them and writes the new value back.
    /// </summary>
    [Binding]
    private int support1Count;

    [Binding]
    private int support2Count;

    private float health = 1;

    private float remainingTime = 60;

    private float lastFireTime = -1;

    [Binding]
    private GunPose gunPose;

    [Binding]
    private bool isShooting = false;

    [Binding]
    private BattleAgent heroBattleAgent;

    [Binding]
    private bool isChangeTime;

    [Binding]
    private int bagCount;

    /// <summary>
    /// Full magazine size of the gun in hand, taken from the weapon's current level wherever a
    /// regular gun is selected, reloaded or started with. It is the denominator of bulletStr.
    /// </summary>
    private int currentCart = 7;

    /// <summary>
    /// Pickups this level. Action_StartScene zeroes it, and Action_GetCollection compares it with
    /// the mission's drop_count.
    /// </summary>
    private int collectionCount;

    /// <summary>
    /// Rounds left divided by the current-level magazine size, from 0 to 1; for example, 3 of 7
    /// gives about 0.43. It is set to 0 while reloading and while the trial gun fires.
    /// </summary>
    [Binding]
    private float bulletProgress;

    [Binding]
    private string gunID = GameContextModel.Instance.hero_gun1_ID;

    [Binding]
    private string collectionStr = "0/0";

    /// <summary>
    /// True while the reload countdown runs. It blocks manual reloads and the extra reload start in
    /// Action_Shooting, and it makes gun switches ask the reload to stop.
    /// </summary>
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

    /// <summary>
    /// Rounds left per regular gun, keyed by item ID. UpdateGunInfos fills each one to a full
    /// magazine, and only keys present in gpToWm are ever written.
    /// </summary>
    [Binding]
    private Dictionary<string, int> currentGunBullets = new Dictionary<string, int>();

    /// <summary>
    /// Shown as rounds over magazine size, for example 6/7, or as INF/INF while the trial gun is
    /// held.
    /// </summary>
    [Binding]
    private string bulletStr = "0/0";

    [Binding]
    private bool isCollection;

    [Binding]
    private bool isFirstSinceStartGame;

    [Binding]
    private int og_xp;

    /// <summary>
    /// A one-change pulse: Action_UpdateOgXp sets it, emits, then clears it.
    /// </summary>
    [Binding]
    private bool isUpdateOgXp;

    /// <summary>
    /// Weapon data of the equipped regular guns, keyed by item ID. Its key order decides the next
    /// gun in Action_ChangeGun, and testGunCountdown uses the same order to find a gun's pose.
    /// </summary>
    Dictionary<string, WeaponInfoModel> gpToWm = new Dictionary<string, WeaponInfoModel>();

    /// <summary>
    /// Weapon data of the two equipped supports, keyed by support item ID. It is read for cooldown
    /// times, skill IDs and usage stats.
    /// </summary>
    Dictionary<string, WeaponInfoModel> gpToSupport = new Dictionary<string, WeaponInfoModel>();

    [Binding]
    private Dictionary<string, ItemInfoModel> gpToIIM = new Dictionary<string, ItemInfoModel>();

    /// <summary>
    /// Weapon and item rows of the trial gun, looked up in Action_UseTestGun. They supply the
    /// firing sound, the usage tag and the trial's duration.
    /// </summary>
    private WeaponInfoModel testGunWM;

    private ItemInfoModel testGunIIM;

    /// <summary>
    /// The gun held before the trial started; testGunCountdown switches back to it.
    /// </summary>
    private string prevGun;

    /// <summary>
    /// True while testGunCountdown runs. Action_UseTestGun reads it to decide whether a trial must
    /// be stopped first.
    /// </summary>
    [Binding]
    private bool isTestGunTime;

    /// <summary>
    /// Each force flag asks its coroutine to leave the loop, and each coroutine clears its own flag
    /// on exit. The support and trial actions wait for that clearing before going on.
    /// </summary>
    private bool forceCloseCountdown;

    private bool forceSupport01CloseCountdown;

    private bool forceSupport02CloseCountdown;

    private bool forceTestGunCloseCountdown;

    [Binding]
    private float testGunProgress;

    public ShootingStore()
    {
	}

    /// <summary>
    /// Reload timer for the gun in hand. It plays the reload animation, shows an empty magazine and
    /// counts the weapon's cold time down, sped up by skill_quick_reload. It refills only if the
    /// timer ran out rather than being stopped. Example: a cold time of 2 with skill_quick_reload
    /// 0.5 runs at speed 1.5 and takes about 1.33 seconds.
    /// </summary>
    IEnumerator countdown()
    {
        HeroAnimation ha = AIContext.Instance.Hero.GetCachedComponent<HeroAnimation>();
        ha.StartReload();

        isColdTime = true;
        bulletProgress = 0;
        // currentCart here still holds the size from the last gun selection; it is recomputed only
        // when the refill happens.
        bulletStr = 0 + "/" + currentCart;

        yield return EmitChange();
        
        float t = InfoModelHelper.GetWeaponCurrentLevelColdTime(gpToWm[gunID]);

        coldTimeleft = t;
        while (t > 0)
        {
            // Set when a gun change, the trial gun or the trial's end takes over. Leaving here
            // keeps t above zero, so the refill below is skipped.
            if (forceCloseCountdown)
                break;
            
            // Each frame removes deltaTime scaled by 1 + skill_quick_reload, so a bonus of 0
            // counts in real time.
            t -= Time.deltaTime * (1+GameContextModel.Instance.skill_quick_reload);
            coldTimeleft = t;
            yield return EmitChange();
        }
        isColdTime = false;
        coldTimeleft = t;

        // Refills whichever gun is in hand when the timer ends, and only if it is a regular gun.
        // An early exit leaves t positive and fills nothing.
        if (gpToWm.ContainsKey(gunID) && t < 0) {
            currentGunBullets[gunID] = InfoModelHelper.GetWeaponCurrentLevelCart(gpToWm[gunID]);

            currentCart = InfoModelHelper.GetWeaponCurrentLevelCart(gpToWm[gunID]);
            bulletProgress = currentGunBullets[gunID] * 1f / InfoModelHelper.GetWeaponCurrentLevelCart(gpToWm[gunID]);
            bulletStr = currentGunBullets[gunID] + "/" + currentCart;
        }

        // Cleared on every exit so that a stop request cannot carry over to the next reload.
        forceCloseCountdown = false;
        _.Log("countdown:", gunID);

        yield return EmitChange();

        AIContext.Instance.Hero.GetCachedComponent<HeroAnimation>().StopReload();
    }

    /// <summary>
    /// Cooldown display for support slot 1. The cold time is cut to whole seconds before counting,
    /// while support01Progress divides by the uncut time. Example: a cold time of 7.8 starts at t =
    /// 7 with progress about 0.9, then falls toward 0; support01ColdTimeLeft shows the integer part
    /// of t.
    /// </summary>
    IEnumerator support01Countdown()
    {
        isSupport01ColdTime = true;
        support01Progress = 0;

        yield return EmitChange();

        float t = (int)InfoModelHelper.GetWeaponCurrentLevelColdTime(gpToSupport[GameContextModel.Instance.hero_support1_ID]);
        support01ColdTimeLeft = (int)t;
        while (t > 0)
        {
            if (forceSupport01CloseCountdown)
                break;

            t -= Time.deltaTime;
            support01ColdTimeLeft = (int)t;
            support01Progress = t / InfoModelHelper.GetWeaponCurrentLevelColdTime(gpToSupport[GameContextModel.Instance.hero_support1_ID]);

            yield return EmitChange();
        }
        // Clearing the flag releases Action_UseSupport01, which polls it before starting a new
        // cooldown.
        forceSupport01CloseCountdown = false;
        isSupport01ColdTime = false;
        support01ColdTimeLeft = 0;
        // support01ColdTimeLeft is 0 at this point, so the progress ends at 0.
        support01Progress = support01ColdTimeLeft / InfoModelHelper.GetWeaponCurrentLevelColdTime(gpToSupport[GameContextModel.Instance.hero_support1_ID]);

        yield return EmitChange();
    }

    /// <summary>
    /// Same timer as support01Countdown, for the second support slot, with its own fields and force
    /// flag.
    /// </summary>
    IEnumerator support02Countdown()
    {
        isSupport02ColdTime = true;
        support02Progress = 0;

        yield return EmitChange();

        float t = (int)InfoModelHelper.GetWeaponCurrentLevelColdTime(gpToSupport[GameContextModel.Instance.hero_support2_ID]);
        support02ColdTimeLeft = (int)t;
        while (t > 0)
        {
            if (forceSupport02CloseCountdown)
                break;

            t -= Time.deltaTime;
            support02ColdTimeLeft = (int)t;
            support02Progress = t / InfoModelHelper.GetWeaponCurrentLevelColdTime(gpToSupport[GameContextModel.Instance.hero_support2_ID]);

            yield return EmitChange();
        }
        forceSupport02CloseCountdown = false;
        isSupport02ColdTime = false;
        support02ColdTimeLeft = 0;
        support02Progress = support02ColdTimeLeft / InfoModelHelper.GetWeaponCurrentLevelColdTime(gpToSupport[GameContextModel.Instance.hero_support2_ID]);

        yield return EmitChange();
    }

    /// <summary>
    /// Holds the trial gun for testGunWM.duration seconds while testGunProgress falls from 1 to 0,
    /// then switches back to prevGun. The pose is found by prevGun's position in gpToWm, and the
    /// display is rebuilt from that gun's saved rounds. A reload still running is asked to stop at
    /// the end.
    /// </summary>
    IEnumerator testGunCountdown()
    {
        isTestGunTime = true;
        testGunProgress = 1;

        yield return EmitChange();

        float t = testGunWM.duration;
        while (t > 0)
        {
            if (forceTestGunCloseCountdown)
                break;

            t -= Time.deltaTime;
            testGunProgress = t / testGunWM.duration;
            // Each step waits on its change, one frame, as the support timers do.
            yield return EmitChange();
        }
        // Cleared here so that Action_UseTestGun, which waits on this flag, can go on.
        forceTestGunCloseCountdown = false;
        isTestGunTime = false;
        testGunProgress = 0;

        // IndexOf gives prevGun's position among the regular guns, used to read its pose from
        // gpToWm's values in the same order.
        int i = gpToWm.Keys.ToList().IndexOf(prevGun);
        gunID = prevGun;
        gunPose = (GunPose)Enum.Parse(typeof(GunPose), gpToWm.Values.ToList()[i].gun_pose);
        GameContextModel.Instance.current_gun = gunID;

        currentCart = InfoModelHelper.GetWeaponCurrentLevelCart(gpToWm[gunID]);

        bulletStr = currentGunBullets[gunID] + "/" + currentCart;

        if (isColdTime)
        {
            forceCloseCountdown = true;
        }

        yield return EmitChange();
    }

    /// <summary>
    /// Rebuilds every lookup from the hero's equipped IDs and fills each gun's magazine to its
    /// current-level size, so calling it also drops rounds left from before. A gun slot with a null
    /// or empty ID is left out. Both support slots are always looked up, and getItemInfoModel
    /// throws if an ID has no row.
    /// </summary>
    public void UpdateGunInfos()
    {
        gpToIIM.Clear();
        gpToWm.Clear();
        gpToSupport.Clear();
        currentGunBullets.Clear();

        if (!string.IsNullOrEmpty(GameContextModel.Instance.hero_gun1_ID))
        {
            gpToIIM[GameContextModel.Instance.hero_gun1_ID] = getItemInfoModel(GameContextModel.Instance.hero_gun1_ID);
            gpToWm[GameContextModel.Instance.hero_gun1_ID] = getWeaponModel(gpToIIM[GameContextModel.Instance.hero_gun1_ID].Weapon_ID);
            currentGunBullets[GameContextModel.Instance.hero_gun1_ID] = InfoModelHelper.GetWeaponCurrentLevelCart(gpToWm[GameContextModel.Instance.hero_gun1_ID]);
        }

        if (!string.IsNullOrEmpty(GameContextModel.Instance.hero_gun2_ID))
        {
            gpToIIM[GameContextModel.Instance.hero_gun2_ID] = getItemInfoModel(GameContextModel.Instance.hero_gun2_ID);
            gpToWm[GameContextModel.Instance.hero_gun2_ID] = getWeaponModel(gpToIIM[GameContextModel.Instance.hero_gun2_ID].Weapon_ID);
            currentGunBullets[GameContextModel.Instance.hero_gun2_ID] = InfoModelHelper.GetWeaponCurrentLevelCart(gpToWm[GameContextModel.Instance.hero_gun2_ID]);
        }

        gpToIIM[GameContextModel.Instance.hero_support1_ID] = getItemInfoModel(GameContextModel.Instance.hero_support1_ID);
        gpToIIM[GameContextModel.Instance.hero_support2_ID] = getItemInfoModel(GameContextModel.Instance.hero_support2_ID);
        gpToSupport[GameContextModel.Instance.hero_support1_ID] = getWeaponModel(gpToIIM[GameContextModel.Instance.hero_support1_ID].Weapon_ID);
        gpToSupport[GameContextModel.Instance.hero_support2_ID] = getWeaponModel(gpToIIM[GameContextModel.Instance.hero_support2_ID].Weapon_ID);
    }

    /// <summary>
    /// Enumerable.First throws InvalidOperationException when no row has the ID, so an unknown ID
    /// stops the caller instead of yielding null.
    /// </summary>
    private WeaponInfoModel getWeaponModel(string id)
    {
        return StaticDataManager.Instance.Weapon.Data.Where(e => e.ID == id).First();
    }

    private ItemInfoModel getItemInfoModel(string id)
    {
        return StaticDataManager.Instance.ItemInfo.Data.Where(e => e.ID == id).First();
    }

    /// <summary>
    /// Prepares a run before the level is played. It resets per-run stats and flags, loads gun and
    /// support data, and takes mission and map settings. It then waits frame by frame until
    /// MapGenerater has built StartPart, and only after that places the hero, sets the light and
    /// reads support stock. The shooting actions read the maps that UpdateGunInfos fills here.
    /// </summary>
    IEnumerator BeforeStartScene()
    {
        IsStartScene = true;

        GameContextModel.PlayCount++;

        UpdateGunInfos();
        
        Skill.ClearCache();

        // Zeroes the per-level tables in place, keeping their lengths.
        Array.Clear(GameContextModel.Instance.group_n_all_killed, 0, GameContextModel.Instance.group_n_all_killed.Length);
        Array.Clear(GameContextModel.Instance.door_n_opened, 0, GameContextModel.Instance.door_n_opened.Length);
        Array.Clear(GameContextModel.Instance.door_n_closed, 0, GameContextModel.Instance.door_n_closed.Length);
        Array.Clear(GameContextModel.Instance.group_n_killed, 0, GameContextModel.Instance.group_n_killed.Length);
        Array.Clear(GameContextModel.Instance.trash_n_opened, 0, GameContextModel.Instance.trash_n_opened.Length);

        GameContextModel.Instance.og_items_get_all = false;
        GameContextModel.Instance.group_all_killed = false;
        GameContextModel.Instance.og_result = false;
        GameContextModel.Instance.og_box_list = string.Empty;
        GameContextModel.Instance.og_combo_count = 0;
        GameContextModel.Instance.og_enemy_count = 0;
        GameContextModel.Instance.og_enemy_killed = 0;
        GameContextModel.Instance.og_hero_hp = 0;
        GameContextModel.Instance.og_hp_left = 0;
        GameContextModel.Instance.og_items_num = 0;
        GameContextModel.Instance.og_protectItem_hp = 1;
        GameContextModel.Instance.og_robot_end = false;
        GameContextModel.Instance.og_time_used = 0;

        GameContextModel.Instance.og_only_assualt = 0;
        GameContextModel.Instance.og_only_handgun = 0;
        GameContextModel.Instance.og_only_shotgun = 0;
        GameContextModel.Instance.og_only_sniper = 0;

        GameContextModel.Instance.og_assualt_used = false;
        GameContextModel.Instance.og_handgun_used = false;
        GameContextModel.Instance.og_shotgun_used = false;
        GameContextModel.Instance.og_sniper_used = false;

        GameContextModel.Instance.og_ray_used = false;
        GameContextModel.Instance.og_lighter_used = false;
        GameContextModel.Instance.og_gatling_used = false;

        GameContextModel.Instance.og_mine_used = 0;
        GameContextModel.Instance.og_sentry_used = 0;

        AIContext.Instance.CurrentXp = 0;
        AIContext.Instance.CurrentBucks = 0;

        isSupport01ColdTime = false;
        isSupport02ColdTime = false;
        isTestGunTime = false;

        bagCount = 0;
        og_xp = 0;

        isColdTime = false;

        // Until the main tutorial is done, the first gun and a fixed support stock list are
        // forced.
        if (!GameContextModel.Instance.tut_main_is_finish)
        {
            GameContextModel.Instance.current_gun = GameContextModel.Instance.hero_gun1_ID;
            GameContextModel.Instance.list_own_supports_num = "3,3,1,1,3";
        }

        // Sums current-level damage over the regular guns only, since supports are not in gpToWm.
        // Example: guns with 30 and 45 give 75.
        GameContextModel.Instance.total_power = gpToWm.Select(e => InfoModelHelper.GetWeaponCurrentLevelDmg(e.Value)).Sum();

        GameContextModel.Instance.hero_test_gun_ID = string.Empty;

        // A trial gun still saved from a run left during the trial is not equipped either.
        if(string.IsNullOrEmpty(GameContextModel.Instance.current_gun) || !gpToWm.ContainsKey(GameContextModel.Instance.current_gun))
        {
            GameContextModel.Instance.current_gun = GameContextModel.Instance.hero_gun1_ID;
            gunPose = (GunPose)Enum.Parse(typeof(GunPose), gpToWm[GameContextModel.Instance.current_gun].gun_pose);
        }
        else
        {
            gunPose = (GunPose)Enum.Parse(typeof(GunPose), gpToWm[GameContextModel.Instance.current_gun].gun_pose);
        }

        // All four stop requests are cleared so that a request left from an earlier run cannot end
        // a new timer early.
        forceCloseCountdown = false;

        forceSupport01CloseCountdown = false;

        forceSupport02CloseCountdown = false;

        forceTestGunCloseCountdown = false;

        // With UseCurrent set, the mission and map settings already in place are kept; otherwise
        // they come from the saved current mission.
        if (!AIContext.Instance.UseCurrent)
        {
            AIContext.Instance.MissionID = GameContextModel.Instance.current_mission_ID;
        }

        // First throws if no mission row has the ID.
        var mim = StaticDataManager.Instance.MissionInfo.Data.Where(e => e.ID == AIContext.Instance.MissionID).First();

        if(!MapGenerater.Instance.UseCurrent)
        {
            MapGenerater.Instance.MapStart = mim.map_start;
            MapGenerater.Instance.MapDoors = mim.map_gates;
            MapGenerater.Instance.MapPartRefs = mim.map_refs;
            MapGenerater.Instance.InitAngle = mim.init_angle;
        }
            
        MapGenerater.Instance.BeginUpdate = true;

        var Hero = GameObject.FindGameObjectWithTag("Hero");

        // Gravity on, with Y position and X/Z rotation frozen, keeps the hero upright at a fixed
        // height.
        Hero.rigidbody.useGravity = true;

        Hero.rigidbody.constraints = RigidbodyConstraints.FreezePositionY
            | RigidbodyConstraints.FreezeRotationX
            | RigidbodyConstraints.FreezeRotationZ
            ;


        // Yields one frame at a time until the map generator has a start part, which everything
        // below needs.
        while (!MapGenerater.Instance.StartPart)
        {
            yield return null;
        }

        GameContextModel.Instance.og_time_used = 1;

        GameContextModel.Instance.og_enemy_count = 0;

        // Parks the hero at (1000, 1000, 1000) until it is moved to the start point below.
        Hero.transform.position = Vector3.one * 1000;
        Hero.GetCachedComponent<BattleAgent>().AddSkill(new Skill("skill_passive_addhp",SkillCastorType.Item));
        AIContext.Instance.BeginUpdate = true;

        UFUIHolder<BloodsUIHolder>.Instance.ReInit();

        // The light is set only when runLevel is Start. A sky value other than dusk, night or day
        // leaves the light as it was.
        if (AIContext.Instance.runLevel == RunLevel.Start)
        {
            if (mim.sky == "dusk")
            {
                SkyColorManager.Instance.light.color = ColorHelper.Instance.dusk_color;
                SkyColorManager.Instance.light.intensity = ColorHelper.Instance.dusk_light_intensity;
            }
            else if(mim.sky == "night")
            {
                SkyColorManager.Instance.light.color = ColorHelper.Instance.night_color;
                SkyColorManager.Instance.light.intensity = ColorHelper.Instance.night_light_intensity;
            }
            else if(mim.sky == "day")
            {
                SkyColorManager.Instance.light.color = ColorHelper.Instance.day_color;
                SkyColorManager.Instance.light.intensity = ColorHelper.Instance.day_light_intensity;
            }
        }

        // list_own_supports_num is a comma-separated count list whose positions follow the order
        // of support items in ItemInfo, so each slot's count is read at its item's position.
        // Example: if support1 is the third support item and the list reads 2,4,1, support1Count
        // becomes 1.
        var supports = StaticDataManager.Instance.ItemInfo.Data.Where(e => e.type == "support").Select(e => e.ID).ToList();
        var supports_num = StringHelper.GetSplitList(GameContextModel.Instance.list_own_supports_num, ",").Select(e => int.Parse(e)).ToList();

        support1Count = supports_num[supports.IndexOf(GameContextModel.Instance.hero_support1_ID)];
        support2Count = supports_num[supports.IndexOf(GameContextModel.Instance.hero_support2_ID)];

        heroBattleAgent = Hero.GetCachedComponent<BattleAgent>();

        SoundManager.Instance.PlayInGame();

        UFStore<BloodsStore>.Instance.StartAnim();

        Hero = GameObject.FindGameObjectWithTag("Hero");

        if(MapGenerater.Instance.UseCurrent)
        {
            // The start string is split on '#' and the second piece names a child of StartPart;
            // for a value a#b the hero goes to child b, with Y then set to 0.
            string s = MapGenerater.Instance.MapStart.Split('#')[1];
            Hero.transform.position = MapGenerater.Instance.StartPart.gameObject.FindChild(s).transform.position;
            Hero.transform.SetPositionY(0);
        }
        else
        {
            var startMim = StaticDataManager.Instance.MissionInfo.Data.Where(e => e.ID == AIContext.Instance.MissionID).First();
            string s = startMim.map_start.Split('#')[1];
            Hero.transform.position = MapGenerater.Instance.StartPart.gameObject.FindChild(s).transform.position;
            Hero.transform.SetPositionY(0);
        }

        // These logger calls are made only after the main tutorial is finished.
        if (GameContextModel.Instance.tut_main_is_finish)
        {
            FlurryLogger.Instance.Level_Replay(AIContext.Instance.MissionID, GameContextModel.Instance.GetSetupDayCount());
            FlurryLogger.Instance.Level_Play_First(AIContext.Instance.MissionID, GameContextModel.Instance.GetSetupDayCount());
        }
    }

    /// <summary>
    /// Handles one action per call. Each case checks its preconditions, changes fields and usually
    /// yields EmitChange so the view gets the new state. Most cases do nothing once AIContext
    /// reports FinishGame.
    /// </summary>
    public override IEnumerator Execute(UFAction action)
    {
        action.Props.Bind(this);
        // Both flags are pulses: they are reset at the start of each action, so a true set by one
        // action reaches the view only in that action's change.
        isFirstSinceStartGame = false;
        isShooting = false;
        switch (action.Type)
        {
			case "Action_ChangeGun":
				// This break leaves the switch before the block below, so a finished game skips
				// both the gun change and the emitted change.
				if (AIContext.Instance && AIContext.Instance.FinishGame)
					break;
                {
                    // Asks a running trial to end. If none runs, the flag stays set until
                    // Action_UseTestGun assigns it afresh or BeforeStartScene clears it.
                    forceTestGunCloseCountdown = true;
                    var Hero = AIContext.Instance.Hero;

                    // Cycles through regular guns in gpToWm key order, wrapping to 0. With two
                    // guns, index 1 becomes 2 and then 0; with one gun it stays at 0. The trial
                    // gun is not a key, so IndexOf returns -1 and the first gun is picked.
                    int i = gpToWm.Keys.ToList().IndexOf(gunID);
                    i++;
                    if (i >= gpToWm.Count) i = 0;
                    // Takes the ID from gpToIIM's values at the same index, which works because
                    // the guns are its first entries, in gpToWm's order.
                    gunID = gpToIIM.Values.ToList()[i].ID;
                    gunPose = (GunPose)Enum.Parse(typeof(GunPose), gpToWm.Values.ToList()[i].gun_pose);
                    GameContextModel.Instance.current_gun = gunID;

                    currentCart = InfoModelHelper.GetWeaponCurrentLevelCart(gpToWm[gunID]);
                    bulletProgress = currentGunBullets[gunID] * 1f / InfoModelHelper.GetWeaponCurrentLevelCart(gpToWm[gunID]);

                    bulletStr = currentGunBullets[gunID] + "/" + currentCart;

                    // A reload in progress belongs to the previous gun. It is asked to stop, and a
                    // stopped reload refills nothing.
                    if (isColdTime)
                    {
                        forceCloseCountdown = true;
                    }

                    // An empty new gun starts its own reload after five frames. This gives a
                    // stopped reload time to see forceCloseCountdown and clear it; a countdown
                    // started sooner could find the flag still set and quit at once.
                    if (currentGunBullets[gunID] <= 0)
                    {
                        SoundManager.Instance.PlayOneShot(SoundManager.Instance.fx_reload_2);
                        yield return null;
                        yield return null;
                        yield return null;
                        yield return null;
                        yield return null;
                        AIContext.Instance.Run(countdown());
                    }
                }

				yield return EmitChange();
				break;

			case "Action_ReloadBullets":
                // Errors in a manual reload are logged, and the change is still emitted.
                try
                {
                    if (AIContext.Instance && AIContext.Instance.FinishGame)
                        break;
                    // The trial gun has no magazine: reloading it only ends the trial.
                    if (!gpToWm.ContainsKey(gunID))
                    {
                        forceTestGunCloseCountdown = true;
                        break;
                    }
                    // A full magazine, or a reload already running, ends the action with nothing
                    // changed.
                    if (currentGunBullets[gunID] == currentCart)
                        break;

                    if (isColdTime)
                        break;

                    forceTestGunCloseCountdown = true;
                    currentCart = InfoModelHelper.GetWeaponCurrentLevelCart(gpToWm[gunID]);
                    // The magazine is emptied first, so the countdown that follows shows 0 and
                    // then refills to full; any rounds left are dropped.
                    currentGunBullets[gunID] = 0;

                    bulletProgress = currentGunBullets[gunID] * 1f / InfoModelHelper.GetWeaponCurrentLevelCart(gpToWm[gunID]);
                    bulletStr = currentGunBullets[gunID] + "/" + currentCart;

                    if (isColdTime)
                    {
                        forceCloseCountdown = true;
                    }

                    if (currentGunBullets[gunID] <= 0)
                    {
                        SoundManager.Instance.PlayOneShot(SoundManager.Instance.fx_reload_2);
                        AIContext.Instance.Run(countdown());
                    }
                }
                catch (Exception e)
                {
                    Debug.Log (e);
                }
				yield return EmitChange();
				break;

			case "Action_Shooting":
                if (AIContext.Instance && AIContext.Instance.FinishGame)
                    break;

                // The trial gun fires without using rounds. isShooting is true only for this one
                // emitted change, and the gun's tag records which weapon type was used this run.
                if (gunID == GameContextModel.Instance.hero_test_gun_ID)
                {
                    bulletProgress = 0;
                    bulletStr = "INF/INF";
                    isShooting = true;
                    if (testGunWM != null)
                    {
                        SoundManager.Instance.PlayOneShot(testGunWM.fx);
                    }
                    yield return EmitChange();
                    isShooting = false;

                    if (testGunIIM.tag == "shotgun")
                    {
                        GameContextModel.Instance.og_shotgun_used = true;
                    }
                    else if (testGunIIM.tag == "machinegun")
                    {
                        GameContextModel.Instance.og_assualt_used = true;
                    }
                    else if (testGunIIM.tag == "sniper")
                    {
                        GameContextModel.Instance.og_sniper_used = true;
                    }
                    else if (testGunIIM.tag == "ray")
                    {
                        GameContextModel.Instance.og_ray_used = true;
                    }
                    else if (testGunIIM.tag == "gatling")
                    {
                        GameContextModel.Instance.og_gatling_used = true;
                    }
                    else if (testGunIIM.tag == "lighter")
                    {
                        GameContextModel.Instance.og_lighter_used = true;
                    }
				}
				else if (currentGunBullets[gunID] <= 0)
				{
					// A reload already running is not started again.
					if (isColdTime)
						break;
					SoundManager.Instance.PlayOneShot(SoundManager.Instance.fx_reload_2);
					AIContext.Instance.Run(countdown());
				}
				else
				{
					// Uses one round, marks the gun type as used, updates the display and emits a
					// firing pulse. Example: 1 of 7 left becomes 0, bulletStr shows 0/7, and the
					// check below starts the reload at once.
					currentGunBullets[gunID]--;
					if (gpToIIM[gunID].tag == "handgun")
					{
						GameContextModel.Instance.og_handgun_used = true;
					}
					else if (gpToIIM[gunID].tag == "shotgun")
					{
						GameContextModel.Instance.og_shotgun_used = true;
					}
					else if (gpToIIM[gunID].tag == "machinegun")
					{
						GameContextModel.Instance.og_assualt_used = true;
					}
					else if (gpToIIM[gunID].tag == "sniper")
					{
						GameContextModel.Instance.og_sniper_used = true;
					}
                    else if (gpToIIM[gunID].tag == "ray")
                    {
                        GameContextModel.Instance.og_ray_used = true;
                    }
                    else if (gpToIIM[gunID].tag == "gatling")
                    {
                        GameContextModel.Instance.og_gatling_used = true;
                    }
                    else if (gpToIIM[gunID].tag == "lighter")
                    {
                        GameContextModel.Instance.og_lighter_used = true;
                    }

					bulletProgress = currentGunBullets[gunID] * 1f / InfoModelHelper.GetWeaponCurrentLevelCart(gpToWm[gunID]);

					bulletStr = currentGunBullets[gunID] + "/" + currentCart;

					isShooting = true;
					SoundManager.Instance.PlayOneShot(gpToWm[gunID].fx);
					yield return EmitChange();
					isShooting = false;

					if (currentGunBullets[gunID] <= 0)
					{
						SoundManager.Instance.PlayOneShot(SoundManager.Instance.fx_reload_2);
						AIContext.Instance.Run(countdown());
					}
				}
				break;
        case "Action_HandleViewInside_UI_shooting01":
                // The first view entry of a run prepares the scene first, waiting for
                // BeforeStartScene to finish.
                if (!IsStartScene)
                {
                    yield return UFDispatcher.RunCoroutine(BeforeStartScene());
                }

                LoadingUIHolder.IsTouch = false;
                LoadingUIHolder.EnableLoading();

                AndroidJavaManager.CloseFeatureView();

                // The gun in hand follows current_gun, which BeforeStartScene, a gun change or the
                // trial gun has set.
                gunID = GameContextModel.Instance.current_gun;
                // The trial gun keeps its "INF/INF".
                if (gpToWm.ContainsKey(gunID))
                {
                    currentCart = InfoModelHelper.GetWeaponCurrentLevelCart(gpToWm[gunID]);
                    bulletProgress = currentGunBullets[gunID] * 1f / InfoModelHelper.GetWeaponCurrentLevelCart(gpToWm[gunID]);
                    bulletStr = currentGunBullets[gunID] + "/" + currentCart;
                }

                yield return EmitChange();
                break;

            case "Action_HeroAttacked":
                // The action must carry the hero's agent; without it, nothing changes.
                if (!action.Props.ContainsKey("heroBattleAgent"))
                    break;
                if (AIContext.Instance && AIContext.Instance.FinishGame)
                    break;
                heroBattleAgent = action.Props["heroBattleAgent"] as BattleAgent;

                yield return EmitChange();
                break;
            case "Action_ChangeTime":

                if (AIContext.Instance && AIContext.Instance.FinishGame)
                    break;
                
                if (IsStartScene)
                {
                    isChangeTime = true;
                    yield return EmitChange();
                }
                break;
            case "Action_GetBag":
                if (AIContext.Instance && AIContext.Instance.FinishGame)
                    break;
                bagCount++;
                yield return EmitChange();
                break;
            case "Action_GetCollection":
                if (AIContext.Instance && AIContext.Instance.FinishGame)
                    break;
                // Counts one pickup and stores it for the run stats. og_items_get_all turns on
                // only when the count equals drop_count exactly, for example on the fifth pickup
                // of 5.
                collectionCount++;
                GameContextModel.Instance.og_items_num = collectionCount;
                if (collectionCount == AIContext.Instance.MissionInfo.drop_count)
                {
                    GameContextModel.Instance.og_items_get_all = true;
                }
                collectionStr = collectionCount + "/" + AIContext.Instance.MissionInfo.drop_count;
               
                yield return EmitChange();
                break;

            case "Action_BeforeStartScene":
                yield return UFDispatcher.RunCoroutine(BeforeStartScene());
                break;

            case "Action_StartScene":
                // Enables the scene's GameInit component and waits two frames before resetting
                // collection state and placing the hero.
                GameObject.Find("__GameInit").GetCachedComponent<GameInit>().enabled = true;

                yield return null;
                yield return null;

                collectionStr = 0 + "/" + AIContext.Instance.MissionInfo.drop_count;

                collectionCount = 0;
                GameContextModel.Instance.og_items_num = collectionCount;
                GameContextModel.Instance.og_time_used = 0;
                GameContextModel.Instance.og_robot_end = false;

                // Collection state is shown only for Collect missions, compared by the enum name
                // as a string.
                isCollection = (AIContext.Instance.MissionInfo.type == MissionType.Collect.ToString());

                isColdTime = false;

                isFirstSinceStartGame = true;

                var hero = GameObject.FindGameObjectWithTag("Hero");

                // Same start-point lookup as in BeforeStartScene: the piece after '#' in the start
                // string names a child of StartPart.
                if(MapGenerater.Instance.UseCurrent)
                {
                    string s = MapGenerater.Instance.MapStart.Split('#')[1];
                    hero.transform.position = MapGenerater.Instance.StartPart.gameObject.FindChild(s).transform.position;
                    hero.transform.SetPositionY(0);
                }
                else
                {
                    var mim = StaticDataManager.Instance.MissionInfo.Data.Where(e => e.ID == AIContext.Instance.MissionID).First();
                    string s = mim.map_start.Split('#')[1];
                    hero.transform.position = MapGenerater.Instance.StartPart.gameObject.FindChild(s).transform.position;
                    hero.transform.SetPositionY(0);
                }

                // Reads gpToWm by gunID, so a regular gun is expected in hand at this point; a
                // missing key throws KeyNotFoundException.
                currentCart = InfoModelHelper.GetWeaponCurrentLevelCart(gpToWm[gunID]);

                AIContext.Instance.BeginGame = true;

                yield return EmitChange();

                break;

            case "Action_UseSupport01":
                if (AIContext.Instance && AIContext.Instance.FinishGame)
                    break;

                // A support can be used only with stock left. The cooldown flag does not block it,
                // so using it again stops the running countdown and starts it over.
                if(support1Count > 0)
                {
                    // If a cooldown is running, this asks it to stop and waits frames until
                    // support01Countdown clears the flag, so the old timer exits before the new
                    // one starts.
                    forceSupport01CloseCountdown = isSupport01ColdTime;
                    while (forceSupport01CloseCountdown)
                        yield return null;
                    AIContext.Instance.Hero.GetCachedComponent<BattleAgent>().AddSkill(new Skill(gpToSupport[GameContextModel.Instance.hero_support1_ID].Skill_ID,gpToSupport[GameContextModel.Instance.hero_support1_ID].ID, SkillCastorType.Support));

                    // The new count is written back into list_own_supports_num at the support's
                    // position. Example: a count of 3 at the second position of 3,3,1 gives 3,2,1.
                    support1Count--;
                    var supports = StaticDataManager.Instance.ItemInfo.Data.Where(e => e.type == "support").Select(e => e.ID).ToList();
                    var supports_num = StringHelper.GetSplitList(GameContextModel.Instance.list_own_supports_num, ",").Select(e => int.Parse(e)).ToList();
                    supports_num[supports.IndexOf(GameContextModel.Instance.hero_support1_ID)] = support1Count;
                    GameContextModel.Instance.list_own_supports_num = StringHelper.JoinList(supports_num, ",");

                    AIContext.Instance.Run(support01Countdown());

                    GameContextModel.Instance.st_support_used++;

                    // Using support_01 at or below 5% of max HP records a timely heal. With
                    // HpLimit 200, the hero must have 10 HP or less.
                    if(GameContextModel.Instance.hero_support1_ID == "support_01" && heroBattleAgent.BaseData.Hp <= heroBattleAgent.BaseData.HpLimit * 0.05f)
                    {
                        GameContextModel.Instance.st_heal_intime = 1;
                    }

                    GameContextModel.Instance.CheckAchievement();

                    // Marks mine or sentry use by the support's skill ID; any other skill sets
                    // neither.
                    if(gpToSupport[GameContextModel.Instance.hero_support1_ID].Skill_ID == "skill_mine")
                    {
                        GameContextModel.Instance.og_mine_used = 1;
                    }
                    else if(gpToSupport[GameContextModel.Instance.hero_support1_ID].Skill_ID == "skill_guntower")
                    {
                        GameContextModel.Instance.og_sentry_used = 1;
                    }

                    FlurryLogger.Instance.Booster_Use(GameContextModel.Instance.hero_support1_ID,
                        GameContextModel.Instance.GetSetupDayCount(),
                        GameContextModel.Instance.GetCurrentCompleteMissionCount());
                }

                break;

            case "Action_UseSupport02":
                if (AIContext.Instance && AIContext.Instance.FinishGame)
                    break;

                // Same steps as Action_UseSupport01, for the second slot, with its own count, flag
                // and countdown.
                if(support2Count > 0)
                {
                    forceSupport02CloseCountdown = isSupport02ColdTime;
                    while (forceSupport02CloseCountdown)
                        yield return null;
                    AIContext.Instance.Hero.GetCachedComponent<BattleAgent>().AddSkill(new Skill(gpToSupport[GameContextModel.Instance.hero_support2_ID].Skill_ID,gpToSupport[GameContextModel.Instance.hero_support2_ID].ID, SkillCastorType.Support));

                    support2Count--;
                    var supports = StaticDataManager.Instance.ItemInfo.Data.Where(e => e.type == "support").Select(e => e.ID).ToList();
                    var supports_num = StringHelper.GetSplitList(GameContextModel.Instance.list_own_supports_num, ",").Select(e => int.Parse(e)).ToList();
                    supports_num[supports.IndexOf(GameContextModel.Instance.hero_support2_ID)] = support2Count;
                    GameContextModel.Instance.list_own_supports_num = StringHelper.JoinList(supports_num, ",");

                    AIContext.Instance.Run(support02Countdown());

                    GameContextModel.Instance.st_support_used++;

                    if(GameContextModel.Instance.hero_support2_ID == "support_01" && heroBattleAgent.BaseData.Hp <= heroBattleAgent.BaseData.HpLimit * 0.05f)
                    {
                        GameContextModel.Instance.st_heal_intime = 1;
                    }

                    GameContextModel.Instance.CheckAchievement();

                    if(gpToSupport[GameContextModel.Instance.hero_support2_ID].Skill_ID == "skill_mine")
                    {
                        GameContextModel.Instance.og_mine_used = 1;
                    }
                    else if(gpToSupport[GameContextModel.Instance.hero_support2_ID].Skill_ID == "skill_guntower")
                    {
                        GameContextModel.Instance.og_sentry_used = 1;
                    }

                    FlurryLogger.Instance.Booster_Use(GameContextModel.Instance.hero_support2_ID,
                        GameContextModel.Instance.GetSetupDayCount(),
                        GameContextModel.Instance.GetCurrentCompleteMissionCount());
                }

                break;

            case "Action_UpdateOgXp":
                if (AIContext.Instance && AIContext.Instance.FinishGame)
                    break;
                
                og_xp = AIContext.Instance.CurrentXp;
                isUpdateOgXp = true;

                yield return EmitChange();
                isUpdateOgXp = false;
                break;
            
            case "Action_UseTestGun":
                if (AIContext.Instance && AIContext.Instance.FinishGame)
                    break;
                
                // A trial still running is ended first, so it gives back its gun before prevGun is
                // read from gunID.
                forceTestGunCloseCountdown = isTestGunTime;
                while (forceTestGunCloseCountdown)
                    yield return null;

                prevGun = gunID;

                gunID = GameContextModel.Instance.hero_test_gun_ID;

                _.Log("Action_UseTestGun:", gunID);

                // Stops a reload of the regular gun being put away; a stopped reload refills
                // nothing.
                if (isColdTime)
                {
                    forceCloseCountdown = true;
                }

                // The trial gun's rows are found by the same ID in the weapon and item tables;
                // First throws if either one is missing.
                testGunWM = StaticDataManager.Instance.Weapon.Data.Where(e => e.ID == gunID).First();
                testGunIIM = StaticDataManager.Instance.ItemInfo.Data.Where(e => e.ID == gunID).First();
                gunPose = (GunPose)Enum.Parse(typeof(GunPose), testGunWM.gun_pose);
                GameContextModel.Instance.current_gun = gunID;

                bulletStr = "INF/INF";

                // The timer switches back to prevGun when it ends or is stopped.
                AIContext.Instance.Run(testGunCountdown());

                yield return EmitChange();
                break;

            case "Action_HeroDead":
                // Reads the agent again from the hero so the view gets the hero's current agent.
                heroBattleAgent = AIContext.Instance.Hero.GetCachedComponent<BattleAgent>();

                yield return EmitChange();
                break;
        }
    }

    public override Dictionary<string, object> GetInitState()
    {
        return this.CreateBindingDict();
    }
}
