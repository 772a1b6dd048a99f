using System;
using System.IO;
using UnityEngine;
using Xunit;

// The world jobs played from the start through the example's scenes: zone changes, the map, world objects, mounts, fishing.
// The player walks with the joystick (relative to the view), turns the view by dragging, taps objects where the screen shows them.
public class WorldJobTests
{
	static ActorPlayer P { get { return StateMgr.instance.player; } }

	// The view's heading (the joystick walks relative to it: PlayerOptions 3rd Person Relative).
	static Vector3 Flat(Vector3 v) { v.y = 0f; return v.normalized; }

	// Signed angle (degrees, + to the right) from the view's heading to the object.
	static float AngleTo(Vector3 pos)
	{
		Vector3 f = Flat(Camera.main.transform.forward), d = Flat(pos - P.transform.position);
		double a = (Math.Atan2(d.x, d.z) - Math.Atan2(f.x, f.z)) * 180 / Math.PI;
		return (float)(a - 360 * Math.Round(a / 360));
	}

	// Turns the view by dragging across it, as a player would.
	static void Face(Vector3 pos)
	{
		for (int i = 0; i < 8 && Mathf.Abs(AngleTo(pos)) > 8f; i++) {
			float dx = Mathf.Clamp(AngleTo(pos) * 2f, -300f, 300f);
			Program.Command("drag " + (240 - dx / 2) + " 180 " + (240 + dx / 2) + " 180");
		}
	}

	// Walks with the joystick (pushed toward the object, as the view shows it) until the player stands within `near`.
	static void WalkTo(string name, float near)
	{
		Vector3 pos = GameObject.Find(name).transform.position;
		for (int i = 0; i < 60 && Vector3.Distance(P.transform.position, pos) > near; i++) {
			Tips();
			Vector3 d = Flat(pos - P.transform.position), f = Flat(Camera.main.transform.forward), r = new Vector3(f.z, 0f, -f.x);
			Program.Command("drag 55 55 " + (55 + 25 * Vector3.Dot(d, r)) + " " + (55 + 25 * Vector3.Dot(d, f)));
		}
		Face(pos);
	}

	// Closes a tutorial tip if one shows (BasicTutorial).
	static void Tips()
	{
		for (int i = 0; i < 5 && Program.Screenshot().Contains("text \"OK\""); i++) Play.Tap("OK");
	}

	// Taps the object where the screen shows it (a spot of it that nothing else covers), then the context button.
	static void Use(string name)
	{
		GameObject go = GameObject.Find(name);
		// covered: a step aside for another view
		for (int tries = 0; tries < 6 && !Tap(go); tries++) {
			Program.Command("drag 55 55 80 55");
			Face(go.transform.position);
		}
		Assert.True(P.targetInfo != null && P.targetInfo.obj == go, "not targeted: " + name + " combat " + P.isInCombat() + " player " + P.transform.position + " obj " + go.transform.position + " target " + (P.targetInfo == null ? "-" : P.targetInfo.targetName) + "\n" + Screen());
		Tips();
		Program.Command("tap 415 30");
		Tips();
	}

	static bool Tap(GameObject go)
	{
		Tips();
		Collider c = go.collider;
		foreach (Vector3 off in new[] { Vector3.zero, Vector3.up * 0.3f, new Vector3(-0.3f, 0f, 0f), new Vector3(0.3f, 0f, 0f), new Vector3(0f, -0.3f, 0f) }) {
			Vector3 s = Camera.main.WorldToScreenPoint(c.bounds.center + Camera.main.transform.rotation * off);
			if (s.z <= 0f || s.y < 65f || s.y > 250f || s.x < 0f || s.x > 480f) continue;
			Ray ray = Camera.main.ScreenPointToRay(new Vector2(s.x, s.y));
			RaycastHit hit;
			bool covered = false;
			foreach (TargetInfo t in P.listTargets)
				if (t.obj != go && !t.isPlayer() && t.myCollider != null && t.myCollider.Raycast(ray, out hit, 25f)) covered = true;
			if (covered) continue;
			Program.Command("tap " + s.x + " " + s.y);
			Tips();
			return P.targetInfo != null && P.targetInfo.obj == go;
		}
		return false;
	}

	static string Screen() { return Program.Screenshot(); }

	// The loot of the Supplies chest: the pole, the whistle, two keys, two scrolls of recall.
	static void TakeSupplies()
	{
		WalkTo("Supplies", 3f);
		Use("Supplies");
		Program.Command("wait 2");
		Play.Tap("Take All");
	}

	// Opens the profile (the portrait) on a tab: 0 Return, 1 Equip ... 5 Map ... 8 Game.
	static void Profile(int tab)
	{
		if (!Screen().Contains("(SpriteManagerTabBackground)")) Program.Command("tap 25 295");
		Program.Command("tap " + (25 + 48 * tab) + " 295");
	}

	// Taps an item in the profile's inventory, then the detail's button (Use, Equip, ...).
	static void Item(int icon, string button)
	{
		Profile(1);
		foreach (Sprite sp in ((SpriteManager)GameObject.Find("SpriteManagerTab").GetComponent(typeof(SpriteManager))).sprites)
			if (sp.iconId == icon && !sp.hidden) {
				Program.Command("tap " + (sp.m_screenPos.x + 25) + " " + (sp.m_screenPos.y + 25));
				Play.Tap(button);
				return;
			}
		Assert.Fail("no item icon " + icon);
	}

	// Puts an item on the action bar's third slot (Link, then the slot).
	static void Link(int icon)
	{
		Item(icon, "Link");
		Program.Command("tap 235 205");
		Profile(0);
	}

	static string WorldFileZone(string run)
	{
		using (BinaryReader r = new BinaryReader(File.OpenRead(Path.Combine(run, "Documents", "autosave_world.bin")))) {
			r.ReadInt32();
			return r.ReadString();
		}
	}

	static void See(string text) { Assert.Contains(text, Screen()); }

	[Fact]
	public void ZoneChanges()
	{
		Play.NewGame("worldjobs-zones");
		string run = Path.Combine(Path.GetTempPath(), "gametests-worldjobs-zones");
		// the cellar door without its key, then with the key from the supplies: the template cellar, and back
		WalkTo("Old Cellar", 3f);
		Use("Old Cellar");
		See("You need a key.");
		TakeSupplies();
		WalkTo("Old Cellar", 3f);
		Use("Old Cellar");
		See("The Iron Key unlocks the door.");
		Vector3 before = P.transform.position;
		Use("Old Cellar");
		Program.Command("wait 3");
		Assert.Equal("Cellar", Application.loadedLevelName);
		Assert.Equal("HouseStart", WorldFileZone(run));	// the autosave made on leaving
		Assert.Equal("Old Cellar", StateMgr.instance.getZoneInfo().zoneName);
		Assert.Equal("HouseStart", StateMgr.instance.dataMgr.getDataTable("template_Cellar").getString("returnZoneId", null));
		WalkTo("Way Out", 3f);
		Use("Way Out");
		Program.Command("wait 3");
		Assert.Equal("HouseStart", Application.loadedLevelName);
		Assert.True(Vector3.Distance(before, P.transform.position) < 1.5f);
		// the path barred until 9:00: waiting an hour on the map opens it; it leads in front of Taryn Ridge's "My House"
		WalkTo("Ridge Path", 3f);
		Use("Ridge Path");
		See("The entrance is locked.");
		Profile(5);
		See("Day 1, 8 AM");
		Play.Tap("Wait 1 Hour");
		See("Day 1, 9 AM");
		Profile(0);
		Use("Ridge Path");
		Program.Command("wait 3");
		Assert.Equal(Scenes.zone2, Application.loadedLevelName);
		Assert.True(Vector3.Distance(GameObject.Find("My House").transform.position + new Vector3(0f, 0.25f, 3f), P.transform.position) < 0.01f);
		// the scroll of recall (a teleport effect) takes the player home across zones
		Link(45);
		Program.Command("tap 219 20");
		Program.Command("wait 3");
		Assert.Equal("HouseStart", Application.loadedLevelName);
		Assert.True(Vector3.Distance(new Vector3(4f, -4f, -2f), P.transform.position) < 0.01f);
		Assert.Equal(Scenes.zone2, WorldFileZone(run));
		// the teleporter stone sends the player to the pond
		Vector3 target = GameObject.Find("TeleportTarget").transform.position;
		for (int i = 0; i < 40 && Vector3.Distance(P.transform.position, target) > 0.1f; i++) {
			Tips();
			Vector3 d = Flat(GameObject.Find("Teleporter").transform.position - P.transform.position), f = Flat(Camera.main.transform.forward), r = new Vector3(f.z, 0f, -f.x);
			Program.Command("drag 55 55 " + (55 + 25 * Vector3.Dot(d, r)) + " " + (55 + 25 * Vector3.Dot(d, f)));
		}
		Assert.True(Vector3.Distance(target, P.transform.position) < 0.1f);
	}

	static T Obj<T>(string name) where T : Component { return GameObject.Find(name).GetComponent<T>(); }

	// Gate, gate switch, secret door (+ switch), iron gate: what the screen shows and the save keeps.
	static void AssertWorldState(bool gateOpen, bool gateSwitch)
	{
		Assert.Equal(gateOpen, Obj<Gate>("Gate").isOpen);
		Assert.True(Obj<Gate>("Iron Gate").isOpen);
		Assert.Equal(0, Obj<Gate>("Iron Gate").lockLevel);
		Assert.True(Obj<SecretDoor>("SecretDoor").isRevealed);
		Assert.True(Obj<SecretDoorSwitch>("SecretDoorSwitch").isSwitched);
		Assert.Equal(gateSwitch, Obj<GateSwitch>("GateSwitch").isSwitched);
	}

	[Fact]
	public void WorldObjectsAndMap()
	{
		Play.NewGame("worldjobs-objects");
		// the iron gate without its key, then with it
		WalkTo("Iron Gate", 3f);
		Use("Iron Gate");
		See("You don't have the key.");
		TakeSupplies();
		WalkTo("Iron Gate", 3f);
		Use("Iron Gate");
		See("The Iron Key unlocks the door.");
		Use("Iron Gate");
		WalkTo("GateSwitch", 3f);
		Use("GateSwitch");
		WalkTo("LiftSwitch", 3f);
		float y = GameObject.Find("Lift").transform.position.y;
		Use("LiftSwitch");
		Program.Command("wait 2");
		Assert.Equal(4f, Mathf.Abs(GameObject.Find("Lift").transform.position.y - y), 2);	// up or down (it also runs on its timer)
		WalkTo("SecretDoorSwitch", 3f);
		Use("SecretDoorSwitch");
		foreach (string sign in new[] { "Taryn Ridge, to the east", "The old cellar. Keep out!" }) {
			WalkTo(sign, 3f);
			Use(sign);
			See("The sign reads: " + sign);
		}
		Program.Command("wait 2");
		AssertWorldState(true, true);
		// the map: the player's arrow and five labels (two of MapLabels, three entrances)
		Profile(5);
		string map = Screen();
		Vector2 at = StateMgr.instance.getZoneInfo().getMapCoordinates(P.transform.position);
		float dir = StateMgr.instance.getZoneInfo().getMapDirection(P.transform.eulerAngles);
		Assert.Contains(string.Format("sprite icon 170 at {0:0},{1:0} size 50x50 turned {2:0} ", at.x, at.y, (dir % 360 + 360) % 360), map);
		Assert.Equal(5, System.Text.RegularExpressions.Regex.Matches(map, "icon 385 at [^\n]* size 36x36").Count);
		Profile(0);
		// a zone change and back: the gates and the secret door keep their state, the gate switch (kept for the visit only) not
		WalkTo("Old Cellar", 3f);
		Use("Old Cellar");
		Use("Old Cellar");
		Program.Command("wait 3");
		WalkTo("Way Out", 3f);
		Use("Way Out");
		Program.Command("wait 3");
		Assert.Equal("HouseStart", Application.loadedLevelName);
		AssertWorldState(true, false);
		// the switch toggles the gate: closed now
		WalkTo("GateSwitch", 3f);
		Use("GateSwitch");
		Program.Command("wait 2");
		// walking through the tripwire releases the ball trap
		Assert.True(Obj<Rigidbody>("BallTrap").isKinematic);
		WalkTo("Tripwire", 0.7f);
		Assert.False(Obj<Rigidbody>("BallTrap").isKinematic);
		// a save (quit autosaves) and Continue: all of it back
		Play.Continue("worldjobs-objects");
		Assert.Equal("HouseStart", Application.loadedLevelName);
		AssertWorldState(false, true);
		Assert.False(Obj<Rigidbody>("BallTrap").isKinematic);
		// waiting is refused in combat (the bandit)
		for (int i = 0; i < 40 && !P.isInCombat(); i++) {
			Vector3 d = Flat(GameObject.Find("SpawnPoint " + Scenes.Ids.hostile).transform.position - P.transform.position), f = Flat(Camera.main.transform.forward), r = new Vector3(f.z, 0f, -f.x);
			Program.Command("drag 55 55 " + (55 + 25 * Vector3.Dot(d, r)) + " " + (55 + 25 * Vector3.Dot(d, f)));
		}
		int tick = StateMgr.instance.gameTick;
		Profile(5);
		Play.Tap("Wait 1 Hour");
		See("You can't wait while in combat.");
		Assert.True(StateMgr.instance.gameTick - tick < 30);
	}

	[Fact]
	public void Mounts()
	{
		Play.NewGame("worldjobs-mounts");
		TakeSupplies();
		// the whistle is refused indoors (the house allows no mount)
		Link(44);
		Program.Command("tap 219 20");
		Program.Command("wait 2");
		See("You can't summon that mount here.");
		Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(RidableHorse)));
		// the horse on its track: mount, no dismount before the track's end, then dismount at its end
		WalkTo("Horse", 3f);
		Use("Horse");
		Program.Command("wait 3");
		Assert.Equal(ActorBase.STATE_RIDING, P.moveState);
		Program.Command("tap 415 30");
		See("You can't dismount here");
		Program.Command("wait 8");
		Assert.True(Vector3.Distance(GameObject.Find("HorseTrackEnd").transform.position, P.transform.position) < 0.5f);
		Program.Command("tap 415 30");
		Program.Command("wait 3");
		Assert.Equal(ActorBase.STATE_NORMAL, P.moveState);
		// Taryn Ridge (by the path, open from 9:00) allows mounts: the whistle calls a horse, ride it
		Profile(5);
		Play.Tap("Wait 1 Hour");
		Profile(0);
		WalkTo("Ridge Path", 3f);
		Use("Ridge Path");
		Program.Command("wait 3");
		Assert.Equal(Scenes.zone2, Application.loadedLevelName);
		Program.Command("tap 219 20");
		Program.Command("wait 4");
		Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(RidableHorse)));
		WalkTo("Horse", 3f);
		Use("Horse");
		Program.Command("wait 3");
		Assert.Equal(ActorBase.STATE_RIDING, P.moveState);
		Vector3 from = P.transform.position;
		for (int i = 0; i < 4; i++) Program.Command("drag 55 55 55 80");
		Assert.True(Vector3.Distance(from, P.transform.position) > 2f);
		// saved while ridden (quit autosaves): the horse comes back on Continue
		Play.Continue("worldjobs-mounts");
		Assert.Equal(Scenes.zone2, Application.loadedLevelName);
		RidableHorse back = (RidableHorse)UnityEngine.Object.FindObjectOfType(typeof(RidableHorse));
		Assert.Equal("Horse", back.name);
		Assert.True(Vector3.Distance(back.transform.position, P.transform.position) < 1f);
		Assert.Equal(ActorBase.STATE_RIDING, P.moveState);
	}

	// A trout from the pond, cooked at the fire (Tamsin's recipe), and wood from Ridge Pond.
	[Fact]
	public void Fishing()
	{
		Play.NewGame("worldjobs-fishing");
		// without a pole the spot is out of reach (FishingSpot.isInActivateRange wants a pole)
		WalkTo("FishingSpot", 4f);
		Use("FishingSpot");
		See("You are too far away.");
		TakeSupplies();
		Item(43, "Equip");
		Profile(0);
		WalkTo("FishingSpot", 4f);
		Use("FishingSpot");
		for (int i = 0; i < 40 && !Screen().Contains("Your line moves gently"); i++) Program.Command("wait 0.2");
		See("Your line moves gently");
		Program.Command("tap 415 30");
		Program.Command("wait 1");
		See("You caught Trout");
		Assert.True(P.inventory.hasItem("I531"));
		// Tamsin teaches Cooked Trout; the cooking fire cooks the trout, then finds none left
		WalkTo("Tamsin", 3f);
		Use("Tamsin");
		Program.Command("wait 2");
		Play.Tap("Cooking");
		Play.Next();
		Play.Tap("Bye");
		for (int i = 0; i < 2; i++) {
			WalkTo("Cooking Fire", 3f);
			Use("Cooking Fire");
			Play.Tap("Cooked Trout");
			Program.Command("wait 3");
			See(i == 0 ? "You crafted a Cooked Trout" : "You are missing some ingredients.");
		}
		Assert.Equal(1, P.inventory.getTotalItemQuantity("I813_cooked_trout"));
		Assert.False(P.inventory.hasItem("I531"));
		// Ridge Pond in Taryn Ridge: a catch of wood is reeled in like a fish
		WalkTo("Taryn Ridge", 3f);
		Use("Taryn Ridge");
		Program.Command("wait 6");
		while (StateMgr.instance.cutSceneActive) Program.Command("tap 240 160");
		WalkTo("Ridge Pond", 4f);
		UnityEngine.Random.seed = 3;	// the catch: wood
		Use("Ridge Pond");
		for (int i = 0; i < 40 && !Screen().Contains("Your line moves gently"); i++) Program.Command("wait 0.2");
		Program.Command("tap 415 30");
		Program.Command("wait 1");
		See("You caught Wood");
		Assert.Equal(1, P.inventory.getTotalItemQuantity("I802_wood"));
	}
}
