/*
 * Runs the game's step-by-step tutorial as a middleware in an action chain. Execute matches each
 * dispatched action's Type, updates the persisted tutorial flags in GameContextModel and a set of
 * shared pointer fields, and then yields Next(payload). Overlays such as the arrow, circle, finger
 * and message box are spawned lazily by the getX accessors and parented under UIRoot/Other. Two
 * per-frame coroutines, showArrowWithStory and showFingerRotate, read those shared fields and move
 * the overlays, so a handler only needs to set the fields for the change to show on the next
 * frame. The first mission runs a chain of coroutines (doLeftMove, doRightMove, doChangeGun,
 * doUseSupport, doGoGate), and each one starts the next on a button press or a game flag.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

public class TutManager : UFMiddleware {

    /// <summary>
    /// Overlay instances, all null until their getter first runs. Each getter tests them with
    /// Unity's object truth check, so an overlay that has been destroyed is spawned again on the
    /// next request.
    /// </summary>
    private UnityEngine.GameObject msgbox;
    private UnityEngine.GameObject bg;
    private UnityEngine.GameObject arrow;
    private UnityEngine.GameObject finger;
    private UnityEngine.GameObject circle;
    private UnityEngine.GameObject skip;
    /// <summary>
    /// Used only by doUseSupport, where it is placed around the player's health bar during the heal
    /// step.
    /// </summary>
    private UnityEngine.GameObject borderbox;

    /// <summary>
    /// showArrowWithStory reads stopArrowLoop once per frame and leaves its loop when it is true.
    /// runningArrowLoop is set by that coroutine itself, and the view handlers check it before
    /// starting another loop.
    /// </summary>
    private bool stopArrowLoop = false;
    private bool runningArrowLoop = false;

    /// <summary>
    /// Read only while arrowTargetUsePath is true. The path takes precedence over arrowTarget and
    /// is resolved with GameObject.Find on every frame, so the arrow follows whatever object lives
    /// at that path and is hidden while none does.
    /// </summary>
    private string arrowTargetpath = string.Empty;
    private bool arrowTargetUsePath = false;
    /// <summary>
    /// Selects the camera that projects the target to the screen. The main camera serves world
    /// objects such as the map dummies, trash and robot, and the UI camera serves widgets under
    /// UIRoot.
    /// </summary>
    private bool useMainCamera = false;
    /// <summary>
    /// When true, the arrow is anchored directly at the target plus arrowTargetOffset plus the bob
    /// of its TweenVector3. When false, TweenUIAnchor tweens it between the target plus
    /// arrowTargetFromOffset and the target plus arrowTargetToOffset.
    /// </summary>
    private bool arrowIsFollow = false;
    private UnityEngine.GameObject arrowTarget = null;
    /// <summary>
    /// All three offsets are in screen fractions, because they are added to screenPos divided by
    /// the screen size. For example, (0, 0.05) on a 1920x1080 screen lifts the arrow by 54 pixels.
    /// </summary>
    private UnityEngine.Vector2 arrowTargetOffset = UnityEngine.Vector2.zero;
    private UnityEngine.Vector2 arrowTargetFromOffset = UnityEngine.Vector2.zero;
    private UnityEngine.Vector2 arrowTargetToOffset = UnityEngine.Vector2.zero;

    /// <summary>
    /// Work the same way as the arrow fields, for the finger circling in showFingerRotate. A null
    /// fingerTarget keeps the finger hidden while its loop runs.
    /// </summary>
    private bool stopFingerLoop = false;
    private bool runningFingerLoop = false;
    private UnityEngine.GameObject fingerTarget = null;
    private UnityEngine.Vector2 fingerOffset = UnityEngine.Vector2.zero;

    /// <summary>
    /// The button shown on the result screen after the first mission. Clicking it loads the Menu
    /// scene.
    /// </summary>
    private UnityEngine.GameObject goshop;

    /// <summary>
    /// In-memory guards, so the collect and protect hint coroutines start only on the first
    /// shooting view of missions 02 and 03 for this instance. Later views only put the arrow back
    /// on its target.
    /// </summary>
    private bool isCollectDoing = false;
    private bool isProtectDoing = false;
    /// <summary>
    /// Set by doProtect when its five-second hint ends. After that, returning to the shooting view
    /// no longer points at the robot.
    /// </summary>
    private bool isProtectDid = false;

    /// <summary>
    /// Each case changes the tutorial state before it yields Next(payload), so the fields are set
    /// before the rest of the chain handles the action. Most cases wrap their work in try/catch, so
    /// a UI object that cannot be found is only logged and the action still reaches Next.
    /// </summary>
    public override System.Collections.IEnumerator Execute(UFAction payload)
    {
        switch (payload.Type)
        {

            // Skill screen. While the skill step is open, a copy of icon01 is placed under
            // UIRoot/Other at depth 2, next to the tutorial overlays. Clicking the copy forwards
            // the click to the real def01 button. This case does not start showArrowWithStory, so
            // the arrow appears only if a loop is already running from an earlier view.
            case "Action_HandleViewInside_UI_skill01": 
                {
                    try
                    {
                        arrowIsFollow = true;
                        arrowTargetUsePath = false;
                        useMainCamera = false;

                        getMsgBox().Hide();
                        getFinger().Hide();          

                        if (!GameContextModel.Instance.tut_skill_is_finish)
                        {
                            getBg().Show();
                            showMsg(GameContextModel.txt_tutorial_skill);

                            var def01 = GameObject.Find("UIRoot/UI_skill01").FindChild("def01");

                            var icon01 = GameObject.Find("UIRoot/UI_skill01").FindChild("def01").FindChild("icon01");
                            // Instantiate returns UnityEngine.Object, which is why the result is
                            // cast. The copy brings the original's components with it.
                            var icon01clone = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(icon01);
                            icon01clone.UISprite().color = UnityEngine.Color.white;
                            icon01clone.transform.parent = GameObject.Find("UIRoot/Other").transform;
                            icon01clone.transform.localScale = UnityEngine.Vector3.one;
                            icon01clone.UISprite().depth = 2;
                            // The copy receives its own BoxCollider, resized to the sprite's
                            // bounds, so it can take the click.
                            icon01clone.AddComponent<UnityEngine.BoxCollider>() ;
                            icon01clone.UISprite().ResizeCollider();

                            // Assigning a Vector3 to the Vector2 field drops z, so this is (0,
                            // 0.05) in screen fractions.
                            arrowTargetOffset = new UnityEngine.Vector3(0f, 0.05f);
                            arrowTarget = def01;
                            getArrow().transform.eulerAngles = new UnityEngine.Vector3(0, 0, 0);

                            UIEventListener.Get(icon01clone).onClick = (UnityEngine.GameObject go) =>
                            {
                                getBg().Hide();
                                getMsgBox().Hide();
                                getArrow().Hide();
                                getCircle().Hide();

                                // The copy is destroyed before the original's handler runs. The
                                // handler is then called directly with def01, so it must already
                                // have an onClick assigned.
                                UnityEngine.Object.DestroyImmediate(icon01clone);
                                def01.GetCachedComponent<UIEventListener>().onClick(def01);

                                // The flag is set only by this click, so leaving the screen
                                // without clicking shows the step again on the next visit.
                                GameContextModel.Instance.tut_skill_is_finish = true;
                                arrowTarget = null;
                            };

                        }
                        else
                        {
                            arrowTarget = null;
                        }
                    }
                    catch (System.Exception e)
                    {
                        UnityEngine.Debug.Log(e);
                    }
                    yield return UFDispatcher.RunCoroutine(Next(payload));
                    break;
                }

            // Main menu. The checks run in a fixed order and the first unfinished step wins: the
            // first launch goes to the map, then the shop button, then the weapon swap (only when
            // new guns are listed), then starting a mission, and otherwise the arrow is cleared.
            case "Action_HandleViewInside_UI_main01":
                {
                    try
                    {
                        // Action_BeforeLoading sets both stop flags to true when a scene is left.
                        // Without this reset, a loop started here would leave on its first check.
                        stopArrowLoop = false;
                        stopFingerLoop = false;

                        arrowIsFollow = true;
                        arrowTargetUsePath = false;
                        useMainCamera = true;

                        getMsgBox().Hide();
                        getFinger().Hide();

                        // This guard keeps a second arrow loop from starting while the first is
                        // still moving the same overlays.
                        if (!runningArrowLoop)
                        {
                            UFDispatcher.RunCoroutine(showArrowWithStory());
                        }

                        if (!GameContextModel.Instance.tut_main_is_finish)
                        {
                            useMainCamera = true;
                            FlurryLogger.Instance.Tutorial_start(FlurryType.Tut_Begin.ToString());
                            arrowTargetOffset = new UnityEngine.Vector3(0f, 0.2f);
                            arrowTarget = GameObject.Find("CombinedMenu/Dummy_maptxt");
                            getArrow().transform.eulerAngles = UnityEngine.Vector3.zero;
                            getBg().Show();

                            // Turns on the TutCamera child of the main camera for the first-launch
                            // step. The Touch_Map click below hides it again.
                            Camera.main.gameObject.FindChild("TutCamera").camera.enabled = true;

                            // This uses = rather than +=, so any existing onClick on Touch_Map is
                            // replaced. tut_main_is_finish is not set here. It is set on the
                            // result screen after the first mission, so until then every menu
                            // visit comes back to this branch.
                            UIEventListener.Get(GameObject.Find("CombinedMenu/Touch_Map")).onClick = (UnityEngine.GameObject go) =>
                            {
                                getArrow().Hide();
                                Camera.main.gameObject.FindChild("TutCamera").Hide();
                                // BeforeLoading is dispatched first so the loops stop before
                                // Loading swaps in the Main scene with UI_shooting01.
                                new UFAction("Action_BeforeLoading").PriorityHigh().Dispatch();

                                new UFAction("Action_Loading").AddProp("showAfterLoading", "UI_shooting01").AddProp("sceneName", "Main").AddProp("useTap", true).AddProp("isInGame", true).PriorityHigh().Dispatch();

                            };


                        }
                        else if (!GameContextModel.Instance.tut_start_shop_is_finish)
                        {
                            FlurryLogger.Instance.Tutorial_start(FlurryType.Tut_Go_Shop.ToString());
                            useMainCamera = false;
                            getBg().Show();

                            var shopbtn = GameObject.Find("UIRoot/UI_main01").FindChild("shopbtn");
                            var shopbtnclone = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(shopbtn);

                            // Like the skill icon, the shop button copy goes under UIRoot/Other at
                            // depth 2, while the arrow still tracks the original shopbtn's
                            // position.
                            shopbtnclone.transform.parent = GameObject.Find("UIRoot/Other").transform;
                            shopbtnclone.transform.localScale = UnityEngine.Vector3.one;
                            shopbtnclone.UISprite().depth = 2;

                            // A z rotation of 180 turns the arrow over, and the negative offset of
                            // 0.145 of the screen height places it below the button. On a
                            // 1080-pixel-high screen that is about 157 pixels.
                            arrowTargetOffset = new UnityEngine.Vector3(0f, -0.145f);
                            arrowTarget = shopbtn;
                            getArrow().transform.eulerAngles = new UnityEngine.Vector3(0, 0, 180);

                            UIEventListener.Get(shopbtnclone).onClick = (UnityEngine.GameObject go) =>
                            {

                                FlurryLogger.Instance.Tutorial_Complete(FlurryType.Tut_Go_Shop.ToString());
                                getBg().Hide();
                                getMsgBox().Hide();
                                getArrow().Hide();
                                getCircle().Hide();

                                UnityEngine.Object.DestroyImmediate(shopbtnclone);
                                // As with the skill icon, the copy is destroyed before the real
                                // shop button's onClick runs, and that handler must already be
                                // assigned.
                                shopbtn.GetCachedComponent<UIEventListener>().onClick(shopbtn);
                                GameContextModel.Instance.tut_start_shop_is_finish = true;
                                arrowTarget = null;
                            };

                        }
                        else if (!GameContextModel.Instance.tut_weapon_replace_is_finish && string.IsNullOrEmpty(GameContextModel.Instance.list_new_guns) == false)
                        {
                            useMainCamera = true;
                            // Non-follow mode. If the dummy projects to (0.5, 0.5), the arrow
                            // tweens between (0.55, 0.55) and (0.6, 0.6), and the -45 rotation
                            // tilts it toward the target.
                            arrowIsFollow = false;

                            arrowTarget = GameObject.Find("CombinedMenu/Dummy_guntxt");
                            arrowTargetFromOffset = new UnityEngine.Vector3(0.05f, 0.05f);
                            arrowTargetToOffset = new UnityEngine.Vector3(0.1f, 0.1f);

                            getMsgBox().Hide();
                            getFinger().Hide();

                            getArrow().transform.eulerAngles = new UnityEngine.Vector3(0, 0, -45);

                        }
                        else if (!GameContextModel.Instance.tut_start_mission_is_finish)
                        {
                            // No listener is added here. The start-mission flag is set as soon as
                            // UI_mission01 is handled.
                            arrowTargetOffset = new UnityEngine.Vector3(0f, 0.1f);
                            arrowTarget = GameObject.Find("CombinedMenu/Dummy_maptxt");
                            getArrow().transform.eulerAngles = UnityEngine.Vector3.zero;
                        }
                        else
                        {
                            arrowTarget = null;
                        }

                    

                    }
                    catch (System.Exception e)
                    {
                        UnityEngine.Debug.Log(e);
                    }
                    yield return UFDispatcher.RunCoroutine(Next(payload));
                    break;
                }

            // Exit screens clear the target, so the running loop hides the arrow and circle. The
            // loop itself keeps running.
            case "Action_HandleViewInside_UI_exit1":
            case "Action_HandleViewInside_UI_exit2":
                {
                    arrowTarget = null;
                    yield return UFDispatcher.RunCoroutine(Next(payload));
                    break;
                }

            // Entering the mission list counts as finishing the start-mission step. While choosing
            // a mission is still open, the arrow is driven by a path, so it appears once the map
            // node at that path exists and hides while the node does not.
            case "Action_HandleViewInside_UI_mission01":
                {
                    try
                    {
                        arrowIsFollow = true;
                        stopArrowLoop = false;
                        stopFingerLoop = false;

                        useMainCamera = false;

                        getMsgBox().Hide();
                        getFinger().Hide();
                        if (!runningArrowLoop)
                        {
                            UFDispatcher.RunCoroutine(showArrowWithStory());
                        }


                        getArrow().transform.eulerAngles = new UnityEngine.Vector3(0, 0, 0);
                        arrowTargetOffset = new UnityEngine.Vector3(0f, 0.05f);

                        // This is set before the choose check, so returning to the main menu after
                        // this point skips the start-mission arrow.
                        GameContextModel.Instance.tut_start_mission_is_finish = true;

                        if (!GameContextModel.Instance.tut_choose_mission_is_finish)
                        {
                            LoopMap.Instance.OnUpdate(true);
                            arrowTargetpath = "UIRoot/UI_mission01/mapTouch/maps/map02/C_2";
                            arrowTargetUsePath = true;
                            showMsg(GameContextModel.txt_tutorial_choose_mission);
                        }
                        else
                        {
                            arrowTarget = null;
                        }

                    }
                    catch (System.Exception e)
                    {
                        UnityEngine.Debug.Log(e);
                    }
                    yield return UFDispatcher.RunCoroutine(Next(payload));

                    break;
                }

            // Opening a mission's details finishes the choose step. The arrow then moves to the
            // start button through a path. The click handler is added with +=, so the button's own
            // behaviour still runs, and each arrival of this action while the step is open adds
            // one more handler.
            case "Action_ShowMissionDetailInfo":
                {

                    try
                    {
                        useMainCamera = false;
                        arrowTargetUsePath = false;

                        getMsgBox().Hide();
                        getFinger().Hide();

                        GameContextModel.Instance.tut_choose_mission_is_finish = true;
                        if (!GameContextModel.Instance.tut_check_mission_is_finish)
                        {
                            arrowTargetUsePath = true;
                            showMsg(GameContextModel.txt_tutorial_check_mission);

                            arrowTargetpath = "UIRoot/UI_mission01/panel01/start01";

                            UIEventListener.Get(UFUIHolder<MissionUIHolder>.Instance.start_btn).onClick += (UnityEngine.GameObject go) =>
                            {
                                getArrow().Hide(); getCircle().Hide();
                                getMsgBox().Hide();

                                // Only this press finishes the check step. Closing the details
                                // without starting leaves it open.
                                GameContextModel.Instance.tut_check_mission_is_finish = true;
                            };
                        }

                    }
                    catch (System.Exception e)
                    {
                        UnityEngine.Debug.Log(e);
                    }

                    yield return UFDispatcher.RunCoroutine(Next(payload));
                    break;
                }
            // The first branch is empty. Because ShowMissionDetailInfo finishes the choose step,
            // that branch is reached only if a hide arrives before any show.
            case "Action_HideMissionDetailInfo":
                {

                    try
                    {
                        if (!GameContextModel.Instance.tut_choose_mission_is_finish)
                        {

                        }
                        else if (!GameContextModel.Instance.tut_check_mission_is_finish)
                        {
                            getMsgBox().Hide();
                        }
                    }
                    catch (System.Exception e)
                    {
                        UnityEngine.Debug.Log(e);
                    }
                    yield return UFDispatcher.RunCoroutine(Next(payload));
                    break;
                }

            // Shop screen. The arrow uses non-follow mode with the UI camera and a -45 tilt. The
            // crate hint runs only when crates_storage_count is non-empty, and its flag is set on
            // first display, so it appears once whether or not the crate is clicked. When the
            // condition fails, arrowTarget keeps whatever an earlier action left there.
            case "Action_HandleViewInside_UI_shop01":
                {

                    try
                    {
                        arrowIsFollow = false;
                        useMainCamera = false;
                        arrowTargetUsePath = false;
                        stopArrowLoop = false;
                        stopFingerLoop = false;
                        if (!runningArrowLoop)
                        {
                            UFDispatcher.RunCoroutine(showArrowWithStory());
                        }

                        arrowTargetFromOffset = new UnityEngine.Vector3(0.03f, 0.03f);
                        arrowTargetToOffset = new UnityEngine.Vector3(0.1f, 0.1f);
                        getMsgBox().Hide();
                        getFinger().Hide();
                        getArrow().transform.eulerAngles = new UnityEngine.Vector3(0, 0, -45);
                        if (GameContextModel.Instance.tut_shop_is_finish == false && string.IsNullOrEmpty(GameContextModel.Instance.crates_storage_count) == false)
                        {
                            arrowTargetUsePath = false;
                            arrowTarget = UnityEngine.GameObject.Find("UIRoot/UI_shop01/panel01/content/crates/crate1/statebutton");
                            GameContextModel.Instance.tut_shop_is_finish = true;
                            FlurryLogger.Instance.Tutorial_start(FlurryType.Tut_Open_Chest.ToString());
                            // Unity's overloaded comparison treats a destroyed object as null, so
                            // a missing crate button skips the listener.
                            if (null != arrowTarget)
                            {
                                // The listener is added with +=, so the analytics completion runs
                                // alongside the button's own handler.
                                UIEventListener.Get(arrowTarget).onClick += (UnityEngine.GameObject go) =>
                                {
                                    FlurryLogger.Instance.Tutorial_Complete(FlurryType.Tut_Open_Chest.ToString());
                                };
                            }
                            
                        }
                    }
                    catch (System.Exception e)
                    {
                        UnityEngine.Debug.Log(e);
                    }
                    yield return UFDispatcher.RunCoroutine(Next(payload));
                    break;
                }

            // Either showing a shop weapon or opening its info screen finishes the shop step and
            // clears the arrow.
            case "Action_ShowShopWeapon":
                {

                    try
                    {
                        arrowTargetUsePath = false;
                        arrowTarget = null;
                        GameContextModel.Instance.tut_shop_is_finish = true;
                    }
                    catch (System.Exception e)
                    {
                        UnityEngine.Debug.Log(e);
                    }
                    yield return UFDispatcher.RunCoroutine(Next(payload));
                    break;
                }

            case "Action_HandleViewInside_UI_shopinfo01":
                {
                    arrowTargetUsePath = false;
                    arrowTarget = null;
                    GameContextModel.Instance.tut_shop_is_finish = true;
                    yield return UFDispatcher.RunCoroutine(Next(payload));
                    break;
                }

            // Tapping to unlock removes every tutorial pointer without changing any flag.
            case "Action_ShopTapToUnlock":
                {

                    try
                    {
                        arrowTargetUsePath = false;
                        useMainCamera = false;
                        arrowTarget = null;
                        getMsgBox().Hide();
                        getFinger().Hide();
                    }
                    catch (System.Exception e)
                    {
                        UnityEngine.Debug.Log(e);
                    }
                    yield return UFDispatcher.RunCoroutine(Next(payload));
                    break;
                }

            // Weapon screen. For the gun swap, the finger tween runs from list slot "0" to
            // gunbox01. Both positions are converted into UIRoot/Other's local space, where the
            // finger lives. The flag is set even when the finger is not shown, such as on the
            // support page or when a slot is missing.
            case "Action_HandleViewInside_UI_weapon01":
                {

                    try
                    {
                        arrowTargetUsePath = false;
                        useMainCamera = false;
                        arrowTarget = null;
                        arrowIsFollow = false;
                        getFinger().Hide();
                        getMsgBox().Hide();
                        arrowTarget = null;
                        getArrow().transform.eulerAngles = new UnityEngine.Vector3(0, 0, 0);

                        arrowTargetFromOffset = new UnityEngine.Vector3(0f, 0.03f);
                        arrowTargetToOffset = new UnityEngine.Vector3(0f, 0.1f);

                        getArrow().Hide();
                        if (!GameContextModel.Instance.tut_weapon_replace_is_finish && string.IsNullOrEmpty(GameContextModel.Instance.list_new_guns) == false)
                        {
                            UnityEngine.GameObject start = GameObject.Find("UIRoot/UI_weapon01/showman/gunbox01");

                            UnityEngine.GameObject end = GameObject.Find("UIRoot/UI_weapon01/gunlist/weaponListView/0");

                            UnityEngine.GameObject other = GameObject.Find("UIRoot/Other");
                            if (start != null && end != null && start.active && end.active && !UFStore<WeaponStore>.Instance.isSupport)
                            {
                                FlurryLogger.Instance.Tutorial_start(FlurryType.Tut_Weapon_Change_Gun.ToString());
                                getFinger().Show();
                                // The TweenPosition goes "to" the equipped box and "from" the list
                                // item, which traces a drag from the list onto the hero.
                                getFinger().GetCachedComponent<TweenPosition>().to = other.transform.InverseTransformPoint(start.transform.position);
                                getFinger().GetCachedComponent<TweenPosition>().from = other.transform.InverseTransformPoint(end.transform.position);
                            }

                            GameContextModel.Instance.tut_weapon_replace_is_finish = true;
                        }
                        else if (GameContextModel.Instance.tut_weapon_replace_is_finish && !GameContextModel.Instance.tut_support_replace_is_finish && GameContextModel.Instance.list_own_supports_num.GetSplitList(",").Contains("0"))
                        {
                            arrowTargetUsePath = true;
                            arrowTargetpath = "UIRoot/UI_weapon01/gunlist/supportlisttitlebg";
                        }

                        _.Log("arrowTargetUsePath:", arrowTargetUsePath);
                        _.Log("arrowTarget:", arrowTarget);

                    }
                    catch (System.Exception e)
                    {
                        UnityEngine.Debug.Log(e);
                    }
                    yield return UFDispatcher.RunCoroutine(Next(payload));
                    break;
                }

            // This is the same finger demo as the weapon screen but without the null and active
            // checks. If either object is missing, the exception is caught before the flag line,
            // so the gun step stays open.
            case "Action_WeaponShowBottomWeapon":
                {
                    try
                    {
                        arrowTargetUsePath = false;
                        useMainCamera = false;
                        arrowTarget = null;
                        getFinger().Hide();
                        getMsgBox().Hide();
                        if (!GameContextModel.Instance.tut_weapon_replace_is_finish && string.IsNullOrEmpty(GameContextModel.Instance.list_new_guns) == false)
                        {

                            UnityEngine.GameObject start = GameObject.Find("UIRoot/UI_weapon01/showman/gunbox01");

                            UnityEngine.GameObject end = GameObject.Find("UIRoot/UI_weapon01/gunlist").FindChild("weaponListView").FindChild("0");

                            UnityEngine.GameObject other = GameObject.Find("UIRoot/Other");

                            getFinger().Show();
                            getFinger().GetCachedComponent<TweenPosition>().to = other.transform.InverseTransformPoint(start.transform.position);
                            getFinger().GetCachedComponent<TweenPosition>().from = other.transform.InverseTransformPoint(end.transform.position);

                            GameContextModel.Instance.tut_weapon_replace_is_finish = true;
                        }
                    }
                    catch (System.Exception e)
                    {
                        UnityEngine.Debug.Log(e);
                    }
                    yield return UFDispatcher.RunCoroutine(Next(payload));
                    break;
                }
            // This demonstrates a drag from support list item "2" onto supportbox01. It finishes
            // the tap-to-support and weapon steps. The support-replace step is finished only by a
            // page change or a cancelled support drag.
            case "Action_SelectSuppport":
            case "Action_WeaponShowBottomSupport":
                {
                    try
                    {
                        arrowTargetUsePath = false;
                        useMainCamera = false;
                        arrowTarget = null;
                        getFinger().Hide();
                        getMsgBox().Hide();
                        if (!GameContextModel.Instance.tut_support_replace_is_finish && GameContextModel.Instance.list_own_supports_num.GetSplitList(",").Contains("0"))
                        {
                            UnityEngine.GameObject start = GameObject.Find("UIRoot/UI_weapon01/showman/supportbox01");

                            UnityEngine.GameObject end = GameObject.Find("UIRoot/UI_weapon01/gunlist").FindChild("supportListView").FindChild("2");
                            UnityEngine.GameObject other = GameObject.Find("UIRoot/Other");

                            getFinger().Show();
                            getFinger().GetCachedComponent<TweenPosition>().to = other.transform.InverseTransformPoint(start.transform.position);
                            getFinger().GetCachedComponent<TweenPosition>().from = other.transform.InverseTransformPoint(end.transform.position);
                        }
                        GameContextModel.Instance.tut_tap_to_support_is_finish = true;
                        GameContextModel.Instance.tut_weapon_replace_is_finish = true;
                    }
                    catch (System.Exception e)
                    {
                        UnityEngine.Debug.Log(e);
                    }
                    yield return UFDispatcher.RunCoroutine(Next(payload));
                    break;
                }

            // Turning a page counts as finishing whichever step matches the current list: support
            // when WeaponStore.isSupport is true, guns otherwise.
            case "Action_WeaponChangePageLeft":
            case "Action_WeaponChangePageRight":
                {
                    try
                    {
                        arrowTargetUsePath = false;
                        useMainCamera = false;
                        arrowTarget = null;
                        getFinger().Hide();
                        getMsgBox().Hide();
                        if (UFStore<WeaponStore>.Instance.isSupport)
                        {
                            GameContextModel.Instance.tut_support_replace_is_finish = true;
                        }
                        else
                        {
                            GameContextModel.Instance.tut_weapon_replace_is_finish = true;
                        }
                    }
                    catch (System.Exception e)
                    {
                        UnityEngine.Debug.Log(e);
                    }
                    yield return UFDispatcher.RunCoroutine(Next(payload));
                    break;
                }

            // Cancelling a drag also finishes the matching step, so the finger hint is not shown
            // again.
            case "Action_CancelDragWeaponItem":
                {
                    try
                    {
                        arrowTargetUsePath = false;
                        useMainCamera = false;
                        arrowTarget = null;
                        getFinger().Hide();
                        getMsgBox().Hide();

                        GameContextModel.Instance.tut_weapon_replace_is_finish = true;
                    }
                    catch (System.Exception e)
                    {
                        UnityEngine.Debug.Log(e);
                    }
                    yield return UFDispatcher.RunCoroutine(Next(payload));
                    break;
                }

            case "Action_CancelDragSupportItem":
                {
                    try
                    {
                        arrowTargetUsePath = false;
                        useMainCamera = false;
                        arrowTarget = null;
                        getFinger().Hide();
                        getMsgBox().Hide();

                        GameContextModel.Instance.tut_support_replace_is_finish = true;
                    }
                    catch (System.Exception e)
                    {
                        UnityEngine.Debug.Log(e);
                    }
                    yield return UFDispatcher.RunCoroutine(Next(payload));
                    break;
                }

            // In-game view, branched on the mission ID. This case has no try/catch, so a missing
            // widget here stops the action before Next is yielded.
            case "Action_HandleViewInside_UI_shooting01":
                {
                    arrowTargetUsePath = false;
                    useMainCamera = false;
                    getBg().Hide();
                    getMsgBox().Hide();
                    getFinger().Hide();

                    if (AIContext.Instance.MissionID == "MissionInfo_01")
                    {

                        UnityEngine.GameObject changegun = GameObject.Find("UIRoot/UI_shooting01/changegun");
                        UnityEngine.GameObject stop01 = GameObject.Find("UIRoot/UI_shooting01/panel01/stop01");
                        UnityEngine.GameObject skillbox = GameObject.Find("UIRoot/UI_shooting01/panel02/skillbox");
                        UnityEngine.GameObject movebg = GameObject.Find("UIRoot/UI_shooting01/panel02/movebg");
                        UnityEngine.GameObject movebg1 = GameObject.Find("UIRoot/UI_shooting01/panel02/movebg1");

                        // On the first playthrough, the extra controls are made nearly transparent
                        // (alpha 0.00001) and stop01 loses its collider. The widgets then come
                        // back one by one as doLeftMove and its successors reach each step.
                        if (!GameContextModel.Instance.tut_main_is_finish)
                        {
                            changegun.UIWidget().alpha = 0.00001f;
                            skillbox.UIWidget().alpha = 0.00001f;
                            movebg1.UIWidget().alpha = 0.00001f;
                            movebg.UIWidget().alpha = 0.00001f;
                            stop01.collider.enabled = false;

                            showMsg(GameContextModel.txt_tutorial_welcome);
                            // The arrow and finger loops are not started here. doLeftMove starts
                            // both after its two-second delay.
                            UFDispatcher.RunCoroutine(doLeftMove());
                        }

                    }
                    else if (AIContext.Instance.MissionID == "MissionInfo_02")
                    {
                        // Waits three frames before searching the scene, so objects created during
                        // those frames are found by FindObjectsOfType.
                        yield return null;
                        yield return null;
                        yield return null;
                        // Only the first visit starts doCollect. Later visits, such as returning
                        // from pause, only put the arrow back on the trash.
                        if (!isCollectDoing)
                        {
                            isCollectDoing = true;
                            showMsg(GameContextModel.txt_tutorial_collect);
                            UFDispatcher.RunCoroutine(doCollect());
                        }
                        else
                        {
                            // With no TrashManager of Index 0 left, there is nothing to point at.
                            TrashManager trash = UnityEngine.Object.FindObjectsOfType(typeof(TrashManager)).Cast<TrashManager>().Where((TrashManager e) =>
                            {
                                return e.Index == 0;
                            }).FirstOrDefault();

                            // Unity's truth check on the component is false once it is destroyed,
                            // so a collected trash item is skipped along with a disabled one.
                            if (trash && trash.enabled)
                            {
                                stopArrowLoop = false;
                                useMainCamera = true;
                                arrowIsFollow = true;

                                arrowTargetOffset = new Vector2(0, 0.2f);

                                arrowTarget = trash.gameObject;
                            }
                        }
                    }
                    else if (AIContext.Instance.MissionID == "MissionInfo_03")
                    {
                        yield return null;
                        yield return null;
                        yield return null;

                        UnityEngine.GameObject stop01 = GameObject.Find("UIRoot/UI_shooting01/panel01/stop01");

                        // The first visit disables stop01 for the five seconds of doProtect, which
                        // turns it back on when it ends.
                        if (!isProtectDoing)
                        {
                            isProtectDoing = true;
                            showMsg(GameContextModel.txt_tutorial_protect);
                            UFDispatcher.RunCoroutine(doProtect());
                            stop01.collider.enabled = false;
                        }
                        else
                        {
                            // The first RobotManager found, or null when none exists.
                            RobotManager robot = UnityEngine.Object.FindObjectsOfType(typeof(RobotManager)).Cast<RobotManager>().FirstOrDefault();

                            // The robot arrow is restored only while the five-second protect hint
                            // is still running and the robot is still there.
                            if (!isProtectDid && robot)
                            {
                                stopArrowLoop = false;
                                useMainCamera = true;
                                arrowIsFollow = true;

                                arrowTargetOffset = new Vector2(0, 0.2f);

                                arrowTarget = robot.gameObject;
                            }
                        }

                    }
                    yield return UFDispatcher.RunCoroutine(Next(payload));
                    break;
                }

            // Pausing clears the arrow target. The arrow is put back only by a later handler, such
            // as the shooting view for missions 02 and 03.
            case "Action_HandleViewInside_UI_pause01":
                {
                    arrowTarget = null;
                    yield return UFDispatcher.RunCoroutine(Next(payload));
                    break;
                }

            // The loops check their stop flags only between frames. If a handler sets
            // stopArrowLoop back to false before that check, the old loop keeps running and
            // runningArrowLoop stays true.
            case "Action_BeforeLoading":
                {
                    stopArrowLoop = true;
                    stopFingerLoop = true;

                    yield return UFDispatcher.RunCoroutine(Next(payload));
                    break;
                }
            // This clears both pointers. showFingerRotate hides the finger on its next frame, and
            // showArrowWithStory hides the arrow and circle.
            case "Action_HandleViewInside_UI_box01":
                {
                    arrowTarget = null;
                    arrowIsFollow = false;
                    arrowTargetUsePath = false;
                    fingerTarget = null;
                    yield return UFDispatcher.RunCoroutine(Next(payload));
                    break;
                }

            // Result screen. The first mission ends the opening tutorial: the stock buttons are
            // nearly hidden and the go-shop button is anchored in their place. A failed later
            // mission (og_result false) instead points once at the upgrade button.
            case "Action_HandleViewInside_UI_failandsuccess01":
                {
                    try
                    {
                        UnityEngine.Debug.Log("###GameContextModel.Instance.tut_fail_is_finish:" + GameContextModel.Instance.tut_fail_is_finish);
                        UnityEngine.Debug.Log("###GameContextModel.Instance.tut_main_is_finish:" + GameContextModel.Instance.tut_main_is_finish);

                        arrowTarget = null;
                        if (!GameContextModel.Instance.tut_main_is_finish)
                        {
                            FlurryLogger.Instance.Tutorial_Complete(FlurryType.Tut_Complete.ToString());

                            // With alpha 0.001 the original buttons stay in the hierarchy. That
                            // keeps them usable as the UIAnchor container for goshop on the next
                            // line.
                            UFUIHolder<BalanceUIHolder>.Instance.buttons.UIWidget().alpha = 0.001f;
                            getGoShop().Show();


                            getGoShop().GetCachedComponent<UIAnchor>().container = UFUIHolder<BalanceUIHolder>.Instance.buttons;

                            getGoShop().transform.parent = UFUIHolder<BalanceUIHolder>.Instance.GetRoot().transform;


                            // Clicking goshop loads the Menu scene with UI_main01. Because
                            // tut_main_is_finish is set just below, that menu visit goes on to the
                            // shop-button step.
                            UIEventListener.Get(getGoShop()).onClick = (go) =>
                            {

                                new UFAction("Action_BeforeLoading").PriorityHigh().Dispatch();


                                new UFAction("Action_Loading").AddProp("showAfterLoading", "UI_main01").AddProp("sceneName", "Menu").AddProp("useTap", false).AddProp("isInGame", false).PriorityHigh().Dispatch();

                            };
                            GameContextModel.Instance.tut_main_is_finish = true;
                            // st_finish_tutorial is set to 1 together with tut_main_is_finish.
                            GameContextModel.Instance.st_finish_tutorial = 1;
                        }
                        else if (!GameContextModel.Instance.tut_fail_is_finish && !GameContextModel.Instance.og_result)
                        {
                            stopArrowLoop = false;

                            // Unlike the first-mission path, this branch may be the first to need
                            // the arrow after a scene load, so it restarts the loop if none is
                            // running.
                            if (!runningArrowLoop)
                            {
                                UFDispatcher.RunCoroutine(showArrowWithStory());
                            }


                            arrowTargetUsePath = false;
                            useMainCamera = false;

                            arrowIsFollow = true;

                            getFinger().Hide();
                            getMsgBox().Hide();

                            arrowTarget = GameObject.Find("UIRoot/UI_failandsuccess01").FindChild("upgrade");
                            // Added with +=, so the upgrade button's own handler still runs. It
                            // clears the target, and the loop then keeps the arrow hidden.
                            UIEventListener.Get(arrowTarget).onClick += (GameObject go) =>
                            {

                                getArrow().Hide(); getCircle().Hide();

                                arrowTarget = null;
                            };
                            UnityEngine.Debug.Log("####arrowTarget:" + arrowTarget);

                            arrowTargetOffset = new Vector3(0f, 0.05f);
                            // The From and To offsets are zeroed even though follow mode reads
                            // only arrowTargetOffset. A later switch to non-follow mode without
                            // new offsets would tween in place.
                            arrowTargetFromOffset = UnityEngine.Vector3.zero;
                            arrowTargetToOffset = UnityEngine.Vector3.zero;
                            getArrow().transform.eulerAngles = new UnityEngine.Vector3(0, 0, 0);

                            GameContextModel.Instance.tut_fail_is_finish = true;

                        }
                    }
                    catch (System.Exception e)
                    {
                        UnityEngine.Debug.Log(e);
                    }
                    yield return UFDispatcher.RunCoroutine(Next(payload));

                    break;
                }

            // Opening the cash screen finishes the gun-swap step.
            case "Action_HandleViewInside_UI_cash01":
                {
                    try
                    {
                        arrowTarget = null;
                        arrowTargetUsePath = false;
                        // Testing the field rather than calling getFinger avoids spawning a finger
                        // only to hide it.
                        if (finger)
                        {
                            getFinger().Hide();
                        }

                        GameContextModel.Instance.tut_weapon_replace_is_finish = true;

                    }
                    catch (System.Exception e)
                    {
                        UnityEngine.Debug.Log(e);
                    }
                    yield return UFDispatcher.RunCoroutine(Next(payload));
                    break;
                }

            // These four screens only clear the arrow, whether it was driven by path or by object.
            // No flags change.
            case "Action_HandleViewInside_UI_achiev01":
                {
                    arrowTarget = null;
                    arrowTargetUsePath = false;
                    yield return UFDispatcher.RunCoroutine(Next(payload));
                    break;
                }

            case "Action_HandleViewInside_UI_daliy01":
                {
                    arrowTarget = null;
                    arrowTargetUsePath = false;
                    yield return UFDispatcher.RunCoroutine(Next(payload));
                    break;
                }
            case "Action_HandleViewInside_UI_limitedtimeoffer01":
                {
                    arrowTarget = null;
                    arrowTargetUsePath = false;
                    yield return UFDispatcher.RunCoroutine(Next(payload));
                    break;
                }
            case "Action_HandleViewInside_UI_setting01":
                {
                    arrowTarget = null;
                    arrowTargetUsePath = false;
                    yield return UFDispatcher.RunCoroutine(Next(payload));
                    break;
                }
            // Actions the tutorial does not handle pass straight through.
            default:
                {
                    yield return UFDispatcher.RunCoroutine(Next(payload));
                    break;
                }
        }

        // Each step saves its own flag. Once all of them are saved the tutorial is over, and the
        // next start builds the chain without this middleware.
        GameContextModel m = GameContextModel.Instance;
        // If even one flag is false, tut_all_is_finish is left as it was. This code never sets it
        // back to false.
        if (m.tut_main_is_finish && m.tut_start_shop_is_finish && m.tut_shop_is_finish && m.tut_weapon_replace_is_finish
            && m.tut_support_replace_is_finish && m.tut_tap_to_support_is_finish && m.tut_start_mission_is_finish
            && m.tut_choose_mission_is_finish && m.tut_check_mission_is_finish && m.tut_skill_is_finish
            && m.tut_collect_is_finish && m.tut_fail_is_finish && m.tut_protect_is_finish)
        {
            m.tut_all_is_finish = true;
        }
    }

    #region Get And Show and Hide

    /// <summary>
    /// Every getter follows the same pattern. On first use, or after the stored object is
    /// destroyed, it calls _Spawner.Spawn with a UIPart path and parents the result under
    /// UIRoot/Other, which must then exist. Later calls return the same instance.
    /// </summary>
    private UnityEngine.GameObject getGoShop()
    {
        if (!goshop)
        {
            goshop = _Spawner.Spawn("UIPart/goshop");
            goshop.transform.parent = GameObject.Find("UIRoot/Other").transform;
        }
        return goshop;
    }

    private UnityEngine.GameObject getMsgBox()
    {
        if (!msgbox)
        {
            msgbox = _Spawner.Spawn("UIPart/tutmsgbox");
            msgbox.transform.parent = GameObject.Find("UIRoot/Other").transform;
        }
        return msgbox;
    }

    private UnityEngine.GameObject getBorderbox()
    {
        if (!borderbox)
        {
            borderbox = _Spawner.Spawn("UIPart/borderbox");
            borderbox.transform.parent = GameObject.Find("UIRoot/Other").transform;
        }
        return borderbox;
    }

    /// <summary>
    /// The prefab needs a child named txtmsg with a UILabel. A second call replaces the text of the
    /// single shared box and does not stack messages.
    /// </summary>
    private void showMsg(string msg)
    {
        getMsgBox().FindChild("txtmsg").UILabel().text = msg;
        getMsgBox().Show();
    }

    private UnityEngine.GameObject getBg()
    {
        if (!bg)
        {
            bg = _Spawner.Spawn("UIPart/bg");
            bg.transform.parent = GameObject.Find("UIRoot/Other").transform;
        }
        return bg;
    }


    private UnityEngine.GameObject getSkip()
    {
        if (!skip)
        {
            skip = _Spawner.Spawn("UIPart/skip");
            skip.transform.parent = GameObject.Find("UIRoot/Other").transform;
        }
        return skip;
    }


    private UnityEngine.GameObject getArrow()
    {
        if (!arrow)
        {
            arrow = _Spawner.Spawn("UIPart/arrow");
            arrow.transform.parent = GameObject.Find("UIRoot/Other").transform;
        }
        return arrow;
    }

    private UnityEngine.GameObject getFinger()
    {
        if (!finger)
        {
            finger = _Spawner.Spawn("UIPart/finger");
            finger.transform.parent = GameObject.Find("UIRoot/Other").transform;
        }
        return finger;
    }

    private UnityEngine.GameObject getCircle()
    {
        if (!circle)
        {
            circle = _Spawner.Spawn("UIPart/circle");
            circle.transform.parent = GameObject.Find("UIRoot/Other").transform;
        }
        return circle;
    }
    #endregion


    /// <summary>
    /// Waits two seconds, then points the main-camera arrow at the trash with Index 0 until that
    /// trash is destroyed or disabled, and then finishes the collect step. If no such trash exists,
    /// First throws, the catch logs it, trash stays null, the wait loop exits at once and the step
    /// is still marked done.
    /// </summary>
    private System.Collections.IEnumerator doCollect()
    {
        yield return new SimpleWaitForSeconds(2f);
        TrashManager trash = null;

        try
        {
            getMsgBox().Hide();

            trash = UnityEngine.Object.FindObjectsOfType(typeof(TrashManager)).Cast<TrashManager>().Where((TrashManager e) =>
            {
                return e.Index == 0;
            }).First();

            stopArrowLoop = false;
            useMainCamera = true;

            arrowTarget = trash.gameObject;

            arrowIsFollow = true;
            arrowTargetOffset = new Vector2(0, 0.2f);

            // This starts a new arrow loop without checking runningArrowLoop.
            UFDispatcher.RunCoroutine(showArrowWithStory());
        }
        catch (System.Exception e)
        {
            UnityEngine.Debug.Log(e);
        }

        while (trash && trash.enabled)
        {
            yield return null;
        }

        arrowTarget = null;
        GameContextModel.Instance.tut_collect_is_finish = true;
    }


    /// <summary>
    /// Points the arrow at the first robot found for five seconds, then finishes the protect step
    /// and turns stop01's collider back on. If no robot exists, First throws and is logged, and the
    /// five-second wait and completion still happen.
    /// </summary>
    private System.Collections.IEnumerator doProtect()
    {
        try
        {

            RobotManager robot = UnityEngine.Object.FindObjectsOfType(typeof(RobotManager)).Cast<RobotManager>().First();

            stopArrowLoop = false;
            useMainCamera = true;

            arrowTarget = robot.gameObject;


            arrowIsFollow = true;
            arrowTargetOffset = new Vector2(0, 0.2f);

            UFDispatcher.RunCoroutine(showArrowWithStory());
        }
        catch (System.Exception e)
        {
            UnityEngine.Debug.Log(e);
        }

        yield return new SimpleWaitForSeconds(5f);

        try
        {
            isProtectDid = true;
            GameContextModel.Instance.tut_protect_is_finish = true;
            getMsgBox().Hide();
            arrowTarget = null;

            UnityEngine.GameObject stop01 = GameObject.Find("UIRoot/UI_shooting01/panel01/stop01");
            if (stop01)
            {
                stop01.collider.enabled = true;
            }
        }
        catch (System.Exception e)
        {
            UnityEngine.Debug.Log(e);
        }
    }


    /// <summary>
    /// This is the first step of the in-game chain. After two seconds it reveals the left stick,
    /// starts the finger and arrow loops, and circles the finger around movebg. The first press on
    /// move01 ends the step and starts doRightMove.
    /// </summary>
    private System.Collections.IEnumerator doLeftMove()
    {
        yield return new SimpleWaitForSeconds(2f);
        try
        {
            FlurryLogger.Instance.Tutorial_Complete(FlurryType.Tut_Begin.ToString());
            FlurryLogger.Instance.Tutorial_start(FlurryType.Tut_Move.ToString());
            UnityEngine.GameObject movebg = GameObject.Find("UIRoot/UI_shooting01/panel02/movebg");

            movebg.UIWidget().alpha = 1f;
            stopFingerLoop = false;

            // The finger loop starts before fingerTarget is assigned below. On its first frame it
            // may see the old null target, hide the finger, and show it one frame later.
            UFDispatcher.RunCoroutine(showFingerRotate());
            stopArrowLoop = false;
            UFDispatcher.RunCoroutine(showArrowWithStory());

            showMsg(GameContextModel.txt_tutorial_left_stick);

            fingerTarget = movebg;
            // A z rotation of -30 tilts the finger. fingerOffset moves the circle's centre 0.02 of
            // the width right and 0.03 of the height up from the stick.
            getFinger().transform.eulerAngles = new UnityEngine.Vector3(0, 0, -30);
            fingerOffset = new UnityEngine.Vector2(0.02f, 0.03f);
            bool doLeft = false;
            UnityEngine.GameObject handle = fingerTarget.FindChild("move01");
            // onPress fires on both press and release and ignores state. The captured doLeft local
            // makes the body run once, even though the handler stays attached.
            UIEventListener.Get(handle).onPress += (GameObject go, bool state) =>
            {
                if (!doLeft)
                {
                    getMsgBox().Hide();
                    fingerTarget = null;
                    UFDispatcher.RunCoroutine(doRightMove());

                    doLeft = true;
                    GameContextModel.Instance.Tut_IsLeft = true;
                }
            };



        }
        catch (System.Exception e)
        {
            UnityEngine.Debug.Log(e);
        }
    }

    /// <summary>
    /// Once per frame, picks a camera, resolves the target (path first, then arrowTarget), converts
    /// its screen position to fractions and places the arrow. The circle goes to the target's world
    /// position. When there is no target, both are hidden. The loop runs until stopArrowLoop is
    /// true and then clears runningArrowLoop.
    /// </summary>
    private System.Collections.IEnumerator showArrowWithStory()
    {
        runningArrowLoop = true;
        Camera camera = null;
        // Both cameras are looked up once, when the loop starts. A loop that outlives a camera
        // keeps the reference it found at the start.
        Camera uicamera = GameObject.Find("Camera").camera;
        Camera mainCamera = Camera.main;

        while (!stopArrowLoop)
        {

            if (useMainCamera)
            {
                camera = mainCamera;
            }
            else
            {
                camera = uicamera;
            }
            if (arrowTargetUsePath)
            {

                UnityEngine.GameObject go = UnityEngine.GameObject.Find(arrowTargetpath);

                if (go)
                {
                    getArrow().Show();
                    getCircle().Show();
                    if (arrowIsFollow)
                    {
                        getArrow().GetCachedComponent<TweenUIAnchor>().enabled = false;
                        var offset = getArrow().GetCachedComponent<TweenVector3>().current;

                        var screenPos = camera.WorldToScreenPoint(go.transform.position);
                        // Worked example: a target projected to (960, 540) on a 1920x1080 screen
                        // gives (0.5, 0.5). Adding (0, 0.05) gives (0.5, 0.55), and the next line
                        // adds the current x and y of the TweenVector3 bob.
                        getArrow().GetCachedComponent<UIAnchor>().relativeOffset = new Vector2(screenPos.x / Screen.width, screenPos.y / Screen.height) + arrowTargetOffset;
                        getArrow().GetCachedComponent<UIAnchor>().relativeOffset += new Vector2(offset.x, offset.y);
                        getCircle().transform.position = go.transform.position;
                    }
                    else
                    {
                        var offset = getArrow().GetCachedComponent<TweenVector3>().current;

                        var screenPos = camera.WorldToScreenPoint(go.transform.position);

                        // In non-follow mode the tween endpoints are rewritten every frame, so the
                        // tween keeps up with a moving target.
                        getArrow().GetCachedComponent<TweenUIAnchor>().enabled = true;
                        getArrow().GetCachedComponent<TweenUIAnchor>().from = new Vector2(screenPos.x / Screen.width, screenPos.y / Screen.height) + arrowTargetFromOffset;
                        getArrow().GetCachedComponent<TweenUIAnchor>().to = new Vector2(screenPos.x / Screen.width, screenPos.y / Screen.height) + arrowTargetToOffset;
                        getCircle().transform.position = go.transform.position;
                    }
                }
                else
                {
                    getArrow().Hide();
                    getCircle().Hide();
                }
            }
            else if (arrowTarget)
            {
                // This branch mirrors the path branch above, with arrowTarget already resolved
                // instead of looked up by name.
                if (arrowIsFollow)
                {
                    getArrow().Show();
                    getCircle().Show();
                    getArrow().GetCachedComponent<TweenUIAnchor>().enabled = false;
                    var offset = getArrow().GetCachedComponent<TweenVector3>().current;
                    var screenPos = camera.WorldToScreenPoint(arrowTarget.transform.position);
                    getArrow().GetCachedComponent<UIAnchor>().relativeOffset = new Vector2(screenPos.x / Screen.width, screenPos.y / Screen.height) + arrowTargetOffset;
                    getArrow().GetCachedComponent<UIAnchor>().relativeOffset += new Vector2(offset.x, offset.y);


                    getCircle().transform.position = arrowTarget.transform.position;
                }
                else
                {
                    getArrow().Show();
                    getCircle().Show();
                    var offset = getArrow().GetCachedComponent<TweenVector3>().current;
                    var screenPos = camera.WorldToScreenPoint(arrowTarget.transform.position);
                    getArrow().GetCachedComponent<TweenUIAnchor>().enabled = true;
                    getArrow().GetCachedComponent<TweenUIAnchor>().from = new Vector2(screenPos.x / Screen.width, screenPos.y / Screen.height) + arrowTargetFromOffset;
                    getArrow().GetCachedComponent<TweenUIAnchor>().to = new Vector2(screenPos.x / Screen.width, screenPos.y / Screen.height) + arrowTargetToOffset;

                    getCircle().transform.position = arrowTarget.transform.position;
                }
            }
            else
            {
                getArrow().Hide();
                getCircle().Hide();
            }

            yield return null;
        }
        runningArrowLoop = false;
    }


    /// <summary>
    /// Circles the finger around fingerTarget's screen position plus fingerOffset through
    /// UIAnchor.relativeOffset. Position tweens and scale tweens are turned off for the duration.
    /// The loop runs until stopFingerLoop is true.
    /// </summary>
    private System.Collections.IEnumerator showFingerRotate()
    {
        getFinger().GetCachedComponent<UIAnchor>().enabled = true;
        getFinger().GetCachedComponent<TweenPosition>().enabled = false;
        getFinger().GetCachedComponent<TweenScale>().enabled = false;
        float t = 0;
        runningFingerLoop = true;
        while (!stopFingerLoop)
        {
            if (fingerTarget)
            {
                getFinger().Show();
                // The angle moves 0.03 radians per frame, so a full turn takes about 209 frames,
                // roughly 3.5 seconds at 60 fps. Because the angle decreases, the finger moves
                // clockwise.
                t -= 2 * 1.5f * 0.01f;
                var screenPos = UICamera.currentCamera.WorldToScreenPoint(fingerTarget.transform.position);
                Vector2 circleCenter = new Vector2(screenPos.x / Screen.width, screenPos.y / Screen.height) + fingerOffset;
                // Scaling cos by height/width makes the circle round in pixels. On 1920x1080 the x
                // radius is 0.1 × 0.5625 = 0.05625 of the width (108 pixels), which matches the y
                // radius of 0.1 of the height (108 pixels).
                getFinger().GetCachedComponent<UIAnchor>().relativeOffset = circleCenter + new Vector2(Mathf.Cos(t) / Screen.width * Screen.height, Mathf.Sin(t)) * 0.1f;
            }
            else
            {
                getFinger().Hide();
            }
            yield return null;
        }
        runningFingerLoop = false;
    }


    /// <summary>
    /// After two seconds this repeats the stick step for the right stick. A y rotation of 180
    /// mirrors the finger and the offset is flipped to the left. The first press on move02 hides
    /// the message, clears the finger and starts doChangeGun.
    /// </summary>
    private System.Collections.IEnumerator doRightMove()
    {
        yield return new SimpleWaitForSeconds(2f);
        try
        {
            FlurryLogger.Instance.Tutorial_Complete(FlurryType.Tut_Move.ToString());
            FlurryLogger.Instance.Tutorial_start(FlurryType.Tut_Shooting.ToString());
            showMsg(GameContextModel.txt_tutorial_right_stick);

            UnityEngine.GameObject movebg1 = GameObject.Find("UIRoot/UI_shooting01/panel02/movebg1");
            movebg1.UIWidget().alpha = 1f;

            fingerTarget = movebg1;
            getFinger().transform.eulerAngles = new UnityEngine.Vector3(0, 180, -30);
            fingerOffset = new UnityEngine.Vector2(-0.02f, 0.03f);
            bool doRight = false;
            UnityEngine.GameObject handle = fingerTarget.FindChild("move02");
            UIEventListener.Get(handle).onPress += (GameObject go, bool state) =>
            {
                if (!doRight)
                {
                    getMsgBox().Hide();
                    fingerTarget = null;
                    UFDispatcher.RunCoroutine(doChangeGun());
                    doRight = true;
                }
            };



        }
        catch (System.Exception e)
        {
            UnityEngine.Debug.Log(e);
        }
    }


    /// <summary>
    /// Polls every frame until Tut_Group1Dead is true, which is set outside this file, then waits
    /// one more second. It then shows only the weapon-switch control and points a tweening UI arrow
    /// at changebullets. The first press brings the sticks back and starts doUseSupport.
    /// </summary>
    private System.Collections.IEnumerator doChangeGun()
    {
        while (!GameContextModel.Instance.Tut_Group1Dead)
        {
            yield return null;
        }
        yield return new SimpleWaitForSeconds(1f);
        try
        {
            FlurryLogger.Instance.Tutorial_Complete(FlurryType.Tut_Shooting.ToString());
            FlurryLogger.Instance.Tutorial_start(FlurryType.Tut_Change_Gun.ToString());
            bool doChangeWeapon = false;
            showMsg(GameContextModel.txt_tutorial_change_weapon);

            UnityEngine.GameObject changegun = GameObject.Find("UIRoot/UI_shooting01/changegun");
            UnityEngine.GameObject movebg = GameObject.Find("UIRoot/UI_shooting01/panel02/movebg");
            UnityEngine.GameObject movebg1 = GameObject.Find("UIRoot/UI_shooting01/panel02/movebg1");
            changegun.UIWidget().alpha = 1f;
            movebg.UIWidget().alpha = 0.00001f;
            movebg1.UIWidget().alpha = 0.00001f;

            UnityEngine.GameObject changebullets = GameObject.Find("UIRoot/UI_shooting01/changegun/changebullets");
            // The arrow loop started by doLeftMove is still running, so setting the target and
            // mode here is enough to move the arrow.
            arrowTarget = changebullets;


            arrowIsFollow = false;
            useMainCamera = false;
            arrowTargetUsePath = false;
            arrowTargetFromOffset = new UnityEngine.Vector3(0f, 0.03f);
            arrowTargetToOffset = new UnityEngine.Vector3(0f, 0.1f);
            getArrow().transform.eulerAngles = UnityEngine.Vector3.zero;

            UIEventListener.Get(changebullets).onPress += (GameObject go, bool state) =>
            {
                if (!doChangeWeapon)
                {
                    showMsg(GameContextModel.txt_tutorial_kill_all);
                    arrowTarget = null;

                    doChangeWeapon = true;
                    movebg.UIWidget().alpha = 1f;
                    movebg1.UIWidget().alpha = 1f;
                    FlurryLogger.Instance.Tutorial_Complete(FlurryType.Tut_Change_Gun.ToString());
                    UFDispatcher.RunCoroutine(doUseSupport());

                    GameContextModel.Instance.Tut_IsChangeGun = true;
                }
            };
        }
        catch (System.Exception e)
        {
            UnityEngine.Debug.Log(e);
        }
    }


    /// <summary>
    /// Waits for Tut_Group2Dead, then damages the hero and, after a second, shows only the heal
    /// skill with a border around the health bar. The first press on skillbt01 restores all
    /// controls and starts doGoGate.
    /// </summary>
    private System.Collections.IEnumerator doUseSupport()
    {
        while (!GameContextModel.Instance.Tut_Group2Dead)
        {
            yield return null;
        }
        // This lowers the hero's Hp by 100 once, before the heal prompt appears.
        AIContext.Instance.Hero.GetCachedComponent<BattleAgent>().BaseData.Hp -= 100;
        yield return new SimpleWaitForSeconds(1f);
        try
        {

            FlurryLogger.Instance.Tutorial_start(FlurryType.Tut_Recovery.ToString());

            UnityEngine.GameObject changegun = GameObject.Find("UIRoot/UI_shooting01/changegun");
            UnityEngine.GameObject stop01 = GameObject.Find("UIRoot/UI_shooting01/panel01/stop01");
            UnityEngine.GameObject skillbox = GameObject.Find("UIRoot/UI_shooting01/panel02/skillbox");
            UnityEngine.GameObject movebg = GameObject.Find("UIRoot/UI_shooting01/panel02/movebg");
            UnityEngine.GameObject movebg1 = GameObject.Find("UIRoot/UI_shooting01/panel02/movebg1");
            UnityEngine.GameObject skill01 = GameObject.Find("UIRoot/UI_shooting01/panel02/skillbox/skill01");
            UnityEngine.GameObject skill02 = GameObject.Find("UIRoot/UI_shooting01/panel02/skillbox/skill02");
            UnityEngine.GameObject p1blood01 = GameObject.Find("UIRoot/UI_shooting01/panel01/p1blood01");


            var screenPos = UICamera.currentCamera.WorldToScreenPoint(p1blood01.transform.position);
            // The border box is anchored once at the health bar's screen fraction and is not
            // updated afterwards.
            getBorderbox().GetCachedComponent<UIAnchor>().relativeOffset = new Vector2(screenPos.x / Screen.width, screenPos.y / Screen.height);
            getBorderbox().Show();



            changegun.UIWidget().alpha = 0.00001f;
            movebg.UIWidget().alpha = 0.00001f;
            movebg1.UIWidget().alpha = 0.00001f;
            skillbox.UIWidget().alpha = 1f;
            skill01.UIWidget().alpha = 1f;
            skill02.UIWidget().alpha = 0.00001f;

            // The arrow keeps the non-follow mode, UI camera and From/To offsets that doChangeGun
            // set, so it tweens above the heal button.
            arrowTarget = skill01.FindChild("skillbt01");
            bool doSupport = false;
            showMsg(GameContextModel.txt_tutorial_use_heal);
            UIEventListener.Get(arrowTarget).onPress += (GameObject go, bool state) =>
            {
                if (!doSupport)
                {
                    getBorderbox().Hide();
                    arrowTarget = null;

                    doSupport = true;
                    changegun.UIWidget().alpha = 1f;
                    skillbox.UIWidget().alpha = 1f;
                    movebg1.UIWidget().alpha = 1f;
                    movebg.UIWidget().alpha = 1f;
                    skill02.UIWidget().alpha = 1f;

                    GameContextModel.Instance.Tut_IsSupport = true;

                    FlurryLogger.Instance.Tutorial_Complete(FlurryType.Tut_Recovery.ToString());

                    UFDispatcher.RunCoroutine(doGoGate());
                }

            };
        }
        catch (System.Exception e)
        {
            UnityEngine.Debug.Log(e);
        }
    }

    /// <summary>
    /// This is the last step of the chain. It shows the next-gate message for three seconds and
    /// then hides it.
    /// </summary>
    private System.Collections.IEnumerator doGoGate()
    {
        showMsg(GameContextModel.txt_tutorial_next_gate);
        yield return new SimpleWaitForSeconds(3f);
        getMsgBox().Hide();
    }
}
