/*
 * Runs the pause window. Init finds its buttons and per-task widgets under UIRoot, wires the
 * buttons to dispatched actions, and subscribes OnUpdate to the pause store. On each store change,
 * OnUpdate binds the state into the task fields and redraws the mission day, the task texts and
 * counts, and the stars.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PauseUIHolder : UFUIHolder<PauseUIHolder>
{
	
	private GameObject root;

	private GameObject back;
	
	private GameObject resume;

	private GameObject restart;
	
	private GameObject txtmissionname;
	
	private GameObject txttaskvalue1;
	
	private GameObject txttaskvalue2;
	
	private GameObject txttaskvalue3;
	
	private GameObject txttaskname1;
	
	private GameObject txttaskname2;
	
	private GameObject txttaskname3;
	
	private GameObject star1;

	private GameObject star2;
	
	private GameObject star3;
	
	
	/// <summary>
	/// Task models and current progress counts for the three task rows, taken from the store state
	/// in OnUpdate.
	/// </summary>
	[Binding]
	TaskInfoModel task1;
	
	[Binding]
	TaskInfoModel task2;
	
	[Binding]
	TaskInfoModel task3;
	
	[Binding]
	int taskNum1;
	
	[Binding]
	int taskNum2;
	
	[Binding]
	int taskNum3;
	
	public override void Init()
	{
		var uiRoot = GameObject.Find("UIRoot");
		root = uiRoot.FindChild("UI_pause01");
		back = root.FindChild("back_button");
		resume = root.FindChild("resume_button");
		restart = root.FindChild("restart_button");
		txtmissionname = root.FindChild("txtmissionname");
		// GetRoot returns root, which was assigned just above, so these lookups run under the
		// pause window.
		txttaskvalue1 = GetRoot().FindChild("task01").FindChild("txttaskvalue");
		txttaskvalue2 = GetRoot().FindChild("task02").FindChild("txttaskvalue");
		txttaskvalue3 = GetRoot().FindChild("task03").FindChild("txttaskvalue");
		txttaskname1 = GetRoot().FindChild("task01").FindChild("txttaskname");
		txttaskname2 = GetRoot().FindChild("task02").FindChild("txttaskname");
		txttaskname3 = GetRoot().FindChild("task03").FindChild("txttaskname");
		star1 = GetRoot().FindChild("task01").FindChild("star");
		star2 = GetRoot().FindChild("task02").FindChild("star");
		star3 = GetRoot().FindChild("task03").FindChild("star");

		// Back marks the game finished, then dispatches high-priority actions that load the Menu
		// scene and show the mission window afterwards.
		UIEventListener.Get(back).onClick = (go)=> {
			AIContext.Instance.FinishGame = true;
			new UFAction("Action_FlashMissionMaps").PriorityHigh().Dispatch();
			new UFAction("Action_BeforeLoading").PriorityHigh().Dispatch();
			new UFAction("Action_Loading")
				.AddProp("showAfterLoading","UI_mission01")
				.AddProp("sceneName","Menu")
			.AddProp("useTap", false)
			.AddProp("isInGame", false)
			.PriorityHigh().Dispatch();
		};

		// Resume only switches back to the shooting window; no scene is loaded.
		UIEventListener.Get(resume).onClick = (go)=> {
			new UFAction("Action_ShowWindow").AddProp("currentShow","UI_shooting01").Dispatch();
		};
		
		// Restart reloads the Main scene in-game and skips the map flash that Back sends.
		UIEventListener.Get(restart).onClick = (go)=> {
			AIContext.Instance.FinishGame = true;
			new UFAction("Action_BeforeLoading").PriorityHigh().Dispatch();
			new UFAction("Action_Loading")
				.AddProp("showAfterLoading","UI_shooting01")
				.AddProp("sceneName","Main")
				.AddProp("useTap", true)
				.AddProp("isInGame", true)
				.PriorityHigh().Dispatch();
		};
		
		// Registered last, after every widget field is set, so OnUpdate can write to them.
		UFStore<PauseStore>.Instance.AddChangeListener(OnUpdate);
	}
	
	public IEnumerator OnUpdate(Dictionary<string, object> state)
	{
		BindingUtils.Bind(state, this);
		// The day is the 1-based position of the current mission ID in the mission list: the third
		// entry shows "DAY 3", and an ID that is not found gives IndexOf -1, so "DAY 0".
		txtmissionname.UILabel().text = "DAY " + (StaticDataManager.Instance.MissionInfo.Data
			.Select(e=>e.ID)
			.ToList().IndexOf(GameContextModel.Instance.current_mission_ID) + 1);	
		txttaskname1.UILabel().text  = task1.description;
		txttaskname2.UILabel().text  = task2.description;
		txttaskname3.UILabel().text  = task3.description;
		// Shows progress over target, e.g. 2 done of 5 shows "2/5".
		txttaskvalue1.UILabel().text = taskNum1 + "/" + task1.num;
		txttaskvalue2.UILabel().text = taskNum2 + "/" + task2.num;
		txttaskvalue3.UILabel().text = taskNum3 + "/" + task3.num;
		// A condition that evaluates true shows star03; otherwise star04.
		star1.UISprite().spriteName  =  AIContext.Instance.compile(task1.condition)? "star03" : "star04";
		star2.UISprite().spriteName  =  AIContext.Instance.compile(task2.condition)? "star03" : "star04";		
		star3.UISprite().spriteName  =  AIContext.Instance.compile(task3.condition)? "star03" : "star04";
		
		yield return 0;
	}

	/// <summary>
	/// Null until Init has run.
	/// </summary>
	public override GameObject GetRoot()
	{
		return root;
	}
}
