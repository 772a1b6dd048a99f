using static Play;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// Talking, quests and crafting, played from a new game in HouseStart (Tamsin, Sufok and a work table stand by the player).
public class TalkTests
{
	static string Screen() { return Program.Screenshot(); }

	// The game again from its autosave (quit saved it).
	static void Accept(string quest)
	{
		Play.Tap(quest);
		Next();
		Play.Tap("Accept");
	}

	// The greeting, a topic that teaches a recipe, a topic that sells healing (asks first, charges 5 gold each time, refused
	// without the gold), Bye; the save keeps the recipe and the gold, and the profile's Craft tab lists the recipe.
	[Fact]
	public void MerchantTeachesARecipeAndSellsHealing()
	{
		ActorPlayer player = Play.NewGame("talk");
		Talk("Tamsin");
		string shot = Screen();
		Assert.Contains("Welcome! Have a look at my wares.", shot);
		Assert.Contains("\"Cooking\"", shot);
		Assert.Contains("\"Trade\"", shot);
		Play.Tap("Cooking");
		Assert.Contains("Cook a trout over a fire", Screen());
		Next();
		Assert.Contains("You learned a crafting recipe:\\nCooked Trout", Screen());
		Assert.True(player.craftingMgr.hasRecipe("R1_cooked_trout"));

		player.currentHealth = 5;
		for (int gold = 15; gold >= -5; gold -= 5) {
			Play.Tap("Healing");
			Assert.Contains("Heal\\nCost: 5 gold", Screen());
			Play.Tap("Accept");
			if (gold < 0) Assert.Contains("Not enough gold.", Screen());
			Assert.Equal(System.Math.Max(gold, 0), player.inventory.gold);
			Program.Command("wait 4");
		}
		Assert.True(player.currentHealth > 5);
		Play.Tap("Bye");
		Assert.Contains("\"Tamsin\"", Screen());
		Assert.False(StateMgr.instance.cutSceneActive);

		Continue("talk");
		player = StateMgr.instance.player;
		Assert.True(player.craftingMgr.hasRecipe("R1_cooked_trout"));
		Assert.Equal(0, player.inventory.gold);
		TapIcon(153);
		TapIcon(157);	// the Craft tab
		Play.Tap("Cooked Trout");
		string detail = Screen();
		Assert.Contains("Location Required: Cooking Fire", detail);
		Assert.Contains("\"Trout\"", detail);
	}

	// Q7 (from the opening cutscene) progressed by a topic and completed at Sufok; Q2 refused with a full backpack, then
	// accepted with its letter, Q1 abandoned from the quest log (asks first), Q2 expiring after 15 waited hours, taken
	// again and completed at Tamsin; the save holds the completed quests and the gold.
	[Fact]
	public void QuestsFromSufok()
	{
		ActorPlayer player = Play.NewGame("quests");
		GameDataLoader gd = GameDataMgr.instance.gameDataLoader;
		Assert.True(player.questMgr.isActive("Q7_find_sufok"));
		Talk("Sufok");
		Play.Tap("Sir Roderick");
		Assert.Equal(QuestMgr.QUEST_STATUS_GOALS_COMPLETED, player.questMgr.getQuestStatus("Q7_find_sufok"));
		Play.Tap("*Find Sufok");
		Next();
		Play.Tap("Complete");
		Assert.Contains("Quest Completed.", Screen());
		Assert.Equal(50, player.xp);
		System.Collections.Generic.List<int> filled = new System.Collections.Generic.List<int>();
		for (int slot; (slot = player.inventory.addItemInstance(new ItemInstance(gd.getItem("I817_steel_sword")))) >= 0; ) filled.Add(slot);
		Accept("*A Letter for Tamsin");
		Assert.Contains("Accept Quest Failed: Inventory is full.", Screen());
		Assert.False(player.questMgr.isActive("Q2_letter"));
		player.inventory.removeItemAtSlot(filled[0]);
		filled.RemoveAt(0);
		Accept("*A Letter for Tamsin");
		Assert.Contains("New Quest Accepted", Screen());
		Assert.Equal(1, player.inventory.getTotalItemQuantity("I815_letter"));
		Accept("*Bandit Trouble");
		Play.Tap("Bye");
		foreach (int slot in filled) player.inventory.removeItemAtSlot(slot);

		TapIcon(153);
		TapIcon(155);	// the Quest tab: the log
		Play.Tap("Bandit Trouble");
		Play.Tap("Abandon Quest");
		Assert.Contains("Abandon this Quest?", Screen());
		Play.Tap("Cancel");
		Assert.True(player.questMgr.isActive("Q1_bandits"));
		Play.Tap("Abandon Quest");
		Play.Tap("OK");
		Assert.Contains("Quest abandoned.", Screen());
		Assert.False(player.questMgr.isActive("Q1_bandits"));
		TapIcon(156);	// the Map tab
		for (int i = 0; i < 15; i++) Play.Tap("Wait 1 Hour");
		TapIcon(151);
		Program.Command("wait 3");
		Assert.Contains("Quest Abandoned: A Letter for Tamsin", Screen());
		Assert.False(player.questMgr.isActive("Q2_letter"));

		Talk("Sufok");
		Accept("*A Letter for Tamsin");
		Play.Tap("Bye");
		Assert.Equal(2, player.inventory.getTotalItemQuantity("I815_letter"));
		Talk("Tamsin");
		Play.Tap("*A Letter for Tamsin");
		Next();
		Play.Tap("Complete");
		Assert.Contains("Quest Completed.", Screen());
		Assert.Equal(30, player.inventory.gold);
		Assert.Equal(75, player.xp);
		Assert.Equal(1, player.inventory.getTotalItemQuantity("I815_letter"));
		Play.Tap("Bye");

		Continue("quests");
		player = StateMgr.instance.player;
		Assert.Equal(new[] { "Q7_find_sufok", "Q2_letter" }, player.questMgr.completedQuestList.ToArray());
		Assert.Equal(0, player.questMgr.getNumActiveQuests());
		Assert.Equal(30, player.inventory.gold);
	}

	// The journal's topics teach two recipes and its quest is taken from it; the work table lists only its own recipe,
	// each craft takes two wood and gives a fishing pole, the third finds too little wood; the save holds poles and quest.
	[Fact]
	public void CraftAtTheWorkTable()
	{
		ActorPlayer player = Play.NewGame("craft");
		GameDataLoader gd = GameDataMgr.instance.gameDataLoader;
		player.inventory.addItemInstance(new ItemInstance(gd.getItem("I816_journal")));
		for (int i = 0; i < 5; i++) player.inventory.addItemInstance(new ItemInstance(gd.getItem("I802_wood")));
		TapIcon(153);
		TapIcon(30);	// the journal
		Play.Tap("Read");
		Play.Tap("Making Fishing Poles");
		Play.Tap("Forging Keys");
		Assert.Contains("You learned a new crafting recipe.", Screen());
		Assert.True(player.craftingMgr.hasRecipe("R2_iron_key") && player.craftingMgr.hasRecipe("R3_fishing_pole"));
		Play.Tap("*The Old Camp");
		Play.Tap("Accept Quest");
		Play.Tap("OK");
		Assert.True(player.questMgr.isActive("Q3_old_camp"));
		Play.Tap("Done");
		TapIcon(151);
		TapObject("Work Table");
		for (int wood = 3; wood >= 1; wood -= 2) {
			TapIcon(183);
			string shot = Screen();
			Assert.Contains("\"Fishing Pole\"", shot);
			Assert.DoesNotContain("\"Iron Key\"", shot);
			Play.Tap("Fishing Pole");
			Program.Command("wait 3");
			Assert.Contains("You crafted a Fishing Pole", Screen());
			Assert.Equal(wood, player.inventory.getTotalItemQuantity("I802_wood"));
		}
		TapIcon(183);
		Play.Tap("Fishing Pole");
		Program.Command("wait 3");
		Assert.Contains("You are missing some ingredients.", Screen());
		Assert.Equal(1, player.inventory.getTotalItemQuantity("I802_wood"));

		Continue("craft");
		player = StateMgr.instance.player;
		Assert.Equal(2, player.inventory.getTotalItemQuantity("I803_fishing_pole"));
		Assert.True(player.craftingMgr.hasRecipe("R3_fishing_pole"));
		Assert.True(player.questMgr.isActive("Q3_old_camp"));
	}
}
