/*
 * Drives one shop crate slot through the ShopCrateState values Initial, Locked, Unlocking and
 * Open. Render caches the state tuple, the slot index and the open-now price in fields, and stores
 * the crate's ItemInfoModel on both buttons' UIProperty. It then shows the widgets for the current
 * state. The click handlers read those fields to choose which action to dispatch, so Render must
 * run before any click. In Unlocking, the countdown, progress bar and price move only as often as
 * Render is called. The static time helpers measure against local DateTime.Now.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;

public class ShopCrateItem {
	GameObject root;
	GameObject txtpacks;
	GameObject box;
	GameObject infoicon;
	GameObject moneybutton;
	GameObject statebutton;
	GameObject moneyicon;
	GameObject shopbg;
	GameObject txtcratecount;
	GameObject txtmoney;
	GameObject box3D;
	GameObject txtbuttonstate;
	GameObject timebox;
	GameObject txtstate;
	GameObject txtlockstate;
	GameObject txttime;
	GameObject timeprogress;
	GameObject bluecircle;
	GameObject flashbox;
	/// <summary>
	/// Item1 is the crate's info (rank, ID, finish_price), Item2 its state, and Item3 a count shown
	/// as "xN" when non-zero.
	/// </summary>
	Tuple<ItemInfoModel,ShopCrateState,int> state;
	int index;
	/// <summary>
	/// Open-now price. It survives between renders and is recomputed only under the condition in
	/// the Unlocking branch.
	/// </summary>
	int price;
	
	public ShopCrateItem(GameObject root){
		this.root = root;
		this.txtpacks = GetRoot().FindChild("txtpacks");
		this.box = GetRoot().FindChild("box");
		this.infoicon = GetRoot().FindChild("infoicon");
		this.moneybutton = GetRoot().FindChild("moneybutton");
		this.moneyicon = GetRoot().FindChild("moneyicon");
		this.shopbg = GetRoot().FindChild("shopbg");
		this.txtcratecount = GetRoot().FindChild("txtcratecount");
		this.txtmoney = GetRoot().FindChild("txtmoney");
		this.txtbuttonstate = GetRoot().FindChild("txtbuttonstate");
		this.statebutton = GetRoot().FindChild("statebutton");
		this.timebox = GetRoot().FindChild("timebox");
		this.txtstate = GetRoot().FindChild("txtstate");
		this.txtlockstate = GetRoot().FindChild("txtlockstate");
		this.txttime = GetRoot().FindChild("txttime");
		this.timeprogress = GetRoot().FindChild("timeprogress");
		this.bluecircle = GetRoot().FindChild("bluecircle");
		this.flashbox = GetRoot().FindChild("flashbox");

		// Index 0 to 2 picks the matching crate info text. Any other index keeps crate1_info from
		// the initializer.
		UIEventListener.Get(this.infoicon).onClick = (go) => {
			string crateInfo = GameContextModel.crate1_info;
			if(this.index == 0){
				crateInfo = GameContextModel.crate1_info;
			}else if(this.index == 1){
				crateInfo = GameContextModel.crate2_info;
			}else if(this.index == 2){
				crateInfo = GameContextModel.crate3_info;
			}
			new UFAction("Action_HideShop3DBox").NotFilter().PriorityHigh().Dispatch();
			new UFAction("Action_ShowDialogWithAnim")
				.AddProp("currentShow", "UI_shopinfo01")
				.AddProp("ShopItem",crateInfo)
				.PriorityHigh()
				.NotFilter()
				.Dispatch();
		};
		// The money button buys an Initial crate, or pays the cached price to open an Unlocking
		// crate at once. In Locked and Open, Render hides this button.
		UIEventListener.Get(this.moneybutton).onClick = (go) => {
			if(this.state.Item2 == ShopCrateState.Initial){
				new UFAction("Action_HideShop3DBox").NotFilter().PriorityHigh().Dispatch();
				new UFAction("Action_ShopBuyToOpen")
					.AddProp("ShopItem",go.GetCachedComponent<UIProperty>().obj)
					.PriorityHigh()
					.Dispatch();
			}else if(this.state.Item2 == ShopCrateState.Locked){
				
			}else if(this.state.Item2 == ShopCrateState.Unlocking){
				new UFAction("Action_HideShop3DBox").NotFilter().PriorityHigh().Dispatch();
				new UFAction("Action_ShopTapToOpen")
					.AddProp("ShopTapToOpen_index",this.index)
					.AddProp("ShopItem",go.GetCachedComponent<UIProperty>().obj)
					.AddProp("price",this.price)
					.PriorityHigh()
					.Dispatch();
			}else if(this.state.Item2 == ShopCrateState.Open){
				
			}
		};
		// The state button requests an unlock for a Locked crate, or opens an Open crate with
		// price 0.
		UIEventListener.Get(this.statebutton).onClick = (go) => {
			if(this.state.Item2 == ShopCrateState.Initial){
				
			}else if(this.state.Item2 == ShopCrateState.Locked){
				new UFAction("Action_ShopTapToUnlock")
					.AddProp("ShopTapToUnlock_index",this.index)
					.Dispatch();
			}else if(this.state.Item2 == ShopCrateState.Unlocking){

			}else if(this.state.Item2 == ShopCrateState.Open){
				new UFAction("Action_HideShop3DBox").NotFilter().PriorityHigh().Dispatch();
				new UFAction("Action_ShopTapToOpen")
					.AddProp("ShopTapToOpen_index",this.index)
					.AddProp("ShopItem",go.GetCachedComponent<UIProperty>().obj)
					.AddProp("price",0)
					.PriorityHigh()
					.Dispatch();
			}
		};
	}
	public GameObject GetRoot(){
		return this.root;
	}

	public static DateTime GetNow(){
		return DateTime.Now;
	}
	
	/// <summary>
	/// Example: 3725 seconds left gives h=1, m=2, s=5, formatted "01:02:05". Hours do not wrap at
	/// 24, so 90000 seconds gives "25:00:00".
	/// </summary>
	public static string GetLeftTime(DateTime finishTime){
		TimeSpan offset = finishTime - GetNow();
		int seconds = (int)offset.TotalSeconds;
		int h = seconds / 3600;
		int m = (seconds % 3600) / 60;
		int s = (seconds % 3600) % 60;
		string tmpH = h < 10 ? ("0" + h) : h.ToString();
		string tmpM = m < 10 ? ("0" + m) : m.ToString();
		string tmpS = s < 10 ? ("0" + s) : s.ToString();
		return tmpH + ":" + tmpM + ":" + tmpS;
	}
	/// <summary>
	/// The cast truncates toward zero, and the result is negative once finishTime has passed.
	/// </summary>
	public static int GetLeftSeconds(DateTime finishTime){
		TimeSpan leftTime = finishTime - GetNow();
		return (int)leftTime.TotalSeconds;
	}

	public IEnumerator Render(ItemInfoModel itemInfo, bool isShowBox, Tuple<ItemInfoModel,ShopCrateState,int> state, bool globel_crate_is_unlocking, int i, DateTime crateFinishTime){
		this.state = state;
		this.index = i;
		// Each First() throws if no ItemInfo entry has the requested ID.
		var priceItemInfo = StaticDataManager.Instance.ItemInfo.Data.Where(e => e.ID == itemInfo.buy_price_type).First();
		var finishItemInfo = StaticDataManager.Instance.ItemInfo.Data.Where(e => e.ID == itemInfo.finish_price_type).First();
		this.txtpacks.UILabel().text = itemInfo.name;
		this.txtmoney.UILabel().text = itemInfo.buy_price.ToString();
		this.moneyicon.UISprite().spriteName = priceItemInfo.icon;
		// The circle colour comes from the rank in state.Item1, not from itemInfo.
		this.bluecircle.UISprite().color = ColorHelper.GetCrateColorByRank(state.Item1.rank);

		// Spawned once per slot, so a later itemInfo.model is ignored. Example: Screen.width 800
		// gives a scale of 2.
		if(!this.box3D){
			this.box3D = _Spawner.Spawn(itemInfo.model, Vector3.zero, Quaternion.identity);
			this.box3D.transform.parent = box.transform;
			this.box3D.transform.localPosition = new Vector3(0, 0, -200);
			this.box3D.transform.localEulerAngles = new Vector3(17, 213, 10);
			this.box3D.transform.localScale = Vector3.one * (float)Screen.width / 400;
		}
		if(isShowBox){
			this.box3D.Show();
		}else{
			this.box3D.Hide();
		}

		if(!this.moneybutton.GetComponent<UIProperty>()){
			this.moneybutton.AddComponent<UIProperty>();
		}
		this.moneybutton.GetCachedComponent<UIProperty>().obj = itemInfo;
		if(!this.statebutton.GetComponent<UIProperty>()){
			this.statebutton.AddComponent<UIProperty>();
		}
		this.statebutton.GetCachedComponent<UIProperty>().obj = itemInfo;

		// Shown on every Render because the Open branch hides it.
		this.txtstate.Show();
		if(state.Item2 == ShopCrateState.Initial){
			this.txtlockstate.Show();
			this.statebutton.Hide();
			this.moneybutton.Show();
			this.txtcratecount.Hide();
			this.timebox.Hide();
			this.txtlockstate.UILabel().text = "LOCKED";
			// The tutorial crate shows its time in seconds, and every other crate shows it divided
			// by 3600, as hours.
			if (state.Item1.ID == "Crate_Tutorial") {
				this.txtstate.UILabel().text = GameContextModel.Instance.GetCrateTime(state.Item1) + " Seconds";
			} else {
				this.txtstate.UILabel().text = GameContextModel.Instance.GetCrateTime(state.Item1) / 3600 + " Hours";
			}
			this.flashbox.Hide();
		}else if(state.Item2 == ShopCrateState.Locked){
			this.timebox.Hide();
			this.txtlockstate.Show();
			this.txtlockstate.UILabel().text = "LOCKED";
			this.statebutton.Show();
			this.moneybutton.Hide();
			if(state.Item3 != 0){
				this.txtcratecount.Show();
				this.txtcratecount.UILabel().text = "x"+state.Item3;
			}else{
				this.txtcratecount.Hide();
			}
			if (state.Item1.ID == "Crate_Tutorial") {
				this.txtstate.UILabel().text = GameContextModel.Instance.GetCrateTime(state.Item1) + " Seconds";
			} else {
				this.txtstate.UILabel().text = GameContextModel.Instance.GetCrateTime(state.Item1) / 3600 + " Hours";
			}
			// While another crate is unlocking, the button is disabled and its label and sprite
			// are dimmed to HSB brightness 0.3. Otherwise they are restored to brightness 1.
			if(globel_crate_is_unlocking){
				this.txtbuttonstate.UILabel().text = "Wait to unlock";
				this.statebutton.collider.enabled = false;
				this.txtbuttonstate.UILabel().color = HSBColor.FromColor(this.txtbuttonstate.UILabel().color).B(0.3f).ToColor();
				this.statebutton.UISprite().color = HSBColor.FromColor(this.statebutton.UISprite().color).B(0.3f).ToColor();
			}else{
				this.txtbuttonstate.UILabel().text = "Tap to unlock";
				this.statebutton.collider.enabled = true;
				this.txtbuttonstate.UILabel().color = HSBColor.FromColor(this.txtbuttonstate.UILabel().color).B(1).ToColor();
				this.statebutton.UISprite().color = HSBColor.FromColor(this.statebutton.UISprite().color).B(1).ToColor();
			}
			this.flashbox.Hide();
			// Caches the full finish price. Because price is then non-zero, the first Unlocking
			// render keeps this value until the remaining seconds reach a multiple of 600.
			price = state.Item1.finish_price;
		}else if(state.Item2 == ShopCrateState.Unlocking){
			this.timebox.Show();
			this.txtlockstate.Hide();
			this.statebutton.Hide();
			this.moneybutton.Show();
			this.txtstate.UILabel().text = "OPEN-NOW";
			this.txttime.UILabel().text = GetLeftTime(crateFinishTime);
			// Remaining fraction of the unlock time. Example: 1800 seconds left of 3600 gives 0.5.
			this.timeprogress.UISprite().fillAmount = GetLeftSeconds(crateFinishTime)*1f/GameContextModel.Instance.GetCrateTime(state.Item1);
			// Recomputed every ten minutes of remaining time, or when no price is cached. Example:
			// finish_price 50 at fill 0.5 gives 25. The cast truncates, and any result of zero or
			// less becomes 1.
			if(GetLeftSeconds(crateFinishTime)%600 == 0 || this.price == 0){
				this.price = (int)(state.Item1.finish_price*this.timeprogress.UISprite().fillAmount);
				if (this.price <= 0) {
					this.price = 1;
				}
			}
			this.txtmoney.UILabel().text = this.price.ToString();
			if(state.Item3 != 0){
				this.txtcratecount.Show();
				this.txtcratecount.UILabel().text = "x"+state.Item3;
			}else{
				this.txtcratecount.Hide();
			}
			// Dispatched on every Render that finds no time left.
			if(this.timeprogress.UISprite().fillAmount <= 0){
				new UFAction("Action_ShopTimeToOpen")
					.AddProp("ShopTimeToOpen_index",this.index)
					.PriorityHigh()
					.Dispatch();
			}
			// In Unlocking, the money icon switches to the finish-price currency.
			this.moneyicon.UISprite().spriteName = finishItemInfo.icon;
			this.statebutton.collider.enabled = true;
			this.flashbox.Hide();
		}else if(state.Item2 == ShopCrateState.Open){
			this.txtcratecount.Hide();
			this.txtlockstate.Show();
			this.txtlockstate.UILabel().text = "UNLOCKED";
			this.txtstate.Hide();
			this.timebox.Hide();
			this.statebutton.Show();
			this.statebutton.collider.enabled = true;
			this.txtbuttonstate.UILabel().text = "OPEN";
			this.txtbuttonstate.UILabel().color = HSBColor.FromColor(this.txtbuttonstate.UILabel().color).B(1).ToColor();
			this.statebutton.UISprite().color = HSBColor.FromColor(this.statebutton.UISprite().color).B(1).ToColor();
			this.moneybutton.Hide();
			// Open is the only state that shows the flash box.
			this.flashbox.Show();
		}
		
		yield return 0;
	}
}
