using UnityEngine;

/// <summary>
/// The monsters' AI (EnemyInfo.AI), added to each monster by name. Once play has started and
/// until the mission is decided, the monster walks to the nearer of the hero and the robot the
/// hero protects, and hits it for its dmg once every AttackInterval seconds while within
/// AttackReach of where its walk stops.
/// </summary>
public class MonsterAI : MonoBehaviour
{
	public const float AttackInterval = 1;

	public const float AttackReach = 1;

	private float lastAttack = float.MinValue;

	void Update()
	{
		if (!AIContext.Instance.BeginGame || AIContext.Instance.FinishGame)
		{
			return;
		}
		GameObject target = AIContext.Instance.Hero;
		GameObject robot = AIContext.Instance.ProtectedItem;
		if (robot && distanceTo(robot) < distanceTo(target))
		{
			target = robot;
		}
		DynamicNavMeshAgent agent = GetComponent<DynamicNavMeshAgent>();
		agent.SetDestination(target.transform.position);
		if (distanceTo(target) <= agent.stoppingDistance + AttackReach && Time.time >= lastAttack + AttackInterval)
		{
			lastAttack = Time.time;
			target.GetCachedComponent<BattleAgent>().BaseData.Hp -= GetComponent<BattleAgent>().BaseData.dmg;
		}
	}

	private float distanceTo(GameObject go)
	{
		return (go.transform.position - transform.position).magnitude;
	}
}
