using static Play;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// Achievements and titles (the profile's Achv tab), the test build (cmtest) on screen, the music option off: played from
// the start through the example's scenes. Profile tabs at y 295: Return 25, Skill 169, Quest 217, Achv 361.
public class AchievementTests : System.IDisposable
{
	public void Dispose()
	{
		GuiOverlayAbilityGroups.testBuild = false;
		PlayerOptions.optionMusic.setIndexByValue(PlayerOptions.OPTION_ON);
	}

	static string Screen() { return Program.Screenshot(); }

	static ActorPlayer Player { get { return StateMgr.instance.player; } }

	static void TapAt(Vector3 world)
	{
		Vector3 s = Camera.main.WorldToScreenPoint(world);
		Program.Command(string.Format(CultureInfo.InvariantCulture, "tap {0:0} {1:0}", s.x, s.y));
	}

	// A sideways drag in the camera area turns the view (half a degree a pixel) toward the point; then the joystick
	// walks there.
	static void WalkTo(Vector3 to, float near)
	{
		Vector3 d = to - Player.transform.position;
		float turn = (float)(System.Math.Atan2(d.x, d.z) * 180 / System.Math.PI) - GameObject.Find("CameraTarget").transform.eulerAngles.y;
		turn = ((turn % 360f) + 540f) % 360f - 180f;
		Program.Command("drag " + (240 - turn) + " 200 " + (240 + turn) + " 200");
		for (int i = 0; i < 30 && Vector3.Distance(to, Player.transform.position) > near; i++) Program.Command("drag 55 55 55 100");
	}

	// A new game from example/newgame.txt (from the main menu) with that name typed; the first tips closed.
	static void NewGame(string name)
	{
		foreach (string line in File.ReadAllLines(Path.Combine(Play.Repo(), "example", "newgame.txt")))
			if (line.Trim().Length > 0 && !line.StartsWith("#") && line != "quit") Program.Command(line == "type Rowan" ? "type " + name : line);
		while (Screen().Contains("\"OK\"")) { Play.Tap("OK"); Program.Command("wait 0.5"); }
	}

	static string Achv(string category)
	{
		Program.Command("key Escape");
		Program.Command("tap 361 295");
		Play.Tap(category);
		string shot = Screen();
		Program.Command("tap 25 295");
		return shot;
	}

	// Sufok's quest: the bandit and its mate defeated with the knife (the bar's second slot equips it), the body looted,
	// the quest completed with a reward chosen: the lawful standing gives the title Friend of the Realm. The Achv tab
	// shows the gold, the enemies (Sir Roderick of the opening cutscene counts), the quests and the title, the save too.
	// The mistake: asking Sufok about the quest before the bandit is defeated gives no Complete.
	[Fact]
	public void GoldEnemiesQuestsAndATitle()
	{
		Play.Start("achv");
		NewGame("Rowan");
		Assert.Contains("\"None\"", Achv("Titles"));
		Talk("Sufok");
		Play.Tap("Sir Roderick");
		Play.Tap("*Find Sufok");
		Program.Command("tap 240 300");
		Play.Tap("Complete");
		Play.Tap("*Bandit Trouble");
		Program.Command("tap 240 300");
		Play.Tap("Accept");
		Play.Tap("*Bandit Trouble");
		Assert.Contains("Is the road safe yet?", Screen());
		Program.Command("tap 240 300");
		Assert.Contains("\"Cancel\"", Screen());
		Assert.DoesNotContain("\"Complete\"", Screen());
		Play.Tap("Cancel");
		Play.Tap("Bye");
		Assert.True(Player.achievementMgr.hasAchievement("N2_sufok"));	// met

		Program.Command("tap 177 20");	// the hunting knife
		ActorNPC[] bandits = StateMgr.instance.npcListAll.Cast<ActorNPC>().Where(n => n.npc.id == "N1_bandit").OrderBy(n => Vector3.Distance(n.transform.position, Player.transform.position)).Take(2).ToArray();
		// around to the south of them, beyond the reach (15 m) of Brannoc, who fights enemies near him; then they come
		Vector3 b0 = bandits[0].transform.position;
		WalkTo(b0 + new Vector3(-20f, 0f, -14f), 1f);
		WalkTo(b0 + new Vector3(-6f, 0f, -14f), 1f);
		WalkTo(b0, 12f);
		for (int i = 0; i < 20 && Vector3.Distance(bandits[0].transform.position, Player.transform.position) > 2.5f; i++) Program.Command("wait 0.5");
		ActorNPC[] fought = bandits.Where(n => n.isAggro).ToArray();	// the mate comes when called (a random radius)
		foreach (ActorNPC b in fought) {
			TapAt(b.transform.position + Vector3.up);
			for (int i = 0; i < 40 && !b.isDead; i++) { TapIcon(181); Program.Command("wait 0.5"); }
			Assert.True(b.isDead);
		}
		Program.Command("wait 5");	// out of combat: the body can be targeted
		TapAt(bandits[0].transform.position);
		TapIcon(184);
		Play.Tap("Take All");
		Assert.Equal(1, Player.inventory.getTotalItemQuantity("I814_bandit_badge"));
		int gold = Player.inventory.gold;
		Assert.InRange(gold, 25, 35);	// 20 to start and 5 to 15 from the bandit

		WalkTo(GameObject.Find("Sufok").transform.position, 5f);
		Talk("Sufok");
		Play.Tap("*Bandit Trouble");
		Program.Command("tap 240 300");
		Play.Tap("Complete");
		Play.Tap("Silver Ring");
		Assert.Contains("Achievement: Friend of the Realm", Screen());
		Play.Tap("Bye");
		Assert.Equal(gold + 25, Player.inventory.gold);
		string general = "Gold Acquired: " + (gold + 25) + "\\nEnemies Defeated: " + (1 + fought.Length) + "\\nQuests Completed: 2\\n";
		Assert.Contains(general, Achv("General"));
		Assert.Contains("Find Sufok \\nBandit Trouble \\n", Achv("Quests"));
		Assert.Contains("\"Friend of the Realm\\n\"", Achv("Titles"));

		Continue("achv");
		Assert.Equal(10, Player.factionMgr.getFactionValue("F2_lawful"));
		Assert.True(Player.achievementMgr.hasAchievement("N2_sufok"));
		Assert.Contains(general, Achv("General"));
		Assert.Contains("\"Friend of the Realm\\n\"", Achv("Titles"));
	}

	// cmtest on screen: the debug ability on the bar's fifth slot gains a level; the Skill tab's Browse Items adds a
	// ring; the quest log's Browse adds The Old Camp and Test Complete completes it; the save holds them. The mistakes:
	// Prev on the browser's first page, and browsing a quest already active.
	[Fact]
	public void TestBuildOnScreen()
	{
		Play.Start("achv-cmtest");
		NewGame("cmtest");
		Assert.Contains("sprite icon 20 at 282,-1", Screen());	// A53 on the bar
		Program.Command("tap 303 20");
		Program.Command("wait 2");
		Assert.Equal(2, Player.level);

		Program.Command("key Escape");
		Program.Command("tap 169 295");
		Assert.Contains("\"Debug\"", Screen());
		Play.Tap("Browse Items");
		Play.Tap("Prev");
		Assert.Contains("You are on the first page.", Screen());
		Play.Tap("Jewelry");
		Play.Tap("Silver Ring");
		Assert.Contains("Added Silver Ring", Screen());
		Assert.Equal(1, Player.inventory.getTotalItemQuantity("I818_silver_ring"));

		Program.Command("tap 217 295");
		Play.Tap("Browse");
		Play.Tap("Find Sufok");
		Assert.Contains("Already active: Find Sufok", Screen());
		Play.Tap("The Old Camp");
		Assert.True(Player.questMgr.isActive("Q3_old_camp"));
		Program.Command("tap 217 295");
		Play.Tap("The Old Camp");
		Play.Tap("Test Complete");
		Assert.Contains("Quest Completed: The Old Camp", Screen());
		Play.Tap("OK");
		Program.Command("tap 25 295");
		Assert.Contains("The Old Camp \\n", Achv("Quests"));

		GuiOverlayAbilityGroups.testBuild = false;
		Continue("achv-cmtest");
		Assert.True(GuiOverlayAbilityGroups.testBuild);
		Assert.True(Player.questMgr.isCompleted("Q3_old_camp"));
		Assert.Equal(1, Player.inventory.getTotalItemQuantity("I818_silver_ring"));
		Assert.Equal(2, Player.level);
	}

	static bool MusicPlays()
	{
		return Object.FindObjectsOfType(typeof(AudioSource)).Cast<AudioSource>().Any(a => a.isPlaying && a.clip != null && (a.clip.name == "theme" || a.clip.name.StartsWith("simple_lives")));
	}

	// Options from the main menu: Background Music off (tapped once more by mistake, back on, then off again), Done: the
	// menu's theme stops; the new game's way into Taryn Ridge finds no zone music; the next start keeps it off.
	[Fact]
	public void MusicOptionOff()
	{
		string run = Play.Start("achv-music");
		Assert.True(MusicPlays());
		Play.Tap("Options");
		Play.Tap("Audio");
		Play.Tap("On");
		Play.Tap("Off");
		Play.Tap("On");
		Assert.Contains("\"Off\"", Screen());
		Assert.True(MusicPlays());
		Play.Tap("Done");
		Assert.False(MusicPlays());
		Assert.Contains("Music\t1", File.ReadAllText(Path.Combine(run, "PlayerPrefs.txt")));

		NewGame("Rowan");
		GameObject door = GameObject.Find("Taryn Ridge");
		WalkTo(door.transform.position, 4f);
		TapAt(door.transform.position);
		while (Screen().Contains("\"OK\"")) { Play.Tap("OK"); Program.Command("wait 0.5"); }
		Program.Command("tap 415 30");
		Program.Command("wait 6");
		Assert.Equal(Scenes.zone2, Application.loadedLevelName);
		Program.Command("tap 240 160");
		Program.Command("wait 3");
		Assert.Null(Object.FindObjectOfType(typeof(ZoneMusicMgr)));
		Assert.False(MusicPlays());
		Program.Command("quit");

		Play.Restart(run);
		Assert.False(MusicPlays());
		Play.Tap("Continue");
		Program.Command("wait 3");
		Assert.Equal(Scenes.zone2, Application.loadedLevelName);
		Assert.Null(Object.FindObjectOfType(typeof(ZoneMusicMgr)));
	}
}
