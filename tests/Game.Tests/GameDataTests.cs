/*
 * Checks the shipped binary game data and the reading rules of GameDataLoader. Each test starts
 * from a reset engine host whose resources path points at the repository's Resources folder, and
 * Dispose puts the old path back. Two tests load the shipped data through the GameData prefab: one
 * looks up the records a new game and the jobs need, the other walks every record and checks that
 * the id fields it names resolve. The third test writes a small binary file with W and Text, reads
 * it with readGameData, and checks field order, text wrapping and the links made after the whole
 * file is read.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using Xunit;

// The shipped game data (Resources/gameData.bytes, written by data/make_gamedata.py from data/gameData.txt)
// and the rules of GameDataLoader that the jobs rest on.
public class GameDataTests : System.IDisposable
{
	/// <summary>
	/// Field initializers run before the constructor body, so this captures the path before Reset
	/// and the reassignment below.
	/// </summary>
	string oldResources = EngineHost.ResourcesPath;

	public GameDataTests()
	{
		EngineHost.Reset();
		EngineHost.ResourcesPath = RepoResources();
	}

	public void Dispose()
	{
		EngineHost.ResourcesPath = oldResources;
	}

	/// <summary>
	/// CallerFilePath supplies this source file's path at compile time; from tests/Game.Tests, two
	/// levels up is the repository root, so the result is its Resources folder.
	/// </summary>
	static string RepoResources([System.Runtime.CompilerServices.CallerFilePath] string here = null)
	{
		return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(here), "..", "..", "Resources"));
	}

	// As the scenes do: the GameData prefab (misc/GameData; a root "GameData" would shadow "gameData"), then
	// ensureGameDataIsLoaded.
	static GameDataLoader LoadShipped()
	{
		GameObject go = (GameObject)Object.Instantiate(Resources.Load("misc/GameData"));
		GameDataMgr gdm = (GameDataMgr)go.GetComponent(typeof(GameDataMgr));
		gdm.ensureGameDataIsLoaded();
		Assert.NotNull(gdm.matGuiAll.mainTexture);
		return gdm.gameDataLoader;
	}

	[Fact]
	public void ShippedDataHoldsWhatANewGameAndTheJobsLookUp()
	{
		GameDataLoader gd = LoadShipped();
		Assert.True(gd.playerMoveSpeed > 0);
		// every record kind the jobs read
		Assert.NotNull(gd.getAbilityGroup("G5_debug"));
		Assert.NotNull(gd.getRecipe("R1_cooked_trout"));
		Assert.NotNull(gd.getLoot("L8_empty"));
		Assert.NotNull(gd.getLootSlot("LS1_badge"));
		Assert.True(gd.getNpc("N3_merchant").isMerchant);
		Assert.Equal(Faction.ALIGN_ENEMY, gd.getFaction(gd.getNpc("N1_bandit").factionId).alignment);
		Assert.NotEmpty(Title.ListAll);
		foreach (string f in new[] { Faction.Neutral, Faction.Enemy, Faction.Lawful, Faction.Outlaw })
			Assert.NotNull(gd.getFaction(f));
		// Each tip from Tip3 through Tip9 must exist.
		for (int i = 3; i <= 9; i++)
			Assert.NotNull(gd.getTip("Tip" + i));
		Assert.True(Tip.ListQuickTips.Count > 5);	// GameLoader picks from index 5

		// each class: its groups of 60 cells, its starting abilities in them, and passives that allow its
		// starting weapons (ActorPlayer.canUseItem)
		string[][] classes = {
			new[] { "CC0_warrior", "A8_power_attack", "I188", "I228" },
			new[] { "CC1_rogue", "A108", "I173" },
			new[] { "CC2_wizard", "A1_fire_blast", "I203" },
			new[] { "CC3_ranger", "A8_power_attack", "I1_hunting_knif", "I218", "I16_wooden_arrow" },
			new[] { "CC4_paladin", "A183", "I188", "I228" } };
		// In each row, c[0] is the class, c[1] an ability its starting list must hold, and the
		// rest are its starting items.
		foreach (string[] c in classes) {
			CharClass cc = gd.getCharClass(c[0]);
			Assert.Contains(c[1], cc.startingAbilityList.ToArray());
			ArrayList allowed = new ArrayList();
			foreach (string ab in cc.startingAbilityList) {
				bool inGroup = false;
				// An ability counts as placed if any of the class's groups gives it an index above
				// -1.
				foreach (string g in cc.abilityGroupList)
					inGroup |= gd.getAbilityGroup(g).getAbilityIndex(ab) > -1;
				Assert.True(inGroup, ab);
				Ability a = gd.getAbility(ab);
				// Only passive starting abilities with a stack group at or past
				// LAST_ABILITY_STACK_UPDATE add item types, taken from their
				// EFFECT_ALLOW_ITEM_TYPE effects.
				if (a.isPassive())
					foreach (string e in a.effectList)
						if (gd.getEffect(e).type == Effect.EFFECT_ALLOW_ITEM_TYPE && a.stackGroup >= ActorBase.LAST_ABILITY_STACK_UPDATE)
							allowed.Add(gd.getEffect(e).effectDataInt);
			}
			// An item passes if its type is at or below ITEM_TYPE_SIMPLE_WEAPON, or if a starting
			// passive allows that type.
			for (int i = 2; i < c.Length; i++) {
				int type = gd.getItem(c[i]).itemType;
				Assert.True(type <= Item.ITEM_TYPE_SIMPLE_WEAPON || allowed.Contains(type), c[0] + " " + c[i]);
			}
		}
		Assert.Equal(Item.EQUIP_SLOT_CHEST, gd.getItem("I276").slot);
		// the karma shop's stock and the monoscope
		foreach (string id in "I664 I665 I666 I667 I668 I669 I670 I673 I674 I675 I676 I677 I678 I684 I679 I680 I681 I689 I682 I683 I693 I694 I698 I687 I688 I692 I690 I691 I655".Split(' '))
			Assert.NotNull(gd.getItem(id));

		// the opening cutscene's quest is ended by an NPC, and its goal asks a topic that NPC owns
		Quest q7 = gd.getQuest("Q7_find_sufok");
		Assert.Equal("N2_sufok", q7.endQuestNpcId);
		// goalList is an ArrayList, so its first entry needs a cast to string.
		QuestGoal goal = gd.getQuestGoal((string)q7.goalList[0]);
		Assert.Equal(QuestGoal.GOAL_TYPE_ASK, goal.goalType);
		Assert.Equal("N2_sufok", gd.getTopic(goal.targetId).npcOwnerId);
	}

	[Fact]
	public void EveryNamedIdResolvesAndNothingGrantsKarmaOrPromo()
	{
		GameDataLoader gd = LoadShipped();
		// htData holds every record of every kind; each record is tested against each type with
		// as, and only the matching branches run.
		foreach (object o in gd.htData.Values) {
			Ability a = o as Ability;
			if (a != null) { Ids(gd.getEffect, a.effectList); Id(gd.getItem, a.consumeItem); }
			Effect e = o as Effect;
			if (e != null) {
				Assert.NotEqual(Effect.EFFECT_GRANT_KARMA, e.type);
				Assert.NotEqual(Effect.EFFECT_PROMO, e.type);
				Assert.NotEqual(Effect.EFFECT_QUICKSTART, e.type);
				if (e.type == Effect.EFFECT_ABILITY_CHAIN) Id(gd.getAbility, e.effectData);
			}
			Item it = o as Item;
			if (it != null) {
				Id(gd.getAbility, it.abilityId); Ids(gd.getEffect, it.effectList);
				Ids(gd.getTopic, it.topicList); Id(gd.getQuest, it.startQuestId);
				// The remainder of iconId by 20 must index matSetNames; for example, iconId 45
				// gives 5, which needs at least six names.
				Assert.InRange(it.iconId % 20, 0, GameDataLoader.matSetNames.Length - 1);
			}
			AbilityGroup ag = o as AbilityGroup;
			if (ag != null)
				foreach (string cell in ag.abilityList) Id(gd.getAbility, cell);
			CharClass cc = o as CharClass;
			if (cc != null) Ids(gd.getAbilityGroup, cc.abilityGroupList);
			Loot l = o as Loot;
			if (l != null) Ids(gd.getLootSlot, l.lootSlotList);
			LootSlot ls = o as LootSlot;
			if (ls != null) { Assert.NotEmpty(ls.itemList); Ids(gd.getItem, ls.itemList); }
			Npc n = o as Npc;
			if (n != null) {
				Id(gd.getFaction, n.factionId); Id(gd.getLoot, n.lootId); Ids(gd.getTopic, n.topicList);
				Ids(gd.getQuest, n.questStartList); Ids(gd.getQuest, n.questEndList); Ids(gd.getActionScript, n.scriptList);
			}
			Quest q = o as Quest;
			if (q != null) {
				Id(gd.getNpc, q.endQuestNpcId); Id(gd.getQuest, q.prereqId); Id(gd.getItem, q.itemOnAccept);
				Ids(gd.getItem, q.itemList); Ids(gd.getQuestGoal, q.goalList);
			}
			QuestGoal g = o as QuestGoal;
			if (g != null) {
				if (g.goalType == QuestGoal.GOAL_TYPE_GATHER) Id(gd.getItem, g.targetId);
				if (g.goalType == QuestGoal.GOAL_TYPE_KILL) Id(gd.getNpc, g.targetId);
				if (g.goalType == QuestGoal.GOAL_TYPE_ASK) Id(gd.getNpc, gd.getTopic(g.targetId).npcOwnerId);
			}
			Topic t = o as Topic;
			if (t != null) {
				Assert.NotEqual("Promo", t.gameFlagReq);
				Id(gd.getRecipe, t.recipeId); Id(gd.getAbility, t.abilityId); Id(gd.getQuest, t.startQuestId);
				Ids(gd.getTopic, t.topicList);
			}
			Recipe r = o as Recipe;
			// A recipe's craftStation must be 1, 2 or 3.
			if (r != null) { Id(gd.getItem, r.itemId); Ids(gd.getItem, r.itemsRequired); Assert.InRange(r.craftStation, 1, 3); }
		}
	}

	/// <summary>
	/// A null or empty id means no link and is skipped; otherwise the lookup must return a record,
	/// and a failure names the record type and the id.
	/// </summary>
	static void Id<T>(System.Func<string, T> get, string id) where T : class
	{
		if (!string.IsNullOrEmpty(id)) Assert.True(get(id) != null, typeof(T).Name + " " + id);
	}

	static void Ids<T>(System.Func<string, T> get, ArrayList ids) where T : class
	{
		// Each element of the ArrayList is cast to string by the foreach.
		foreach (string id in ids) Id(get, id);
	}

	// ---- the reader on a file made here, with the sections the shipped data leaves out: strings as char count
	// + chars, bools as Int32, string lists, text data

	static void W(BinaryWriter w, params object[] fields)
	{
		// Fields are written in argument order with no separators, so the reader only stays in
		// step if every count and type matches what it expects.
		foreach (object f in fields) {
			if (f is string) { w.Write(((string)f).Length); w.Write(((string)f).ToCharArray()); }
			else if (f is int) w.Write((int)f);
			else if (f is float) w.Write((float)f);
			else if (f is bool) w.Write((bool)f ? 7 : 0);	// any non-zero Int32 is true
			else if (f is string[]) { w.Write(((string[])f).Length); foreach (string s in (string[])f) W(w, s); }
			else { object[] td = (object[])f; W(w, td[0], td[1]); }	// text data: stored line count, text
		}
	}

	/// <summary>
	/// Pairs a stored line count with the text; W writes the count as an Int32, then the string.
	/// </summary>
	static object[] Text(int storedLines, string s) { return new object[] { storedLines, s }; }

	[Fact]
	public void ReaderKeepsSectionsInStepAndLinksNpcsAfterTheWholeFile()
	{
		string[] none = new string[0];
		MemoryStream ms = new MemoryStream();
		BinaryWriter w = new BinaryWriter(ms);
		// The header is two strings, four floats and two ints; the fourth float is what the
		// asserts below read back as playerMoveSpeed. Each later section is a class name, then 1,
		// then one record's fields.
		W(w, "db", "crc", 1f, -9.8f, 1f, 5.5f, 8, 8);
		// the NPC comes before the quest and topic it names
		W(w, "com.gg.object.Npc", 1, "N9", "Keeper", 2, 3, "F9", 4f, 1, 2, 3, 4, 5, 6,
			Text(1, "Hello there."), Text(5, ""), Text(1, "Go away."), true, true, "", false, "villagerMale1",
			1, 2, 3, 4, 5, false, 0, "", true, new[] { "T9" }, new[] { "Q9" }, new[] { "Q9" }, new[] { "S9" });
		W(w, "com.gg.object.ActionScript", 1, "S9", "Wave", 1, 2, 3, "hello", 4, 5, 6, 7, "bye");
		W(w, "com.gg.object.Chest", 1, "C9", "Box", true, "L9", 2, "K9", "", 3);
		W(w, "com.gg.object.TimerGroup", 1, "TG9", "Timer", 30);
		W(w, "com.gg.object.Quest", 1, "Q9", "Errand", 10, "", 1, "", Text(1, "Go."), Text(1, "Well?"), Text(1, "Done."),
			20, 5, 0, 0, "", Text(1, "An errand."), none, new[] { "G9" });
		W(w, "com.gg.object.Topic", 1, "T9", "Weather", Text(1, "Rain again."), Text(1, "Weather?"), "", "", 0, 0, 50,
			-100, 100, -1, "", "", "", "", "gf_flag", "", "", 0, "", 0, none);
		W(w, "com.gg.object.Title", 1, "TI9", "Hero", "F9", 10);
		string word = new string('w', 12);
		// Four words of twelve characters, joined by single spaces.
		W(w, "com.gg.object.Tip", 1, "Tip99", "Long", Text(1, word + " " + word + " " + word + " " + word), false);
		GameDataLoader gd = new GameDataLoader();
		gd.readGameData(new MemoryStream(ms.ToArray()));

		Assert.Equal(5.5f, gd.playerMoveSpeed);
		Npc n = gd.getNpc("N9");
		// topicList is an ArrayList, so it is compared as an object array.
		Assert.Equal(new object[] { "T9" }, n.topicList.ToArray());
		Assert.Equal("S9", n.scriptList[0]);
		Assert.True(n.isMerchant && n.isHumanoid && !n.isBoss);
		Assert.Equal(5, n.iceResist);
		Assert.Equal(5, n.greetingWarm.numLines);	// an empty text keeps its stored line count
		Assert.Equal("Hello there. \n", n.greeting.txt);	// other texts are re-wrapped: a space after each word, \n after each line
		Assert.Equal("bye", gd.getActionScript("S9").eventData2);
		Assert.Equal(3, gd.getChest("C9").trapDisarmLevel);
		Assert.Equal(30, gd.getTimerGroup("TG9").duration);
		Assert.Equal("G9", gd.getQuest("Q9").goalList[0]);
		Assert.Equal("gf_flag", gd.getTopic("T9").gameFlag);
		Assert.Equal(10, ((Title)gd.htData["TI9"]).value);
		// links are made after the whole file is read
		Assert.Equal("N9", gd.getQuest("Q9").endQuestNpcId);
		Assert.Equal("N9", gd.getTopic("T9").npcOwnerId);
		// tips wrap at 48 characters, not 60: four words of 12 (13 with their spaces) make two lines
		Tip tip = gd.getTip("Tip99");
		// Three words take 39 characters; the fourth would reach 52, past 48 but under 60, where
		// the text would fit on one line.
		Assert.Equal(2, tip.tipText.numLines);
		Assert.False(tip.tutorialOnly);
	}
}
