/*
 * Starts the game: does the engine's part only. It builds the main scene on the engine stand-in and
 * hands each typed line (tap, drag, back, wait, ...) to the stand-in's player until the input ends or
 * the game quits. With the argument "library" it runs the house library's example on that scene
 * instead.
 */
using System;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		World.Reset();
		MainScene.Build();
		Player.Frame();
		if (args.Length > 0 && args[0] == "library")
		{
			LibraryExample.Run();
			return;
		}
		Console.WriteLine(Player.Execute("screen"));
		string line;
		while (!World.IsQuit && (line = Console.ReadLine()) != null)
		{
			Console.WriteLine(Player.Execute(line));
		}
	}
}
