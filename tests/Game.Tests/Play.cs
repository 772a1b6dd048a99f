using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

// Plays the game through the example's own scenes, as a player would: the start, a new game, taps on what the screen shows.
public static class Play
{
	public static string Repo([CallerFilePath] string here = null)
	{
		return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(here), "..", ".."));
	}

	/// <summary>A fresh engine and run folder, then the main menu.</summary>
	public static string Start(string name)
	{
		string run = Path.Combine(Path.GetTempPath(), "gametests-" + name);
		if (Directory.Exists(run)) Directory.Delete(run, true);
		Restart(run);
		return run;
	}

	/// <summary>The engine starts again on the same run folder (saves and PlayerPrefs kept).</summary>
	public static void Restart(string run)
	{
		GameEventMgr.TICK_DURATION = 2.0f;	// a new start of the app begins its statics anew (haste time sets this one)
		EngineHost.Reset();
		EngineHost.ResourcesPath = Path.Combine(Repo(), "Resources");
		Program.Start(run, 480, 320);
	}

	/// <summary>example/newgame.txt played up to its quit: the player stands in HouseStart with Q7 given.</summary>
	public static ActorPlayer NewGame(string name)
	{
		string run = Start(name);
		foreach (string line in File.ReadAllLines(Path.Combine(Repo(), "example", "newgame.txt")))
			if (line.Trim().Length > 0 && !line.StartsWith("#") && line != "quit") Program.Command(line);
		return StateMgr.instance.player;
	}

	public static void Tap(string text)
	{
		foreach (GUIText t in Object.FindObjectsOfType(typeof(GUIText)))
			if (t.text == text) {
				Rect r = t.GetScreenRect();
				Program.Command("tap " + (r.x + r.width / 2) + " " + (r.y + r.height / 2));
				return;
			}
		Assert.Fail("no text " + text + " on " + Program.Screenshot());
	}
}
