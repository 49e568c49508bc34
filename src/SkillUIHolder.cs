/*
 * Drives the skill screen: Init wires the navigation, reset, add-point, shop, currency and info
 * buttons, then subscribes OnUpdate to SkillStore. OnUpdate binds the store state, then sets the
 * reset and add-point buttons' enabled state from the remaining points, player level and the
 * selected skill's entry in skillState. It fills the detail panel for the selected skill, or shows
 * a tip when nothing is selected. It then renders each skill through a SkillItem, which is created
 * once per skill ID and cached.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class  SkillUIHolder : UFUIHolder<SkillUIHolder>
{
	GameObject root;
	GameObject back;
    GameObject reset;
	GameObject addskillpoint;
	GameObject icon;
	GameObject txtDescription;
    GameObject txtDescription2;
	GameObject txtskillname;
	GameObject txttip;
	GameObject txtpointsremaining;
	GameObject shopbtn;

    GameObject AddGold;
    GameObject AddBuck;

    public GameObject txtbucks;
    public GameObject txtgolds;
    GameObject shopredpoint;


    public GameObject infoicon;
	[Binding]
	List<ItemInfoModel> skills;

	/// <summary>
	/// Per skill ID: Item1 allows adding points, Item2 is the current points and Item3 is the cap
	/// on them. Every ID in skills, and the selected ID, must be a key, or the indexer throws.
	/// </summary>
	[Binding]
	Dictionary<string,System.Tuple<bool,int,int>> skillState =new Dictionary<string,System.Tuple<bool, int, int>>();
	

	[Binding]
	ItemInfoModel SelectedSkill;

	[Binding]
	int allPoints ;
	
	/// <summary>
	/// Cache of per-skill widgets, keyed by ID and reused across updates.
	/// </summary>
	Dictionary<string,SkillItem> skillItems =new Dictionary<string, SkillItem> ();
	
	public override void Init ()
	{
		GameObject uiroot = GameObject.Find ("UIRoot");
		root = uiroot.FindChild ("UI_skill01");
		back=GetRoot ().FindChild ("back_button");
        reset = GetRoot().FindChild("reset");
		addskillpoint=GetRoot().FindChild("addskillpoint");
		icon=GetRoot().FindChild("icon");
		txtDescription=GetRoot().FindChild("txtDescription");
        txtDescription2=GetRoot().FindChild("txtDescription2");
		txtskillname=GetRoot().FindChild("txtskillname");
		txttip=GetRoot().FindChild("txttip");
		txtpointsremaining=GetRoot().FindChild("txtpointsremaining");
		shopbtn=GetRoot().FindChild("shopbtn");
        AddGold = GetRoot().FindChild("addgolds");
        AddBuck = GetRoot().FindChild("addbucks");
        txtbucks = GetRoot().FindChild("txtbucks");
        txtgolds = GetRoot().FindChild("txtgolds");
        infoicon = GetRoot().FindChild("infoicon");
        shopredpoint = GetRoot().FindChild("shopredpoint");
		UIEventListener.Get (back).onClick = (GameObject go) => {
            new UFAction("Action_ShowWindow").AddProp ("currentShow", "UI_main01").Dispatch ();
		};

        UIEventListener.Get(reset).onClick = (GameObject go) =>
        {
            new UFAction("Action_ShowDialogWithAnim").AddProp("currentShow", "UI_resetskill01").PriorityHigh().Dispatch();
		};
		
		UIEventListener.Get (addskillpoint).onClick = (GameObject go) => {
			HaloManager.Play(go);
			new UFAction("Action_AddSelectedSkillPoint").Dispatch ();

		};

		UIEventListener.Get (shopbtn).onClick = (GameObject go) => {
			new UFAction ("Action_ShowWindow").AddProp ("currentShow", "UI_shop01").PriorityHigh().Dispatch ();
		};

        UIEventListener.Get(AddGold).onClick = (GameObject go) => {
            new UFAction("Action_ShowDialogWithAnim").AddProp ("currentShow", "UI_cash01").AddProp("Currency","golds_01").Dispatch ();
		};
		
		UIEventListener.Get (AddBuck).onClick = (GameObject go) => {
            new UFAction("Action_ShowDialogWithAnim").AddProp ("currentShow", "UI_cash01").AddProp("Currency","bucks_01").Dispatch ();
		};
        UIEventListener.Get(infoicon).onClick = (GameObject go) =>
        {
			new UFAction("Action_ShowDialogWithAnim").AddProp ("currentShow", "UI_info").AddProp("txt",GameContextModel.txt_skill_info).Dispatch ();
		};
		// Clearing before subscribing makes a repeated Init rebuild the SkillItems from the
		// current root.
		skillItems.Clear ();
		UFStore<SkillStore>.Instance.AddChangeListener (OnUpdate);
	}

	IEnumerator OnUpdate(Dictionary<string,object> state){
		BindingUtils.Bind (state, this);
		// Currency comes from GameContextModel, not from the bound store state.
		txtbucks.UILabel().text=GameContextModel.Instance.bucks.ToString();
		txtgolds.UILabel().text=GameContextModel.Instance.golds.ToString();
		txtpointsremaining.UILabel ().text = allPoints.ToString ();
		// Reset is disabled when the remaining points equal the player level. The level-60 check
		// after it forces reset off even when this branch enabled it.
		if (allPoints==GameContextModel.Instance.player_level) {
            reset.collider.enabled = false;
			reset.UISprite().color=Color.gray;
		} else {
            reset.collider.enabled = true;
            reset.UISprite().color = Color.blue;
		}
        if (GameContextModel.Instance.player_level == 60)
        {
            reset.collider.enabled = false;
            reset.UISprite().color = Color.gray;
			
		}
		if (SelectedSkill != null) {
			// Add is hidden when the skill is at its cap or Item1 is false. It stays visible but
			// dimmed to brightness 0.5, with its tween and collider off, when no points remain.
			if (skillState[SelectedSkill.ID].Item2==skillState[SelectedSkill.ID].Item3 || !skillState[SelectedSkill.ID].Item1) {
				addskillpoint.Hide ();
			} else {
				addskillpoint.Show ();
				if(allPoints==0){
					addskillpoint.GetCachedComponent<TweenUIStretch>().ResetToBeginning();
					addskillpoint.GetCachedComponent<TweenUIStretch>().enabled=false;
					addskillpoint.UISprite().color=HSBColor.FromColor(addskillpoint.UISprite ().color).B(0.5f).ToColor();
					addskillpoint.collider.enabled = false;
				}else{
					addskillpoint.GetCachedComponent<TweenUIStretch>().enabled=true;
					addskillpoint.UISprite().color=HSBColor.FromColor(addskillpoint.UISprite ().color).B(1f).ToColor();
					addskillpoint.collider.enabled = true;
				}
			}

			icon.Show ();
			txtDescription.Show ();
            txtDescription2.Show ();
			txtskillname.Show ();
			txttip.Hide ();
			icon.UISprite ().spriteName = SelectedSkill.icon;
			txtskillname.UILabel ().text = SelectedSkill.name;
            // At 0 points the text shows the level-one value. At MaxPoints it shows only the
            // current value. Otherwise it shows current and next, e.g. default_count 5 and 2
            // points give 10 and "Next Level" 15.
            if (skillState[SelectedSkill.ID].Item2 == 0)
            {
				txtDescription.UILabel ().text = string.Format (SelectedSkill.tips, 1 * SelectedSkill.default_count);
                txtDescription2.Hide();
            }
            else if (skillState[SelectedSkill.ID].Item2 == SkillStore.MaxPoints)
            {
				txtDescription.UILabel ().text = string.Format (SelectedSkill.tips, skillState [SelectedSkill.ID].Item2 * SelectedSkill.default_count);
                txtDescription2.Hide();
            }
            else
            {
				txtDescription.UILabel().text = string.Format(SelectedSkill.tips, skillState[SelectedSkill.ID].Item2 * SelectedSkill.default_count);
				txtDescription2.UILabel().text = string.Format("Next Level: "+SelectedSkill.tips, (skillState[SelectedSkill.ID].Item2 + 1) * SelectedSkill.default_count);
            }
		} else {
			addskillpoint.Hide ();
			icon.Hide ();
			txtDescription.Hide ();
            txtDescription2.Hide ();
			txtskillname.Hide ();
			txttip.Show ();
		}

		for (int i = 0; i < skills.Count; i++) {
			if(!skillItems.ContainsKey(skills[i].ID)){
				// The SkillItem is bound to the child named by the skill's model field.
				skillItems[skills[i].ID]=new SkillItem(GetRoot().FindChild(skills[i].model));
			}
			
			// Each render is awaited before the next, so items render in list order, and only the
			// selected ID gets the highlight flag.
			yield return UFDispatcher.RunCoroutine( skillItems[skills[i].ID].Render(skills[i],skillState[skills[i].ID],SelectedSkill!=null&&SelectedSkill.ID==skills[i].ID));
		
			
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
	
	public override GameObject GetRoot ()
	{
		return root;
	}
}
