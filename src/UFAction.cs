using System.Collections.Generic;

/// <summary>
/// A typed message with props. Every builder returns the same action; Dispatch queues it.
/// </summary>
public class UFAction
{
	public string Type;
	/// <summary>
	/// Starts with isRecordHistroy, so the router records every screen unless told not to.
	/// </summary>
	public Dictionary<string, object> Props = new Dictionary<string, object>() { { "isRecordHistroy", true } };
	public bool isFilter = true;
	public bool isPriorityHigh = false;

	public UFAction(string type)
	{
		Type = type;
	}

	public UFAction AddProp(string key, object value)
	{
		Props[key] = value;
		return this;
	}

	public UFAction AddProp(Dictionary<string, object> props)
	{
		foreach (var e in props)
		{
			Props[e.Key] = e.Value;
		}
		return this;
	}

	public UFAction NotRecordHistroy()
	{
		Props["isRecordHistroy"] = false;
		return this;
	}

	public UFAction NotTimeScaleZore()
	{
		Props["isNotTimeScaleZore"] = true;
		return this;
	}

	public UFAction NotFilter()
	{
		isFilter = false;
		return this;
	}

	public UFAction PriorityHigh()
	{
		isPriorityHigh = true;
		return this;
	}

	public void Dispatch()
	{
		UFDispatcher.Enqueue(this);
	}
}
