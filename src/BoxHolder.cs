/***
 * 
 * Holder:Box
 * 
 * */

using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Shows the contents of an opened box one entry at a time. OnUpdate reruns on each BoxStore
/// change: it binds the state, drops and opens a 3D box when showBox is set, then flies the current
/// entry into a money or weapon panel when showFly is set. Tapping the background asks for the next
/// entry or closes the window.
/// </summary>
public class BoxHolder : UFUIHolder<BoxHolder>
{
	// Holds
	private GameObject root;

	private GameObject boxpart;
	private GameObject box;
	private GameObject txttap;
	private GameObject _bg;
	private GameObject redpoint;
	private GameObject txtpointcount;

	private GameObject flygun;
	private GameObject flymoney;

	private GameObject bgpart;
	private GameObject gunpart;
	private GameObject gun;
	private GameObject gunlight;
	private GameObject txtname;
	private GameObject txtcount;
	private GameObject star01;
	private GameObject star02;
	private GameObject star03;
	private GameObject progress;
	private GameObject txtpartinfo;
	private GameObject moneypart;
	private GameObject txtmoneycount;
	private GameObject txtmoneyname;
	private GameObject moneyicon;
	private GameObject box_lock2;
	private GameObject box_top;
	private GameObject box3D;
	private GameObject light;
	private GameObject flashlight;
	// Binding
	[Binding]
	List<Tuple<int ,ItemInfoModel,int,int>> boxState = new List<Tuple<int ,ItemInfoModel,int, int>>();
	[Binding]
	bool showBox;
	[Binding]
	int thingNum;
	[Binding]
	ItemInfoModel item;
	[Binding]
	int index;
	[Binding]
	bool showFly;

	/// <summary>
	/// Set by the first closing tap and cleared by the next OnUpdate, so repeated taps while
	/// closing dispatch only one navigation action.
	/// </summary>
	private bool closing;
	public override void Init()
	{
		// root is assigned first because every other lookup here goes through GetRoot.
		root = GameObject.Find("UIRoot").FindChild("UI_box01");
		boxpart = GetRoot().FindChild("boxpart");
		box = GetRoot().FindChild("box");
		txttap = GetRoot().FindChild("txttap");
		_bg = GetRoot().FindChild("_bg");
		redpoint = GetRoot().FindChild("redpoint");
		txtpointcount = GetRoot().FindChild("txtpointcount");
		flygun = GetRoot().FindChild("flygun");
		flymoney = GetRoot().FindChild("flymoney");
		gunpart = GetRoot().FindChild("gunpart");
		gun = GetRoot().FindChild("gun");
		gunlight = GetRoot().FindChild("gunlight");
		txtname = GetRoot().FindChild("txtname");
		txtcount = GetRoot().FindChild("txtcount");
		progress = GetRoot().FindChild("progress");
		txtpartinfo = GetRoot().FindChild("txtpartinfo");
		star01 = GetRoot().FindChild("star01");
		star02 = GetRoot().FindChild("star02");
		star03 = GetRoot().FindChild("star03");
		moneypart = GetRoot().FindChild("moneypart");
		txtmoneycount = GetRoot().FindChild("txtmoneycount");
		txtmoneyname = GetRoot().FindChild("txtmoneyname");
		moneyicon = GetRoot().FindChild("moneyicon");
		flashlight = GetRoot().FindChild("flashlight");
		bgpart = GetRoot().FindChild("bgpart");

		UIEventListener.Get(_bg).onClick = (go) => {
			// On the last entry the tap leaves the window; otherwise it asks the store for the
			// next entry.
			if(boxState != null && index == boxState.Count -1)
			{
				Debug.Log ("###UIRouter.Instance.GetPrevShow():" + UIRouter.Instance.GetPrevShow());
				// When the previous window is either of these two, the tap goes to UI_main01
				// instead of stepping back through history.
				if(UIRouter.Instance.GetPrevShow()=="UI_limitedtimeoffer01")
				{
					if(closing)return;
					closing = true;
					new UFAction("Action_ShowWindow").AddProp("currentShow","UI_main01").PriorityHigh().Dispatch();
					// The model and light are destroyed so that OnUpdate spawns fresh ones the
					// next time a box is shown.
					if(box3D)
					{
						GameObject.DestroyImmediate(box3D);
						box3D = null;
					}
					if(light)
					{
						GameObject.DestroyImmediate(light);
						light = null;
					}
				}
				else if(UIRouter.Instance.GetPrevShow()=="UI_daliy01")
				{
					if(closing)return;
					closing = true;
					new UFAction("Action_ShowWindow").AddProp("currentShow","UI_main01").PriorityHigh().Dispatch();
					if(box3D)
					{
						GameObject.DestroyImmediate(box3D);
						box3D = null;
					}
					if(light)
					{
						GameObject.DestroyImmediate(light);
						light = null;
					}
				}
				else 
				{
				if(closing)return;
				closing = true;
				new UFAction("Action_HistroyBack").PriorityHigh().Dispatch();
				if(box3D)
				{
					GameObject.DestroyImmediate(box3D);
					box3D = null;
				}

				if(light)
				{
					GameObject.DestroyImmediate(light);
					light = null;
				}
				}
			}
			else
			new UFAction("Action_BoxNextThing").PriorityHigh().Dispatch();

		};
		// From here on, every change emitted by BoxStore reruns OnUpdate with the new state.
		UFStore<BoxStore>.Instance.AddChangeListener(OnUpdate);
	}

	IEnumerator OnUpdate(Dictionary<string,object> state)
	{
		BindingUtils.Bind(state,this);
		// A new state allows tapping again after a close was started.
		closing = false;

		// The box model is spawned once and then reused. On a 1080-pixel-wide screen it is scaled
		// by 1080 / 200 = 5.4.
		if(!box3D)
		{
			box3D = _Spawner.Spawn(item.model,Vector3.zero,Quaternion.identity);
			box3D.transform.parent = box.transform;
			box3D.transform.localPosition = new Vector3(0,-40,0);
			box3D.transform.localEulerAngles = new Vector3(0.8f,-162f,0);
			box3D.transform.localScale = Vector3.one * Screen.width / 200;
			// These parts are searched only after the model sits under box, so pieces of the
			// spawned model can be found.
			box_lock2 = GetRoot().FindChild("box_lock2");
			box_top = GetRoot().FindChild("box_top");
		}

		// All fly and result widgets start hidden on each update; the branches below show only
		// what the current entry needs.
		flygun.Hide();
		flymoney.Hide();
		gunpart.Hide();
		moneypart.Hide();

		if(showBox)
		{
			boxpart.transform.localPosition = Vector3.zero;
			boxpart.Show();
			// Lock and lid are reset to closed first. 270 degrees on the lid is the same angle as
			// the -90 its opening tween starts from.
			box_lock2.transform.localEulerAngles = new Vector3(90,0,0);
			box_top.transform.localEulerAngles = new Vector3(270,0,0);

			bgpart.Hide();
			redpoint.Hide();
			txttap.UILabel().alpha = 0;
			// Each loop adds a fixed step to t per frame: 0.04 takes about 25 frames and 0.1 about
			// 10. Here the box falls from y 500 to 0, following the curve on box's UIProperty.
			float t = 0f;
			while (t < 1)
			{
				t += 0.04f;
				box.transform.SetLocalPositionY(Mathf.Lerp(500,0,box.GetCachedComponent<UIProperty>().animationCurve.Evaluate(t)));
				yield return null;
			}
			txttap.UILabel().alpha = 1;

			t = 0f;
			while (t < 1)
			{
				t += 0.1f;
				// The lock swings linearly from 90 to 270 degrees; the lid then opens from -90 to
				// -165 along the curve.
				box_lock2.transform.localEulerAngles = new Vector3(Mathf.Lerp(90,270,t),0,0);
				yield return null;
			}
			t = 0f;
			while (t < 1)
			{
				t += 0.1f;
				box_top.transform.localEulerAngles = new Vector3(Mathf.Lerp(-90,-165,box.GetCachedComponent<UIProperty>().animationCurve.Evaluate(t)),0,0);
				yield return null;
			}
			yield return new  SimpleWaitForSeconds(0.3f);

			t = 0f;
			while (t < 1)
			{
				t += 0.05f;
				// Enabling the anchor lets relativeOffset place boxpart. x moves toward -0.25
				// times the curve value, sliding the box aside.
				boxpart.GetCachedComponent<UIAnchor>().enabled = true;
				boxpart.GetCachedComponent<UIAnchor>().relativeOffset= new Vector2(box.GetCachedComponent<UIProperty>().animationCurve.Evaluate(t)*-0.25f,0);
				yield return null;
			}

			bgpart.Show();
			t = 0f;
			while (t < 1)
			{
				t += 0.1f;
				bgpart.GetCachedComponent<UIWidget>().alpha = t;
				yield return null;
			}
			// Like box3D, the glow is spawned only once, under the model, and removed with it on
			// close.
			if(!light)
			{
				light = _Spawner.Spawn("_SkillEffect/boxlight");
				light.transform.parent = box3D.transform;
				light.transform.localScale = Vector3.one;
				light.transform.localPosition = Vector3.zero;

			}
		}

		if(showFly)
		{
			// The badge counts the entries left after this one: thingNum 3 shows 2, and thingNum 1
			// hides the badge.
			if(thingNum-1!=0)
			{
				redpoint.Show();
				txtpointcount.UILabel().text=(thingNum-1).ToString();
			}
			else
			{	
				redpoint.Hide();
			}
			if(boxState[index].Item1==1 || boxState[index].Item1==2)
			{

				flymoney.Show();
				flymoney.UISprite().spriteName = boxState[index].Item2.icon;
				float t = 0f;
				// The start position is captured once, so over about 20 frames the icon moves
				// along a fixed line to moneyicon while growing from 0.01 to full scale.
				Vector3 op = flymoney.transform.position;
				while (t < 1)
				{
					t += 0.05f;
					flymoney.transform.localScale = Vector3.Lerp(Vector3.one * 0.01f,Vector3.one,t);
					flymoney.transform.position =  Vector3.Lerp(op,moneyicon.transform.position,t);
					yield return null;
				}
				flymoney.Hide();
				txtmoneyname.UILabel().text = boxState[index].Item2.name;
				txtmoneycount.UILabel().text = "x" + boxState[index].Item3;
				moneyicon.UISprite().spriteName = boxState[index].Item2.icon;
				moneypart.Show();
				t = 0f;
				while (t < 1)
				{
					// A step of 0.01 makes this fade about 100 frames long.
					t += 0.01f;
					moneypart.GetCachedComponent<UIWidget>().alpha =  Mathf.Lerp(0,1,t);
					yield return null;
				}
			}
			else if(boxState[index].Item1==3)
			{

				flygun.Show();
				flygun.transform.localScale = Vector3.one * 0.01f;
				gunlight.UISprite().color = ColorHelper.GetWeaponColorByRank(boxState[index].Item2.rank);
				flygun.UISprite().spriteName = boxState[index].Item2.icon;
				gun.UISprite().spriteName = boxState[index].Item2.icon;
				float t = 0f;
				Vector3 op = flygun.transform.position;
				while (t < 1)
				{
					t += 0.05f;
					flygun.transform.localScale = Vector3.Lerp(Vector3.one * 0.01f,Vector3.one,t);
					flygun.transform.position =  Vector3.Lerp(op,gun.transform.position,t);
					yield return null;
				}
				flygun.Hide();
				gunpart.Show();

				txtcount.UILabel().text = "x" + boxState[index].Item3;
				// count is the number of parts needed for the next level, and 0 reads MAX. With 12
				// held of 10 needed, the flash and progress_02 show; with 4 of 10, progress_03
				// shows.
				int count = InfoModelHelper.GetWeaponCurrentLevelUpPartCount(boxState[index].Item2);
				txtpartinfo.UILabel().text = InfoModelHelper.GetWeaponCount(boxState[index].Item2) + "/" + (count==0 ? "MAX" : count.ToString());
				if(count!=0 && InfoModelHelper.GetWeaponCount(boxState[index].Item2)>= count)
				{
					flashlight.Show();
					progress.UISprite().spriteName = "progress_02";
				}
				else
				{
					flashlight.Hide();
					progress.UISprite().spriteName = "progress_03";
				}

				txtname.UILabel().text = boxState[index].Item2.name;

				// Rank 1 shows one star, rank 2 shows two, and rank 3 shows all three. Stars
				// hidden for an earlier, lower rank are shown again first.
				star01.Show();
				star02.Show();
				if(boxState[index].Item2.rank == 1)
				{
					star01.Hide();
					star02.Hide();
				}
				else if(boxState[index].Item2.rank == 2)
				{
					star01.Hide();
				}
				else if(boxState[index].Item2.rank == 3)
				{

				}
				t = 0f;
				while (t < 1)
				{
					t += 0.01f;
					gunpart.GetCachedComponent<UIWidget>().alpha =  Mathf.Lerp(0,1,t);
					yield return null;
				}
				// The bar animates in its own coroutine, started only after the panel has fully
				// faded in.
				UFDispatcher.RunCoroutine(handleProgress());
			}

		}
	}

	/// <summary>
	/// Counts the bar and label up from the parts held before (Item4) to the current count. With 4
	/// before, 7 now and 10 needed, fill goes from 0.4 to 0.7 and the label from 4/10 to 7/10 over
	/// about 20 frames.
	/// </summary>
	IEnumerator handleProgress()
	{
		int parts =  InfoModelHelper.GetWeaponCurrentLevelUpPartCount(boxState[index].Item2);
		float t = 0f;
		float end = InfoModelHelper.GetWeaponCount(boxState[index].Item2) * 1.0f / parts;
		float start = boxState[index].Item4 * 1.0f / parts;
		float startP = boxState[index].Item4;
		float endP = InfoModelHelper.GetWeaponCount(boxState[index].Item2);
		while (t < 1)
		{
			t += 0.05f;
			// The int cast truncates, so the label steps through whole numbers only.
			txtpartinfo.UILabel().text = (startP + (int)((endP - startP)*t))+ "/" + (parts==0 ? "MAX" : parts.ToString());
			progress.UISprite().fillAmount =  Mathf.Lerp(start,end,t);
			yield return null;
		}
		// With no level left to reach, the bar ends full and the label shows MAX.
		if(parts == 0)
		{
			txtpartinfo.UILabel().text =  (startP + (int)((endP - startP)*t))+ "/" + (parts==0 ? "MAX" : parts.ToString());
			progress.UISprite().fillAmount = 1;
		}
	}
	/// <summary>
	/// Valid only after Init has set root.
	/// </summary>
	public override GameObject GetRoot() {
		return root;
	}
}
