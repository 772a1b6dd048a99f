/*
 * Plays the game's start end to end: a fresh run shows the main menu without Continue, a new game
 * is played and its character, inventory, ability and quest are checked, then the same run folder
 * is restarted and Continue must bring the player back with the same state. Dispose puts back the
 * engine's data, prefs and resources paths captured when the instance was made.
 */
using System.IO;
using UnityEngine;
using Xunit;

// The start through the example's own scenes: main menu, a new game played from example/newgame.txt, continue.
public class StartTests : System.IDisposable
{
	string[] paths = { EngineHost.DataPath, EngineHost.PrefsPath, EngineHost.ResourcesPath };

	public void Dispose()
	{
		EngineHost.DataPath = paths[0];
		EngineHost.PrefsPath = paths[1];
		EngineHost.ResourcesPath = paths[2];
	}

	[Fact]
	public void NewGameThenContinue()
	{
		string run = Play.Start("start");
		string menu = Program.Screenshot();
		Assert.Contains("\"New Game\"", menu);
		// A fresh run folder has no save yet, so Continue must not be offered.
		Assert.DoesNotContain("\"Continue\"", menu);
		Assert.True(GameDataMgr.instance.isGameDataLoaded());

		Play.NewGame("start");
		string shot = Program.Screenshot();
		// Each object must end a line with whole-number screen coordinates, e.g. object "Tamsin"
		// at 120,88.
		foreach (string o in new[] { "Tamsin", "Sufok", "Work Table" }) Assert.Matches("object \"" + o + "\" at \\d+,\\d+\n", shot);
		// a key the engine does not know is answered as an unknown command, and play goes on
		TextWriter console = System.Console.Out;
		StringWriter said = new StringWriter();
		System.Console.SetOut(said);
		Assert.True(Program.Command("key Return"));
		System.Console.SetOut(console);
		Assert.Contains("unknown command: key Return", said.ToString());
		Assert.True(File.Exists(Path.Combine(run, "Documents", "autosave_world.bin")));
		Assert.Equal("HouseStart", Application.loadedLevelName);
		ActorPlayer player = StateMgr.instance.player;
		Assert.Equal("Rowan", player.charName);
		Assert.Equal("CC3_ranger", player.charClass);
		Assert.Equal(20, player.inventory.gold);
		Assert.True(player.inventory.findItem(GameDataMgr.instance.gameDataLoader.getItem("I218")) >= 0);
		Assert.True(player.abilityMgr.hasAbility("A709_bows"));
		Assert.True(player.questMgr.isActive("Q7_find_sufok"));
		Program.Command("quit");

		// The same run folder is reused, so Continue reads the saves left by this game.
		Play.Restart(run);
		Play.Tap("Continue");
		EngineHost.StepSeconds(2f);
		Assert.Equal("HouseStart", Application.loadedLevelName);
		Assert.Equal("Rowan", StateMgr.instance.player.charName);
		Assert.True(StateMgr.instance.player.questMgr.isActive("Q7_find_sufok"));
		Assert.Equal(20, StateMgr.instance.player.inventory.gold);
	}
}
