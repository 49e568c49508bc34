/*
 * Drives one weapon card in the shop. The constructor finds the card's children under the given
 * root and wires three clicks: info opens UI_weaponinfo, the money button dispatches
 * Action_BuyWeapon, and the progress background opens UI_weapon01. Render fills the card and
 * stores the values that those handlers read when they are clicked.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System.Collections;

public class ShopWeaponItem {
    #region fields
    GameObject root;
    GameObject infoicon;
    GameObject moneyicon;
    GameObject txtmoney;
    GameObject prograssbg;
    GameObject progross;
    GameObject txtname;
    GameObject txtrank;
    GameObject txtweaponcount;
    GameObject weapongo;
    GameObject stars_1;
    GameObject stars_2;
    GameObject stars_3;
    GameObject weapontype;
    GameObject bluecircle;
    GameObject moneybutton;
    GameObject flashlight;
    GameObject arrow;
    /// <summary>
    /// iteminfo, index, price and canUpgrade are set by Render and read at click time, so a click
    /// before the first Render sends the fields' default values.
    /// </summary>
    private ItemInfoModel iteminfo;
    int index;
    int price;
    private bool canUpgrade;
    #endregion

    #region constructor
    public ShopWeaponItem(GameObject root)
    {
        this.root = root;
        infoicon = GetRoot ().FindChild ("infoicon");
        moneyicon = GetRoot ().FindChild ("moneyicon");
        txtmoney = GetRoot ().FindChild ("txtmoney");
        progross = GetRoot ().FindChild ("progross");
        txtname = GetRoot ().FindChild ("txtname");
        txtrank = GetRoot ().FindChild ("txtrank");
        txtweaponcount = GetRoot ().FindChild ("txtweaponcount");
        weapongo = GetRoot ().FindChild ("weapon");
        stars_1 = GetRoot ().FindChild ("stars_1");
        stars_2 = GetRoot ().FindChild ("stars_2");
        stars_3 = GetRoot ().FindChild ("stars_3");
        weapontype = GetRoot ().FindChild ("weapontype");
        bluecircle = GetRoot ().FindChild ("bluecircle");
        moneybutton = GetRoot ().FindChild ("moneybutton");
        flashlight = GetRoot ().FindChild ("flashlight");
        arrow = GetRoot ().FindChild ("arrow");
        prograssbg = GetRoot ().FindChild ("prograssbg");

        
        UIEventListener.Get (infoicon).onClick = (go) => {
            new UFAction ("Action_ShowDialogWithAnim").AddProp ("currentShow", "UI_weaponinfo").AddProp ("ShopItem", iteminfo).PriorityHigh ().NotFilter ().Dispatch ();
        };
        UIEventListener.Get (moneybutton).onClick = (go) => {
            new UFAction ("Action_BuyWeapon").AddProp ("BuyWeapon", iteminfo).AddProp ("BuyWeapon_index", index).AddProp("BuyWeapon_price",price).Dispatch ();
        };
        // This opens UI_weapon01 only if the last Render found the count at or above a nonzero
        // target.
        UIEventListener.Get (prograssbg).onClick = (go) => {

            if(canUpgrade)
            {
                new UFAction ("Action_ShowWindow").AddProp ("currentShow","UI_weapon01").PriorityHigh ().Dispatch();
            }

        };
    }

    public GameObject GetRoot()
    {
        return root;
    }

    #endregion

    #region 真正的方法
    public IEnumerator Render(ItemInfoModel itemInfo,WeaponInfoModel weapon,int weaponNum,int price,int i, System.Tuple<int,int> gunState) 
    {
        // canUpgrade is reset first so that a card rendered again does not keep the previous
        // item's state.
        canUpgrade = false;
        index = i;
        this.price = price;
        iteminfo = itemInfo;
        txtname.UILabel ().text = itemInfo.name;
        // Rank 1 is COMMON and rank 2 is RARE; any other value, including 0, falls to EPIC. The
        // label and the blue circle share the rank colour.
        if (itemInfo.rank == 1) {
            txtrank.UILabel ().text = "COMMON";
            txtrank.UILabel ().color = ColorHelper.Instance.color1;

            bluecircle.UISprite().color = ColorHelper.Instance.color1;
        }else if (itemInfo.rank == 2) {
            txtrank.UILabel ().text = "RARE";
            txtrank.UILabel ().color = ColorHelper.Instance.color2;

            bluecircle.UISprite().color = ColorHelper.Instance.color2;
        }else{
            txtrank.UILabel ().text = "EPIC";
            txtrank.UILabel ().color = ColorHelper.Instance.color3;
            bluecircle.UISprite().color = ColorHelper.Instance.color3;
        }
        
        
        weapontype.UISprite().spriteName=itemInfo.tag;
        weapongo.UISprite ().spriteName = itemInfo.icon;
        txtmoney.UILabel ().text = price.ToString();
        // Item1 is the count shown and Item2 is its target. A target of 0 shows MAX, so (5,0)
        // gives 5/MAX and (7,10) gives 7/10.
        if(gunState.Item2==0)
        {
            txtweaponcount.UILabel ().text =gunState.Item1.ToString()+"/MAX";
        }
        else
        {
            txtweaponcount.UILabel ().text =gunState.Item1.ToString()+"/"+gunState.Item2.ToString();
        }
        
        // At max level (Item2 0) the bar is full and there is no upgrade, as in the box.
        progross.UISprite().fillAmount = gunState.Item2 == 0 ? 1 : gunState.Item1 * 1.0f / gunState.Item2;
        // An upgrade needs a nonzero target that has been reached. (12,10) shows the flashlight
        // and arrow and uses progress_02, while (7,10) or (12,0) hides them and uses progress_03.
        if (gunState.Item2 != 0 && gunState.Item1 >= gunState.Item2) {
            flashlight.Show ();
            arrow.Show ();
            canUpgrade = true;
            
            progross.UISprite().spriteName="progress_02";
            
        }else{
            flashlight.Hide ();
            arrow.Hide ();
            canUpgrade = false;

            progross.UISprite().spriteName="progress_03";
        }


        // Sums the up_part_count entries from the current level onward. With "10,20,30" at level
        // 2, Skip(1) leaves 20+30=50, so a count of 50 or more dims the buy button and disables
        // its collider. int.Parse throws on a non-numeric entry.
        if (gunState.Item1>=StringHelper.GetSplitList(weapon.up_part_count, ",").Select(e=>int.Parse(e)).Skip(InfoModelHelper.GetWeaponLevel(iteminfo)-1).Sum ()) {
            moneybutton.UISprite().color=HSBColor.FromColor(moneybutton.UISprite().color).B(0.3f).ToColor(); 
            moneyicon.UISprite().color=HSBColor.FromColor(moneyicon.UISprite().color).B(0.3f).ToColor(); 
            txtmoney.UILabel().color=HSBColor.FromColor(txtmoney.UILabel().color).B(0.3f).ToColor(); 
            moneybutton.collider.enabled=false;

        }else{
            // Brightness is set back to 1 and the collider is re-enabled, so a card dimmed by an
            // earlier Render becomes buyable again.
            moneybutton.UISprite().color=HSBColor.FromColor(moneybutton.UISprite().color).B(1f).ToColor(); 
            moneyicon.UISprite().color=HSBColor.FromColor(moneyicon.UISprite().color).B(1f).ToColor(); 
            txtmoney.UILabel().color=HSBColor.FromColor(txtmoney.UILabel().color).B(1f).ToColor(); 
            moneybutton.collider.enabled=true;
        }
        yield return 0;
    }
    #endregion
}
