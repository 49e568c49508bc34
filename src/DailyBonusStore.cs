/*
 * Tracks the daily login streak and the seven daily rewards. The state lives in GameContextModel
 * as daily_days (a comma-joined list of seven day states), daily_continuous and
 * daily_prev_check_time. check() advances or restarts the streak against the time from GetNow.
 * Execute fills the window's lists, marks a day as received and credits currency rewards, emitting
 * each change for DailyBonusHolder.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LormeRen;

public class DailyBonusStore : UFStore<DailyBonusStore>
{
    [Binding]
    private List<DailyRewardInfoModel> dailyRewardInfos;
    [Binding]
    private List<ItemInfoModel> itemInfos;
    [Binding]
    private List<int> dailyState;
    [Binding]
    private bool showBox;
    


	public DailyBonusStore()
	{
	}

    /// <summary>
    /// When daily_test_now is set, it replaces the device clock and must be a string that
    /// DateTime.Parse accepts.
    /// </summary>
    public static System.DateTime GetNow()
    {
        if (string.IsNullOrEmpty(GameContextModel.Instance.daily_test_now))
        {
            return System.DateTime.Now;
        }
        else
        {
            return System.DateTime.Parse(GameContextModel.Instance.daily_test_now);
        }
    }
    
    public static System.DateTime GetToday()
    {
        var now = GetNow();
        // Midnight of the current day; it is stored as the last check time, so day gaps are
        // measured from a day boundary.
        return new System.DateTime(now.Year, now.Month, now.Day, 0, 0, 0);
    }

    public static bool CanGet()
    {
        return GameContextModel.Instance.daily_days.Contains("1");
    }

    public void check()
    {
        if (string.IsNullOrEmpty(GameContextModel.Instance.daily_test_now))
        {
            return;
        }

        this.dailyState = GameContextModel.Instance.daily_days.GetSplitList().Select(e => int.Parse(e)).ToList();
        if (!string.IsNullOrEmpty(GameContextModel.Instance.daily_prev_check_time))
        {

            var last = System.DateTime.Parse(GameContextModel.Instance.daily_prev_check_time);
            var days = (GetNow() - last);
            // The gap runs from the last check's midnight and is truncated. Last check at midnight
            // yesterday and now at 10:00 gives 34 hours, TotalDays 1.41, so 1, and the streak
            // grows. A later day gives 2 and restarts the streak; the same day gives 0 and changes
            // nothing.
            if ((int)days.TotalDays == 1)
            {
                GameContextModel.Instance.daily_continuous++;
                // An eighth consecutive day starts a new week with only day one reached.
                if (GameContextModel.Instance.daily_continuous > 7)
                {
                    GameContextModel.Instance.daily_prev_check_time = GetToday().ToString();
                    GameContextModel.Instance.daily_days = "1" + ",0,0,0,0,0,0";
                    GameContextModel.Instance.daily_continuous = 1;
                }
                else
                {
                    // Marks the slot for the new streak day: continuing from 3 to 4 sets index 3
                    // to 1.
                    this.dailyState[GameContextModel.Instance.daily_continuous - 1] = 1;
                    GameContextModel.Instance.daily_prev_check_time = GetToday().ToString();
                    GameContextModel.Instance.daily_days = this.dailyState.JoinList(",");
                }
            }
            else if ((int)days.TotalDays != 0)
            {
                GameContextModel.Instance.daily_prev_check_time = GetToday().ToString();
                GameContextModel.Instance.daily_days = "1" + ",0,0,0,0,0,0";
                GameContextModel.Instance.daily_continuous = 1;
            }
            
        }
        else
        {
            var now = GetToday();
            GameContextModel.Instance.daily_prev_check_time = now.ToString();
            GameContextModel.Instance.daily_days = "1" + ",0,0,0,0,0,0";
            GameContextModel.Instance.daily_continuous = 1;
        }
        // st_continuously_7 is 1 only on the seventh day of a streak; CheckAchievement then runs
        // with the updated values.
        GameContextModel.Instance.st_continuously_7 = (GameContextModel.Instance.daily_continuous == 7) ? 1 : 0;
        GameContextModel.Instance.CheckAchievement();
    }

    public override IEnumerator Execute(UFAction action)
    {
        switch (action.Type)
        {
            case "Action_StartGame":
                AndroidJavaManager.GetServerTime();
                break;
            case "Action_HandleViewInside_UI_daliy01":
                showBox = true;
                dailyRewardInfos = StaticDataManager.Instance.DailyRewardInfo.Data;
                // Looks up the ItemInfo for each reward in order, so itemInfos[i] belongs to
                // dailyRewardInfos[i]. First throws if a reward_id has no ItemInfo row.
                this.itemInfos = dailyRewardInfos.Select(e => StaticDataManager.Instance.ItemInfo.Data.Where(x => x.ID == e.reward_id).First()).ToList();
                this.dailyState = GameContextModel.Instance.daily_days.GetSplitList().Select(e => int.Parse(e)).ToList();
                FlurryLogger.Instance.DailyBonus_Open(GameContextModel.Instance.daily_continuous);
                yield return EmitChange();
                break;
            case "Action_ReceiveDaily":
                if (!action.Props.ContainsKey("ReceiveDaily"))
                {
                    break;
                }
                var daily = action.Props["ReceiveDaily"] as DailyRewardInfoModel;
                // The prop must be a model from dailyRewardInfos, which is loaded when the window
                // opens. Its index picks the matching day in dailyState, which is set to 2 and
                // saved back to daily_days.
                int index = dailyRewardInfos.IndexOf(daily);
                this.dailyState[index] = 2;
                GameContextModel.Instance.daily_days = this.dailyState.JoinList(",");
                // A currency reward is credited here, as LevelUpStore does; a crate is given by the
                // box screen.
                if (daily.reward_id == "golds_01")
                {
                    GameContextModel.Instance.AddGolds(daily.reward_count);
                }
                else if (daily.reward_id == "bucks_01")
                {
                    GameContextModel.Instance.AddBucksWithoutSkillEffect(daily.reward_count);
                }
                yield return EmitChange();

                break;
            case "Action_HideDaily3DBox":
                dailyRewardInfos = StaticDataManager.Instance.DailyRewardInfo.Data;
                this.itemInfos = dailyRewardInfos.Select(e => StaticDataManager.Instance.ItemInfo.Data.Where(x => x.ID == e.reward_id).First()).ToList();
                // Rebuilds the reward lists and hides the box, leaving the day states as they are.
                showBox = false;
                Debug.Log("@@@@@@showBox:" + showBox);
                yield return EmitChange();
                break;
        }
    }

    public override Dictionary<string, object> GetInitState()
    {
        return new Dictionary<string, object>();
    }
}
