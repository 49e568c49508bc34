/*
 * Binds one achievement row of an NGUI list to an AchievementModel. The constructor looks up the
 * row's child widgets by name once and wires the claim button. Render then picks one of three
 * looks (completed label, claim button, or progress bar), lights the stars, fills the texts and
 * reward icon, and stores the model on the claim button's UIProperty. The click handler reads both
 * that UIProperty and the ach field, so Render must run before the button can be clicked. Render
 * is a coroutine that does all of its work before its single yield.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;

public class AchievementItem {
	GameObject root;
	GameObject claim;
	GameObject icon;
	GameObject txtrewardcount;
	GameObject txtname;
	GameObject txtdescription;
	GameObject rewardicon;
	GameObject star01;
	GameObject star02;
	GameObject star03;
	GameObject star04;
	GameObject star05;
	GameObject statusbar;
	GameObject txtstatuscount;
	GameObject txtcomplete;
	GameObject statusbarbg;
	/// <summary>
	/// Stars visible for the current group size, in left-to-right order. It is rebuilt on each
	/// Render so the fill loop indexes only visible stars.
	/// </summary>
	List<GameObject> currentStars = new List<GameObject>();
	/// <summary>
	/// Set by Render and read by the click handler to look up the reward icon.
	/// </summary>
	AchievementModel ach;
	
	public AchievementItem(GameObject root){
		this.root = root;
		this.claim = GetRoot().FindChild("claim");
		this.txtrewardcount = GetRoot().FindChild("txtrewardcount");
		this.icon = GetRoot().FindChild("icon");
		this.txtname = GetRoot().FindChild("txtname");
		this.txtdescription = GetRoot().FindChild("txtdescription");
		this.rewardicon = GetRoot().FindChild("rewardicon");
		this.star01 = GetRoot().FindChild("star01");
		this.star02 = GetRoot().FindChild("star02");
		this.star03 = GetRoot().FindChild("star03");
		this.star04 = GetRoot().FindChild("star04");
		this.star05 = GetRoot().FindChild("star05");
		this.statusbar = GetRoot().FindChild("statusbar");
		this.txtstatuscount = GetRoot().FindChild("txtstatuscount");
		this.txtcomplete = GetRoot().FindChild("txtcomplete");
		this.statusbarbg = GetRoot().FindChild("statusbarbg");

		// First() throws if no ItemInfo entry matches reward_id, and in that case the icon
		// animation never plays.
		UIEventListener.Get(this.claim).onClick = (go) => {
			new UFAction("Action_ClaimAchievement").AddProp("Achievement",go.GetCachedComponent<UIProperty>().obj).PriorityHigh().Dispatch();
			MoneyIconBoxManager.Play(go,StaticDataManager.Instance.ItemInfo.Data.Where(e => e.ID == this.ach.reward_id).First().icon,this.ach.reward_count);
		};
	}
	public GameObject GetRoot(){
		return this.root;
	}
	/// <summary>
	/// groupstate is used this way: Item1 is compared with each star's position to fill it, Item2
	/// picks how many stars show (1, 3 or 5), and Item3 is the progress count measured against
	/// gc_value.
	/// </summary>
	public IEnumerator Render(AchievementModel ach, Tuple<int,int,int> groupstate, bool completed){
		this.ach = ach;
		
		if(completed){
			this.txtcomplete.Show();
			this.statusbarbg.Hide();
			this.claim.Hide();
		}else if(groupstate.Item3 >= ach.gc_value && !completed){
			this.statusbarbg.Hide();
			this.claim.Show();
			this.txtcomplete.Hide();
		}else{
			this.statusbarbg.Show();
			this.claim.Hide();
			this.txtcomplete.Hide();
		}
		
		this.currentStars.Clear();
		// Any Item2 other than 1, 3 or 5 leaves the star visibility from the previous Render and
		// an empty list, so no star sprites change.
		if(groupstate.Item2 == 1){
			this.star01.Hide();
			this.star02.Hide();
			this.star03.Show();
			this.star04.Hide();
			this.star05.Hide();
			this.currentStars.Add(this.star03);
		}else if(groupstate.Item2 == 3){
			this.star01.Hide();
			this.star02.Show();
			this.star03.Show();
			this.star04.Show();
			this.star05.Hide();
			this.currentStars.Add(this.star02);
			this.currentStars.Add(this.star03);
			this.currentStars.Add(this.star04);
		}else if(groupstate.Item2 == 5){
			this.star01.Show();
			this.star02.Show();
			this.star03.Show();
			this.star04.Show();
			this.star05.Show();
			this.currentStars.Add(this.star01);
			this.currentStars.Add(this.star02);
			this.currentStars.Add(this.star03);
			this.currentStars.Add(this.star04);
			this.currentStars.Add(this.star05);
		}
		// Example: Item2=3 and Item1=2 give star02 and star03 the "star03" sprite and star04 the
		// "star04" sprite.
		for(int i = 1;i <= this.currentStars.Count;i++){
			if(i <= groupstate.Item1){
				this.currentStars[i-1].UISprite().spriteName = "star03";
			}else{
				this.currentStars[i-1].UISprite().spriteName = "star04";
			}
		}
		this.txtrewardcount.UILabel().text = "+"+ach.reward_count;
		this.txtname.UILabel().text = ach.name;
		this.txtdescription.UILabel().text = ach.description;
		this.rewardicon.UISprite().spriteName = StaticDataManager.Instance.ItemInfo.Data.Where(e => e.ID == this.ach.reward_id).First().icon;

		// Example: Item3=3 and gc_value=10 give a fill of 0.3 and the label "3/10".
		this.statusbar.UISprite().fillAmount = (float)groupstate.Item3/(float)ach.gc_value;
		this.txtstatuscount.UILabel().text = groupstate.Item3 + "/" + ach.gc_value;
		// The UIProperty is added only once and is reused on later renders of this row.
		if(!this.claim.GetComponent<UIProperty>()){
			this.claim.AddComponent<UIProperty>();
		}
		this.claim.GetCachedComponent<UIProperty>().obj = ach;
		this.icon.UISprite().spriteName = ach.group_id;
		
		yield return 0;
	}
}
