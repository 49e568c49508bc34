/*
 * Adjusts and throttles UI routing actions before they reach the rest of the chain. On low-quality
 * devices it rewrites the target scene of Action_Loading. For actions whose isFilter flag is set,
 * it lets six navigation types through only when the shared UIRouterFilterTiming countdown has
 * expired, and restarts that countdown after each one; all other actions pass unchanged.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIRouterFilterMiddleware : UFMiddleware
{
	public UIRouterFilterMiddleware()
    {

	}
	
	public override IEnumerator Execute(UFAction action)
	{
		// The scene rename runs before the filter check, so it applies whether or not the action
		// is filtered; only Main and Menu have low-quality variants, so Main becomes Main_Low.
		if (action.Type == "Action_Loading") 
        {
			if (action.Props.ContainsKey("sceneName")) 
			{
				if (GameLevel.Instance.gameLevelType == GameLevelType.Low) 
				{
                    if ((action.Props["sceneName"] as string) == "Main")
                    {
                        action.Props["sceneName"] = "Main_Low";
                    }
                    else if ((action.Props["sceneName"] as string) == "Menu")
                    {
                        action.Props["sceneName"] = "Menu_Low";
                    }
				}
			}
		}
        if (action.isFilter) 
        {
			switch (action.Type) 
			{
				case "Action_ShowWindow":
					// A throttled action that arrives while TimeLeft is above zero is dropped: it
					// is neither passed on nor queued.
					if (UIRouterFilterTiming.Instance.TimeLeft <= 0) 
					{
						yield return UFDispatcher.RunCoroutine(Next(action));
						// The 0.1 s countdown restarts only after the downstream coroutine
						// finishes, so the window is measured from completion rather than from
						// dispatch.
						UIRouterFilterTiming.Instance.AddTime();
					}
				break;

				case "Action_ShowDialog":
					if (UIRouterFilterTiming.Instance.TimeLeft <= 0) 
					{
						yield return UFDispatcher.RunCoroutine(Next(action));
						UIRouterFilterTiming.Instance.AddTime();
					}
				break;

				case "Action_ShowWindowWithAnim":
					if (UIRouterFilterTiming.Instance.TimeLeft <= 0) 
					{
						yield return UFDispatcher.RunCoroutine(Next(action));
						UIRouterFilterTiming.Instance.AddTime();
					}
				break;

				case "Action_ShowDialogWithAnim":
					if (UIRouterFilterTiming.Instance.TimeLeft <= 0) 
					{
						yield return UFDispatcher.RunCoroutine(Next(action));
						UIRouterFilterTiming.Instance.AddTime();
					}
                break;

				case "Action_HistroyBack":
					if (UIRouterFilterTiming.Instance.TimeLeft <= 0) 
					{
						yield return UFDispatcher.RunCoroutine(Next(action));
						UIRouterFilterTiming.Instance.AddTime();
					}
				break;

				case "Action_Loading":
					if (UIRouterFilterTiming.Instance.TimeLeft <= 0) 
					{
						yield return UFDispatcher.RunCoroutine(Next(action));
						UIRouterFilterTiming.Instance.AddTime();
					}
					break;

				default:
					yield return UFDispatcher.RunCoroutine(Next(action));
				break;
			}
		} 
		else 
		{
			yield return UFDispatcher.RunCoroutine(Next(action));
		}
	}
}
