using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Mission map screen. Mission n (1-based, MissionInfo order) is the node
/// mapTouch/maps/mapNN/C_n; a tap on an unlocked node opens panel01 with that mission's tasks, and
/// panel01/start01 loads the Main scene to play it.
/// </summary>
public class MissionUIHolder : UFUIHolder<MissionUIHolder>
{
	GameObject root;
	GameObject back;
	GameObject panel01;
	GameObject close;
	GameObject txtmissionname;

	public GameObject start_btn;

	[Binding]
	List<MissionInfoModel> missions;

	[Binding]
	List<int> missionStars;

	[Binding]
	int newMissionIndex;

	[Binding]
	MissionInfoModel selectedMission;

	[Binding]
	List<TaskInfoModel> tasks;

	[Binding]
	List<bool> finishedTasks;

	[Binding]
	bool isShowDetail;

	public override void Init ()
	{
		root = GameObject.Find ("UIRoot").FindChild ("UI_mission01");
		back = GetRoot ().FindChild ("back_button");
		panel01 = GetRoot ().FindChild ("panel01");
		start_btn = panel01.FindChild ("start01");
		close = panel01.FindChild ("close_button");
		txtmissionname = panel01.FindChild ("txtmissionname");

		UIEventListener.Get (back).onClick = (GameObject go) => {
			new UFAction ("Action_ShowWindow").AddProp ("currentShow", "UI_main01").Dispatch ();
		};

		UIEventListener.Get (close).onClick = (GameObject go) => {
			new UFAction ("Action_HideMissionDetailInfo").PriorityHigh ().Dispatch ();
		};

		// current_mission_ID was set when the mission was selected.
		UIEventListener.Get (start_btn).onClick = (GameObject go) => {
			new UFAction ("Action_BeforeLoading").PriorityHigh ().Dispatch ();
			new UFAction ("Action_Loading").AddProp ("showAfterLoading", "UI_shooting01").AddProp ("sceneName", "Main").AddProp ("useTap", true).AddProp ("isInGame", true).PriorityHigh ().Dispatch ();
		};

		UFStore<MissionStore>.Instance.AddChangeListener (OnUpdate);
	}

	IEnumerator OnUpdate (Dictionary<string, object> state)
	{
		BindingUtils.Bind (state, this);
		for (int i = 0; i < missions.Count; i++) {
			var mission = missions [i];
			// Nodes are found by path on every draw, since the map objects may be rebuilt.
			GameObject node = GetRoot ().FindChild ("mapTouch/maps/map" + (i + 1).ToString ("00") + "/C_" + (i + 1));
			bool unlocked = i <= newMissionIndex;
			node.FindChild ("lock01").SetActive (!unlocked);
			node.FindChild ("new01").SetActive (i == newMissionIndex);
			node.collider.enabled = unlocked;
			// star03 is an earned star, star04 an empty one.
			for (int s = 1; s <= 3; s++) {
				node.FindChild ("star0" + s).UISprite ().spriteName = s <= missionStars [i] ? "star03" : "star04";
			}
			UIEventListener.Get (node).onClick = (GameObject go) => {
				new UFAction ("Action_ShowMissionDetailInfo").AddProp ("SelectedMission", mission).PriorityHigh ().Dispatch ();
			};
		}

		if (isShowDetail) {
			panel01.Show ();
			// Missions are named by their 1-based position, as on the pause screen.
			txtmissionname.UILabel ().text = "DAY " + (missions.IndexOf (selectedMission) + 1);
			for (int j = 0; j < tasks.Count; j++) {
				GameObject task = panel01.FindChild ("task0" + (j + 1));
				task.FindChild ("txttaskname").UILabel ().text = tasks [j].description;
				task.FindChild ("star").UISprite ().spriteName = finishedTasks [j] ? "star03" : "star04";
			}
		} else {
			panel01.Hide ();
		}
		yield return 0;
	}

	public override GameObject GetRoot ()
	{
		return root;
	}
}
