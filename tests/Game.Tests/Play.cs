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

	/// <summary>Quit (it autosaves), the engine starts again on the run folder of Start(name), and Continue loads the autosave.</summary>
	public static ActorPlayer Continue(string name)
	{
		Program.Command("quit");
		Restart(Path.Combine(Path.GetTempPath(), "gametests-" + name));
		Tap("Continue");
		Program.Command("wait 3");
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

	/// <summary>A tap on the world object at the point the screen lists for it.</summary>
	public static void TapObject(string name)
	{
		string shot = Program.Screenshot();
		System.Text.RegularExpressions.Match m = System.Text.RegularExpressions.Regex.Match(shot, "object \"" + name + "\" at (\\d+),(\\d+)");
		Assert.True(m.Success, "no object " + name + " on " + shot);
		Program.Command("tap " + m.Groups[1].Value + " " + m.Groups[2].Value);
	}

	/// <summary>A tap on the NPC where the screen lists it, then TALK on the action button.</summary>
	public static void Talk(string npc)
	{
		TapObject(npc);
		TapIcon(185);
		Program.Command("wait 2");
	}

	/// <summary>A tap on the dialog text goes on to the next line.</summary>
	public static void Next() { Program.Command("tap 240 300"); }

	/// <summary>A tap on the centre of the sprite showing that icon (e.g. 181 attack, 184 loot, 185 talk on the HUD's action button).</summary>
	public static void TapIcon(int icon)
	{
		string shot = Program.Screenshot();
		System.Text.RegularExpressions.Match m = System.Text.RegularExpressions.Regex.Match(shot, "sprite icon " + icon + " at (-?\\d+),(-?\\d+) size (\\d+)x(\\d+)");
		Assert.True(m.Success, "no icon " + icon + " on " + shot);
		Program.Command("tap " + (int.Parse(m.Groups[1].Value) + int.Parse(m.Groups[3].Value) / 2) + " " + (int.Parse(m.Groups[2].Value) + int.Parse(m.Groups[4].Value) / 2));
	}
}
