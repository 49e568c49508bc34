using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A skill an agent casts. Item skills act at once: skill_passive_addhp gives the hero the HP of
/// the player's level, skill_bang (an exploding car) takes the car's dmg from every monster within
/// its dmg_range. Support skills come from the support's Weapon row (weaponId): skill_heal gives the
/// hero its dmg back; the others are put down where the hero stands and hit monsters within the
/// support's distance, each for the amount the weapon screen shows for it: the sentry
/// (skill_guntower) the nearest one and the fire trap (skill_firetrap) every one, at the support's
/// frequency for its cold time; the bear trap (skill_bear) the nearest one and the mine
/// (skill_mine) every one, once, as soon as a monster comes within reach.
/// </summary>
public class Skill
{
	// The impact numbers of each support, worked out once a run: the support levels and the gun
	// power can change between runs.
	private static Dictionary<string, ImpactContext> contexts = new Dictionary<string, ImpactContext>();

	private string skillId;
	private string weaponId;

	public Skill(string skillId, SkillCastorType castor) : this(skillId, null, castor)
	{
	}

	/// <summary>
	/// The castor (an item or a support) follows from the skill itself, so it is not kept.
	/// </summary>
	public Skill(string skillId, string weaponId, SkillCastorType castor)
	{
		this.skillId = skillId;
		this.weaponId = weaponId;
	}

	public static void ClearCache()
	{
		contexts.Clear();
	}

	public void Emit(BattleAgent caster)
	{
		BaseData data = caster.BaseData;
		switch (skillId)
		{
			case "skill_passive_addhp":
				data.HpLimit = data.Hp = StaticDataManager.Instance.Levelup.Data.Where(e => e.level == GameContextModel.Instance.player_level).First().hp;
				break;
			case "skill_bang":
				foreach (GameObject monster in AIContext.Instance.GetClosedEnemiesByDistnace(caster.gameObject, data.dmg_range))
				{
					monster.GetCachedComponent<BattleAgent>().BaseData.Hp -= data.dmg;
				}
				break;
			case "skill_heal":
				data.Hp = Mathf.Min(data.HpLimit, data.Hp + impact().dmg);
				break;
			case "skill_guntower":
				putDown(caster, false, false, (1 + impact().skill_weapon_dmg_increase) * impact().dmg);
				break;
			case "skill_firetrap":
				putDown(caster, true, false, impact().total_power * impact().dmg_range * 3 * (1 + impact().skill_item_dmg_increase));
				break;
			case "skill_bear":
				putDown(caster, false, true, impact().total_power * impact().dmg_range * 5 * (1 + impact().skill_item_dmg_increase));
				break;
			case "skill_mine":
				putDown(caster, true, true, impact().total_power * impact().dmg_range * 2.2f * (1 + impact().skill_item_dmg_increase));
				break;
		}
	}

	private WeaponInfoModel weapon()
	{
		return StaticDataManager.Instance.Weapon.Data.Where(e => e.ID == weaponId).First();
	}

	private ImpactContext impact()
	{
		if (!contexts.ContainsKey(weaponId))
		{
			ImpactContext context = new ImpactContext();
			context.dmg = InfoModelHelper.GetWeaponCurrentLevelDmg(weapon());
			context.dmg_range = weapon().dmg_range;
			context.total_power = GameContextModel.Instance.total_power;
			context.skill_weapon_dmg_increase = GameContextModel.Instance.skill_weapon_dmg_increase;
			context.skill_item_dmg_increase = GameContextModel.Instance.skill_item_dmg_increase;
			contexts[weaponId] = context;
		}
		return contexts[weaponId];
	}

	/// <summary>
	/// Puts the support down at the caster's feet (prefab Skill/&lt;skillId&gt;) and lets it act.
	/// </summary>
	private void putDown(BattleAgent caster, bool all, bool once, float amount)
	{
		GameObject placed = _Spawner.Spawn("Skill/" + skillId, caster.transform.position, Quaternion.identity);
		placed.transform.SetPositionY(0);
		AIContext.Instance.Run(act(placed, all, once, amount));
	}

	private IEnumerator act(GameObject placed, bool all, bool once, float amount)
	{
		float distance = InfoModelHelper.GetWeaponCurrentLevelDistance(weapon());
		if (once)
		{
			while (AIContext.Instance.GetClosedEnemyDistnace(placed) >= distance)
			{
				yield return null;
			}
			hit(placed, all, distance, amount);
		}
		else
		{
			float interval = 1 / InfoModelHelper.GetWeaponCurrentLevelFrequency(weapon());
			for (float t = InfoModelHelper.GetWeaponCurrentLevelColdTime(weapon()); t > 0; t -= interval)
			{
				hit(placed, all, distance, amount);
				yield return new WaitForSeconds(interval);
			}
		}
		_Spawner.Recovery(placed);
	}

	private void hit(GameObject placed, bool all, float distance, float amount)
	{
		List<GameObject> monsters = AIContext.Instance.GetClosedEnemiesByDistnace(placed, distance);
		if (!all)
		{
			GameObject nearest = AIContext.Instance.GetClosedEnemy(placed);
			monsters = monsters.Where(e => e == nearest).ToList();
		}
		foreach (GameObject monster in monsters)
		{
			monster.GetCachedComponent<BattleAgent>().BaseData.Hp -= amount;
		}
	}
}
