// Stands in for part of the Unity engine: assets and Resources (text read from the Resources folder, art as blank placeholders) and the components that would play them (AudioSource, Animator, ParticleSystem, Camera).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Load reads a TextAsset from Resources/&lt;path&gt;.&lt;any extension&gt; beside the game assembly; any other
	/// asset type is a blank placeholder named after the path's last part. The same path gives the same object.
	/// </summary>
	public static class Resources
	{
		private static readonly Dictionary<(Type, string), Object> loaded = new Dictionary<(Type, string), Object>();

		public static T Load<T>(string path) where T : Object
		{
			if (loaded.TryGetValue((typeof(T), path), out var found)) return (T)found;
			Object asset = null;
			var name = Path.GetFileName(path);
			if (typeof(T).IsAssignableFrom(typeof(TextAsset)))
			{
				var dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
				var file = Directory.Exists(dir) ? Directory.GetFiles(dir, name + ".*").FirstOrDefault(f => !f.EndsWith(".meta")) : null;
				if (file != null) asset = new TextAsset(File.ReadAllText(file));
			}
			else if (!typeof(GameObject).IsAssignableFrom(typeof(T)) && !typeof(Component).IsAssignableFrom(typeof(T)))
			{
				asset = (Object)Activator.CreateInstance(typeof(T), true);
			}
			if (asset == null) return null;
			asset.name = name;
			loaded[(typeof(T), path)] = asset;
			return (T)asset;
		}
	}

	public class TextAsset : Object
	{
		public TextAsset(string text) { this.text = text; }
		public string text { get; }
	}

	public sealed class Sprite : Object
	{
		private Sprite() {}
	}

	public sealed class AudioClip : Object
	{
		private AudioClip() {}
		/// <summary>Placeholder clips last a second.</summary>
		public float length { get { return 1f; } }
	}

	public class Material : Object
	{
		private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

		private Material() {}
		public Material(Material source)
		{
			name = source.name;
			colors = new Dictionary<string, Color>(source.colors);
		}

		public void SetColor(string name, Color value) { colors[name] = value; }

		internal override Object CloneAsset() { return new Material(this); }
	}

	/// <summary>Plays nothing: keeps what is playing, for how long and how loud.</summary>
	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		private bool playing;
		private float startTime;

		public bool isPlaying { get { return playing && clip != null && (loop || Time.time < startTime + clip.length); } }

		public void Play()
		{
			playing = true;
			startTime = Time.time;
		}
		public void Stop() { playing = false; }
		public void PlayOneShot(AudioClip oneShot) {}
	}

	/// <summary>No animation: Play only names the state.</summary>
	public sealed class Animator : Behaviour
	{
		public static int StringToHash(string name)
		{
			int hash = 17;
			foreach (char c in name) hash = hash * 31 + c;
			return hash;
		}

		public void Play(int stateNameHash) {}
	}

	/// <summary>Plays when enabled and stays alive for a second; draws nothing.</summary>
	public sealed class ParticleSystem : Component
	{
		private const float cDuration = 1f;
		private bool playing;
		private float startTime;

		private void OnEnable() { Play(); }

		public bool IsAlive() { return playing && Time.time < startTime + cDuration; }
		public void Play()
		{
			playing = true;
			startTime = Time.time;
		}
	}

	/// <summary>The screen is the canvas's plane: screen and world points are the same.</summary>
	public sealed class Camera : Behaviour
	{
		private static Camera fallback;

		/// <summary>The live camera tagged MainCamera, or one kept out of the scene.</summary>
		public static Camera main
		{
			get
			{
				var found = World.liveComponents().OfType<Camera>().FirstOrDefault(c => c.tag == "MainCamera");
				if (found != null) return found;
				if (fallback == null) fallback = World.CreatePrefab("Main Camera").AddComponent<Camera>();
				return fallback;
			}
		}

		public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
	}
}
