using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Statics live for the whole process, so every test gets a fresh world and a fresh PlayerPrefs file.
/// </summary>
public abstract class World
{
	protected World()
	{
		Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".txt"));
		Engine.Reset();
		GameLevel.Instance.gameLevelType = GameLevelType.High;
	}
}

/// <summary>
/// Last link of a test chain: notes each action that reaches it, then hands it on to the stores.
/// </summary>
public class Recorder : UFMiddleware
{
	public List<UFAction> seen = new List<UFAction>();
	public float waitSeconds;

	public override IEnumerator Execute(UFAction action)
	{
		seen.Add(action);
		if (waitSeconds > 0)
		{
			yield return new SimpleWaitForSeconds(waitSeconds);
		}
		yield return UFDispatcher.RunCoroutine(Next(action));
	}
}
