/*
 * Shows the skill-reset dialog. The close button returns to the skill window, and the reset button
 * dispatches Action_ResetSkillPoint before returning there. Each ResetSkillStore change refreshes
 * the displayed price.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class ResetSkillHolder : UFUIHolder<ResetSkillHolder> {
	GameObject root;
	GameObject back;
	GameObject info;
	GameObject reset;
	GameObject txtmoney;
	GameObject currency;

	public override void Init() {
		var uiRoot = GameObject.Find ("UIRoot");

		this.root = uiRoot.FindChild ("UI_resetskill01");

		this.back = this.GetRoot ().FindChild ("close_button");
		this.reset = this.GetRoot ().FindChild ("reset");
		this.txtmoney = this.GetRoot ().FindChild ("txtmoney");
		this.currency = this.GetRoot ().FindChild ("currency");

		UIEventListener.Get (back).onClick = (go) => {
			new UFAction("Action_ShowWindow")
				.AddProp("currentShow","UI_skill01")
					.PriorityHigh()
					.Dispatch();
		};

		UIEventListener.Get (reset).onClick = (go) => {
			new UFAction("Action_ResetSkillPoint")
				.PriorityHigh()
					.Dispatch();
			new UFAction("Action_ShowWindow")
				.AddProp("currentShow","UI_skill01")
					.PriorityHigh()
					.Dispatch();
		};

		UFStore<ResetSkillStore>.Instance.AddChangeListener (OnUpdate);
	}

	/// <summary>
	/// The state is ignored. The price comes from the "reset_01" row, and the icon comes from the
	/// item whose ID is that row's buy_price_type. First throws if either row is missing.
	/// </summary>
	private IEnumerator OnUpdate(Dictionary<string, object> state)
	{
		var resetItem = StaticDataManager.Instance.ItemInfo.Data.Where(e => e.ID == "reset_01").First();
		var currencyItem = StaticDataManager.Instance.ItemInfo.Data.Where(e => e.ID == resetItem.buy_price_type).First();
		currency.UISprite ().spriteName = currencyItem.icon;
		txtmoney.UILabel ().text = resetItem.buy_price.ToString ();
		yield return 0;
	}

	public override GameObject GetRoot()
	{
		return root;
	}
}
