using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// The engine's and the device's part: loads the first scene (MainMenu), runs the frames and reads commands, one a
/// line, from a file or standard input:
///   tap X Y [TAPS (2: a double tap)] | drag X1 Y1 X2 Y2 [FRAMES (default 5)] | key NAME | type TEXT | wait SECONDS |
///   pause (to the background and back) | screen | quit
/// Screen positions are pixels with the origin at the lower left, as the touches of the device.
/// Arguments: [input file] [--run FOLDER (default: current folder)] [--size WIDTHxHEIGHT (default 480x320)]
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		string input = null, run = Directory.GetCurrentDirectory();
		int width = 480, height = 320;
		for (int i = 0; i < args.Length; i++) {
			if (args[i] == "--run" && i + 1 < args.Length) run = args[++i];
			else if (args[i] == "--size" && i + 1 < args.Length) {
				string[] wh = args[++i].Split('x');
				width = int.Parse(wh[0]);
				height = int.Parse(wh[1]);
			}
			else input = args[i];
		}
		Start(run, width, height);
		TextReader reader = input == null ? Console.In : new StreamReader(input);
		string line;
		while ((line = reader.ReadLine()) != null) {
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#")) continue;
			Console.WriteLine("> " + line);
			if (!Command(line)) break;
		}
		return 0;
	}

	/// <summary>Screen, paths and scenes, then the first scene.</summary>
	public static void Start(string runFolder, int width, int height)
	{
		EngineHost.SetScreen(width, height);
		Scenes.Register(runFolder);
		Application.LoadLevel("MainMenu");
		Run(0.5f);
	}

	/// <summary>Runs one command and the frames the game needs to react; false after quit.</summary>
	public static bool Command(string line)
	{
		string[] w = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		switch (w[0]) {
		case "tap":
			for (int n = w.Length > 3 ? int.Parse(w[3]) : 1; n > 0; n--) EngineHost.Tap(F(w[1]), F(w[2]));
			Run(0.5f);
			break;
		case "drag":
			int frames = w.Length > 5 ? int.Parse(w[5]) : 5;
			EngineHost.Drag(F(w[1]), F(w[2]), F(w[3]), F(w[4]), frames);
			Run(Math.Max(0.5f, (frames + 6) / 30f));
			break;
		case "key":
			KeyCode key;
			if (!Enum.TryParse(w[1], out key)) goto default;
			EngineHost.Key(key);
			Run(0.5f);
			break;
		case "type":
			EngineHost.TypeText(line.Substring(line.IndexOf("type") + 4).Trim());
			Run(0.5f);
			break;
		case "wait":
			Run(F(w[1]));
			break;
		case "screen":
			Console.Write(Screenshot());
			break;
		case "pause":
			EngineHost.Pause(true);
			EngineHost.Pause(false);
			Run(0.5f);
			break;
		case "quit":
			EngineHost.Quit();
			return false;
		default:
			Console.WriteLine("unknown command: " + line);
			break;
		}
		return true;
	}

	static string scene;

	/// <summary>Steps the frames of that many seconds; a line tells each scene change.</summary>
	public static void Run(float seconds)
	{
		for (int i = Math.Max(1, (int)Math.Ceiling(seconds * 30f - 1e-3)); i > 0; i--) {
			EngineHost.Step();
			if (Application.loadedLevelName != scene) Console.WriteLine("-- scene " + (scene = Application.loadedLevelName));
		}
	}

	static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	/// <summary>What a player would see: the visible GUI texts and screen sprites, with their rectangles (a run of digit
	/// sprites as its number), and the world objects a tap can target, at the point to tap.</summary>
	public static string Screenshot()
	{
		List<string> lines = new List<string>();
		foreach (GUIText t in UnityEngine.Object.FindObjectsOfType(typeof(GUIText)))
			if (t.enabled && !string.IsNullOrEmpty(t.text))
				lines.Add("text \"" + t.text.Replace("\n", "\\n") + "\" " + R(t.GetScreenRect()));
		foreach (SpriteManager sm in UnityEngine.Object.FindObjectsOfType(typeof(SpriteManager))) {
			if (sm.meshRenderer != null && !sm.meshRenderer.enabled) continue;
			Sprite first = null, last = null;
			string number = "";
			foreach (Sprite s in sm.sprites) {
				if (s.hidden || (s.client != null && sm.camera2D == null) || s.color.a <= 0f || s.width <= 0f || s.height <= 0f) continue;
				if (s.digit >= 0 && s.digit != 10) {
					// a digit next to the last one on the same line goes on the same number
					if (last == null || s.m_screenPos.y != last.m_screenPos.y || Math.Abs(s.m_screenPos.x - last.m_screenPos.x - last.width) > 0.5f) {
						first = s;
						number = "";
						lines.Add("");
					}
					number += "0123456789 +-%/"[s.digit];
					last = s;
					lines[lines.Count - 1] = "number \"" + number + "\" " + R(new Rect(first.m_screenPos.x, first.m_screenPos.y, s.m_screenPos.x + s.width - first.m_screenPos.x, s.height)) + " (" + sm.name + ")";
					continue;
				}
				last = null;
				if (s.digit == 10) continue;
				lines.Add((s.msgOffset >= 0 ? "message strip " + s.msgOffset + " span " + s.msgSpan + " " : "sprite " + (s.iconId >= 0 ? "icon " + s.iconId + " " : ""))
					+ R(new Rect(s.m_screenPos.x, s.m_screenPos.y, s.width, s.height)) + (s.client != null ? " turned " + (int)Math.Round(s.clientTransform.eulerAngles.z) : "") + " (" + sm.name + ")");
			}
		}
		if (Camera.main != null && StateMgr.instance != null && StateMgr.instance.player != null)
			foreach (TargetInfo info in StateMgr.instance.player.listTargets) {
				Vector3 v = Camera.main.WorldToScreenPoint(info.myCollider.bounds.center);
				if (!info.isPlayer() && v.z > 0f && v.x >= 0f && v.x < Screen.width && v.y >= 0f && v.y < Screen.height)
					lines.Add(string.Format(CultureInfo.InvariantCulture, "object \"{0}\" at {1:0},{2:0}", info.targetName, v.x, v.y));
			}
		return "screen of " + Application.loadedLevelName + ", " + Screen.width + "x" + Screen.height + ":\n  " + string.Join("\n  ", lines) + "\n";
	}

	static string R(Rect r)
	{
		return string.Format(CultureInfo.InvariantCulture, "at {0:0},{1:0} size {2:0}x{3:0}", r.x, r.y, r.width, r.height);
	}
}
