/*
 * Runs the end-of-mission result screen. Init finds the screen's child objects under UIRoot, wires
 * each button to dispatch loading actions, and subscribes BalanceOnUpdate to BalanceStore. On each
 * store change, BalanceOnUpdate binds the [Binding] fields from the state dictionary and sets
 * which buttons show according to result. Only when isFlash is set does it go on to play a
 * frame-by-frame sequence: title bars, a star for each passed task, the experience bar, then
 * handle_cash and, on success, handle_bag, and finally the buttons and any follow-up dialogs.
 * Experience and bucks are credited to GameContextModel inside that sequence, so they are applied
 * only on the isFlash path.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BalanceUIHolder : UFUIHolder<BalanceUIHolder>
{
	/// <summary>
	/// The UI_failandsuccess01 object; GetRoot returns it, and every other lookup in Init searches
	/// beneath it.
	/// </summary>
	private GameObject root;
	private GameObject back;
	private GameObject retry;
	private GameObject restart;
	private GameObject upgrade;
	private GameObject ok;
	private GameObject missiontitlebg01;
	private GameObject missiontitlebg02;
	private GameObject txttitle;
	private GameObject missiontitle;
	private GameObject goshop;
	private GameObject common;
    public GameObject buttons;
	private GameObject star01;
	private GameObject star02;
	private GameObject star03;
	private GameObject txttaskname01;
	private GameObject txttaskname02;
	private GameObject txttaskname03;
	private GameObject bag;
	private GameObject cash;
	private GameObject txtcashvalue;
	private GameObject txtbagvalue;
	private GameObject exp01;
	private GameObject txtexpvalue;
	private GameObject bagmask;
	private GameObject cashmask;
	private GameObject titlemask;
	private GameObject Halo01;
	private GameObject Halo02;
	private GameObject Halo03;
	private GameObject flash;
	private GameObject missionlight01;
	private GameObject missionlight02;
	
	/// <summary>
	/// Mission outcome from the store: true picks the success buttons, yellow title and star
	/// reveal; false picks the failure buttons and red title.
	/// </summary>
	[Binding]
	private bool result;
	
	[Binding]
	private MissionInfoModel currentMission;
	
	[Binding]
	private MissionInfoModel nextMission;
	
	[Binding]
	private int bucks;
	
	[Binding]
	private int exp;
	
	/// <summary>
	/// When false, BalanceOnUpdate stops after setting button visibility, so no animation plays and
	/// neither AddExp nor handle_cash's AddBucks runs.
	/// </summary>
	[Binding]
	private bool isFlash;
	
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
	
	/// <summary>
	/// Number of boxes earned; handle_bag counts up to it and goshop appears only when it is above
	/// zero.
	/// </summary>
	[Binding]
	private int boxCount;
	
	[Binding]
	private bool	isPackageFull;
	
	public BalanceUIHolder()
	{
	}
	
	public override void Init()
	{
		GameObject ui_root = GameObject.Find("UIRoot");
		// root must be assigned before the GetRoot calls below, since each of them searches under
		// it.
		root  			 = ui_root.FindChild("UI_failandsuccess01");
		
		back 			 = GetRoot().FindChild("back");
		retry 			 = GetRoot().FindChild("retry");
		restart 		 = GetRoot().FindChild("restart");
		ok 				 = GetRoot().FindChild("ok_button");
		common 			 = GetRoot().FindChild("common");
		upgrade 		 = GetRoot().FindChild("upgrade");
		missiontitlebg01 = GetRoot().FindChild("missiontitlebg01");
		missiontitlebg02 = GetRoot().FindChild("missiontitlebg02");
		txttitle 		 = GetRoot().FindChild("txttitle");
		missiontitle 	 = GetRoot().FindChild("missiontitle");
		star01 			 = GetRoot().FindChild("star01");
		star02 			 = GetRoot().FindChild("star02");
		star03 			 = GetRoot().FindChild("star03");
		txttaskname01 	 = GetRoot().FindChild("txttaskname01");
		txttaskname02 	 = GetRoot().FindChild("txttaskname02");
		txttaskname03 	 = GetRoot().FindChild("txttaskname03");
		buttons 		 = GetRoot().FindChild("buttons");
		bag 			 = GetRoot().FindChild("bag");
		cash 			 = GetRoot().FindChild("cash");
		txtcashvalue 	 = GetRoot().FindChild("txtcashvalue");
		txtbagvalue 	 = GetRoot().FindChild("txtbagvalue");
		txtexpvalue 	 = GetRoot().FindChild("txtexpvalue");
		exp01 	 		 = GetRoot().FindChild("exp01");
		bagmask 		 = GetRoot().FindChild("bagmask");
		cashmask 		 = GetRoot().FindChild("cashmask");
		titlemask 		 = GetRoot().FindChild("titlemask");
		Halo01			 = GetRoot().FindChild("Halo01"); 
		Halo02			 = GetRoot().FindChild("Halo02"); 
		Halo03			 = GetRoot().FindChild("Halo03");
		flash 		 	 = GetRoot().FindChild("flash");
		goshop 		 	 = GetRoot().FindChild("goshop");
		missionlight01	 = GetRoot().FindChild("missionlight01");
		missionlight02	 = GetRoot().FindChild("missionlight02");
		
		// The title mask stays hidden until the title sweep in BalanceOnUpdate shows it.
		titlemask.Hide();
		
		// Returns to the Menu scene with the mission map shown after loading.
		UIEventListener.Get(back).onClick = (GameObject go)=>{
			new UFAction("Action_FlashMissionMaps").PriorityHigh().Dispatch();
			new UFAction("Action_BeforeLoading").PriorityHigh().Dispatch();
			new UFAction("Action_Loading")
				.AddProp("showAfterLoading","UI_mission01")
				.AddProp("sceneName","Menu")
				.AddProp("useTap",false)
				.AddProp("isInGame",false)
				.PriorityHigh().Dispatch();
		};
		
		UIEventListener.Get(goshop).onClick = (GameObject go)=>{
			new UFAction("Action_BeforeLoading").PriorityHigh().Dispatch();
			new UFAction("Action_Loading")
				.AddProp("showAfterLoading","UI_shop01")
				.AddProp("sceneName","Menu")
				.AddProp("useTap",false)
				.AddProp("isInGame",false)
				.PriorityHigh().Dispatch();
		};
		
		UIEventListener.Get(upgrade).onClick = (GameObject go)=>{
			new UFAction("Action_BeforeLoading").PriorityHigh().Dispatch();
			new UFAction("Action_Loading")
				.AddProp("showAfterLoading","UI_weapon01")
				.AddProp("sceneName","Menu")
				.AddProp("useTap",false)
				.AddProp("isInGame",false)
				.PriorityHigh().Dispatch();
		};
		
		// Restart and retry do the same thing: set currentMission as the active mission and reload
		// the Main scene into the shooting UI.
		UIEventListener.Get(restart).onClick = (GameObject go)=>{
			GameContextModel.Instance.current_mission_ID = currentMission.ID;
			new UFAction("Action_BeforeLoading").PriorityHigh().Dispatch();
			new UFAction("Action_Loading")
				.AddProp("showAfterLoading","UI_shooting01")
				.AddProp("sceneName","Main")
				.AddProp("useTap",true)
				.AddProp("isInGame",true)
				.PriorityHigh().Dispatch();
		};
		
		UIEventListener.Get(retry).onClick = (GameObject go)=>{
			GameContextModel.Instance.current_mission_ID = currentMission.ID;
			new UFAction("Action_BeforeLoading").PriorityHigh().Dispatch();
			new UFAction("Action_Loading")
				.AddProp("showAfterLoading","UI_shooting01")
				.AddProp("sceneName","Main")
				.AddProp("useTap",true)
				.AddProp("isInGame",true)
				.PriorityHigh().Dispatch();
		};
		
		UIEventListener.Get(ok).onClick = (GameObject go)=>{
			
			// If currentMission is the last entry of MissionInfo.Data, go back to the menu;
			// otherwise start nextMission. With 10 missions, index 9 goes to the menu and index 4
			// loads nextMission.
			if(StaticDataManager.Instance.MissionInfo.Data.IndexOf(currentMission)==StaticDataManager.Instance.MissionInfo.Data.Count-1)
			{
				new UFAction("Action_FlashMissionMaps").PriorityHigh().Dispatch();
				new UFAction("Action_BeforeLoading").PriorityHigh().Dispatch();
				new UFAction("Action_Loading").
					AddProp("showAfterLoading","UI_mission01").
					AddProp("sceneName","Menu").
					AddProp("useTap",false).
					AddProp("isInGame",false).
					PriorityHigh().Dispatch();
			}
			else
			{
				GameContextModel.Instance.current_mission_ID = nextMission.ID;
				new UFAction("Action_BeforeLoading").PriorityHigh().Dispatch();
				new UFAction("Action_Loading").
					AddProp("showAfterLoading","UI_shooting01").
					AddProp("sceneName","Main").
					AddProp("useTap",true).
					AddProp("isInGame",true).
					PriorityHigh().Dispatch();
			}
		};
		
		// Every child reference above is assigned before this registration, so store updates
		// always find them set.
		BalanceStore.Instance.AddChangeListener(this.BalanceOnUpdate);

	}
	
	/// <summary>
	/// Coroutine run on each BalanceStore change; the state dictionary fills the [Binding] fields
	/// before anything reads them.
	/// </summary>
	public IEnumerator BalanceOnUpdate (Dictionary<string, object> state)
	{
		BindingUtils.Bind(state, this);
		
		if(result)
		{
			back.Show();
			ok.Show();
			restart.Show();
			retry.Hide();
			upgrade.Hide();
			missionlight01.Show();
			missionlight02.Show();
		}
		else
		{
			back.Show();
			ok.Hide();
			restart.Hide();
			upgrade.Show();
			retry.Show();
			missionlight01.Hide();
			missionlight02.Hide();
		}
		
		// On a low run level the upgrade button stays hidden whatever the result.
		if(AIContext.Instance.runLevel==RunLevel.Low)
		{
			upgrade.Hide();
		}
	
		if(!isFlash)
		{
			yield break;
		}
		
		txttitle.Hide();
		bag.Hide();
		cash.Hide();
		bagmask.Hide();
		cashmask.Hide();
		goshop.Hide();
		// The title bars are collapsed to zero size so the sweep below grows them from nothing.
		missiontitlebg01.GetCachedComponent<UIStretch>().relativeSize = Vector2.zero;
		missiontitlebg02.GetCachedComponent<UIStretch>().relativeSize = Vector2.zero;
		missiontitlebg01.Hide();
		missiontitlebg02.Hide();
		
		float t = 0;
		
		titlemask.Show();
		flash.Hide();
		
		txtexpvalue.UILabel().text = string.Empty;
		
		// Captured before AddExp runs, so it is the bar's starting fill for the experience
		// animation.
		float current_rate = GameContextModel.Instance.GetExpRate();
		
		exp01.UISprite().fillAmount = current_rate;
		
		// The flash marker's x offset tracks the bar's fill, and both are advanced by the same
		// step later.
		flash.GetCachedComponent<UIAnchor>().relativeOffset.x = current_rate;
		
		txttaskname01.UILabel().text = task1.description;
		txttaskname02.UILabel().text = task2.description;
		txttaskname03.UILabel().text = task3.description;
		
		if(result)
		{
			txttitle.UILabel().text  = "MISSION COMPLETE";
			txttitle.UILabel().color = Color.yellow;
			missiontitlebg01.UISprite().color = Color.yellow;
			missiontitlebg02.UISprite().color = Color.yellow;
		}
		else
		{
			txttitle.UILabel().text = "MISSION FAILED";
			txttitle.UILabel().color = Color.red;
			missiontitlebg01.UISprite().color = Color.red;
			missiontitlebg02.UISprite().color = Color.red;
			
			retry.Show();
			restart.Hide();
			ok.Hide();
			back.Show();

		}
		
		// t grows by 0.05 before each Lerp, so the sweep takes about 20 frames; Mathf.Lerp clamps
		// t above 1, so the last frame reaches full size.
		while(t<=1)
		{
			t+=0.05f;
			titlemask.GetCachedComponent<UIStretch>().relativeSize = new Vector2(Mathf.Lerp(0,1,t),0.01f);
			
			missiontitlebg01.GetCachedComponent<UIStretch>().relativeSize = new Vector2(Mathf.Lerp(0,0.5f,t),0.01f);
			missiontitlebg02.GetCachedComponent<UIStretch>().relativeSize = new Vector2(Mathf.Lerp(0,0.5f,t),0.01f);
			yield return null;
		}
		
		missiontitlebg01.Show();
		missiontitlebg02.Show();
		titlemask.Hide();
		t=0;
		
		// Splits the two bars vertically to +0.08 and -0.08 over about ten frames.
		while(t<=1)
		{
			t+=0.1f;
			
			missiontitlebg01.GetCachedComponent<UIAnchor>().relativeOffset = new Vector2(0,Mathf.Lerp(0f,0.08f,t));
			missiontitlebg02.GetCachedComponent<UIAnchor>().relativeOffset = new Vector2(0,Mathf.Lerp(0f,-0.08f,t));
			yield return null;
		}
		
		txttitle.Show();
		yield return new SimpleWaitForSeconds(0.1f);
		
		t=0;
		
		while(t<=1)
		{
			t+=0.1f;
			
			missiontitle.GetCachedComponent<UIAnchor>().relativeOffset = new Vector2(0,Mathf.Lerp(0f,0.3f,t));
			yield return null;
		}
		
		yield return new SimpleWaitForSeconds(0.1f);
		
		t=0;
		
		while(t<=1)
		{
			t+=0.1f;
			
			common.GetCachedComponent<UIAnchor>().relativeOffset = new Vector2(0,Mathf.Lerp(-0.8f,0f,t));
			yield return null;
		}
		
		// Stars are revealed only on success, one for each task whose condition AIContext.compile
		// accepts, each followed by its halo particle.
		if(result)
		{	
			if(AIContext.Instance.compile(task1.condition))
			{
				yield return new SimpleWaitForSeconds(0.1f);
				
				t=0;
				
				// The original size is captured once, so the animation curve scales from it
				// instead of compounding frame to frame.
				Vector2 rs = star01.GetCachedComponent<UIStretch>().relativeSize;
				
				while(t<=1)
				{
					t+=0.1f;
					star01.UISprite().spriteName = "star03";
					AnimationCurve ac = star01.GetCachedComponent<UIProperty>().animationCurve;
					star01.GetCachedComponent<UIStretch>().relativeSize = new Vector2(ac.Evaluate(t)*rs.x,ac.Evaluate(t)*rs.y);
					yield return null;
				}
				
				Halo01.GetCachedComponent<UnscaledTimeParticle>().PlayOnce();
			}
			
			
			if(AIContext.Instance.compile(task2.condition))
			{
				yield return new SimpleWaitForSeconds(0.1f);
				
				t=0;
				
				Vector2 rs = star02.GetCachedComponent<UIStretch>().relativeSize;
				
				while(t<=1)
				{
					t+=0.1f;
					star02.UISprite().spriteName = "star03";
					AnimationCurve ac = star02.GetCachedComponent<UIProperty>().animationCurve;
					star02.GetCachedComponent<UIStretch>().relativeSize = new Vector2(ac.Evaluate(t)*rs.x,ac.Evaluate(t)*rs.y);
					yield return null;
				}
				
				Halo02.GetCachedComponent<UnscaledTimeParticle>().PlayOnce();
				
			}
			
			if(AIContext.Instance.compile(task3.condition))
			{
				yield return new SimpleWaitForSeconds(0.1f);
				
				t=0;
				
				Vector2 rs = star03.GetCachedComponent<UIStretch>().relativeSize;
				
				while(t<=1)
				{
					t+=0.1f;
					star03.UISprite().spriteName = "star03";
					AnimationCurve ac = star03.GetCachedComponent<UIProperty>().animationCurve;
					star03.GetCachedComponent<UIStretch>().relativeSize = new Vector2(ac.Evaluate(t)*rs.x,ac.Evaluate(t)*rs.y);
					yield return null;
				}
				
				Halo03.GetCachedComponent<UnscaledTimeParticle>().PlayOnce();
			}
			
			
		}
		
		int levels = 0;
		float xp_num = GameContextModel.Instance.exp_current;
		float cxp = 0;
		
		// Fill added to the bar per frame; a full bar takes 50 frames.
		float v = 0.02f;
		
		yield return null;
		
		// Credits the experience and returns how many levels were gained; afterwards exp_current
		// and GetExpRate reflect the new state.
		levels = GameContextModel.Instance.AddExp(exp);
		
		flash.Show();
		SoundManager.Instance.PlayLoop(SoundManager.Instance.fx_xp);
		
		// No level gained: the bar moves from current_rate to limit_rate. offset is the frame
		// count and mv the experience shown per frame, so the counter reaches exp about when the
		// bar does. Example: 0.3 to 0.5 gives 10 frames; with exp 100, mv is 10.
		if(levels == 0)
		{
			int xp_num_limit = GameContextModel.Instance.exp_current;
			float limit_rate = GameContextModel.Instance.GetExpRate();
			float offset =(limit_rate - current_rate) / v;
			
			float mv = exp / offset;
			
			// When exp and offset are both zero, 0/0 gives NaN, so the counter step is set to 0
			// instead.
			if(float.IsNaN(mv))
			{
				mv = 0;
			}
			
			while(true)
			{
				
				xp_num+=mv;
				cxp+=mv;
				
				// Caps the shown gain so float steps never display more than exp.
				if( cxp > exp)
				{
					cxp = exp;
				}
				
				txtexpvalue.UILabel().text = "+ "+cxp.ToString("0");
				
				if(xp_num>xp_num_limit)
				{
					xp_num=xp_num_limit;
				}
				
				flash.GetCachedComponent<UIAnchor>().relativeOffset.x+=v;
				exp01.UISprite().fillAmount += v;
				
				// Snaps the fill to exactly limit_rate and ends the animation.
				if(exp01.UISprite().fillAmount >=limit_rate)
				{
					exp01.UISprite().fillAmount = limit_rate;
					break;
				}
				
				yield return null;
			}
			
			
		}else if(levels == 1)
		{
			// One level gained: the bar fills to 1, resets, then fills to limit_rate, and offset
			// counts frames across both legs. Example: from 0.8 to 0.2 gives (0.2 + 0.2) / 0.02 =
			// 20 frames; with exp 200, mv is 10.
			int xp_num_limit = GameContextModel.Instance.exp_current;
			float limit_rate = GameContextModel.Instance.GetExpRate();
			float offset =(limit_rate+(1-current_rate)) / v;
			float mv = exp / offset;
			
			if(float.IsNaN(mv))
			{
				mv = 0;
			}
			
			while(true)
			{
				xp_num+=mv;
				
				cxp+=mv;
				
				if( cxp > exp)
				{
					cxp = exp;
				}
				
				txtexpvalue.UILabel().text = "+ "+cxp.ToString("0");
				
				
				flash.GetCachedComponent<UIAnchor>().relativeOffset.x+=v;
				exp01.UISprite().fillAmount+=v;
				
				if(exp01.UISprite().fillAmount >=1)
				{
					exp01.UISprite().fillAmount = 1;
					break;
				}
				
				yield return null;
			}
			
			// Wraps the bar and flash marker back to empty for the second leg.
			exp01.UISprite().fillAmount = 0;
			flash.GetCachedComponent<UIAnchor>().relativeOffset.x = 0;
			
			while(true)
			{
				xp_num+=mv;
				
				if(xp_num>xp_num_limit)
				{
					xp_num=xp_num_limit;
				}
				
				cxp+=mv;
				
				if( cxp > exp)
				{
					cxp = exp;
				}
				
				txtexpvalue.UILabel().text = "+ "+cxp.ToString("0");
				
				flash.GetCachedComponent<UIAnchor>().relativeOffset.x+=v;
				exp01.UISprite().fillAmount+=v;
				if(exp01.UISprite().fillAmount >=limit_rate)
				{
					exp01.UISprite().fillAmount = limit_rate;
					break;
				}
				
				yield return null;
			}
		}else if(levels >1)
		{
			
			// Several levels gained: only the final partial level is animated, from empty to
			// limit_rate. offset is truncated to whole frames, so a limit of 0.35 gives 17.
			exp01.UISprite().fillAmount = 0;
			flash.GetCachedComponent<UIAnchor>().relativeOffset.x = 0;
			int xp_num_limit = GameContextModel.Instance.exp_current;
			float limit_rate = GameContextModel.Instance.GetExpRate();
			float offset =(int)(limit_rate / v);
			float mv = exp / offset;
			
			if(float.IsNaN(mv))
			{
					mv = 0;
			}
			
			while(true)
			{
				xp_num+=mv;
				
				if(xp_num>xp_num_limit)
				{
					xp_num=xp_num_limit;
				}
				
				cxp+=mv;
				
				if( cxp > exp)
				{
					cxp = exp;
				}
				
				txtexpvalue.UILabel().text = "+ "+cxp.ToString("0");
				
				flash.GetCachedComponent<UIAnchor>().relativeOffset.x+=v;
				exp01.UISprite().fillAmount+=v;
				
				if(exp01.UISprite().fillAmount >=limit_rate)
				{
					exp01.UISprite().fillAmount = limit_rate;
					break;
				}
				
				yield return null;
			}	
		}
		
		// Ends the looping experience sound started when the bar began to fill.
		flash.Hide();
		SoundManager.Instance.StopLoop(SoundManager.Instance.fx_xp);
		
		// Cash and then bag run one after the other, each awaited to completion; the bag is shown
		// only on success.
		yield return UFDispatcher.RunCoroutine(handle_cash());
		if(result)
		{
			yield return UFDispatcher.RunCoroutine(handle_bag());
		}
		
		t=0;
		
		while(t<=1)
		{
			t+=0.1f;
			buttons.GetCachedComponent<UIAnchor>().relativeOffset = new Vector2(0,Mathf.Lerp(-1f,0f,t));
			yield return null;
		}
		
		// The level-up dialog is raised only after the buttons have slid into place.
		if(levels>0)
		{
			new UFAction("Action_ShowDialogWithAnim").
			AddProp("currentShow","UI_levelup01").NotFilter().PriorityHigh().Dispatch();
		}
		
		// is_rate is set before dispatching, so this dialog is raised at most once while the flag
		// stays set.
		if(!GameContextModel.Instance.is_rate&&AIContext.Instance.runLevel == RunLevel.High)
		{
			GameContextModel.Instance.is_rate = true;
			new UFAction("Action_ShowDialogWithAnim").
			AddProp("currentShow","UI_enjoy01").NotFilter().PriorityHigh().Dispatch();
		}
		
		// The shop shortcut needs a high run level, no tutorial, a success and at least one box;
		// in every other case it stays hidden.
		if(AIContext.Instance.runLevel == RunLevel.High && !AIContext.Instance.IsTut)
		{
			if(boxCount>0 && result)
			{
				goshop.Show();
			}
			else
			{
				goshop.Hide();
			}
		}
		else
		{
			goshop.Hide();
		}
		
		
	}
	
	/// <summary>
	/// With boxCount 0, bag and mask are hidden, but the fades still run on the hidden objects and
	/// the counter loop ends at once.
	/// </summary>
	private IEnumerator handle_bag()
	{
		bagmask.Show();
		bag.Show();
		if(boxCount==0)
		{
			bag.Hide();
			bagmask.Hide();
		}
		
		bag.GetCachedComponent<UIWidget>().alpha = 0;
		bagmask.UISprite().alpha = 0;
		
		float t = 0;
		
		// The mask grows from zero to this captured original size while fading in.
		Vector2 rs = bagmask.GetCachedComponent<UIStretch>().relativeSize;
		
		while(t<=1)
		{
			t+=0.1f;
			bagmask.UISprite().alpha = t;
			bagmask.GetCachedComponent<UIStretch>().relativeSize = new Vector2(Mathf.Lerp(0,1,t)*rs.x,Mathf.Lerp(0,1,t)*rs.y);
			yield return null;
		}
		
		t=0;
		
		// Crossfades: the mask fades out as the bag icon fades in over about ten frames.
		while(t<=1)
		{
			t+=0.1f;
			
			bagmask.UISprite().alpha = 1-t;
			bag.GetCachedComponent<UIWidget>().alpha = t;
			
			yield return null;
		}
		
		int bag_num = 0;
		int bag_num_limit = boxCount;
		
		txtbagvalue.UILabel().text = string.Empty;
		
		// Counts up by one per frame, so boxCount 5 takes five frames to show "X 5".
		while(bag_num<bag_num_limit)
		{
			bag_num++;
			txtbagvalue.UILabel().text = "X "+bag_num;
			yield return null;
		}
		
	}
	
	
	/// <summary>
	/// Fades in the cash icon and counts the bucks label up, with a looping number sound playing
	/// while it runs.
	/// </summary>
	private IEnumerator handle_cash()
	{
		cashmask.Show();
		cash.Show();
		
		cash.GetCachedComponent<UIWidget>().alpha = 0;
		cashmask.UISprite().alpha = 0;
		
		// Bucks are credited at the start, before any animation, so the balance is updated even if
		// the coroutine is cut short.
		GameContextModel.Instance.AddBucks(bucks);
		
		float t = 0;
		
		SoundManager.Instance.PlayLoop(SoundManager.Instance.fx_number);
		
		Vector2 rs = cashmask.GetCachedComponent<UIStretch>().relativeSize;
		
		while(t<=1)
		{
			t+=0.1f;
			
			cashmask.UISprite().alpha = t;
			cashmask.GetCachedComponent<UIStretch>().relativeSize = new Vector2(Mathf.Lerp(0,1,t)*rs.x,Mathf.Lerp(0,1,t)*rs.y);
			
			yield return null;
		}
		
		t=0;
		
		while(t<=1)
		{
			t+=0.1f;
			
			cashmask.UISprite().alpha = 1-t;
			cash.GetCachedComponent<UIWidget>().alpha = t;
			
			yield return null;
		}
		
		int cash_num = 0;
		int cash_num_limit = bucks;
		
		while(cash_num<cash_num_limit)
		{
			// The step is a tenth of the total, at least 1, so large amounts finish in about ten
			// frames. Example: 250 gives step 25 and ten frames; 7 gives step 1 and seven frames.
			int step = cash_num_limit / 10;
			if(step<=1)
			{
				step = 1;
			}
			
			cash_num+=step;
			
			// Clamps overshoot: 255 gives step 25, and the eleventh step would reach 275, so it is
			// set to 255.
			if(cash_num> cash_num_limit)
			{
				cash_num = cash_num_limit;
			}
			
			txtcashvalue.UILabel().text = "X "+cash_num;
			
			yield return null;
		}
		
		// Also covers bucks of zero or less, where the loop never runs and the label reads "X 0".
		txtcashvalue.UILabel().text = "X "+cash_num;
		SoundManager.Instance.StopLoop(SoundManager.Instance.fx_number);
	}
	
	

	

	
	/// <summary>
	/// Returns the object found in Init; it stays null until Init has run.
	/// </summary>
	public override GameObject GetRoot ()
	{
		return root;
	}

}
