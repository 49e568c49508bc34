/*
 * Drives the main menu screen: Init looks up its widgets and wires button clicks to UFAction
 * dispatches, then subscribes Update to MainStore. Each store change runs Update, which copies
 * state into the [Binding] fields and refreshes the currency and level labels, the experience bar,
 * the limited-offer timer and the red badges. Update also shows or hides the buttons by game level
 * type, and opens the daily dialog when the bound flag is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MainUIHolder:UFUIHolder<MainUIHolder>
{
	public GameObject Main;

	public GameObject Setting;

	public GameObject Achievement;

	public GameObject DailyBonus;

	public GameObject limited;

	public GameObject AddGold;

	public GameObject AddBuck;

	public GameObject Shop;

	public GameObject txtbucks;

	public GameObject txtgolds;

	GameObject exp;

	GameObject txtlv;

	GameObject txtlimited;

	GameObject lowpart;

	GameObject missionbtn;

	GameObject moregamebtn;

	GameObject achredpoint;

    GameObject shopredpoint;

	/// <summary>
	/// Filled from the store state by BindingUtils.Bind at the start of each Update, then written
	/// to the labels.
	/// </summary>
	[Binding]
	int golds=0;

	[Binding]
	int bucks=0;

	[Binding]
	string timeStr;

	/// <summary>
	/// When true after a bind, Update dispatches the daily dialog on that same update.
	/// </summary>
	[Binding]
	bool isShowDaily=false;

	/// <summary>
	/// Resolves every widget under the main panel, attaches click handlers and subscribes to
	/// MainStore.
	/// </summary>
	public override void Init ()
	{
		GameObject uiRoot = GameObject.Find ("UIRoot");
		// Main must be assigned first, because GetRoot returns it and every later FindChild
		// searches under it.
		Main=uiRoot.FindChild ("UI_main01");
		Setting=GetRoot().FindChild("setting_button");
		Achievement=GetRoot().FindChild("achievement");
		DailyBonus=GetRoot().FindChild("daily");
		AddGold=GetRoot().FindChild("addgolds");
		AddBuck=GetRoot().FindChild("addbucks");
		Shop=GetRoot().FindChild("shopbtn");
		txtbucks=GetRoot ().FindChild("txtbucks");
		txtgolds=GetRoot ().FindChild("txtgolds");
		exp=GetRoot().FindChild("exp");
		txtlv=GetRoot().FindChild("txtplayerlv");
		limited = GetRoot ().FindChild ("limited");
		txtlimited= GetRoot ().FindChild ("txtlimited");
		lowpart= GetRoot().FindChild("lowpart");
		missionbtn=GetRoot().FindChild("missionbtn");
		moregamebtn=GetRoot().FindChild("moregamebtn");
		achredpoint=GetRoot().FindChild("achredpoint");
		shopredpoint=GetRoot().FindChild("shopredpoint");
		UIEventListener.Get (Setting).onClick = (GameObject go) => {
			new UFAction ("Action_ShowDialogWithAnim").AddProp ("currentShow", "UI_setting01").Dispatch ();
		};

		UIEventListener.Get (Achievement).onClick = (GameObject go) => {

            // The reset action is dispatched before the dialog action, and both are high priority,
            // so the list is reset before the dialog is requested.
            new UFAction("Action_ResetDailyList").PriorityHigh().Dispatch();
            new UFAction("Action_ShowDialogWithAnim").AddProp ("currentShow", "UI_achiev01").PriorityHigh().Dispatch ();

		};

		UIEventListener.Get (DailyBonus).onClick = (GameObject go) => {
			new UFAction ("Action_ShowDialogWithAnim").AddProp ("currentShow", "UI_daliy01").Dispatch ();
		};

		UIEventListener.Get (limited).onClick = (GameObject go) => {
			Menu3DManager.Go("UI_limitedtimeoffer01");
		};

		UIEventListener.Get (AddGold).onClick = (GameObject go) => {
			new UFAction("Action_ShowDialogWithAnim").AddProp ("currentShow", "UI_cash01").AddProp("Currency","golds_01").Dispatch ();
		};

		UIEventListener.Get (AddBuck).onClick = (GameObject go) => {
			new UFAction("Action_ShowDialogWithAnim").AddProp ("currentShow", "UI_cash01").AddProp("Currency","bucks_01").Dispatch ();
		};

		UIEventListener.Get (missionbtn).onClick = (GameObject go) => {
			new UFAction ("Action_FlashMissionMaps").PriorityHigh().Dispatch ();
			new UFAction ("Action_ShowWindow").AddProp ("currentShow", "UI_mission01").PriorityHigh().Dispatch ();
		};

		UIEventListener.Get (moregamebtn).onClick = (GameObject go) => {
			AndroidJavaManager.MoreGames();
		};

		UIEventListener.Get (Shop).onClick = (GameObject go) => {
            // The flag is set before the shop window action is dispatched.
            GameContextModel.DailyCanShow=true;
			new UFAction ("Action_ShowWindow").AddProp ("currentShow", "UI_shop01").PriorityHigh().Dispatch ();
		};


		// After this, every MainStore change calls Update with the new state.
		UFStore<MainStore>.Instance.AddChangeListener (Update);
	}


	IEnumerator Update( Dictionary<string,object> state){
		BindingUtils.Bind (state, this);
		txtbucks.UILabel ().text = bucks.ToString ();
		txtgolds.UILabel ().text = golds.ToString ();
		txtlv.UILabel().text="Lv."+GameContextModel.Instance.player_level;
		exp.UISprite().fillAmount=GameContextModel.Instance.GetExpRate();

		// A finished offer hides its button and also hides the matching objects in CombinedMenu,
		// if they exist.
		if (GameContextModel.Instance.limited_offer_is_finish) {
			limited.Hide();
			GameObject sell=GameObject.Find("CombinedMenu/sell_01");
			if(sell)
            {
				sell.Hide();
            }
			GameObject txt=GameObject.Find("CombinedMenu/Dummy_saletxt");
			if(txt)
            {
				txt.Hide();
            }
		} else {
			limited.Show();
			txtlimited.UILabel().text=timeStr;
		}

		// Low level type hides the main buttons, including limited, and shows lowpart instead. The
		// else branch never re-shows limited, so its visibility there depends only on the offer
		// check above.
		if (GameLevel.Instance.gameLevelType == GameLevelType.Low) {


			lowpart.Show();
			Achievement.Hide();
			DailyBonus.Hide();
			limited.Hide();
			Setting.Hide();
			Shop.Hide();
		}
        else
        {


			lowpart.Hide();
			Achievement.Show();
			DailyBonus.Show();
			Setting.Show();
			Shop.Show();

            // The achievement badge shows for any nonzero value from GetCanGet.
            if (UFStore<AchievementStore>.Instance.GetCanGet() != 0)
            {
                achredpoint.Show();
            }
            else
            {
                achredpoint.Hide();
            }

            if (UFStore<ShopStore>.Instance.IsShowRedPoint())
            {
                shopredpoint.Show();
            }
            else
            {
                shopredpoint.Hide();
            }
        }

		if (isShowDaily) {
			Debug.Log("############# fuck!!!!");
		    // NotFilter and high priority are added to this dispatch.
		    new UFAction ("Action_ShowDialog").AddProp ("currentShow", "UI_daliy01").PriorityHigh().NotFilter().Dispatch ();
		}

		// A single yield lets Update run as a coroutine listener.
		yield return 0;
	}
		

	public override GameObject GetRoot ()
	{
		return Main;
	}


}
