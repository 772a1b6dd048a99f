/*
 * Ordered card pile where drawing takes from the front and inserting appends to the back; it can
 * shuffle and absorb every card from another deck, a hand or a plain list.
 */
using System;
using UnityEngine;
using System.Collections;

public class Deck {	
	protected ArrayList listCards;
	
	public Deck(){
		this.listCards = new ArrayList();
	}
	
	public int getNumCards(){
		return listCards.Count;
	}
	
	public void insertCard(Card card){
		this.listCards.Add(card);
	}
	
	public void clear(){
		listCards.Clear();
	}
	
   	/// <summary>
   	/// Repeatedly removes a random remaining card (Range's upper bound is exclusive) and appends it
   	/// to a new list, so each card moves exactly once; an empty deck stays empty.
   	/// </summary>
   	public void shuffle(){	
		int sizeDeck = getNumCards();
		int numDecks = (sizeDeck * sizeDeck) / 2;
		ArrayList listCardsNew = new ArrayList();
		for(int i = 0; i < sizeDeck; i++){
			int numSlots = this.listCards.Count;
			int targetSlot = UnityEngine.Random.Range(0, numSlots);
			Card card = (Card)listCards[targetSlot];
			this.listCards.RemoveAt(targetSlot);
			listCardsNew.Add(card);
		}
		
		listCards = listCardsNew;
			
	}
    
	
	public bool isEmpty(){
		 if(getNumCards() < 1){
			return true;
		}
		return false;
	}
	
	public Card drawCard(){
		if(isEmpty()){
			return null;
		}
		
		Card cardDrawn = (Card)listCards[0];
		listCards.RemoveAt(0);
		return cardDrawn;
	}
	
	public void takeCardsFrom(Deck deck){
		Card card = deck.drawCard();
		while(card != null){
			insertCard(card);
			card = deck.drawCard();
		}
	}
	
	public void takeCardsFrom(CardHand hand){
		Card card = hand.removeCardAt(0);
		while(card != null){
			insertCard(card);
			card = hand.removeCardAt(0);
		}
	}
	
	/// <summary>
	/// Appends every entry, then empties the source list so the cards are not held in two places.
	/// </summary>
	public void takeCardsFrom(ArrayList listCards){
		foreach(Card card in listCards){
			insertCard(card);
		}	
		listCards.Clear();
	}
}
