using static Play;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The kill and all that follows it (XP, level, loot, achievement and quest credit, Q1's reward), and an attack on a
// friendly NPC: played from a new game in HouseStart (example/Scenes.cs), read back from the screen and the save.
public class KillTests
{
	static bool Shows(string text) { return Program.Screenshot().Contains(text); }

	// Tutorial tips may cover the screen; a player taps their OK.
	static void Ok() { while (Shows("\"OK\"")) Play.Tap("OK"); }


	static void TapAt(Vector3 world)
	{
		Vector3 s = Camera.main.WorldToScreenPoint(world + Vector3.up * 0.5f);
		Program.Command(string.Format(CultureInfo.InvariantCulture, "tap {0:0} {1:0}", s.x, s.y));
	}

	static float Turned(float from, float to) { return (to - from + 540f) % 360f - 180f; }

	// A sideways drag in the camera area turns the view until the point is straight ahead.
	static void Face(Vector3 world)
	{
		Transform camTarget = GameObject.Find("CameraTarget").transform;
		Vector3 d = world - StateMgr.instance.player.transform.position;
		float px = Turned(camTarget.eulerAngles.y, (float)(System.Math.Atan2(d.x, d.z) * 180 / System.Math.PI)) * 2f;
		Program.Command(string.Format(CultureInfo.InvariantCulture, "drag {0} 200 {1} 200", 240 - px / 2, 240 + px / 2));
	}

	// The joystick held up, the view turned to the point, until the player is that near it.
	static void WalkTo(Vector3 to, float near)
	{
		Transform p = StateMgr.instance.player.transform;
		for (int i = 0; i < 60 && Vector3.Distance(to, p.position) > near; i++) {
			Face(to);
			EngineHost.Drag(55, 55, 55, 80, 10);
			Program.Run(12 / 30f);
		}
		Assert.InRange(Vector3.Distance(to, p.position), 0f, near);
	}

	// Q1 from Sufok; the bow and arrows equipped; the lone bandit far from Tamsin shot
	// dead: XP, level 2, kill credit; its loot: the badge (quest credit), gold, the rest; the body's removal; Q1 completed
	// at Sufok, the reward chosen (cancelling the choice completes nothing): gold, XP, lawful standing and its title; the
	// save keeps it all.
	[Fact]
	public void KillLootAndBanditTrouble()
	{
		ActorPlayer p = Play.NewGame("kill");
		Ok();
		Talk("Sufok");
		Play.Tap("Sir Roderick");
		Play.Tap("*Find Sufok"); Next(); Play.Tap("Complete");
		Play.Tap("*Bandit Trouble"); Next(); Play.Tap("Accept");
		Assert.Equal(50, p.xp);
		Play.Tap("Bye");

		// the Equip tab: the bow, then the arrows
		TapIcon(153);
		Program.Command("tap 350 241");
		Play.Tap("Equip");
		Program.Command("tap 401 241");
		Play.Tap("Equip");
		Assert.Equal("I218", p.inventory.slot[Item.EQUIP_SLOT_PRIMARY].itemInstance.item.id);
		Program.Command("tap 25 295");

		// the far bandit, alone and away from Tamsin: shot from range until it falls
		Vector3 far = GameObject.FindObjectsOfType(typeof(SpawnPoint)).Cast<SpawnPoint>().Select(sp => sp.transform.position).OrderBy(v => v.z).First();
		WalkTo(far, 18f);
		ActorNPC b = StateMgr.instance.npcListAll.Cast<ActorNPC>().First(n => n.npc.id == "N1_bandit" && Vector3.Distance(n.transform.position, far) < 3f);
		Ok();
		Face(b.transform.position);
		TapAt(b.transform.position);
		int arrows = p.inventory.getTotalItemQuantity("I16_wooden_arrow");
		for (int i = 0; i < 40 && !b.isDead; i++) {
			Program.Command("tap 415 30");
			Program.Command("wait 0.5");
		}
		Assert.True(b.isDead);
		Assert.False(p.isDead);
		Assert.True(p.inventory.getTotalItemQuantity("I16_wooden_arrow") < arrows);
		Assert.True(Shows("Bandit Trouble\\n*Kill Bandit (1 / 1)"));
		Assert.Equal(100, p.xp);	// 50 for the level 1 bandit
		Assert.Equal(2, p.level);

		// its body: LOOT; the badge alone, then the gold, then the rest
		WalkTo(b.transform.position, 4f);
		Program.Command("wait 5");	// out of combat: no body is targeted in a fight
		TapAt(b.transform.position);
		TapIcon(184);
		Assert.True(Shows("\"Take All\""));
		int gold = p.inventory.gold;
		Program.Command("tap 29 239");
		Play.Tap("Take");
		Assert.Equal(1, p.inventory.getTotalItemQuantity("I814_bandit_badge"));
		Play.Tap("Take Gold");
		Match took = Regex.Match(Program.Screenshot(), "You took (\\d+) gold.");
		Assert.InRange(int.Parse(took.Groups[1].Value), 5, 15);	// L1_bandit: 5 to 15
		Assert.Equal(gold + int.Parse(took.Groups[1].Value), p.inventory.gold);
		Play.Tap("Take All");
		Assert.Equal(3, p.inventory.getTotalItemQuantity("I800_health_potion"));
		Assert.True(Shows("Bandit Trouble\\n*Find Bandit Badge (1 / 1)"));
		// the looted body is removed in its time (60 ticks after the death), and nothing throws
		System.IO.TextWriter console = System.Console.Out;
		System.IO.StringWriter log = new System.IO.StringWriter();
		System.Console.SetOut(log);
		try { for (int i = 0; i < 150 && b != null; i++) Program.Command("wait 1"); }
		finally { System.Console.SetOut(console); }
		Assert.True(b == null);
		Assert.DoesNotContain("Exception", log.ToString());

		// back to Sufok: Complete asks for a reward; cancelled, nothing is given; then the sword
		WalkTo(GameObject.Find("Sufok").transform.position, 4f);
		Ok();
		Talk("Sufok");
		gold = p.inventory.gold;
		Play.Tap("*Bandit Trouble"); Next();
		Play.Tap("Complete");
		Assert.True(Shows("Choose a reward:") && Shows("\"Silver Ring\""));
		Play.Tap("Cancel");
		Assert.Equal(QuestMgr.QUEST_STATUS_GOALS_COMPLETED, p.questMgr.getQuestStatus("Q1_bandits"));
		Assert.Equal(gold, p.inventory.gold);
		Play.Tap("*Bandit Trouble"); Next();
		Play.Tap("Complete");
		Play.Tap("Steel Sword");
		Assert.True(Shows("Quest Completed."));
		Assert.True(Shows("Achievement: Friend of the Realm"));
		Assert.Equal(gold + 25, p.inventory.gold);
		Assert.Equal(200, p.xp);
		Play.Tap("Bye");
		gold = p.inventory.gold;

		p = Continue("kill");
		TapIcon(153);
		TapIcon(152);
		Assert.True(Shows("Level 2\\nReputation: Lawful"));
		Assert.Equal(200, p.xp);
		Assert.Equal(gold, p.inventory.gold);
		Assert.True(p.questMgr.isCompleted("Q1_bandits"));
		Assert.Equal(1, p.inventory.getTotalItemQuantity("I817_steel_sword"));
		Assert.Equal(0, p.inventory.getTotalItemQuantity("I818_silver_ring"));
		Assert.Equal(0, p.inventory.getTotalItemQuantity("I814_bandit_badge"));
		Assert.Equal(10, p.factionMgr.getFactionValue("F2_lawful"));
		Assert.Equal(1, p.achievementMgr.getAchievement("N1_bandit").quantity);	// kill credit (the Achv tab: AchievementTests)
		Assert.True(p.achievementMgr.hasAchievement("Friend of the Realm"));
	}

	// Power Attack on Tamsin near her asks about a crime (cancelled: nothing changes); away from the lawful ones it asks
	// about attacking a friendly target; confirmed, she turns on the player, who becomes an outlaw and her faction's enemy.
	[Fact]
	public void AttackingAFriendAsksFirst()
	{
		ActorPlayer p = Play.NewGame("kill-friend");
		Ok();
		Transform tamsin = GameObject.Find("Tamsin").transform;
		TapAt(tamsin.position);
		Program.Command("tap 135 20");
		Assert.True(Shows("You are about to become an outlaw.\\nDo you want to continue?"));
		Play.Tap("Cancel");
		Assert.Equal(Faction.ALIGN_LAWFUL, p.factionMgr.currentAlignment);
		Assert.True(Shows("sprite icon 185 "));	// still TALK

		// beyond the aggro range of Tamsin and Sufok, she is still a target
		WalkTo(p.transform.position + new Vector3(0f, 0f, -16f), 1f);
		Face(tamsin.position);
		TapAt(tamsin.position);
		Ok();
		Program.Command("tap 135 20");
		Assert.True(Shows("You are about to attack a friendly target.\\nDo you want to continue?"));
		Play.Tap("OK");
		Assert.True(Shows("You are now an Outlaw!"));
		Assert.Equal(-10, p.factionMgr.getFactionValue("F2_lawful"));
		Program.Command("wait 2");
		Assert.True(Shows("sprite icon 181 "));	// ATTACK now

		p = Continue("kill-friend");
		TapIcon(153);
		TapIcon(152);
		Assert.True(Shows("Reputation: Outlaw"));
		Assert.Equal(-10, p.factionMgr.getFactionValue("F2_lawful"));
	}
}
