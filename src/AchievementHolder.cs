/*
 * Drives the achievement window: Init finds the panel under UIRoot, wraps sixteen numbered
 * ListView children as item slots, sends the close button back to the main window and subscribes
 * to AchievementStore. Each store change runs OnUpdate. OnUpdate fills this holder's [Binding]
 * fields from the emitted state and, when asked, rewinds the scroll view. It then renders the
 * shown achievements one slot at a time, in list order.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class AchievementHolder : UFUIHolder<AchievementHolder>
{
    private GameObject root;
    private GameObject back;
    private GameObject ListView;
    private GameObject ScrollBar;
    private GameObject UIWrap;
    private List<AchievementItem> achievementItems = new List<AchievementItem>();

    [Binding]
    private List<AchievementModel> showlist = new List<AchievementModel>();
    [Binding]
    private List<string> completes;
    [Binding]
    private Dictionary<string, System.Tuple<int, int, int>> groupState = new Dictionary<string, System.Tuple<int, int, int>>();
    [Binding]
    private bool isResetListView;


	public AchievementHolder()
	{
	}

	public override void Init()
    {
        root = GameObject.Find("UIRoot").FindChild("UI_achiev01");
        back = GetRoot().FindChild("close_button");
        ListView = GetRoot().FindChild("ListView");
        ScrollBar = GetRoot().FindChild("ScrollBar");
        UIWrap = GetRoot().FindChild("UIWrap");

        achievementItems.Clear();
        // Slots are looked up by the child names "1" to "16", so slot index i shows showlist[i].
        for (int i = 1; i <= 16; i++)
        {
            achievementItems.Add(new AchievementItem(ListView.FindChild(i.ToString())));
        }



        UIEventListener.Get(back).onClick = (go) => {
            new UFAction("Action_ShowWindow").AddProp("currentShow", "UI_main01").Dispatch();
        };
        UFStore<AchievementStore>.Instance.AddChangeListener(OnUpdate);
    }

    private IEnumerator OnUpdate(Dictionary<string, object> state)
    {
        BindingUtils.Bind(state, this);
        // The store sets this flag only for the first emit after Action_ResetDailyList. It moves
        // the list back to the top and stacks the list and scroll bar panels just above the window
        // panel.
        if (isResetListView)
        {
            ListView.transform.localPosition = Vector3.zero;
            ListView.UIPanel().clipOffset = Vector2.zero;
            ListView.UIPanel().depth = GetRoot().UIPanel().depth + 1;
            ScrollBar.UIPanel().depth = GetRoot().UIPanel().depth + 2;
        }
        for(int i = 0; i < showlist.Count; i++)
        {
            // Every shown achievement has a groupState entry for its group, because the store
            // fills both together. Each slot's render finishes before the next one starts.
            yield return UFDispatcher.RunCoroutine(achievementItems[i].Render(showlist[i], groupState[showlist[i].group_id], completes.Contains(showlist[i].id)));
        }
        yield return 0;
    }

    public override GameObject GetRoot()
    {
        return root;
    }
}
