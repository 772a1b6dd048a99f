/*
 * Holds one loot roll's percent chance, candidate item ids and stack quantity.
 */
using UnityEngine;
using System.Collections;

public class LootSlot  {
	public string id;
	public string name;
	public int percent;
    public bool filterUnusable;
    public int stackQuantity;
    public ArrayList itemList;
	
	public LootSlot() {
	}
}
