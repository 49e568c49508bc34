/*
 * Builds the mission result screen's state when the result view opens: it pauses the game, scores
 * the three mission tasks into stars, and on a win saves progress into GameContextModel before
 * working out the bucks and XP reward. Saved progress covers the next-mission unlock, best stars
 * per mission, finished tasks, crate counts and the first-clear list. Data flows from
 * GameContextModel, AIContext and the static tables into the [Binding] fields, and a single
 * EmitChange at the end publishes them. Tutorial runs skip the unlock and the star and task saves.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


/// <summary>
/// 结算界面
/// </summary>
public class BalanceStore : UFStore<BalanceStore>
{
	/// <summary>
	/// True for a won mission, copied from GameContextModel.og_result.
	/// </summary>
	[Binding]
	private bool result;

	[Binding]
	private MissionInfoModel currentMission;

	/// <summary>
	/// The mission after the current one, or the current one itself when it is last in the table;
	/// set only on a win.
	/// </summary>
	[Binding]
	private MissionInfoModel nextMission;

	/// <summary>
	/// Reward shown on screen: full on a first win, half on a repeat win, a fifth on a loss.
	/// </summary>
	[Binding]
	private int bucks;

	[Binding]
	private int exp;

	[Binding]
	private bool isPackageFull;

	[Binding]
	private bool isFlash;

	[Binding]
	private TaskInfoModel task1;

	[Binding]
	private TaskInfoModel task2;

	[Binding]
	private TaskInfoModel task3;

	/// <summary>
	/// Progress for each task, raised to the task's target num once its condition passes.
	/// </summary>
	[Binding]
	private int taskNum1;

	[Binding]
	private int taskNum2;

	[Binding]
	private int taskNum3;

	/// <summary>
	/// Number of crates dropped in this run, read before the drop list is cleared.
	/// </summary>
	[Binding]
	private int boxCount;

	public override Dictionary<string, object> GetInitState()
	{
		return BindingUtils.CreateBindingDict(this);
	}

	public override IEnumerator Execute(UFAction action)
	{
		switch (action.Type)
		{
		case "Action_HandleViewInside_UI_failandsuccess01":
			AndroidJavaManager.GetServerTime();

            // A timeScale of 0 freezes time-scaled gameplay while the result screen is up.
            Time.timeScale = 0;
			result = GameContextModel.Instance.og_result;
            // isFlash defaults to true. Windows that return here pass false, which skips the
            // win/lose sound and the full-screen ad below.
            if (action.Props.ContainsKey("isFlash"))
            {
                isFlash = ((bool)action.Props["isFlash"]);
            }
            else
            {
                isFlash = true;
            }
			// The ad shows only on even play counts, e.g. counts 2 and 4 but not 3.
			if (isFlash && GameContextModel.PlayCount % 2 == 0) {
				AndroidJavaManager.ShowFullScreenSmall();
			}

			// Each of these four checks sets an only-weapon flag when exactly that weapon was used
			// among the seven tracked ones. Gatling, ray and lighter get no flag here.
			if (GameContextModel.Instance.og_handgun_used && !GameContextModel.Instance.og_shotgun_used && !GameContextModel.Instance.og_assualt_used && !GameContextModel.Instance.og_sniper_used && !GameContextModel.Instance.og_ray_used && !GameContextModel.Instance.og_gatling_used && !GameContextModel.Instance.og_lighter_used) {
				GameContextModel.Instance.og_only_handgun = 1;
			}
			if (!GameContextModel.Instance.og_handgun_used && GameContextModel.Instance.og_shotgun_used && !GameContextModel.Instance.og_assualt_used && !GameContextModel.Instance.og_sniper_used && !GameContextModel.Instance.og_ray_used && !GameContextModel.Instance.og_gatling_used && !GameContextModel.Instance.og_lighter_used) {
				GameContextModel.Instance.og_only_shotgun = 1;
			}
			if (!GameContextModel.Instance.og_handgun_used && !GameContextModel.Instance.og_shotgun_used && GameContextModel.Instance.og_assualt_used && !GameContextModel.Instance.og_sniper_used && !GameContextModel.Instance.og_ray_used && !GameContextModel.Instance.og_gatling_used && !GameContextModel.Instance.og_lighter_used) {
				GameContextModel.Instance.og_only_assualt = 1;
			}
			if (!GameContextModel.Instance.og_handgun_used && !GameContextModel.Instance.og_shotgun_used && !GameContextModel.Instance.og_assualt_used && GameContextModel.Instance.og_sniper_used && !GameContextModel.Instance.og_ray_used && !GameContextModel.Instance.og_gatling_used && !GameContextModel.Instance.og_lighter_used) {
				GameContextModel.Instance.og_only_sniper = 1;
			}

			// First throws if no mission in the table has the current ID.
			currentMission = StaticDataManager.Instance.MissionInfo.Data
				.Where(e => e.ID == GameContextModel.Instance.current_mission_ID)
				.First();

			// 处理任务
			int starsCountNew = 0;
			List<string> missionFinishList = new List<string> ();

			task1 = AIContext.Instance.Task1;
			task2 = AIContext.Instance.Task2;
			task3 = AIContext.Instance.Task3;

			// Progress is read from the GameContextModel field named by the task's var and
			// converted to int.
			taskNum1 = Convert.ToInt32(GameContextModel.Instance.GetFieldValueByName<object>(task1.var));
			taskNum2 = Convert.ToInt32(GameContextModel.Instance.GetFieldValueByName<object>(task2.var));
			taskNum3 = Convert.ToInt32(GameContextModel.Instance.GetFieldValueByName<object>(task3.var));

			// A task whose condition evaluates true counts as done: its number jumps to the
			// target, it adds one star, and its key taskID@missionID is queued for saving, so 0 to
			// 3 stars can be earned.
			if (AIContext.Instance.compile(task1.condition))
			{
				taskNum1 = task1.num;
				starsCountNew++;
				missionFinishList.Add(task1.ID+ "@" +currentMission.ID);
			}

			if (AIContext.Instance.compile(task2.condition))
			{
				taskNum2 = task2.num;
				starsCountNew++;
                missionFinishList.Add(task2.ID+ "@" +currentMission.ID);
            }

			if (AIContext.Instance.compile(task3.condition))
			{
				taskNum3 = task3.num;
				starsCountNew++;
                missionFinishList.Add(task3.ID+ "@" +currentMission.ID);
            }

			if (isFlash)
			{
				// 播声音
				if (result)
				{
					SoundManager.Instance.PlayOneShot(SoundManager.Instance.fx_win);
				}
				else
				{
					SoundManager.Instance.PlayOneShot(SoundManager.Instance.fx_lose);
				}
			}

			if (result)
			{
				//自动解锁下一关
				var indexTmp = StaticDataManager.Instance.MissionInfo.Data.IndexOf(currentMission);
				// Only clearing the newest unlocked mission outside the tutorial moves the unlock
				// marker forward; on the last mission it stays on that mission.
				if(GameContextModel.Instance.current_mission_ID == GameContextModel.Instance.mission_new_mission && !AIContext.Instance.IsTut){
					if(indexTmp == StaticDataManager.Instance.MissionInfo.Data.Count - 1){
						GameContextModel.Instance.mission_new_mission = StaticDataManager.Instance.MissionInfo.Data[indexTmp].ID;
					}else if(indexTmp < StaticDataManager.Instance.MissionInfo.Data.Count){
						GameContextModel.Instance.mission_new_mission = StaticDataManager.Instance.MissionInfo.Data[indexTmp + 1].ID;
					}
				}

				// mission_stars is a comma list of best stars by mission position. From "3,2",
				// clearing index 2 with 1 star appends to give "3,2,1", and replaying index 1 with
				// 3 stars then gives "3,3,1". A lower score leaves its entry alone.
				List<int> missionStars = StringHelper.GetSplitList(GameContextModel.Instance.mission_stars, ",").Select(e => int.Parse(e)).ToList();
				List<string> missionsFinish = StringHelper.GetSplitList(GameContextModel.Instance.mission_finish_tasks, ",");

				if (indexTmp >= missionStars.Count)
				{
					missionStars.Add(starsCountNew);
				}
				else if (missionStars[indexTmp] < starsCountNew)
				{
					missionStars[indexTmp] = starsCountNew;
				}

				// Task keys are merged without duplicates, so finishing a task again leaves the
				// saved list unchanged.
				missionFinishList.ForEach (e => {
					if(!missionsFinish.Contains(e)){
						missionsFinish.Add(e);
					}
				});
				// Tutorial runs compute stars but never save them or the task list.
				// mission_stars_count and st_star_count both get the total, 7 for "3,3,1".
				if(!AIContext.Instance.IsTut)
				{
					GameContextModel.Instance.mission_finish_tasks = missionsFinish.JoinList(",");
                    GameContextModel.Instance.mission_stars = missionStars.JoinList(",");
                    GameContextModel.Instance.mission_stars_count = missionStars.Sum();
                    GameContextModel.Instance.st_star_count = missionStars.Sum();
                }

				// Next mission for the screen, using the same last-mission rule as the unlock.
				int indexTmp2 = StaticDataManager.Instance.MissionInfo.Data.IndexOf(currentMission);
				if(indexTmp2 == StaticDataManager.Instance.MissionInfo.Data.Count - 1){
					nextMission = StaticDataManager.Instance.MissionInfo.Data[indexTmp2];
				}else if(indexTmp2 < StaticDataManager.Instance.MissionInfo.Data.Count){
					nextMission = StaticDataManager.Instance.MissionInfo.Data[indexTmp2 + 1];
				}

				var own_list = StringHelper.GetSplitList(GameContextModel.Instance.list_own_guns, ",");
				var crates_list = StringHelper.GetSplitList(GameContextModel.Instance.og_box_list, ",");
				// Crate counts are stored as a comma list in the same order as the crate items in
				// ItemInfo. Each dropped crate ID increments the count at its position, e.g. two
				// drops of the second crate turn "1,0" into "1,2".
				var crateIds = StaticDataManager.Instance.ItemInfo.Data.Where (e => e.type == "crate").Select (e => e.ID).ToList ();
				var cratesCount = StringHelper.GetSplitList(GameContextModel.Instance.crates_storage_count, ",").Select(e => int.Parse(e)).ToList(); // 壳子数量

				for (int i = 0; i < crates_list.Count; i++) {
					int index = crateIds.IndexOf (crates_list [i]);
					cratesCount [index]++;
				}
				GameContextModel.Instance.crates_storage_count = StringHelper.JoinList(cratesCount, ",");
				// The total is also written to PlayerPrefs and saved at once; the log reads it
				// back with -1 as the missing default.
				PlayerPrefs.SetInt ("crate_storage_all_count", cratesCount.Sum());
				Debug.Log ("######crate_storage_all_count:" + PlayerPrefs.GetInt ("crate_storage_all_count", -1));
				PlayerPrefs.Save ();

                // Clearing the drop list means a later pass through this action adds no crates and
                // shows a box count of 0.
                GameContextModel.Instance.og_box_list = string.Empty;

				// 更新掉落壳的UI显示
				boxCount = crates_list.Count;

                // Sets the flag when the hero ends a Boss mission with at least 75% of full HP.
                if (currentMission.type == "Boss"
                    && AIContext.Instance.Hero.GetCachedComponentInChildren<BattleAgent>().BaseData.Hp >= AIContext.Instance.Hero.GetCachedComponentInChildren<BattleAgent>().BaseData.HpLimit * 0.75f)
                {
                    // With an HpLimit of 200, an Hp of 150 or more sets the flag.
                    GameContextModel.Instance.st_75hp_killboss = 1;
                }
                // Called after this run's star totals and flags are stored.
                GameContextModel.Instance.CheckAchievement();

				// 通关第四关
				if(AIContext.Instance.MissionID == "MissionInfo_03")
				{
					GameContextModel.IsFinishMission4 = true;
				}
            }

			if (result)
			{
				bucks = AIContext.Instance.CurrentBucks;
				exp = AIContext.Instance.CurrentXp;

				// A mission already in the completed list pays half bucks, e.g. 100 becomes 50,
				// while XP stays full.
				if (GameContextModel.Instance.list_mission_completed.Contains (currentMission.ID)) {
					bucks = (int)(AIContext.Instance.CurrentBucks * 0.5f);
				} else {
					// The first clear puts the mission on the list, after the check above.
					var completed = StringHelper.GetSplitList (GameContextModel.Instance.list_mission_completed, ",");
					completed.Add (currentMission.ID);
					GameContextModel.Instance.list_mission_completed = completed.JoinList (",");
				}

				// The reported bucks are the figure after any halving.
				FlurryLogger.Instance.Bucks_Out(FlurryType.Mission_Completed.ToString(), bucks);
				if (!AIContext.Instance.IsTut) {
					FlurryLogger.Instance.Level_Complete_First (AIContext.Instance.MissionID, GameContextModel.Instance.GetSetupDayCount ());
				}
			}
			else
			{
				// A loss pays a fifth of both, truncated toward zero: 100 bucks and 33 XP give 20
				// and 6.
				bucks = (int)(AIContext.Instance.CurrentBucks * 0.2f);
				exp = (int)(AIContext.Instance.CurrentXp * 0.2f);

				FlurryLogger.Instance.Bucks_Out(FlurryType.Mission_Failed.ToString(), bucks);
				FlurryLogger.Instance.Level_Failed (currentMission.ID, GameContextModel.Instance.GetSetupDayCount ());
			}

			// One EmitChange publishes all bound fields to listeners after every step above.
			yield return EmitChange();
			break;
		}
	}
}
