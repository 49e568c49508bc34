/*
 * Shows the seven-day daily bonus window. Init finds the panel, wraps the day01 to day07 slots,
 * sets the tip text once, sends the close button to the main window and subscribes to
 * DailyBonusStore. Each store change clears GameContextModel.IsShowingDailyBonus and binds the
 * emitted reward list, item infos, day states and box flag. It then renders each day in turn.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class DailyBonusHolder : UFUIHolder<DailyBonusHolder>
{
    private GameObject root;
    private GameObject back;
    private List<DailyItem> dailyItems = new List<DailyItem>();
    private GameObject txttip;

    [Binding]
    private List<DailyRewardInfoModel> dailyRewardInfos;
    [Binding]
    private List<ItemInfoModel> itemInfos;
    [Binding]
    private List<int> dailyState;
    [Binding]
    private bool showBox;
	public DailyBonusHolder()
	{
	}

	public override void Init()
    {
        root = GameObject.Find("UIRoot").FindChild("UI_daliy01");
        back = GetRoot().FindChild("close_button");
        txttip = GetRoot().FindChild("txttip");

        dailyItems.Clear();
        dailyItems.Add(new DailyItem(GetRoot().FindChild("day01")));
        dailyItems.Add(new DailyItem(GetRoot().FindChild("day02")));
        dailyItems.Add(new DailyItem(GetRoot().FindChild("day03")));
        dailyItems.Add(new DailyItem(GetRoot().FindChild("day04")));
        dailyItems.Add(new DailyItem(GetRoot().FindChild("day05")));
        dailyItems.Add(new DailyItem(GetRoot().FindChild("day06")));
        dailyItems.Add(new DailyItem(GetRoot().FindChild("day07")));

        UIEventListener.Get(back).onClick = (go) => {
            new UFAction("Action_ShowWindow").AddProp("currentShow", "UI_main01").Dispatch();
        };

        txttip.UILabel().text = GameContextModel.txt_daily_tip;
        UFStore<DailyBonusStore>.Instance.AddChangeListener(OnUpdate);
    }

    private IEnumerator OnUpdate(Dictionary<string, object> state)
    {
        GameContextModel.IsShowingDailyBonus = false;
        BindingUtils.Bind(state, this);
        for (int i = 0; i < dailyRewardInfos.Count; i++)
        {
            // The three lists line up by index. The store builds itemInfos from dailyRewardInfos
            // in the same order, and dailyState holds one value per day from daily_days. The store
            // sets a day to 1 when it is reached and to 2 when it is received.
            yield return UFDispatcher.RunCoroutine(dailyItems[i].Render(dailyRewardInfos[i], itemInfos[i], dailyState[i], showBox));
        }
    }

    public override GameObject GetRoot()
    {
        return root;
    }
}
