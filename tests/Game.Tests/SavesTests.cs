using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

// Saving and loading, autosaves, death, options, the loading screen, cloud storage and More Games, played through the example's scenes.
public class SavesTests : System.IDisposable
{
	string[] paths = { EngineHost.DataPath, EngineHost.PrefsPath, EngineHost.ResourcesPath };

	public void Dispose()
	{
		EngineHost.DataPath = paths[0];
		EngineHost.PrefsPath = paths[1];
		EngineHost.ResourcesPath = paths[2];
		PlayerOptions.initialized = false;	// the next LoadOptions starts from the defaults again
	}

	static string Screen() { return Program.Screenshot(); }

	static string Doc(string run, string file) { return Path.Combine(run, "Documents", file); }

	// Closes the tutorial's tips (BasicTutorial) that show in the zone.
	static void Tips()
	{
		for (int i = 0; i < 5 && Screen().Contains("text \"OK\""); i++) Play.Tap("OK");
	}

	// The profile's Game tab: the system menu.
	static void SystemMenu()
	{
		Tips();
		Program.Command("key Escape");
		Program.Command("tap 409 295");
	}

	// Turns the player toward the point by dragging across the view, then walks with the joystick.
	static void WalkTo(Vector3 pos, float near)
	{
		ActorPlayer p = StateMgr.instance.player;
		for (int i = 0; i < 60 && !p.isDead && Vector3.Distance(p.transform.position, pos) > near; i++) {
			Vector3 d = pos - p.transform.position;
			float a = (float)(System.Math.Atan2(d.x, d.z) * 180 / System.Math.PI) - p.transform.eulerAngles.y;
			a -= 360 * (float)System.Math.Round(a / 360);
			if (Mathf.Abs(a) > 6f) Program.Command("drag " + (240 - a) + " 200 " + (240 + a) + " 200");
			Program.Command("drag 55 55 55 80");
		}
	}

	[Fact]
	public void SaveInTheGameThenLoadFromTheMainMenu()
	{
		ActorPlayer p = Play.NewGame("saves");
		string run = Path.Combine(Path.GetTempPath(), "gametests-saves");
		byte[] auto = File.ReadAllBytes(Doc(run, "autosave_player.bin"));
		SystemMenu();
		Play.Tap("Save Game");
		Play.Tap(" (Auto-Save)");	// slot 0 is refused
		Assert.Contains("That save slot is reserved.", Screen());
		Assert.Equal(auto, File.ReadAllBytes(Doc(run, "autosave_player.bin")));
		Program.Command("tap 355 204");	// slot 1
		Assert.Contains("\"Game Saved\"", Screen());
		Assert.Contains("Rowan, Day 1,Hr 8\\nMy House", Screen());
		Program.Command("tap 355 204");	// again: asks first
		Assert.Contains("Overwrite existing saved game?", Screen());
		Play.Tap("OK");
		Assert.Contains("\"Game Saved\"", Screen());
		string state = State();
		Program.Command("quit");

		Play.Restart(run);
		Play.Tap("Load Game");
		Assert.Contains("Starting a new game will overwrite", Screen());
		Play.Tap("OK");
		Assert.Contains("\" (Auto-Save)\"", Screen());
		Assert.Contains("\"Empty\"", Screen());
		Rect r = Object.FindObjectsOfType(typeof(GUIText)).Cast<GUIText>().First(t => t.text == "Rowan, Day 1,Hr 8\nMy House").GetScreenRect();
		EngineHost.Tap(r.x + r.width / 2, r.y + r.height / 2);
		for (int i = 0; i < 10 && Application.loadedLevelName == "MainMenu"; i++) EngineHost.Step();
		EngineHost.Step();
		Assert.Equal(ZoneInfo.ZONE_GAME_LOADER, Application.loadedLevelName);
		Assert.Contains("text \"Tip: ", Screen());
		Program.Run(1f);
		Assert.Equal("HouseStart", Application.loadedLevelName);
		Assert.Equal(state, State());
	}

	// What a save holds: the player, inventory, quests, world tables, awake NPCs (where they stood: a living one is
	// set one unit higher, to fall onto the ground) and mounts.
	static string State()
	{
		StateMgr sm = StateMgr.instance;
		ActorPlayer p = sm.player;
		Inventory inv = p.inventory;
		return string.Join("\n", new string[] {
			p.charName, p.charClass, p.level + " " + p.xp + " " + p.currentHealth, p.transform.position.ToString(),
			inv.gold + ": " + string.Join(",", inv.slot.Select(sl => sl.quantity == 0 ? "" : sl.itemInstance.item.id + "x" + sl.quantity)),
			string.Join(",", p.questMgr.htActiveQuest.Keys.Cast<string>().OrderBy(k => k)),
			string.Join(",", sm.dataMgr.htDataTable.Keys.Cast<string>().OrderBy(k => k)),
			string.Join(",", sm.npcListAll.Cast<ActorNPC>().Select(n => n.npc.id + " " + new Vector2(n.transform.position.x, n.transform.position.z)).OrderBy(k => k)),
			string.Join(",", Object.FindObjectsOfType(typeof(RidableHorse)).Cast<RidableHorse>().Select(h => h.name + " " + h.transform.position).OrderBy(k => k)) });
	}

	[Fact]
	public void AutosavesAndDeath()
	{
		ActorPlayer p = Play.NewGame("saves-auto");
		string run = Path.Combine(Path.GetTempPath(), "gametests-saves-auto");
		string world = Doc(run, "autosave_world.bin"), player = Doc(run, "autosave_player.bin");
		Tips();
		File.Delete(world);
		File.Delete(player);
		Program.Command("pause");
		Assert.True(File.Exists(world) && File.Exists(player));

		// killed by a bandit: the system menu opens on it, without Save Game and Options
		p.currentHealth = 1;
		WalkTo(GameObject.Find("SpawnPoint " + Scenes.Ids.hostile).transform.position, 1f);
		for (int i = 0; i < 300 && !p.isDead; i++) Program.Run(0.1f);
		string menu = Screen();
		Assert.Contains("\"You are dead.\"", menu);
		Assert.Contains("\"Continue Last Save\"", menu);
		Assert.Contains("\"Load Game\"", menu);
		Assert.Contains("\"Main Menu\"", menu);
		Assert.DoesNotContain("\"Save Game\"", menu);
		Assert.DoesNotContain("\"Options\"", menu);
		// a dead player is not saved, on pause or quit
		byte[] saved = File.ReadAllBytes(player);
		System.DateTime written = File.GetLastWriteTimeUtc(player);
		EngineHost.Pause(true);
		EngineHost.Quit();
		Assert.Equal(written, File.GetLastWriteTimeUtc(player));
		Play.Tap("Continue Last Save");
		Program.Run(1f);
		p = StateMgr.instance.player;
		Assert.False(p.isDead);
		Assert.Equal(saved, File.ReadAllBytes(player));

		// through the entrance to Taryn Ridge: the autosave is written on the way out
		File.Delete(world);
		Tips();
		WalkTo(GameObject.Find("Taryn Ridge").transform.position, 2f);
		Vector3 s = Camera.main.WorldToScreenPoint(GameObject.Find("Taryn Ridge").transform.position);
		Program.Command("tap " + s.x + " " + s.y);
		Program.Command("tap 415 30");
		Program.Run(2f);
		Assert.Equal(Scenes.zone2, Application.loadedLevelName);
		FileReadStream w = new FileMgr().getLoadGameStream("autosave_world.bin");
		Assert.Equal(StateMgr.SAVE_GAME_VERSION_1, w.readInt());
		Assert.Equal("HouseStart", w.readString());
		w.close();

		// Main Menu asks first
		SystemMenu();
		Play.Tap("Main Menu");
		Assert.Contains("\"Quit without saving?\"", Screen());
		Play.Tap("OK");
		Assert.Equal("MainMenu", Application.loadedLevelName);
	}

	[Fact]
	public void OptionsFromTheGameSurviveARestart()
	{
		Play.NewGame("saves-options");
		string run = Path.Combine(Path.GetTempPath(), "gametests-saves-options");
		Assert.NotNull(StateMgr.instance.player.GetComponent(typeof(GameInputTouchRelative)));
		SystemMenu();
		Play.Tap("Options");
		Assert.Contains("\"Quit without saving?\"", Screen());
		Play.Tap("OK");
		Assert.Equal("MainMenu", Application.loadedLevelName);
		Play.Tap("3rd Person Relative");
		Play.Tap("3rd Person Fixed");
		Play.Tap("Graphics");
		Play.Tap("High");
		Play.Tap("Audio");
		Play.Tap("On");
		Program.Command("drag 304 138 344 138");	// the volume knob
		Play.Tap("Done");
		Assert.Contains("\"Continue\"", Screen());
		Assert.Equal(QualityLevel.Good, QualitySettings.currentLevel);
		string prefs = File.ReadAllText(Path.Combine(run, "PlayerPrefs.txt"));
		Assert.Contains("CameraStyle\t2", prefs);
		Assert.Contains("TextureDetail\t3", prefs);
		Assert.Contains("Music\t1", prefs);
		Assert.DoesNotContain("MusicVolume\t0.25", prefs);

		Play.Restart(run);
		Play.Tap("Options");
		Assert.Contains("\"First Person\"", Screen());
		Play.Tap("Audio");
		Assert.Contains("\"Off\"", Screen());
		Play.Tap("Done");
		Play.Tap("Continue");
		Program.Run(1f);
		Assert.NotNull(StateMgr.instance.player.GetComponent(typeof(GameInputTouchFirstPerson)));
		Assert.Equal(1.7f, GameObject.Find("CameraTarget").transform.localPosition.y, 3);	// at eye height
	}

	// A wait, as a player's input file would have, then the server's answer is on the screen.
	static void Answered(string text)
	{
		Program.Command("wait 5");
		Assert.Contains(text, Screen());
	}

	// Email and pin on the cloud screen, then Next.
	static void EmailAndPin(string email, string pin)
	{
		Program.Command("tap 240 191");
		Program.Command("type " + email);
		Program.Command("tap 240 129");
		Program.Command("type " + pin);
		Play.Tap("Next");
	}

	[Fact]
	public void CloudStorageAndMoreGames()
	{
		Play.NewGame("saves-cloud");
		Program.Command("quit");
		string run = Path.Combine(Path.GetTempPath(), "gametests-saves-cloud"), store = Path.Combine(run, "store");
		// the store server stand-in on a free port of 127.0.0.1, the game's hosts pointed at it
		TcpListener l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		ProcessStartInfo psi = new ProcessStartInfo("dotnet", "run --project " + Path.Combine(Play.Repo(), "stubs", "StoreServer") + " -- " + port + " " + store);
		psi.RedirectStandardOutput = true;
		Process server = Process.Start(psi);
		string hosts = System.Environment.GetEnvironmentVariable("UNITY_WWW_HOSTS");
		StringWriter log = new StringWriter();
		TextWriter stdout = System.Console.Out;
		try {
			Assert.StartsWith("store and metrics server", server.StandardOutput.ReadLine());
			server.StandardOutput.BaseStream.CopyToAsync(Stream.Null);
			System.Environment.SetEnvironmentVariable("UNITY_WWW_HOSTS", "game-store.example=127.0.0.1:" + port + ",gamemetrics.example=127.0.0.1:" + port);
			System.Console.SetOut(log);
			Play.Restart(run);

			// an email without '@' is refused before anything is sent
			Play.Tap("Cloud Storage");
			Play.Tap("Register For Cloud");
			Play.Tap("[email]");
			Program.Command("type rowan.mail.example");
			Play.Tap("Register");
			Answered("\"Registration Failed\"");
			Assert.Contains("Invalid Email Address", log.ToString());
			Assert.False(File.Exists(Path.Combine(store, "registrations.txt")));
			Play.Tap("Return to Menu");
			Play.Tap("Cloud Storage");
			Play.Tap("Register For Cloud");
			Play.Tap("rowan.mail.example");
			Program.Command("type rowan@mail.example");
			Play.Tap("Register");
			Answered("\"Registration Submitted.\"");
			Assert.Contains("register url: https://game-store.example/store?", log.ToString());	// email and pin go encrypted
			string pin = File.ReadAllText(Path.Combine(store, "mail.txt")).Trim().Split(' ').Last();

			// the autosave goes up; in a run folder without saves, the download brings it back after the size check
			Play.Tap("Return to Menu");
			Play.Tap("Cloud Storage");
			Play.Tap("Upload Game To Cloud");
			EmailAndPin("rowan@mail.example", pin);
			Play.Tap(" (Auto-Save)");
			Assert.Contains("Uploading a saved game will overwrite", Screen());
			Play.Tap("OK");
			Answered("\"Upload Successful\"");
			Assert.Equal(File.ReadAllBytes(Doc(run, "autosave_player.bin")), File.ReadAllBytes(Path.Combine(store, "rowan%40mail.example.player")));
			Assert.Equal(File.ReadAllBytes(Doc(run, "autosave_world.bin")), File.ReadAllBytes(Path.Combine(store, "rowan%40mail.example.world")));
			byte[] cloud = File.ReadAllBytes(Path.Combine(store, "rowan%40mail.example.player"));
			Directory.Delete(Path.Combine(run, "Documents"), true);
			Play.Restart(run);
			Play.Tap("Cloud Storage");
			Play.Tap("Download From Cloud");
			EmailAndPin("rowan@mail.example", pin);
			Assert.Contains("Downloading a cloud saved game will overwrite", Screen());
			Play.Tap("OK");
			Answered("\"Download Successful\"");
			Assert.Equal(cloud, File.ReadAllBytes(Doc(run, "autosave_player.bin")));
			Play.Restart(run);
			Play.Tap("Continue");
			Program.Command("wait 3");
			Assert.Equal("Rowan", StateMgr.instance.player.charName);

			Play.Restart(run);
			Play.Tap("More Games");
			Assert.Contains("OpenURL: http://studio.example/other-games", log.ToString());
		}
		finally {
			System.Console.SetOut(stdout);
			System.Environment.SetEnvironmentVariable("UNITY_WWW_HOSTS", hosts);
			server.Kill(true);
		}
	}
}
