/*
 * Wires the credits panel found under UIRoot. Its close button dispatches Action_HistroyBack, and
 * OnUpdate is registered with CreditStore but draws nothing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CreditUIHolder : UFUIHolder<CreditUIHolder>
{
    GameObject root;
    GameObject back;

    public override void Init ()
    {
        var UiRoot=UnityEngine.GameObject.Find("UIRoot");
        root=UiRoot.FindChild("UI_credit");
        // This goes through GetRoot(), so root has to be assigned on the line above first.
        back = GetRoot().FindChild("close_button");        

        UIEventListener.Get(back).onClick= (go) =>
        {
            new UFAction ("Action_HistroyBack").Dispatch();
        };

        UFStore<CreditStore>.Instance.AddChangeListener (OnUpdate);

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
