using UnityEngine;

/// <summary>
/// What AIContext knows of one spawned enemy: its data row, group, model and spawn point.
/// </summary>
public class EnemyManager : MonoBehaviour
{
	public EnemyInfoModel EnemyInfo;
	public int GroupIndex;
	public bool IsWander;
	public EnemyResModel EnemyRes;
	public GameObject TPose;
	public GameObject UpperBody;
	public GameObject SpawnerPoint;
}

/// <summary>
/// The animation set of an enemy action prefab (ResModelPrefab/&lt;action&gt;): clip names and the
/// distance its enemy stops at.
/// </summary>
public class EnemyResModel : MonoBehaviour
{
	public string idle;
	public string walk;
	public string run;
	public string[] attacks;
	public string die;
	public string[] shakes;
	public string[] skillAnims;
	public float stopping_distance;
}

/// <summary>
/// Plays an enemy's clips on its model's Animation. AIContext assigns the clips of the enemy's
/// action and then calls Start by hand.
/// </summary>
public class EnemyAnimationManager : MonoBehaviour
{
	public Animation AnimationComponent;
	public string Idle;
	public string Walk;
	public string Run;
	public string[] Attacks;
	public string Die;
	public string[] Shakes;
	public string[] SkillAnims;

	public void Start()
	{
		AnimationComponent.Play(Idle);
	}
}

/// <summary>
/// Walks its enemy straight to the destination at speed, as far as stoppingDistance from it.
/// navMeshData is the navmesh of the enemy's map part.
/// </summary>
public class DynamicNavMeshAgent : MonoBehaviour
{
	public NavMeshData navMeshData;
	public float speed = 3.5f;
	public float stoppingDistance;

	private Vector3 destination;
	private bool hasPath;

	public void SetDestination(Vector3 target)
	{
		destination = target;
		hasPath = true;
	}

	void Update()
	{
		if (hasPath && (destination - transform.position).magnitude > stoppingDistance)
		{
			transform.position = Vector3.MoveTowards(transform.position, destination, speed * Time.deltaTime);
		}
	}
}

/// <summary>
/// The navmesh of one map part, on its "_NavMeshData_&lt;part&gt;" child.
/// </summary>
public class NavMeshData : MonoBehaviour
{
}

/// <summary>
/// An agent's HP bar (Hp, under UIRoot/MonsterUI, with its WhiteHp child) and its HUD text, which
/// follows HeadAncher, the child above the head. The bars show the BattleAgent's share of HP left.
/// </summary>
public class _Health : MonoBehaviour
{
	public GameObject HeadAncher;
	public GameObject HUDText;
	public GameObject Hp;
	public GameObject WhiteHp;

	void Awake()
	{
		HeadAncher = transform.Find("HeadAncher").gameObject;
	}

	void Update()
	{
		BaseData data = GetComponent<BattleAgent>().BaseData;
		if (Hp)
		{
			Hp.UISprite().fillAmount = data.Hp / data.HpLimit;
		}
		if (WhiteHp)
		{
			WhiteHp.UISprite().fillAmount = data.Hp / data.HpLimit;
		}
	}
}

/// <summary>
/// The HUD pointer to a thing off screen. Nothing is drawn here, so the pointer is this component
/// alone; DestroyIndicator removes it.
/// </summary>
public class ThingIndicator : MonoBehaviour
{
	public void DestroyIndicator()
	{
		Destroy(this);
	}
}
