/*
 * Drives UFDispatcher with UIRouterFilterMiddleware ahead of a Recorder and asserts which actions
 * reach the recorder and in what order. The constructor builds this chain and the
 * UIRouterFilterTiming object, and xUnit runs it again for each test.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class FluxTests : World
{
	Recorder recorder = new Recorder();

	public FluxTests()
	{
		new GameObject("timing").AddComponent<UIRouterFilterTiming>();
		UFDispatcher.ApplyMiddleware(new UIRouterFilterMiddleware(), recorder);
	}

	[Fact]
	public void SecondNavigationInsideCooldownIsDroppedButNotFilterPasses()
	{
		if (Isolated()) return;
		new UFAction("Action_ShowWindow").AddProp("currentShow", "UI_main01").Dispatch();
		Engine.Frame();
		new UFAction("Action_ShowDialog").AddProp("currentShow", "UI_setting01").Dispatch();
		// NotFilter lets this window through although it comes inside the same cooldown that drops
		// the dialog.
		new UFAction("Action_ShowWindow").AddProp("currentShow", "UI_shop01").NotFilter().Dispatch();
		Engine.Frame();
		Assert.Equal(new[] { "UI_main01", "UI_shop01" }, recorder.seen.Select(e => e.Props["currentShow"]));

		Engine.Run(0.2f);
		new UFAction("Action_HistroyBack").Dispatch();
		Engine.Frame();
		Assert.Equal("Action_HistroyBack", recorder.seen.Last().Type);
	}

	[Fact]
	public void ActionsWaitForTheRunningOneAndHighPriorityGoesFirst()
	{
		if (Isolated()) return;
		recorder.waitSeconds = 0.5f;
		new UFAction("A").Dispatch();
		Engine.Frame();
		new UFAction("B").Dispatch();
		// Both wait behind A, which is still running; C is dispatched later but reaches the
		// recorder before B.
		new UFAction("C").PriorityHigh().Dispatch();
		Engine.Run(0.3f);
		Assert.Equal(new[] { "A" }, recorder.seen.Select(e => e.Type));
		Engine.Run(2f);
		Assert.Equal(new[] { "A", "C", "B" }, recorder.seen.Select(e => e.Type));
	}
}
