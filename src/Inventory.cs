/// <summary>
/// Keeps an actor's gold and a fixed array of item slots: indices from Item.EQUIP_SLOT_CHEST to
/// Item.EQUIP_SLOT_HEAD are equipment, and indices from Item.EQUIP_SLOT_NONE upward form the
/// backpack, divided into bags of SLOTS_PER_BAG. Placing, removing, swapping or using up an item in
/// an equipment slot calls the owning ActorBase to unequip the old item, equip the new one and
/// report the slot change. Stack size lives in ItemSlot.quantity, while charges and the rune id
/// live on the ItemInstance. saveToStream and loadFromStream share one slot-ordered layout.
/// </summary>
public class Inventory {
	public ItemSlot[] slot;			//Array of n slots
	public int gold;				//Amount of gold that owner is carrying

	private ActorBase actorBase;//Owner of this inventory
	private bool enablePut;		//When this is set inventory can be manipulated

	public static int NUM_BAGS = 3;
	public static int SLOTS_PER_BAG = 12;
	/// <summary>
	/// With 10 equipment slots this leaves a 36-slot backpack, exactly NUM_BAGS times SLOTS_PER_BAG
	/// (3 x 12).
	/// </summary>
	public static int INVENTORY_SIZE = 46;
	public static int NUM_EQUIP_SLOTS = 10;
	//Backpack is the entire inventory minus the equipment slots
	public static int BACKPACK_SIZE = INVENTORY_SIZE - NUM_EQUIP_SLOTS;

	public Inventory() {
		slot = new ItemSlot[INVENTORY_SIZE];
		for(int i=0; i<INVENTORY_SIZE; i++) slot[i] = new ItemSlot();
		gold = 0;
		enablePut = false;
	}

	public void setOwner(ActorBase actorBase) {
		this.actorBase = actorBase;
	}

	public void setEnablePut(bool b) {
		enablePut = b;
	}

	public bool canPut() {
		return enablePut;
	}

	public ActorBase getOwner() {
		return actorBase;
	}

	/// <summary>
	/// Writes gold, then the occupied-slot count, then for each slot in index order a 0 if it is
	/// empty or a record if it is not, stopping after the last record. Items only in slots 2 and 5
	/// give 0, 0, record, 0, 0, record. loadFromStream must read the fields in this exact order.
	/// </summary>
	public void saveToStream(FileWriteStream stm) {
		stm.writeInt(gold);
		int numItemSlots = getTotalItemSlotCount();
		stm.writeInt(numItemSlots);
		if(numItemSlots > 0) {
			int cnt=0;
			for(int i=0; i<INVENTORY_SIZE; i++) {
				if(slot[i].isEmpty) {
					stm.writeInt(0);
				} else {
					stm.writeInt(slot[i].quantity);
					stm.writeString(slot[i].itemInstance.item.id);
					stm.writeInt(slot[i].itemInstance.currentCharges);
					stm.writeInt(slot[i].itemInstance.onAttackCharges);
					// The loader tests the same condition to know whether these two fields follow.
					if(slot[i].itemInstance.onAttackCharges > 0) {
						stm.writeString(slot[i].itemInstance.abilityOnAttack.id);
						stm.writeInt(slot[i].itemInstance.onAttackAbilitySkill);
					}
					stm.writeString(slot[i].itemInstance.runeItemId);
					cnt++;
					if(cnt == numItemSlots) break;
				}
			}
		}

	}

	/// <summary>
	/// Clears first, which unequips current gear from the owner; then a positive quantity means a
	/// record follows, so each item returns to its saved index.
	/// </summary>
	public void loadFromStream(int saveVersion, FileReadStream stm) {
		clear();
		gold = stm.readInt();
		int itemSlotCnt = stm.readInt();
		if(itemSlotCnt > 0) {
			int cnt=0;
			for(int i=0; i<INVENTORY_SIZE; i++) {
				int qty = stm.readInt();
				if(qty > 0) {
					string itemName = stm.readString();
					int currentCharges = stm.readInt();

					ItemInstance itemInstance = new ItemInstance(StateMgr.instance.gameData.getItem(itemName));
					// Equipment still triggers the equip callback, but with applyEffects false;
					// quantity is set next because setItemAtSlot does not touch it.
					setItemAtSlot(itemInstance, i, false);
					slot[i].quantity = qty;
					slot[i].itemInstance.currentCharges = currentCharges;
					slot[i].itemInstance.onAttackCharges = stm.readInt();
					if(slot[i].itemInstance.onAttackCharges > 0) {
						slot[i].itemInstance.abilityOnAttack = StateMgr.instance.gameData.getAbility(stm.readString());
						slot[i].itemInstance.onAttackAbilitySkill = stm.readInt();
					}
					slot[i].itemInstance.runeItemId = stm.readString();

					cnt++;
					if(cnt == itemSlotCnt) break;
				}
			}
		}
	}

	/// <summary>
	/// For a player owner the same amount, negative too, is added to the gold-acquired achievement
	/// counter.
	/// </summary>
	public void addGold(int gold) {
		this.gold += gold;

		if(actorBase != null && actorBase.isPlayer()) {
			Achievement ach = actorBase.asPlayer().achievementMgr.getAchievement(Achievement.ACHIEVEMENT_GOLD_ACQUIRED, true);
			ach.quantity += gold;
		}
	}

	public int addItemInstance(ItemInstance itemInstance) {
		return addItemInstance(itemInstance, true);
	}

	/// <summary>
	/// Returns the chosen slot, or -1 if nothing fits; with enableAdd false it only reports where
	/// the item would go. A stackable item first adds one unit to the first same-id backpack stack
	/// below stackSize, keeping that slot's existing instance; otherwise it takes the first empty
	/// backpack slot. Equipment slots are never used.
	/// </summary>
	public int addItemInstance(ItemInstance itemInstance, bool enableAdd) {
		Item item = itemInstance.item;
		//Search list of stackable items
		if(item.isStackable()) {
			//Currently only add to backpack
			for(int i=Item.EQUIP_SLOT_NONE; i<INVENTORY_SIZE; i++) {
				if(!slot[i].isEmpty && slot[i].itemInstance.item.id == item.id && slot[i].quantity < item.stackSize) {
					if(enableAdd) {
						slot[i].quantity++;
					}
					return i;
				}
			}
		}

		//Search list for an empty slot
		for(int i=Item.EQUIP_SLOT_NONE; i<INVENTORY_SIZE; i++) {
			if(slot[i].isEmpty) {
				if(enableAdd) {
					slot[i].setItemData(itemInstance, 1);
				}
				return i;
			}
		}
		//Unable to add item
		return -1;
	}

	/// <summary>
	/// Unequips before clearing so the owner still receives the instance.
	/// </summary>
	public void removeItemAtSlot(int slotId) {
		if(!slot[slotId].isEmpty && actorBase != null && isEquipSlot(slotId)) {
			actorBase.onUnequipItemInstance(slot[slotId].itemInstance);
		}
		slot[slotId].clear();
	}

	public ItemSlot getItemSlot(int slotId) {
		return slot[slotId];
	}

	public ItemInstance getItemInstance(int slotId) {
		return slot[slotId].itemInstance;
	}

	public bool isEquipSlot(int slotId) {
		if(slotId >= Item.EQUIP_SLOT_CHEST && slotId <= Item.EQUIP_SLOT_HEAD) return true;
		return false;
	}

	public bool isArmorSlot(int slotId) {
		if(slotId == Item.EQUIP_SLOT_CHEST) return true;
		if(slotId == Item.EQUIP_SLOT_GLOVES) return true;
		if(slotId == Item.EQUIP_SLOT_PANTS) return true;
		if(slotId == Item.EQUIP_SLOT_BOOTS) return true;
		return false;
	}

	public bool isModelSlot(int slotId) {
		if(slotId == Item.EQUIP_SLOT_PRIMARY || slotId == Item.EQUIP_SLOT_SECONDARY || slotId == Item.EQUIP_SLOT_NECK || slotId == Item.EQUIP_SLOT_HEAD || slotId == Item.EQUIP_SLOT_SHOULDERS) return true;
		return false;
	}

	public bool isWeaponSlot(int slotId) {
		if(slotId == Item.EQUIP_SLOT_PRIMARY) return true;
		return false;
	}

	//Swap slots, while doing so - handle equipping and applying item effects correctly
	public void swapItemSlots(int slotId1, int slotId2) {

		//Make the swap
		ItemSlot temp = getItemSlot(slotId1);
		// Whole ItemSlot objects are exchanged, so quantity moves with the item.
		slot[slotId1] = getItemSlot(slotId2);
		slot[slotId2] = temp;

		// After the swap, slotId2 holds what left slotId1, so that item is unequipped; the slot
		// change is reported even if slotId1 is now empty. When both are equipment slots, each
		// side runs its own pass.
		if(isEquipSlot(slotId1) && actorBase != null) {
			//Unequip previously equipped item
			if(!slot[slotId2].isEmpty) {
				actorBase.onUnequipItemInstance(slot[slotId2].itemInstance);
			}

			//Equip newly switched item
			if(!slot[slotId1].isEmpty) {
				actorBase.onEquipItemInstance(slot[slotId1].itemInstance, true);
			}

			//Do anything that needs to be done when the item is equipped
			actorBase.onEquippedSlotChange(slotId1);
		}

		if(isEquipSlot(slotId2) && actorBase != null) {

			//Unequip previously equipped item
			if(!slot[slotId1].isEmpty) {
				actorBase.onUnequipItemInstance(slot[slotId1].itemInstance);
			}

			//Equip newly switched item
			if(!slot[slotId2].isEmpty) {
				actorBase.onEquipItemInstance(slot[slotId2].itemInstance, true);
			}

			//Do anything that needs to be done when the item is equipped
			actorBase.onEquippedSlotChange(slotId2);
		}
	}

	public void setItemAtSlot(ItemInstance itemInstance, int slotId) {
		setItemAtSlot(itemInstance, slotId, true);
	}

	/// <summary>
	/// Replaces the instance but not the quantity, so callers that need a count set it themselves;
	/// applyEffects is passed through to the owner's equip callback.
	/// </summary>
	public void setItemAtSlot(ItemInstance itemInstance, int slotId, bool applyEffects) {
		// The previous occupant is unequipped only for equipment slots with an owner.
		if(!slot[slotId].isEmpty && actorBase != null && isEquipSlot(slotId)) {
			actorBase.onUnequipItemInstance(slot[slotId].itemInstance);
		}
		slot[slotId].itemInstance = itemInstance;
		slot[slotId].isEmpty = false;
		if(isEquipSlot(slotId) && actorBase != null) {
			actorBase.onEquipItemInstance(slot[slotId].itemInstance, applyEffects);

			//Do anything that needs to be done when the item is equipped
			actorBase.onEquippedSlotChange(slotId);
		}
	}

	/// <summary>
	/// Goes through removeItemAtSlot so equipped items are unequipped from the owner.
	/// </summary>
	public void clear() {
		for(int i=0; i<INVENTORY_SIZE; i++) {
			removeItemAtSlot(i);
		}
		gold = 0;
	}
	
	/// <summary>
	/// Unlike hasItems, carried gold alone makes this false.
	/// </summary>
	public bool isEmpty() {
		if(gold != 0) return false;
		for(int i=0; i<INVENTORY_SIZE; i++) {
			if(!slot[i].isEmpty) return false;
		}
		return true;
	}

	public bool hasItems() {
		for(int i=0; i<INVENTORY_SIZE; i++) {
			if(!slot[i].isEmpty) return true;
		}
		return false;
	}

	/// <summary>
	/// Counts occupied slots, not units: a stack of 20 counts once. saveToStream uses it as its
	/// record count.
	/// </summary>
	public int getTotalItemSlotCount() {
		int cnt=0;
		for(int i=0; i<INVENTORY_SIZE; i++) {
			if(!slot[i].isEmpty) cnt++;
		}
		return cnt;
	}

	/// <summary>
	/// Only backpack melee weapons whose item.slot is EQUIP_SLOT_PRIMARY qualify; calcDPS must
	/// exceed 0 and beat the best so far, so ties keep the earlier slot.
	/// </summary>
	public int findBestMeleeWeaponInBackpack() {
		int bestSlotId = -1;
		float bestWeaponDamageValue = 0;

		for(int i=Item.EQUIP_SLOT_NONE; i<INVENTORY_SIZE; i++) {
			if(!slot[i].isEmpty && slot[i].itemInstance.item.isMeleeWeapon()) {
				float dmg = slot[i].itemInstance.item.calcDPS();
				if(dmg > bestWeaponDamageValue && slot[i].itemInstance.item.slot == Item.EQUIP_SLOT_PRIMARY) {
					bestSlotId = i;
					bestWeaponDamageValue = dmg;
				}
			}
		}
		return bestSlotId;
	}

	/// <summary>
	/// Falls back to the whole backpack when the preferred bag is full; returns -1 only when every
	/// backpack slot is taken.
	/// </summary>
	public int findFirstEmptyBackpackSlot(int preferBag) {
		int first = getBagStartIndex(preferBag);
		int last = getBagEndIndex(preferBag);
		for(int i=first; i<=last; i++) {
			if(slot[i].isEmpty) return i;
		}
        
		for(int i=Item.EQUIP_SLOT_NONE; i<INVENTORY_SIZE; i++) {
			if(slot[i].isEmpty) return i;
		}
		return -1;
    }

	public int findFirstEmptyBagSlot(int bag) {
		int first = getBagStartIndex(bag);
		int last = getBagEndIndex(bag);
		for(int i=first; i<=last; i++) {
			if(slot[i].isEmpty) return i;
		}
		return -1;
	}

	public int getTotalItemQuantityInBackpack(string itemId) {
		int cnt = 0;
		for(int i=Item.EQUIP_SLOT_NONE; i<INVENTORY_SIZE; i++) {
			if(!slot[i].isEmpty && slot[i].itemInstance.item.id == itemId) {
				cnt += slot[i].quantity;
			}
		}
		return cnt;
	}

	/// <summary>
	/// Sums every matching slot, equipment included, so split stacks add up; the backpack variant
	/// skips equipment slots.
	/// </summary>
	public int getTotalItemQuantity(string itemId) {
		int cnt = 0;
		for(int i=0; i<INVENTORY_SIZE; i++) {
			if(!slot[i].isEmpty && slot[i].itemInstance.item.id == itemId) {
				cnt += slot[i].quantity;
			}
		}
		return cnt;
	}

	public bool hasItem(string itemId) {
		for(int i=0; i<INVENTORY_SIZE; i++) {
			if(!slot[i].isEmpty && slot[i].itemInstance.item.id == itemId) {
				return true;
			}
		}
		return false;
	}

	public int findItem(Item item) {
		for(int i=0; i<INVENTORY_SIZE; i++) {
			if(!slot[i].isEmpty && slot[i].itemInstance.item.id == item.id) {
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Only the first slot matching the item id is examined; a non-stackable item there needs at
	/// least one charge.
	/// </summary>
	public bool canUseItem(Item item) {
		int slotId = findItem(item);
		if(slotId < 0) return false;

		if(item.isStackable()) {
			return true;
		} else {
			if(slot[slotId].itemInstance.currentCharges < 1) return false;
			return true;
		}
	}
	
	/// <summary>
	/// A stackable item loses one unit from the first matching slot, and an equipment slot emptied
	/// this way is unequipped. A non-stackable item spends one charge instead and returns false
	/// when none are left.
	/// </summary>
	public bool onUseItem(Item item) {
		int slotId = findItem(item);
		if(slotId < 0) return false;

		if(item.isStackable()) {
			ItemInstance itemInstance = slot[slotId].popItemInstanceInternal();
			if(slot[slotId].quantity < 1 && isEquipSlot(slotId)) {
				actorBase.onUnequipItemInstance(itemInstance);
				actorBase.onEquippedSlotChange(slotId);
			}
		} else {
			if(slot[slotId].itemInstance.currentCharges < 1) return false;
			slot[slotId].itemInstance.currentCharges--;
		}

		return true;
	}
	
	/// <summary>
	/// Removes one unit whatever the charges; returns false only when no slot holds the item.
	/// </summary>
	public bool consumeItem(Item item) {
		int slotId = findItem(item);
		if(slotId < 0) return false;
		
		ItemInstance itemInstance = slot[slotId].popItemInstanceInternal();
		if(slot[slotId].quantity < 1 && isEquipSlot(slotId)) {
			actorBase.onUnequipItemInstance(itemInstance);
			actorBase.onEquippedSlotChange(slotId);
		}
		return true;
	}
	
	public bool consumeItem(int slotId) {
		ItemInstance itemInstance = slot[slotId].popItemInstanceInternal();
		if(slot[slotId].quantity < 1 && isEquipSlot(slotId)) {
			actorBase.onUnequipItemInstance(itemInstance);
			actorBase.onEquippedSlotChange(slotId);
		}
		return true;
	}
	
	/// <summary>
	/// Returns the popped instance, unequipping it when an equipment slot is left empty.
	/// </summary>
	public ItemInstance takeItem(int slotId) {
		ItemInstance itemInstance = slot[slotId].popItemInstanceInternal();
		if(slot[slotId].quantity < 1 && isEquipSlot(slotId)) {
			actorBase.onUnequipItemInstance(itemInstance);
			actorBase.onEquippedSlotChange(slotId);
		}
		return itemInstance;
	}

	public bool hasGold(int amount) {
		if(gold >= amount) return true;
		return false;
	}

	/// <summary>
	/// Truncates then adds one, so 2.5 needs 3 gold and 3.0 needs 4, which is stricter than the int
	/// overload.
	/// </summary>
	public bool hasGold(float amountFloat) {
		int amount = (int)amountFloat + 1;
		if(gold >= amount) return true;
		return false;
	}

	/// <summary>
	/// Bags sit back to back from Item.EQUIP_SLOT_NONE: bag 1 spans EQUIP_SLOT_NONE+12 to
	/// EQUIP_SLOT_NONE+23.
	/// </summary>
	public int getBagStartIndex(int bagId) {
		int firstIndexBag0 = Item.EQUIP_SLOT_NONE;
		int startIndex = firstIndexBag0 + bagId*SLOTS_PER_BAG;
		return startIndex;
	}

	public int getBagEndIndex(int bagId) {
		return getBagStartIndex(bagId) + SLOTS_PER_BAG-1;
	}

	/// <summary>
	/// Uses swapItemSlots, so moving out of an equipment slot unequips the item; returns false for
	/// an empty source or a full bag.
	/// </summary>
	public bool moveSlotToBag(int bagId, int slotId) {
		if(slot[slotId].isEmpty) return false;
		
		int firstEmptyInBag = findFirstEmptyBagSlot(bagId);
		
		if(firstEmptyInBag < 0) return false;
		
		swapItemSlots(slotId, firstEmptyInBag);
		return true;
	}

	/// <summary>
	/// Searches only the backpack and skips weapons, armor, arrows and shields.
	/// </summary>
	public int findPickpocketItemSlot() {
		for(int i=Item.EQUIP_SLOT_NONE; i<INVENTORY_SIZE; i++) {
			//Skip empty slots
			if(slot[i].isEmpty) continue;
			Item item = slot[i].itemInstance.item;
			//Don't pick pocket restricted items
			if(item.isWeaponAny()) continue;
			if(item.isArmor()) continue;
			if(item.isArrows()) continue;
			if(item.isShield()) continue;
			return i;
		}
		return -1;
	}
	
	/// <summary>
	/// The cap of 101, combined with the exclusive upper bound of Random.Range, takes 1 to 100
	/// gold. With 50 gold it takes 1 to 49, and with exactly 1 gold Range(1,1) returns 1.
	/// </summary>
	public int onPickpocketGold() {
		if(gold < 1) return 0;

		int maxGold = gold;

		if(maxGold > 101) maxGold = 101;

		int takenGold = UnityEngine.Random.Range(1, maxGold); //Inclusive to exlusive [1-max)

		gold -= takenGold;
		if(gold < 0) gold=0;

		return takenGold;
	}

}
