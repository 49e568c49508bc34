// Stand-in for Unity's built-in components. No physics, animation, audio or rendering: they keep
// their values and do the plainest thing that lets the code run.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public partial class Camera : Behaviour
	{
		/// <summary>The object tagged MainCamera, or a blank one made on the spot.</summary>
		public static Camera main
		{
			get
			{
				var go = GameObject.FindGameObjectWithTag("MainCamera");
				if (go == null)
				{
					go = new GameObject("Main Camera") { tag = "MainCamera" };
					go.AddComponent<Camera>();
				}
				return go.GetComponent<Camera>() ?? go.AddComponent<Camera>();
			}
		}
		public Vector3 WorldToScreenPoint(Vector3 position) { return position; }
	}

	public partial class Light : Behaviour
	{
		public Color color = Color.white;
		public float intensity = 1;
	}

	public partial class Collider : Component
	{
		public bool enabled = true;
	}

	public partial class BoxCollider : Collider { }

	public enum RigidbodyConstraints
	{
		None = 0,
		FreezePositionY = 4,
		FreezeRotationX = 16,
		FreezeRotationZ = 64
	}

	public partial class Rigidbody : Component
	{
		public bool useGravity = true;
		public RigidbodyConstraints constraints;
	}

	/// <summary>Records which clip it plays.</summary>
	public partial class Animation : Behaviour
	{
		public string playing;
		public bool Play(string clip) { playing = clip; return true; }
		public bool isPlaying { get { return playing != null; } }
	}

	public partial class AudioClip : Object { }

	/// <summary>Plays nothing; records what it was asked to play.</summary>
	public partial class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public bool isPlaying { get; private set; }
		public List<AudioClip> played = new List<AudioClip>();

		public void Play() { isPlaying = true; played.Add(clip); }
		public void Stop() { isPlaying = false; }
		public void PlayOneShot(AudioClip c) { played.Add(c); }
	}
}
