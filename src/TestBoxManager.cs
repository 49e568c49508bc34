using UnityEngine;

/// <summary>
/// A box holding a trial gun, ItemInfo. When the hero comes within DropManager.PickUpDistance the
/// gun becomes hero_test_gun_ID, ShootingStore hands it over with Action_UseTestGun, and the box
/// goes.
/// </summary>
public class TestBoxManager : MonoBehaviour
{
	public ItemInfoModel ItemInfo;

	void Update()
	{
		if ((AIContext.Instance.Hero.transform.position - transform.position).magnitude > DropManager.PickUpDistance)
		{
			return;
		}
		GameContextModel.Instance.hero_test_gun_ID = ItemInfo.ID;
		new UFAction("Action_UseTestGun").Dispatch();
		_Spawner.Recovery(gameObject);
	}
}
