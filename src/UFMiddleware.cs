using System.Collections;

/// <summary>
/// One link of the dispatcher's chain. Next runs the rest of the chain, the stores included.
/// </summary>
public abstract class UFMiddleware
{
	internal UFMiddleware next;

	public abstract IEnumerator Execute(UFAction action);

	protected IEnumerator Next(UFAction action)
	{
		if (next != null)
		{
			return next.Execute(action);
		}
		return UFDispatcher.RunStores(action);
	}
}
