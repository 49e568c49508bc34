/*
 * Drives the weapon and support loadout screen. Init looks up every widget under UI_weapon01,
 * wires click handlers that only dispatch named UFAction messages, and registers Update as a
 * change listener on the WeaponStore. Update takes the store state, copies it into the [Binding]
 * fields, then redraws currency, player level, the two gun and two support equip boxes, the detail
 * panel for the selected item, and one four-slot page of either the weapon or the support list.
 * The click handlers reassign none of the fields here; those fields change only when Update binds
 * a new state. Init must run before anything else, because GetRoot and every widget field stay
 * null until it does.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Holds references to the screen's widgets and the last bound store state. Widget fields are
/// assigned once in Init, while the [Binding] fields are overwritten at the start of each Update.
/// </summary>
public class WeaponUIHolder: UFUIHolder<WeaponUIHolder>
{
    /// <summary>
    /// Top widget UI_weapon01, returned by GetRoot. Most lookups in Init search under it, so it has
    /// to be assigned first.
    /// </summary>
    GameObject root;
    GameObject back;
    GameObject supportListView;
    GameObject weaponListView;
    GameObject supportlisttitlebg;
    GameObject weaponlisttitlebg;

    GameObject showsupport;
    GameObject showgun;
    
    GameObject gunicon;

    GameObject gun01;
    GameObject gun02;

    GameObject gunbg01;
    GameObject gunbg02;

    GameObject gunbox01;
    GameObject gunbox02;

    GameObject txtgunname01;
    GameObject txtgunname02;

    /// <summary>
    /// The gunflash sprites are tinted with the equipped gun's rank colour, or rank 0 when the slot
    /// is empty.
    /// </summary>
    GameObject gunflash01;
    GameObject gunflash02;

    /// <summary>
    /// Outer highlight of each gun box. It is shown for the matching slot, or for both slots when
    /// an unequipped item is selected.
    /// </summary>
    GameObject gunflashbg01;
    GameObject gunflashbg02;

    /// <summary>
    /// Inner highlight, shown only when the gun equipped in that slot is itself the selected item
    /// and the weapon tab is active.
    /// </summary>
    GameObject gunflashbg011;
    GameObject gunflashbg021;

    GameObject support01;
    GameObject support02;

    GameObject supportbg01;
    GameObject supportbg02;
    
    GameObject supportbox01;
    GameObject supportbox02;

    GameObject txtsupportname01;
    GameObject txtsupportname02;

    GameObject supportflashbg01;
    GameObject supportflashbg02;
    
    GameObject supportflash01;
    GameObject supportflash02;

    /// <summary>
    /// Support counterparts of gunflashbg011/021. They are shown only when the support equipped in
    /// that slot is the selected item and the support tab is active.
    /// </summary>
    GameObject supportflashbg011;
    GameObject supportflashbg021;

    /// <summary>
    /// Shows "x" followed by Item3 of the supportState entry at the equipped support's index, or
    /// "x0" for an empty slot.
    /// </summary>
    GameObject txtsupportcount01;
    GameObject txtsupportcount02;


    GameObject leftmove;
    GameObject rightmove;

    GameObject leftmoveicon;
    GameObject rightmoveicon;

    GameObject txtgunlv;
    /// <summary>
    /// Star groups for the detail panels. Rank 1 shows only star03, rank 2 shows star02 and star03,
    /// and rank 3 shows all three.
    /// </summary>
    GameObject supportstars;
    GameObject gunstars;
    GameObject gunstar01;
    GameObject gunstar02;
    GameObject gunstar03;

    GameObject supportstar01;
    GameObject supportstar02;
    GameObject supportstar03;

    GameObject txtammovalue;
    GameObject txtdamagevalue;
    
    GameObject showtip;
    GameObject txtpage;
    GameObject upgrade;


    GameObject supporticon;
    GameObject txtsupportname;
    GameObject moneytype;
    GameObject moneytype2;
    GameObject txtmoney;
    GameObject txtmoney2;

    GameObject txttip;
    GameObject buysupport;
    GameObject buysupport2;

    /// <summary>
    /// Its panel depth is kept one above the root panel's depth on every Update.
    /// </summary>
    GameObject _dragDropRoot;
    GameObject shopbtn;
    GameObject AddGold;
    GameObject AddBuck;

    GameObject exp;
    GameObject txtlv;
    GameObject showgunflash;
    GameObject showsupportflash;
    GameObject txtupdate;
    GameObject txt_damage;
    GameObject txt_crit;
    GameObject txt_range;
    GameObject txt_freq;
    GameObject txt_reload;
    GameObject txt_cart;
    GameObject txt_damage_support;
    GameObject txt_range_support;
    GameObject txt_freq_support;
    GameObject txt_cold_support;
    GameObject sign;
    GameObject txttype;
    GameObject txtupgrademoney;
    GameObject txtupgradeprogresscount;
    GameObject upgradeprogress;
    /// <summary>
    /// Shown together with upgradebox when the owned count reaches the count needed for the next
    /// upgrade.
    /// </summary>
    GameObject flashlight;
    public GameObject txtbucks;
    public GameObject txtgolds;

    GameObject upgradebox;

    GameObject shopredpoint;

    /// <summary>
    /// Chooses which list tab is drawn and which detail panel (support or gun) is shown. It also
    /// gates which equip boxes may be lit.
    /// </summary>
    [Binding]
    bool isSupport = false;
    [Binding]
    List<ItemInfoModel> weapons;
    [Binding]
    List<ItemInfoModel> supports;

    /// <summary>
    /// Indexed through weaponOrder, the same way as weapons. Item3 is compared with
    /// selectedItemIndex to mark the selected list entry.
    /// </summary>
    [Binding]
    List<Tuple<bool, int, int, bool, int, bool>> weaponState = new List<Tuple<bool, int, int, bool, int, bool>>();
    /// <summary>
    /// Indexed directly by list position and by the equipped support indices. Item2 is compared
    /// with selectedItemIndex, and Item3 is the count shown as "xN".
    /// </summary>
    [Binding]
    List<Tuple<bool, int, int>> supportState = new List<Tuple<bool, int, int>>();

    /// <summary>
    /// Maps a list position to an index in weapons and weaponState. Positions at or beyond
    /// weapons.Count but inside weaponOrder still render a slot with state but no item.
    /// </summary>
    [Binding]
    List<int> weaponOrder = new List<int>();

    /// <summary>
    /// Zero-based index of the last weapon page. The page label shows pageLimited + 1 as the page
    /// total.
    /// </summary>
    [Binding]
    int pageLimited = 1;

    [Binding]
    ItemInfoModel selectedItem;
    [Binding]
    int selectedItemIndex;

    /// <summary>
    /// Detail-panel data for the selected gun, all read only in the non-support branch of Update.
    /// </summary>
    [Binding]
    int selectedWeaponLevel;
    /// <summary>
    /// Compared with selectedWeaponUpgradeCount. When the owned count is at least the needed count,
    /// the upgrade click dispatches the upgrade; otherwise it opens the UI_shopupgrade dialog.
    /// </summary>
    [Binding]
    int selectedWeaponCount;
    /// <summary>
    /// A needed count of 0 is drawn as a full bar with an "n/MAX" label, which also avoids dividing
    /// by zero.
    /// </summary>
    [Binding]
    int selectedWeaponUpgradeCount;
    /// <summary>
    /// Items 1 to 6 are the gains shown beside damage, crit, range, frequency, reload and cart, in
    /// that order. A zero item suppresses its green suffix.
    /// </summary>
    [Binding]
    Tuple<int, float, float, float, float, int> selectedWeaponUpgradeData;
    /// <summary>
    /// A price of 0 is shown as "MAX" and hides both the upgrade label and upgradebox.
    /// </summary>
    [Binding]
    int selectedWeaponUpgradePrice;
    [Binding]
    bool selectedWeaponLevelIsMax;
    [Binding]
    WeaponInfoModel selectedWeapon;

    /// <summary>
    /// When true, both boxes of the visible kind are lit at full alpha with their outer highlight.
    /// </summary>
    [Binding]
    bool selectedItemIsUnequiped;

    /// <summary>
    /// Zero-based page numbers. Each page covers four list positions, from page * 4 to page * 4 +
    /// 3.
    /// </summary>
    [Binding]
    int weaponPage;
    [Binding]
    int supportPage;
    [Binding]
    ItemInfoModel dragedItem;
    [Binding]
    int dragedItemIndex;

    /// <summary>
    /// Four slot renderers each, built in Init from the list views' children "0" to "3". Update
    /// addresses them by slot index 0 to 3.
    /// </summary>
    List<WeaponItem> weaponItems = new List<WeaponItem>();
    List<SupportItem> supportItems = new List<SupportItem>();
    [Binding]
    bool isShowSupportBox;

   /// <summary>
   /// A null equipped item means the slot is empty. Clicks on that box then do nothing, and Update
   /// draws placeholder text.
   /// </summary>
   [Binding]
    ItemInfoModel equipedHandgunItem;
    [Binding]
    ItemInfoModel equipedOtherGunItem01;
    [Binding]
    ItemInfoModel equipedSupportItem01;
    [Binding]
    ItemInfoModel equipedSupportItem02;

    /// <summary>
    /// Indices of the equipped items. Update compares them with selectedItemIndex and uses them to
    /// index supportState for support counts.
    /// </summary>
    [Binding]
    int equipedHandgunItemIndex;
    [Binding]
    int equipedOtherGunItemIndex01;
    [Binding]
    int equipedSupportItemIndex01;
    [Binding]
    int equipedSupportItemIndex02;
    /// <summary>
    /// Only its icon is used here, as the currency sprite beside both support prices.
    /// </summary>
    [Binding]
    ItemInfoModel supportPriceType;

    /// <summary>
    /// Grey tint of about 0.4 per channel, fully opaque. It is applied to all four equip boxes in
    /// every branch, so only alpha and the highlight sprites tell boxes apart.
    /// </summary>
    static Color color = new Color(102f / 255f, 102f / 255f, 102f / 255f, 1);
    /// <summary>
    /// Resolves every widget by name, attaches click handlers, subscribes Update to WeaponStore
    /// changes, and builds the four list slot renderers per list.
    /// </summary>
    public override void Init()
    {

        // Both lookups must succeed before any GetRoot call below; a missing UIRoot or UI_weapon01
        // leaves root null.
        GameObject UIroot = GameObject.Find("UIRoot");
        root = UIroot.FindChild("UI_weapon01");
        
        back = GetRoot().FindChild("back_button");
        supportListView = GetRoot().FindChild("supportListView");
        weaponListView = GetRoot().FindChild("weaponListView");

        gunicon = GetRoot().FindChild("showgunicon");

        supportlisttitlebg = GetRoot().FindChild("supportlisttitlebg");
        weaponlisttitlebg = GetRoot().FindChild("weaponlisttitlebg");

        gun01 = GetRoot().FindChild("gun01");
        gun02 = GetRoot().FindChild("gun02");

        gunbg01 = GetRoot().FindChild("gunbg01");
        gunbg02 = GetRoot().FindChild("gunbg02");

        gunbox01 = GetRoot().FindChild("gunbox01");
        gunbox02 = GetRoot().FindChild("gunbox02");

        txtgunname01 = GetRoot().FindChild("txtgunname01");
        txtgunname02 = GetRoot().FindChild("txtgunname02");

        gunflashbg01 = GetRoot().FindChild("gunflashbg01");
        gunflashbg02 = GetRoot().FindChild("gunflashbg02");

        gunflashbg011 = GetRoot().FindChild("gunflashbg011");
        gunflashbg021 = GetRoot().FindChild("gunflashbg021");

        gunflash01 = GetRoot().FindChild("gunflash01");
        gunflash02 = GetRoot().FindChild("gunflash02");

        support01 = GetRoot().FindChild("support01");
        support02 = GetRoot().FindChild("support02");

        supportbg01 = GetRoot().FindChild("supportbg01");
        supportbg02 = GetRoot().FindChild("supportbg02");


        supportbox01 = GetRoot().FindChild("supportbox01");
        supportbox02 = GetRoot().FindChild("supportbox02");

        txtsupportname01 = GetRoot().FindChild("txtsupportname01");
        txtsupportname02 = GetRoot().FindChild("txtsupportname02");

        supportflashbg01 = GetRoot().FindChild("supportflashbg01");
        supportflashbg02 = GetRoot().FindChild("supportflashbg02");
        supportflashbg011 = GetRoot().FindChild("supportflashbg011");
        supportflashbg021 = GetRoot().FindChild("supportflashbg021");

        supportflash01 = GetRoot().FindChild("supportflash01");
        supportflash02 = GetRoot().FindChild("supportflash02");

        leftmove = GetRoot().FindChild("leftmove");
        rightmove = GetRoot().FindChild("rightmove");

        leftmoveicon = GetRoot().FindChild("leftmoveicon");
        rightmoveicon = GetRoot().FindChild("rightmoveicon");

        showgun = GetRoot().FindChild("showgun");
        showsupport = GetRoot().FindChild("showsupport");

        txtgunlv = GetRoot().FindChild("txtgunlv");
        // The star groups are searched under showgun and showsupport rather than under the root,
        // so those two must be found first.
        gunstars = showgun.FindChild("gunstars");
        supportstars = showsupport.FindChild("supportstars");

        gunstar01 = gunstars.FindChild("gunstar01");
        gunstar02 = gunstars.FindChild("gunstar02");
        gunstar03 = gunstars.FindChild("gunstar03");

        supportstar01 = supportstars.FindChild("supportstar01");
        supportstar02 = supportstars.FindChild("supportstar02");
        supportstar03 = supportstars.FindChild("supportstar03");

        txtammovalue = GetRoot().FindChild("txtammovalue");
        txtdamagevalue = GetRoot().FindChild("txtdamagevalue");
        txtsupportcount01 = GetRoot().FindChild("txtsupportcount01");
        txtsupportcount02 = GetRoot().FindChild("txtsupportcount02");
        
        showtip= GetRoot().FindChild("showtip");
        txtpage= GetRoot().FindChild("txtpage");
        upgrade= GetRoot().FindChild("upgrade");
        // Support detail widgets live under showsupport, and txttip is under showtip, so these
        // lookups depend on the parent assignments above.
        supporticon = showsupport.FindChild("supporticon");
        txtsupportname = showsupport.FindChild("txtsupportname");
        moneytype = showsupport.FindChild("moneytype");
        moneytype2 = showsupport.FindChild("moneytype2");
        txtmoney = showsupport.FindChild("txtmoney");
        txtmoney2 = showsupport.FindChild("txtmoney2");

        txttip = showtip.FindChild("txttip");
        buysupport = showsupport.FindChild("buysupport");
        buysupport2 = showsupport.FindChild("buysupport2");

        _dragDropRoot = GetRoot().FindChild("_dragDropRoot");
        shopbtn = GetRoot().FindChild("shopbtn");
        AddGold = GetRoot().FindChild("addgolds");
        AddBuck = GetRoot().FindChild("addbucks");
        exp = GetRoot().FindChild("exp");
        txtlv = GetRoot().FindChild("txtplayerlv");
        showgunflash = GetRoot().FindChild("showgunflash");
        showsupportflash = GetRoot().FindChild("showsupportflash");
        txtupdate = GetRoot().FindChild("txtupdate");
        txt_damage= GetRoot().FindChild("txt_damage");
        txt_crit= GetRoot().FindChild("txt_crit");
        txt_range = GetRoot().FindChild("txt_range");
        txt_freq = GetRoot().FindChild("txt_freq");
        txt_reload = GetRoot().FindChild("txt_reload");
        txt_cart = GetRoot().FindChild("txt_cart");

        sign = GetRoot().FindChild("sign");
        txttype = GetRoot().FindChild("txttype");

        txt_damage_support= GetRoot().FindChild("txt_damage_support");
        txt_range_support= GetRoot().FindChild("txt_range_support");
        txt_freq_support= GetRoot().FindChild("txt_freq_support");
        txt_cold_support= GetRoot().FindChild("txt_cold_support");

        txtupgrademoney = GetRoot().FindChild("txtupgrademoney");
      
        txtupgradeprogresscount = GetRoot().FindChild("txtupgradeprogresscount");
        upgradeprogress = GetRoot().FindChild("upgradeprogress");
        flashlight = GetRoot().FindChild("flashlight");

        txtbucks = GetRoot().FindChild("txtbucks");
        txtgolds = GetRoot().FindChild("txtgolds");

        upgradebox = GetRoot().FindChild("upgradebox");

        shopredpoint = GetRoot().FindChild("shopredpoint");

        // Back returns to the previous screen through the history action.
        UIEventListener.Get(back).onClick = go => {

           new UFAction("Action_HistroyBack").Dispatch();

        };
     

        // With too few copies owned, the upgrade click opens the upgrade dialog at high priority
        // without a history entry. Otherwise it plays the halo on the button and dispatches the
        // upgrade for the selected item. For example, 3 owned of 5 needed opens the dialog, while
        // 5 of 5 upgrades.
        UIEventListener.Get(upgrade).onClick = go => {
        
         if (selectedWeaponCount < selectedWeaponUpgradeCount) {
                new UFAction("Action_ShowDialogWithAnim")
                         .AddProp("currentShow", "UI_shopupgrade")
                        .NotRecordHistroy()
                        .PriorityHigh()
                        .Dispatch();
            } else {
                HaloManager.Play(go);
                new UFAction("Action_UpgradeWeapon")
                 .AddProp("UpgradeWeapon_item", selectedItem)
                 .AddProp("UpgradeWeapon_weapon", selectedWeapon)
                  .Dispatch();
            }
        }; 

        // Tab titles switch the bottom list between supports and weapons; the visible tab is then
        // redrawn from isSupport.
        UIEventListener.Get(supportlisttitlebg).onClick = go => {
          
            new UFAction("Action_WeaponShowBottomSupport")
                .Dispatch();
        };



        UIEventListener.Get(weaponlisttitlebg).onClick = go => {
            
            new UFAction("Action_WeaponShowBottomWeapon")
                .Dispatch();
        };

        // The arrow and its icon are separate click targets that dispatch the same page action.
        UIEventListener.Get(leftmove).onClick = go => {
          
            new UFAction("Action_WeaponChangePageLeft")
                .Dispatch();
        };

        UIEventListener.Get(rightmove).onClick = go => {
          
            new UFAction("Action_WeaponChangePageRight")
                .Dispatch();
        };

        UIEventListener.Get(leftmoveicon).onClick = go => {
            
            new UFAction("Action_WeaponChangePageLeft")
                .Dispatch();
        };

        UIEventListener.Get(rightmoveicon).onClick = go => {
        
            new UFAction("Action_WeaponChangePageRight")
                .Dispatch();
        };


        // Clicking an equipped gun box selects that gun with its stored index. Empty slots are
        // ignored.
        UIEventListener.Get(gunbox01).onClick = go => {
            if (equipedHandgunItem != null) {
                new UFAction("Action_SelectWeapon")
                    .AddProp("SelectWeapon", equipedHandgunItem)
                    .AddProp("SelectWeaponIndex", equipedHandgunItemIndex)
                        .PriorityHigh()
                    .Dispatch();
                
            }
        };

        UIEventListener.Get(gunbox02).onClick = go => {
            if (equipedOtherGunItem01 != null) {
                new UFAction("Action_SelectWeapon")
                    .AddProp("SelectWeapon", equipedOtherGunItem01)
                    .AddProp("SelectWeaponIndex", equipedOtherGunItemIndex01)
                        .PriorityHigh()
                    .Dispatch();

            }
        };

        // Support boxes mirror the gun boxes, selecting the equipped support and its index, and
        // ignore empty slots.
        UIEventListener.Get(supportbox01).onClick = go => {
           
            if (equipedSupportItem01 != null) {
                new UFAction("Action_SelectSuppport")
                    .AddProp("SelectSuppport", equipedSupportItem01)
                    .AddProp("SelectSuppportIndex", equipedSupportItemIndex01)
                        .PriorityHigh()
                    .Dispatch();


            }
        };

        UIEventListener.Get(supportbox02).onClick = go => {
            if (equipedSupportItem02 != null) {
                new UFAction("Action_SelectSuppport")
                    .AddProp("SelectSuppport", equipedSupportItem02)
                    .AddProp("SelectSuppportIndex", equipedSupportItemIndex02)
                        .PriorityHigh()
                    .Dispatch();


            }
        };

        // Buys one unit of the selected support, marked NotTimeScaleZore and high priority. The
        // handler assumes selectedItem is non-null, which holds while the support panel is
        // visible.
        UIEventListener.Get(buysupport).onClick = go => {
          
            int price = selectedItem.buy_price;
              new UFAction("Action_BuySupport")
                .AddProp("BuySupport_Num", 1)
                .AddProp("BuySupport_Item", selectedItem)
                  .NotTimeScaleZore()
                  .PriorityHigh()
                .Dispatch();
        };

        
        // Same purchase with a quantity of 10.
        UIEventListener.Get(buysupport2).onClick = go => {
          
            new UFAction("Action_BuySupport")
                .AddProp("BuySupport_Num", 10)
                .AddProp("BuySupport_Item", selectedItem)
                    .NotTimeScaleZore()
                    .PriorityHigh()
                .Dispatch();
        };


       
        // Opens the shop as a full window, not as a dialog.
        UIEventListener.Get(shopbtn).onClick = go => { 
        
            new UFAction("Action_ShowWindow")
                        .AddProp("currentShow", "UI_shop01")
                        .PriorityHigh()
                        .Dispatch();
        };

        // Both currency buttons open the same cash dialog; the Currency prop picks which currency
        // it shows.
        UIEventListener.Get(AddGold).onClick = go => { 
            new UFAction("Action_ShowDialogWithAnim")
                .AddProp("currentShow", "UI_cash01")
                .AddProp("Currency", "golds_01")
                .Dispatch();
        };

        UIEventListener.Get(AddBuck).onClick = go => { 
            new UFAction("Action_ShowDialogWithAnim")
                .AddProp("currentShow", "UI_cash01")
                .AddProp("Currency", "bucks_01")
                .Dispatch();
            
        };

        // From here on, each WeaponStore change reruns Update with the new state.
        UFStore<WeaponStore>.Instance.AddChangeListener(Update);

        // Clearing first keeps exactly four renderers per list even if Init runs again. Four
        // matches the page * 4 arithmetic in Update.
        weaponItems.Clear();
        supportItems.Clear();
        for (int i = 0; i < 4; i++) {
            weaponItems.Add(new WeaponItem(weaponListView.FindChild(i.ToString())));
            supportItems.Add(new SupportItem(supportListView.FindChild(i.ToString())));
        }
        
    }

    /// <summary>
    /// Redraws the whole screen from one store state. Slots are rendered one after another, and
    /// each yield waits for that slot's Render coroutine, so a page finishes only after all four
    /// slots are done.
    /// </summary>
    IEnumerator Update(Dictionary<string, object> state)
    {
        // Every [Binding] field read below comes from this call, so it must stay first.
        BindingUtils.Bind(state, this);
        
        if (UFStore<ShopStore>.Instance.IsShowRedPoint()) {
            shopredpoint.Show();
        } else {
            shopredpoint.Hide();
        }
        // Currency and level are read from GameContextModel, not from the bound state.
        txtbucks.UILabel().text=GameContextModel.Instance.bucks.ToString();
        txtgolds.UILabel().text=GameContextModel.Instance.golds.ToString();

        // Keeps the drag panel's depth above the screen's panel so dragged icons draw on top of
        // it.
        _dragDropRoot.UIPanel().depth = GetRoot().UIPanel().depth + 1;
        exp.UISprite().fillAmount = GameContextModel.Instance.GetExpRate();

        txtlv.UILabel().text = "Lv." + GameContextModel.Instance.player_level;
       
        // Logged each update to trace selection state.
        @_.Log("selectedItemIsUnequiped:", selectedItemIsUnequiped);

        // First pass over the gun boxes: tint, outer highlight and alpha. In the gun-box mode, an
        // unequipped selection lights both boxes; otherwise only the box whose equipped index
        // equals selectedItemIndex is lit, and only on the weapon tab. In support-box mode both
        // gun boxes are dimmed.
        if (!isShowSupportBox) {
            if (selectedItemIsUnequiped) {
                gunbox01.UISprite().color = color;
                gunflashbg01.Show();
                gunbox01.UISprite().alpha = 1;

                gunbox02.UISprite().color = color;
                gunflashbg02.Show();
                gunbox02.UISprite().alpha = 1;
            } else {
                if (selectedItem != null && selectedItemIndex == equipedOtherGunItemIndex01 && !isSupport) {
                    gunbox02.UISprite().color = color;
                    gunflashbg02.Show();
                    gunbox02.UISprite().alpha = 1;
                } else {
                    gunbox02.UISprite().color = color;
                    gunflashbg02.Hide();
                    gunbox02.UISprite().alpha = 0.5f;
                }
                if (selectedItem != null && selectedItemIndex == equipedHandgunItemIndex && !isSupport) {
                    gunbox01.UISprite().color = color;
                    gunflashbg01.Show();
                    gunbox01.UISprite().alpha = 1;
                } else {
                    gunbox01.UISprite().color = color;
                    gunflashbg01.Hide();
                    gunbox01.UISprite().alpha = 0.5f;
                }
            }
        } else {
            gunbox01.UISprite().color = color;
            gunflashbg01.Hide();
            gunbox01.UISprite().alpha = 0.5f;

            gunbox02.UISprite().color = color;
            gunflashbg02.Hide();
            gunbox02.UISprite().alpha = 0.5f;
        }

        // Same first pass for the support boxes, keyed on isShowSupportBox and isSupport instead.
        if (isShowSupportBox) {
            if (selectedItemIsUnequiped) {
                supportbox01.UISprite().color = color;
                supportflashbg01.Show();
                supportbox01.UISprite().alpha = 1;

                supportbox02.UISprite().color = color;
                supportflashbg02.Show();
                supportbox02.UISprite().alpha = 1;
            } else {
                if (selectedItem != null && selectedItemIndex == equipedSupportItemIndex01 && isSupport) {
                    supportbox01.UISprite().color = color;
                    supportflashbg01.Show();
                    supportbox01.UISprite().alpha = 1;
                } else {
                    supportbox01.UISprite().color = color;
                    supportflashbg01.Hide();
                    supportbox01.UISprite().alpha = 0.5f;
                }
                if (selectedItem != null && selectedItemIndex == equipedSupportItemIndex02 && isSupport) {
                    supportbox02.UISprite().color = color;
                    supportflashbg02.Show();
                    supportbox02.UISprite().alpha = 1;
                } else {
                    supportbox02.UISprite().color = color;
                    supportflashbg02.Hide();
                    supportbox02.UISprite().alpha = 0.5f;
                }
            }
        } else {
            supportbox01.UISprite().color = color;
            supportflashbg01.Hide();
            supportbox01.UISprite().alpha = 0.5f;

            supportbox02.UISprite().color = color;
            supportflashbg02.Hide();
            supportbox02.UISprite().alpha = 0.5f;
        }

        // Second pass over an occupied gun slot. It fills icon, name and rank colour, and its
        // alpha chain overrides the first pass, so for occupied slots these lines decide the final
        // alpha.
        if (equipedHandgunItem != null) {
            gunbg01.Hide();
            gun01.Show();
            gun01.UISprite().spriteName = equipedHandgunItem.icon;
            txtgunname01.UILabel().text = equipedHandgunItem.name;
            gunflash01.UISprite().color = ColorHelper.GetWeaponColorByRank(equipedHandgunItem.rank);
            if (selectedItem != null && selectedItemIndex == equipedHandgunItemIndex && !isSupport) {
                gunflashbg011.Show();
            } else {
                gunflashbg011.Hide();
            }
            // Alpha chain: the support tab dims the box. An unequipped selection lights it. A
            // different selected index dims it. Otherwise, including when nothing is selected, it
            // stays at 1. For example, on the weapon tab with selectedItemIndex 2 and equipped
            // index 2, alpha is 1.
            if (isSupport) {
                gunbox01.UISprite().alpha = 0.5f;

            } else if (selectedItemIsUnequiped) {
                gunbox01.UISprite().alpha = 1;
            } else if (selectedItem != null && selectedItemIndex != equipedHandgunItemIndex) {
                gunbox01.UISprite().alpha = 0.5f;
            } else {
                gunbox01.UISprite().alpha = 1;
            }
        } else {
            // An empty slot shows its background, the "1ST" placeholder and the rank 0 colour.
            // Alpha keeps its first-pass value.
            gunbg01.Show();
            gun01.Hide();
            txtgunname01.UILabel().text = "1ST";
            gunflashbg011.Hide();
            gunflash01.UISprite().color = ColorHelper.GetWeaponColorByRank(0);

        }




        if (equipedOtherGunItem01 != null) {
            gunbg02.Hide();
            gun02.Show();
            gun02.UISprite().spriteName = equipedOtherGunItem01.icon;
            txtgunname02.UILabel().text = equipedOtherGunItem01.name;
            gunflash02.UISprite().color = ColorHelper.GetWeaponColorByRank(equipedOtherGunItem01.rank);
            if (selectedItem != null && selectedItemIndex == equipedOtherGunItemIndex01 && !isSupport) {
                gunflashbg021.Show();
            } else {
                gunflashbg021.Hide();
            }

            // Same alpha chain as the first gun slot, checked against equipedOtherGunItemIndex01.
            if (isSupport) {
                gunbox02.UISprite().alpha = 0.5f;
            } else if (selectedItemIsUnequiped) {
                gunbox02.UISprite().alpha = 1;
            } else if (selectedItem != null && selectedItemIndex != equipedOtherGunItemIndex01) {
                gunbox02.UISprite().alpha = 0.5f;
            } else {
                gunbox02.UISprite().alpha = 1;
            }
        } else {
            gunbg02.Show();
            gun02.Hide();
            txtgunname02.UILabel().text = "2ND";
            gunflashbg021.Hide();
            gunflash02.UISprite().color = ColorHelper.GetWeaponColorByRank(0);

        }






        if (equipedSupportItem01 != null) {
            supportbg01.Hide();
            support01.Show();
            support01.UISprite().spriteName = equipedSupportItem01.icon;
            txtsupportname01.UILabel().text = equipedSupportItem01.name;
            // equipedSupportItemIndex01 must be a valid index into supportState while this slot is
            // occupied.
            txtsupportcount01.UILabel().text = "x" + supportState[equipedSupportItemIndex01].Item3;
            supportflash01.UISprite().color = ColorHelper.GetWeaponColorByRank(equipedSupportItem01.rank);
            if (selectedItem != null && selectedItemIndex == equipedSupportItemIndex01 && isSupport) {
                supportflashbg011.Show();
            } else {
                supportflashbg011.Hide();
            }
            // Support alpha chain. Unlike the gun chain, an unequipped selection lights the box
            // only when isShowSupportBox is also true.
            if (!isSupport) {
                supportbox01.UISprite().alpha = 0.5f;
            } else if (selectedItemIsUnequiped && isShowSupportBox) {
                supportbox01.UISprite().alpha = 1;
            } else if (selectedItem != null && selectedItemIndex != equipedSupportItemIndex01) {
                supportbox01.UISprite().alpha = 0.5f;
            } else {
                supportbox01.UISprite().alpha = 1;
            }
        } else {
            // Empty support slots show "SUPPLY 01" and a count of x0.
            supportbg01.Show();
            support01.Hide();
            txtsupportname01.UILabel().text = "SUPPLY 01";
            txtsupportcount01.UILabel().text = "x" + 0;
            supportflashbg011.Hide();
            supportflash01.UISprite().color = ColorHelper.GetWeaponColorByRank(0);

        }

        if (equipedSupportItem02 != null) {
            supportbg02.Hide();
            support02.Show();
            support02.UISprite().spriteName = equipedSupportItem02.icon;
            txtsupportname02.UILabel().text = equipedSupportItem02.name;
            // The same indexing rule applies here with equipedSupportItemIndex02.
            txtsupportcount02.UILabel().text = "x" + supportState[equipedSupportItemIndex02].Item3;
            supportflash02.UISprite().color = ColorHelper.GetWeaponColorByRank(equipedSupportItem02.rank);
            if (selectedItem != null && selectedItemIndex == equipedSupportItemIndex02 && isSupport) {
                supportflashbg021.Show();
            } else {
                supportflashbg021.Hide();
            }
            // Same alpha chain as the first support slot, checked against
            // equipedSupportItemIndex02.
            if (!isSupport) {
                supportbox02.UISprite().alpha = 0.5f;
            } else if (selectedItemIsUnequiped && isShowSupportBox) {
                supportbox02.UISprite().alpha = 1;
            } else if (selectedItem != null && selectedItemIndex != equipedSupportItemIndex02) {
                supportbox02.UISprite().alpha = 0.5f;
            } else {
                supportbox02.UISprite().alpha = 1;
            }
        } else {
            supportbg02.Show();
            support02.Hide();
            txtsupportname02.UILabel().text = "SUPPLY 02";
            txtsupportcount02.UILabel().text = "x" + 0;
            supportflashbg021.Hide();
            supportflash02.UISprite().color = ColorHelper.GetWeaponColorByRank(0);

        }

        // With an item selected, the tip is hidden and isSupport picks the support or gun detail
        // panel.
        if (selectedItem != null) {
            showtip.Hide();
            if (isSupport) {
                showsupport.Show();
                showgun.Hide();
				supporticon.UISprite().spriteName = selectedItem.icon;

                txtsupportname.UILabel().text =selectedItem.name;
                txtmoney.UILabel().text = selectedItem.buy_price.ToString();
                // The second price label is buy_price times 8; for example, a buy_price of 15
                // shows 120.
                txtmoney2.UILabel().text = (selectedItem.buy_price * 8).ToString();

                moneytype.UISprite().spriteName=supportPriceType.icon;
                moneytype2.UISprite().spriteName=supportPriceType.icon;

                showsupportflash.UISprite().color = ColorHelper.GetWeaponColorByRank(selectedItem.rank);

                // Ranks other than 1 to 3 leave the stars as the previous update set them.
                if (selectedItem.rank == 1) {

                    supportstar01.Hide();
                    supportstar02.Hide();
                    supportstar03.Show();

                } else if (selectedItem.rank == 2) {
                    supportstar01.Hide();
                    supportstar02.Show();
                    supportstar03.Show();
                } else if (selectedItem.rank == 3) {
                    supportstar01.Show();
                    supportstar02.Show();
                    supportstar03.Show();
                }
                // Support damage text depends on the weapon ID. An ID not listed below leaves the
                // label empty.
                string dmg = "";
                //hp dmg
                if (selectedWeapon.ID == "health_01") {
                    // health_01 shows dmg_list exactly as stored.
                    dmg = selectedWeapon.dmg_list;
                }
                //sentry
                else if (selectedWeapon.ID == "sentry_01") {
                    // sentry_01 parses dmg_list as an integer, scales it by the weapon damage
                    // skill and rounds for display; for example, "40" with an increase of 0.25
                    // gives 50. int.Parse throws if dmg_list is not a plain integer.
                    dmg = (  (1 + GameContextModel.Instance.skill_weapon_dmg_increase) *  int.Parse(selectedWeapon.dmg_list)).ToString("0");
                }
                //ft
                else if (selectedWeapon.ID == "firetrap_01") {
                    // firetrap_01 multiplies total_power by dmg_range, by 3 and by the item damage
                    // skill factor. For example, 100 × 0.5 × 3 × 1.2 gives 180.
                    dmg = (GameContextModel.Instance.total_power * selectedWeapon.dmg_range * 3*(1+GameContextModel.Instance.skill_item_dmg_increase)).ToString("0");
                }
                //bear
                else if (selectedWeapon.ID == "bear_01") {
                    // bear_01 uses the same formula with a factor of 5 instead of 3.
                    dmg = (GameContextModel.Instance.total_power * selectedWeapon.dmg_range *5* (1+GameContextModel.Instance.skill_item_dmg_increase)).ToString("0");
                }
                //mine_01
                else if (selectedWeapon.ID == "mine_01") {
                    // mine_01 uses a factor of 2.2; for example, 100 × 0.5 × 2.2 × 1.0 gives 110.
                    dmg = (GameContextModel.Instance.total_power * selectedWeapon.dmg_range * 2.2f*(1+GameContextModel.Instance.skill_item_dmg_increase)).ToString("0");
                }


                txt_damage_support.UILabel().text =dmg;
                txt_range_support.UILabel().text =selectedWeapon.distance_list;
                txt_freq_support.UILabel().text = selectedWeapon.frequency_list;
                // These support stats are shown as stored, without level scaling; only the cold
                // time gets a " sec" suffix.
                txt_cold_support.UILabel().text = selectedWeapon.cold_time_list +" sec";
            
            } else {
                showgun.Show();
                showsupport.Hide();

                gunicon.UISprite().spriteName = selectedItem.icon;
                txtgunlv.UILabel().text = "LV." + selectedWeaponLevel;

                // At max level the button's brightness is set to half, its label reads MAX, and
                // its collider is disabled so it gets no clicks. Otherwise brightness is restored
                // to full and clicks are re-enabled.
                if (selectedWeaponLevelIsMax) {
					upgrade.UISprite().color = HSBColor.FromColor(upgrade.UISprite().color).B(0.5f).ToColor();
                    txtupdate.UILabel().text = "MAX";
                    upgrade.collider.enabled = false;
                } else {
                    upgrade.UISprite().color = HSBColor.FromColor(upgrade.UISprite().color).B(1f).ToColor();
                    txtupdate.UILabel().text = "UPGRADE";
                    upgrade.collider.enabled = true;
                }

                if (selectedItem.rank == 1) {
                    gunstar01.Hide();
                    gunstar02.Hide();
                    gunstar03.Show();
                } else if (selectedItem.rank == 2) {
                    gunstar01.Hide();
                    gunstar02.Show();
                    gunstar03.Show();
                } else if (selectedItem.rank == 3) {
                    gunstar01.Show();
                    gunstar02.Show();
                    gunstar03.Show();
                }

               upgrade.Show();
             
                showgunflash.UISprite().color = ColorHelper.GetWeaponColorByRank(selectedItem.rank);
                // The item's tag is used both as the sign sprite name and, upper-cased, as the
                // type label.
                sign.UISprite().spriteName =selectedItem.tag;

                txttype.UILabel().text = "TYPE: " + selectedItem.tag.ToUpper();

                // A price of 0 hides txtupdate, overriding whichever label the max-level check
                // just wrote.
                if (selectedWeaponUpgradePrice == 0) {
                    txtupgrademoney.UILabel().text = "MAX";
                    txtupdate.Hide();
                } else {
                    txtupgrademoney.UILabel().text = selectedWeaponUpgradePrice.ToString();
                    txtupdate.Show();
                } 

                // Progress fill is owned over needed, for example 3 of 5 gives 0.6 and "3/5". A
                // needed count of 0 skips the division.
                if (selectedWeaponUpgradeCount == 0) {
                    upgradeprogress.UISprite().fillAmount = 1;
                    txtupgradeprogresscount.UILabel().text = selectedWeaponCount+"/MAX";
                } else {
                    upgradeprogress.UISprite().fillAmount = (selectedWeaponCount * 1f) / selectedWeaponUpgradeCount;
                    txtupgradeprogresscount.UILabel().text = selectedWeaponCount +"/"+selectedWeaponUpgradeCount;
                }

                // Once the owned count reaches the needed count, the bar switches to progress_02
                // and the flash and upgrade box appear. With a needed count of 0 this is always
                // true.
                if (selectedWeaponCount >=selectedWeaponUpgradeCount) {
                    flashlight.Show();
                    upgradeprogress.UISprite().spriteName = "progress_02";
                    upgradebox.Show();
                } else {
                    flashlight.Hide();
                    upgradeprogress.UISprite().spriteName = "progress_03";
                    upgradebox.Hide();
                }
                // This check runs after the readiness check, so a zero price hides upgradebox even
                // when enough copies are owned.
                if (selectedWeaponUpgradePrice == 0) {
                    upgradebox.Hide();
                }

                @_.Log("selectedWeaponCount:", selectedWeaponCount);
                @_.Log("selectedWeaponUpgradeCount:", selectedWeaponUpgradeCount);
                @_.Log("selectedWeaponLevelIsMax:", selectedWeaponLevelIsMax);

                // When an upgrade is possible and the gun is not at max level, each stat shows its
                // current value plus a green gain in NGUI colour markup, for example damage 120
                // with Item1 15 gives "120[00cc00]+15[-]". Zero gains show the bare value.
                if (selectedWeaponCount >= selectedWeaponUpgradeCount && (!selectedWeaponLevelIsMax)) {
                    if (selectedWeaponUpgradeData.Item1 == 0) {
                        txt_damage.UILabel().text = InfoModelHelper.GetWeaponCurrentLevelDmg(selectedWeapon).ToString();
                    } else {
                        txt_damage.UILabel().text = InfoModelHelper.GetWeaponCurrentLevelDmg(selectedWeapon) + "[00cc00]+" + selectedWeaponUpgradeData.Item1 + "[-]";
                    }
                    if (selectedWeaponUpgradeData.Item2 == 0) {
                        txt_crit.UILabel().text = InfoModelHelper.GetWeaponCurrentLevelCri(selectedWeapon) + "%";
                    } else {
                        txt_crit.UILabel().text = InfoModelHelper.GetWeaponCurrentLevelCri(selectedWeapon) + "%" + "[00cc00]+" + selectedWeaponUpgradeData.Item2 + "%" + "[-]";
                    }
                    if (selectedWeaponUpgradeData.Item3 == 0) {
                        txt_range.UILabel().text = InfoModelHelper.GetWeaponCurrentLevelDistance(selectedWeapon).ToString();
                    } else {
                        txt_range.UILabel().text = InfoModelHelper.GetWeaponCurrentLevelDistance(selectedWeapon) + "[00cc00]+" + selectedWeaponUpgradeData.Item3 + "[-]";
                    }

                    if (selectedWeaponUpgradeData.Item4 == 0) {
                        txt_freq.UILabel().text = InfoModelHelper.GetWeaponCurrentLevelFrequency(selectedWeapon).ToString();
                    } else {
                        txt_freq.UILabel().text = InfoModelHelper.GetWeaponCurrentLevelFrequency(selectedWeapon) + "[00cc00]+" + selectedWeaponUpgradeData.Item4 + "[-]";
                    }
                    if (selectedWeaponUpgradeData.Item5 == 0) {
                        txt_reload.UILabel().text = InfoModelHelper.GetWeaponCurrentLevelColdTime(selectedWeapon) + " sec";
                    } else {
                        // Reload time is shown with a minus sign, since its gain is a reduction.
                        txt_reload.UILabel().text = InfoModelHelper.GetWeaponCurrentLevelColdTime(selectedWeapon) + " sec"+ "[00cc00]-" + selectedWeaponUpgradeData.Item5 + "[-]";
                    }
                    if (selectedWeaponUpgradeData.Item6 == 0) {
                        txt_cart.UILabel().text = InfoModelHelper.GetWeaponCurrentLevelCart(selectedWeapon).ToString();
                    } else {
                        txt_cart.UILabel().text = InfoModelHelper.GetWeaponCurrentLevelCart(selectedWeapon)  + "[00cc00]+" + selectedWeaponUpgradeData.Item6 + "[-]";
                    }
                } else {
                    // Without an available upgrade, only the current-level values are shown.
                    txt_damage.UILabel().text = InfoModelHelper.GetWeaponCurrentLevelDmg(selectedWeapon).ToString();
                    txt_crit.UILabel().text = InfoModelHelper.GetWeaponCurrentLevelCri(selectedWeapon) + "%";
                    txt_range.UILabel().text = InfoModelHelper.GetWeaponCurrentLevelDistance(selectedWeapon).ToString();
                    txt_freq.UILabel().text = InfoModelHelper.GetWeaponCurrentLevelFrequency(selectedWeapon).ToString();
                    txt_reload.UILabel().text = InfoModelHelper.GetWeaponCurrentLevelColdTime(selectedWeapon) + " sec" ;
                    txt_cart.UILabel().text = InfoModelHelper.GetWeaponCurrentLevelCart(selectedWeapon).ToString();
                }

			}
		}else{
			// With nothing selected, both detail panels are hidden and the tip text matches the
			// active tab.
			showgun.Hide();
			showsupport.Hide();

            showtip.Show();

			if (isSupport) {
				txttip.UILabel().text="Select An Support To Begin";
			} else {
				txttip.UILabel().text="Select An Weapon To Begin";
			}
		}

        // Draws the active tab's list: page label, title colours, then four slots for the current
        // page.
        if (isSupport) {

            // The support page total is fixed at 2, so the label reads "1/2" or "2/2".
            txtpage.UILabel().text = (supportPage + 1) + "/" + (2);
            supportListView.Show();
            weaponListView.Hide();

            weaponlisttitlebg.UISprite().color = new Color(72f / 255f, 72f / 255f, 72f / 255f, 1);
            supportlisttitlebg.UISprite().color = Color.yellow;

            // One past the last list position on this page; page 1 covers positions 4 to 7.
            int max = supportPage * 4 + 4;

            int index = 0;
            for (int i = supportPage * 4; i < max; i++) {
                if (i < supports.Count) {
                    // Positions with a support pass its state and a selected flag, which is set
                    // when the state's Item2 equals selectedItemIndex.
                    yield return UFDispatcher.RunCoroutine(supportItems[index].Render(supports[i], supportState[i], (selectedItem != null && selectedItemIndex == supportState[i].Item2)));

                } else {
                    // Positions past the end of supports render as empty slots.
                    yield return UFDispatcher.RunCoroutine(supportItems[index].Render(null, null, false));
                }
                index++;
                
               
            }



        } else {

            // Weapon page total comes from pageLimited; for example, pageLimited 1 on page 0 shows
            // "1/2".
            txtpage.UILabel().text = (weaponPage + 1) + "/" + (pageLimited + 1);
            supportListView.Hide();
            weaponListView.Show();

            supportlisttitlebg.UISprite().color = new Color(72f / 255f, 72f / 255f, 72f / 255f, 1);
            weaponlisttitlebg.UISprite().color = Color.yellow;

            int max = weaponPage * 4 + 4;

            int index = 0;
            // Each position goes through weaponOrder first. For example, page 1 with 6 weapons and
            // 7 order entries shows weapons for positions 4 and 5, a state-only slot for position
            // 6 and an empty slot for position 7.
            for (int i = weaponPage * 4; i < max; i++) {
                if (i < weapons.Count) {
                    yield return UFDispatcher.RunCoroutine( weaponItems[index].Render(weapons[weaponOrder[i]], weaponState[weaponOrder[i]], (selectedItem != null && selectedItemIndex == weaponState[weaponOrder[i]].Item3)));
                } else if (i < weaponOrder.Count) {
                    yield return UFDispatcher.RunCoroutine( weaponItems[index].Render(null, weaponState[weaponOrder[i]], false));

                } else {
                    yield return UFDispatcher.RunCoroutine( weaponItems[index].Render(null, null,false));
                }
                index++;

            }

        }
    }

    
  

    /// <summary>
    /// Returns the root found in Init, or null if Init has not run.
    /// </summary>
    public override GameObject GetRoot()
    {
        return root;
    }
}
