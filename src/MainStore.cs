using System.Collections;
using System.Collections.Generic;

/// <summary>
/// State of the main menu: balances, the limited-offer countdown and the one-shot daily popup.
/// </summary>
public class MainStore : UFStore<MainStore>
{
	[Binding]
	int golds;

	[Binding]
	int bucks;

	[Binding]
	string timeStr;

	[Binding]
	bool isShowDaily;

	public override IEnumerator Execute (UFAction action)
	{
		switch (action.Type) {
		case "Action_HandleViewInside_UI_main01":
			golds = GameContextModel.Instance.golds;
			bucks = GameContextModel.Instance.bucks;
			timeStr = LimitedTimeOfferStore.GetLeftTime ();
			// The daily popup is raised once per DailyCanShow (set by the shop button) while a day is
			// claimable; IsShowingDailyBonus stays set until the daily panel draws, so no second
			// request is sent meanwhile.
			if (GameContextModel.DailyCanShow && !GameContextModel.IsShowingDailyBonus && DailyBonusStore.CanGet ()) {
				GameContextModel.DailyCanShow = false;
				GameContextModel.IsShowingDailyBonus = true;
				isShowDaily = true;
			}
			yield return EmitChange ();
			// MainUIHolder dispatches the popup on every change while the flag is true.
			isShowDaily = false;
			break;
		case "Action_HandleLimitedTime":
			// The countdown label refreshes only while the main menu is the current screen.
			if (UIRouter.Instance.currentShow == "UI_main01") {
				golds = GameContextModel.Instance.golds;
				bucks = GameContextModel.Instance.bucks;
				timeStr = LimitedTimeOfferStore.GetLeftTime ();
				yield return EmitChange ();
			}
			break;
		}
	}

	public override Dictionary<string, object> GetInitState ()
	{
		return new Dictionary<string, object> {
		};
	}
}
