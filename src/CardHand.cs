/*
 * Holds a player's cards in the order they were added, in an untyped list; cards enter by drawing
 * from a Deck or by direct insertion, and leave by index.
 */
using System.Collections;

public class CardHand {
	public ArrayList listCards;
	
	public CardHand(){
		this.listCards = new ArrayList();
	}
	
	public int getNumCards(){
		return listCards.Count;
	}
	
	public bool isEmpty(){
		 if(getNumCards() < 1){
			return true;
		}
		return false;
	}
    
   	public Card drawCardFromDeck(Deck deckToDrawFrom){
		if(deckToDrawFrom.isEmpty()){
			return null;
		}
		Card cardToInsert = deckToDrawFrom.drawCard();
		insertCard(cardToInsert);		
		return cardToInsert;
	}
	
   /// <summary>
   /// Draws until the hand reaches desiredSize and returns false if the deck empties first, keeping
   /// the cards drawn so far; a hand of 2 with size 5 draws three cards.
   /// </summary>
   public bool drawUpToSize(int desiredSize, Deck deckToDrawFrom){
		int drawAmount = desiredSize - getNumCards();	
		if(drawAmount < 1){
			return true;
		}
		
		
		for(int i = 0; i < drawAmount; i++){
			if(deckToDrawFrom.isEmpty()){
				return false;
			}
			Card cardToInsert = deckToDrawFrom.drawCard();
			insertCard(cardToInsert);
		}		
		
		return true;
	}
	
	public void insertCard(Card card){
		this.listCards.Add(card);
	}
	
	public Card getCard(int index){
		return (Card)listCards[index];
	}
	
	/// <summary>
	/// An index at or past the end returns null rather than throwing; Deck.takeCardsFrom relies on
	/// that null to stop draining the hand.
	/// </summary>
	public Card removeCardAt(int index){
		if(getNumCards() <= index){
			return null;
		}
		Card card = (Card)listCards[index];
		listCards.RemoveAt(index);
		return card;
	}
}
