/*
 * Wires the three buttons of the UI_exit1 dialog. Yes calls CallOnQuit and then quits the
 * application, no returns to UI_main01, and moregames calls MoreGames before returning to
 * UI_main01. OnUpdate is registered with Exit1Store but draws nothing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Exit1UIHolder : UFUIHolder<Exit1UIHolder>
{
    GameObject root;
    GameObject yes;
    GameObject no;
    GameObject moregames;

    public override void Init ()
    {
        var UiRoot=UnityEngine.GameObject.Find("UIRoot");
        root=UiRoot.FindChild("UI_exit1");
        // Each lookup goes through GetRoot(), so root has to be set before these lines.
        yes = GetRoot().FindChild("yes");        
        no = GetRoot().FindChild("no");        
        moregames = GetRoot().FindChild("moregames");        


        UIEventListener.Get (yes).onClick = (go) => {
            // CallOnQuit runs before Application.Quit, so it happens before the app shuts down.
            AndroidJavaManager.CallOnQuit ();
            Application.Quit ();
        };
        UIEventListener.Get(no).onClick= (go) =>
        {
            new UFAction ("Action_ShowWindow").AddProp ("currentShow","UI_main01").PriorityHigh ().Dispatch();
        };
        UIEventListener.Get(moregames).onClick= (go) =>
        {
            AndroidJavaManager.MoreGames();
            new UFAction ("Action_ShowWindow").AddProp ("currentShow","UI_main01").PriorityHigh ().Dispatch();
        };
        UFStore<Exit1Store>.Instance.AddChangeListener (OnUpdate);
        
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
