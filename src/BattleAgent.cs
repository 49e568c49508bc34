using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// An agent's battle numbers: hit points, their limit, the damage it deals and its reach.
/// </summary>
public class BaseData
{
	public float Hp;
	public float HpLimit;
	public float dmg;
	public float dmg_range;
}

/// <summary>
/// The battle side of the hero, a monster, the protected robot or a car. Whatever changes Hp (a
/// skill, a monster's blow, the hero's shot, the tutorial) is reported the frame after: the
/// hero's HP goes to og_hero_hp and the HUD (Action_HeroAttacked, and Action_ChangeBloods when it
/// fell), with Action_HeroDead at 0 or below; the robot's goes to og_protectItem_hp; a monster at
/// 0 or below drops what it carries, is counted dead by AIContext and its exp is shown
/// (Action_UpdateOgXp).
/// </summary>
public class BattleAgent : MonoBehaviour
{
	public BaseData BaseData = new BaseData();

	// Not a number at first, so the first frame reports whatever Hp the agent was given, a blow
	// before it included.
	private float seenHp = float.NaN;

	void Start()
	{
		if (gameObject.tag == "Hero")
		{
			UFStore<ShootingStore>.Instance.AddChangeListener(heroShot);
		}
	}

	public void AddSkill(Skill skill)
	{
		skill.Emit(this);
	}

	/// <summary>
	/// A round ShootingStore has fired (its isShooting pulse) hits the target nearest the hero, a
	/// monster or a car, if it is within the gun's distance, for the gun's damage at its level.
	/// </summary>
	static IEnumerator heroShot(Dictionary<string, object> state)
	{
		if ((bool)state["isShooting"])
		{
			string gunID = (string)state["gunID"];
			string weaponID = StaticDataManager.Instance.ItemInfo.Data.Where(e => e.ID == gunID).First().Weapon_ID;
			WeaponInfoModel weapon = StaticDataManager.Instance.Weapon.Data.Where(e => e.ID == weaponID).First();
			GameObject hero = AIContext.Instance.Hero;
			GameObject target = AIContext.Instance.Monsters.Concat(FindObjectsOfType(typeof(CarManager)).Cast<CarManager>().Select(e => e.gameObject))
				.OrderBy(e => (e.transform.position - hero.transform.position).magnitude).FirstOrDefault();
			if (target && (target.transform.position - hero.transform.position).magnitude <= InfoModelHelper.GetWeaponCurrentLevelDistance(weapon))
			{
				target.GetCachedComponent<BattleAgent>().BaseData.Hp -= InfoModelHelper.GetWeaponCurrentLevelDmg(weapon);
			}
		}
		yield break;
	}

	void Update()
	{
		if (BaseData.Hp == seenHp)
		{
			return;
		}
		bool fell = BaseData.Hp < seenHp;
		seenHp = BaseData.Hp;

		if (gameObject == AIContext.Instance.Hero)
		{
			GameContextModel.Instance.og_hero_hp = BaseData.Hp;
			new UFAction("Action_HeroAttacked").AddProp("heroBattleAgent", this).Dispatch();
			if (fell)
			{
				new UFAction("Action_ChangeBloods").Dispatch();
			}
			if (BaseData.Hp <= 0)
			{
				new UFAction("Action_HeroDead").Dispatch();
			}
		}
		else if (gameObject == AIContext.Instance.ProtectedItem)
		{
			GameContextModel.Instance.og_protectItem_hp = BaseData.Hp;
		}
		else if (BaseData.Hp <= 0 && AIContext.Instance.Monsters.Contains(gameObject))
		{
			foreach (DropManager drop in gameObject.GetComponents<DropManager>())
			{
				drop.Drop();
			}
			AIContext.Instance.EnemyDead(gameObject);
			new UFAction("Action_UpdateOgXp").Dispatch();
		}
	}
}
