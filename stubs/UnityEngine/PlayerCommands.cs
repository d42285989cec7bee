// Stand-in for the player's hands: the typed input language (one command a line) turned into Player calls.
using System;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
	public static partial class Player
	{
		public const string Help =
			"commands: tap NAME | tap X Y | press NAME | press X Y | release | drag A B (names or X,Y) | back\n" +
			"          wait SECONDS | frames N | menu Component.Method | screen | log | quit";

		static int logShown;	// World.Log lines already given by `log`

		// Runs one typed command and returns what it shows.
		public static string Execute(string line)
		{
			var words = (line ?? "").Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0 || words[0].StartsWith("#", StringComparison.Ordinal)) return "";
			var rest = string.Join(" ", words.Skip(1));
			int logStart = World.Log.Count;
			string result;
			try {
				switch (words[0]) {
				case "tap": result = "tapped " + describe(Tap(point(rest))); break;
				case "press": result = "pressed " + describe(Press(point(rest))); break;
				case "release": Release(); result = "released"; break;
				case "drag":
					if (words.Length != 3) return Help;
					Drag(point(words[1]), point(words[2]));
					result = "dragged";
					break;
				case "back": Back(); result = "back"; break;
				case "wait": Wait(float.Parse(rest, CultureInfo.InvariantCulture)); result = "waited " + rest + "s"; break;
				case "frames": Frame(int.Parse(rest, CultureInfo.InvariantCulture)); result = "ran " + rest + " frames"; break;
				case "menu":
					int dot = rest.LastIndexOf('.');
					if (dot <= 0) return Help;
					ContextMenu(rest.Substring(0, dot), rest.Substring(dot + 1));
					result = "ran " + rest;
					break;
				case "screen": return PrintScreen().TrimEnd();
				case "log": return newLog(ref logShown);
				case "quit": Application.Quit(); return "quit";
				default: return Help;
				}
			} catch (Exception e) when (e is ArgumentException || e is InvalidOperationException || e is FormatException) {
				result = "error: " + e.Message;
			}
			var log = newLog(ref logStart);
			return log.Length == 0 ? result : result + "\n" + log;
		}

		// "X Y", "X,Y" or a name.
		static Vector2 point(string text)
		{
			var parts = text.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
			float x, y;
			if (parts.Length == 2 && float.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
				&& float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y)) {
				return new Vector2(x, y);
			}
			return Find(text);
		}

		static string describe(GameObject hit) { return hit != null ? Path(hit) : "nothing"; }

		static string newLog(ref int from)
		{
			var log = World.Log;
			if (from > log.Count) from = 0;
			var lines = log.Skip(from).Select(l => "  " + l).ToArray();
			from = log.Count;
			return string.Join("\n", lines);
		}
	}
}
