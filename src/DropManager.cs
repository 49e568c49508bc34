using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A drop: on an enemy, the crate it leaves when it dies (BoxPoint); from a trash container, the
/// collection item found in it (CollectionPoint). The dropped item lies on the ground until the
/// hero comes within PickUpDistance: a crate is then added to og_box_list and counted with
/// Action_GetBag, a collection item with Action_GetCollection.
/// </summary>
public class DropManager : MonoBehaviour
{
	public const float PickUpDistance = 2;

	public DropPointType dropPointType;
	public ItemInfoModel itemInfo;

	/// <summary>
	/// Drops the item where this object stands; BattleAgent calls it when its enemy dies.
	/// </summary>
	public void Drop()
	{
		Drop(dropPointType, itemInfo, transform.position);
	}

	public static void Drop(DropPointType type, ItemInfoModel item, Vector3 position)
	{
		GameObject drop = _Spawner.Spawn(item.model, position, Quaternion.identity);
		drop.transform.SetPositionY(0);
		AIContext.Instance.Run(pickUp(drop, type, item));
	}

	static IEnumerator pickUp(GameObject drop, DropPointType type, ItemInfoModel item)
	{
		while ((AIContext.Instance.Hero.transform.position - drop.transform.position).magnitude > PickUpDistance)
		{
			yield return null;
		}
		_Spawner.Recovery(drop);
		if (type == DropPointType.BoxPoint)
		{
			List<string> boxes = StringHelper.GetSplitList(GameContextModel.Instance.og_box_list, ",");
			boxes.Add(item.ID);
			GameContextModel.Instance.og_box_list = StringHelper.JoinList(boxes, ",");
			new UFAction("Action_GetBag").Dispatch();
		}
		else
		{
			new UFAction("Action_GetCollection").Dispatch();
		}
	}
}
