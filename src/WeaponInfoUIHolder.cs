/*
 * Fills the weapon detail dialog. Init finds the dialog's parts under UIRoot, wires the close
 * button to Action_HistroyBack and registers OnUpdate with WeaponInfoStore. OnUpdate binds the
 * state into item and weapon, then sets the icon, rank colour, stars, type, name, part progress
 * and the six stat labels from InfoModelHelper.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WeaponInfoUIHolder : UFUIHolder<WeaponInfoUIHolder>
{
    GameObject root;
    GameObject back;
    GameObject gun;
    GameObject light;
    GameObject progress;
    GameObject sign;
    GameObject star01;
    GameObject star02;
    GameObject star03;
    
    GameObject txttype;
    GameObject txtname;
    GameObject txtcount;
    GameObject txt_damage;
    GameObject txt_crit;
    GameObject txt_range;
    GameObject txt_freq;
    GameObject txt_reload;
    GameObject txt_cart;



    [Binding]
    ItemInfoModel item;
    [Binding]
    WeaponInfoModel weapon;

    public override void Init ()
    {
        var UiRoot=UnityEngine.GameObject.Find("UIRoot");
        root=UiRoot.FindChild("UI_weaponinfo");
        // Every lookup below goes through GetRoot(), so root is assigned first.
        back = GetRoot().FindChild("close_button"); 
        gun = GetRoot ().FindChild ("gun");
        light = GetRoot ().FindChild ("light");
        star01 = GetRoot ().FindChild ("star01");
        star02 = GetRoot ().FindChild ("star02");
        star03 = GetRoot ().FindChild ("star03");
        progress = GetRoot ().FindChild ("progress");
        sign = GetRoot ().FindChild ("sign");
        
        txttype = GetRoot ().FindChild ("txttype");
        txtname = GetRoot ().FindChild ("txtname");
        txtcount = GetRoot ().FindChild ("txtcount");
        txt_damage = GetRoot ().FindChild ("txt_damage");
        txt_crit = GetRoot ().FindChild ("txt_crit");
        txt_range = GetRoot ().FindChild ("txt_range");
        txt_freq = GetRoot ().FindChild ("txt_freq");
        txt_reload = GetRoot ().FindChild ("txt_reload");
        txt_cart = GetRoot ().FindChild ("txt_cart");
        
        UIEventListener.Get(back).onClick= (go) =>
        {
            new UFAction ("Action_HistroyBack").Dispatch();
        };
        
        UFStore<WeaponInfoStore>.Instance.AddChangeListener (OnUpdate);
    }
    
   
    
    IEnumerator OnUpdate (Dictionary<string, object> state)
    {
        // item and weapon are read only after this call; nothing else in this class assigns them.
        BindingUtils.Bind (state, this);
        gun.UISprite().spriteName = item.icon;
        
        light.UISprite().color=ColorHelper.GetWeaponColorByRank(item.rank);
        
        // All stars are shown first and then hidden by rank. Rank 3 keeps three, rank 2 hides
        // star01 to leave two, rank 1 hides star01 and star02 to leave one, and any other rank
        // keeps all three.
        star01.Show();
        star02.Show();
        star03.Show();
        //点亮 星星
        switch(item.rank)
        {
            case 3: break;
            case 2:
                star01.Hide();
                break;
            case 1:
                star01.Hide();
                star02.Hide();
                break;
        }
        sign.UISprite().spriteName = item.tag;
        // ToUpper puts the type label in capitals, so a tag of pistol gives TYPE: PISTOL.
        txttype.UILabel().text="TYPE: "+item.tag.ToUpper();
        txtname.UILabel().text=item.name;
        // When the current-level part requirement is 0, the label shows count/MAX and the bar is
        // full. Otherwise the bar is the count divided by the requirement, so 3 of 12 gives 3/12
        // and 0.25. The 1.0f factor stops the division from rounding down to 0 when both values
        // are integers.
        if(InfoModelHelper.GetWeaponCurrentLevelUpPartCount(item)!=0)
        {
            txtcount.UILabel().text=InfoModelHelper.GetWeaponCount(item).ToString()+"/"+InfoModelHelper.GetWeaponCurrentLevelUpPartCount(item).ToString();
            progress.UISprite().fillAmount=InfoModelHelper.GetWeaponCount(item)*1.0f/InfoModelHelper.GetWeaponCurrentLevelUpPartCount(item);
        }
        else
        {
            txtcount.UILabel().text=InfoModelHelper.GetWeaponCount(item).ToString()+"/"+"MAX";
            progress.UISprite().fillAmount=1;
        }

        // The stats come from weapon, while the count and requirement above come from item.
        txt_damage.UILabel().text=InfoModelHelper.GetWeaponCurrentLevelDmg(weapon).ToString();
        txt_crit.UILabel().text=InfoModelHelper.GetWeaponCurrentLevelCri(weapon).ToString();
        txt_range.UILabel().text=InfoModelHelper.GetWeaponCurrentLevelDistance(weapon).ToString();
        txt_freq.UILabel().text=InfoModelHelper.GetWeaponCurrentLevelFrequency(weapon).ToString();
        // Only the reload time gets a unit suffix, so 1.5 becomes 1.5 sec.
        txt_reload.UILabel().text=InfoModelHelper.GetWeaponCurrentLevelColdTime(weapon).ToString()+" sec";
        txt_cart.UILabel().text=InfoModelHelper.GetWeaponCurrentLevelCart(weapon).ToString();
        
        yield return 0;
    }

    public override GameObject GetRoot ()
    {
        return root;
    }
}
