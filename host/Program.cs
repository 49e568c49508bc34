// The start: plays Unity's part and no more. It sets the device's quality, fills the scene table,
// loads the first scene, runs frames, and reads a player's commands from standard input, one a line.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		Start(args);
		Show();
		string line;
		while (!Application.isQuitting && (line = Console.ReadLine()) != null)
		{
			var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) continue;
			switch (words[0])
			{
				case "click": Engine.Click(GameObject.Find(words[1])); break;
				case "press": Engine.Press(GameObject.Find(words[1]), true); break;
				case "release": Engine.Press(GameObject.Find(words[1]), false); break;
				case "drag": Engine.Drag(GameObject.Find(words[1]), GameObject.Find(words[2])); break;
				case "key": Engine.Key(KeyCode.Escape); break;
				case "wait": Engine.Run(float.Parse(words[1], CultureInfo.InvariantCulture)); break;
				case "show": break;
				case "quit": Application.Quit(); continue;
				default: Console.WriteLine("commands: click PATH, press PATH, release PATH, drag PATH TARGETPATH, key escape, wait SECONDS, show, quit"); continue;
			}
			// A player looks at the screen before the next tap: some screens take a while to draw.
			Engine.Run(2);
			Show();
		}
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Starts as the device does: a low-end device (`low`) plays on Low quality, set before the
	/// first scene, Menu_Low, loads; any other plays Menu. `Main` starts in the shooting scene
	/// instead, played alone as the editor does.
	/// </summary>
	public static void Start(params string[] args)
	{
		if (args.Contains("low"))
		{
			GameLevel.Instance.gameLevelType = GameLevelType.Low;
		}
		Scenes.Fill();
		Scenes.mainAlone = args.Contains("Main");
		var scene = Scenes.mainAlone ? "Main" : "Menu";
		Application.LoadLevelAsync(GameLevel.Instance.gameLevelType == GameLevelType.Low ? scene + "_Low" : scene);
		Engine.Run(1);
	}

	/// <summary>
	/// What a player would see: the active screens under UIRoot and UIRootLoading, and the text of
	/// every active label under them.
	/// </summary>
	public static void Show()
	{
		Console.WriteLine("----");
		foreach (var rootName in new[] { "UIRoot", "UIRootLoading" })
		{
			var root = GameObject.Find(rootName).transform;
			foreach (Transform screen in root)
			{
				if (!screen.gameObject.activeSelf) continue;
				Console.WriteLine("[" + rootName + "/" + screen.name + "]");
				foreach (var label in screen.GetComponentsInChildren<UILabel>())
				{
					Console.WriteLine(Path(label.transform) + " = " + label.text);
				}
			}
		}
	}

	static string Path(Transform t)
	{
		return t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
	}
}
