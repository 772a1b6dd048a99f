using System;
using System.Net;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

// Items through the example's HouseStart, as a player taps them: trade with Tamsin, the locked and trapped chest,
// the inventory's item popup, the karma shop.
public class ItemTests
{
	static ActorPlayer P { get { return StateMgr.instance.player; } }

	static bool Shows(string text) { return Program.Screenshot().Contains("\"" + text + "\""); }

	// Tutorial tips may cover the screen; a player taps their OK.
	static void Ok() { if (Shows("OK")) Play.Tap("OK"); }

	static void Cmd(string c) { Program.Command(c); }

	// A finger moved slowly enough for the inventory to take it as a drag (30 frames).
	static void Drag(int x1, int y1, int x2, int y2) { Cmd("drag " + x1 + " " + y1 + " " + x2 + " " + y2 + " 30"); }

	static int Count(string itemId) { return P.inventory.getTotalItemQuantity(itemId); }

	// Taps a world object where the screen lists it, then the context button.
	static void Use(string targetName)
	{
		Play.TapObject(targetName);
		Assert.Equal(targetName, P.targetInfo.targetName);
		Cmd("tap 415 30");
	}

	[Fact]
	public void TradeThenLockedTrappedChestThenInventory()
	{
		Play.NewGame("items");
		string run = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "gametests-items");
		Ok();
		Cmd("drag 200 160 300 160");
		Cmd("drag 200 160 400 160");
		Use("Chest");
		Assert.True(Shows("The chest is locked."));	// no key yet

		// Tamsin: talk, Trade; her stock is rolled from L2_merchant
		Cmd("drag 400 160 200 160");
		Cmd("drag 300 160 200 160");
		Use("Tamsin");
		Cmd("wait 1");
		Cmd("tap 240 160");
		Ok();
		Play.Tap("Trade");
		Assert.Contains("number \"20\" at 400,12", Program.Screenshot());	// the gold
		Cmd("tap 77 139");	// Iron Key, 30 gold each, two of them
		Assert.True(Shows("Cost: 30 gold each"));
		Play.Tap("Buy Stack");
		Assert.True(Shows("You don't have enough gold."));
		Assert.Equal(20, P.inventory.gold);
		Assert.Equal(0, Count("I811_iron_key"));
		// Sell tab: the knife, then the stack of 100 arrows
		Cmd("tap 121 295");
		Cmd("tap 299 241");
		Play.Tap("Sell");
		Assert.True(Shows("Are you sure you want to sell this item?\\nSell Value: 6 gold"));
		Play.Tap("OK");
		Assert.True(Shows("You sold a Hunting Knife"));
		Cmd("tap 401 241");
		Play.Tap("Sell All");
		Play.Tap("OK");
		Assert.Equal(60, Count("I16_wooden_arrow"));
		Assert.Equal(36, P.inventory.gold);
		Assert.Contains("number \"36\" at 334,20", Program.Screenshot());
		Cmd("tap 73 295");
		Cmd("tap 77 139");
		Play.Tap("Buy");
		Assert.True(Shows("You bought a Iron Key"));
		Assert.Equal(6, P.inventory.gold);
		Assert.Equal(1, Count("I811_iron_key"));
		Cmd("tap 25 295");	// the Return tab

		// the chest: the key opens it, the first opening fires its trap, the next one shows its loot
		Cmd("drag 200 160 300 160");
		Cmd("drag 200 160 400 160");
		Use("Chest");
		Assert.True(Shows("Unlocked with Iron Key"));
		Assert.Equal(0, Count("I811_iron_key"));
		int hp = P.currentHealth;
		Cmd("tap 415 30");
		Cmd("wait 1.5");
		Assert.True(Shows("You set off a trap!"));
		Assert.True(P.currentHealth < hp);
		Cmd("tap 415 30");
		Cmd("wait 1.5");
		Assert.True(Shows("Take All"));
		Cmd("tap 29 239");	// the journal
		Play.Tap("Take");
		Assert.Equal(1, Count("I816_journal"));
		int gold = P.inventory.gold;
		Play.Tap("Take Gold");
		Assert.InRange(P.inventory.gold - gold, 10, 20);	// L3_chest: 10 to 20
		Play.Tap("Take Gold");
		Assert.True(Shows("There is no gold remaining."));
		Cmd("tap 73 295");	// Equip tab: put one arrow in
		Cmd("tap 299 190");
		Play.Tap("Put");
		Play.Tap("Cancel");	// nothing goes in
		Assert.Equal(60, Count("I16_wooden_arrow"));
		Cmd("tap 299 190");
		Play.Tap("Put");
		Play.Tap("OK");
		Assert.True(Shows("You put an item in this container."));
		Assert.Equal(59, Count("I16_wooden_arrow"));
		Cmd("tap 121 295");
		Play.Tap("Take All");
		Assert.Equal(60, Count("I16_wooden_arrow"));
		Assert.Equal(1, Count("I812_rune_strength"));
		Assert.Equal(1, Count("I203"));

		// inventory: backpack rows from (274,216), 51 apart: journal, bow, rune / arrows, staff
		Cmd("tap 25 295");
		Cmd("tap 350 190");	// Oak Staff: rangers may not use staves
		Play.Tap("Equip");
		Assert.True(Shows("You can't use that"));
		Assert.True(P.inventory.slot[Item.EQUIP_SLOT_PRIMARY].isEmpty);
		Cmd("tap 350 241");	// Short Bow
		Play.Tap("Equip");
		Assert.Equal("I218", P.inventory.slot[Item.EQUIP_SLOT_PRIMARY].itemInstance.item.id);
		float str = P.getCurrentAtt(ActorBase.ATT_STRENGTH);
		Cmd("tap 401 241");	// the rune, applied to the bow
		Play.Tap("Apply");
		Play.Tap("Short Bow");
		Play.Tap("OK");
		Assert.Equal("I812_rune_strength", P.inventory.slot[Item.EQUIP_SLOT_PRIMARY].itemInstance.runeItemId);
		Assert.Equal(0, Count("I812_rune_strength"));
		Assert.Equal(str + 2, P.getCurrentAtt(ActorBase.ATT_STRENGTH));
		Cmd("tap 35 135");	// the runed bow off takes its bonus away, on again gives it once
		Play.Tap("Bag");
		Assert.Equal(str, P.getCurrentAtt(ActorBase.ATT_STRENGTH));
		Cmd("tap 350 241");
		Play.Tap("Equip");
		Assert.Equal(str + 2, P.getCurrentAtt(ActorBase.ATT_STRENGTH));
		Cmd("tap 55 187");	// the shirt: unequip into the bag
		Play.Tap("Bag");
		Assert.True(P.inventory.slot[Item.EQUIP_SLOT_CHEST].isEmpty);
		Assert.Equal(1, Count("I276"));
		Cmd("tap 35 135");	// the bow: link it to the action bar
		Play.Tap("Link");
		Cmd("tap 180 205");	// the second action-bar slot
		Assert.Equal(PlayerAction.PLAYER_ACTION_ITEM_EQUIP, P.actionLinks[1].actionType);
		Assert.Equal("I218", P.actionLinks[1].actionId);
		// bag 2, then drag the staff onto it, then drag it to the drop target (asks first)
		Cmd("tap 350 190");
		Drag(350, 190, 452, 190);
		Assert.Equal(1, Count("I203"));
		Assert.False(P.inventory.slot[P.inventory.getBagStartIndex(1)].isEmpty);
		Cmd("tap 452 190");
		Cmd("tap 299 241");
		Drag(299, 241, 452, 88);
		Assert.True(Shows("Are you sure you want to drop this item?"));
		Play.Tap("OK");
		Assert.Equal(0, Count("I203"));
		Cmd("tap 452 241");
		Cmd("tap 299 241");	// the journal: its topics, quest and recipes
		Play.Tap("Read");
		Assert.True(Shows("Forging Keys") && Shows("*The Old Camp"));

		// the save keeps it all: continue from the autosave of quit
		gold = P.inventory.gold;
		Cmd("quit");
		Play.Restart(run);
		Play.Tap("Continue");
		EngineHost.StepSeconds(2f);
		Assert.Equal("I812_rune_strength", P.inventory.slot[Item.EQUIP_SLOT_PRIMARY].itemInstance.runeItemId);
		Assert.Equal(1, Count("I816_journal"));
		Assert.Equal(0, Count("I203"));
		Assert.Equal(gold, P.inventory.gold);
		LootableChest chest = (LootableChest)GameObject.Find("Chest").GetComponent(typeof(LootableChest));
		Assert.Equal(0, chest.currentLockLevel);
		Assert.Equal(0, chest.currentDisarmLevel);
		Assert.Equal(0, chest.inventory.getTotalItemSlotCount());	// not rolled again
	}

	[Fact]
	public void KarmaShopAndBuyingKarma()
	{
		// the metrics server: a listener on this machine that takes what StateMgr.CoLogEvent sends
		System.Net.Sockets.TcpListener metrics = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
		metrics.Start();
		int port = ((IPEndPoint)metrics.LocalEndpoint).Port;
		string logged = null;
		Task.Run(() => {
			using (System.Net.Sockets.TcpClient c = metrics.AcceptTcpClient()) {
				System.IO.Stream st = c.GetStream();
				System.Threading.Thread.Sleep(300);	// a slow server: the event may be under way at quit
				logged = new System.IO.StreamReader(st).ReadLine();
				byte[] ok = System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 2\r\nConnection: close\r\n\r\nOK");
				st.Write(ok, 0, ok.Length);
			}
		});
		string hosts = Environment.GetEnvironmentVariable("UNITY_WWW_HOSTS");
		Environment.SetEnvironmentVariable("UNITY_WWW_HOSTS", "gamemetrics.example=127.0.0.1:" + port);
		try {
			Play.NewGame("karma");
			string run = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "gametests-karma");
			Ok();
			Cmd("tap 25 295");
			Cmd("tap 457 295");	// KarmaShop tab
			Cmd("tap 27 239");
			Assert.True(Shows("Greater Tome of Experience") && Shows("Cost: 300 Karma Points"));
			Play.Tap("Buy");
			Assert.True(Shows("You don't have enough Karma."));
			Assert.Equal(0, Count("I664"));

			PlayerPrefs.SetInt("KP", 1000);
			Cmd("tap 73 295");
			Cmd("tap 457 295");
			Cmd("tap 27 239");
			Play.Tap("Buy");
			Assert.True(Shows("Purchase 1 Greater Tome of Experience?\\nTotal Karma Cost: 300"));
			Play.Tap("OK");
			Assert.True(Shows("(Auto Saved)"));
			Assert.Equal(700, PlayerPrefs.GetInt("KP", 0));
			Assert.Equal(1, Count("I664"));
			Cmd("quit");	// the event under way reaches the server first
			Assert.Contains("action=log", logged);
			Assert.Matches("event=I664(,|%2[cC])1", logged);

			// buying karma: the billing stand-in answers nothing, so nothing is granted
			Play.Tap("Buy Karma");
			Assert.True(Shows("Purchasing is disabled."));
			Assert.Equal(700, PlayerPrefs.GetInt("KP", 0));

			// the autosave of the purchase holds the item (no quit): continue from it
			Play.Restart(run);
			GuiOverlayBuyKarma.canPurchaseProducts = true;
			Play.Tap("Continue");
			EngineHost.StepSeconds(2f);
			Assert.Equal(1, Count("I664"));
			Ok();
			Cmd("tap 25 295");
			Cmd("tap 457 295");
			Play.Tap("Buy Karma");
			Assert.True(Shows("Initializing data, please wait . . ."));
			Assert.Contains(StoreKitBinding.requests, r => r.StartsWith("requestProductData"));
			Cmd("wait 2");
			Assert.DoesNotContain(StoreKitBinding.requests, r => r.StartsWith("purchaseProduct"));
			Assert.Equal(700, PlayerPrefs.GetInt("KP", 0));
		}
		finally {
			GuiOverlayBuyKarma.canPurchaseProducts = false;
			Environment.SetEnvironmentVariable("UNITY_WWW_HOSTS", hosts);
			metrics.Stop();
		}
	}
}
