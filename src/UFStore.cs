using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A store receives every action that passes the middleware chain.
/// </summary>
public abstract class UFStore
{
	public abstract IEnumerator Execute(UFAction action);

	public abstract Dictionary<string, object> GetInitState();
}

/// <summary>
/// One store per T. EmitChange copies the [Binding] fields into the state and runs each listener in
/// turn, each to its end; listeners are kept the way UIRouter keeps them.
/// </summary>
public abstract class UFStore<T> : UFStore where T : UFStore<T>, new()
{
	private static T instance;
	private Dictionary<string, Func<Dictionary<string, object>, IEnumerator>> callbacks = new Dictionary<string, Func<Dictionary<string, object>, IEnumerator>>();
	private KeyValuePair<string, Func<Dictionary<string, object>, IEnumerator>>[] callbacksArray = null;
	private Dictionary<string, object> state;

	public static T Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new T();
			}
			return instance;
		}
	}

	public void Registered()
	{
		UFDispatcher.Register(this);
	}

	public string AddChangeListener(Func<Dictionary<string, object>, IEnumerator> callback)
	{
		if (callbacks.ContainsValue(callback))
		{
			return callbacksArray.Where(e => e.Value == callback).First().Key;
		}

		var token = System.Guid.NewGuid().ToString();
		callbacks[token] = callback;
		callbacksArray = callbacks.ToArray();
		return token;
	}

	public SimpleCoroutine EmitChange()
	{
		return UFDispatcher.RunCoroutine(emitChange());
	}

	IEnumerator emitChange()
	{
		if (state == null)
		{
			state = GetInitState();
		}
		if (callbacksArray != null)
		{
			BindingUtils.Bind(this, state);
			for (int i = 0; i < callbacksArray.Length; i++)
			{
				yield return UFDispatcher.RunCoroutine(callbacksArray[i].Value(state));
			}
		}
	}
}
