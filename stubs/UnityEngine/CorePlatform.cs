// Stands in for part of the Unity engine: the device and platform (Debug, PlayerPrefs, Application, SystemInfo, Screen, ScreenCapture, GUI).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>Every line goes into World.Log; a development build.</summary>
	public static class Debug
	{
		public static bool isDebugBuild { get { return true; } }

		public static void Log(object message) { World.Log.Add(message == null ? "Null" : message.ToString()); }
		/// <summary>Logs the exception's line; its stack goes to the standard error.</summary>
		public static void LogException(Exception exception)
		{
			Log("Exception: " + exception.GetType().Name + ": " + exception.Message);
			Console.Error.WriteLine(exception);
		}
		public static void Assert(bool condition) { if (!condition) Log("Assertion failed"); }
		public static void Assert(bool condition, object message) { if (!condition) Log("Assertion failed: " + message); }
	}

	/// <summary>Kept in prefs.json under Application.persistentDataPath, written on every change.</summary>
	public static class PlayerPrefs
	{
		private sealed class Store
		{
			public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
		}

		private static Store store;

		private static string filePath { get { return Path.Combine(Application.persistentDataPath, "prefs.json"); } }

		private static Store prefs { get { if (store == null) Load(); return store; } }

		/// <summary>Rereads the file (World.Reset calls it).</summary>
		internal static void Load()
		{
			store = File.Exists(filePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(filePath)) : new Store();
		}

		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(filePath, JsonSerializer.Serialize(prefs));
		}

		public static int GetInt(string key, int defaultValue = 0) { return prefs.Ints.TryGetValue(key, out var v) ? v : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { return prefs.Strings.TryGetValue(key, out var v) ? v : defaultValue; }
		public static void SetInt(string key, int value) { remove(key); prefs.Ints[key] = value; Save(); }
		public static void SetString(string key, string value) { remove(key); prefs.Strings[key] = value; Save(); }
		public static void DeleteAll() { store = new Store(); Save(); }

		private static void remove(string key)
		{
			prefs.Ints.Remove(key);
			prefs.Strings.Remove(key);
		}
	}

	public enum SystemLanguage { English, Japanese, Korean }

	public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

	/// <summary>Settable from the environment: GAME_DATA_PATH, GAME_LANGUAGE (e.g. Japanese), GAME_NETWORK ("none": offline).</summary>
	public static class Application
	{
		public static string persistentDataPath
		{
			get
			{
				return Environment.GetEnvironmentVariable("GAME_DATA_PATH")
					?? Path.Combine(Directory.GetCurrentDirectory(), "save");
			}
		}

		public static SystemLanguage systemLanguage
		{
			get
			{
				return Enum.TryParse(Environment.GetEnvironmentVariable("GAME_LANGUAGE"), true, out SystemLanguage language)
					? language : SystemLanguage.English;
			}
		}

		public static NetworkReachability internetReachability
		{
			get
			{
				return Environment.GetEnvironmentVariable("GAME_NETWORK") == "none"
					? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
			}
		}

		public static int targetFrameRate { get; set; } = -1;

		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }

		/// <summary>Sends OnApplicationQuit and ends the run (World.IsQuit).</summary>
		public static void Quit()
		{
			if (World.IsQuit) return;
			Debug.Log("Quit");
			World.IsQuit = true;
			World.sendQuit();
		}
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier
		{
			get
			{
				var hash = SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName));
				return string.Concat(hash.Select(b => b.ToString("x2")));
			}
		}
	}

	/// <summary>A phone screen the size of the canvas.</summary>
	public static class Screen
	{
		public static int width { get { return 1080; } }
		public static int height { get { return 1920; } }
		public static float dpi { get { return 440f; } }
	}

	public static class ScreenCapture
	{
		/// <summary>A 1x1 blank PNG.</summary>
		private static readonly byte[] cBlankPng = Convert.FromBase64String(
			"iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8/5+hHgAHggJ/PchI7wAAAABJRU5ErkJggg==");

		/// <summary>Writes a blank placeholder image under persistentDataPath, where the device would.</summary>
		public static void CaptureScreenshot(string filename)
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			var path = Path.Combine(Application.persistentDataPath, filename);
			File.WriteAllBytes(path, cBlankPng);
			Debug.Log("CaptureScreenshot: " + path);
		}
	}

	/// <summary>Immediate-mode drawing: the texts drawn by the frame's OnGUI, for the player to print.</summary>
	public static class GUI
	{
		internal static readonly List<string> Labels = new List<string>();

		public static void Box(Rect position, string text) { Label(position, text); }
		public static void Label(Rect position, string text) { Labels.Add(text); }
	}
}
