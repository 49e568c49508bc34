/*
 * Prepares the weapon detail dialog. The UI_weaponinfo view action takes the ShopItem prop, finds
 * the weapon whose ID matches its Weapon_ID, stores both and yields EmitChange().
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class WeaponInfoStore : UFStore<WeaponInfoStore>
{
    
    [Binding]
    ItemInfoModel item;
    
    [Binding]
    WeaponInfoModel weapon;
    
    public override IEnumerator Execute (UFAction action)
    {
        switch (action.Type) {
            case "Action_HandleViewInside_UI_weaponinfo":
                // Without ShopItem the switch is left, so item and weapon keep their old values
                // and no change is emitted.
                if (!action.Props.ContainsKey ("ShopItem")) {

                    break;
                }
                item=action.Props["ShopItem"] as ItemInfoModel;
                // First() throws InvalidOperationException when no weapon has that ID.
                weapon=StaticDataManager.Instance.Weapon.Data.Where(e=>e.ID==item.Weapon_ID).First();
            
                yield return EmitChange();
            break;
          
        }
        yield return 0;
    }

    public override Dictionary<string, object> GetInitState ()
    {
        return new Dictionary<string, object>{
                   };
    }
}
