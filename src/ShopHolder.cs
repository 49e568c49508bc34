/*
 * Runs the shop screen. Init finds the shop panel and its widgets, wraps three crate slots and
 * three weapon slots, ties button clicks to dispatched UFActions, and registers OnUpdate as a
 * ShopStore change listener. OnUpdate is a coroutine: it binds each store state into the [Binding]
 * fields, then refreshes the currency labels, tab colours, red-point counters and whichever tab is
 * active, rendering the slots one after another. Init must run before any update, because GetRoot
 * returns the root that Init assigns. FuncContext at the end holds a single integer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Designs.Scripts.Shop;


/// <summary>
/// 商店中的显示区
/// </summary>
public class ShopHolder : UFUIHolder<ShopHolder>
{
    /// <summary>
    /// Shop panel found under UIRoot; every widget except the tab children is looked up relative to
    /// it through GetRoot.
    /// </summary>
    private GameObject root;
    /// <summary>
    /// 返回按钮
    /// </summary>
    private GameObject back;
    /// <summary>
    /// 加金币
    /// </summary>
    private GameObject AddGold;
    /// <summary>
    /// 加钻石
    /// </summary>
    private GameObject AddBuck;
    /// <summary>
    /// 切换箱子显示按钮
    /// </summary>
    private GameObject cratebtn;
    /// <summary>
    /// 切换武器显示按钮
    /// </summary>
    private GameObject weaponbtn;

    /// <summary>
    /// 箱子区域
    /// </summary>
    private GameObject crates;

    /// <summary>
    /// 武器区域
    /// </summary>
    private GameObject weapongos;

    /// <summary>
    /// 箱子选中指示器
    /// </summary>
    private GameObject crateIndicator;

    /// <summary>
    /// 武器选中指示器
    /// </summary>
    private GameObject weaponIndicator;

    /// <summary>
    /// 箱子红点
    /// </summary>
    private GameObject crateRedpoint;

    /// <summary>
    /// 武器红点
    /// </summary>
    private GameObject weaponRedpoint;

    /// <summary>
    /// 箱子提示数
    /// </summary>
    private GameObject crateInfo;

    /// <summary>
    /// 武器提示数
    /// </summary>
    private GameObject weaponInfo;

    /// <summary>
    /// 钻石数量
    /// </summary>
    public GameObject txtbucks;

    /// <summary>
    /// 金币数量
    /// </summary>
    public GameObject txtgolds;

    /// <summary>
    /// 武器刷新说明
    /// </summary>
    public GameObject infoicon;

    /// <summary>
    /// 顶部标签文字
    /// </summary>
    private GameObject txtweaponslabel;

    /// <summary>
    /// 箱子条目
    /// </summary>
    private List<ShopCrateItem> shopCreateItems = new List<ShopCrateItem>();

    /// <summary>
    /// 武器条目
    /// </summary>
    private List<ShopWeaponItem> shopWeaponItems = new List<ShopWeaponItem>();
    

    /// <summary>
    /// Passed unchanged to each crate slot's Render; it does not choose the tab, isShowCrate does.
    /// </summary>
    [Binding]
    private bool showBoxes = true;

    /// <summary>
    /// 箱子条目信息
    /// </summary>
    [Binding]
    private List<ItemInfoModel> items;

    /// <summary>
    /// 武器条目
    /// </summary>
    [Binding]
    private List<ItemInfoModel> weaponItems;

    /// <summary>
    /// 箱子显示
    /// </summary>
    [Binding]
    private List<Tuple<ItemInfoModel, ShopCrateState, int>> crateStates = new List<Tuple<ItemInfoModel, ShopCrateState, int>>();
    /// <summary>
    /// Chooses the active tab. True shows crates, false shows weapons, and it also sets the tab
    /// colours and indicators.
    /// </summary>
    [Binding]
    private bool isShowCrate = true;

    /// <summary>
    /// 武器显示
    /// </summary>
    [Binding]
    private List<WeaponInfoModel> weapons;

    /// <summary>
    /// 箱子完成时间
    /// </summary>
    [Binding]
    private DateTime crateFinishTime;

    [Binding]
    private List<int> current_day_buy_count;

    /// <summary>
    /// 武器状态
    /// </summary>
    [Binding]
    private List<Tuple<int, int>> gunStates = new List<Tuple<int, int>>();
    /// <summary>
    /// Read at the same index as weaponItems, weapons and gunStates, so weapon slot i gets price i.
    /// </summary>
    [Binding]
    private List<int> prices;
    /// <summary>
    /// Number shown on the crate tab's red point; zero hides the red point.
    /// </summary>
    [Binding]
    private int crateCount;
    [Binding]
    private int weaponCount;
    /// <summary>
    /// Inserted into the weapons label between NGUI colour tags.
    /// </summary>
    [Binding]
    private string weaponChangeTime;


    /// <summary>
    /// Does nothing; all setup happens in Init.
    /// </summary>
    public ShopHolder()
    {
       
    }

    public override void Init()
    {
        GameObject uiRoot = GameObject.Find("UIRoot");
        // Must be assigned before the lookups below, since GetRoot returns this field.
        root = uiRoot.FindChild("UI_shop01");

        back = GetRoot().FindChild("back_button");
        AddGold = GetRoot().FindChild("addgolds");
        AddBuck = GetRoot().FindChild("addbucks");
        cratebtn = GetRoot().FindChild("cratebtn");
        weaponbtn = GetRoot().FindChild("weaponbtn");
        crates = GetRoot().FindChild("crates");
        weapongos = GetRoot().FindChild("weapons");
        crateIndicator = cratebtn.FindChild("indicator");
        weaponIndicator = weaponbtn.FindChild("indicator");
        crateRedpoint = cratebtn.FindChild("crateredpoint");
        weaponRedpoint = weaponbtn.FindChild("weaponredpoint");
        crateInfo = cratebtn.FindChild("txtcratecount");
        weaponInfo = weaponbtn.FindChild("txtweaponcount");
        txtweaponslabel = GetRoot().FindChild("txtweaponslabel");

        // Clearing first means a second Init call still leaves exactly three slot wrappers in each
        // list.
        shopCreateItems.Clear();
        shopCreateItems.Add(new ShopCrateItem(GetRoot().FindChild("crate1")));
        shopCreateItems.Add(new ShopCrateItem(GetRoot().FindChild("crate2")));
        shopCreateItems.Add(new ShopCrateItem(GetRoot().FindChild("crate3")));


        shopWeaponItems.Clear();
        shopWeaponItems.Add(new ShopWeaponItem(GetRoot().FindChild("weapon1")));
        shopWeaponItems.Add(new ShopWeaponItem(GetRoot().FindChild("weapon2")));
        shopWeaponItems.Add(new ShopWeaponItem(GetRoot().FindChild("weapon3")));

        txtbucks = GetRoot().FindChild("txtbucks");
        txtgolds = GetRoot().FindChild("txtgolds");
        infoicon = GetRoot().FindChild("weaponinfoicon");


        // Dispatches two actions in order: first Action_FlashMissionMaps, then Action_HistroyBack.
        UIEventListener.Get(back).onClick = (go) =>{
            new UFAction("Action_FlashMissionMaps").PriorityHigh().Dispatch();
            new UFAction("Action_HistroyBack").PriorityHigh().Dispatch();
         };
        UIEventListener.Get(cratebtn).onClick  = (go) => {
            new UFAction("Action_ShowShopCrate").PriorityHigh().Dispatch();
        };
        UIEventListener.Get(weaponbtn).onClick = (go) => {
            new UFAction("Action_ShowShopWeapon").PriorityHigh().Dispatch();
        };
        UIEventListener.Get(AddGold).onClick = (go) => {
            // Hides the 3D crate display before the cash dialog opens; the Currency prop tells
            // that dialog golds_01 or bucks_01.
            new UFAction("Action_HideShop3DBox").NotFilter().PriorityHigh().Dispatch();
            new UFAction("Action_ShowDialogWithAnim").AddProp("currentShow", "UI_cash01").AddProp("Currency", "golds_01").PriorityHigh().NotFilter().Dispatch();
        };

        UIEventListener.Get(AddBuck).onClick = (go) =>{
            new UFAction("Action_HideShop3DBox").NotFilter().PriorityHigh().Dispatch();
            new UFAction("Action_ShowDialogWithAnim").AddProp("currentShow", "UI_cash01").AddProp("Currency", "bucks_01").PriorityHigh().NotFilter().Dispatch();
        };

        UIEventListener.Get(infoicon).onClick = (go) =>{
            new UFAction("Action_ShowDialogWithAnim").AddProp("currentShow", "UI_info").AddProp("txt", GameContextModel.txt_gunshop_info).PriorityHigh().NotFilter().Dispatch();
        };

        // From here on, every ShopStore change runs OnUpdate with the new state.
        UFStore<ShopStore>.Instance.AddChangeListener(OnUpdate);
    }

    IEnumerator OnUpdate(Dictionary<string, object> state)
    {
        // Bind comes first because every step below reads the [Binding] fields.
        BindingUtils.Bind(state, this);

        txtbucks.UILabel().text = GameContextModel.Instance.bucks.ToString();
        txtgolds.UILabel().text = GameContextModel.Instance.golds.ToString();

        if (isShowCrate)
        {
            cratebtn.UISprite().color = ColorHelper.Instance.crate_btn_press_color;
            weaponbtn.UISprite().color = ColorHelper.Instance.crate_btn_normal_color;
        }
        else
        {
            weaponbtn.UISprite().color = ColorHelper.Instance.crate_btn_press_color;
            cratebtn.UISprite().color = ColorHelper.Instance.crate_btn_normal_color;
        }

        // When the count is zero only the red point is hidden and the label keeps its old text.
        // For example, crateCount 2 shows the red point with "2".
        if (crateCount == 0)
        {
            crateRedpoint.Hide();
        }
        else
        {
            crateRedpoint.Show();
            crateInfo.UILabel().text = crateCount.ToString();
        }
        if (weaponCount == 0)
        {
            weaponRedpoint.Hide();
        }
        else
        {
            weaponRedpoint.Show();
            weaponInfo.UILabel().text = weaponCount.ToString();
        }

        if (isShowCrate)
        {
            crates.Show();
            weapongos.Hide();
            crateIndicator.Show();
            weaponIndicator.Hide();
            // Slot i renders items[i] and crateStates[i], so crateStates needs at least
            // items.Count entries, and only three slot wrappers exist.
            for (int i = 0; i < items.Count; i++)
            {
                // Yielding each Render coroutine makes slot i finish before slot i+1 starts.
                yield return UFDispatcher.RunCoroutine(shopCreateItems[i].Render(items[i], showBoxes, crateStates[i], GameContextModel.Instance.crate_is_unlocking, i, crateFinishTime));
            }
        }
        else
        {
            crates.Hide();
            weapongos.Show();
            crateIndicator.Hide();
            weaponIndicator.Show();

            // Example: weaponChangeTime "02:10" gives "NEW WEAPONS WILL APPEAR IN 02:10" with the
            // time in red.
            txtweaponslabel.UILabel().text = "NEW WEAPONS WILL APPEAR IN [FF0000]" + weaponChangeTime+"[-]";

            for (int i = 0; i < weaponItems.Count; i++)
            {
                // The third argument is always 0. weapons, prices and gunStates must each have at
                // least weaponItems.Count entries.
                yield return UFDispatcher.RunCoroutine(shopWeaponItems[i].Render(weaponItems[i], weapons[i], 0, prices[i], i, gunStates[i]));
            }
        }

        // Final yield after all slots have rendered.
        yield return 0;
    }

    /// <summary>
    /// Returns null until Init has assigned root.
    /// </summary>
    public override GameObject GetRoot()
    {
        return root;
    }
}

/// <summary>
/// Holds one mutable int, set through the constructor and readable or writable through the public
/// field a.
/// </summary>
public class FuncContext
{
    public  int a;
    public FuncContext(int a)
    {
        this.a = a;
    }
}
