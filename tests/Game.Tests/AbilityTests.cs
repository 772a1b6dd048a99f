using static Play;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

// Abilities and effects, training, the action bar and consumables, played from the start through the HUD,
// the profile's tabs and Tamsin's trade. Screen positions: the action bar's five slots are centred at x 135,
// 177, 219, 261, 303 (y 20), the page toggle at 345; the link dialog's slots 0..4 at y 205 (x 125 + 55 i),
// 5..9 at y 150; the profile tabs at y 295 (Return 25, Equip 73, Stats 121, Skill 169).
public class AbilityTests
{
	static void TapWorld(string name) { TapWorld(GameObject.Find(name)); }

	static void TapWorld(GameObject go)
	{
		Vector3 s = Camera.main.WorldToScreenPoint(go.transform.position + Vector3.up);
		Program.Command(string.Format(CultureInfo.InvariantCulture, "tap {0:0} {1:0}", s.x, s.y));
	}

	static bool Shows(string text) { return Program.Screenshot().Contains(text); }

	static void Ok() { while (Shows("\"OK\"")) Play.Tap("OK"); }

	static void Slot(int i) { Program.Command("tap " + (135 + 42 * i) + " 20"); }

	static void LinkTo(int slot) { Program.Command("tap " + (125 + 55 * (slot % 5)) + " " + (slot < 5 ? 205 : 150)); }

	// A tap on a slot, then the frames of that many seconds: the energy spent in them (regeneration aside).
	static int Spent(ActorPlayer p, int slot, float seconds) { return Spent(p, 135 + 42 * slot, 20, seconds); }

	static int Spent(ActorPlayer p, float x, float y, float seconds)
	{
		EngineHost.Tap(x, y);
		int spent = 0, last = p.currentMana;
		for (int f = 0; f < seconds * 30; f++) {
			EngineHost.Step();
			if (p.currentMana < last) spent += last - p.currentMana;
			last = p.currentMana;
		}
		return spent;
	}

	// Tamsin's trade: the stock items with these icons bought whole.
	static void Buy(params int[] icons)
	{
		TapWorld("Tamsin");
		Program.Command("tap 415 30");
		Program.Command("tap 240 160");
		Program.Command("tap 240 160");
		Play.Tap("Trade");
		foreach (int icon in icons) { TapIcon(icon); Play.Tap("Buy Stack"); }
		Program.Command("tap 25 295");
	}

	// The profile's Equip tab: the bag item with this icon linked to a slot (its popup's Link), back to the game.
	static void LinkItem(int icon, int slot)
	{
		Program.Command("tap 25 295");
		TapIcon(icon);
		Play.Tap("Link");
		LinkTo(slot);
		Program.Command("tap 25 295");
	}

	// A new game; the two tomes Tamsin sells, linked to slot 2 and read from the bar: level 3.
	static ActorPlayer Level3(string name)
	{
		ActorPlayer p = Play.NewGame(name);
		Ok();
		Buy(46);
		Assert.Equal(0, p.inventory.gold);
		LinkItem(46, 2);
		Slot(2);
		Program.Command("wait 2");
		Assert.Equal(2, p.level);
		Assert.Equal(1, p.inventory.getTotalItemQuantity("I806_tome"));
		Slot(2);
		Program.Command("wait 2");
		Assert.Equal(3, p.level);
		Assert.False(p.inventory.hasItem("I806_tome"));
		Assert.Equal(PlayerAction.PLAYER_ACTION_NONE, p.actionLinks[2].actionType);	// the used-up item leaves the bar
		return p;
	}

	// Skill tab: the ability at (x, y) trained (when offered) and linked to a slot; back to the grid.
	static void Train(int x, int y, int slot)
	{
		Program.Command("tap " + x + " " + y);
		Play.Tap("Train");
		Play.Tap("OK");
		Play.Tap("Link");
		LinkTo(slot);
		Play.Tap("Done");
	}

	[Fact]
	public void ConsumablesApplyTheirAbilityAndSpendCharges()
	{
		ActorPlayer p = Play.NewGame("abilities-items");
		Ok();
		// the Supplies chest: a horse whistle and two scrolls of recall, among others
		TapWorld("Supplies");
		Program.Command("tap 415 30");
		Program.Command("wait 1.5");
		Play.Tap("Take All");
		// the whistle: no mounts in this zone (the mistake); a charge is spent all the same
		LinkItem(44, 2);
		Slot(2);
		Program.Command("wait 2");
		Assert.True(Shows("You can't summon that mount here."));
		Assert.Equal(98, p.inventory.getItemInstance(p.inventory.findItem(StateMgr.instance.gameData.getItem("I804_horse_whistle"))).currentCharges);
		// recall: back to the start of HouseStart, one scroll used
		for (int i = 0; i < 3; i++) { EngineHost.Drag(55, 55, 55, 80, 10); Program.Run(0.5f); }
		LinkItem(45, 3);
		Slot(3);
		Program.Command("wait 2");
		Assert.True(Vector3.Distance(p.transform.position, new Vector3(4f, -4f, -2f)) < 0.5f, p.transform.position.ToString());
		Assert.Equal(1, p.inventory.getTotalItemQuantity("I805_recall_scroll"));
		// two coin pouches for the 20 gold, and the gold they hold
		Buy(47);
		Assert.Equal(0, p.inventory.gold);
		LinkItem(47, 4);
		Slot(4);
		Program.Command("wait 2");
		Slot(4);
		Program.Command("wait 2");
		Assert.InRange(p.inventory.gold, 20, 42);
		Assert.False(p.inventory.hasItem("I807_coin_pouch"));
		// an hourglass (time runs twice as fast while it lasts) and a memory crystal (its cutscene)
		Buy(48, 50);
		LinkItem(48, 0);
		LinkItem(50, 1);
		Slot(0);
		Program.Command("wait 2");
		Assert.Equal(1f, GameEventMgr.TICK_DURATION);
		Assert.True(p.isAbilityActive("A716_haste_time"));
		Slot(1);
		Program.Command("wait 2");
		Assert.True(StateMgr.instance.cutSceneActive && GameObject.Find("IowenSpirit") != null);
		Assert.True(Shows("Renlyn Lordel was my father."));	// its first line is passed over: the scene is started twice
		Assert.False(p.inventory.hasItem("I810_memory_crystal"));
	}

	[Fact]
	public void TrainingByTheRulesThenToggleAndPickPocket()
	{
		ActorPlayer p = Level3("abilities-train");
		Assert.Equal(2, p.abilityMgr.pointsToSpend);
		// Stats: Strength and Agility get the two attribute points; then none are left
		float str = p.attBase[ActorBase.ATT_STRENGTH], agi = p.attBase[ActorBase.ATT_AGILITY];
		Program.Command("tap 25 295");
		Program.Command("tap 121 295");
		Assert.True(Shows("Level 3") && Shows("Points To Spend: 2"));
		foreach (int y in new int[] { 240, 196 }) { Program.Command("tap 380 " + y); Program.Command("tap 265 " + (y + 10)); }
		Play.Tap("Points To Spend: 0");
		Assert.True(Shows("You don't have any\\n attribute points to spend."));
		Assert.Equal(str + 1, p.attBase[ActorBase.ATT_STRENGTH]);
		Assert.Equal(agi + 1, p.attBase[ActorBase.ATT_AGILITY]);
		// Skill: Pick Pocket waits for Stealth (its dependency), then both train; Shockwave finds no point left
		Program.Command("tap 169 295");
		Assert.True(Shows("Ranger Skills") && Shows("Points to Spend: 2"));
		Program.Command("tap 385 121");
		Assert.True(Shows("Pick Pocket") && !Shows("\"Train\""));
		Play.Tap("Done");
		Train(385, 201, 3);
		Assert.Equal(1, p.abilityMgr.pointsToSpend);
		Train(385, 121, 7);
		Assert.Equal(0, p.abilityMgr.pointsToSpend);
		Program.Command("tap 305 201");
		Assert.True(Shows("Untrained (0 / 3)") && Shows("Points to Spend: 0") && !Shows("\"Train\""));
		Play.Tap("Done");
		Program.Command("tap 25 295");

		// Stealth toggles on (after its delay) and off again
		Slot(3);
		Program.Command("wait 0.5");
		Assert.True(p.isStealthed() && p.actionLinks[3].isActive());
		Slot(3);
		Assert.False(p.isStealthed() || p.isAbilityActive("A704_stealth"));

		// Pick Pocket sits on the bar's second page: out of range first, then Tamsin's and Sufok's pockets
		Program.Command("tap 345 20");
		Assert.Equal(5, StateMgr.instance.getGuiOverlayGame().currentActionLinkOffset);
		TapWorld("Tamsin");
		Slot(2);
		Assert.True(Shows("Target is out of range."));
		for (int i = 0; i < 3; i++) { EngineHost.Drag(55, 55, 40, 70, 10); Program.Run(0.5f); }
		Random.seed = 2;	// the roll against 54% (Tamsin is level 5) succeeds
		Slot(2);
		Assert.True(Shows("You got a Health Potion"));
		TapWorld("Sufok");
		Random.seed = 1;	// the roll against 39% (Sufok is level 10) succeeds
		Slot(2);
		Assert.True(Shows("No gold found."), Program.Screenshot());
		Assert.Equal(1, p.inventory.getTotalItemQuantity("I800_health_potion"));

		// hiding the bar slides it down; a tap on its arrow brings it back
		GuiElement2D bar = StateMgr.instance.getGuiOverlayGame().elemActionLink[0];
		Program.Command("tap 240 60");
		Assert.True(bar.m_ScreenPos.y < -30f);
		Program.Command("tap 240 20");
		Assert.True(bar.m_ScreenPos.y > -5f);

		// the autosave holds the level, points, skills and links
		p = Play.Continue("abilities-train");
		Assert.Equal(3, p.level);
		Assert.Equal(str + 1, p.attBase[ActorBase.ATT_STRENGTH]);
		Assert.Equal(0, p.attPointsToSpend + p.abilityMgr.pointsToSpend);
		Assert.Equal(1, p.abilityMgr.getAbilitySkillLevel("A706_pick_pocket"));
		Assert.Equal("A704_stealth", p.actionLinks[3].actionId);
		Assert.Equal("A706_pick_pocket", p.actionLinks[7].actionId);
	}

	[Fact]
	public void AbilitiesPayWaitApplyToTheirTargetsAndCoolDown()
	{
		ActorPlayer p = Level3("abilities-use");
		Program.Command("tap 25 295");
		Program.Command("tap 169 295");
		Train(305, 201, 3);
		Train(225, 201, 4);
		Program.Command("tap 25 295");
		// the knife's link equips it; Poison Weapon then poisons it (inventory item target)
		Slot(1);
		Program.Command("wait 2");
		ItemInstance knife = p.inventory.getItemInstance(Item.EQUIP_SLOT_PRIMARY);
		Assert.Equal("I1_hunting_knif", knife.item.id);
		Slot(4);
		Assert.True(Shows("Choose an equipped weapon:"));
		Assert.Equal(4, Spent(p, 100, 273, 1.5f));	// the knife's row, then the ability's 1 s delay
		Assert.True(Shows("Your weapon drips with poison."), Program.Screenshot());

		// walk toward the two bandits; when both are close, Shockwave hits them both (area target)
		for (int i = 0; i < 7; i++) { EngineHost.Drag(55, 55, 80, 55, 15); Program.Run(0.5f); }
		ActorNPC[] bandits = StateMgr.instance.npcListAll.Cast<ActorNPC>().Where(n => n.npc.id == "N1_bandit" && Vector3.Distance(n.transform.position, p.transform.position) < 20f).ToArray();
		Assert.Equal(2, bandits.Length);
		while (bandits.Any(b => Vector3.Distance(b.transform.position, p.transform.position) > 3f)) Program.Run(0.1f);
		int[] hp = bandits.Select(b => b.currentHealth).ToArray();
		Assert.Equal(6, Spent(p, 3, 0.8f));
		Assert.True(bandits[0].currentHealth < hp[0] && bandits[1].currentHealth < hp[1]);
		// its cooldown is counted in game ticks: the slot is disabled until the tick comes
		Assert.False(p.actionLinks[3].isEnabled());
		Assert.Equal(StateMgr.instance.gameTick + 2, (int)p.htTimeNextUse["A701_shockwave"]);

		// the mistake: Power Attack until the energy runs out
		TapWorld(bandits[0].gameObject);
		for (int i = 0; i < 30 && !Shows("Not enough energy"); i++) Slot(0);
		Assert.True(Shows("Not enough energy"), Program.Screenshot());
	}
}
