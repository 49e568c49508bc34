/*
 * Keeps a single router that tracks which UI panels are on screen (uiStack) and a back-navigation
 * trail (uiHistory), and answers dispatched actions that show a window or dialog, go back, or load
 * a scene. Each handled action binds its props onto the router's [Binding] fields, rearranges the
 * stack, and calls showTop to hide unlisted holders and show and depth-sort the stacked ones. It
 * then forwards an "Action_HandleViewInside_<name>" action with Next, and ends with EmitChange,
 * which copies the router's bound fields into props and runs every listener in turn.
 * LoadingUIHolder is one listener: it drives the loading screen's labels, spinner and tap button
 * from that state, and dispatches the show and start actions when tapped. FluxMenu, on its first
 * Awake only, registers every holder with its scenes, registers the stores, installs the
 * middleware chain and dispatches the opening actions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIRouter : UFMiddleware
{
	/// <summary>
	/// Created on the first read of Instance and reused after that.
	/// </summary>
	private static UIRouter instance;
	
	/// <summary>
	/// Listeners keyed by a GUID token; callbacksArray is rebuilt after every add and remove so
	/// emitChange walks a fixed snapshot, and it stays null until the first listener is added, in
	/// which case emitChange does nothing.
	/// </summary>
	private Dictionary<string, Func<Dictionary<string, object>, IEnumerator>> callbacks = new Dictionary<string, Func<Dictionary<string, object>, IEnumerator>>();
	private KeyValuePair<string, Func<Dictionary<string, object>, IEnumerator>>[] callbacksArray = null;
	/// <summary>
	/// Filled from the router's [Binding] fields at the start of each emit; the same dictionary is
	/// handed to every listener.
	/// </summary>
	private Dictionary<string, object> props = new Dictionary<string, object>();
	/// <summary>
	/// Panel names on screen, bottom first; the top entry is the active window or dialog.
	/// </summary>
	[Binding] Stack<string> uiStack = new Stack<string>();
	/// <summary>
	/// (name, type) pairs pushed by recordHistroy, with the current panel on top; HistroyBack pops
	/// from here.
	/// </summary>
	Stack<System.Tuple<string, UIType>> uiHistory = new Stack<System.Tuple<string, UIType>>();
	Dictionary<string, UFUIHolder> holders = new Dictionary<string, UFUIHolder>();
	/// <summary>
	/// Per panel, the scene names in which ReInit re-initialises its holder.
	/// </summary>
	Dictionary<string, List<string>> scenes = new Dictionary<string, List<string>>();

	/// <summary>
	/// Panel shown once a non-tap load finishes; also reaches LoadingUIHolder through the emitted
	/// props.
	/// </summary>
	[Binding] string showAfterLoading;

	/// <summary>
	/// These three flags switch the loading screen between progress display and tap-to-start.
	/// </summary>
	[Binding] bool isShowTips = false;
	[Binding] bool isShowCurrentProgress = false;
	[Binding] bool isShowTapToStart = false;

	[Binding] string tips;
	[Binding] string currentProgress;
	
    /// <summary>
    /// Level loaded by Action_Loading after the intermediate "Over" level.
    /// </summary>
    [Binding] string sceneName;

    [Binding] public string currentShow;

	[Binding] bool isInGame;
	[Binding] bool useTap;
	[Binding] bool isIntoGame;

	/// <summary>
	/// When false, recordHistroy leaves the history untouched.
	/// </summary>
	[Binding] bool isRecordHistroy;
	/// <summary>
	/// Reset to false at the start of every Execute, so a dialog sets timeScale to 0 unless the
	/// action's own props set it true.
	/// </summary>
	[Binding] bool isNotTimeScaleZore = false;

	[Binding]
    UIType currentUIType = UIType.Win;

	public UIRouter () : base () {
	}
	public static UIRouter Instance {
		get {
			if (instance == null) {
				instance = new UIRouter ();
			}
			return instance;
		}
	}
	/// <summary>
	/// Returns the existing token when the same delegate is already registered, so one handler is
	/// never called twice per emit.
	/// </summary>
	public string AddChangeListener (Func<Dictionary<string, object>, IEnumerator> callback) {
		if(callbacks.ContainsValue(callback)){
			// The search always finds a match: callbacksArray was rebuilt from callbacks when the
			// delegate was added.
			return callbacksArray.Where(e=>e.Value==callback).First().Key;
		}

		var token = System.Guid.NewGuid().ToString();
		callbacks[token] = callback;
		callbacksArray = callbacks.ToArray();
		return token;
	}

	/// <summary>
	/// An unknown token is ignored.
	/// </summary>
	public void RemoveChangeListener (string token) {
		if(callbacks.ContainsKey(token)){
			callbacks.Remove(token);
			callbacksArray = callbacks.ToArray();
		}
	}

	/// <summary>
	/// Returns the dispatcher's coroutine handle, so callers in Execute can yield until every
	/// listener has finished.
	/// </summary>
	public SimpleCoroutine EmitChange () {
		return UFDispatcher.RunCoroutine(emitChange());
	}

	IEnumerator emitChange () {
		if(callbacksArray!=null){
			// Copies the router's fields into props once per emit, before any listener runs.
			BindingUtils.Bind(this, props);
			for(int i=0;i<callbacksArray.Length;i++){
				var e = callbacksArray[i].Value;
				// Each listener's coroutine completes before the next one starts.
				yield return UFDispatcher.RunCoroutine(e(props));
			}
		}
	}

	/// <summary>
	/// Registering a name again replaces its holder. With no scene arguments, scs is an empty array
	/// rather than null, so the panel gets an empty scene list.
	/// </summary>
	public void Router (string name, UFUIHolder holder, params string[] scs) {
		holders[name] = holder;
		if(scs != null){
			scenes[name] = scs.ToList();
		}
	}

	/// <summary>
	/// Stack.ToList lists the top first, so index 1 is the entry under the current one: with main
	/// pushed and then shop, the list is [shop, main] and main is returned.
	/// </summary>
	public string GetPrevShow(){
		var count = uiHistory.Count;
		if(count <= 1) {
			return null;
		}
		var prev = uiHistory.ToList()[1];
		return prev.Item1;
	}
	
	UFUIHolder GetUIHolder(string name){
		if(holders.ContainsKey(name)){
			return holders[name];
		}
		return null;
	}

	/// <summary>
	/// Calls Show only for a registered holder whose root exists and is inactive, so repeated
	/// showTop calls leave panels that are already active alone.
	/// </summary>
	public void ShowByName(string name){
		if(holders.ContainsKey(name)
			 && holders[name].GetRoot()!=null 
			 && !holders[name].GetRoot().active){
			holders[name].Show();
		}
	}

	/// <summary>
	/// Fades the top panel in by 0.08 alpha per frame: twelve frames reach 0.96, the thirteenth
	/// step gives 1.04, and alpha is then set to exactly 1. Peek is read every frame, so whatever
	/// is on top at that moment is faded.
	/// </summary>
	IEnumerator animTop(){
			if(uiStack.Count > 0){
				float k = 0f;
				while(true){
					k = k + 0.08f;
					if(k > 1){
						if(GetUIHolder(uiStack.Peek()) !=null){
						    GetUIHolder(uiStack.Peek()).GetRoot().UIPanel().alpha = 1;
						}
						break;
					}

					if(GetUIHolder(uiStack.Peek()) !=null){
					    GetUIHolder(uiStack.Peek()).GetRoot().UIPanel().alpha = k;
					}
					yield return null;
				}
			}
	}

	void showTop(){
		Debug.Log ("2Unity####uiStack.Count():"+uiStack.Count());

		if(uiStack.Count()==0){
			return;
		}

		// Reversing puts the bottom of the stack at index 0.
		var uis = uiStack.Reverse().ToList();
		// Every registered holder with a root that is not in the stack is hidden first, so only
		// stacked panels remain visible.
		holders.Where(e=> e.Value.GetRoot()!=null && !uis.Contains(e.Key)).ToList()
		       .ForEach(e=> e.Value.Hide());
		
		Debug.Log("showTop ------------ begin");
		// Depth grows with stack height: for [UI_main01, UI_setting01], main gets depth 0 and the
		// dialog 500, drawing it above.
		for(var i=uiStack.Count - 1;i>=0;i--){	
        	if(GetUIHolder(uis[i])!=null){
			    _.Log(i, "@", GetUIHolder(uis[i]).GetRoot().name);	
			}
			ShowByName(uis[i]);
			if(GetUIHolder(uis[i]) !=null){
		        GetUIHolder(uis[i]).GetRoot().UIPanel().depth = i * 500;
		    }	
		}
		Debug.Log("showTop ------------ end");
	}

	/// <summary>
	/// Only holders whose scene list contains the loaded level are re-initialised; holders with an
	/// empty list are skipped. Action_Loading calls this after the target scene has loaded.
	/// </summary>
	public void ReInit(){
		holders.ToList().ForEach(e=>{
    		if(scenes.ContainsKey(e.Key) 
    			 && scenes[e.Key].Contains(Application.loadedLevelName)){
			                    e.Value.ReInit();
		    }
    	});
	}

	/// <summary>
	/// If the panel is already in the history, entries above it are popped until it is on top
	/// again, and its stored type is kept. Otherwise a new entry is pushed: history [shop, mission,
	/// main] becomes [mission, main] when mission is shown again. The while loop ends because the
	/// earlier check proved a match exists.
	/// </summary>
	public void recordHistroy(){
		if(isRecordHistroy){
			var t = new Tuple<string, UIType>(currentShow, currentUIType);
			var alreadly = uiHistory.Select(e=>e.Item1).Contains(t.Item1);
	
			if(alreadly && uiHistory.Count() > 0){
			    while (uiHistory.Peek().Item1 != t.Item1) {
				    uiHistory.Pop();
			    }				
			}else{
				uiHistory.Push(t);
			}

			var i = 0;
			_.Log("recordHistroy ------------ begin");
			uiHistory.ToList().ForEach(e=>{
				_.Log(i, "@", e.Item1);
				i++;
			});
			_.Log("recordHistroy ------------ end");
		}
	}

	/// <summary>
	/// Handles the router's own action types; any other type is passed on unchanged through Next.
	/// </summary>
	public override IEnumerator Execute(UFAction action){
		isNotTimeScaleZore = false;
		BindingUtils.Bind(action.Props, this);	
		switch(action.Type){
			      case "Action_HistroyBack":{
                                // With nothing on screen there is nothing to go back from, and no
                                // change is emitted.
                                if(uiStack.Count() == 0){
                                	break;
                                }
                                if(uiHistory.Count > 0){
				      			    uiHistory.Pop();
                                }
				                // Popping the last entry falls back to UI_main01 as a window.
				                if(uiHistory.Count == 0){                                          			
                                	uiHistory.Push(new System.Tuple<string, UIType>("UI_main01", UIType.Win));
                                }
                                currentShow = uiHistory.Peek().Item1;
			      				currentUIType = uiHistory.Peek().Item2;

                                // Going back to a window replaces the whole stack with it and
                                // resumes time.
                                if(currentUIType==UIType.Win){
                                   Time.timeScale = 1;
                                   uiStack.Clear();
                                   uiStack.Push(currentShow);
                                   showTop();
                                   yield return UFDispatcher.RunCoroutine( 
                                   	        Next(
                                   	            new UFAction("Action_HandleViewInside_"+ currentShow).AddProp(action.Props)));
                                   yield return EmitChange();
                                }else if(currentUIType==UIType.Dialog){
                                   if(isNotTimeScaleZore){
                                      Time.timeScale = 1;
                                   }else{
                                      Time.timeScale = 0;
                                   }
                                   // Panels stacked above the dialog are removed, leaving the
                                   // dialog on top.
                                   while(uiStack.Count() > 0 && uiStack.Peek() != currentShow){
                                      uiStack.Pop();
                                   }
                                   // A window opened from the dialog has replaced the stack: the
                                   // dialog goes back over the window it was opened on.
                                   if(uiStack.Count() == 0){
                                      // Stack enumeration starts at the top, so this picks the
                                      // most recent window in the history, or UI_main01 if none is
                                      // left.
                                      uiStack.Push(uiHistory.Where(e=>e.Item2 == UIType.Win).Select(e=>e.Item1).DefaultIfEmpty("UI_main01").First());
                                      uiStack.Push(currentShow);
                                   }
                                   showTop();
                                   yield return UFDispatcher.RunCoroutine(
                                   	        Next(
                                   	            new UFAction("Action_HandleViewInside_"+ currentShow).AddProp(action.Props)));
                                   yield return EmitChange();
                                }
					      }break;
			      // A window always stands alone: the stack is cleared and time runs normally.
			      case "Action_ShowWindow":{
			      	                currentUIType = UIType.Win;
			      	                recordHistroy();
                                    Time.timeScale = 1;    
                                	uiStack.Clear();
                                    uiStack.Push(currentShow);
                                    showTop();
                                    yield return UFDispatcher.RunCoroutine(
                                            Next(
                                                new UFAction("Action_HandleViewInside_"+ currentShow).AddProp(action.Props))); 
						            yield return EmitChange();
			      }break;
			      case "Action_ShowDialog":{
			      	            Debug.Log("Unity####uiStack.Count():" + uiStack.Count());
                                // A dialog needs a panel beneath it, so with an empty stack the
                                // action is dropped before any history is recorded.
                                if(uiStack.Count() == 0 ){
                                	break;
                                }
                                currentUIType = UIType.Dialog;
                                recordHistroy();
	                                if(isNotTimeScaleZore){
	                                   Time.timeScale = 1;
	                                }else{
                                       Time.timeScale = 0;
	                                }
                                // Pushed only when not already on top, so showing the same dialog
                                // twice does not stack it twice.
                                if(uiStack.Peek() != currentShow){
                                   uiStack.Push(currentShow);
                                }
                                showTop();	
                                yield return UFDispatcher.RunCoroutine(
                                        Next(
                                            new UFAction("Action_HandleViewInside_"+ currentShow).AddProp(action.Props)));     
                                yield return EmitChange();
			      }break;
			      // Same steps as Action_ShowWindow, with a fade-in after the inside action and
			      // before listeners are told.
			      case "Action_ShowWindowWithAnim":{
			      	currentUIType = UIType.Win;
			      	recordHistroy();
			      	Time.timeScale = 1; 
			      	uiStack.Clear();
                                    uiStack.Push(currentShow);
                                    showTop();
                                    yield return UFDispatcher.RunCoroutine(Next(new UFAction("Action_HandleViewInside_"+ currentShow).AddProp(action.Props)));
                                    // The fade runs before EmitChange, so listeners are told only
                                    // once the window is fully opaque.
                                    yield return UFDispatcher.RunCoroutine(animTop());
                                    yield return EmitChange();
			      }break;
			      case "Action_ShowDialogWithAnim":{
				      	if(uiStack.Count() == 0){
                                	break;
                                }
                                currentUIType = UIType.Dialog;
						      	recordHistroy();
                                if(isNotTimeScaleZore){
	                                Time.timeScale = 1;
	                            }else{
                                    Time.timeScale = 0;
	                            }
                                if(uiStack.Peek() != currentShow){   
                                   uiStack.Push(currentShow);
                                }	
                                showTop();	
                                yield return UFDispatcher.RunCoroutine(
                                        Next(
                                            new UFAction("Action_HandleViewInside_"+ currentShow).AddProp(action.Props)));     
                                yield return UFDispatcher.RunCoroutine(animTop());
                                yield return EmitChange();
			      }break;
			      // Stops the AI and closes the feature view, clears the history, and shows the
			      // loading panel alone. It then loads "Over" while reporting progress, frees
			      // unused assets, loads sceneName and re-initialises that scene's holders.
			      // Finally it either waits for a tap or shows showAfterLoading.
			      case "Action_Loading":{
			      	if(AIContext.Instance){
			      		AIContext.Instance.StopALlRun();	
			      	}
			      	AndroidJavaManager.CloseFeatureView();

			      	// Stays true for the whole load; the loading panel's tap handler ignores taps
			      	// while it is set.
			      	GameContextModel.Instance.IsLoading = true;
			      	// Clearing the history keeps back navigation from returning to the previous
			      	// scene's panels.
			      	uiHistory.Clear();

                                    currentUIType = UIType.Win;
                                    currentShow = "UI_loading01";
                                    Time.timeScale = 1;  
                                    uiStack.Clear();
                                    uiStack.Push(currentShow); 
                                    showTop();    


									currentProgress = "0%";
									tips = "fuck";
									isShowTips = true;
									isShowCurrentProgress = true;
									isShowTapToStart = false;
									yield return EmitChange();

									isShowTips = true;
									isShowCurrentProgress = true;
									isShowTapToStart = false;
                                    var ao = Application.LoadLevelAsync("Over");
                                    while(!ao.isDone){
                                    	// Shown as a whole percent: progress 0.456 gives "46%".
                                    	currentProgress = (ao.progress * 100).ToString("0") + "%";
                                    	yield return EmitChange();
                                    	yield return null;
                                    }
                                    Resources.UnloadUnusedAssets();
                                    // No progress is emitted during this second load, so the label
                                    // keeps its last value from the first.
                                    ao = Application.LoadLevelAsync(sceneName);
                                    while(!ao.isDone){
                                    	yield return null;
                                    }

                                    ReInit();

                                    // Tap mode leaves the loading panel up and switches it to
                                    // tap-to-start; the tap handler then dispatches
                                    // Action_ShowWindow with showAfterLoading.
                                    if(useTap){
	                                     showTop();
                                    	 isShowTips = false;
										 isShowCurrentProgress = false;
										 isShowTapToStart = true;
										 new UFAction("Action_BeforeStartScene").PriorityHigh().NotFilter().Dispatch();
										 yield return EmitChange();

										// The loading panel's tap handler returns early while this
										// is false.
										ShootingStore.IsStartScene = false;
                                    }else{
                                    	uiStack.Clear();
                                    	uiStack.Push(showAfterLoading);
                                    	currentShow = showAfterLoading;
                                    	// The history was cleared above, so this pushes
                                    	// showAfterLoading as the first entry, typed Win from the
                                    	// assignment at the start of this case.
                                    	recordHistroy();
                                    	showTop();    
                                        
                                        yield return UFDispatcher.RunCoroutine(
                                                Next(
                                                    new UFAction("Action_HandleViewInside_"+ showAfterLoading).AddProp("isInGame", isInGame)));
                                        yield return EmitChange();
                                    }

                                    GameContextModel.Instance.IsLoading = false;
			      	}break;
			      default:{
			      	yield return UFDispatcher.RunCoroutine(Next(action));	
			      }break;
		}
	}
}
/// <summary>
/// Listens to the router's state and runs the loading screen: mission labels, spinner, tap text,
/// and a tap handler that starts the next panel.
/// </summary>
public class LoadingUIHolder : UFUIHolder<LoadingUIHolder>{
    				/// <summary>
    				/// Field names match the router's [Binding] fields, so Bind(state, this) copies
    				/// those values in on each update.
    				/// </summary>
    				[Binding] string showAfterLoading;
				    [Binding] bool isShowTips;
				    [Binding] bool isShowCurrentProgress;
				    [Binding] bool isShowTapToStart;
				    [Binding] string tips;
				    [Binding] string currentProgress;
				    [Binding] bool isInGame;
				    [Binding] bool useTap;
				    /// <summary>
				    /// Set by the first accepted tap; while true, every later tap is ignored.
				    /// </summary>
				    public static bool IsTouch = false;
                                    private GameObject root;
                                    private GameObject txttaptostart;
                                    private GameObject loading;

                                    private GameObject txtmode;
                                    private GameObject txttarget;
                                    private GameObject loading_circle;

				    /// <summary>
				    /// Caches the panel's children, hides both mission labels through alpha,
				    /// installs the tap handler and subscribes OnUpdate to the router.
				    /// </summary>
				    public override void Init(){
				    	var uiRootLoading = GameObject.Find("UIRootLoading");
                                        root = uiRootLoading.FindChild("UI_loading01");
				    	txttaptostart = GetRoot().FindChild("txttaptostart");
				    	loading = GetRoot().FindChild("loading");
				    	txttarget = GetRoot().FindChild("txttarget");
				    	txtmode = GetRoot().FindChild("txtmode");
				    	loading_circle = GetRoot().FindChild("loading_circle");
						txttarget.UILabel().alpha = 0;
						txtmode.UILabel().alpha = 0;

                                                // Each guard must pass before a tap acts: no earlier
                                                // tap, no load in progress, IsStartScene set, tap
                                                // mode on, a target panel named and the shooting
                                                // panel not already current.
                                                UIEventListener.Get(loading).onClick = delegate(GameObject go){
                                                     Debug.Log("####@IsTouch1:" + IsTouch);
                                                     if(IsTouch) return;
                                                     if(GameContextModel.Instance.IsLoading) return;
                                                     if(!ShootingStore.IsStartScene) return;
                                                     if(!useTap) return;
                                                     if(string.IsNullOrEmpty(showAfterLoading)) return;
                                                     if(UIRouter.Instance.currentShow == "UI_shooting01") return;
						     				                     Debug.Log ("####@LoadingUIHolder:" + showAfterLoading); 
						     				                     // Both actions are high priority; the collider is
						     				                     // then disabled so the panel cannot be tapped again
						     				                     // until EnableLoading turns it back on.
						     				                     new UFAction("Action_ShowWindow").AddProp("currentShow", showAfterLoading).PriorityHigh().Dispatch();
						     				         new UFAction("Action_StartScene").PriorityHigh().Dispatch();
						     				         txttarget.UILabel().alpha = 0;
						     				         txtmode.UILabel().alpha = 0;
						     				         IsTouch = true;
						     				         loading.collider.enabled = false;
                                                     Debug.Log("####@IsTouch2:" + IsTouch);
                        };
                        UIRouter.Instance.AddChangeListener(OnUpdate);
				    }
				    /// <summary>
				    /// Does nothing unless the holder instance and its loading object both exist.
				    /// </summary>
				    public static void EnableLoading(){
						Debug.Log ("####@EnableLoading");
						if(UFUIHolder<LoadingUIHolder>.Instance!=null 
						 && UFUIHolder<LoadingUIHolder>.Instance.loading){
							UFUIHolder<LoadingUIHolder>.Instance.loading.collider.enabled = true;
						}
					}

					/// <summary>
					/// Mission labels are filled and shown only when the target is UI_shooting01,
					/// the level is Main or Main_Low and tap-to-start is up. In every other case
					/// the tap collider is re-enabled and the labels are hidden. The tap text then
					/// follows isShowTapToStart, and the spinner does the opposite.
					/// </summary>
					public IEnumerator OnUpdate(Dictionary<string, object> state){
				    	BindingUtils.Bind(state, this);
				    	if( this.showAfterLoading == "UI_shooting01" ){
					    	if( Application.loadedLevelName == "Main" || Application.loadedLevelName == "Main_Low" ){
					    		if(isShowTapToStart){
						    		// First throws InvalidOperationException when no mission
						    		// matches the current ID.
						    		var mission = StaticDataManager.Instance.MissionInfo.Data.Where(e=>e.ID==GameContextModel.Instance.current_mission_ID).First();
					    			// A type other than these four leaves the label text as it
					    			// was, but still makes it visible.
					    			if(mission.type == "Offense"){
					    				txttarget.UILabel().text = GameContextModel.txt_offense;
					    				txtmode.UILabel().text = GameContextModel.txt_loading_offense; 
					    			}else if(mission.type == "Collect"){
					    				txttarget.UILabel().text = string.Format(GameContextModel.txt_collect, "All");
					    				txtmode.UILabel().text = GameContextModel.txt_loading_collect;
					    			}else if(mission.type == "Defense"){
					    				txttarget.UILabel().text = GameContextModel.txt_defense;
					    				txtmode.UILabel().text = GameContextModel.txt_loading_defense;
					    			}else if(mission.type == "Boss"){
					    				txttarget.UILabel().text = GameContextModel.txt_boss;
					    				txtmode.UILabel().text = GameContextModel.txt_loading_boss;
					    			}
					    			txttarget.UILabel().alpha = 1;
									txtmode.UILabel().alpha = 1;
					    		}else{
					    				EnableLoading();
						    			txttarget.Hide();
						    			txtmode.Hide();
						    			txttarget.UILabel().alpha = 0;
										txtmode.UILabel().alpha = 0;
					    		}
				    		}else{
				    				EnableLoading();
					    			txttarget.Hide();
					    			txtmode.Hide();
					    			txttarget.UILabel().alpha = 0;
									txtmode.UILabel().alpha = 0;
					    	}
				    	}else{
				    			EnableLoading();
				    			txttarget.Hide();
				    			txtmode.Hide();
				    			txttarget.UILabel().alpha = 0;
								txtmode.UILabel().alpha = 0;
				    	}

				    	txttaptostart.SetActiveRecursively(isShowTapToStart);
				    	if(isShowTapToStart){
				    		loading_circle.Hide();
				    	}else{
				    		loading_circle.Show();
				    	}

						// Finishes after a single step, so the router's emit loop moves straight
						// on to the next listener.
						yield return 0;
				    }
					public override GameObject GetRoot () {
						return root;
					}
}
public class FluxMenu : MonoBehaviour {
    	/// <summary>
    	/// Static guard: the setup below runs only on the first Awake in the process, even if the
    	/// component is loaded again with a later scene.
    	/// </summary>
    	public static bool run = false;
        public static string Main = "Main";
        public static string Main_Low = "Main_Low";
        public static string Menu = "Menu";
        public static string Menu_Low = "Menu_Low";
        void Awake () {
				if(run) return;
				run = true;

				var router = UIRouter.Instance;

				// Arguments after the holder are the scenes in which ReInit re-initialises that
				// holder.
				router.Router("UI_main01", UFUIHolder<MainUIHolder>.Instance, Menu, Menu_Low);
				router.Router("UI_mission01", UFUIHolder<MissionUIHolder>.Instance, Menu, Menu_Low);
				router.Router("UI_cash01", UFUIHolder<CashHolder>.Instance, Menu, Menu_Low);
				router.Router("UI_daliy01", UFUIHolder<DailyBonusHolder>.Instance, Menu, Menu_Low);
				router.Router("UI_exit1", UFUIHolder<Exit1UIHolder>.Instance, Menu, Menu_Low);
				router.Router("UI_exit2", UFUIHolder<Exit2UIHolder>.Instance, Menu, Menu_Low);
				router.Router("UI_setting01", UFUIHolder<SettingHolder>.Instance, Menu, Menu_Low);
				// These panels are registered only on the High level type and only for the Menu
				// scene.
				if(GameLevel.Instance.gameLevelType == GameLevelType.High){
				    router.Router("UI_skill01", UFUIHolder<SkillUIHolder>.Instance, Menu);
			       router.Router("UI_weapon01", UFUIHolder<WeaponUIHolder>.Instance, Menu);
			       router.Router("UI_achiev01", UFUIHolder<AchievementHolder>.Instance, Menu);
				   router.Router("UI_shop01", UFUIHolder<ShopHolder>.Instance, Menu);
				   router.Router("UI_shopinfo01", UFUIHolder<ShopInfoHolder>.Instance, Menu);
				   router.Router("UI_box01", UFUIHolder<BoxHolder>.Instance, Menu);
				   router.Router("UI_resetskill01", UFUIHolder<ResetSkillHolder>.Instance, Menu);
				   router.Router("UI_limitedtimeoffer01", UFUIHolder<LimitedTimeOfferUIHolder>.Instance, Menu);
				   router.Router("UI_weaponinfo", UFUIHolder<WeaponInfoUIHolder>.Instance, Menu);
				   router.Router("UI_credit", UFUIHolder<CreditUIHolder>.Instance, Menu);
				   router.Router("UI_shopupgrade", UFUIHolder<UpgradeShopUIHolder>.Instance, Menu);
				   router.Router("UI_info", UFUIHolder<InfoUIHolder>.Instance, Menu);
				}
				// The loading panel belongs to all four scenes, so it is re-initialised whatever
				// level a load ends in.
				router.Router("UI_loading01", UFUIHolder<LoadingUIHolder>.Instance, Menu, Menu_Low, Main, Main_Low);
				router.Router("UI_shooting01", UFUIHolder<ShootingUIHolder>.GetInstance(), Main, Main_Low);
				router.Router("UI_pause01", UFUIHolder<PauseUIHolder>.GetInstance(), Main, Main_Low);
				router.Router("UI_failandsuccess01", UFUIHolder<BalanceUIHolder>.GetInstance(), Main, Main_Low);
				router.Router("UI_levelup01", UFUIHolder<LevelUpUIHolder>.GetInstance(), Main, Main_Low);
				router.Router("UI_enjoy01", UFUIHolder<RateUIHolder>.GetInstance(), Main, Main_Low);
				UFStore<BloodsStore>.Instance.Registered();
				UFStore<MainStore>.Instance.Registered();
				UFStore<MissionStore>.Instance.Registered();
				UFStore<SkillStore>.Instance.Registered();
				UFStore<WeaponStore>.Instance.Registered();
				UFStore<SettingStore>.Instance.Registered();
				UFStore<AchievementStore>.Instance.Registered();
				UFStore<DailyBonusStore>.Instance.Registered();
				UFStore<CashStore>.Instance.Registered();
				UFStore<ShopStore>.Instance.Registered();
				UFStore<ShopInfoStore>.Instance.Registered();
				UFStore<BoxStore>.Instance.Registered();
				UFStore<ResetSkillStore>.Instance.Registered();
				UFStore<LimitedTimeOfferStore>.Instance.Registered();
				UFStore<WeaponInfoStore>.Instance.Registered();
				UFStore<CreditStore>.Instance.Registered();
				UFStore<InfoStore>.Instance.Registered();
				UFStore<ShootingStore>.Instance.Registered();
				UFStore<PauseStore>.Instance.Registered();
				UFStore<BalanceStore>.Instance.Registered();
				UFStore<LevelUpStore>.Instance.Registered();
				UFStore<BloodsStore>.Instance.Registered();
				UFStore<Exit1Store>.Instance.Registered();
				UFStore<Exit2Store>.Instance.Registered();
				UFStore<UpgradeShopStore>.Instance.Registered();

		        // The chain runs in the order listed; TutManager is appended after the router only
		        // while the tutorial is unfinished on the High level type.
		        if(GameContextModel.Instance.tut_all_is_finish 
		        	|| GameLevel.Instance.gameLevelType == GameLevelType.Low){
	           	  UFDispatcher.ApplyMiddleware(
	                        new UIRouterFilterMiddleware(), 
	                        new MoneyCheck(),
	                        router);
		        }else{
	           	  UFDispatcher.ApplyMiddleware(
	           	   			new UIRouterFilterMiddleware(),
	                        new MoneyCheck(), 
	                        router,
	                        new TutManager());
				}

				// An empty setup time marks the first run: the time is stored and the PlayerPrefs
				// defaults are written and saved.
				if(string.IsNullOrEmpty(GameContextModel.Instance.game_setup_time)){
					GameContextModel.Instance.game_setup_time = System.DateTime.Now.ToString();
					PlayerPrefs.SetInt("crate_is_unlocking", 0);
					PlayerPrefs.SetInt("notification_option", 1);
					PlayerPrefs.Save(); 
                    GameContextModel.Instance.notification_option = true;
				}
				// Dispatched only after the chain is installed, so the router is there to handle
				// the UI_main01 window that follows.
				new UFAction("Action_StartGame")
				.PriorityHigh()
				.Dispatch();
				new UFAction("Action_ShowWindow").AddProp("currentShow", "UI_main01")
				.PriorityHigh()
				.Dispatch();
        }
}
