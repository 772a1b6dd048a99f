/*
 * Card with attack, defense, a duration in turns and an optional special effect carrying one data
 * value. Its hooks record the owning player when drawn, restart the duration when played, and
 * count it down at the end of each of that player's turns.
 */
using UnityEngine;

public class WarlockCard : Card {
	public int iconId;
	public string cardName;
	public int attack;
	public int defense;
	public int totalDuration;
	/// <summary>
	/// dataSpecial supplies the effect's amount, such as the damage dealt or healed.
	/// </summary>
	public WarlockCardSpecial special;
	public int dataSpecial;
	private string desc;
	
	public int currentDuation;
	public int m_PlayerId;
	
	public enum WarlockCardSpecial{
		NONE,
		DIRECT_DAMAGE,
		DIRECT_HEAL,
		REMOVE_OPPONENT_ATTACKERS,
		REMOVE_OPPONENT_DEFENDERS,
		REMOVE_OPPONENT_ALL,
		REMOVE_PLAYER_DEFENDERS,
		REMOVE_PLAYER_ATTACKERS,
		CLEAR_BOARD,
		PLAY_BONUS_CARDS,
		DRAW_BONUS_CARDS
	}
	
	
	public WarlockCard(int iconId, string cardName, int totalDuration){
		this.iconId = iconId;
		this.cardName = cardName;
		this.totalDuration = totalDuration;
		this.special = WarlockCardSpecial.NONE;
	}
	
	public WarlockCard(int iconId, string cardName, int totalDuration, int attack, int defense){
		this.iconId = iconId;
		this.cardName = cardName;
		this.totalDuration = totalDuration;
		this.attack = attack;
		this.defense = defense;
		this.special = WarlockCardSpecial.NONE;
	}
	
	public void setSpecial(WarlockCardSpecial special, int dataSpecial){
		this.special = special;
		this.dataSpecial = dataSpecial;
	}

	/// <summary>
	/// Rebuilds the text on each call and keeps a copy in desc.
	/// </summary>
	public string getDesc(){
		desc = calcDesc();
		return desc;
	}

	public bool isAttacker(){
		if(this.attack > 0){
			return true;
		}
		return false;
	}
	
	public bool isDefender(){
		if(this.defense > 0){
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Only the heal and damage specials are described. Example: attack 2, defense 1 and duration 2
	/// give Attack: 2, Defense: 1 and Duration: 2 turns on three lines.
	/// </summary>
	private string calcDesc(){
		string desc = string.Empty;
		
		if(attack > 0){
			desc += "Attack: " + attack + "\n";
		}
		if(defense > 0){
			desc += "Defense: " + defense + " \n";
		}
		if(special == WarlockCardSpecial.DIRECT_HEAL){
			desc += "Heals " + dataSpecial + " damage\n";
		}
		else if(special == WarlockCardSpecial.DIRECT_DAMAGE){
			desc += "Deals " + dataSpecial + " damage to your opponent\n";
		}
		
		desc += "Duration: " + totalDuration + " turns"; 
		
		return desc;
	}

	

	
	public override void onCardDrawn(int playerId){
		this.m_PlayerId = playerId;
	}
	
	/// <summary>
	/// Restarts the countdown; for example, duration 3 reaches 0 after its owner's third turn end.
	/// </summary>
	public override void onCardPlayed(){
		this.currentDuation = this.totalDuration;
	}
	
	public override void onCardRemovedFromPlay(){
	}
	
	public override void onCardDiscarded(){
	}
	
	public override void onTurnStarted(int playerId){
	}
	
	public override void onTurnEnded(int playerId){
		if(playerId == m_PlayerId){//only player who placed card can decrement the counter
			this.currentDuation--;
		}
	}
}
