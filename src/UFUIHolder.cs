using UnityEngine;

public enum UIType
{
	Win,
	Dialog
}

/// <summary>
/// A screen: Init finds its objects under GetRoot, Show and Hide switch the root on and off.
/// </summary>
public abstract class UFUIHolder
{
	public abstract void Init();

	public abstract GameObject GetRoot();

	/// <summary>
	/// Runs Init again, against the objects of a newly loaded level.
	/// </summary>
	public void ReInit()
	{
		Init();
	}

	public void Show()
	{
		GetRoot().SetActive(true);
	}

	public void Hide()
	{
		GetRoot().SetActive(false);
	}
}

/// <summary>
/// One holder per T. Instance creates it and runs Init; GetInstance creates it without Init, for
/// screens whose objects come with a later level.
/// </summary>
public abstract class UFUIHolder<T> : UFUIHolder where T : UFUIHolder<T>, new()
{
	private static T instance;

	public static T Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new T();
				instance.Init();
			}
			return instance;
		}
	}

	public static T GetInstance()
	{
		if (instance == null)
		{
			instance = new T();
		}
		return instance;
	}
}
