using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Runs one action at a time through the middleware chain and then every registered store, and
/// starts the next queued action only when the current one has finished. PriorityHigh actions go
/// before normal ones, first come first served among equals. Its coroutines tick every frame
/// whatever Time.timeScale is, on an object kept across scene loads.
/// </summary>
public static class UFDispatcher
{
	static List<UFMiddleware> middlewares = new List<UFMiddleware>();
	static List<UFStore> stores = new List<UFStore>();
	static Queue<UFAction> high = new Queue<UFAction>();
	static Queue<UFAction> normal = new Queue<UFAction>();
	static SimpleCoroutine current;
	static List<SimpleCoroutine> coroutines = new List<SimpleCoroutine>();
	static UFDispatcherRunner runner;
	internal static int ticks;

	/// <summary>
	/// Replaces the chain with the given middlewares, in that order.
	/// </summary>
	public static void ApplyMiddleware(params UFMiddleware[] chain)
	{
		middlewares = chain.ToList();
		for (int i = 0; i < chain.Length; i++)
		{
			chain[i].next = i + 1 < chain.Length ? chain[i + 1] : null;
		}
	}

	internal static void Register(UFStore store)
	{
		if (!stores.Contains(store))
		{
			stores.Add(store);
		}
	}

	internal static void Enqueue(UFAction action)
	{
		EnsureRunner();
		(action.isPriorityHigh ? high : normal).Enqueue(action);
	}

	internal static IEnumerator RunStores(UFAction action)
	{
		// Every store starts at once, in registration order, and the action ends when all have
		// ended; a store that waits a frame does not hold up the others.
		foreach (var running in stores.ToList().Select(store => RunCoroutine(store.Execute(action))).ToList())
		{
			yield return running;
		}
	}

	static IEnumerator run(UFAction action)
	{
		if (middlewares.Count > 0)
		{
			yield return RunCoroutine(middlewares[0].Execute(action));
		}
		else
		{
			yield return RunCoroutine(RunStores(action));
		}
	}

	/// <summary>
	/// Starts the routine at once; it goes on at the next frames until it ends.
	/// </summary>
	public static SimpleCoroutine RunCoroutine(IEnumerator routine)
	{
		EnsureRunner();
		var c = new SimpleCoroutine(routine);
		c.Step();
		if (!c.done)
		{
			coroutines.Add(c);
		}
		return c;
	}

	static void EnsureRunner()
	{
		if (!runner)
		{
			var go = new GameObject("UFDispatcher");
			UnityEngine.Object.DontDestroyOnLoad(go);
			runner = go.AddComponent<UFDispatcherRunner>();
		}
	}

	internal static void Tick()
	{
		ticks++;
		foreach (var c in coroutines.ToList())
		{
			if (!c.done && c.Ready())
			{
				c.Step();
			}
		}
		coroutines.RemoveAll(e => e.done);
		while (current == null || current.done)
		{
			current = null;
			if (high.Count == 0 && normal.Count == 0)
			{
				break;
			}
			current = RunCoroutine(run(high.Count > 0 ? high.Dequeue() : normal.Dequeue()));
		}
	}

	/// <summary>
	/// The runner went with its world: nothing queued or running is left.
	/// </summary>
	internal static void Clear()
	{
		high.Clear();
		normal.Clear();
		coroutines.Clear();
		current = null;
	}
}

public class UFDispatcherRunner : MonoBehaviour
{
	void Update()
	{
		UFDispatcher.Tick();
	}

	void OnDestroy()
	{
		UFDispatcher.Clear();
	}
}

/// <summary>
/// A routine on the dispatcher's scheduler. Yielding null or 0 waits a frame, a SimpleCoroutine or
/// an IEnumerator waits for it, a SimpleWaitForSeconds waits real time. An exception ends it and
/// every routine waiting on it.
/// </summary>
public class SimpleCoroutine
{
	IEnumerator routine;
	SimpleCoroutine waiter;
	float resumeAt = -1;
	int resumeTick;
	internal bool done;
	internal Exception error;

	internal SimpleCoroutine(IEnumerator routine)
	{
		this.routine = routine;
	}

	internal bool Ready()
	{
		return resumeAt >= 0 ? Time.realtimeSinceStartup >= resumeAt : resumeTick > 0 && UFDispatcher.ticks >= resumeTick;
	}

	internal void Step()
	{
		resumeAt = -1;
		resumeTick = 0;
		while (true)
		{
			try
			{
				if (!routine.MoveNext())
				{
					Finish(null);
					return;
				}
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				Finish(e);
				return;
			}
			var current = routine.Current;
			if (current is IEnumerator)
			{
				current = UFDispatcher.RunCoroutine((IEnumerator)current);
			}
			var child = current as SimpleCoroutine;
			if (child != null)
			{
				if (!child.done)
				{
					child.waiter = this;
					return;
				}
				if (child.error != null)
				{
					Finish(child.error);
					return;
				}
				continue;
			}
			var wait = current as SimpleWaitForSeconds;
			if (wait != null)
			{
				resumeAt = Time.realtimeSinceStartup + wait.seconds;
				return;
			}
			resumeTick = UFDispatcher.ticks + 1;
			return;
		}
	}

	void Finish(Exception e)
	{
		done = true;
		error = e;
		var w = waiter;
		waiter = null;
		if (w == null)
		{
			return;
		}
		if (e != null)
		{
			w.Finish(e);
		}
		else
		{
			w.Step();
		}
	}
}

/// <summary>
/// Waits real time, so it runs while Time.timeScale is 0.
/// </summary>
public class SimpleWaitForSeconds
{
	internal float seconds;

	public SimpleWaitForSeconds(float seconds)
	{
		this.seconds = seconds;
	}
}
