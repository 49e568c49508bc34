/*
 * Each frame, checks the attached BattleAgent; once its Hp falls below zero, fires an explosion
 * skill, counts it for achievements, waits two seconds, then swaps in a damaged car.
 */
using UnityEngine;
using System.Collections;

public class CarManager : MonoBehaviour
{
	BattleAgent BA;

	IEnumerator Start()
	{
		BA = gameObject.GetCachedComponent<BattleAgent>();

		while (BA)
		{
			// Strictly below zero, so an Hp of exactly 0 does not trigger the explosion.
			if (BA.BaseData.Hp < 0)
			{
				Skill skill = new Skill("skill_bang", SkillCastorType.Item);
				skill.Emit(BA);
				GameContextModel.Instance.st_oildrum_explode ++;
				GameContextModel.Instance.CheckAchievement();
					
				yield return new WaitForSeconds(2);

				_Spawner.Spawn("Item/DamagedCar", transform.position, transform.rotation);
				gameObject.Hide();
			}

			yield return null;
		}
	}
}
