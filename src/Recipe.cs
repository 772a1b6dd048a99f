/*
 * Crafting recipe stating which item it makes, at which station type and from which materials; it
 * can check an inventory for those materials and perform the craft.
 */
using System.Collections;
using System.Xml.Serialization;

public class Recipe {
	public static int CRAFT_STATION_TYPE_COOKING_FIRE = 1;
	public static int CRAFT_STATION_TYPE_FORGE = 2;
	public static int CRAFT_STATION_TYPE_WORK_TABLE = 3;

	public string id;
	public string name;
	public string itemId;
	public int craftStation;
	public ArrayList itemsRequired;
	
	
	public Recipe(){
		
	}
	
	public string getCraftStationDesc(){
		if(craftStation == CRAFT_STATION_TYPE_COOKING_FIRE){
			return "Cooking Fire";
		}
		else if(craftStation == CRAFT_STATION_TYPE_FORGE){
			return "Forge";
		}
		else if(craftStation == CRAFT_STATION_TYPE_WORK_TABLE){
			return "Work Table";
		}
		return string.Empty;
	}
	
	/// <summary>
	/// itemsRequired lists an id once per unit needed, so a list of ore, ore and wood requires two
	/// ore and one wood in the inventory.
	/// </summary>
	public bool verifyItemReqs(Inventory inventory){
		foreach(string reqItemId in itemsRequired){
			int reqNumMats = getItemReqQuantity(reqItemId);
			
			int numMatsInventory = inventory.getTotalItemQuantity(reqItemId);
			
			if(numMatsInventory < reqNumMats){
				return false;
			}
		}
		
		return true;
	}
	
	public int getItemReqQuantity(string id){
		int num = 0;
		foreach(string reqItemId in itemsRequired){
			if(id == reqItemId){
				num++;
			}
		}
		return num;
	}
	
	/// <summary>
	/// Fails only when the backpack has no empty slot; it does not check materials itself, so call
	/// verifyItemReqs first. Adds the product, then consumes one item per requirement entry.
	/// </summary>
	public bool create(GameDataLoader gameData, Inventory inventory){
		int firstSlot = inventory.findFirstEmptyBackpackSlot(0);
		if(firstSlot < 0){
			return false;
		}
		
		inventory.addItemInstance(new ItemInstance(gameData.getItem(this.itemId)));
		
		foreach(string reqItemId in itemsRequired){
			inventory.consumeItem(gameData.getItem(reqItemId));
			
		}
		
		return true;
	}
	
}
