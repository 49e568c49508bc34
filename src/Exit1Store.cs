/*
 * Store for the first exit dialog. On the UI_exit1 view action it calls
 * AndroidJavaManager.ShowFullScreenSmallExit and then yields EmitChange(); any other action type
 * only yields 0.
 */
using System.Collections;
using System.Collections.Generic;

public class Exit1Store : UFStore<Exit1Store>
{
    public override IEnumerator Execute (UFAction action)
    {
        switch (action.Type) {
        
            case "Action_HandleViewInside_UI_exit1":
            AndroidJavaManager.ShowFullScreenSmallExit();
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
