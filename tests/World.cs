using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test is a fresh start of the program: its body runs in a new load context, so the game's
/// statics (singletons, FluxMenu.run) start over, with a fresh world and a fresh PlayerPrefs file.
/// A test begins with `if (Isolated()) return;`.
/// </summary>
public abstract class World
{
	protected World()
	{
		Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".txt"));
		Engine.Reset();
	}

	protected bool Isolated([CallerMemberName] string test = null)
	{
		if (AssemblyLoadContext.GetLoadContext(GetType().Assembly) != AssemblyLoadContext.Default)
		{
			return false;
		}
		var context = new Fresh();
		var type = context.LoadFromAssemblyPath(GetType().Assembly.Location).GetType(GetType().FullName);
		try
		{
			type.GetMethod(test).Invoke(Activator.CreateInstance(type), null);
		}
		catch (TargetInvocationException e)
		{
			ExceptionDispatchInfo.Capture(e.InnerException).Throw();
		}
		finally
		{
			context.Unload();
		}
		return true;
	}

	class Fresh : AssemblyLoadContext
	{
		public Fresh() : base(true) { }

		protected override Assembly Load(AssemblyName name)
		{
			var game = name.Name == "Game" || name.Name == "UnityEngine" || name.Name == "Host";
			return game ? LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll")) : null;
		}
	}

	/// <summary>Starts the program the way the host does on the device named (`low` for a low-end one).</summary>
	protected static void StartMenu(params string[] device)
	{
		Program.Start(device);
	}

	protected static GameObject Find(string path)
	{
		return GameObject.Find(path);
	}

	protected static string Label(string path)
	{
		return Find(path).UILabel().text;
	}

	protected static void Click(string path)
	{
		Engine.Click(Find(path));
		Engine.Run(0.5f);
	}

	protected static bool Showing(string screen)
	{
		return Find("UIRoot/" + screen).activeSelf;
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
