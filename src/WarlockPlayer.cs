/*
 * One player's card state: draw pile, discard pile, hand, cards in play and health. The
 * constructor builds the piles and fills the draw deck; reset returns every card to the draw deck,
 * shuffles it and restores health, so health stays 0 until reset is first called. estimateValue
 * scores a card as a weight, with higher meaning more valuable.
 */
using UnityEngine;
using System.Collections;

public class WarlockPlayer {
	public int m_Id;
	public int m_DeckType;
	public Deck drawDeck;
	public Deck discardDeck;
	public CardHand hand;
	public ArrayList listCardsInPlay;
	
	public int health;
	public int MAX_HEALTH = 25;

//general purpose function to determine a weight for a card (higher number = more valuable)
	public int estimateValue(WarlockCard card, GameBoard board, int randomVariance){
		// Attack and defense each count once per turn of duration: a Fire Servant (attack 2,
		// defense 1, duration 2) scores 4 + 2 = 6 before the random part.
		int estimate = 0;

		if(card.attack > 0){
			estimate += (card.attack * card.totalDuration);
		}
	
		if(card.defense > 0){
			estimate += (card.defense * card.totalDuration);
		}		
		
		if(card.special == WarlockCard.WarlockCardSpecial.DIRECT_DAMAGE){
			
		}
		else if(card.special == WarlockCard.WarlockCardSpecial.DIRECT_HEAL){
			
		}
		else if(card.special == WarlockCard.WarlockCardSpecial.REMOVE_OPPONENT_ATTACKERS){
			// Removal cards add their data value on top of any attack and defense score.
			estimate += card.dataSpecial;
		}
		else if(card.special == WarlockCard.WarlockCardSpecial.REMOVE_OPPONENT_DEFENDERS){
			estimate += card.dataSpecial;
		}
		else if(card.special == WarlockCard.WarlockCardSpecial.CLEAR_BOARD){
			estimate += -10;//bad mojo to clearboard unless it turns the tide, a hand of clearboard may save a low health somewhere
		}	
		
		//slight random variance to prevent same results based on same situation
		estimate+= Random.Range(0, randomVariance);
		
		return estimate;
	}

	public WarlockPlayer(int id, int deckType){				
		m_Id = id;
		m_DeckType = deckType;
		
		drawDeck = new Deck();
		discardDeck = new Deck();
		hand = new CardHand();
		
		listCardsInPlay = new ArrayList();
		
		fillDeck(deckType);
	}
	
	public void reset(){
		health = MAX_HEALTH;
		
		// Drains the discard pile and the hand until they are empty and clears the in-play list
		// into the draw deck, then shuffles the combined deck.
		drawDeck.takeCardsFrom(discardDeck);
		drawDeck.takeCardsFrom(hand);
		drawDeck.takeCardsFrom(listCardsInPlay);
		drawDeck.shuffle();
	}
	
	/// <summary>
	/// Builds a 34-card draw deck: 10 fire creatures, 8 direct-damage cards, 12 ice cards and 4
	/// heals.
	/// </summary>
	private void fillDeck(int deckType){
		for(int i = 0; i < 4; i++){
			// Arguments are icon, name, duration, attack and defense.
			drawDeck.insertCard(new WarlockCard(236, "Fire Servant", 2, 2, 1));
		}
		for(int i = 0; i < 4; i++){
			drawDeck.insertCard(new WarlockCard(236, "Fire Elemental", 3, 3, 0));
		}
		for(int i = 0; i < 2; i++){
			drawDeck.insertCard(new WarlockCard(236, "Fire King", 1, 6, 0));
		}
		
		for(int i = 0; i < 5; i++){
			WarlockCard wc = new WarlockCard(227, "Flame Burst", 1);
			wc.setSpecial(WarlockCard.WarlockCardSpecial.DIRECT_DAMAGE, 3);
			drawDeck.insertCard(wc);
		}
		
		for(int i = 0; i < 2; i++){
			WarlockCard wc = new WarlockCard(227, "Flame Axe", 1);
			wc.setSpecial(WarlockCard.WarlockCardSpecial.DIRECT_DAMAGE, 5);
			drawDeck.insertCard(wc);
		}
		
		for(int i = 0; i < 1; i++){
			WarlockCard wc = new WarlockCard(227, "Flame Maul", 1);
			wc.setSpecial(WarlockCard.WarlockCardSpecial.DIRECT_DAMAGE, 7);
			drawDeck.insertCard(wc);
		}
		
		
		for(int i = 0; i < 4; i++){
			drawDeck.insertCard(new WarlockCard(237, "Ice Fledgling", 3, 1, 2));
		}		
		for(int i = 0; i < 4; i++){
			drawDeck.insertCard(new WarlockCard(237, "Ice Elemental", 3, 2, 1));			
		}
		for(int i = 0; i < 4; i++){
			drawDeck.insertCard(new WarlockCard(239, "Barrier of Ice", 3, 0, 3));
		}
		
		
		
		for(int i = 0; i < 4; i++){
			
			WarlockCard wc = new WarlockCard(226, "Healing Salve", 1);
			wc.setSpecial(WarlockCard.WarlockCardSpecial.DIRECT_HEAL, 3);
			drawDeck.insertCard(wc);
		}
	}
}
