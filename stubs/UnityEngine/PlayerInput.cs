// Stand-in for Unity's Input and KeyCode: what the touch screen and keys give this frame, set by the Player.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0,
		Escape = 27,
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

		public static Vector3 mousePosition { get; internal set; }
		public static int touchCount { get; internal set; }

		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }

		internal static void PressKey(KeyCode key) { keysDown.Add(key); }

		internal static void EndFrame()
		{
			keysDown.Clear();
			touchCount = 0;
		}
	}
}
