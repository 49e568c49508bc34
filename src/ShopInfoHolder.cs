/***
 * 
 * Holder:ShopInfo
 * 
 * */

using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Shows a shop item's details from ShopInfoStore. Each store change binds the fields and writes
/// them into the labels, hiding the first part slot when it holds nothing.
/// </summary>
public class ShopInfoHolder : UFUIHolder<ShopInfoHolder>
{
	// Holds
	private GameObject root;
	private GameObject back;
	private GameObject txtbuckscount;
	private GameObject txtweaponcount;
	private GameObject txtpart1name;
	private GameObject part1bg;
	private GameObject txtpart1count;
	private GameObject txtpart2name;
	private GameObject part2bg;
	private GameObject txtpart2count;
	private GameObject part1;
	private GameObject part2;
	// Binding
	[Binding]
	string bucks;
	[Binding]
	int weapons;
	[Binding]
	int part1rank;
	[Binding]
	int part2rank;
	[Binding]
	int part1count;
	[Binding]
	int part2count;

	/// <summary>
	/// Rank names indexed by rank minus one, so ranks run from 1 to 3; rank 2 reads RARE.
	/// </summary>
	static string[] rank2str = new string[]{"COMMON","RARE","EPIC"};

	public override void Init()
	{
		root = GameObject.Find("UIRoot").FindChild("UI_shopinfo01");
		back = GetRoot().FindChild("close_button");
		txtbuckscount = GetRoot().FindChild("txtbuckscount");
		txtweaponcount = GetRoot().FindChild("txtweaponcount");
		txtpart1name = GetRoot().FindChild("txtpart1name");
		part1bg = GetRoot().FindChild("part1bg");
		txtpart1count = GetRoot().FindChild("txtpart1count");
		txtpart2name = GetRoot().FindChild("txtpart2name");
		part2bg = GetRoot().FindChild("part2bg");
		txtpart2count = GetRoot().FindChild("txtpart2count");
		part1 = GetRoot().FindChild("part1");
		part2 = GetRoot().FindChild("part2");

		// The close button steps back through window history.
		UIEventListener.Get(back).onClick = (go) => {
			new UFAction("Action_HistroyBack").Dispatch();
		};

		// Each change emitted by ShopInfoStore reruns OnUpdate.
		UFStore<ShopInfoStore>.Instance.AddChangeListener(OnUpdate);
	}

	IEnumerator OnUpdate(Dictionary<string,object> state)
	{
		BindingUtils.Bind(state,this);
		txtbuckscount.UILabel().text = bucks;
		txtweaponcount.UILabel().text = weapons.ToString();
		// A part1count of 0 hides the first slot and fills only the second. Otherwise both slots
		// get a name, "X" plus the count, and the rank colour.
		if(part1count == 0)
		{
			part1.Hide();
			txtpart2name.UILabel().text = rank2str[part2rank-1];
			txtpart2count.UILabel().text = "X"+part2count;
			part2bg.UISprite().color = ColorHelper.GetWeaponColorByRank(part2rank);
		}
		else
		{
			part1.Show();
			txtpart1name.UILabel().text = rank2str[part1rank-1];
			txtpart1count.UILabel().text = "X"+part1count;
			part1bg.UISprite().color = ColorHelper.GetWeaponColorByRank(part1rank);
			txtpart2name.UILabel().text = rank2str[part2rank-1];
			txtpart2count.UILabel().text = "X"+part2count;
			part2bg.UISprite().color = ColorHelper.GetWeaponColorByRank(part2rank);
		}

		// Nothing animates here, so the coroutine ends after one yield.
		yield return 0;
	}

	public override GameObject GetRoot() {
		return root;
	}
}
