/*
 * Runs the limited-time offer screen. It keeps a two-day deadline in GameContextModel, formats the
 * time left for the view, and emits changes so the view redraws its timer, the offer crate and the
 * currency labels. Buying only marks the offer as finished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

public class LimitedTimeOfferStore : UFStore<LimitedTimeOfferStore>
{

	[Binding]int golds;
	[Binding]int bucks;

	[Binding]public ItemInfoModel item;
	[Binding]string timeStr;
	[Binding]bool isShowBox;

	public LimitedTimeOfferStore():base()
	{

	}

	public static DateTime GetNow()
	{
		return DateTime.Now;
	}

	/// <summary>
	/// The deadline is created on the first call as now plus two days and saved as a string. Later
	/// calls parse that saved string, so the deadline stays fixed across calls.
	/// </summary>
	public static DateTime GetFinishTime()
	{
		if (string.IsNullOrEmpty (GameContextModel.Instance.limited_offer_finish_time)) {

			var finishTime = GetNow().AddDays (2);
			GameContextModel.Instance.limited_offer_finish_time = finishTime.ToString();

			return finishTime;
		} else {

			return DateTime.Parse (GameContextModel.Instance.limited_offer_finish_time);
		}
	}

	/// <summary>
	/// Hours are not wrapped at 24. For example, 3725 seconds left gives "01:02:05", and just under
	/// two days shows "47:59:59".
	/// </summary>
	public static string GetLeftTime()
	{
		var totalDis = GetFinishTime() - GetNow();
		var totalSec = (int)totalDis.TotalSeconds;
		var hour = totalSec / 3600;
		var minute = totalSec % 3600 / 60;
		var seconds = totalSec % 3600 % 60;
		var hourStr = hour < 10 ? "0" + hour : hour.ToString();
		var minuteStr = minute < 10 ? "0" + minute : minute.ToString ();
		var secondStr = seconds < 10 ? "0" + seconds : seconds.ToString ();
		return hourStr + ":" + minuteStr + ":" + secondStr;
	}

	public static int GetLeftTimeHour()
	{
		var totalDis = GetFinishTime() - GetNow();
		var totalSec = (int)totalDis.TotalSeconds;
		return totalSec / 3600;
	}

	public override IEnumerator Execute (UFAction action)
	{
		switch (action.Type) {
		case "Action_HandleViewInside_UI_limitedtimeoffer01":
			AndroidJavaManager.CloseFeatureView();

			timeStr = GetLeftTime();
			item = StaticDataManager.Instance.ItemInfo.Data.Where(e => e.ID == "Crate_Limit").First();
			isShowBox = true;

			FlurryLogger.Instance.LimitedOffer_Open(GetLeftTimeHour());

			yield return EmitChange();
			break;
		case "Action_BuyLimitedOffer":
			GameContextModel.Instance.limited_offer_is_finish = true;
			break;
		// Timer ticks refresh the text only while the offer screen is the one shown.
		case "Action_HandleLimitedTime":
			if(UIRouter.Instance.currentShow == "UI_limitedtimeoffer01"){
				timeStr = GetLeftTime();

				yield return EmitChange();
			}
			break;
		case "Action_HideLimitedTimeBox":
			isShowBox = false;

			yield return EmitChange();
			break;
		// The state is re-emitted unchanged so the view rereads the currency totals from
		// GameContextModel.
		case "Action_UpdateCurrencyNum":
			if(UIRouter.Instance.GetPrevShow() == "UI_limitedtimeoffer01")
			{
				yield return EmitChange();
			}
			break;
		}

		yield return 0;
	}

	public override Dictionary<string, object> GetInitState ()
	{
		return new Dictionary<string, object>() {
			
		};
	}

}
