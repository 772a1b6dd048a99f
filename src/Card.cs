/*
 * Base card with type and value fields and empty virtual hooks for draw, play, removal, discard
 * and turn events.
 */
using UnityEngine;

//base card class
public class Card {
	public int type;
	public int value;
	
	public Card(){
		
	}
	
	public virtual void onCardDrawn(int playerId){
		
	}
	
	public virtual void onCardPlayed(){
	}
	
	public virtual void onCardRemovedFromPlay(){
	}
	
	public virtual void onCardDiscarded(){
	}
	public virtual void onTurnStarted(int playerId){
	}
	
	public virtual void onTurnEnded(int playerId){
	}
}
