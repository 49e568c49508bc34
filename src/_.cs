using UnityEngine;

/// <summary>
/// Debug logger: writes its arguments on one line.
/// </summary>
public static class _
{
	public static void Log(params object[] args)
	{
		Debug.Log(string.Join(" ", args));
	}
}
