using UnityEngine;

/// <summary>
/// A trash container of the mission. The hero opens it by coming within
/// DropManager.PickUpDistance: trash_n_opened[Index] is set, AIContext counts it for the part,
/// a container with the mission's collection item (DPT CollectionPoint) drops GenItemInfo, and
/// the container is disabled, opened once.
/// </summary>
public class TrashManager : MonoBehaviour
{
	public int Index;
	public SpawnInfoModel SpwanInfo;
	public ItemInfoModel ItemInfo;
	public DropPointType DPT;
	public ItemInfoModel GenItemInfo;

	void Update()
	{
		if ((AIContext.Instance.Hero.transform.position - transform.position).magnitude > DropManager.PickUpDistance)
		{
			return;
		}
		GameContextModel.Instance.trash_n_opened[Index] = true;
		AIContext.Instance.TrashOpened(gameObject);
		if (DPT == DropPointType.CollectionPoint)
		{
			DropManager.Drop(DPT, GenItemInfo, transform.position);
		}
		enabled = false;
	}
}
