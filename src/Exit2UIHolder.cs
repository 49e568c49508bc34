/*
 * Wires the UI_exit2 dialog and Exit2Store the same way as the first exit dialog. Yes calls
 * CallOnQuit and then Application.Quit, no switches to UI_main01 with high priority, and moregames
 * calls MoreGames before switching to UI_main01. OnUpdate is registered but draws nothing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Exit2UIHolder : UFUIHolder<Exit2UIHolder>
{
    GameObject root;
    GameObject yes;
    GameObject no;
    GameObject moregames;

    public override void Init ()
    {
        var UiRoot=UnityEngine.GameObject.Find("UIRoot");
        root=UiRoot.FindChild("UI_exit2");
        // root must be assigned first, because these lookups go through GetRoot().
        yes = GetRoot().FindChild("yes");        
        no = GetRoot().FindChild("no");        
        moregames = GetRoot().FindChild("moregames");        


        UIEventListener.Get (yes).onClick = (go) => {
            AndroidJavaManager.CallOnQuit ();
            Application.Quit ();
        };
        UIEventListener.Get(no).onClick= (go) =>
        {
            new UFAction ("Action_ShowWindow").AddProp ("currentShow","UI_main01").PriorityHigh ().Dispatch();
        };
        UIEventListener.Get(moregames).onClick= (go) =>
        {
            // MoreGames is called before the window switch is dispatched.
            AndroidJavaManager.MoreGames();
            new UFAction ("Action_ShowWindow").AddProp ("currentShow","UI_main01").PriorityHigh ().Dispatch();
        };
        UFStore<Exit2Store>.Instance.AddChangeListener (OnUpdate);
        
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
