/*
 * Wires the UI_shopupgrade prompt. go_shop switches to UI_shop01 and close_button switches to
 * UI_weapon01, both as high-priority Action_ShowWindow dispatches. OnUpdate is registered with
 * UpgradeShopStore but draws nothing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UpgradeShopUIHolder : UFUIHolder<UpgradeShopUIHolder>
{
    GameObject root;
    GameObject go_shop;
    GameObject close_button;
    public override void Init ()
    {
        var UiRoot=UnityEngine.GameObject.Find("UIRoot");
        root=UiRoot.FindChild("UI_shopupgrade");
        go_shop = GetRoot ().FindChild ("go_shop");
        close_button = GetRoot ().FindChild ("close_button");
        UIEventListener.Get (go_shop).onClick = (go) => {
            new UFAction ("Action_ShowWindow").AddProp ("currentShow","UI_shop01").PriorityHigh ().Dispatch ();
        };
        // Closing switches to a fixed window, UI_weapon01, rather than dispatching
        // Action_HistroyBack as the other panels' close buttons do.
        UIEventListener.Get (close_button).onClick = (go) => {
            new UFAction ("Action_ShowWindow").AddProp ("currentShow","UI_weapon01").PriorityHigh ().Dispatch ();
        };
        UFStore<UpgradeShopStore>.Instance.AddChangeListener (OnUpdate);
    }
    
    
    IEnumerator OnUpdate (Dictionary<string, object> state)
    {
        yield return 0;
    }

    public override GameObject GetRoot ()
    {
        return root;
    }
}
