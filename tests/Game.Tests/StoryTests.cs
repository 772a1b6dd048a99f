using System.IO;
using UnityEngine;
using Xunit;

// Cutscenes and encounters, tutorials, achievements, time of day, weather and music, the test build: played from the
// start through the example's scenes.
public class StoryTests : System.IDisposable
{
	string[] paths = { EngineHost.DataPath, EngineHost.PrefsPath, EngineHost.ResourcesPath };
	public void Dispose()
	{
		EngineHost.DataPath = paths[0];
		EngineHost.PrefsPath = paths[1];
		EngineHost.ResourcesPath = paths[2];
		GuiOverlayAbilityGroups.testBuild = false;
	}

	// Taps where the object shows on the screen (the player touching it in the world).
	static void TapOn(GameObject obj)
	{
		Vector3 s = Camera.main.WorldToScreenPoint(obj.transform.position);
		Assert.True(s.z > 0f, obj.name + " is behind the camera");
		Program.Command("tap " + s.x + " " + s.y);
	}

	static bool Flag(string id) { return StateMgr.instance.player.achievementMgr.hasAchievement(id); }

	static string Screen() { return Program.Screenshot(); }

	static void Ok(string tip)
	{
		Assert.Contains(tip, Screen());
		Play.Tap("OK");
		Program.Command("wait 0.5");
	}

	// HouseStart after the opening cutscene: the tips at the moments BasicTutorial picks, each once, then through the
	// entrance to Taryn Ridge: its cutscene (CutSceneActivator, quest Q7 active), the zone's music, the time of day on the
	// sun and the ambient light, rain that starts and stops, and the bandits' encounter on the road; the flags in the save.
	[Fact]
	public void TipsThenTarynRidgeCutSceneTimeWeatherMusicAndBandits()
	{
		string run = Play.Start("story");
		Play.NewGame("story");
		Program.Command("wait 1");
		Ok("Touch and drag in the lower left corner");	// Tip3 (movement), right after the opening cutscene
		Ok("Swipe across the screen");					// Tip4
		Ok("Touch a person or an object to target it");	// Tip6: the player has a target
		Ok("The action button does what fits");			// Tip8
		Assert.DoesNotContain("\"OK\"", Screen());
		TapOn(GameObject.Find("Sir Roderick"));
		Ok("Defeated enemies may carry items");			// Tip9: an NPC targeted
		for (int i = 0; i < 6; i++) Program.Command("drag 400 200 100 200");	// turn the camera toward the chest and the door
		TapOn(GameObject.Find("Chest"));
		Ok("Chests and other containers");				// Tip5
		for (int i = 0; i < 5; i++) Program.Command("drag 55 55 55 100");	// walk toward the door
		TapOn(GameObject.Find("Taryn Ridge"));
		Ok("Doors and paths lead to other places");	// Tip7
		Program.Command("wait 1");
		Assert.Contains("\"Taryn Ridge\"", Screen());
		Assert.DoesNotContain("\"OK\"", Screen());	// the door still targeted: no tip twice

		Program.Command("tap 415 30");	// the action button: through the door
		Program.Command("wait 6");
		Assert.Equal(Scenes.zone2, Application.loadedLevelName);
		Assert.Contains("The village of Taryn Ridge looms", Screen());
		Program.Command("tap 240 160");
		Assert.False(StateMgr.instance.cutSceneActive);
		Assert.True(Flag("TarynRidge"));

		ZoneMusicMgr music = (ZoneMusicMgr)Object.FindObjectOfType(typeof(ZoneMusicMgr));
		Assert.True(music.audioSrc.isPlaying);
		Assert.Equal("simple_lives_full-slow", music.audioSrc.clip.name);

		Light sun = GameObject.Find("Sun").GetComponent<Light>();
		int tick = StateMgr.instance.gameTick;
		Color light = sun.color, ambient = RenderSettings.ambientLight;
		Assert.Equal(8, StateMgr.getGameHour(tick));
		Program.Command("wait 20");
		Assert.InRange(StateMgr.instance.gameTick - tick, 9, 11);	// a tick each 2 s
		Assert.NotEqual(light, sun.color);
		Assert.True(sun.color.b > light.b);		// morning toward noon: whiter
		Assert.Equal(sun.color, RenderSettings.ambientLight);
		Assert.NotEqual(ambient, RenderSettings.ambientLight);
		ZoneInfo zone = StateMgr.instance.getZoneInfo();
		int waited = 0;
		for (; !zone.isWeatherActive() && waited < 100; waited++) Program.Command("wait 1");
		Assert.True(zone.isWeatherActive());
		Assert.NotNull(GameObject.Find("weather"));
		for (waited = 0; zone.isWeatherActive() && waited < 40; waited++) Program.Command("wait 1");
		Assert.False(zone.isWeatherActive());
		Assert.InRange(waited, 20, 27);		// 10 ticks of rain and 3 s to fade

		for (int i = 0; i < 22; i++) Program.Command("drag 55 55 55 100");	// up the road: the bandits come
		Assert.True(StateMgr.instance.cutSceneActive);
		Program.Command("wait 9");
		Assert.Contains("Well, look at what we have here.", Screen());
		Program.Command("tap 240 160");
		Assert.Contains("A lonesome traveler out for a stroll.", Screen());
		Program.Command("tap 240 160");
		Program.Command("tap 240 160");
		Assert.False(StateMgr.instance.cutSceneActive);
		Assert.True(Flag("Encounter_ridge_road"));
		Program.Command("quit");

		// Continue: the flags come from the save; standing in the encounter's activator again does not replay it.
		Play.Restart(run);
		Play.Tap("Continue");
		Program.Command("wait 3");
		Assert.Equal(Scenes.zone2, Application.loadedLevelName);
		Assert.True(Flag("CutSceneStartGame") && Flag("TarynRidge") && Flag("Encounter_ridge_road"));
		Assert.False(StateMgr.instance.cutSceneActive);
		Assert.DoesNotContain("Well, look at what we have here.", Screen());
	}

	// A new game played from example/newgame.txt with another name typed.
	static ActorPlayer NewGameNamed(string name)
	{
		Play.Start("story-" + name);
		foreach (string line in File.ReadAllLines(Path.Combine(Play.Repo(), "example", "newgame.txt")))
			if (line.Trim().Length > 0 && !line.StartsWith("#") && line != "quit") Program.Command(line == "type Rowan" ? "type " + name : line);
		return StateMgr.instance.player;
	}

	// The name cmtest, exactly, makes the test build: the debug abilities with A53 on the fifth action link, and the
	// item browser; a save of it loads as the test build again. "Cmtest" is an ordinary character.
	[Fact]
	public void CmtestGetsTheTestBuild()
	{
		ActorPlayer player = NewGameNamed("Cmtest");
		Assert.False(GuiOverlayAbilityGroups.testBuild);
		Assert.False(player.abilityMgr.hasAbility("A53"));
		Assert.Null(StateMgr.instance.getGuiOverlayGame().getGuiMgr().getGroup(GuiOverlayItemBrowser.GROUP_ID));

		player = NewGameNamed("cmtest");
		Assert.True(GuiOverlayAbilityGroups.testBuild);
		Assert.True(player.abilityMgr.hasAbility("A53"));
		Assert.Equal("A53", player.actionLinks[4].abilityInstance.ability.id);
		Assert.NotNull(StateMgr.instance.getGuiOverlayGame().getGuiMgr().getGroup(GuiOverlayItemBrowser.GROUP_ID));
		GuiOverlayAbilityGroups.testBuild = false;
		Play.Continue("story-cmtest");
		Assert.True(GuiOverlayAbilityGroups.testBuild);
		Assert.True(StateMgr.instance.player.abilityMgr.hasAbility("A53"));
	}
}
