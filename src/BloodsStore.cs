/*
 * Drives a damage flash. An action sets alpha to 1, and a frame loop started by StartAnim lowers
 * it by 0.01 per frame, emitting each step, so the flash fades over about 100 frames.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BloodsStore : UFStore<BloodsStore>
{
	[Binding]
	private float alpha;

	private IEnumerator anim()
	{
		while (true) {
			if (alpha > 0) {
				alpha -= 0.01f;
				yield return EmitChange ();
			} else {
				alpha = 0;
			}

			yield return null;
		}
	}

	public void StartAnim(){
		AIContext.Instance.Run (anim ());
	}

	public override Dictionary<string, object> GetInitState()
	{
		return new Dictionary<string, object>();
	}

	public override IEnumerator Execute(UFAction action)
	{
		switch (action.Type)
		{
		case "Action_ChangeBloods":
			// Setting alpha does not emit here; the running loop publishes it on its next frame.
			alpha = 1;
			break;
		}
		yield return 0;
	}
}
