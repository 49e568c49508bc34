/*
 * Wires the rate dialog under UIRoot: the rate button opens rating through AndroidJavaManager, and
 * both buttons then send the player back to the result window with isFlash false.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RateUIHolder : UFUIHolder<RateUIHolder>
{
	private GameObject root;
	private GameObject rate;
	private GameObject close;

	public override void Init()
	{
		var uiRoot = GameObject.Find("UIRoot");
		root = uiRoot.FindChild("UI_enjoy01");
		rate = GetRoot().FindChild("rate");
		close = GetRoot().FindChild("close");


		UIEventListener.Get(rate).onClick = delegate(GameObject go)
		{
			AndroidJavaManager.Rate ();

			// 切换回去显示的东西
			new UFAction("Action_ShowWindow")
				.AddProp("currentShow", "UI_failandsuccess01")
				.AddProp("isFlash", false)
				.PriorityHigh().Dispatch();
		};


		UIEventListener.Get(close).onClick = delegate(GameObject go)
		{
			// 切换回去显示的东西
			new UFAction("Action_ShowWindow")
				.AddProp("currentShow", "UI_failandsuccess01")
				.AddProp("isFlash", false)
				.PriorityHigh().Dispatch();
		};

		// This holder listens to BloodsStore changes and has no [Binding] fields for Bind to fill.
		UFStore<BloodsStore>.Instance.AddChangeListener(OnUpdate);
	}

	public IEnumerator OnUpdate(Dictionary<string, object> state)
	{
		BindingUtils.Bind(state, this);

		yield return 0;
	}

	public override GameObject GetRoot()
	{
		return root;
	}
}
