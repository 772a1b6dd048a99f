/*
 * Runs one side of a two-NPC betting fight as a small state machine. Start picks the opponent id
 * and the winning bet ability from the NPC's own id: N171 is blue, and any other id is red. While
 * waiting, the fighter heals, and once either bet ability is active on the player it attacks its
 * opponent if that opponent is alive. While fighting, the opponent's death settles the bet, clears
 * the bet effect group and returns the fighter to waiting.
 */
using UnityEngine;

public class FightClubFighter: MonoBehaviour {

	public static int FIGHTER_STATE_WAITING = 0;
	public static int FIGHTER_STATE_FIGHTING = 1;
	public static int FIGHTER_STATE_DONE = 2;

	public static string NPC_BLUE_FIGHTER = "N171";
	public static string NPC_RED_FIGHTER = "N170";
	public static string BET_ON_BLUE = "A139";
	public static string BET_ON_RED = "A140";
	
	private ActorNPC actorNpc;
	private ActorNPC myOpponentNpc;
	private string opponentId;
	private int state;
	private string abilityWin;

	// Use this for initialization
	void Start () {
		actorNpc = (ActorNPC) GetComponent(typeof(ActorNPC));
		// Only the blue side gets a changed attack speed.
		if (actorNpc.npc.id == NPC_BLUE_FIGHTER) {
			opponentId = NPC_RED_FIGHTER;
			abilityWin = BET_ON_BLUE;
			actorNpc.setBaseAtt(ActorBase.ATT_ATTACK_SPEED, 1.6f);
		} else {
			opponentId = NPC_BLUE_FIGHTER;
			abilityWin = BET_ON_RED;
		}
		
		state = FIGHTER_STATE_WAITING;
	}

	void UpdateFighter() {
		if (state == FIGHTER_STATE_WAITING) {
			// Healing runs on every call while idle, so the next fight starts with restored
			// health.
			actorNpc.regenHealthPercent(20);
			if (StateMgr.instance.player.isAbilityActive(BET_ON_BLUE) || StateMgr.instance.player.isAbilityActive(BET_ON_RED)) {
				myOpponentNpc = StateMgr.instance.findActiveNpcById(opponentId);
				// when I find my opponent, then I attack
				if (myOpponentNpc != null && !myOpponentNpc.isDead) {
					actorNpc.attackTarget(myOpponentNpc.getExternalTargetInfo());
					state = FIGHTER_STATE_FIGHTING;
				}
			}
		}
		else if (state == FIGHTER_STATE_FIGHTING) {
   		 	// if my presumed opponent is killed, then finish
			if (myOpponentNpc != null) {
   		 		if (myOpponentNpc.isDead) {
					// pay player if damage playerDamagePercentage is below 1
					if (myOpponentNpc.getPlayerDamagePercentage() < 1 && StateMgr.instance.player.isAbilityActive(abilityWin)) {
						StateMgr.instance.getGuiOverlayGame().guiInventoryNew.playSoundCoins();
						StateMgr.instance.getGuiOverlayGame().guiMessageGame.ShowMessage("You won 100 gold.");
						StateMgr.instance.player.inventory.addGold(200);
					}
					else {
						StateMgr.instance.getGuiOverlayGame().guiMessageGame.ShowMessage("You lost a bet.");
					}
					// remove the bet ability
					StateMgr.instance.player.clearEffectGroup(GameDataMgr.instance.gameDataLoader.getAbility(abilityWin).stackGroup);
					// reset to default
					state = FIGHTER_STATE_WAITING;
				}
			} 
			// if for some reason the opponent is gone
			else {				
				state = FIGHTER_STATE_WAITING;
			}
   	 	}
	}
}
