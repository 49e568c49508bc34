/***
 * 
 * Store:ShopInfo
 * 
 * */

using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Parses a shop item description into bound fields and publishes them for the shop info window.
/// </summary>
public class ShopInfoStore : UFStore<ShopInfoStore>
{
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

	[Binding]
	List<ItemInfoModel> childItemInfos;

	public override IEnumerator Execute(UFAction action)
	{
		switch(action.Type)
		{
		case "Action_HandleViewInside_UI_shopinfo01":
			{
				// Without a ShopItem prop, no change is emitted.
				if(!action.Props.ContainsKey("ShopItem"))
				{
					break;
				}
				AndroidJavaManager.ShowFeatureView();
				string itemInfo = action.Props["ShopItem"] as string;
				// The string holds six comma-separated values in the order bucks, weapons, part1
				// rank, part1 count, part2 rank, part2 count. For example, "500,2,1,3,2,1" gives 3
				// rank-1 parts and 1 rank-2 part.
				List<string> info = StringHelper.GetSplitList(itemInfo,",");
				bucks = info[0];
				weapons = int.Parse(info[1]);
				part1rank = int.Parse(info[2]);
				part1count = int.Parse(info[3]);
				part2rank = int.Parse(info[4]);
				part2count = int.Parse(info[5]);

				yield return EmitChange();
			}
			break;
		}
		yield return 0;
	}

	public override System.Collections.Generic.Dictionary<string, object> GetInitState()
	{
		return new Dictionary<string, object>();
	}
}
