using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Skill screen state. The skills are the ItemInfo rows of type "skill"; a skill is unlocked from
/// player level `level` on and takes at most five points, saved in list_skill_points in skill
/// order. The player earns one point a level, so the points left are player_level minus the points
/// spent. Each point adds default_count percent to the GameContextModel value named by the skill's
/// tag: two points at default_count 10 make it 0.2.
/// </summary>
public class SkillStore : UFStore<SkillStore>
{
	public const int MaxPoints = 5;

	[Binding]
	List<ItemInfoModel> skills;

	[Binding]
	Dictionary<string, Tuple<bool, int, int>> skillState = new Dictionary<string, Tuple<bool, int, int>> ();

	[Binding]
	ItemInfoModel SelectedSkill;

	[Binding]
	int allPoints;

	List<int> points;

	public override IEnumerator Execute (UFAction action)
	{
		switch (action.Type) {
		case "Action_HandleViewInside_UI_skill01":
			load ();
			yield return EmitChange ();
			break;
		case "Action_SelectSkill":
			SelectedSkill = action.Props ["SelectedSkill"] as ItemInfoModel;
			yield return EmitChange ();
			break;
		case "Action_AddSelectedSkillPoint":
			load ();
			int index = skills.IndexOf (SelectedSkill);
			if (index >= 0 && skillState [SelectedSkill.ID].Item1 && points [index] < MaxPoints && allPoints > 0) {
				points [index]++;
				save ();
				load ();
				yield return EmitChange ();
			}
			break;
		case "Action_ResetSkillPoint":
			// MoneyCheck passes this on only after it has charged reset_01.
			load ();
			points = skills.Select (e => 0).ToList ();
			save ();
			load ();
			yield return EmitChange ();
			break;
		}
	}

	void load ()
	{
		var level = GameContextModel.Instance.player_level;
		skills = StaticDataManager.Instance.ItemInfo.Data.Where (e => e.type == "skill").ToList ();
		var saved = StringHelper.GetSplitList (GameContextModel.Instance.list_skill_points, ",").Select (e => int.Parse (e)).ToList ();
		points = skills.Select ((e, i) => i < saved.Count ? saved [i] : 0).ToList ();
		skillState = Enumerable.Range (0, skills.Count).ToDictionary (i => skills [i].ID, i => Tuple.Create (level >= skills [i].level, points [i], MaxPoints));
		allPoints = level - points.Sum ();
	}

	/// <summary>
	/// Saves the points and sets every skill's effect from them.
	/// </summary>
	void save ()
	{
		GameContextModel.Instance.list_skill_points = points.JoinList (",");
		for (int i = 0; i < skills.Count; i++) {
			float effect = points [i] * skills [i].default_count / 100f;
			switch (skills [i].tag) {
			case "skill_weapon_dmg_increase":
				GameContextModel.Instance.skill_weapon_dmg_increase = effect;
				break;
			case "skill_item_dmg_increase":
				GameContextModel.Instance.skill_item_dmg_increase = effect;
				break;
			case "skill_quick_reload":
				GameContextModel.Instance.skill_quick_reload = effect;
				break;
			case "skill_bucks_increase":
				GameContextModel.Instance.skill_bucks_increase = effect;
				break;
			}
		}
	}

	public override Dictionary<string, object> GetInitState ()
	{
		return new Dictionary<string, object> {
		};
	}
}
