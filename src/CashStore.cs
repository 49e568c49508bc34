/*
 * Prepares the currency window's data when it opens. The currency comes from the action's Currency
 * prop; the store filters the static Currency table to that type and looks up its ItemInfo entry.
 * It then emits the change that CashHolder renders.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CashStore : UFStore<CashStore>
{
    [Binding]
    private string currency; 
    [Binding]
    private List<CurrencyModel> items;
    [Binding]
    private ItemInfoModel item;
    
	public CashStore()
	{
	}

    public override IEnumerator Execute(UFAction action)
    {
        switch (action.Type)
        {
            case "Action_HandleViewInside_UI_cash01":
                AndroidJavaManager.CloseFeatureView();
                if (action.Props.ContainsKey("Currency"))
                {
                    this.currency = action.Props["Currency"] as string;
                }
                else
                {
                    this.currency = "bucks_01";
                }
                this.items = StaticDataManager.Instance.Currency.Data.Where(e => e.type == currency).ToList();
                // First throws when no ItemInfo row has this currency as its ID, so every currency
                // opened here needs such a row.
                this.item = StaticDataManager.Instance.ItemInfo.Data.Where(e => e.ID == currency).First();
                yield return EmitChange();
                break;
        }
    }

    public override Dictionary<string, object> GetInitState()
    {
        return BindingUtils.CreateBindingDict(this);
    }
}
