/*
 * Opens a reward crate. genBoxState rolls the crate's reward rows into bucks, golds and weapon
 * tuples, and the HandleViewInside case credits them to GameContextModel. Action_BoxNextThing then
 * steps the view through the rewards one at a time. randomBox recurses through package rows and
 * fills five bucket lists, which genBoxState joins into boxState in a fixed order. Owned guns are
 * kept in four comma-separated strings on GameContextModel that are split, edited in parallel and
 * joined back. Action_CheckBoxStorage separately lowers the stored count of one crate kind.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;


public class BoxStore : UFStore<BoxStore>
{
	[Binding]bool showBox;
	[Binding]bool showFly;
	[Binding]int thingNum;
	[Binding]ItemInfoModel item;
	[Binding]int index;
	/// <summary>
	/// Each tuple is (kind, item, amount, extra). Kind 1 is bucks, 2 is golds and 3 is a weapon.
	/// Extra is InfoModelHelper.GetWeaponCount for weapons and 0 for the others.
	/// </summary>
	[Binding]List<Tuple<int,ItemInfoModel,int,int>> boxState = new List<Tuple<int, ItemInfoModel, int, int>>();

	/// <summary>
	/// Per-kind buckets filled by randomBox. weapons1 to weapons3 hold weapons of rank 1, 2 and 3,
	/// so boxState ends up grouped by kind and then by rank.
	/// </summary>
	List<Tuple<int,ItemInfoModel,int,int>> bucks = new List<Tuple<int, ItemInfoModel, int,int>>();
	List<Tuple<int,ItemInfoModel,int,int>> golds = new List<Tuple<int, ItemInfoModel, int,int>>();
	List<Tuple<int,ItemInfoModel,int,int>> weapons1 = new List<Tuple<int, ItemInfoModel, int,int>>();
	List<Tuple<int,ItemInfoModel,int,int>> weapons2 = new List<Tuple<int, ItemInfoModel, int,int>>();
	List<Tuple<int,ItemInfoModel,int,int>> weapons3 = new List<Tuple<int, ItemInfoModel, int,int>>();

	/// <summary>
	/// The reward rows are those whose key equals the crate's ID. The buckets are cleared first
	/// because randomBox only appends to them, and each recursion into a package adds to the same
	/// buckets.
	/// </summary>
	void genBoxState(ItemInfoModel iim)
	{
		var informations = StaticDataManager.Instance.RewardInfo.Data.Where(e => e.key == iim.ID).ToList();

		boxState.Clear ();

		bucks.Clear();
		golds.Clear();
		weapons1.Clear();
		weapons2.Clear();
		weapons3.Clear();

		randomBox (informations);
		boxState.Clear ();
		// This order is the order in which rewards are shown and credited: bucks, golds, then
		// weapons of rank 1 to 3.
		boxState.AddRange (bucks);
		boxState.AddRange (golds);
		boxState.AddRange (weapons1);
		boxState.AddRange (weapons2);
		boxState.AddRange (weapons3);
	}

	/// <summary>
	/// The first row's sample sets the draw count and the mode. Sample 3 draws three rows with
	/// replacement, and sample -3 draws three distinct rows. An empty list makes First() throw.
	/// </summary>
	void randomBox(List<RewardInfoModel> rewards)
	{
		thingNum = Mathf.Abs (rewards.First ().sample);
		var isBack = rewards.First ().sample > 0;

		int kind = 0;

		var newrewards = isBack ? BackRandom (rewards, thingNum) : NotBackRandom (rewards, thingNum);

		for(int i=0;i<newrewards.Count;i++)
		{
			var info = newrewards [i];
			if (info.type == "package") {
				kind = 0;
				// A package row draws again from the rows keyed by its value, so nested packages
				// add their rewards into the same buckets.
				randomBox (StaticDataManager.Instance.RewardInfo.Data.Where(e => e.key == info.value).ToList());
			}
			else if(info.type == "bucks")
			{
				kind = 1;
				var item = StaticDataManager.Instance.ItemInfo.Data.Where(e => e.ID == info.ItemInfo_ID).First();
				// Range's int overload excludes its upper bound, hence max+1. For example, min 2
				// and max 5 yields 2 through 5.
				var num = UnityEngine.Random.Range(info.min,info.max+1);

				bucks.Add(new Tuple<int,ItemInfoModel,int,int>(kind,item,num,0));

                // Bucks given out are logged under the screen shown before this one. Any other
                // previous screen logs nothing.
                if (UIRouter.Instance.GetPrevShow() == "UI_shop01")
                {
                    FlurryLogger.Instance.Bucks_Out(FlurryType.Shop_Open_Box.ToString(), num);
                }
                else if (UIRouter.Instance.GetPrevShow() == "UI_limitedtimeoffer01")
                {
                    FlurryLogger.Instance.Bucks_Out(FlurryType.Limited_Open_Box.ToString(), num);
                }
                else if (UIRouter.Instance.GetPrevShow() == "UI_daliy01")
                {
                    FlurryLogger.Instance.Bucks_Out(FlurryType.Daily.ToString(), num);
                }
                else if (UIRouter.Instance.GetPrevShow() == "UI_mission01")
                {
                    FlurryLogger.Instance.Bucks_Out(FlurryType.Mission_Open_Box.ToString(), num);
                } 
				
            }
			else if(info.type == "golds")
			{
				kind = 2;
				var item = StaticDataManager.Instance.ItemInfo.Data.Where(e => e.ID == info.ItemInfo_ID).First();
				var num = UnityEngine.Random.Range(info.min,info.max+1);
				golds.Add(new Tuple<int,ItemInfoModel,int,int>(kind,item,num,0));

                if (UIRouter.Instance.GetPrevShow() == "UI_shop01")
                {
                    FlurryLogger.Instance.Golds_Out(FlurryType.Shop_Open_Box.ToString(), num);
                }
                else if (UIRouter.Instance.GetPrevShow() == "UI_limitedtimeoffer01")
                {
                    FlurryLogger.Instance.Golds_Out(FlurryType.Limited_Open_Box.ToString(), num);
                }
                else if (UIRouter.Instance.GetPrevShow() == "UI_daliy01")
                {
                    FlurryLogger.Instance.Golds_Out(FlurryType.Daily.ToString(), num);
                }
                else if (UIRouter.Instance.GetPrevShow() == "UI_mission01")
                {
                    FlurryLogger.Instance.Golds_Out(FlurryType.Mission_Open_Box.ToString(), num);
                } 
				
            }
			else if(info.type == "weapon")
			{
				kind = 3;

				Debug.Log("%%%"+info.ItemInfo_ID);
				var item = StaticDataManager.Instance.ItemInfo.Data.Where(e => e.ID == info.ItemInfo_ID).First();

				var num = UnityEngine.Random.Range(info.min,info.max+1);

				// A weapon whose rank is not 1, 2 or 3 is drawn but added to no bucket, so it is
				// neither shown nor credited.
				if (item.rank == 1) {
					weapons1.Add(new Tuple<int,ItemInfoModel,int,int>(kind,item,num,InfoModelHelper.GetWeaponCount(item)));
				} else if (item.rank == 2) {
					weapons2.Add(new Tuple<int,ItemInfoModel,int,int>(kind,item,num,InfoModelHelper.GetWeaponCount(item)));
				} else if (item.rank == 3) {
					weapons3.Add(new Tuple<int,ItemInfoModel,int,int>(kind,item,num,InfoModelHelper.GetWeaponCount(item)));
				}
			}
		}
	}

	public BoxStore():base()
	{

	}
	/// <summary>
	/// Rewards are granted in the HandleViewInside case. If the ShopItem prop is missing, that case
	/// skips straight to the final yield and emits no change.
	/// </summary>
	public override IEnumerator Execute (UFAction action)
	{
		switch (action.Type) {
		case "Action_HandleViewInside_UI_box01":
			if(!action.Props.ContainsKey("ShopItem"))break;
			AndroidJavaManager.CloseFeatureView();
			SoundManager.Instance.PlayOneShot(SoundManager.Instance.fx_openbox);
			item = action.Props["ShopItem"] as ItemInfoModel;

			FlurryLogger.Instance.Chest_Consume(item.ID);

			genBoxState(item);

			showFly = true;
			showBox = true;
			this.index = 0;
			// Counts the rewards actually kept. This replaces the value that randomBox left from
			// its last, possibly nested, call.
			thingNum = boxState.Count;


			// guns, gunLevels and gunCounts are parallel lists indexed by gun position. newGuns
			// stores positions in guns as strings. All four lists must stay aligned while they are
			// edited here and written back below.
			var guns = StringHelper.GetSplitList(GameContextModel.Instance.list_own_guns, ",");
			var gunLevels = StringHelper.GetSplitList(GameContextModel.Instance.list_own_guns_level, ",");
			var newGuns = StringHelper.GetSplitList(GameContextModel.Instance.list_new_guns,",");

			var gunCounts = StringHelper.GetSplitList(GameContextModel.Instance.list_own_guns_count,",");


			for (int j = 0; j < boxState.Count; j++) {
				var bs = boxState[j];
				if(bs.Item1 == 3)
				{
					if(guns.Contains(bs.Item2.ID))
					{
						// An existing gun only adds to its count at its index in guns, which
						// already holds a gun added earlier in this loop. Its level is left unchanged.
						var count = int.Parse(gunCounts[guns.IndexOf(bs.Item2.ID)]);
						gunCounts[guns.IndexOf(bs.Item2.ID)] = (count + bs.Item3).ToString();
					}
					else
					{
						guns.Add(bs.Item2.ID);
						gunLevels.Add(bs.Item2.level.ToString());
						gunCounts.Add(bs.Item3.ToString());
						// Records the new gun's position. If guns held two entries before the add,
						// "2" is stored.
						newGuns.Add((guns.Count-1).ToString());
					}
				}
				else if(bs.Item1 == 1)
				{
					GameContextModel.Instance.AddBucksWithoutSkillEffect(bs.Item3);
				}
				else if(bs.Item1 == 2)
				{
					GameContextModel.Instance.AddGolds(bs.Item3);
				}
			}


			GameContextModel.Instance.list_own_guns = StringHelper.JoinList(guns,",");
			GameContextModel.Instance.list_own_guns_level = StringHelper.JoinList(gunLevels,",");
			GameContextModel.Instance.list_new_guns = StringHelper.JoinList (newGuns, ",");
			GameContextModel.Instance.list_own_guns_count = StringHelper.JoinList (gunCounts, ",");
			// The owned-weapon stat follows the length of the merged list, so a repeat drop of the
			// same gun does not raise it.
			GameContextModel.Instance.st_weapon_owned = guns.Count;
			GameContextModel.Instance.st_box_opened++;

			GameContextModel.Instance.CheckAchievement();

			yield return EmitChange();
			break;
		case "Action_KeepWeapon":
			break;
		// The crate's position among all crate rows in ItemInfo is used as its index into
		// crates_storage_count. Both must therefore list the crates in the same order.
		case "Action_CheckBoxStorage":
			if(!action.Props.ContainsKey("ShopItem"))break;
			item = action.Props["ShopItem"] as ItemInfoModel;
			var storages = StringHelper.GetSplitList(GameContextModel.Instance.crates_storage_count,",");
			var index = StaticDataManager.Instance.ItemInfo.Data.Where(e => e.type == "crate").ToList().IndexOf(item);
			var count1 = int.Parse(storages[index]);
			// The count never goes below zero; an entry that is already zero is written back
			// unchanged.
			if(count1 > 0)
			{
				count1 = count1 - 1;
			}
			storages[index] = count1.ToString();
			GameContextModel.Instance.crates_storage_count = StringHelper.JoinList(storages,",");
				// Saves the sum of all crate counts, so "2,0,1" saves 3.
				PlayerPrefs.SetInt("crate_storage_all_count", storages.Select(e => int.Parse(e)).Sum());
				PlayerPrefs.Save();
			break;
		// Each call moves to the next reward. A change is emitted only while index still points
		// inside boxState. With 3 rewards, the second call shows the last reward and the third
		// call emits nothing.
		case "Action_BoxNextThing":
			showFly = true;
			showBox = false;
			this.index = this.index + 1;
			thingNum = thingNum - 1;

			if(this.index < boxState.Count)
			yield return EmitChange();
			break;
		}

		yield return 0;
	}

	/// <summary>
	/// Weighted draw without replacement. Each round rebuilds the candidates from the rows not yet
	/// picked and spins over their summed weight. With weights 1 and 3, a ran of 2.5 skips the
	/// first row (2.5 is not below 1), drops to 1.5 and picks the second. Once every row has been
	/// picked, total is 0 and nothing more is added, so the result can be shorter than num.
	/// </summary>
	public List<RewardInfoModel> NotBackRandom(List<RewardInfoModel> RewardInfos, int num) {
		List<RewardInfoModel> results = new List<RewardInfoModel>();

		for ( int k = 0 ; k < num ; k++) {
			var cs = RewardInfos.Where (e => !results.Contains (e)).ToList ();
			var total = cs.Select (e => e.weight).Sum ();
			float ran = UnityEngine.Random.Range (0f, total);
			for (int i = 0; i < cs.Count; i++) {
				if(ran < cs[i].weight)
					{
						results.Add(cs[i]);
						break;
					}
				ran -= cs [i].weight;
			}
		}
		return results;
	}

	/// <summary>
	/// Weighted draw with replacement. total is summed once, and the same row can be picked in
	/// several rounds, so the result may repeat rows.
	/// </summary>
	public List<RewardInfoModel> BackRandom(List<RewardInfoModel> RewardInfos, int num) {
		List<RewardInfoModel> results = new List<RewardInfoModel>();
		var cs = RewardInfos;
		var total = cs.Select (e => e.weight).Sum ();

		for ( int k = 0 ; k < num ; k++) {
			float ran = UnityEngine.Random.Range (0f, total);
			for (int i = 0; i < cs.Count; i++) {
				if(ran < cs[i].weight)
				{
					results.Add(cs[i]);
					break;
				}
				ran -= cs [i].weight;
			}
		}

		return results;
	}

	public override Dictionary<string, object> GetInitState ()
	{
		return new Dictionary<string, object>() {
			
		};
	}
}
