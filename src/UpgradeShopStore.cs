/*
 * Store for the upgrade-shop prompt. The UI_shopupgrade view action yields EmitChange(), other
 * actions only yield 0, and the initial state is an empty dictionary.
 */
using System.Collections;
using System.Collections.Generic;

public class UpgradeShopStore : UFStore<UpgradeShopStore>
{
    public override IEnumerator Execute (UFAction action)
    {
        switch (action.Type) {
        
        case "Action_HandleViewInside_UI_shopupgrade":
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
