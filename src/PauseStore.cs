using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Pause screen: the mission's three tasks and how far each has got, computed the way BalanceStore
/// computes them for the result screen.
/// </summary>
public class PauseStore : UFStore<PauseStore>
{
	[Binding]
	private TaskInfoModel task1;

	[Binding]
	private TaskInfoModel task2;

	[Binding]
	private TaskInfoModel task3;

	[Binding]
	private int taskNum1;

	[Binding]
	private int taskNum2;

	[Binding]
	private int taskNum3;

	public override Dictionary<string, object> GetInitState()
	{
		return BindingUtils.CreateBindingDict(this);
	}

	public override IEnumerator Execute(UFAction action)
	{
		switch (action.Type)
		{
		case "Action_HandleViewInside_UI_pause01":
			task1 = AIContext.Instance.Task1;
			task2 = AIContext.Instance.Task2;
			task3 = AIContext.Instance.Task3;

			taskNum1 = Convert.ToInt32(GameContextModel.Instance.GetFieldValueByName<object>(task1.var));
			taskNum2 = Convert.ToInt32(GameContextModel.Instance.GetFieldValueByName<object>(task2.var));
			taskNum3 = Convert.ToInt32(GameContextModel.Instance.GetFieldValueByName<object>(task3.var));

			// A met condition shows the count pinned to the target, as on the result screen.
			if (AIContext.Instance.compile(task1.condition))
			{
				taskNum1 = task1.num;
			}
			if (AIContext.Instance.compile(task2.condition))
			{
				taskNum2 = task2.num;
			}
			if (AIContext.Instance.compile(task3.condition))
			{
				taskNum3 = task3.num;
			}

			yield return EmitChange();
			break;
		}
	}
}
