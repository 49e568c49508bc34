using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Mission map state: every MissionInfo row with its saved stars, the newest unlocked mission
/// (missions up to it can be played) and the mission whose details are open.
/// </summary>
public class MissionStore : UFStore<MissionStore>
{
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

	public override IEnumerator Execute (UFAction action)
	{
		switch (action.Type) {
		case "Action_FlashMissionMaps":
			// Sent before the mission screen is requested, possibly from the Main scene, so it only
			// reloads the state; the screen draws on its HandleViewInside.
			load ();
			break;
		case "Action_HandleViewInside_UI_mission01":
			load ();
			isShowDetail = false;
			yield return EmitChange ();
			break;
		case "Action_ShowMissionDetailInfo":
			selectedMission = action.Props ["SelectedMission"] as MissionInfoModel;
			GameContextModel.Instance.current_mission_ID = selectedMission.ID;
			// Stars of a task are saved as "taskID@missionID" in mission_finish_tasks.
			var finished = StringHelper.GetSplitList (GameContextModel.Instance.mission_finish_tasks, ",");
			tasks = StringHelper.GetSplitList (selectedMission.tasks, ",")
				.Select (id => StaticDataManager.Instance.TaskInfo.Data.Where (e => e.ID == id).First ()).ToList ();
			finishedTasks = tasks.Select (e => finished.Contains (e.ID + "@" + selectedMission.ID)).ToList ();
			isShowDetail = true;
			yield return EmitChange ();
			break;
		case "Action_HideMissionDetailInfo":
			isShowDetail = false;
			yield return EmitChange ();
			break;
		}
	}

	void load ()
	{
		missions = StaticDataManager.Instance.MissionInfo.Data;
		// Stars are saved by mission order; missions past the saved list have none yet.
		var saved = StringHelper.GetSplitList (GameContextModel.Instance.mission_stars, ",").Select (e => int.Parse (e)).ToList ();
		missionStars = missions.Select ((e, i) => i < saved.Count ? saved [i] : 0).ToList ();
		// With no newest mission saved yet, the first mission is the one to play.
		newMissionIndex = System.Math.Max (0, missions.FindIndex (e => e.ID == GameContextModel.Instance.mission_new_mission));
	}

	public override Dictionary<string, object> GetInitState ()
	{
		return new Dictionary<string, object> {
		};
	}
}
