/*
 * Drives the info popup. Its close button dispatches a high-priority Action_HistroyBack, and
 * OnUpdate, registered with InfoStore, copies the bound txt into the txtcontent label.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class InfoUIHolder : UFUIHolder<InfoUIHolder>
{
    GameObject root;
    GameObject txtcontent;
    GameObject close_button;
    [Binding]
    string txt;

    public override void Init ()
    {
        var UiRoot=UnityEngine.GameObject.Find("UIRoot");
        root=UiRoot.FindChild("UI_info");
        close_button = GetRoot().FindChild("close_button");        
        txtcontent = GetRoot().FindChild("txtcontent");        

        UIEventListener.Get(close_button).onClick= (go) =>
        {
            new UFAction ("Action_HistroyBack").PriorityHigh ().Dispatch();
        };

        UFStore<InfoStore>.Instance.AddChangeListener (OnUpdate);

    }

    IEnumerator OnUpdate (Dictionary<string, object> state)
    {
        // txt is read only after Bind runs; nothing else in this class assigns it.
        BindingUtils.Bind (state, this);
        txtcontent.UILabel().text=txt;

        yield return 0;
    }

    public override GameObject GetRoot ()
    {
        return root;
    }
}
