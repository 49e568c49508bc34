/*
 * Shows the damage flash by copying BloodsStore's alpha onto the Bloods panel under UIRoot on each
 * change.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BloodsUIHolder : UFUIHolder<BloodsUIHolder>
{
	private GameObject root;

	[Binding]
	private float alpha;

	public override void Init()
	{
		var uiRoot = GameObject.Find("UIRoot");
		root = uiRoot.FindChild("Bloods");

		UFStore<BloodsStore>.Instance.AddChangeListener(OnUpdate);
	}

	public IEnumerator OnUpdate(Dictionary<string, object> state)
	{
		BindingUtils.Bind(state, this);

		// The null check skips the update when no Bloods object was found.
		if(root){
			root.UIPanel().alpha = alpha;
		}

		yield return 0;
	}

	public override GameObject GetRoot()
	{
		return root;
	}
}
