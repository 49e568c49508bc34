/*
 * Builds the list cells for skills, weapons and support items, and starts the shooting scene. Each
 * cell class finds its child objects by name once, then wires click and drag handlers that send
 * UFAction messages. Those handlers read the item and state that Render last stored on the root's
 * UIProperty, so Render must run before a click or drag can carry data. Render is a coroutine that
 * does all its work before its single yield. FluxShooting's Start registers windows and stores,
 * installs dispatcher middleware, then sends the scene-start actions in a fixed order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One skill cell. The state tuple holds an unlocked flag and two counts that are shown as a
/// fraction.
/// </summary>
public class SkillItem
{
    private GameObject root;

    private GameObject lock01;

    private GameObject selected01;

    private GameObject icon01;

    private GameObject txtpoint01;

    public SkillItem(GameObject root)
    {
        this.root = root;
        lock01 = GetRoot().FindChild("lock01");
        selected01 = GetRoot().FindChild("selected01");
        txtpoint01 = GetRoot().FindChild("txtpoint01");
        icon01 = GetRoot().FindChild("icon01");
        // The selected skill comes from UIProperty.obj on the clicked object, which Render sets.
        UIEventListener.Get(root).onClick = delegate(GameObject go)
        {
            new UFAction("Action_SelectSkill").AddProp("SelectedSkill", go.GetCachedComponent<UIProperty>().obj).PriorityHigh().Dispatch();
        };
    }

    public GameObject GetRoot()
    {
        return root;
    }

    /// <summary>
    /// For example, state (true, 2, 5) hides the lock, draws the icon at full brightness and shows
    /// "2/5". The selection frame stays in place but becomes invisible when the cell is not
    /// selected, because its alpha is set to 0.
    /// </summary>
    public IEnumerator Render(ItemInfoModel item, Tuple<bool, int, int> state, bool selected)
    {
        if (selected)
        {
            selected01.UISprite().color = Color.yellow;
            selected01.UISprite().alpha = 1f;
        }
        else
        {
            selected01.UISprite().color = Color.white;
            selected01.UISprite().alpha = 0f;
        }
        lock01.SetActiveRecursively(!state.Item1);
        icon01.UISprite().spriteName = item.icon;
        if (state.Item1)
        {
            icon01.UISprite().color = Color.white;
        }
        else
        {
            // A locked skill's icon is tinted white with its HSB brightness cut to 0.3, which
            // draws it dark grey.
            icon01.UISprite().color = HSBColor.FromColor(Color.white).B(0.3f).ToColor();
        }
        txtpoint01.UILabel().text = state.Item2 + "/" + state.Item3;
        // UIProperty is added on first render so the click handler has a place to read the item
        // from.
        if (!root.GetComponent<UIProperty>())
        {
            root.AddComponent<UIProperty>();
        }
        root.GetCachedComponent<UIProperty>().obj = item;
        yield return 0;
    }
}

/// <summary>
/// One weapon slot. State Item2 is the slot kind: 1 is an empty slot and 2 is a filled one. Item3
/// is the slot index, Item1 marks it equipped, Item4 marks it new, Item5 is the level and Item6
/// shows the upgrade marker.
/// </summary>
public class WeaponItem
{
    private GameObject root;

    private GameObject flash;

    private GameObject lock_;

    private GameObject plus;

    private GameObject txtname;

    private GameObject bg;

    private GameObject icon;

    private GameObject equiped;

    private GameObject stars;

    private GameObject star1;

    private GameObject star2;

    private GameObject star3;

    private GameObject flashbg;

    private GameObject newicon;

    private GameObject txtlv;

    private GameObject upgrade;

    public WeaponItem(GameObject root)
    {
        this.root = root;
        flash = GetRoot().FindChild("flash");
        lock_ = GetRoot().FindChild("lock");
        txtname = GetRoot().FindChild("txtname");
        bg = GetRoot().FindChild("bg");
        icon = GetRoot().FindChild("icon");
        equiped = GetRoot().FindChild("selected");
        plus = GetRoot().FindChild("plus");
        stars = GetRoot().FindChild("stars");
        star1 = GetRoot().FindChild("star01");
        star2 = GetRoot().FindChild("star02");
        star3 = GetRoot().FindChild("star03");
        flashbg = GetRoot().FindChild("flashbg");
        newicon = GetRoot().FindChild("newicon");
        txtlv = GetRoot().FindChild("txtlv");
        upgrade = GetRoot().FindChild("upgrade");
        // A click on an empty slot opens the shop window. A click on a filled slot selects the
        // weapon together with its index. Any other kind does nothing.
        UIEventListener.Get(root).onClick = delegate(GameObject go)
        {
            Tuple<bool, int, int, bool, int, bool> tuple = go.GetCachedComponent<UIProperty>().obj2 as Tuple<bool, int, int, bool, int, bool>;
            if (tuple.Item2 == 1)
            {
                new UFAction("Action_ShowWindow").AddProp("currentShow", "UI_shop01").PriorityHigh().Dispatch();
            }
            else if (tuple.Item2 == 2)
            {
                new UFAction("Action_SelectWeapon").AddProp("SelectWeapon", go.GetCachedComponent<UIProperty>().obj).AddProp("SelectWeaponIndex", tuple.Item3).PriorityHigh().Dispatch();
            }
        };
        // Only filled slots start a weapon drag. The handler reads the slot kind again at the
        // moment the drag begins.
        GetRoot().GetCachedComponent<UIDragDropItem>().OnDragBegin = delegate(GameObject go)
        {
            Tuple<bool, int, int, bool, int, bool> tuple = go.GetCachedComponent<UIProperty>().obj2 as Tuple<bool, int, int, bool, int, bool>;
            if (tuple.Item2 == 2)
            {
                new UFAction("Action_StartDragWeaponItem").AddProp("DragedItem", go.GetCachedComponent<UIProperty>().obj).AddProp("DragedItemIndex", tuple.Item3).PriorityHigh().Dispatch();
            }
        };
        // Finishing a drag always sends the cancel action, whatever the slot kind.
        GetRoot().GetCachedComponent<UIDragDropItem>().OnDragFinish = delegate(GameObject go)
        {
            new UFAction("Action_CancelDragWeaponItem").PriorityHigh().Dispatch();
        };
    }

    public GameObject GetRoot()
    {
        return root;
    }

    public IEnumerator Render(ItemInfoModel item, Tuple<bool, int, int, bool, int, bool> state, bool selected)
    {
        // The cell is hidden, and rendering stops, only when both arguments are null. This method
        // never calls Show on the root.
        if (item == null && state == null)
        {
            GetRoot().Hide();
            yield break;
        }
        if (!root.GetComponent<UIProperty>())
        {
            root.AddComponent<UIProperty>();
        }
        root.GetCachedComponent<UIProperty>().obj = item;
        // State is stored beside the item because the click and drag handlers branch on it.
        root.GetCachedComponent<UIProperty>().obj2 = state;
        equiped.SetActiveRecursively(state.Item1);
        newicon.SetActiveRecursively(state.Item4);
        if (selected)
        {
            bg.UISprite().color = Color.yellow;
            flashbg.Show();
        }
        else
        {
            bg.UISprite().color = Color.white;
            flashbg.Hide();
        }
        // An empty slot turns off dragging, shows only the plus sign, and colours the flash with
        // rank 0.
        if (state.Item2 == 1)
        {
            root.GetCachedComponent<UIDragDropItem>().enabled = false;
            lock_.Hide();
            plus.Show();
            icon.Hide();
            txtname.Hide();
            stars.Hide();
            txtlv.Hide();
            upgrade.Hide();
            flash.UISprite().color = ColorHelper.GetWeaponColorByRank(0);
        }
        else if (state.Item2 == 2)
        {
            flash.UISprite().color = ColorHelper.GetWeaponColorByRank(item.rank);
            // Equipped weapons cannot be dragged out of their slot.
            root.GetCachedComponent<UIDragDropItem>().enabled = !state.Item1;
            lock_.Hide();
            plus.Hide();
            icon.Show();
            txtname.Show();
            icon.UISprite().spriteName = item.icon;
            txtname.UILabel().text = item.name;
            stars.Show();
            // Rank 1 shows star3 alone, rank 2 shows star2 and star3, and rank 3 shows all three.
            // Any other rank leaves the stars as the previous render set them.
            if (item.rank == 1)
            {
                star1.Hide();
                star2.Hide();
                star3.Show();
            }
            else if (item.rank == 2)
            {
                star1.Hide();
                star2.Show();
                star3.Show();
            }
            else if (item.rank == 3)
            {
                star1.Show();
                star2.Show();
                star3.Show();
            }
            txtlv.Show();
            // A level of 4 in Item5 reads "Lv.4".
            txtlv.UILabel().text = "Lv." + state.Item5;
            upgrade.SetActiveRecursively(state.Item6);
        }
        yield return 0;
    }
}

/// <summary>
/// One support-item cell. State Item1 marks it equipped, Item2 is its index and Item3 is the count.
/// </summary>
public class SupportItem
{
    private GameObject root;

    private GameObject flash;

    private GameObject flashbg;

    private GameObject txtname;

    private GameObject bg;

    private GameObject icon;

    private GameObject equiped;

    private GameObject triangle;

    private GameObject txtcount;

    public SupportItem(GameObject root)
    {
        this.root = root;
        flash = GetRoot().FindChild("flash");
        txtname = GetRoot().FindChild("txtname");
        bg = GetRoot().FindChild("bg");
        icon = GetRoot().FindChild("icon");
        equiped = GetRoot().FindChild("selected");
        triangle = GetRoot().FindChild("triangle");
        txtcount = GetRoot().FindChild("txtcount");
        flashbg = GetRoot().FindChild("flashbg");
        UIEventListener.Get(root).onClick = delegate(GameObject go)
        {
            // The index sent with the selection is Item2 of the state that Render stored in obj2.
            new UFAction("Action_SelectSuppport").AddProp("SelectSuppport", go.GetCachedComponent<UIProperty>().obj).AddProp("SelectSuppportIndex", (go.GetCachedComponent<UIProperty>().obj2 as Tuple<bool, int, int>).Item2).PriorityHigh().Dispatch();
        };
        // Unlike weapons, every support drag start sends the action, because the state carries no
        // slot kind.
        GetRoot().GetCachedComponent<UIDragDropItem>().OnDragBegin = delegate(GameObject go)
        {
            new UFAction("Action_StartDragSupportItem").AddProp("DragedItem", go.GetCachedComponent<UIProperty>().obj).AddProp("DragedItemIndex", (go.GetCachedComponent<UIProperty>().obj2 as Tuple<bool, int, int>).Item2).PriorityHigh().Dispatch();
        };
        GetRoot().GetCachedComponent<UIDragDropItem>().OnDragFinish = delegate(GameObject go)
        {
            new UFAction("Action_CancelDragSupportItem").PriorityHigh().Dispatch();
        };
    }

    public GameObject GetRoot()
    {
        return root;
    }

    public IEnumerator Render(ItemInfoModel item, Tuple<bool, int, int> state, bool selected)
    {
        // The cell hides if either argument is null. Otherwise it calls Show, so a reused cell
        // that was hidden appears again.
        if (item == null || state == null)
        {
            GetRoot().Hide();
        }
        else
        {
            GetRoot().Show();
            if (!root.GetComponent<UIProperty>())
            {
                root.AddComponent<UIProperty>();
            }
            root.GetCachedComponent<UIProperty>().obj = item;
            root.GetCachedComponent<UIProperty>().obj2 = state;
            // Equipped supports cannot be dragged.
            GetRoot().GetCachedComponent<UIDragDropItem>().enabled = !state.Item1;
            txtname.UILabel().text = item.name;
            icon.UISprite().spriteName = item.icon;
            equiped.SetActiveRecursively(state.Item1);
            // A count of 3 in Item3 reads "x3".
            txtcount.UILabel().text = "x" + state.Item3;
            flash.UISprite().color = ColorHelper.GetWeaponColorByRank(item.rank);
            if (selected)
            {
                bg.UISprite().color = Color.yellow;
                flashbg.Show();
            }
            else
            {
                bg.UISprite().color = Color.white;
                flashbg.Hide();
            }
        }
        yield return 0;
    }
}

/// <summary>
/// Runs when the shooting scene's object starts and sets up its UI flow.
/// </summary>
public class FluxShooting : MonoBehaviour
{
    private IEnumerator Start()
    {
        UIRouter router = UIRouter.Instance;
        // Each window name is bound to its holder and to the menu layers it uses. The loading
        // window alone is given both the Menu and the Main layers.
        router.Router("UI_shooting01", UFUIHolder<ShootingUIHolder>.Instance, FluxMenu.Main, FluxMenu.Main_Low);
        router.Router("UI_pause01", UFUIHolder<PauseUIHolder>.Instance, FluxMenu.Main, FluxMenu.Main_Low);
        router.Router("UI_failandsuccess01", UFUIHolder<BalanceUIHolder>.Instance, FluxMenu.Main, FluxMenu.Main_Low);
        router.Router("UI_levelup01", UFUIHolder<LevelUpUIHolder>.Instance, FluxMenu.Main, FluxMenu.Main_Low);
        router.Router("UI_enjoy01", UFUIHolder<RateUIHolder>.Instance, FluxMenu.Main, FluxMenu.Main_Low);
        router.Router("UI_loading01", UFUIHolder<LoadingUIHolder>.Instance, FluxMenu.Menu, FluxMenu.Menu_Low, FluxMenu.Main, FluxMenu.Main_Low);
        // The stores are registered before any action below is dispatched.
        UFStore<ShootingStore>.Instance.Registered();
        UFStore<PauseStore>.Instance.Registered();
        UFStore<BalanceStore>.Instance.Registered();
        UFStore<LevelUpStore>.Instance.Registered();
        UFStore<BloodsStore>.Instance.Registered();
        // The TutManager middleware is added only when the run level is Start. Other runs get the
        // router alone.
        if (AIContext.Instance.runLevel == RunLevel.Start)
        {
            UFDispatcher.ApplyMiddleware(router, new TutManager());
        }
        else
        {
            UFDispatcher.ApplyMiddleware(router);
        }
        // The scene-prepare action goes first, then scene start, then the request to show the
        // shooting window. All three are sent with high priority.
        new UFAction("Action_BeforeStartScene").PriorityHigh().Dispatch();
        new UFAction("Action_StartScene").PriorityHigh().Dispatch();
        new UFAction("Action_ShowWindow").AddProp("currentShow", "UI_shooting01").PriorityHigh().Dispatch();
        // Everything is done before this yield, so the coroutine ends on the next frame.
        yield return null;
    }
}
