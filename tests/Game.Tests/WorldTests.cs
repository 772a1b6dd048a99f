using System.IO;
using UnityEngine;
using Xunit;

// The save store of world state (DataMgr) in the player file, and the player's action links.
public class WorldTests : System.IDisposable
{
	string oldDataPath = EngineHost.DataPath;
	string oldResources = EngineHost.ResourcesPath;
	FileMgr fm;

	// Save files go to <temp>/worldtests/Documents, the iPhone Documents folder beside Game.app.
	public WorldTests()
	{
		EngineHost.Reset();
		string root = Path.Combine(Path.GetTempPath(), "worldtests");
		Directory.CreateDirectory(Path.Combine(root, "Documents"));
		EngineHost.DataPath = Path.Combine(root, "Game.app", "Data");
		fm = new FileMgr();
	}

	public void Dispose()
	{
		EngineHost.DataPath = oldDataPath;
		EngineHost.ResourcesPath = oldResources;
	}

	// The repo's Resources folder, wherever the test binaries were built.
	static string RepoResources([System.Runtime.CompilerServices.CallerFilePath] string here = null)
	{
		return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(here), "..", "..", "Resources"));
	}

	// Writes the stream to the autosave player file as the game does and opens it again.
	FileReadStream SaveAndReopen(FileWriteStream fs)
	{
		string name = fm.getSaveGamePlayerFilename(FileMgr.AUTOSAVE_INDEX);
		fs.close();
		fm.saveMemoryStream(fs.ms, name);
		return fm.getLoadGameStream(name);
	}

	[Fact]
	public void DataMgrSurvivesSaveAndLoad()
	{
		DataMgr dm = new DataMgr();
		DataTable template = dm.getDataTable("template_cave1", true);
		template.persistent = true;
		template.htData["targetZoneName"] = "Old Cave";
		template.htData["lockLevel"] = 3;
		template.htData["returnPos"] = new Vector3(1.5f, -2f, 30f);
		template.htData["s1"] = null;	// an unset Persister string
		dm.getDataTable("SpawnPointInfo", true).htData["1.0_2.0_3.0"] = "1";

		FileWriteStream fs = fm.getSaveGameStream();
		dm.saveToStream(fs);
		fs.writeInt(42);	// the inventory count that follows in the player file
		FileReadStream rs = SaveAndReopen(fs);
		DataMgr back = new DataMgr();
		back.loadFromStream(rs);
		Assert.Equal(42, rs.readInt());
		rs.close();

		Assert.Equal(2, back.htDataTable.Count);
		DataTable t = back.getDataTable("template_cave1");
		Assert.True(t.persistent);
		Assert.Equal("Old Cave", t.getString("targetZoneName", null));
		Assert.Equal(3, (int)t.htData["lockLevel"]);
		Assert.Equal(new Vector3(1.5f, -2f, 30f), (Vector3)t.htData["returnPos"]);
		Assert.Null(t.htData["s1"]);
		DataTable spawns = back.getDataTable("SpawnPointInfo");
		Assert.False(spawns.persistent);
		Assert.Equal("1", spawns.getString("1.0_2.0_3.0", "0"));
		Assert.Equal("0", spawns.getString("9.0_9.0_9.0", "0"));
	}

	[Fact]
	public void EmptyDataMgrReadsWhatCreateNewGameWrites()
	{
		// CreateNewGame ends the new player file with four Int32 zeros: the DataMgr block, then the
		// inventory, NPC and mount counts.
		FileWriteStream fs = fm.getSaveGameStream();
		fs.writeInt(0);
		fs.writeInt(0);
		fs.writeInt(0);
		fs.writeInt(0);
		FileReadStream rs = SaveAndReopen(fs);
		DataMgr dm = new DataMgr();
		dm.getDataTable("stale", true);
		dm.loadFromStream(rs);
		Assert.Empty(dm.htDataTable);
		Assert.Equal(12, rs.getBytesRemaining());
		rs.close();

		fs = fm.getSaveGameStream();
		dm.saveToStream(fs);
		Assert.Equal(new byte[4], fs.ms.ToArray());
	}

	[Fact]
	public void PlayerActionResolvesAnAbilityAndAnItemAndCountsTheItem()
	{
		// The game data as the scenes load it: GameDataMgr from Resources/gameData.
		EngineHost.ResourcesPath = RepoResources();
		GameDataMgr gdm = new GameObject("GameData").AddComponent<GameDataMgr>();
		gdm.matGuiAll = new Material();
		gdm.matGuiAllDepth = new Material();
		gdm.matGuiBackground = new Material();
		gdm.ensureGameDataIsLoaded();
		Ability ability = gdm.gameDataLoader.getAbility("A1_fire_blast");
		Item arrows = gdm.gameDataLoader.getItem("I16_wooden_arrow");

		ActorPlayer player = new GameObject("Player").AddComponent<ActorPlayer>();
		player.PreLoadGame();
		player.abilityMgr.addAbility(null, ability, 2);
		for (int i = 0; i < 3; i++)
			player.inventory.addItemInstance(new ItemInstance(arrows));

		PlayerAction abilityLink = player.actionLinks[0];
		abilityLink.SetData(PlayerAction.PLAYER_ACTION_ABILITY, "A1_fire_blast");
		Assert.Same(player.abilityMgr.getAbilityInstance("A1_fire_blast"), abilityLink.abilityInstance);
		Assert.Equal(ability.iconId, abilityLink.iconId);
		Assert.True(abilityLink.isValid());

		PlayerAction itemLink = player.actionLinks[1];
		itemLink.SetData(PlayerAction.PLAYER_ACTION_ITEM_USE, "I16_wooden_arrow");
		Assert.Same(arrows, itemLink.item);
		Assert.Equal(arrows.iconId, itemLink.iconId);
		Assert.Equal(3, itemLink.getQuantityText());
		Assert.True(itemLink.isEnabled());

		// The last arrow gone, the link is no longer valid and is cleared.
		player.inventory.removeItemAtSlot(player.inventory.findItem(arrows));
		Assert.Equal(0, itemLink.getQuantityText());
		player.verifyActionLinks();
		Assert.Equal(PlayerAction.PLAYER_ACTION_NONE, itemLink.actionType);
		Assert.Equal(PlayerAction.PLAYER_ACTION_ABILITY, abilityLink.actionType);
	}
}
