/*
 * Drives the limited-time offer screen. Init finds the screen's widgets under UIRoot, wires button
 * clicks to actions and subscribes OnUpdate to LimitedTimeOfferStore. OnUpdate copies item,
 * timeStr and isShowBox from the store state, fills in the labels and shows or hides the crate
 * model. The info, buy and currency buttons dispatch Action_HideLimitedTimeBox before their own
 * action.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LimitedTimeOfferUIHolder : UFUIHolder<LimitedTimeOfferUIHolder> {
	GameObject root;
	GameObject back;
	GameObject info;
	GameObject buy;
	GameObject txttime;
	public GameObject AddGold;
	public GameObject AddBuck;
	public GameObject infoicon;
	public GameObject txttitle;
	GameObject box;
	GameObject box3d;
	GameObject txtmoney;
	public GameObject txtbucks;
	public GameObject txtgolds;

	public GameObject Shop;
	GameObject shopredpoint;

	/// <summary>
	/// These fields are filled from the store's state in OnUpdate. item is read for the title, the
	/// price and the model, so the store must supply it.
	/// </summary>
	[Binding]public ItemInfoModel item;
	[Binding]string timeStr;
	[Binding]bool isShowBox;

	public override void Init() {
		var uiRoot = GameObject.Find ("UIRoot");

		this.root = uiRoot.FindChild ("UI_limitedtimeoffer01");

		this.back = this.GetRoot ().FindChild ("back_button");
		this.buy = this.GetRoot ().FindChild ("buy");
		this.txttime = this.GetRoot ().FindChild ("txttime");
		this.AddGold = this.GetRoot ().FindChild ("addgolds");
		this.AddBuck = this.GetRoot ().FindChild ("addbucks");
		this.infoicon = this.GetRoot ().FindChild ("infoicon");
		this.txttitle = this.GetRoot ().FindChild ("txttitle");

		this.txtmoney = this.GetRoot ().FindChild ("txtmoney");
		this.txtbucks = this.GetRoot ().FindChild ("txtbucks");
		this.txtgolds = this.GetRoot ().FindChild ("txtgolds");

		this.box = this.GetRoot ().FindChild ("box");

		Shop = this.GetRoot ().FindChild ("shopbtn");
		shopredpoint = this.GetRoot ().FindChild ("shopredpoint");

		// The info button opens the shop-info dialog with the static limited-crate info, not with
		// the bound item.
		UIEventListener.Get (this.infoicon).onClick = (go) => {
			new UFAction("Action_HideLimitedTimeBox")
				.PriorityHigh()
					.Dispatch();
			new UFAction("Action_ShowDialogWithAnim")
				.AddProp("currentShow","UI_shopinfo01")
					.AddProp("ShopItem",GameContextModel.crate_limit_info)
					.PriorityHigh()
					.NotFilter()
					.Dispatch();
		};

		// Back returns to the main window without hiding the box first.
		UIEventListener.Get (back).onClick = (go) => {
			new UFAction("Action_ShowWindow")
				.AddProp("currentShow","UI_main01").Dispatch();
		};

		UIEventListener.Get (buy).onClick= (go) => {
			new UFAction("Action_HideLimitedTimeBox")
				.PriorityHigh()
					.Dispatch();
			new UFAction("Action_BuyLimitedOffer")
				.AddProp("ShopItem",item)
					.PriorityHigh()
					.Dispatch();
		};

		UIEventListener.Get (AddGold).onClick= (go) => {
			new UFAction("Action_HideLimitedTimeBox")
				.PriorityHigh()
					.Dispatch();
			new UFAction("Action_ShowDialogWithAnim")
				.AddProp("currentShow","UI_cash01")	
					.AddProp("Currency","golds_01")
					.PriorityHigh()
					.Dispatch();
		};

		UIEventListener.Get (AddBuck).onClick= (go) => {
			new UFAction("Action_HideLimitedTimeBox")
				.PriorityHigh()
					.Dispatch();
			new UFAction("Action_ShowDialogWithAnim")
				.AddProp("currentShow","UI_cash01")	
					.AddProp("Currency","bucks_01")
					.PriorityHigh()
					.Dispatch();
		};

		UIEventListener.Get (Shop).onClick= (go) => {
			new UFAction("Action_ShowWindow")
				.AddProp("currentShow","UI_shop01")	
					.PriorityHigh()
					.Dispatch();
		};

		UFStore<LimitedTimeOfferStore>.Instance.AddChangeListener (OnUpdate);
	}

	IEnumerator OnUpdate(Dictionary<string,object> state)
	{
		BindingUtils.Bind (state, this);
		// Labels are rewritten on every update. The currency totals come straight from
		// GameContextModel, not from the state.
		txttime.UILabel ().text = "Time Limited: \n"+timeStr;
		txttitle.UILabel ().text = item.name;

		txtbucks.UILabel ().text = GameContextModel.Instance.bucks.ToString();
		txtgolds.UILabel ().text = GameContextModel.Instance.golds.ToString();

		txtmoney.UILabel ().text = item.buy_price.ToString ();

		// The crate model is spawned once, on the first update, and kept as a child of box. Its
		// scale follows screen width, so a 1080-pixel-wide screen gives a scale of 5.4.
		if (box3d == null) {
			box3d = _Spawner.Spawn (item.model);
			box3d.transform.parent = box.transform;
			box3d.transform.localPosition = Vector3.zero;
			box3d.transform.eulerAngles = new Vector3 (12f, 209f, 6f);
			box3d.transform.localScale = Vector3.one * Screen.width / 200f;
		}

		if (UFStore<ShopStore>.Instance.IsShowRedPoint ()) {
			shopredpoint.Show ();
		} else {
			shopredpoint.Hide ();
		}

		// Toggling box also shows or hides the spawned model beneath it.
		this.box.SetActiveRecursively (isShowBox);

		yield return 0;
	}

	public override GameObject GetRoot()
	{
		return root;
	}
}
