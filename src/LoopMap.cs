using UnityEngine;

/// <summary>
/// The mission map of UI_mission01: its pieces under mapTouch/maps (map01, map02, …, one mission
/// node each) lie side by side, PieceWidth apart in their order, and the maps object's x is how far
/// the map is scrolled.
/// </summary>
public class LoopMap
{
	public static LoopMap Instance = new LoopMap();

	public const float PieceWidth = 960;

	/// <summary>
	/// Lays the pieces out again; with toStart the map is also scrolled back to its first piece.
	/// </summary>
	public void OnUpdate(bool toStart)
	{
		Transform maps = GameObject.Find("UIRoot/UI_mission01/mapTouch/maps").transform;
		if (toStart)
		{
			maps.localPosition = Vector3.zero;
		}
		for (int i = 0; i < maps.childCount; i++)
		{
			maps.GetChild(i).localPosition = new Vector3(i * PieceWidth, 0, 0);
		}
	}
}
