/*
 * Store for the second exit dialog. Only the UI_exit2 view action yields EmitChange(); unlike
 * Exit1Store it makes no Android call, and its initial state is empty.
 */
using System.Collections;
using System.Collections.Generic;

public class Exit2Store : UFStore<Exit2Store>
{
    public override IEnumerator Execute (UFAction action)
    {
        switch (action.Type) {
        
            case "Action_HandleViewInside_UI_exit2":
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
