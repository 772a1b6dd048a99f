using System.Linq;
using UnityEngine;
using Xunit;

// Move and look, targets and the context button, fighting: played from a new game in HouseStart (example/Scenes.cs).
public class CombatTests
{
	static GuiOverlayGame Hud { get { return StateMgr.instance.getGuiOverlayGame(); } }

	static bool Shows(string text) { return Program.Screenshot().Contains("\"" + text); }

	// Holds the joystick (or a button) at (x2, y2) for that many frames, then lets go.
	static void Hold(float x1, float y1, float x2, float y2, int frames)
	{
		EngineHost.Drag(x1, y1, x2, y2, frames);
		Program.Run((frames + 2) / 30f);
	}

	// A double tap on the floor far beyond the point, in its direction from the player.
	static void DoubleTap(Vector3 world)
	{
		Vector3 from = StateMgr.instance.player.transform.position, d = world - from;
		d.y = 0f;
		Vector3 s = Camera.main.WorldToScreenPoint(from + d.normalized * 25f + new Vector3(0f, world.y - from.y, 0f));
		Assert.InRange(s.x, 0f, 480f);
		Assert.InRange(s.y, 100f, 320f);
		Program.Command("tap " + (int)s.x + " " + (int)s.y + " 2");
	}

	static void RunUntil(System.Func<bool> done, float seconds)
	{
		for (int i = 0; i < seconds * 30 && !done(); i++) Program.Run(1 / 30f);
		Assert.True(done());
	}

	static float Turned(float from, float to) { return (to - from + 540f) % 360f - 180f; }

	static ActorNPC Npc(string id) { return StateMgr.instance.npcListAll.Cast<ActorNPC>().First(n => n.npc.id == id && !n.isDead); }

	[Fact]
	public void MoveLookClimbAndSwim()
	{
		ActorPlayer p = Play.NewGame("combat-move");
		Vector3 start = p.transform.position;
		Transform camTarget = GameObject.Find("CameraTarget").transform;
		CameraSmooth cam = Camera.main.GetComponent<CameraSmooth>();
		// the joystick (3rd person relative): up walks along the camera's forward
		Hold(55, 55, 55, 80, 30);
		Vector3 moved = p.transform.position - start;
		Assert.True(moved.magnitude > 2f);
		Assert.True(Vector3.Dot(moved.normalized, camTarget.forward) > 0.9f);
		// a drag up in the camera area raises the camera, with invert-Y it lowers it; sideways it turns the view
		float h = cam.height;
		Program.Command("drag 240 200 240 230");
		Assert.True(cam.height > h + 0.5f);
		PlayerOptions.optionInvertY.setIndexByValue(PlayerOptions.OPTION_ON);
		p.setupGameInput();
		Program.Run(0.2f);
		h = cam.height;
		Program.Command("drag 240 200 240 230");
		Assert.True(cam.height < h - 0.5f);
		float yaw = camTarget.eulerAngles.y;
		Program.Command("drag 200 200 260 200");
		Assert.Equal(30f, Turned(yaw, camTarget.eulerAngles.y), 1f);
		// the other styles: fixed turns with the joystick, first person walks too
		PlayerOptions.camStyle = PlayerOptions.CAM_STYLE_3RD_FIXED;
		p.setupGameInput();
		Program.Run(0.2f);
		yaw = p.transform.eulerAngles.y;
		Hold(55, 55, 80, 55, 15);
		Assert.True(Turned(yaw, p.transform.eulerAngles.y) > 20f);
		PlayerOptions.camStyle = PlayerOptions.CAM_STYLE_FIRST;
		p.setupGameInput();
		Program.Run(0.2f);
		Vector3 before = p.transform.position;
		Hold(55, 55, 55, 80, 15);
		Assert.True(Vector3.Distance(before, p.transform.position) > 0.5f);
		PlayerOptions.camStyle = PlayerOptions.CAM_STYLE_3RD_RELATIVE;
		p.setupGameInput();
		Program.Run(0.5f);

		// a double tap on the sky walks nowhere (no ground under the touch)
		before = p.transform.position;
		Program.Command("tap 240 310 2");
		Program.Run(0.5f);
		Assert.Equal(before, p.transform.position);
		// a double tap on the floor walks there: into the pool, where the player swims and the camera goes under
		Transform pool = GameObject.Find("Pool").transform;
		Vector3 floor = new Vector3(pool.position.x, before.y - 1.5f, pool.position.z);
		Face(floor);
		DoubleTap(floor);
		RunUntil(() => p.moveState == ActorBase.STATE_SWIMMING, 10f);
		Program.Command("tap 240 300");
		ZoneInfo zone = StateMgr.instance.getZoneInfo();
		RunUntil(() => zone.isPlayerUnderwater, 3f);
		Assert.Equal(zone.colorUnderwater, Camera.main.backgroundColor);
		Assert.True(p.enableVerticalMove);
		// the ascend button swims up until the camera is above the water again
		RectLL up = Hud.elemAscend.m_Rect;
		Hold(up.left + 10, up.bottom + 10, up.left + 10, up.bottom + 10, 30);
		Assert.False(zone.isPlayerUnderwater);

		// out of the pool to the ladder: its buttons climb the wall, facing it, and come down again
		Transform ladder = GameObject.Find("Ladder").transform;
		floor = new Vector3(ladder.position.x, before.y - 1.5f, ladder.position.z + 0.5f);
		Face(floor);
		DoubleTap(floor);
		RunUntil(() => p.climbable != null, 10f);
		Assert.Equal(ActorBase.STATE_NORMAL, p.moveState);
		Program.Command("tap 240 300");
		float y = p.transform.position.y;
		up = Hud.elemAscend.m_Rect;
		Hold(up.left + 10, up.bottom + 10, up.left + 10, up.bottom + 10, 45);
		Assert.True(p.transform.position.y > y + 1.5f);
		Assert.True(p.transform.forward.z < -0.95f);
		RectLL down = Hud.elemDescend.m_Rect;
		Hold(down.left + 10, down.bottom + 10, down.left + 10, down.bottom + 10, 60);
		Assert.Equal(y, p.transform.position.y, 0.1f);

		// a double tap on the ground walks there and stops
		RaycastHit hit;
		Assert.True(Physics.Raycast(new Ray(p.transform.position + new Vector3(-13f, 5f, 4f), Vector3.down), out hit, 20f));
		Face(hit.point);
		Vector3 s = Camera.main.WorldToScreenPoint(hit.point);
		Program.Command("tap " + (int)s.x + " " + (int)s.y + " 2");
		Program.Run(4f);
		Vector3 stop = p.transform.position;
		Assert.InRange(Vector3.Distance(new Vector3(stop.x, hit.point.y, stop.z), hit.point), 0f, 1f);
		Program.Run(1f);
		Assert.Equal(stop, p.transform.position);
	}

	[Fact]
	public void TargetFightAndDie()
	{
		ActorPlayer p = Play.NewGame("combat-fight");
		// the second bandit sleeps beyond the wake radius (its spawn has made no NPC); the first is among the targets
		Vector3 far = GameObject.FindObjectsOfType(typeof(SpawnPoint)).Cast<SpawnPoint>().Select(sp => sp.transform.position).OrderBy(v => v.z).First();
		Assert.DoesNotContain(StateMgr.instance.npcListAll.Cast<ActorNPC>(), n => Vector3.Distance(n.transform.position, far) < 5f);
		ActorNPC b = Npc("N1_bandit");
		Assert.Contains(b.getExternalTargetInfo(), p.listTargets);
		// turn the view to it and tap it: targeted, its name shown, the buttons offer attack and defend
		Face(b.transform.position);
		Vector3 s = Camera.main.WorldToScreenPoint(b.transform.position + Vector3.up);
		Program.Command("tap " + s.x + " " + s.y);
		Assert.Same(b, p.targetInfo.actorNpc);
		Assert.True(Shows("Bandit"));
		Assert.Equal(PlayerAction.PLAYER_ACTION_ATTACK, Hud.elemDefaultAction.playerAction.actionType);
		Assert.Equal(PlayerAction.PLAYER_ACTION_DEFEND, Hud.elemDefend.playerAction.actionType);
		// attacking from afar only tells so
		Program.Command("tap 415 30");
		Assert.True(Shows("Your target is out of range."));
		// walking toward it wakes its anger: it comes along the waypoints (south of the straight way)
		float spawnZ = b.transform.position.z, minZ = spawnZ;
		for (int i = 0; i < 3; i++) Hold(55, 55, 55, 80, 30);
		RunUntil(() => { minZ = Mathf.Min(minZ, b.transform.position.z); return Vector3.Distance(b.transform.position, p.transform.position) < 2.5f; }, 10f);
		Assert.True(b.isAggro);
		Assert.True(minZ < spawnZ - 3f);
		// the fight: each tap on ATTACK swings; the numbers float over the actors. Unarmed (a new ranger has no
		// weapon in hand yet) against the bandit and its mate, the player loses and dies.
		bool hurt = false;
		for (int i = 0; i < 900 && !p.isDead; i++) {
			if (i % 15 == 0) EngineHost.Tap(415, 30);
			Program.Run(1 / 30f);
			hurt |= Program.Screenshot().Contains("number \"-");
		}
		Assert.True(b.playerDamage > 0);
		Assert.True(hurt);
		Assert.True(p.isDead);
		Assert.True(Shows("You are dead."));
		Assert.Equal(0, p.xp);
	}

	// A sideways drag in the camera area turns the view (half a degree a pixel) until the point is straight ahead.
	static void Face(Vector3 world)
	{
		Transform camTarget = GameObject.Find("CameraTarget").transform;
		Vector3 d = world - StateMgr.instance.player.transform.position;
		float px = Turned(camTarget.eulerAngles.y, (float)(System.Math.Atan2(d.x, d.z) * 180 / System.Math.PI)) * 2f;
		Program.Command("drag " + (240 - px / 2) + " 200 " + (240 + px / 2) + " 200");
	}
}
