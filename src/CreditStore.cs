/*
 * Store for the credits screen. Execute answers only the UI_credit view action, by yielding
 * EmitChange(), and GetInitState starts the store with an empty dictionary.
 */
using System.Collections;
using System.Collections.Generic;

public class CreditStore : UFStore<CreditStore>
{
    public override IEnumerator Execute (UFAction action)
    {
        switch (action.Type) {
        
            case "Action_HandleViewInside_UI_credit":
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
