/*
 * Handles the rate dialog opening by closing the Android feature view and emitting a change; it
 * holds no bound state, so its initial state is empty.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


public class RateStore : UFStore<BloodsStore>
{
	public override Dictionary<string, object> GetInitState()
	{
		return new Dictionary<string, object>();
	}

	public override IEnumerator Execute(UFAction action)
	{
		switch (action.Type)
		{
		case "Action_HandleViewInside_UI_enjoy01":
			AndroidJavaManager.CloseFeatureView();
			yield return EmitChange();
			break;
		}
		yield return 0;
	}
}
