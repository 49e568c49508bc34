/*
 * Runs one mission as a scene singleton: it loads the mission's spawn, task and drop data, then
 * spawns enemies, items and characters once their conditions hold. Start waits for BeginUpdate,
 * builds per-part enemy and trash counts, picks drop targets and fills three queues through
 * GenMonster, GenItem and GenChar. Update drains the heads of those queues, checks the win and
 * lose triggers, and raises a part's door flag. handleDoors turns that flag into an open MapDoor
 * and advances currentPartIndex, which EnemyDead and TrashOpened use to index per-part state.
 * Progress is shared with other code through GameContextModel.Instance.
 */
using System.Linq;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class AIContext : MonoBehaviour {

	public string MissionID;
	public RunLevel runLevel;
	
	public bool UseCurrent;
	public bool TestEnemy;
	public bool IsTut;

	public TestEnemyID testEnemyID;

	/// <summary>
	/// Spawn rows for MissionID, filtered in Start; the tutorial and MissionInfo_01 counts and
	/// conditions are overwritten there before any queueing.
	/// </summary>
	public List<SpawnInfoModel> spawnInfos;

	public MissionInfoModel MissionInfo;
	public GameContextModel GameContext;

	public GameObject MonsterPrefab;
	public GameObject MonsterHpPrefab;
	public GameObject MonsterHUDPrefab;
	public GameObject Hero;
	public GameObject ProtectedItem;
	public GameObject Bear;

	public List<GameObject> Monsters;

	public int MonsterNumLimit =10;

	/// <summary>
	/// Pending spawns. Update takes entries only from the front, so a head whose gen_condition is
	/// false holds back every entry behind it in the same queue.
	/// </summary>
	private List<GenEnemyInfo> genEnemyInfos = new List<GenEnemyInfo> ();
	private List<GenItemInfo> genItemInfos = new List<GenItemInfo> ();
	private List<GenCharInfo> genCharInfos = new List<GenCharInfo> ();

	/// <summary>
	/// Time of the last enemy spawn attempt. The -1 start lets the first attempt run right away.
	/// </summary>
	private float lastTime = -1;
	public float GenFrequency = 2;

	private static AIContext instance;

	public int MaxPart;

	/// <summary>
	/// Counts enemies spawned so far (1-based after increment), matched against dropBoxes and used
	/// in enemy names.
	/// </summary>
	private int index = 0;
	/// <summary>
	/// Counts spawned trash items; index2 - 1 becomes each TrashManager.Index.
	/// </summary>
	private int index2 = 0;
	/// <summary>
	/// Counts spawned Trash_Real items only, as a 1-based ordinal matched against dropCollections.
	/// </summary>
	private int index3 = 0;

	/// <summary>
	/// Both indexes are 1-based (set in Awake), so per-part and per-group arrays are read at index
	/// - 1.
	/// </summary>
	public int currentGroupIndex;
	public int currentPartIndex;

	/// <summary>
	/// Set in Start, then lowered by EnemyDead each time a part's enemies are all dead, so it holds
	/// the enemy total from the current part onward.
	/// </summary>
	public int AllEnemyCount;
	/// <summary>
	/// Enemy total of each remaining part, in part order; EnemyDead removes the front entry when
	/// that part is finished.
	/// </summary>
	public List<int> PartEnemyCount;
	/// <summary>
	/// Enemies not yet killed across the whole mission; reaching 0 sets group_all_killed.
	/// </summary>
	public int LastEnemyCount;
	public int PartCount;

	public List<MapDoor> MapDoors;

	/// <summary>
	/// Ordinals of Trash_Real items that carry the mission's collection drop (compared with
	/// index3).
	/// </summary>
	public List<int> dropCollections;
	/// <summary>
	/// Ordinals of spawned enemies that carry the drop box (compared with index); holds at most one
	/// value because boxes is 0 or 1.
	/// </summary>
	public List<int> dropBoxes;

	public bool BeginUpdate;
	public bool BeginGame;
	public bool FinishGame;
	public bool HeroDead;
	public bool RobotDead;

	private bool started;

	/// <summary>
	/// Seconds of countdown after a win or lose trigger before the result window opens; reset to 3
	/// whenever neither trigger holds.
	/// </summary>
	private float delay = 3;

	public int TrashCount;

	public List<int> PartTrashCount;

	/// <summary>
	/// One flag per part, indexed by currentPartIndex - 1, filled in Start. The door for a part
	/// opens once both of its flags are true.
	/// </summary>
	public List<bool> CurrentEnemyDead = new List<bool>();
	public List<bool> CurrentTrashOpened = new List<bool>();

	public int CurrentBucks;
	public int CurrentXp;

	public TaskInfoModel Task1;
	public TaskInfoModel Task2;
	public TaskInfoModel Task3;

	public bool TaskResult1;
	public bool TaskResult2;
	public bool TaskResult3;


	public string drop_box;

	/// <summary>
	/// Split spawn_id lists keyed by the raw comma-separated string, so each list is split only
	/// once.
	/// </summary>
	private Dictionary<string, string[]> stringCache =
		new Dictionary<string, string[]> ();

	public delegate void DelegateSomebodyDead ();

	/// <summary>
	/// Called at the end of every EnemyDead, after the enemy has been recycled.
	/// </summary>
	public DelegateSomebodyDead SomebodyDead;

	public void Run(IEnumerator ie){
		StartCoroutine (ie);
	}

	public void StopALlRun(){
		StopAllCoroutines ();
	}
	
	public static AIContext Instance {
		get {
			return instance;
		}
	}

	/// <summary>
	/// Linear scan over Monsters for the nearest one other than go. Returns null when go is the
	/// only monster or the list is empty.
	/// </summary>
	public GameObject GetClosedEnemy(GameObject go){
		float min = float.MaxValue;
		GameObject gMin = null;
		for (int i = 0; i < Monsters.Count; i++) {
			GameObject g = Monsters [i];
			if (g == go) {
				continue;
			}
			float m = Mathf.Abs ((g.transform.position - go.transform.position).magnitude);
			if(m < min){
				min = m;
				gMin = g;
			}
		}
		return gMin;
	}

	/// <summary>
	/// Same scan as GetClosedEnemy but returns the distance, which stays float.MaxValue when no
	/// other monster exists.
	/// </summary>
	public float GetClosedEnemyDistnace(GameObject go){
		float min = float.MaxValue;
		GameObject gMin = null;
		for (int i = 0; i < Monsters.Count; i++) {
			GameObject g = Monsters [i];
			if (g == go) {
				continue;
			}
			float m = Mathf.Abs ((g.transform.position - go.transform.position).magnitude);
			if(m < min){
				min = m;
				gMin = g;
			}
		}
		return min;
	}

	/// <summary>
	/// Returns every monster except go strictly closer than distance, in Monsters order.
	/// </summary>
	public List<GameObject> GetClosedEnemiesByDistnace(GameObject go, float distance){
		return Monsters.Where(e=>e!=go && (e.transform.position - go.transform.position).magnitude < distance).ToList ();
	}

	/// <summary>
	/// Sets the static instance before any Start runs, and starts group and part counting at 1.
	/// </summary>
	private void Awake(){
		instance = this;
		currentGroupIndex = 1;
		currentPartIndex = 1;
		GameContext = GameContextModel.Instance;
	}

	/// <summary>
	/// Draws a value in [0, 1) and walks the rates, subtracting each one until the draw falls
	/// inside a rate. Example: rates {0.2, 0.5}, draw 0.6: 0.6 is not below 0.2, leaving 0.4, which
	/// is below 0.5, so boxes[1] is returned. Returns null when the rates add up to less than the
	/// draw.
	/// </summary>
	public string WeightedRandomBox(List<string> boxes, List<float> rates) {
		int rateSum = 1;
		float choice = UnityEngine.Random.Range(0f, (float) rateSum);
		for (var i = 0; i < rates.Count; i++) {
			if (choice < rates[i])
				return boxes[i];
			choice -= rates[i];
		}
		return null;
	}



	/// <summary>
	/// Coroutine that does nothing until BeginUpdate is set, then sets up the mission. Update also
	/// waits on started, which is set only after all of this setup.
	/// </summary>
	private IEnumerator Start(){
		Input.multiTouchEnabled = true;
		
		while (!BeginUpdate) {
			yield return null;
		}
		MissionInfo = StaticDataManager.Instance.MissionInfo.Data.Where (e => e.ID == MissionID).FirstOrDefault ();

		// The tasks field must list at least three IDs, each present in TaskInfo, or the lookups
		// below throw.
		var taskids = StringHelper.GetSplitList (MissionInfo.tasks, ",");
		Task1 = StaticDataManager.Instance.TaskInfo.Data.Where (e => e.ID == taskids [0]).First ();
		Task2 = StaticDataManager.Instance.TaskInfo.Data.Where (e => e.ID == taskids [1]).First ();
		Task3 = StaticDataManager.Instance.TaskInfo.Data.Where (e => e.ID == taskids [2]).First ();

		// Compiles each task condition once here so the expression cache already holds them when
		// they are evaluated later.
		ExpressionCacheManager.Compile<Func<GameContextModel,bool>> (Task1.condition);
		ExpressionCacheManager.Compile<Func<GameContextModel,bool>> (Task2.condition);
		ExpressionCacheManager.Compile<Func<GameContextModel,bool>> (Task3.condition);

		spawnInfos = StaticDataManager.Instance.SpawnInfo.Data.Where (e => e.MissionInfo_ID == MissionID).ToList();

		// The tutorial runs only when the run level is not Low and neither tutorial-finished flag
		// is set.
		if (runLevel == RunLevel.Low) {
			IsTut = false;
		} else {
			if ( !GameContextModel.Instance.tut_main_is_finish && !GameContextModel.Instance.tut_all_is_finish )
			{
				IsTut = true;
			}
			else{
				IsTut = false;
			}
		}

		if (IsTut) {
			SpawnInfoModel si = spawnInfos.Where (e => e.ID == "SpawnInfo_124").First ();
			si.enemy_count = 2;
		} else {
			if (MissionID == "MissionInfo_01") {
				SpawnInfoModel si = spawnInfos.Where (e => e.ID == "SpawnInfo_124").First ();
				si.enemy_count = 5;
			}
		}

		if (IsTut) {
			List<SpawnInfoModel> es = spawnInfos.Where (e => e.type == SpawnType.Enemy.ToString()).ToList ();
			// The first three Enemy spawn rows, in data order, are given fixed conditions, so the
			// mission needs at least three such rows.
			es [0].gen_condition = "Tut_IsLeft";
			es [1].gen_condition = "Tut_IsChangeGun";
			es [2].gen_condition = "Tut_IsSupport";
		}else{
			if (MissionID == "MissionInfo_01") {
				List<SpawnInfoModel> es = spawnInfos.Where (e => e.type == SpawnType.Enemy.ToString ()).ToList ();
				es [0].gen_condition = "og_time_used>=-1";
				es [1].gen_condition = "og_time_used>=-1";
				es [2].gen_condition = "group_n_killed[1]>=3";
			}
		}

		// These locals hide the fields of the same names until they are copied into them below.
		int AllEnemyCount = spawnInfos.Where (e => e.type == SpawnType.Enemy.ToString ()).Select (e => e.enemy_count).Sum ();
		int maxPart = spawnInfos.Where (e => e.type == SpawnType.Enemy.ToString ()).Select (e => e.part_index).Max ();
		List<int> PartEnemyCount = new List<int> ();
		// Parts are numbered from 1 to the highest part_index among Enemy rows; a part with no
		// rows gets a count of 0.
		for (int i = 1; i <= maxPart; i++) {
			PartEnemyCount.Add(spawnInfos.Where (e => e.type == SpawnType.Enemy.ToString ()).Where (e=>e.part_index == i).Select(e=>e.enemy_count).Sum());
		}

		List<int> PartTrashCount = new List<int> ();
		for (int i = 1; i <= maxPart; i++) {
			PartTrashCount.Add(spawnInfos.Where (e => e.tag == SpawnTag.Trash.ToString()||e.tag == SpawnTag.Trash_Real.ToString()).Where (e=>e.part_index == i).Select(e=>e.enemy_count).Sum());
			CurrentEnemyDead.Add(false);
			// A part with no trash starts as opened, so its door depends only on its enemies.
			CurrentTrashOpened.Add(PartTrashCount[i - 1] == 0);
		}

		this.AllEnemyCount = AllEnemyCount;
		this.PartEnemyCount = PartEnemyCount;
		this.LastEnemyCount = AllEnemyCount;
		this.PartCount = PartEnemyCount.Count;
		this.PartTrashCount = PartTrashCount;
		this.MaxPart = maxPart;

		TrashCount = spawnInfos.Where (e => e.tag == SpawnTag.Trash.ToString()||e.tag == SpawnTag.Trash_Real.ToString()).Select (e=>e.enemy_count).Sum();

		// The door watcher starts before any spawning and runs for the rest of the scene.
		StartCoroutine (handleDoors ());


		int collections = MissionInfo.drop_count;

		int boxes = 0;
		// A single box by default; cleared when no box wins the weighted draw and forced back to
		// Crate_01 in the tutorial.
		boxes = 1;

		drop_box = WeightedRandomBox (StringHelper.GetSplitList(MissionInfo.drop_box,","), 
			(StringHelper.GetSplitList(MissionInfo.drop_rate,",").Select(e=>float.Parse(e)).ToList()));


		if (string.IsNullOrEmpty (drop_box)) {
			boxes = 0;
		}
		
		if (IsTut) {
			boxes = 1;
			drop_box = "Crate_01";
		}

		int trashRealSum = spawnInfos.Where (e => e.tag == SpawnTag.Trash_Real.ToString ()).Select (e => e.enemy_count).Sum ();
		// Picks drop_count distinct Trash_Real ordinals out of 1..trashRealSum to hold the
		// collection item.
		dropCollections = randNums(1,trashRealSum,collections);
		dropBoxes = randNums (1, AllEnemyCount, boxes);

		if (Hero) {
			// The starting HP values are stored in GameContextModel.
			GameContextModel.Instance.og_hero_hp = Hero.GetCachedComponent<BattleAgent> ().BaseData.Hp;
		}
		if (ProtectedItem) {
			GameContextModel.Instance.og_protectItem_hp = ProtectedItem.GetCachedComponent<BattleAgent> ().BaseData.Hp;
		}


		// Precompiles every impact expression before spawning begins.
		StaticDataManager.Instance.Impact.Data.ForEach(e => {
			ExpressionCacheManager.Compile<Func<ImpactContext, System.Int32>>(e.exp);
		});

		started = true;
		// Only queues spawns. Each row goes to the enemy, item or character queue according to its
		// type; rows of any other type are ignored.
		for (int i = 0; i < spawnInfos.Count; i++) {
			var sim = spawnInfos [i];
			if (SpawnType.Enemy.ToString () == sim.type) {
				GenMonster (sim.EnemyInfo_ID, sim.group_id, sim.enemy_count, MissionInfo,sim.tag==SpawnTag.Patrol.ToString(),sim);
			} else if (SpawnType.Item.ToString () == sim.type) {
				GenItem (sim.EnemyInfo_ID, MissionInfo, sim);
			} else if (SpawnType.Char.ToString () == sim.type) {
				GenChar (sim.EnemyInfo_ID, MissionInfo, sim);
			}
		}
		
	}

	/// <summary>
	/// Partial shuffle that draws n distinct values from min..max. Each pick swaps the last unused
	/// value into the picked slot and shrinks the range. Example: min 1, max 4, n 2: picks slot 1
	/// (value 2), slot 1 becomes 4; next pick is from {1, 4, 3}. Returns an empty list when max is
	/// 0 or n is 0.
	/// </summary>
	private List<int> randNums(int min, int max, int n){
		if (max == 0) {
			return new List<int> ();
		}
		List<int> sequence = new List<int>();
		List<int> list = new List<int>();
		for (int i = min; i <= max; i++) {
			sequence.Add(i);
		}    
		int len =  sequence.Count;
		while (n-- > 0) {
			int index = UnityEngine.Random.Range(0, len);
			list.Add(sequence[index]);
			sequence[index] = sequence[len - 1];
			len--;
		}
		return list;
	}

	/// <summary>
	/// Compiles (or reads from the cache) a boolean expression over GameContextModel and evaluates
	/// it on the current instance.
	/// </summary>
	public bool compile(string code){
		return ExpressionCacheManager.Compile<Func<GameContextModel,bool>> (code).Invoke (GameContextModel.Instance);
	}

	private void Update() {

		if (!BeginUpdate||!started) {
			return;
		}
		// In the tutorial the hero's HP is held at 100 or above every frame.
		if (IsTut && Hero.GetCachedComponent<BattleAgent> ().BaseData.Hp < 100) {
			Hero.GetCachedComponent<BattleAgent> ().BaseData.Hp = 100;
		}
		// Throttles enemy spawning to one per 1 / GenFrequency seconds; with GenFrequency 2, at
		// most one spawn every 0.5 s.
		if (Time.time > lastTime + 1 / GenFrequency) {
			lastTime = Time.time;
			bool generate = false;
			// Low run level or test mode spawns only while no monster is alive.
			if (runLevel == RunLevel.Low || TestEnemy) {
				if(Monsters.Count < 1){
					generate = true;
				}else{
					generate = false;
				}
			} else {
				generate = true;
			}
			if (genEnemyInfos.Count > 0 && generate &&
				compile(genEnemyInfos.First().SpawnInfo.gen_condition)) {
				GenEnemyInfo gei = genEnemyInfos.First ();
				genEnemyInfos.Remove (gei);

				// Counted before the drop check below, so the first spawned enemy is ordinal 1,
				// matching randNums(1, ...).
				index++;

				var enemyInfo = gei.enemyInfo;
				if (TestEnemy) {
					enemyInfo = StaticDataManager.Instance.EnemyInfo.Data.Where (e => e.ID == testEnemyID.ToString ()).First ();
				}

				// On Low, Bomb and Throw enemies are replaced by the Normal_Slow_Fast_01 enemy.
				if (runLevel == RunLevel.Low) {
					if (enemyInfo.type == "Bomb" || enemyInfo.type == "Throw") {
						enemyInfo = StaticDataManager.Instance.EnemyInfo.Data.Where (e => e.ID == TestEnemyID.Normal_Slow_Fast_01.ToString ())
                        .First ();
					}
				}

				// The enemy is a shell from MonsterPrefab with a randomly chosen model, an
				// animation resource object and an AI component attached as children or
				// components.
				GameObject enemy = _Spawner.Spawn (MonsterPrefab, gei.SpawnerPoint.position, Quaternion.identity);

				var modelpaths = StringHelper.GetSplitList ( enemyInfo.model_path ,",");

				var path = modelpaths[UnityEngine.Random.Range(0, modelpaths.Count)];

				GameObject model = _Spawner.Spawn (path, gei.SpawnerPoint.position, Quaternion.identity);
				enemy.transform.SetPositionY (0);
				enemy.GetCachedComponent<EnemyManager> ().IsWander = gei.isWander;

				// The AI type comes from data and is removed again in EnemyDead, since the enemy
				// object is returned to the spawner pool.
				enemy.AddComponent (enemyInfo.AI);
				model.transform.parent = enemy.transform;
				model.name = enemyInfo.name;
				model.transform.parent = enemy.transform;
				model.transform.localPosition = Vector3.zero;
				model.transform.localRotation = Quaternion.identity;
				EnemyManager em = enemy.GetCachedComponent<EnemyManager> ();
				em.EnemyRes = _Spawner.Spawn ("ResModelPrefab/" + enemyInfo.action, Vector3.zero, Quaternion.identity).GetCachedComponent<EnemyResModel> ();
				em.EnemyRes.name = enemyInfo.action;
				em.EnemyRes.transform.parent = enemy.transform;
				em.name = "Action";
				em.EnemyRes.transform.localPosition = Vector3.zero;
				em.EnemyRes.transform.localRotation = Quaternion.identity;

				BattleAgent ba = enemy.GetCachedComponent<BattleAgent> ();
				EnemyAnimationManager am = enemy.GetCachedComponent<EnemyAnimationManager> ();
				var enemyRes = em.EnemyRes;
				am.AnimationComponent = model.GetCachedComponent<UnityEngine.Animation> ();
				am.Idle = enemyRes.idle; 
				am.Walk = enemyRes.walk;   
				am.Run = enemyRes.run;  
				am.Attacks = enemyRes.attacks;
				am.Die = enemyRes.die;
				am.Shakes = enemyRes.shakes;
				am.SkillAnims = enemyRes.skillAnims;

				enemy.GetCachedComponent<DynamicNavMeshAgent> ().stoppingDistance = enemyRes.stopping_distance;
				
				// The nav mesh comes from the MapPart whose Index equals the spawn row's part, via
				// its child named "_NavMeshData_" plus the part's name.
				GameObject mapPart = FindObjectsOfType (typeof(MapPart)).Select (e => e as MapPart).Where (e => e.Index == gei.SpawnInfo.part_index).First ().gameObject;

				enemy.GetCachedComponent<DynamicNavMeshAgent> ().navMeshData = mapPart.FindChildFirstLevel ("_NavMeshData_" + mapPart.name).GetCachedComponent<NavMeshData> ();

				ba.BaseData.Hp = ba.BaseData.HpLimit = enemyInfo.hp;
				ba.BaseData.dmg = enemyInfo.atk;
				ba.BaseData.dmg_range = 0.1f;

				GameObject hp = _Spawner.Spawn (MonsterHpPrefab, Vector3.zero, Quaternion.identity);
				GameObject hud = _Spawner.Spawn (MonsterHUDPrefab, Vector3.zero, Quaternion.identity);

				// Health bar and HUD are separate UI objects under UIRoot; EnemyDead recycles them
				// through the references stored on _Health.
				hp.transform.parent = GameObject.Find ("UIRoot/MonsterUI").transform;

				hud.transform.parent = GameObject.Find ("UIRoot/HUD").transform;
				hud.transform.localScale = Vector3.one;

				hud.GetCachedComponent<UIFollowTarget>().gameCamera = Camera.main;
				hud.GetCachedComponent<UIFollowTarget>().uiCamera = UICamera.mainCamera;
				hud.GetCachedComponent<UIFollowTarget>().target = enemy.GetCachedComponent<_Health>().HeadAncher.transform;

				enemy.GetCachedComponent<_Health> ().HUDText = hud;
				enemy.GetCachedComponent<_Health> ().Hp = hp;
				enemy.GetCachedComponent<_Health> ().WhiteHp = hp.FindChild ("WhiteHp");
				enemy.name = "Enemy_" + index;

				enemy.GetCachedComponent<EnemyManager> ().EnemyInfo = enemyInfo;
				enemy.GetCachedComponent<EnemyManager> ().GroupIndex = gei.groupIndex;
				enemy.GetCachedComponent<EnemyManager> ().TPose = model;
				enemy.GetCachedComponent<EnemyManager> ().UpperBody = model.FindChild ("Bip001 Spine1");
				enemy.GetCachedComponent<EnemyManager> ().SpawnerPoint = gei.SpawnerPoint.gameObject;

				// Only the enemy whose spawn ordinal was picked into dropBoxes gets a DropManager
				// for the chosen drop_box item.
				if (MissionInfo != null && dropBoxes.Contains (index)) {
					DropManager dm = enemy.AddComponent<DropManager> ();
					dm.dropPointType = DropPointType.BoxPoint;
					dm.itemInfo = StaticDataManager.Instance.ItemInfo.Data.Where (e => e.ID == drop_box)
                        .First ();
				}

				GameObject dmAtk = enemy.FindChild ("AttackPoint");
				GameObject dmAtk2 = enemy.FindChild ("AtkPoint2");

				// Nests AtkPoint2 under AttackPoint with a reset local transform when both exist.
				if (dmAtk && dmAtk2) {
					dmAtk2.transform.parent = dmAtk.transform;
					dmAtk2.transform.localPosition = Vector3.zero;
					dmAtk2.transform.localScale = Vector3.one;
					dmAtk2.transform.localEulerAngles = Vector3.zero;
				}


				// Start is called directly after the animation clips and Animation component have
				// been assigned above.
				enemy.GetComponent<EnemyAnimationManager> ().Start ();
			


				Monsters.Add (enemy);
				GameContextModel.Instance.og_enemy_count = Monsters.Count;

			}
		}

		// Items are taken one per frame, only from the head and only when its condition holds; the
		// head leaves the queue only once it has been handled.
		if (genItemInfos.Count > 0) {
			GenItemInfo gii = genItemInfos.First ();
			if(compile(gii.SpawnInfo.gen_condition))
			{
				// Trash of either kind gets a random yaw and is numbered in spawn order for
				// TrashManager.
				if (gii.SpawnInfo.tag == SpawnTag.Trash.ToString ()||gii.SpawnInfo.tag == SpawnTag.Trash_Real.ToString ()) {
					GameObject loot = _Spawner.Spawn (gii.itemInfo.model, gii.SpawnerPoint.position, Quaternion.identity);
					loot.transform.SetPositionY (0);
					loot.transform.Rotate (Vector3.up, UnityEngine.Random.Range(0,360));
					loot.FindChild ("Magnifier").transform.eulerAngles = new Vector3 (90, 180, 0);
					index2++;
					loot.GetCachedComponent<TrashManager> ().Index = index2 - 1;
					loot.GetCachedComponent<TrashManager> ().SpwanInfo = gii.SpawnInfo;
					loot.GetCachedComponent<TrashManager> ().ItemInfo = gii.itemInfo;
					// Only Trash_Real advances index3, so dropCollections ordinals count real
					// trash only.
					if (gii.SpawnInfo.tag == SpawnTag.Trash_Real.ToString ()) {
						index3++;
						if (dropCollections.Contains (index3)) {
							loot.GetCachedComponent<TrashManager> ().DPT = DropPointType.CollectionPoint;
							loot.GetCachedComponent<TrashManager> ().GenItemInfo = StaticDataManager.Instance.ItemInfo.Data.Where(e1 => e1.ID == MissionInfo.drop_collection).First ();
						}
					}
				}
				else if (gii.SpawnInfo.tag == SpawnTag.Test_Gun_Box.ToString () && runLevel == RunLevel.High) {
					GameObject box = _Spawner.Spawn (gii.itemInfo.model, gii.SpawnerPoint.position, Quaternion.identity);
					box.transform.SetPositionY (0);
					box.GetCachedComponent<TestBoxManager> ().ItemInfo = gii.itemInfo;
				}
				else if(runLevel == RunLevel.High)
				{
					GameObject box = _Spawner.Spawn (gii.itemInfo.model, gii.SpawnerPoint.position, Quaternion.identity);
					box.transform.SetPositionY (0);
				}
				genItemInfos.Remove (gii);
			}
		}

		// The head character entry is removed on every frame it is checked, whether or not its
		// condition held, so it spawns only if the condition is true on that one check.
		if (genCharInfos.Count > 0) {
			GenCharInfo gci = genCharInfos.First ();
			if(compile(gci.SpawnInfo.gen_condition))
			{
				GameObject chara = _Spawner.Spawn (gci.CharInfo.model_path, Vector3.zero, Quaternion.identity);
				chara.transform.SetPositionY (0);
				if(gci.SpawnInfo.tag == SpawnTag.ProtectedItem.ToString())
				{
					ProtectedItem = chara;
					GameObject hp = _Spawner.Spawn (MonsterHpPrefab, Vector3.zero, Quaternion.identity);
					hp.transform.parent = GameObject.Find ("UIRoot/MonsterUI").transform;
					hp.UISprite().color = Color.green;
					ProtectedItem.GetCachedComponent<_Health> ().Hp = hp;
					ProtectedItem.GetCachedComponent<_Health> ().WhiteHp = hp.FindChild ("WhiteHp");
					ProtectedItem.GetCachedComponent<RobotManager> ().Path = gci.SpawnInfo.spawn_id;
					// The protected item copies the hero's current HP and HP limit and follows the
					// path named by spawn_id.
					ProtectedItem.GetCachedComponent<BattleAgent> ().BaseData.Hp = Hero.GetCachedComponent<BattleAgent> ().BaseData.Hp * 1;
					ProtectedItem.GetCachedComponent<BattleAgent> ().BaseData.HpLimit = Hero.GetCachedComponent<BattleAgent> ().BaseData.HpLimit * 1;
					ProtectedItem.GetCachedComponent<RobotManager> ().speed = float.Parse (gci.CharInfo.speed);
				}
			}
			genCharInfos.Remove (gci);
		}

		// Win is checked before lose, so the win trigger wins when both hold. The countdown runs
		// at twice frame time on a win (about 1.5 s from 3), once on a loss, and three times for
		// Defense missions (about 1 s).
		if (MissionInfo != null && compile(MissionInfo.win_trigger)) {
			FinishGame = true;
			
			delay -= Time.deltaTime*2;
			// The result window also waits for CameraFieldOfViewManager.Finish; disabling this
			// component stops further Update calls.
			if (delay <= 0&&CameraFieldOfViewManager.Finish) {
				
				SoundManager.Instance.StopAll ();

				GameContextModel.Instance.og_result = true;
				new UFAction ("Action_ShowWindow").AddProp ("currentShow", "UI_failandsuccess01").PriorityHigh ().Dispatch ();
				this.enabled = false;
			}
		} else if (MissionInfo != null && compile(MissionInfo.lose_trigger)) {
			FinishGame = true;
			delay -= Time.deltaTime;
			
			if (MissionInfo.type == MissionType.Defense.ToString ()) {
				delay -= Time.deltaTime * 2;
			}

			if (delay <= 0&&CameraFieldOfViewManager.Finish) {
				SoundManager.Instance.StopAll ();
				GameContextModel.Instance.og_result = false;

				new UFAction ("Action_ShowWindow").AddProp ("currentShow", "UI_failandsuccess01").PriorityHigh ().Dispatch ();
				this.enabled = false;
			}
		} else {
			delay = 3;
		}
		// When the current part's enemies are dead and its trash is opened, its door flag is
		// raised; handleDoors acts on it.
		if (CurrentEnemyDead [currentPartIndex - 1] && CurrentTrashOpened [currentPartIndex - 1]) {
			GameContextModel.Instance.door_n_opened [currentPartIndex - 1] = true;
			
		}

	}

	/// <summary>
	/// Queues count entries. Each draws its own enemy ID from the comma-separated list, and the
	/// row's group, wander flag and spawn row are kept with it.
	/// </summary>
	public void GenMonster(String enemyInfoID, int groupIndex, int count, MissionInfoModel missionInfo,bool isWander,SpawnInfoModel sim){
		GameObject part = FindObjectsOfType (typeof(MapPart)).Select(e=>e as MapPart).Where(e=>e.Index == sim.part_index).
			First().gameObject;

		// With several spawn IDs, each queued enemy picks its own random point; with one ID, all
		// share point.
		bool isSelf = sim.spawn_id.Contains (",");

		GameObject point = part.FindChild (getSpwanId (sim.spawn_id));

		var ids = enemyInfoID.Split (',');
		for (int i = 0; i < count; i++) {
			var id = ids [UnityEngine.Random.Range (0, ids.Count ())];
			GenEnemyInfo gei = new GenEnemyInfo ();
			gei.enemyInfo = StaticDataManager.Instance.EnemyInfo.Data.Where (e => e.ID == id).First ();
			gei.groupIndex = groupIndex;
			gei.count = count;

			string spawn_id = getSpwanId (sim.spawn_id);

			gei.SpawnerPoint = isSelf?part.FindChild (spawn_id).transform:point.transform;
			gei.MissionInfo = missionInfo;
			gei.isWander = isWander;
			gei.SpawnInfo = sim;
			genEnemyInfos.Add (gei);
				
		}
	}

	/// <summary>
	/// Returns ids unchanged when it has no comma; otherwise a random element of its cached split.
	/// </summary>
	private string getSpwanId(string ids){
		if (ids.Contains (",")) {
			if (stringCache.ContainsKey (ids)) {
				return stringCache [ids] [UnityEngine.Random.Range (0, stringCache [ids].Length)];
			} else {
				stringCache [ids] = ids.Split (',');
				return stringCache [ids] [UnityEngine.Random.Range (0, stringCache [ids].Length)];
			}
		} else {
			return ids;
		}
	}

	/// <summary>
	/// Queues a single item at a spawn point inside the map part that matches the row's part_index.
	/// </summary>
	public void GenItem(String itemInfoID, MissionInfoModel missionInfo, SpawnInfoModel sim){
		GameObject part = FindObjectsOfType (typeof(MapPart)).Select(e=>e as MapPart).Where(e=>e.Index == sim.part_index).
			First().gameObject;
		GameObject point = part.FindChild(getSpwanId (sim.spawn_id));
		GenItemInfo gii = new GenItemInfo ();
		gii.itemInfo = StaticDataManager.Instance.ItemInfo.Data.Where (e => e.ID == itemInfoID).First ();
		gii.SpawnerPoint = point.transform;
		gii.MissionInfo = missionInfo;
		gii.SpawnInfo = sim;
		genItemInfos.Add (gii);
	}

	public void GenChar(String charInfoID, MissionInfoModel missionInfo, SpawnInfoModel sim){
		GameObject part = FindObjectsOfType (typeof(MapPart)).Select(e=>e as MapPart).Where(e=>e.Index == sim.part_index).
			First().gameObject;
		GameObject point = part.FindChild(getSpwanId (sim.spawn_id));
		GenCharInfo gci = new GenCharInfo ();
		gci.CharInfo = StaticDataManager.Instance.CharInfo.Data.Where (e => e.ID == charInfoID).First ();
		// A missing point leaves SpawnerPoint null; Update places characters at the origin anyway.
		gci.SpawnerPoint = point? point.transform:null;
		gci.MissionInfo = missionInfo;
		gci.SpawnInfo = sim;
		genCharInfos.Add (gci);
	}

	/// <summary>
	/// Handles the doors.
	/// </summary>
	IEnumerator handleDoors(){
		// Polls door flags forever. On a raised flag whose door is unused it opens the door, shows
		// the gate message, plays the sound and waits until the player uses it. Then it advances
		// currentPartIndex and sets the matching door_n_closed flag.
		while (true) {
			for (int i = 0; i < GameContextModel.Instance.door_n_opened.Length; i++) {
				if (GameContextModel.Instance.door_n_opened [i]&&MapDoors.Count > i&&!MapDoors [i].Used) {
					MapDoors [i].IsOpen = true;
					
					GameObject gateisopened = _Spawner.Spawn ("UIPart/gatemsg");
					gateisopened.transform.parent = GameObject.Find ("UIRoot/Other").transform;

					SoundManager.Instance.PlayOneShot (SoundManager.Instance.fx_dooropen);
					while (!MapDoors [i].Used) {
						yield return null;
					}
					currentPartIndex++;
					GameContextModel.Instance.door_n_closed [i] = true;
					
				} else {
					yield return null;
				}
			}
		}
	}

	/// <summary>
	/// Pays out the enemy's money and XP, updates part, group and kill counters, recycles the
	/// enemy's parts and notifies listeners.
	/// </summary>
	public void EnemyDead(GameObject enmey){
		CurrentBucks += enmey.GetCachedComponent<EnemyManager> ().EnemyInfo.money;
		CurrentXp += enmey.GetCachedComponent<EnemyManager> ().EnemyInfo.exp;
		Monsters.Remove (enmey);
		GameContextModel.Instance.og_enemy_count = Monsters.Count;
		LastEnemyCount--;

		// AllEnemyCount - LastEnemyCount is the number of kills in the current part. Example:
		// parts {4, 6}, total 10. After 4 kills LastEnemyCount is 6, 10 - 6 = 4 equals the front
		// count, so the total drops to 6 and the current part's enemies are marked dead.
		if (PartEnemyCount.Count>0&&AllEnemyCount - LastEnemyCount == PartEnemyCount [0]) {
			AllEnemyCount -= PartEnemyCount [0];
			PartEnemyCount.RemoveAt (0);
			CurrentEnemyDead [currentPartIndex - 1] = true;
			
		}
		_Health hea = enmey.GetCachedComponent<_Health> ();
		// Read after the dead enemy was removed from Monsters. A group counts as fully killed when
		// no living monster has that group, and only currentGroupIndex is checked.
		var list = Monsters.Select (x => x.GetCachedComponent<EnemyManager> ().GroupIndex);
		GameContextModel.Instance.group_n_killed [enmey.GetCachedComponent<EnemyManager> ().GroupIndex - 1]++;
		if (list.Where (x => x == currentGroupIndex).Count () == 0) {
			GameContextModel.Instance.group_n_all_killed [currentGroupIndex - 1] = true;
			currentGroupIndex ++;
		}
		if (LastEnemyCount == 0) {
			GameContextModel.Instance.group_all_killed = true;
		}
		GameContextModel.Instance.og_enemy_killed ++;
		GameObject hp = hea.Hp;
		GameObject hud = hea.HUDText;


		if(hp)
		_Spawner.Recovery (hp);
		if(hud)
		_Spawner.Recovery (hud);
		 
		_Spawner.Recovery (enmey.GetCachedComponent<EnemyManager> ().EnemyRes.gameObject);
		enmey.GetCachedComponent<ThingIndicator> ().DestroyIndicator ();

		// The model is detached before recycling so it returns to the pool separately from the
		// enemy shell.
		enmey.GetCachedComponent<EnemyManager> ().TPose.transform.parent = null;
		// Removes the AI component added by type in Update so the pooled shell is free of it when
		// it is reused.
		DestroyImmediate (enmey.GetComponent (enmey.GetCachedComponent<EnemyManager> ().EnemyInfo.AI));
		_Spawner.Recovery (enmey.GetCachedComponent<EnemyManager> ().TPose);
		_Spawner.Recovery (enmey);
		GameContextModel.Instance.st_enemy_killed_total += 1;
		GameContextModel.Instance.CheckAchievement ();

		if (SomebodyDead != null) {
			SomebodyDead ();
		}

		// Tutorial group flags follow from currentGroupIndex after it may have advanced above, so
		// 2 means group 1 is done.
		if (IsTut) {
			if (currentGroupIndex == 2) {
				GameContextModel.Instance.Tut_Group1Dead = true;
			} else if (currentGroupIndex == 3) {
				GameContextModel.Instance.Tut_Group2Dead = true;
			} else if (currentGroupIndex == 4) {
				GameContextModel.Instance.Tut_Group3Dead = true;
			}
		}
	}

	public void TrashOpened(GameObject trash){
		int start = 0;
		int count = 0;

		// Picks the slice of trash_n_opened that belongs to the current part. Parts are 1-based
		// here, and PartTrashCount holds per-part counts, not running totals, so start sums the
		// earlier parts. Example: with counts {2,3,4} and part 3, start is 5 and count is 4.
		if (currentPartIndex != 1 && currentPartIndex != MaxPart) {
			start = PartTrashCount.Take (currentPartIndex - 1).Sum ();
			count = PartTrashCount [currentPartIndex - 1];
		} else if (currentPartIndex == 1 && currentPartIndex == MaxPart) {
			start = 0;
			count = TrashCount;
		} else if(currentPartIndex ==  1 && currentPartIndex != MaxPart) {
			start = 0;
			count = PartTrashCount [currentPartIndex - 1];
		} else if(currentPartIndex != 1 && currentPartIndex == MaxPart) {
			start = PartTrashCount.Take (currentPartIndex - 1).Sum ();
			count = PartTrashCount [currentPartIndex - 1];
		}
		// Checks count trash_n_opened flags from start, and the part counts as opened only when
		// none is false. A range with no entries also counts as opened.
		CurrentTrashOpened [currentPartIndex - 1] = 
			GameContextModel.Instance.trash_n_opened.Skip (start).Take (count).
			Where (e => e == false).Count () == 0;
	}

}
