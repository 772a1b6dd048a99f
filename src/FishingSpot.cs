/*
 * Runs a timed fishing session as a state machine, driven by onUpdate every half second and by the
 * player activating the spot. Activating while idle starts a session only if the primary item's
 * model name contains "fishing" and the player is neither busy nor swimming. The ticks then cast
 * the line, wait, and roll against the fishing attribute for a bite. Activating while waiting
 * reels in empty, and activating during a bite picks a random catch. onFishComplete runs after
 * REEL_TIME or when FISHING_TIME expires; it stops the ticks, resets state and adds any catch to
 * the inventory.
 */
using UnityEngine;

public class FishingSpot : Activatable {

	public static float FISHING_ACTIVATION_RANGE = 24f;	// 3 meters per 8 tiles
	public static float FISHING_TIME = 10;
	
	public static float CAST_DELAY = 1f;
	public static float CATCH_TIME = 1f;
	public static float REEL_TIME = .6f;
	
	public string[] catchItemIds = new string[] {"I531"};
	
	public static int STATE_FISHING_NONE = 0;
	public static int STATE_FISHING_CAST = 1;
	public static int STATE_FISHING_WAIT = 2;
	public static int STATE_FISHING_CATCH = 3;
	public static int STATE_FISHING_REEL = 4;
	public int state;
	
	private ActorPlayer player;	
	private float timeStart;
	private float timeStartCatch;
	private float timeStartReel;
	
	private Item itemCaught;
	private int quantityCaught;
	private FishingLine fishLine;
	
	void Start() {
		player = StateMgr.instance.player;
		state = STATE_FISHING_NONE;
		quantityCaught = 0;	
	}
		
	public override void onActivate() {
		if(!playerHasFishingPole()) {
			player.onGameMessage("You need a fishing pole.");
			return;	
		}
		// Any pending Invoke on the player counts as busy.
		if(player.IsInvoking()) {
			// player is busy doing something else
			return;	
		}
		// Activation during CAST or REEL matches no branch and does nothing.
		if(state == STATE_FISHING_NONE) {
			if(player.moveState == ActorBase.STATE_SWIMMING) {
				player.onGameMessage("You can't fish while swimming.");
				return;	
			}
			timeStart = Time.time;
			quantityCaught = 0;	
			StateMgr.instance.getGuiOverlayGame().guiProgress.ShowProgress("Fishing", FISHING_TIME);
			// grab the fishing line
			fishLine = (FishingLine) player.modelMgr.getObjPrimaryWeapon().GetComponentInChildren(typeof(FishingLine));
			if(fishLine == null) {
				return;	
			}
			// The first tick runs at once, then every 0.5 s, so a 10 s session gets about 20
			// ticks.
			InvokeRepeating("onUpdate", 0f, .5f);
		}
		else if(state == STATE_FISHING_WAIT) {
			// someone clicked the button while we were waiting for a bite
			// reel the fish in and end
			fishLine.reelInLine();			
			timeStartReel = Time.time;
			state = STATE_FISHING_REEL;
			
		}
		else if(state == STATE_FISHING_CATCH) {
			// we caught something!
			player.modelMgr.queueAnimation(ModelMgr.ANIM_REEL_IN);
			// The int overload of Random.Range excludes the upper bound, so the index always stays
			// inside the array.
			string itemId = catchItemIds[Random.Range(0, catchItemIds.Length)];
			itemCaught = GameDataMgr.instance.gameDataLoader.getItem(itemId);
			quantityCaught = 1;
			fishLine.onCatchFish(itemCaught);
			timeStartReel = Time.time;
			state = STATE_FISHING_REEL;
		}
	}
	
	public void onUpdate() {
		// Checked first so the session ends even in the middle of a bite or a reel.
		if(Time.time - timeStart > FISHING_TIME) {
			onFishComplete();
			return;	
		}
		if(state == STATE_FISHING_NONE) {
			player.modelMgr.queueAnimation(ModelMgr.ANIM_CAST_IN);
			state = STATE_FISHING_CAST;
		}
		// The else if stops the tick that casts from also rolling for a bite.
		if(state == STATE_FISHING_CAST && (Time.time - timeStart > CAST_DELAY)) {
			// cast the line into the water
			fishLine.castFishingLine(transform.position);
			state = STATE_FISHING_WAIT;
		}
		else if(state == STATE_FISHING_WAIT) {
			// Integer roll from 0 to 99: a fishing attribute of 30 gives a 30% bite chance per
			// tick, and 100 or more always bites.
			float dice = Random.Range(0, 100);
			float skillCheck = player.getCurrentAtt(ActorBase.ATT_FISHING);
			if(dice < skillCheck) {
				player.onGameMessage("Your line moves gently");
				timeStartCatch = Time.time;
				state = STATE_FISHING_CATCH;	
			}
		}
		// A bite lasts CATCH_TIME, about two ticks, then falls back to WAIT for a fresh roll.
		if(state == STATE_FISHING_CATCH) {
			// see if the fish are still biting
			if(Time.time - timeStartCatch > CATCH_TIME) {
				// they're no longer biting
				state = STATE_FISHING_WAIT;	
			}
		}
		// see if we timed out trying to reel in
		if(state == STATE_FISHING_REEL && (Time.time - timeStartReel > REEL_TIME)) {
			onFishComplete();	
		}
	}
	
	public void onFishComplete() {
		CancelInvoke();
		state = STATE_FISHING_NONE;
		StateMgr.instance.getGuiOverlayGame().guiProgress.CancelProgress();
		
		if(quantityCaught > 0) {
			int retVal = player.inventory.addItemInstance(new ItemInstance(itemCaught));
			// A negative result is treated as a full inventory.
			if(retVal > -1) {
				player.onGameMessage("You caught " + itemCaught.name);
			}
			else {
				player.onGameMessage("Your inventory is full");
			}
		}
		else {
			player.onGameMessage("You didn't catch anything");	
		}
		if(fishLine != null) {
			fishLine.reset();	
		}
	}
	
	public override bool isInActivateRange(ActorPlayer player) {
		// make sure we have the fishing pole selected
		if(playerHasFishingPole() && Vector3.Distance(player.myTransform.position, transform.position) < player.itemInstancePrimary.item.range) {
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Case-sensitive substring test on the model name; a missing primary item counts as no pole.
	/// </summary>
	private bool playerHasFishingPole() {
		if(player.itemInstancePrimary == null) {
			return false;
		}
		if(player.itemInstancePrimary.item.modelName.Contains("fishing")) {
			return true;	
		}
		return false;
	}
		
}
