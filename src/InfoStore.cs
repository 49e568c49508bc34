/*
 * Holds the text for the info popup. The UI_info view action copies its txt prop into the bound
 * txt field and then yields EmitChange().
 */
using System.Collections;
using System.Collections.Generic;

public class InfoStore : UFStore<InfoStore>
{
    
    [Binding]
    string txt;

    public override IEnumerator Execute (UFAction action)
    {

        switch (action.Type) {
            case "Action_HandleViewInside_UI_info":

                // Without a txt prop the coroutine ends here, so txt keeps its previous value and
                // no change is emitted.
                if (!action.Props.ContainsKey ("txt"))
                {
                    yield break;
                }
                
                txt = action.Props ["txt"] as string;
            
                yield return EmitChange ();

                    break;

            
        }
    }

    public override Dictionary<string, object> GetInitState ()
    {
        return new Dictionary<string, object>{
                   };
    }
}
