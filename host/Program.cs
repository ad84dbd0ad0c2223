// The start: opens a scene as the editor's Play button would, then plays the commands typed on
// standard input, one a line, and prints what the game does.
using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Loads a scene without the editor and plays it from standard input. It registers the scene
/// builders, sends the engine's log, sound and scene-load events to standard output, loads the
/// scene named on the command line (Title by default) and runs one frame. Each input line then
/// either moves simulated input or runs frames through Run. This goes on until input ends, the quit
/// command comes or the engine asks to quit. A scene load sets the frame after which Run lists the
/// scene's clickable items.
/// </summary>
static class Program
{
	static int listUiAfterFrame = -1;

	static int Main(string[] args)
	{
		// Invariant culture makes float.Parse and the F0 and F2 formats use a dot, whatever the
		// machine's locale.
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		Scenes.Register();
		Engine.OnLog += line => Console.WriteLine("log " + line);
		Engine.OnSound += source => Console.WriteLine("sound " + source.clip.name);
		Engine.OnSceneLoaded += name =>
		{
			Console.WriteLine("scene " + name);
			listUiAfterFrame = Engine.frameCount + 1;
		};
		string scene = args.Length > 0 ? args[0] : "Title";
		if (!Scenes.builders.ContainsKey(scene))
		{
			Console.Error.WriteLine("no scene named " + scene + "; the scenes are " + string.Join(", ", Scenes.builders.Keys));
			return 1;
		}
		Application.LoadLevel(scene);
		Run(0);

		string line;
		while (!Engine.quitRequested && (line = Console.ReadLine()) != null)
		{
			// Text after '#' is dropped and empty words are removed, so blank and comment-only
			// lines are skipped.
			string[] words = line.Split('#')[0].Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) continue;
			try
			{
				switch (words[0])
				{
					case "wait": Run(float.Parse(words[1])); break;
					case "key": Input.SetKey(Enum.Parse<KeyCode>(words[1], true), words[2] == "down"); break;
					case "touch":
						// X and Y are world coordinates, turned into screen coordinates through
						// the main camera. "move" only moves the pointer and leaves button 0 as it
						// was.
						Input.mousePosition = Camera.main.WorldToScreenPoint(new Vector3(float.Parse(words[2]), float.Parse(words[3]), 0));
						if (words[1] != "move") Input.SetMouseButton(0, words[1] == "down");
						break;
					case "state": Console.WriteLine(Scenes.State()); break;
					case "quit": return 0;
					default: Console.WriteLine("unknown command: " + line); break;
				}
			}
			catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
			{
				Console.WriteLine("bad command: " + line + " (wait S | key NAME down|up | touch down|move|up X Y | state | quit)");
			}
		}
		return 0;
	}

	// Frames of 1/60 s; the first frame of a scene is followed by its clickable items.
	static void Run(float seconds)
	{
		// Seconds become frames at 60 a second, rounded, and never fewer than one: "wait 0.5" runs
		// 30 frames and "wait 0" still runs one.
		for (int frames = Math.Max(1, (int)Math.Round(seconds * 60)); frames > 0 && !Engine.quitRequested; frames--)
		{
			Engine.Step();
			if (Engine.frameCount != listUiAfterFrame) continue;
			foreach (tk2dUIItem item in Engine.Find<tk2dUIItem>())
				if (!Scenes.IsPrefab(item.gameObject)) Console.WriteLine($"ui {item.name} {item.transform.position.x:F0} {item.transform.position.y:F0}");
		}
	}
}
