using static Play;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// Quests by game flags and locations with Brannoc the mercenary (his topics too), and the limit of active quests:
// played from a new game in HouseStart (Sufok, Brannoc and the old camp: example/Scenes.cs).
public class QuestTests
{
	static string Screen() { return Program.Screenshot(); }
	static bool Shows(string text) { return Screen().Contains(text); }
	static void Ok() { while (Shows("\"OK\"")) Play.Tap("OK"); }

	// A sideways drag in the camera area turns the view toward the point, then the joystick walks until there;
	// returns what the screen showed on the way.
	static string WalkTo(Vector3 world, float near = 1f)
	{
		string seen = "";
		Transform cam = GameObject.Find("CameraTarget").transform, me = StateMgr.instance.player.transform;
		for (int i = 0; i < 120 && Vector3.Distance(new Vector3(world.x, me.position.y, world.z), me.position) > near; i++) {
			Vector3 d = world - me.position;
			float turn = (float)(System.Math.Atan2(d.x, d.z) * 180 / System.Math.PI) - cam.eulerAngles.y;
			turn = ((turn % 360f) + 540f) % 360f - 180f;
			if (Mathf.Abs(turn) > 5f) Program.Command("drag " + (240 - turn) + " 200 " + (240 + turn) + " 200");
			Program.Command("drag 55 55 55 100");
			seen += Screen();
		}
		return seen;
	}

	static string Wait(int seconds)
	{
		string seen = "";
		for (int i = 0; i < seconds; i++) { Program.Command("wait 1"); seen += Screen(); }
		return seen;
	}

	// The journal's quest (Q3) south of Taryn Ridge. The mistake: the old camp entered before the quest was taken
	// shows its name but sets no flag. Brannoc, hired, resets the attributes and skills the player spent at level 3
	// and follows the player into the camp: its zone sets the game flag as the player enters, its location flags
	// Brannoc. Sufok then completes the quest; the save holds the quest, the flags, the henchman and the points.
	[Fact]
	public void OldCampWithBrannoc()
	{
		ActorPlayer p = Play.NewGame("quests-camp");
		Ok();
		p.questMgr.onCompleteQuest("Q7_find_sufok", null);	// (TalkTests) so Taryn Ridge's first view stays away
		// level 3: a point on Strength and one on Agility, one skill trained (Stealth)
		p.addXP(p.levelTable[3] - p.xp);
		p.inventory.addGold(10);
		Ok();
		Program.Command("tap 25 295");
		Program.Command("tap 121 295");
		foreach (int y in new int[] { 240, 196 }) { Program.Command("tap 380 " + y); Program.Command("tap 265 " + (y + 10)); }
		Program.Command("tap 169 295");
		Program.Command("tap 385 201");
		Play.Tap("Train");
		Play.Tap("OK");
		Play.Tap("Done");
		Assert.True(p.attPointsToSpend == 0 && p.abilityMgr.pointsToSpend == 1 && p.abilityMgr.hasAbility("A704_stealth"));
		Program.Command("tap 25 295");
		WalkTo(GameObject.Find("Taryn Ridge").transform.position, 2f);
		TapObject("Taryn Ridge");
		TapIcon(183);
		Program.Command("wait 3");
		Assert.Equal(Scenes.zone2, Application.loadedLevelName);
		p = StateMgr.instance.player;
		Vector3 camp = GameObject.Find("Old Camp").transform.position;
		Assert.Contains("\"camp\"", WalkTo(camp));
		Assert.False(p.achievementMgr.hasAchievement("gf_old_camp"));
		p.questMgr.addActiveQuest("Q3_old_camp");	// read from the journal (TalkTests)

		WalkTo(GameObject.Find("Brannoc").transform.position, 3f);
		Talk("Brannoc");
		foreach (string[] t in new[] { new[] { "Hire", "" }, new[] { "Forget Training", "Attribute reset successful." }, new[] { "Forget Skills", "Skill reset successful." } }) {
			Play.Tap(t[0]);
			Assert.Contains("\"" + t[0] + "\\nCost: 10 gold\"", Screen());
			Play.Tap("Accept");
			Assert.Contains(t[1], Screen());
			Program.Command("wait 4");
		}
		Assert.DoesNotContain("\"Hire\"", Screen());	// not offered to a henchman
		Assert.Equal(0, p.inventory.gold);
		Play.Tap("Bye");
		string shot = WalkTo(camp) + Wait(3);
		Assert.Contains("\"The Old Camp\\n*Find the old camp (Complete)\"", shot);
		Assert.Contains("\"The Old Camp\\n*Bring Brannoc to the camp (Complete)\"", shot);
		WalkTo(GameObject.Find("Sufok").transform.position, 3f);
		Talk("Sufok");
		Play.Tap("*The Old Camp");
		Assert.Contains("So the old camp still stands.", Screen());
		Next();
		Play.Tap("Complete");
		Assert.Contains("Quest Completed.", Screen());
		Assert.Equal(1, p.inventory.getTotalItemQuantity("I800_health_potion"));
		Play.Tap("Bye");

		p = Continue("quests-camp");
		Assert.True(p.questMgr.isCompleted("Q3_old_camp"));
		Assert.True(p.achievementMgr.hasAchievement("gf_old_camp") && p.achievementMgr.hasAchievement("N4_mercenary_camp"));
		Assert.Equal(1, p.getNumHenchman());
		Assert.True(StateMgr.instance.npcListAll.Cast<ActorNPC>().Single(n => n.npc.id == "N4_mercenary").isPet);
		Assert.Equal(10f, p.attBase[ActorBase.ATT_STRENGTH]);
		Assert.Equal(12f, p.attBase[ActorBase.ATT_AGILITY]);
		Assert.True(p.attPointsToSpend == 2 && p.abilityMgr.pointsToSpend == 2 && !p.abilityMgr.hasAbility("A704_stealth"));
		Assert.True(p.abilityMgr.hasAbility("A709_bows") && p.abilityMgr.hasAbility("A8_power_attack"));
	}

	// Seven quests active (Q7 done): Sufok's Bandit Trouble is the eighth; his letter quest finds the log full and
	// is not added, though the dialog (like every accept path, which ignores addActiveQuest's answer) still gives
	// the letter and says so. The log lists the eight; the save holds them.
	[Fact]
	public void NoQuestPastTheLimit()
	{
		ActorPlayer p = Play.NewGame("quests-limit");
		Ok();
		p.questMgr.onCompleteQuest("Q7_find_sufok", null);
		foreach (string q in new[] { "Q3_old_camp", "Q4_wolves", "Q5_herbs", "Q6_well", "Q8_watch", "Q9_mill", "Q10_ferry" }) p.questMgr.addActiveQuest(q);
		Talk("Sufok");
		foreach (string q in new[] { "*Bandit Trouble", "*A Letter for Tamsin" }) {
			Play.Tap(q);
			Next();
			Play.Tap("Accept");
			Assert.Contains("New Quest Accepted", Screen());
		}
		Assert.Equal(QuestMgr.MAX_ACTIVE_QUESTS, p.questMgr.getNumActiveQuests());
		Assert.True(p.questMgr.isActive("Q1_bandits"));
		Assert.False(p.questMgr.isActive("Q2_letter"));
		Assert.Equal(1, p.inventory.getTotalItemQuantity("I815_letter"));
		Play.Tap("Bye");
		TapIcon(153);
		TapIcon(155);	// the Quest tab: the log
		string log = Screen();
		foreach (string q in new[] { "The Old Camp", "Wolves", "Herbs", "The Well", "Night Watch", "The Mill", "The Ferry", "Bandit Trouble" })
			Assert.Contains("\"" + q + "\"", log);
		Assert.DoesNotContain("A Letter for Tamsin", log);
		p = Continue("quests-limit");
		Assert.Equal(QuestMgr.MAX_ACTIVE_QUESTS, p.questMgr.getNumActiveQuests());
		Assert.False(p.questMgr.isActive("Q2_letter"));
	}
}
