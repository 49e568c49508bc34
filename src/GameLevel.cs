/// <summary>
/// The device's quality level. Low picks the _Low scenes and hides the heavier screens.
/// </summary>
public enum GameLevelType
{
	Low,
	High
}

public class GameLevel
{
	private static GameLevel instance;
	public GameLevelType gameLevelType = GameLevelType.High;

	public static GameLevel Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new GameLevel();
			}
			return instance;
		}
	}
}
