// Stand-in for the Unity player itself: the frame loop (Awake, Start, Update, coroutines), time,
// scene loading by name, input delivery, PlayerPrefs in a file, Resources from a folder, Debug.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>
	/// Advances the world one fixed step at a time. The scene table holds, for each scene name, what
	/// builds the objects and script components that the scene carries.
	/// </summary>
	public static class Engine
	{
		public const float Step = 1f / 30f;
		public static Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Object> destroyQueue = new List<Object>();
		internal static List<AsyncOperation> loads = new List<AsyncOperation>();
		internal static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

		/// <summary>A fresh world: every object gone, time at zero, PlayerPrefs read again from its file.</summary>
		public static void Reset()
		{
			foreach (var go in objects.Where(e => e.transform.parent == null).ToList()) DestroyNow(go);
			objects.Clear();
			destroyQueue.Clear();
			loads.Clear();
			keysDown.Clear();
			Time.Reset();
			Application.loadedLevelName = null;
			PlayerPrefs.loaded = false;
		}

		public static void Frame()
		{
			Time.Advance(Step);
			foreach (var op in loads.ToList()) op.Tick();
			var behaviours = objects.Where(e => !e.destroyed && e.activeInHierarchy)
				.SelectMany(e => e.components.OfType<MonoBehaviour>()).ToList();
			foreach (var b in behaviours)
			{
				if (!b.isActiveAndEnabled || b.started) continue;
				b.started = true;
				var routine = b.Call("Start") as IEnumerator;
				if (routine != null) b.StartCoroutine(routine);
			}
			foreach (var b in behaviours)
			{
				if (b.isActiveAndEnabled) b.Call("Update");
			}
			foreach (var b in behaviours)
			{
				foreach (var c in b.coroutines.ToList())
				{
					if (!c.done && c.Ready()) c.Step();
				}
				b.coroutines.RemoveAll(c => c.done);
			}
			keysDown.Clear();
			foreach (var o in destroyQueue.ToList()) DestroyNow(o);
			destroyQueue.Clear();
		}

		public static void Run(float seconds)
		{
			for (var t = 0f; t < seconds - 1e-4f; t += Step) Frame();
		}

		/// <summary>As a touch does, input reaches only an active object whose collider is not switched off.</summary>
		static bool Touchable(GameObject go)
		{
			return go.activeInHierarchy && go.components.OfType<Collider>().All(c => c.enabled);
		}
		/// <summary>A tap: press, release, then click, as a touch gives them.</summary>
		public static void Click(GameObject go)
		{
			if (!Touchable(go)) return;
			go.SendMessage("OnPress", true);
			go.SendMessage("OnPress", false);
			go.SendMessage("OnClick");
		}
		public static void Press(GameObject go, bool pressed) { if (Touchable(go) || !pressed) go.SendMessage("OnPress", pressed); }
		/// <summary>Drags go onto target: the drag starts, target receives the drop, the drag ends.</summary>
		public static void Drag(GameObject go, GameObject target)
		{
			if (!Touchable(go)) return;
			go.SendMessage("OnDragStart");
			go.transform.position = target.transform.position;
			Frame();
			target.SendMessage("OnDrop", go);
			go.SendMessage("OnDragEnd");
		}
		public static void Key(KeyCode key) { keysDown.Add(key); }

		internal static void DestroyNow(Object obj)
		{
			if (obj == null) return;
			var go = obj as GameObject;
			if (go == null)
			{
				var c = (Component)obj;
				(c as MonoBehaviour)?.StopAllCoroutines();
				if (c is Behaviour && ((Behaviour)c).isActiveAndEnabled) c.Call("OnDisable");
				c.Call("OnDestroy");
				c.destroyed = true;
				c.gameObject.components.Remove(c);
				return;
			}
			foreach (Transform child in go.transform) DestroyNow(child.gameObject);
			foreach (var c in go.components.ToList())
			{
				(c as MonoBehaviour)?.StopAllCoroutines();
				c.Call("OnDestroy");
				c.destroyed = true;
			}
			go.destroyed = true;
			if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
			objects.Remove(go);
		}

		internal static void Load(string name)
		{
			foreach (var go in objects.Where(e => e.transform.parent == null && !e.keepOnLoad).ToList()) DestroyNow(go);
			Application.loadedLevelName = name;
			Action build;
			if (Scenes.TryGetValue(name, out build)) build();
		}
	}

	public partial class YieldInstruction { }

	public partial class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	/// <summary>
	/// A running Unity coroutine. null or 0 waits a frame, WaitForSeconds waits in scaled time, a
	/// nested IEnumerator or Coroutine waits for it, an AsyncOperation until it is done, anything
	/// else one frame.
	/// </summary>
	public partial class Coroutine : YieldInstruction
	{
		IEnumerator routine;
		MonoBehaviour owner;
		object waitingFor;
		float resumeAt;
		int resumeFrame;
		internal bool done;

		internal Coroutine(IEnumerator routine, MonoBehaviour owner) { this.routine = routine; this.owner = owner; }

		internal bool Ready()
		{
			var c = waitingFor as Coroutine;
			if (c != null) return c.done;
			var op = waitingFor as AsyncOperation;
			if (op != null) return op.isDone;
			if (waitingFor is WaitForSeconds) return Time.time >= resumeAt;
			return Time.frameCount >= resumeFrame;
		}

		internal void Step()
		{
			try
			{
				if (!routine.MoveNext())
				{
					done = true;
					return;
				}
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				done = true;
				return;
			}
			waitingFor = routine.Current;
			resumeFrame = Time.frameCount + 1;
			var nested = waitingFor as IEnumerator;
			if (nested != null) waitingFor = owner.StartCoroutine(nested);
			var wait = waitingFor as WaitForSeconds;
			if (wait != null) resumeAt = Time.time + wait.seconds;
		}
	}

	public partial class AsyncOperation : YieldInstruction
	{
		internal string level;
		int framesLeft = 3;
		public bool isDone { get; private set; }
		public float progress { get; private set; }

		internal void Tick()
		{
			framesLeft--;
			progress = Math.Min(0.9f, progress + 0.45f);
			if (framesLeft > 0) return;
			Engine.loads.Remove(this);
			if (level != null) Engine.Load(level);
			progress = 1;
			isDone = true;
		}
	}

	public static partial class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static float timeScale = 1;
		public static int frameCount { get; private set; }

		internal static void Advance(float step)
		{
			frameCount++;
			deltaTime = step * timeScale;
			time += deltaTime;
			realtimeSinceStartup += step;
		}
		internal static void Reset()
		{
			time = deltaTime = realtimeSinceStartup = 0;
			timeScale = 1;
			frameCount = 0;
		}
	}

	public static partial class Application
	{
		public static string loadedLevelName { get; internal set; }
		public static bool isQuitting { get; private set; }

		public static AsyncOperation LoadLevelAsync(string levelName)
		{
			var op = new AsyncOperation { level = levelName };
			Engine.loads.Add(op);
			return op;
		}
		/// <summary>Saves PlayerPrefs, as Unity does on quit; the host ends when it sees isQuitting.</summary>
		public static void Quit()
		{
			PlayerPrefs.Save();
			isQuitting = true;
		}
	}

	public enum KeyCode { Escape }

	public static partial class Input
	{
		public static bool multiTouchEnabled;
		public static bool GetKeyDown(KeyCode key) { return Engine.keysDown.Contains(key); }
	}

	public static partial class Screen
	{
		public static int width { get { return 960; } }
		public static int height { get { return 640; } }
	}

	public static partial class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogException(Exception e) { Console.WriteLine(e); }
	}

	/// <summary>
	/// Values in memory, read at first use from the file named by PLAYERPREFS_FILE (default
	/// PlayerPrefs.txt in the working directory); Save writes them back.
	/// </summary>
	public static partial class PlayerPrefs
	{
		internal static bool loaded;
		static Dictionary<string, JsonElement> values;

		static string file { get { return Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "PlayerPrefs.txt"; } }

		static Dictionary<string, JsonElement> Values
		{
			get
			{
				if (!loaded)
				{
					loaded = true;
					values = File.Exists(file)
						? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file))
						: new Dictionary<string, JsonElement>();
				}
				return values;
			}
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			JsonElement v;
			return Values.TryGetValue(key, out v) && v.ValueKind == JsonValueKind.Number ? (int)v.GetDouble() : defaultValue;
		}
		public static float GetFloat(string key, float defaultValue = 0)
		{
			JsonElement v;
			return Values.TryGetValue(key, out v) && v.ValueKind == JsonValueKind.Number ? (float)v.GetDouble() : defaultValue;
		}
		public static string GetString(string key, string defaultValue = "")
		{
			JsonElement v;
			return Values.TryGetValue(key, out v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
		}
		public static void SetInt(string key, int value) { Values[key] = JsonSerializer.SerializeToElement(value); }
		public static void SetFloat(string key, float value) { Values[key] = JsonSerializer.SerializeToElement(value); }
		public static void SetString(string key, string value) { Values[key] = JsonSerializer.SerializeToElement(value); }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void Save() { File.WriteAllText(file, JsonSerializer.Serialize(Values)); }
	}

	public partial class TextAsset : Object
	{
		public string text { get; internal set; }
	}

	/// <summary>
	/// Text assets come from the Resources folder beside the running assembly (a .json or .txt file);
	/// anything that is not there (art, prefabs, sounds) loads as a blank placeholder.
	/// </summary>
	public static partial class Resources
	{
		public static Object Load(string path) { return Load(path, typeof(GameObject)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object Load(string path, Type type)
		{
			var dir = Path.Combine(AppContext.BaseDirectory, "Resources");
			foreach (var ext in new[] { ".json", ".txt" })
			{
				var f = Path.Combine(dir, path + ext);
				if (File.Exists(f)) return new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(f) };
			}
			if (type == typeof(TextAsset)) return null;
			if (type == typeof(GameObject) || type == typeof(Object)) return new GameObject(Path.GetFileName(path), true) { placeholder = true };
			var o = (Object)Activator.CreateInstance(type);
			o.name = Path.GetFileName(path);
			return o;
		}
		public static AsyncOperation UnloadUnusedAssets()
		{
			var op = new AsyncOperation();
			Engine.loads.Add(op);
			return op;
		}
	}
}
