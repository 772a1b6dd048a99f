using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// Pick Lock on a chest and a zone entrance, fishing refused while swimming, a poisoned weapon's hit, stealth: from a new
// game in HouseStart.
public class LockTests
{
	static bool Shows(string text) { return Program.Screenshot().Contains(text); }

	static void Ok() { while (Shows("\"OK\"")) Play.Tap("OK"); }

	static void Cmd(string c) { Program.Command(c); }

	static void TapAt(Vector3 world)
	{
		Vector3 s = Camera.main.WorldToScreenPoint(world + Vector3.up * 0.5f);
		Cmd(string.Format(CultureInfo.InvariantCulture, "tap {0:0} {1:0}", s.x, s.y));
	}

	static void TapIcon(int icon)
	{
		Match m = Regex.Match(Program.Screenshot(), "sprite icon " + icon + " at (-?\\d+),(-?\\d+) size (\\d+)x(\\d+)");
		Assert.True(m.Success, "no icon " + icon + " on " + Program.Screenshot());
		Cmd("tap " + (int.Parse(m.Groups[1].Value) + int.Parse(m.Groups[3].Value) / 2) + " " + (int.Parse(m.Groups[2].Value) + int.Parse(m.Groups[4].Value) / 2));
	}

	static void Slot(int i) { Cmd("tap " + (135 + 42 * i) + " 20"); }

	// A sideways drag in the camera area turns the view until the point is straight ahead.
	static void Face(Vector3 world)
	{
		Transform camTarget = GameObject.Find("CameraTarget").transform;
		Vector3 d = world - StateMgr.instance.player.transform.position;
		float px = ((float)(System.Math.Atan2(d.x, d.z) * 180 / System.Math.PI) - camTarget.eulerAngles.y + 540f) % 360f - 180f;
		Cmd(string.Format(CultureInfo.InvariantCulture, "drag {0} 200 {1} 200", 240 - px, 240 + px));
	}

	// The joystick held up, the view turned to the point, until the player is that near it; then the object tapped.
	static void WalkTo(string name, float near)
	{
		Walk(name, near);
		Transform to = GameObject.Find(name).transform;
		TapAt(to.position);
		Assert.Equal(name, StateMgr.instance.player.targetInfo.targetName);
	}

	static void Walk(string name, float near)
	{
		Transform p = StateMgr.instance.player.transform, to = GameObject.Find(name).transform;
		for (int i = 0; i < 60 && Vector3.Distance(to.position, p.position) > near; i++) {
			Ok();
			Face(to.position);
			EngineHost.Drag(55, 55, 55, 80, 5);
			Program.Run(7 / 30f);
		}
		Face(to.position);
	}

	// A tome from Tamsin read from the bar (level 2), then the Skill tab: the ability at (x, y) trained, linked to slot 3.
	static ActorPlayer Trained(string game, int x, int y)
	{
		ActorPlayer p = Play.NewGame(game);
		Ok();
		TapAt(GameObject.Find("Tamsin").transform.position);
		Cmd("tap 415 30");
		Cmd("tap 240 160");
		Cmd("tap 240 160");
		Play.Tap("Trade");
		TapIcon(46);
		Play.Tap("Buy");
		Cmd("tap 25 295");
		Cmd("tap 25 295");
		TapIcon(46);
		Play.Tap("Link");
		Cmd("tap 235 205");
		Cmd("tap 25 295");
		Slot(2);
		Cmd("wait 2");
		Assert.Equal(2, p.level);
		Cmd("tap 25 295");
		Cmd("tap 169 295");
		Cmd("tap " + x + " " + y);
		Play.Tap("Train");
		Play.Tap("OK");
		Play.Tap("Link");
		Cmd("tap 290 205");
		Play.Tap("Done");
		Cmd("tap 25 295");
		return p;
	}

	static int Lock(string name) { return GameObject.Find(name).GetComponent<LootableChest>().currentLockLevel; }

	// Pick Lock trained at level 2 (skill 1, power 2). By Tamsin it is a crime, asked first (cancelled: the chest stays
	// locked). South of Taryn Ridge, out of the lawful's sight: the shed's chest (lock 1) opens, the strongbox (lock 3)
	// refuses it, the shed door (lock 2) opens and leads home.
	[Fact]
	public void PickLocks()
	{
		ActorPlayer p = Trained("lock-pick", 65, 121);
		Assert.Equal(1, p.abilityMgr.getAbilitySkillLevel("A705_pick_lock"));
		WalkTo("Chest", 2.5f);
		Slot(3);
		Assert.True(Shows("You are about to become an outlaw."));
		Play.Tap("Cancel");
		Cmd("wait 1.5");
		Assert.Equal(1, Lock("Chest"));
		Assert.Equal(Faction.ALIGN_LAWFUL, p.factionMgr.currentAlignment);
		WalkTo("Taryn Ridge", 2f);
		Cmd("tap 415 30");
		Cmd("wait 6");
		Assert.Equal(Scenes.zone2, Application.loadedLevelName);
		while (StateMgr.instance.cutSceneActive) Cmd("tap 240 160");
		Inventory box = GameObject.Find("Strongbox").GetComponent<LootableChest>().inventory;
		Assert.Equal(1, box.getTotalItemQuantity("I818_silver_ring"));	// L10_strongbox
		Assert.InRange(box.gold, 30, 50);
		WalkTo("Shed Chest", 2.5f);
		Slot(3);
		Cmd("wait 1.5");
		Assert.True(Shows("You opened the lock."), Program.Screenshot());
		Assert.Equal(0, Lock("Shed Chest"));
		WalkTo("Strongbox", 2.5f);
		Slot(3);
		Cmd("wait 1.5");
		Assert.True(Shows("You failed to open the lock."), Program.Screenshot());
		Assert.Equal(3, Lock("Strongbox"));
		WalkTo("Shed Door", 2.5f);
		Cmd("tap 415 30");
		Assert.True(Shows("The entrance is locked."));
		Slot(3);
		Cmd("wait 1.5");
		Assert.True(Shows("You opened the lock."), Program.Screenshot());
		Cmd("tap 415 30");
		Cmd("wait 3");
		Assert.Equal("HouseStart", Application.loadedLevelName);
	}

	// With the pole from the supplies in hand, the player swims in the pool: its fishing spot is in reach, but refused.
	[Fact]
	public void NoFishingWhileSwimming()
	{
		ActorPlayer p = Play.NewGame("lock-fish");
		Ok();
		WalkTo("Supplies", 2.5f);
		Cmd("tap 415 30");
		Cmd("wait 2");
		Play.Tap("Take All");
		Cmd("tap 25 295");
		TapIcon(43);
		Play.Tap("Equip");
		Cmd("tap 25 295");
		Walk("Pool", 1f);
		Assert.Equal(ActorBase.STATE_SWIMMING, p.moveState);
		WalkTo("Pool Fish", 3f);
		Cmd("tap 415 30");
		Assert.True(Shows("You can't fish while swimming."));
		Assert.Equal(FishingSpot.STATE_FISHING_NONE, GameObject.Find("Pool Fish").GetComponent<FishingSpot>().state);
	}

	static bool Poisoned() { return StateMgr.instance.npcListAll.Cast<ActorNPC>().Any(n => n.isAbilityActive("A711_poison")); }

	// Poison Weapon on the knife in hand, then the bandit attacked: a hit chains the poison (A711) onto it, and its
	// health drops with the ticks while the player runs off. The mistake: poison asked for with empty hands.
	[Fact]
	public void PoisonedWeaponHits()
	{
		ActorPlayer p = Trained("lock-poison", 225, 201);
		int mana = p.currentMana;
		Slot(3);
		Assert.True(Shows("\"(Empty)\""));
		Cmd("tap 100 273");
		Cmd("wait 1.5");
		Assert.False(Shows("Your weapon drips with poison."));
		Assert.True(p.currentMana >= mana);
		Slot(1);
		Cmd("wait 2");
		Assert.Equal("I1_hunting_knif", p.inventory.getItemInstance(Item.EQUIP_SLOT_PRIMARY).item.id);
		Slot(3);
		Cmd("tap 100 273");
		Cmd("wait 1.5");
		Assert.True(Shows("Your weapon drips with poison."));
		ActorNPC b = StateMgr.instance.npcListAll.Cast<ActorNPC>().First(n => n.npc.id == "N1_bandit");
		Walk(b.name, 2.5f);
		TapAt(b.transform.position);
		Random.seed = 3;	// rolls that poison it while it still stands
		for (int i = 0; i < 40 && !Poisoned(); i++) { Cmd("tap 415 30"); Cmd("wait 0.5"); }
		b = StateMgr.instance.npcListAll.Cast<ActorNPC>().First(n => n.isAbilityActive("A711_poison"));	// the one it struck
		Assert.Same(b, p.targetInfo.actorNpc);
		EngineHost.Drag(55, 55, 55, 30, 120);	// running off: no more hits
		Cmd("wait 1");
		int tick = StateMgr.instance.gameTick, hp = b.currentHealth;
		while (StateMgr.instance.gameTick == tick) Program.Run(1 / 30f);
		Assert.True(Vector3.Distance(b.transform.position, p.transform.position) > 2.5f);
		Assert.Equal(hp - 2, b.currentHealth);	// E14: 2 a tick
	}

	// Stealth trained at level 2: stealthed, the player stands among the bandits unseen (no spot check succeeds with
	// these rolls); stealth off, they attack.
	[Fact]
	public void StealthHidesFromTheBandits()
	{
		ActorPlayer p = Trained("lock-stealth", 385, 201);
		Slot(3);
		Cmd("wait 1");
		Assert.True(p.isStealthed());
		ActorNPC[] bandits = StateMgr.instance.npcListAll.Cast<ActorNPC>().Where(n => n.npc.id == "N1_bandit").OrderBy(n => Vector3.Distance(n.transform.position, p.transform.position)).ToArray();
		Random.seed = 3;
		Walk(bandits[0].name, 5f);
		Cmd("wait 6");
		Assert.True(p.isStealthed());
		Assert.DoesNotContain(bandits, b => b.isAggro);
		Slot(3);
		Cmd("wait 3");
		Assert.False(p.isStealthed());
		Assert.Contains(bandits, b => b.isAggro);
	}
}
