/*
 * Binds one daily-reward slot to a DailyRewardInfoModel and its ItemInfoModel. Render stores both
 * models on the claim button's UIProperty (obj and obj2), and the click handler reads them back,
 * so Render must run before a click. Crate rewards get a spawned 3D model in place of the icon
 * sprite. The state argument 0, 1 or 2 selects the unavailable, claimable or claimed look.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DailyItem {
	GameObject root;
	GameObject claim;
	GameObject claimtxt;
	GameObject icon;
	GameObject txtcount;
	GameObject txtday;
	/// <summary>
	/// Null until Render spawns it for a crate reward; every later Render reuses it.
	/// </summary>
	GameObject box3D;
	GameObject showbg;
	GameObject flashbg;
	GameObject completed;
	/// <summary>
	/// Render checks this before use, since the row may not have this child.
	/// </summary>
	GameObject txtboxname;
	
	public DailyItem(GameObject root){
		this.root = root;
		this.claim = GetRoot().FindChild("claim");
		this.claimtxt = GetRoot().FindChild("claimtxt");
		this.txtcount = GetRoot().FindChild("txtcount");
		this.txtday = GetRoot().FindChild("txtday");
		this.icon = GetRoot().FindChild("icon");
		this.showbg = GetRoot().FindChild("showbg");
		this.flashbg = GetRoot().FindChild("flashbg");
		this.completed = GetRoot().FindChild("completed");
		this.txtboxname = GetRoot().FindChild("txtboxname");
		
		UIEventListener.Get(this.claim).onClick = (go) => {
			var daily = this.claim.GetCachedComponent<UIProperty>().obj as DailyRewardInfoModel;
			var item = this.claim.GetCachedComponent<UIProperty>().obj2 as ItemInfoModel;

			// For a crate, the 3D box is hidden before the box window opens. The receive action is
			// dispatched after the window request.
			if (item.type == "crate") {
				new UFAction("Action_HideDaily3DBox").PriorityHigh().Dispatch();
				new UFAction("Action_ShowWindow")
					.AddProp("currentShow", "UI_box01")
					.AddProp("ShopItem",item)
					.PriorityHigh()
					.Dispatch();
				new UFAction("Action_ReceiveDaily")
					.AddProp("ReceiveDaily",daily)
					.PriorityHigh()
					.Dispatch();
			} else {
				new UFAction("Action_ReceiveDaily")
					.AddProp("ReceiveDaily",daily)
					.PriorityHigh()
					.Dispatch();
				// For a non-crate reward, the currency animation plays and the main window is
				// shown again.
				MoneyIconBoxManager.Play(go, item.icon, daily.reward_count);
				new UFAction("Action_ShowWindow").AddProp("currentShow","UI_main01").PriorityHigh().NotFilter().Dispatch();
			}
		};
	}
	public GameObject GetRoot(){
		return this.root;
	}
	public IEnumerator Render(DailyRewardInfoModel daily, ItemInfoModel item, int state, bool showBox){
		this.txtcount.UILabel().text = "X "+daily.reward_count;
		
		if(!this.claim.GetComponent<UIProperty>()){
			this.claim.AddComponent<UIProperty>();
		}
		this.claim.GetCachedComponent<UIProperty>().obj = daily;
		this.claim.GetCachedComponent<UIProperty>().obj2 = item;
		this.icon.UISprite().spriteName = item.icon;
		this.txtday.UILabel().text = daily.name;
		// Spawned only once, so a later Render with a different crate keeps the first model.
		// Example: Screen.width 1000 gives a scale of 2.
		if(!this.box3D && item.type == "crate"){
			this.box3D = _Spawner.Spawn(item.model, Vector3.zero, Quaternion.identity);
			this.box3D.transform.parent = icon.transform;
			this.box3D.transform.localPosition = new Vector3(0, 0, -111);
			this.box3D.transform.localEulerAngles = new Vector3(17, 213, 10);
			this.box3D.transform.localScale = Vector3.one * (float)Screen.width / 500;
		}
		// While a 3D box exists, the flat icon, its background and the count label stay hidden
		// whatever the state.
		if(this.box3D){
			if(showBox){
				this.box3D.Show();
			}else{
				this.box3D.Hide();
			}
			this.icon.UISprite().enabled = false;
			this.showbg.Hide();
			this.txtcount.Hide();
		}

		// State 0 fades the row to half alpha and hides and disables claim. State values other
		// than 0, 1 and 2 change none of these widgets.
		if(state == 0){
			this.completed.Hide();
			this.flashbg.Hide();
			this.claim.UISprite().color = Color.gray;
			this.claim.collider.enabled = false;
			this.claim.Hide();
			this.GetRoot().UIWidget().alpha = 0.5f;
			if(this.txtboxname){
				this.txtboxname.Show();
			}
		}else if(state == 1){
			// Alpha is reset to 1 here because the same row may have been rendered faded before.
			this.GetRoot().UIWidget().alpha = 1;
			this.completed.Hide();
			this.flashbg.Show();
			this.claim.UISprite().color = Color.blue;
			this.claim.Show();
			this.claim.collider.enabled = true;
			if(this.txtboxname){
				this.txtboxname.Hide();
			}
		}else if(state == 2){
			// State 2 shows the claimed mark and keeps claim hidden and non-clickable.
			this.GetRoot().UIWidget().alpha = 1;
			this.completed.Show();
			this.flashbg.Hide();
			this.claim.Hide();
			this.claim.collider.enabled = false;
			if(this.txtboxname){
				this.txtboxname.Show();
			}
		}

		yield return 0;
	}
}
