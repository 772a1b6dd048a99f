/*
 * Holds one inventory or equipment slot: an item instance and how many copies of it are stacked
 * there, with isEmpty kept in step by setItemData and popItemInstanceInternal.
 */
using UnityEngine;

public class ItemSlot  {

    public ItemInstance itemInstance;
    public int quantity; // if 0 slot is not filled
    public bool isEmpty;
    
	public ItemSlot() {
        itemInstance = null;
        quantity = 0;
        isEmpty = true;
    }
    
    public void setItemData(ItemInstance itemInstance, int quantity) {
        this.itemInstance = itemInstance;
        this.quantity = quantity;
        if (itemInstance != null)
        {
            isEmpty = false;
        }
        else
        {
            isEmpty = true;
        }
    }
    
    public void clear()
    {
        setItemData(null, 0);
    }
    
    // pops item instance from stack
    public ItemInstance popItemInstanceInternal()
    {
        if (isEmpty)
            return null;
          
        // Every copy in a stack shares one ItemInstance, so each pop returns the same object; at
        // zero the slot is flagged empty but keeps the reference.
        quantity--;
        if (quantity == 0)
        {
            isEmpty = true;
        }
        return itemInstance;
    }
}
