/*
 * Shows the house library's calls that no screen makes, as their caller would use them, on the
 * game's scene that Program has started: the scene's fader fades with a callback, SaveUtils keeps
 * dates in PlayerPrefs, and a SimpleParticle moves, grows and fades out. Each result is printed and
 * written to the DebugConsole, whose box the printed screen shows until the lines' life runs out.
 * Started by `dotnet run --project example -- library`.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using ELDETEC;

public static class LibraryExample
{
	public static void Run()
	{
		// Fader: fades in for 0.5 s, holds for 1 s, fades out for 0.5 s, then calls back
		var alpha = Fader.Instance.GetComponent<Image>();
		bool called = false;
		Fader.Instance.Fade(0.5f, 1f).OnComplete(() => called = true);
		Player.Wait(0.25f);
		show("fader alpha while fading in: " + alpha.color.a);
		Player.Wait(0.75f);
		show("fader alpha while holding: " + alpha.color.a);
		Player.Wait(1.25f);
		show("fader alpha after: " + alpha.color.a);
		show("fader callback ran: " + called);

		// SaveUtils: dates kept in PlayerPrefs and read back; a key never set gives the default
		var dates = new[] { new DateTime(2024, 2, 29, 6, 30, 15), new DateTime(2026, 12, 18, 23, 59, 59) };
		for (int i = 0; i < dates.Length; i++)
		{
			SaveUtils.SetDate("LibraryExampleDate" + i, dates[i]);
		}
		for (int i = 0; i < dates.Length; i++)
		{
			show("date " + dates[i].ToString("s") + " read back: " + SaveUtils.GetDate("LibraryExampleDate" + i, DateTime.MinValue).ToString("s"));
		}
		show("date never set gives the default: " + SaveUtils.GetDate("LibraryExampleNeverSet", new DateTime(2000, 1, 1)).ToString("s"));

		// SimpleParticle: lives 1 s on the canvas, moving right and up, growing and fading
		var particle = new GameObject("Particle", typeof(RectTransform), typeof(CanvasGroup), typeof(SimpleParticle));
		particle.GetComponent<SimpleParticle>().Init(Fader.Instance.transform.parent, 1f, new Vector3(400f, 200f, 0f), -1f, 1f, 2f, 0.99f);
		for (int i = 1; i <= 4; i++)
		{
			Player.Wait(0.2f);
			show("particle at " + (0.2f * i) + " s: position " + particle.transform.localPosition + ", scale " + particle.transform.localScale.x
				+ ", alpha " + particle.GetComponent<CanvasGroup>().alpha + ", active " + particle.activeSelf);
		}
		Player.Wait(0.3f);
		show("particle gone after its life: " + !particle.activeSelf);

		Player.Frame();
		printConsole();
		Player.Frame(DebugConsole.cLifeTime + 1);
		printConsole();
	}

	private static void show(string line)
	{
		Console.WriteLine(line);
		DebugConsole.Instance.Write(line);
	}

	// The DebugConsole's box as the printed screen shows it.
	private static void printConsole()
	{
		Console.WriteLine("screen at frame " + Time.frameCount + ": " + Player.PrintScreen().Split('\n').First(l => l.StartsWith("GUI")));
	}
}
