using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

/// <summary>
/// Marks a field that travels between a store's state and a holder, by its name.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class BindingAttribute : Attribute
{
}

/// <summary>
/// Copies [Binding] fields, private ones included, to and from a state dictionary by field name.
/// </summary>
public static class BindingUtils
{
	static IEnumerable<FieldInfo> fields(Type type)
	{
		for (var t = type; t != null; t = t.BaseType)
		{
			foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (f.IsDefined(typeof(BindingAttribute), false))
				{
					yield return f;
				}
			}
		}
	}

	/// <summary>
	/// Only the keys present are copied; a field whose name is not a key keeps its value.
	/// </summary>
	public static void Bind(this Dictionary<string, object> state, object target)
	{
		foreach (var f in fields(target.GetType()))
		{
			object value;
			if (state.TryGetValue(f.Name, out value))
			{
				f.SetValue(target, value);
			}
		}
	}

	public static void Bind(object source, Dictionary<string, object> state)
	{
		foreach (var f in fields(source.GetType()))
		{
			state[f.Name] = f.GetValue(source);
		}
	}

	public static Dictionary<string, object> CreateBindingDict(this object source)
	{
		var state = new Dictionary<string, object>();
		Bind(source, state);
		return state;
	}
}
