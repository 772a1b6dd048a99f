/*
 * Rolls a loot table. Each referenced loot slot is tried once with its own percent chance, and a
 * success picks one item id from it and adds that id once per unit of the generated quantity. Gold
 * is rolled separately by generateLootGold.
 */
using UnityEngine;
using System.Collections;

public class Loot  {
    public string id;
    public string name;
    public int minGold;
    public int maxGold;
    public ArrayList lootSlotList; // list of loot slot ids
	
	public Loot() {
	}
	
	public ArrayList generateLootItems(GameDataLoader gameData)
    {
        ArrayList lootList = new ArrayList();
        
        foreach(string lootSlotId in lootSlotList)
        {
            LootSlot lootSlot = gameData.getLootSlot(lootSlotId);
            // Random.Range with int arguments excludes the upper bound, so this draws 1 to 100: a
            // slot with percent 30 passes on 1 to 30, a 30% chance, and percent 100 always passes.
            int randInt = UnityEngine.Random.Range(1, 101);
            if (randInt > lootSlot.percent)
                continue; // skip if not success percent
            if (lootSlot.filterUnusable)
            {
                // make sure the player can use at least one item
                ArrayList usableItemList = new ArrayList();
                foreach(string lootItemId in lootSlot.itemList)
                {
                    if (StateMgr.instance.player.canUseItem(gameData.getItem(lootItemId)))
                    {
                        usableItemList.Add(lootItemId);
                    }
                }
                
                // If the player can use none of the items, this slot yields nothing even though
                // its percent roll passed.
                if (usableItemList.Count>0)
                {
                    randInt = UnityEngine.Random.Range(0, usableItemList.Count);
                    string lootItemId = (string)usableItemList[randInt];
                    int quantity = generateQuantity(gameData, lootSlot, lootItemId);
                    for (int i=0; i<quantity; i++)
                        lootList.Add(lootItemId);
                }
            }
            else
            {
                // fully random
                randInt = UnityEngine.Random.Range(0, lootSlot.itemList.Count);
                string lootItemId = (string)lootSlot.itemList[randInt];
                int quantity = generateQuantity(gameData, lootSlot, lootItemId);
                for (int i=0; i<quantity; i++)
                    lootList.Add(lootItemId);
            }
        }
        return lootList;
    }
    
    int generateQuantity(GameDataLoader gameData, LootSlot lootSlot, string itemId)
    {
        // Quantity is the slot's stackQuantity capped by the item's stackSize: stackQuantity 20
        // with stackSize 10 gives 10, and stackQuantity 0 or 1 gives a single item.
        if (lootSlot.stackQuantity <= 1)
            return 1;
            
        Item item = gameData.getItem(itemId);
        if (item.stackSize<lootSlot.stackQuantity)
            return item.stackSize;
        return lootSlot.stackQuantity;
    }
    
    public int generateLootGold()
    {
        // Both bounds are inclusive because the int upper bound is exclusive: minGold 5 and
        // maxGold 10 yield 5 to 10.
        return UnityEngine.Random.Range(minGold, maxGold+1);
    }
}
