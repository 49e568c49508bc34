/*
 * Checks player state rules without opening screens: the MoneyCheck middleware, golds kept across
 * Engine.Reset, level-ups from experience, and task conditions compiled from text. Buy installs
 * MoneyCheck with the recorder and dispatches a weapon buy for the first bucks-priced item at the
 * given price, then runs one frame. The recorder's seen list then shows which action got past the
 * check.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class StateTests : World
{
	/// <summary>
	/// Created with each test instance; it collects the actions that reach it after MoneyCheck.
	/// </summary>
	Recorder recorder = new Recorder();

	void Buy(int price)
	{
		UFDispatcher.ApplyMiddleware(new MoneyCheck(), recorder);
		var gun = StaticDataManager.Instance.ItemInfo.Data.First(e => e.buy_price_type == "bucks_01");
		new UFAction("Action_BuyWeapon").AddProp("BuyWeapon", gun).AddProp("BuyWeapon_price", price).Dispatch();
		Engine.Frame();
	}

	[Fact]
	public void MoneyCheckChargesAnAffordablePurchaseAndPassesItOn()
	{
		if (Isolated()) return;
		GameContextModel.Instance.bucks = 60;
		Buy(50);
		// 60 bucks less a price of 50 leaves 10, and the buy action itself goes on.
		Assert.Equal(10, GameContextModel.Instance.bucks);
		Assert.Equal(new[] { "Action_BuyWeapon" }, recorder.seen.Select(e => e.Type));
	}

	[Fact]
	public void MoneyCheckTurnsAnUnaffordablePurchaseIntoTheTopUp()
	{
		if (Isolated()) return;
		GameContextModel.Instance.bucks = 40;
		Buy(50);
		Engine.Frame();
		Assert.Equal(40, GameContextModel.Instance.bucks);
		// At 40 bucks against 50 nothing is charged, and the recorder sees only the dialog action
		// in place of the buy.
		Assert.Equal(new[] { "Action_ShowDialogWithAnim" }, recorder.seen.Select(e => e.Type));
		Assert.Equal("UI_cash01", recorder.seen[0].Props["currentShow"]);
	}

	[Fact]
	public void SavedGoldsSurviveAFreshLoad()
	{
		if (Isolated()) return;
		GameContextModel.Instance.golds = 100;
		GameContextModel.Instance.golds -= 30;
		// Saving before Engine.Reset is what lets the reload read 70 back from PlayerPrefs.
		PlayerPrefs.Save();
		Engine.Reset();
		Assert.Equal(70, GameContextModel.Instance.golds);
	}

	[Fact]
	public void ExpAcrossALevelBoundaryRaisesTheLevel()
	{
		if (Isolated()) return;
		var first = StaticDataManager.Instance.Levelup.Data.First(e => e.level == 1).exp;
		var second = StaticDataManager.Instance.Levelup.Data.First(e => e.level == 2).exp;
		// The first level's exp plus half the second level's crosses one boundary: with 100 and
		// 200, adding 200 fills level 1 with 100 and leaves 100, half of level 2. So AddExp
		// returns 1, the level becomes 2 and the rate is 0.5 to two decimals.
		Assert.Equal(1, GameContextModel.Instance.AddExp(first + second / 2));
		Assert.Equal(2, GameContextModel.Instance.player_level);
		Assert.Equal(0.5f, GameContextModel.Instance.GetExpRate(), 2);
	}

	[Fact]
	public void TaskConditionEvaluatesAgainstThePlayerState()
	{
		if (Isolated()) return;
		var task = StaticDataManager.Instance.TaskInfo.Data.First(e => e.condition == "og_enemy_killed>=5");
		// The condition text compiles into a delegate over the model; 4 kills fail the ">=5" test
		// and 5 pass it.
		var condition = ExpressionCacheManager.Compile<Func<GameContextModel, bool>>(task.condition);
		GameContextModel.Instance.og_enemy_killed = 4;
		Assert.False(condition(GameContextModel.Instance));
		GameContextModel.Instance.og_enemy_killed = 5;
		Assert.True(condition(GameContextModel.Instance));
	}
}
