/*
 * Shows the currency purchase window: Init finds the panel, wraps six fixed item slots, sends the
 * close button to Action_HistroyBack and subscribes to CashStore. On each store change, OnUpdate
 * binds the emitted currency entries and item info. It sets the title from the item's name and
 * renders each entry into the slot with the same index.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class CashHolder : UFUIHolder<CashHolder>
{
    private GameObject root;
    private GameObject back;
    private List<CashItem> cashItems = new List<CashItem>();
    private GameObject txttitle;
    [Binding]
    private List<CurrencyModel> items;
    [Binding]
    private ItemInfoModel item;

	public CashHolder()
	{
	}

	public override void Init()
    {
        root = GameObject.Find("UIRoot").FindChild("UI_cash01");
        back = GetRoot().FindChild("close_button");
        txttitle = GetRoot().FindChild("txttitle");
        cashItems.Clear();
        cashItems.Add(new CashItem(GetRoot().FindChild("item01")));
        cashItems.Add(new CashItem(GetRoot().FindChild("item02")));
        cashItems.Add(new CashItem(GetRoot().FindChild("item03")));
        cashItems.Add(new CashItem(GetRoot().FindChild("item04")));
        cashItems.Add(new CashItem(GetRoot().FindChild("item05")));
        cashItems.Add(new CashItem(GetRoot().FindChild("item06")));
        UIEventListener.Get(back).onClick = (go) => {
            new UFAction("Action_HistroyBack").Dispatch();
        };
        UFStore<CashStore>.Instance.AddChangeListener(OnUpdate);
    }

    private IEnumerator OnUpdate(Dictionary<string, object> state)
    {
        BindingUtils.Bind(state, this);
        txttitle.UILabel().text = item.name;
        for (int i = 0; i < items.Count; i++)
        {
            // Slot i renders items[i] and also receives i itself; each render runs to completion
            // before the next.
            yield return UFDispatcher.RunCoroutine(cashItems[i].Render(items[i], i));
        }
        yield return 0;
    }
    
    public override GameObject GetRoot()
    {
        return root;
    }
}
