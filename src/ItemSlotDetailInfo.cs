/*
 * Builds the seven text lines of an item tooltip into the info array, for an empty slot or an item
 * instance. fillInfo picks a layout by item category, in the fixed order weapon, armor, shield,
 * arrows, charged item, rune, anything else. Every layout writes all seven lines, so no text from
 * a previously shown item is left behind. It also records which line holds the ability name for
 * getIconIndexAnchor; that line and the charges line are indented by spaces sized from
 * iconPixelSpacing. Prices depend on isMerchant and isKarmaDetail.
 */
using UnityEngine;

public class ItemSlotDetailInfo
{
    public static int NUM_LINES = 7;
    public string[] info;
    /// <summary>
    /// Set by the caller before fillInfo; in merchant mode it switches prices from gold to karma
    /// points.
    /// </summary>
    public bool isKarmaDetail=false;
    
    GameDataLoader gameData=null;
    /// <summary>
    /// Line index computed by the last fillInfo call on an item; it describes whichever item was
    /// filled most recently.
    /// </summary>
    int iconAnchorIndex;
   
    public ItemSlotDetailInfo(GameDataLoader gameData)
    {
        info = new string[NUM_LINES];
        this.gameData = gameData;
    }
    
    public void fillInfo(ItemSlot slot, int slotId)
    {
        fillInfo(slot, false, slotId);
    }
    
    // if slot is empty, slotId must be a valid equipable slot
    public void fillInfo(ItemSlot slot, bool isMerchant, int slotId)
    {
        // Empty slots show a placeholder and, for equipment slots 0 to 9, the slot name on the
        // second line; all remaining lines are cleared.
        if (slot.isEmpty)
        {
            info[0] = "<empty slot>";
            int j=1;
            if (slotId < Item.EQUIP_SLOT_NONE)
            {
                info[j] = Item.SLOT_DESC[slotId];
                j++;
            }
            for (int i=j; i<NUM_LINES; i++)
            {
                info[i] = "";
            }
            return;
        }
        
        ItemInstance itemInstance = slot.itemInstance;
        fillInfo(itemInstance, isMerchant);
    }
    
    public void fillInfo(ItemInstance itemInstance, bool isMerchant)
    {   
        float iconPixelSpacing = GuiMgr.getPixelSpacing(136);
        Item item = itemInstance.item;
        info[0] = item.name;
        if (item.isWeaponAny())
        {
            info[1] = getEquipSlotDesc(item);
            info[2] = getWeightAndValue(item, isMerchant);
            info[3] = "Power: " + item.power + ", Speed: " + item.weaponSpeed.ToString("f1") + ", Range: " + item.range.ToString("f1");
            info[4] = getEffectInfo(itemInstance);
            if (item.totalCharges > 0)
            {
                Ability ability = gameData.getAbility(item.abilityId);
                // Any count above 100 is displayed as Unlimited; a count of exactly 100 still
                // prints as a number.
                if (itemInstance.currentCharges > 100)
                {
                    info[5] = getSpace(iconPixelSpacing) + "Charges: Unlimited";
                }
                else
                {
                    info[5] = getSpace(iconPixelSpacing) + "Charges: " + itemInstance.currentCharges;
                }
                info[6] = getSpace(iconPixelSpacing) + "Ability: " + ability.name;
            }
            else
            {
                info[5] = "";
                info[6] = "";
            }
        }
        else if (item.isArmor())
        {
            info[1] = getEquipSlotDesc(item);
            info[2] = getWeightAndValue(item, isMerchant);
            info[3] = "Defense: " + item.power;
            info[4] = getEffectInfo(itemInstance);
            info[5] = "";
            info[6] = "";
        }
        else if (item.isShield())
        {
            info[1] = getEquipSlotDesc(item);
            info[2] = getWeightAndValue(item, isMerchant);
            info[3] = "Defense: " + item.power;
            info[4] = getEffectInfo(itemInstance);
            info[5] = "";
            info[6] = "";
        }
        else if (item.isArrows())
        {
            info[1] = getEquipSlotDesc(item);
            info[2] = getWeightAndValue(item, isMerchant);
            info[3] = "Power: " + item.power;
            info[4] = getEffectInfo(itemInstance);
            info[5] = "";
            info[6] = "";
        }
        else if (item.totalCharges > 0)
        {
            Ability ability = gameData.getAbility(item.abilityId);
            info[1] = getWeightAndValue(item, isMerchant);
            if (itemInstance.currentCharges > 100)
            {
                info[2] = getSpace(iconPixelSpacing) + "Charges: Unlimited";
            }
            else
            {
                info[2] = getSpace(iconPixelSpacing) + "Charges: " + itemInstance.currentCharges;
            }
            info[3] = getSpace(iconPixelSpacing) + "Ability: " + ability.name;
            info[4] = "";
            info[5] = "";
            info[6] = "";
        }
        else if (item.isRune())
        {
            info[1] = getEquipSlotDesc(item);
            info[2] = getWeightAndValue(item, isMerchant);
            info[3] = "Item Enchantment";
            info[4] = getEffectInfo(itemInstance);
            info[5] = "";
            info[6] = "";
        }
        else
        {
            info[1] = getEquipSlotDesc(item);
            info[2] = getWeightAndValue(item, isMerchant);
            info[3] = getEffectInfo(itemInstance);
            info[4] = "";
            info[5] = "";
            info[6] = "";
        }
        
        if (itemInstance.item.totalCharges < 1)
        {
            iconAnchorIndex = 0;
        }
        else if (itemInstance.item.isWeaponAny())
        {
            iconAnchorIndex = NUM_LINES-1;
        }
        else
        {
            iconAnchorIndex = NUM_LINES-4;
        }
    }
    
    public int getIconIndexAnchor()
    {
        return iconAnchorIndex;
    }
    
    string getSpace(float pixelSize)
    {
        // numChars is a float and the loop runs while i is below it, so the count rounds up: if
        // pixelSize / CHAR_WIDTH were 14.25, numChars is 15.25 and 16 spaces are produced.
        float numChars = 1 + pixelSize/GuiMgr.CHAR_WIDTH;
        string str = "";
        for (int i=0; i<numChars; i++)
        {
            str += " ";
        }
        return str;
    }
    
    string getWeightAndValue(Item item, bool isMerchant)
    {
        // In merchant mode the line is a purchase cost for one unit, marked "each" for stackable
        // items; otherwise the sell value for one unit is shown.
        if (isMerchant)
        {
            string str=null;
            if (isKarmaDetail)
            {
                str = "Cost: " + item.getKarmaValue(1) + " Karma Points";
            }
            else
            {
                str = "Cost: " + item.getMerchantValue(1) + " gold";
            }
                
            if (item.stackSize>1)
            {
                str += " each";
            }
            return str;
        }
        return "Gold Value: " + item.getSellValue(1);
    }

    string getEffectInfo(ItemInstance itemInstance)
    {
        // Returns an empty line when there is neither an item effect nor an applied rune;
        // otherwise the item's own effect descriptions come first, then the rune item's, each
        // followed by a space.
        if (itemInstance.item.effectList.Count<1 && itemInstance.runeItemId == string.Empty )
            return "";
        string str="Effect: ";
        if (itemInstance.item.effectList.Count>0)
        {
            foreach(string effectId in itemInstance.item.effectList)
            {
                str += gameData.getEffect(effectId).getDesc() + " ";            
            }
        }
        
        if (itemInstance.runeItemId != string.Empty)
        {
            // The rune's effects are read from its Item definition, not stored on the instance.
            Item runeItem = gameData.getItem(itemInstance.runeItemId);
            foreach(string effectId in runeItem.effectList)
            {
                Effect e = gameData.getEffect(effectId);
                str += e.getDesc() + " ";
            }
        }
        return str;
    }
    
    string getEquipSlotDesc(Item item)
    {
        // not an equipable item has "none"
        if (item.slot >= Item.EQUIP_SLOT_NONE)
            return "Slot: None";
            
        string str = "Slot: ";
        // Equipment the player cannot use shows *Cannot Use* in place of the slot name.
        if (!StateMgr.instance.player.canUseItem(item))
        {
            str += " *Cannot Use*";  
        }
        else
        {
            str += Item.SLOT_DESC[item.slot];            
        }
        return str;
    }
    
    public static string getEquipSlotDesc(int slotId)
    {
        // No range check is done here: slotId must be 0 to 9, since SLOT_DESC has no entry for
        // EQUIP_SLOT_NONE.
        return "Slot: " + Item.SLOT_DESC[slotId];
    }
}
