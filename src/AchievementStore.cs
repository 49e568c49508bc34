/*
 * Builds and updates the achievement list for the achievement window. Static achievement data is
 * grouped by group_id, and each group is an ordered chain of steps. A step's progress is a named
 * GameContextModel property, compared with the step's gc_value. update() picks one step per group
 * to show and records its star state. Execute runs update() when the window opens or a reward is
 * claimed, then emits the change. Claimed ids are kept as a comma-joined string in
 * GameContextModel.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LormeRen;


public class AchievementStore : UFStore<AchievementStore>
{
    [Binding]
    private List<AchievementModel> showlist = new List<AchievementModel>();
    [Binding]
    private List<string> completes;
    [Binding]
    private Dictionary<string, System.Tuple<int, int, int>> groupState = new Dictionary<string, System.Tuple<int, int, int>>();
    [Binding]
    private bool isResetListView;
    


	public AchievementStore()
	{
	}

    public override IEnumerator Execute(UFAction action)
    {
        switch (action.Type)
        {
            case "Action_HandleViewInside_UI_achiev01":
                AndroidJavaManager.ShowFeatureView();
                update();
                yield return EmitChange();
                // The flag is cleared only after EmitChange, so the emitted state still carries a
                // pending reset from Action_ResetDailyList. Later emits keep the scroll position.
                isResetListView = false;
                break;
            case "Action_ClaimAchievement":
                if (!action.Props.ContainsKey("Achievement"))
                {
                    break;
                }

                isResetListView = false;
                var ach = action.Props["Achievement"] as AchievementModel;
                // Reloads the claimed ids from the persisted string, appends this one and writes
                // the string back, so the saved list and the next update() agree.
                this.completes = GameContextModel.Instance.list_ach_completes.Split(',').ToList();
                completes.Add(ach.id);
                GameContextModel.Instance.list_ach_completes = string.Join(",", completes.ToArray());
                // A currency reward is credited here, as LevelUpStore does.
                if (ach.reward_id == "golds_01")
                {
                    GameContextModel.Instance.AddGolds(ach.reward_count);
                }
                else if (ach.reward_id == "bucks_01")
                {
                    GameContextModel.Instance.AddBucksWithoutSkillEffect(ach.reward_count);
                }
                update();
                FlurryLogger.Instance.Achievement_Complete(GameContextModel.Instance.GetSetupDayCount(), ach.id);
                yield return EmitChange();
                break;
            case "Action_ResetDailyList":
                // Only sets the flag; nothing is emitted until the window is next opened.
                isResetListView = true;
                break;
        }

        yield return 0;
    }

    /// <summary>
    /// Counts every step in every group whose property value has reached gc_value and whose id is
    /// not yet claimed. For steps at 10, 50 and 100 with value 60 and nothing claimed, this adds 2.
    /// As a side effect it replaces the completes field with the persisted list.
    /// </summary>
    public int GetCanGet()
    {
        int count = 0;
        completes = GameContextModel.Instance.list_ach_completes.GetSplitList();
        var groupids = StaticDataManager.Instance.Achievement.Data.Select(e => e.group_id).Distinct().ToList();
        foreach (var groupid in groupids)
        {
            var data = StaticDataManager.Instance.Achievement.Data.Where(e => e.group_id == groupid).ToList();
            for (int i = 0; i < data.Count; i++)
            {
                var val = GameContextModel.Instance.GetPropertyValueByName<int>(data[i].gc_key);
                if (val >= data[i].gc_value && !completes.Contains(data[i].id))
                {
                    count++;
                }
            }
        }
        return count;
    }

    /// <summary>
    /// Walks each group's steps in data order and stops at the first step that is reached but
    /// unclaimed (claimable), or not yet reached (in progress), or at the last step when all are
    /// reached and claimed (finished). groupState holds stars earned, step count and current value.
    /// For steps at 10, 50 and 100 with value 60: with 10 claimed, step 50 is claimable with (2, 3,
    /// 60); with 10 and 50 claimed, step 100 is in progress with (2, 3, 60).
    /// </summary>
    private void update()
    {
        completes = GameContextModel.Instance.list_ach_completes.Split(',').ToList();
        showlist.Clear();
        groupState.Clear();
        var lianxu = new List<AchievementModel>();
        var jinxingzhong = new List<AchievementModel>();
        var daheqile = new List<AchievementModel>();
        var groupids = StaticDataManager.Instance.Achievement.Data.Select(e => e.group_id).Distinct().ToList();
        foreach (var groupid in groupids)
        {
            var data = StaticDataManager.Instance.Achievement.Data.Where(e => e.group_id == groupid).ToList();
            for (int i = 0; i < data.Count; i++)
            {
                var val = GameContextModel.Instance.GetPropertyValueByName<int>(data[i].gc_key);
                if (val >= data[i].gc_value && !completes.Contains(data[i].id))
                {
                    groupState[groupid] = new System.Tuple<int, int, int>(i + 1, data.Count, val);
                    lianxu.Add(data[i]);
                    break;
                }

                if (val < data[i].gc_value)
                {
                    // A step still in progress has earned the stars of the steps before it only.
                    groupState[groupid] = new System.Tuple<int, int, int>(i, data.Count, val);
                    jinxingzhong.Add(data[i]);
                    break;
                }

                if (i == data.Count - 1)
                {
                    groupState[groupid] = new System.Tuple<int, int, int>(i + 1, data.Count, val);
                    daheqile.Add(data[i]);
                    break;
                }
            }
        }
        // Claimable steps come first, then steps in progress, then finished ones.
        showlist.Clear();
        showlist.AddRange(lianxu);
        showlist.AddRange(jinxingzhong);
        showlist.AddRange(daheqile);
    }

    public override Dictionary<string, object> GetInitState()
    {
        return new Dictionary<string, object>();
    }
}
