/*
 * Store for the skill-reset dialog. Opening the dialog shows the feature view and emits a change
 * so the dialog refreshes its price.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class ResetSkillStore : UFStore<ResetSkillStore>
{
	public ResetSkillStore():base()
	{
	}
	public override IEnumerator Execute (UFAction action)
	{
		switch (action.Type) {
		case "Action_HandleViewInside_UI_resetskill01":
			AndroidJavaManager.ShowFeatureView();
			yield return EmitChange();
			break;
		}

		yield return 0;
	}

	public override Dictionary<string, object> GetInitState ()
	{
		return new Dictionary<string, object>() {
			
		};
	}

}
