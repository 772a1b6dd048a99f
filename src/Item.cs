/*
 * Describes one item type loaded as game data: combat stats, gold value, equip slot, stack size,
 * charges, attached ability and readable topics. Integer constants map the slot field to SLOT_DESC
 * names and the itemType field to weapon, ammo, armor and other categories. The is... predicates
 * classify an item by comparing against those constants or, for torches and fishing poles, by a
 * substring of its name. Price helpers derive merchant, sell and karma prices from goldValue, and
 * getEnabledTopics filters the item's topic ids through the topic data and the current player.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;  

public class Item {
	public string id;
    public string name;    
	public int slot; // equiped item location
	public int power;
	public float weaponSpeed;
	public int stackSize;
	public int totalCharges;
	public int goldValue;
    public int iconId;
	public bool isTwoHanded;
	public int itemType; // used for mapping skills
    public string modelName;
	public string animReady;
	public string animAttack;
	public float range;
	public string psAttackMode; // special case, like bow projectile obj
	public float weight;
    public string abilityId;
    public int abilitySkill;
    public string startQuestId = null;
    public ArrayList effectList; // effect id list
    public ArrayList topicList;

    public static List<Item> ListAll = new List<Item>();
	/// <summary>
	/// Indexed by the EQUIP_SLOT_ constants below, so its order must stay in step with them:
	/// SLOT_DESC[EQUIP_SLOT_PRIMARY] is "Primary" because both use index 2. There is no entry for
	/// EQUIP_SLOT_NONE (10).
	/// </summary>
	public static string[] SLOT_DESC = {"Chest", "Hands", "Primary", "Legs", "Neck", "Jewelry", "Secondary", "Feet", "Shoulders","Head"};
    // 0, 9 reserved for armor slots
    public static int EQUIP_SLOT_CHEST = 0;
	public static int EQUIP_SLOT_GLOVES = 1;
	public static int EQUIP_SLOT_PRIMARY = 2;
	public static int EQUIP_SLOT_PANTS = 3; // legs
	public static int EQUIP_SLOT_NECK = 4;
	public static int EQUIP_SLOT_RING = 5;
	public static int EQUIP_SLOT_SECONDARY = 6;
	public static int EQUIP_SLOT_BOOTS = 7; 
	public static int EQUIP_SLOT_SHOULDERS = 8;
    public static int EQUIP_SLOT_HEAD = 9;
	public static int EQUIP_SLOT_NONE = 10; // reserved--> the bag not as equipment
	
	/// <summary>
	/// Values 1 to 10 form the range isWeaponAny tests and 1 to 6 the range isMeleeWeapon tests, so
	/// renumbering these constants changes what those checks accept.
	/// </summary>
	public static int ITEM_TYPE_GENERIC = 0;
	public static int ITEM_TYPE_SIMPLE_WEAPON = 1; // hatchet, unarmed, club
	public static int ITEM_TYPE_SHORT_BLADE = 2;	// daggers, swords, claw
	public static int ITEM_TYPE_LONG_BLADE = 3; // 2h swords
	public static int ITEM_TYPE_AXE = 4;
	public static int ITEM_TYPE_BLUNT = 5; // maces, warhammers
	public static int ITEM_TYPE_STAFF = 6;
	public static int ITEM_TYPE_BOW = 7;
	public static int ITEM_TYPE_THROWN = 8; // thrown weapons
	public static int ITEM_TYPE_WEAPON_RESERVED09 = 9;
	public static int ITEM_TYPE_WEAPON_RESERVED10 = 10;
	public static int ITEM_TYPE_ARROWS = 11;
	public static int ITEM_TYPE_BOLTS = 12;
	public static int ITEM_TYPE_LIGHT_ARMOR = 13;
	public static int ITEM_TYPE_MEDIUM_ARMOR = 14;
	public static int ITEM_TYPE_HEAVY_ARMOR = 15;
	public static int ITEM_TYPE_ROBES = 16;
	public static int ITEM_TYPE_SHIELD = 17;
    public static int ITEM_TYPE_POISON = 18;
    
    // for merchant sell/buy
    public float getMerchantValuef()
    {
        // The merchant price is ten times the base gold value, then scaled by 0.1 for arrows:
        // arrows with goldValue 3 cost 30 * 0.1 = 3 each, while a sword with goldValue 3 costs 30.
        int sellValue = goldValue*10;
        if (isArrows())
        {
            return sellValue*.1f;
        }        
        return sellValue;
    }

    public int getMerchantValue(int quantityToPurchase)
    {
        float value = getMerchantValuef();
        // The cast truncates only after multiplying by the whole quantity, so rounding happens
        // once per purchase: a unit price of 0.3 for 5 units gives (int)1.5 = 1.
        return (int)(value * quantityToPurchase);
    }
    
    public float getSellValuef()
    {
        // Selling uses the plain goldValue, one tenth of the merchant price; arrows again get the
        // 0.1 factor, so arrows with goldValue 3 sell for 0.3 each.
        int sellValue = goldValue;
        if (isArrows())
        {
            return sellValue*.1f;
        }        
        return sellValue;
    }

    public int getSellValue(int quantityToSell)
    {
        float value = getSellValuef();
        return (int)(value * quantityToSell);
    }
    
    /// <summary>
    /// Karma prices reuse the sell value, not the merchant value, so an item with goldValue 4 costs
    /// 4 karma points against 40 gold.
    /// </summary>
    public int getKarmaValue(int quantityToPurchase)
    {
        float value = getSellValuef();
        return (int)(value * quantityToPurchase);
    }
    
    public bool isStackable()
    {
        if (stackSize > 1)
            return true;
        return false;
    }
    
    public bool isWeaponAny()
    {
        // Type values 1 through 10 inclusive, including both reserved weapon codes; arrows and
        // bolts (11, 12) do not count as weapons here.
        if (itemType >= ITEM_TYPE_SIMPLE_WEAPON && itemType <= ITEM_TYPE_WEAPON_RESERVED10)
            return true;
        return false;
    }
    
    public bool isMeleeWeapon()
    {
        // Simple weapons, short and long blades, axes, blunt weapons and staves (1 to 6); bows and
        // thrown weapons are excluded.
        if (itemType >= ITEM_TYPE_SIMPLE_WEAPON && itemType <= ITEM_TYPE_STAFF)
            return true;
        return false;
    }
        
    public bool isArmor()
    {
        // Robes and shields have their own type codes and are not counted as armor here.
        if (itemType == ITEM_TYPE_LIGHT_ARMOR ||
            itemType == ITEM_TYPE_MEDIUM_ARMOR ||
            itemType == ITEM_TYPE_HEAVY_ARMOR )
            return true;            
        return false;
    }
    
    public bool isShield()
    {
        if (itemType == ITEM_TYPE_SHIELD)
            return true;
        return false;
    }
    
    public bool isTorch()
    {
        // Classification is by display name: any name containing "Torch", compared
        // case-sensitively, matches regardless of itemType.
        if (name.Contains("Torch"))
        {
            return true;
        }
        return false;
    }  
    
    public bool isFishingPole()
    {
        if (name.Contains("Fishing Pole"))
        {
            return true;
        }
        return false;
    }  

    public float calcDPS()
    {
        // power is an int and weaponSpeed a float, so the division is done in floating point:
        // power 12 at speed 1.5 gives 8. A zero in either field returns 0, which also avoids
        // dividing by zero.
        if (weaponSpeed != 0 && power != 0)
        {
            return (power/weaponSpeed);
        }
        return 0;
    }
    
    public bool isBow()
    {
        if (itemType == ITEM_TYPE_BOW)
            return true;
        return false;
    }

    public bool isArrows()
    {
        if (itemType == ITEM_TYPE_ARROWS)
            return true;
        return false;
    }
    
    public bool isEquippable()
    {
        // Slots 0 to 9 are equipment; EQUIP_SLOT_NONE (10) and anything above it mean the item
        // stays in the bag.
        if (slot<EQUIP_SLOT_NONE)
            return true;
        return false;
    }
    
    public bool isReadable()
    {
        // Readable means the item carries at least one topic id.
        if (topicList.Count>0)
            return true;
        return false;
    }
    
    // equipable items that don't have slots
    public bool canAddToActionBar()
    {
        // Weapons and shields qualify by type alone; any other item qualifies only if it was
        // defined with charges.
        if (isWeaponAny())
            return true;
        if (isShield())
            return true;
        if (totalCharges>0)
            return true;
        return false;
    }
    
    // enchantment item
    public bool isRune()
    {
        // Runes are told apart from other bag items only by having effects; these effects are what
        // ItemSlotDetailInfo shows for an instance whose runeItemId names this item.
        if (slot == EQUIP_SLOT_NONE && effectList.Count>0)
            return true;
        return false;        
    }

    public string getAnimHit()
    {
        // Bows use the ranged hit animation; every other item, thrown weapons included, uses the
        // one-handed hit animation.
        if (isBow())
        {
            return ModelMgr.ANIM_HIT_RANGED;
        }
        return ModelMgr.ANIM_HIT_1H;
    }
    
    public ArrayList getEnabledTopics(string excludeId)
    {
        // This local list shadows the topicList field, which is why the loop below reaches the
        // field through this.topicList.
        ArrayList topicList = new ArrayList();
        
        foreach(string id in this.topicList)
        {
            // excludeId lets a caller drop the topic currently shown; with null, as passed by the
            // overload below, no real topic id is skipped.
            if (id == excludeId)
                continue;
            // Each topic is checked against the current player with a null NPC argument, since no
            // NPC takes part in reading an item.
            if (GameDataMgr.instance.gameDataLoader.getTopic(id).isEnabled(StateMgr.instance.player,null))
            {
                topicList.Add(id);
            }
        }
        return topicList;
    }
    
    public ArrayList getEnabledTopics()
    {
        return getEnabledTopics(null);
    }
}
