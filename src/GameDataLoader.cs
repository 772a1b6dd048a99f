/*
 * Reads a binary game-data resource into one id-keyed table of game objects, and builds texture
 * and material resource paths from the texture detail option and equipment slots. readGameData
 * first reads a header of global values and empties several static type lists. It then walks typed
 * sections, decoding each record with its type's read method, storing it in htData under its id
 * and, for some types, adding it to static lists. After the stream is closed, NPCs are linked to
 * the quests they end and the topics they own. The get methods cast htData lookups back to their
 * types, and readTextData reflows text through splitText and parseLine.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class GameDataLoader
{
	/// <summary>
	/// Reader over the stream being parsed. It is set at the start of readGameData(MemoryStream)
	/// and used by every read helper, so the helpers only work during that call.
	/// </summary>
	private BinaryReader br;
	/// <summary>
	/// Holds every loaded object keyed by its id and is rebuilt by each readGameData call. All
	/// types share one key space, so a later record with the same id replaces an earlier one, even
	/// one of another type.
	/// </summary>
	public Hashtable htData;

	// GLOBAL VARS
	public float xpMultiplier;
	public float gravity;
	public float goldMultiplier;
	public float playerMoveSpeed;
	
	/// <summary>
	/// Indexed by material set id (icon id modulo 20) in getItemMaterialName. Ids past the last
	/// entry fall back to an empty name, as does the empty entry at index 1.
	/// </summary>
	public static string[] matSetNames = { "leather", "", "elfweave", "cobalt", "cloth", "bearhide", "hunter", "bloodsilk", "woven", "emerald", "studded", "chain", "silver", "plate", "steel"
		
	};
	
	
	/// <summary>
	/// Discards its message, so every logging call in this class has no effect.
	/// </summary>
	public void logMsg(string s)
	{
    }

    /// <summary>
    /// Passes each element of the sequence to logMsg with a leading tab, then logs a blank line.
    /// </summary>
    public void PrintValues( IEnumerable myList ) {
		IEnumerator myEnum = myList.GetEnumerator();
		while ( myEnum.MoveNext() )   {
			logMsg( "\t" + myEnum.Current );
		}

		logMsg("");
	}

	
	/// <summary>
	/// Each get method looks its id up in htData and casts the result. An unknown id yields null,
	/// while an id that belongs to an object of another type throws InvalidCastException.
	/// </summary>
	public ActionScript getActionScript(string actionScriptId)
	{
		return (ActionScript) htData [actionScriptId];
	}

	public Npc getNpc(string npcId)
	{
		return (Npc) htData [npcId];
	}

	public Item getItem(string itemId)
	{
		return (Item) htData [itemId];
	}

	public Effect getEffect(string effectId)
	{
		return (Effect) htData [effectId];
	}

	public Ability getAbility(string abilityId)
	{
		return (Ability) htData [abilityId];
	}

	public AbilityGroup getAbilityGroup(string abilityGroupId)
	{
		return (AbilityGroup) htData [abilityGroupId];
	}

	public CharClass getCharClass(string charClassId)
	{
		return (CharClass) htData [charClassId];
	}

	public Faction getFaction(string factionId)
	{
		return (Faction) htData [factionId];
	}

	public Loot getLoot(string lootId)
	{
		return (Loot) htData [lootId];
	}

	public LootSlot getLootSlot(string lootSlotId)
	{
		return (LootSlot) htData [lootSlotId];
	}

	public Chest getChest(string chestId)
	{
		return (Chest) htData [chestId];
	}

	public Quest getQuest(string questId)
	{
		return (Quest) htData [questId];
	}

	public QuestGoal getQuestGoal(string goalId)
	{
		return (QuestGoal) htData [goalId];
	}

	public Recipe getRecipe(string recipeId)
	{
		return (Recipe) htData [recipeId];
	}

	public TimerGroup getTimerGroup(string timerGroupId)
	{
		return (TimerGroup) htData [timerGroupId];
	}

	public Topic getTopic(string topicId)
	{
		return (Topic) htData [topicId];
	}

	public Tip getTip(string tipId)
	{
		return (Tip)htData[tipId];
	}

	
	/// <summary>
	/// Base inventory texture path with the detail suffix; for example, medium detail gives
	/// inventory/base-all_128.
	/// </summary>
	public static string getBaseTextureName()
	{
		return "inventory/base-all" + getTextureNameExt();
	}

	/// <summary>
	/// Maps the texture detail option to a file suffix: low and medium both give _128, high gives
	/// _256, and any other value gives no suffix.
	/// </summary>
	public static string getTextureNameExt()
	{
		if (PlayerOptions.optionTextureDetail.getValue() == PlayerOptions.OPTION_LOW)
		{
			return "_128";
		}
		else if (PlayerOptions.optionTextureDetail.getValue() == PlayerOptions.OPTION_MEDIUM)
		{
			return "_128";
		}
		else if (PlayerOptions.optionTextureDetail.getValue() == PlayerOptions.OPTION_HIGH)
		{
			return "_256";
		}

		return "";
	}

	/// <summary>
	/// Model types containing Mage keep their masks in a folder named after the model type, and all
	/// others use a folder named after the gender. For example, gender g and model Mage at high
	/// detail give inventory/Mage/mask_256.
	/// </summary>
	public static string getMaskFilename(string gender, string baseModelType)
	{
		if (baseModelType.Contains("Mage") )
		{
			return "inventory/" + baseModelType + "/mask" + getTextureNameExt();
		}
		else
		{
			return "inventory/" + gender + "/mask" + getTextureNameExt();
		}
	}



	
	/// <summary>
	/// Appends _pack_ and the slot id to the mask path, e.g. inventory/g/mask_128_pack_2 for slot 2
	/// at low detail.
	/// </summary>
	public static string getMaskPackFilename(string gender, string baseModelType, int slotId)
	{
		return getMaskFilename(gender, baseModelType) + "_pack_" + slotId;
	}

	/// <summary>
	/// Uses the same folder rule as getMaskFilename, with the file named base- plus the model type.
	/// For example, model Knight, gender g and low detail give inventory/g/base-Knight_128.
	/// </summary>
	public static string getSkinTextureName(string gender, string baseModelType)
	{
		if (baseModelType.Contains("Mage") )
		{
			return "inventory/" + baseModelType + "/base-" + baseModelType + getTextureNameExt();
		}
		else
		{
			return "inventory/" + gender + "/base-" + baseModelType + getTextureNameExt();		
		}

	}

	public static string getSkinMaterialPackName(string gender, string baseModelType, int slotId)
	{
		return getSkinTextureName(gender, baseModelType) + "_pack_" + slotId;		
	}

	
	/// <summary>
	/// Cloak materials are found by model name under textures/ and take no detail suffix.
	/// </summary>
	public static string getCloakMaterialName(Item item)
	{
		return "textures/" + item.modelName;
	}
	
	
	/// <summary>
	/// Builds the armour material path from the item's material set, using the same Mage-or-gender
	/// folder rule. For example, iconId 20 gives set 0, so gender g at high detail gives
	/// inventory/g/leather_256.
	/// </summary>
	public static string getItemMaterialName(string gender, string baseModelType, Item item)
	{
		// The material set is the icon id modulo 20, giving 0 to 19, but matSetNames has 15
		// entries, so icon ids whose remainder is 15 to 19 get an empty set name. For example iconId 43 gives set
		// 3, "cobalt".
		int matSetId = item.iconId % 20;
		string matSetName = matSetId < matSetNames.Length ? matSetNames[matSetId] : "";

		if (baseModelType.Contains("Mage") )
		{
			return "inventory/" + baseModelType + "/" + matSetName + getTextureNameExt();
		}
		else
		{
			return "inventory/" + gender + "/" + matSetName + getTextureNameExt();
		}


	}

	/// <summary>
	/// The item's own slot is used as the pack number.
	/// </summary>
	public static string getItemMaterialPackName(string gender, string baseModelType, Item item)
	{
		return getItemMaterialName(gender, baseModelType, item) + "_pack_" + item.slot;
	}

	
	/// <summary>
	/// Returns a fixed value per armour slot, from 50 for boots to 200 for pants, and -1 for any
	/// slot other than boots, chest, gloves and pants.
	/// </summary>
	public static float getItemMaterialMaskValue(int slot)
	{
		if (slot == Item.EQUIP_SLOT_BOOTS)
		{
			return 50.0f;			
		}
		else if (slot == Item.EQUIP_SLOT_CHEST)
		{
			return 100.0f;						
		}
		else if (slot == Item.EQUIP_SLOT_GLOVES)
		{
			return 150.0f;						
		}
		else if (slot == Item.EQUIP_SLOT_PANTS)
		{
			return 200.0f;			
		}
		
		
		return -1;
	}

	/// <summary>
	/// Derives the set id and slot from the item the same way getItemMaterialName does, then passes
	/// them to the two-argument overload.
	/// </summary>
	public string getItemMaterialNameOld(Item item)
	{
		int matSetId = item.iconId % 20;
		int type = item.slot;

		return getItemMaterialNameOld(matSetId, type);
	}

	
	/// <summary>
	/// Set ids are padded to two digits after z, and the slot picks a part suffix. For example, set
	/// 3 with the chest slot gives inventory/z03.body.human, and set 12 with boots gives
	/// inventory/z12.feet.human. Slots other than boots, gloves, pants and chest return null.
	/// </summary>
	public string getItemMaterialNameOld(int matSetId, int slot)
	{
		string name = "";

		string set = "z";
		if (matSetId < 10)
		{
			set = set + "0" + matSetId;
		}
		else
		{
			set += matSetId;
		}

		string typeName = "";
		if (slot == Item.EQUIP_SLOT_BOOTS)
		{
			typeName = ".feet";
		}
		else if (slot == Item.EQUIP_SLOT_GLOVES)
		{
			typeName = ".hands";
		}
		else if (slot == Item.EQUIP_SLOT_PANTS)
		{
			typeName = ".pants";
		}
		else if (slot == Item.EQUIP_SLOT_CHEST)
		{
			typeName = ".body";
		}
		else
		{
			return null;
		}

		name = "inventory/" + set + typeName + ".human";
		return name;
	}
	
		

	/// <summary>
	/// The named resource must exist as a TextAsset; otherwise ta is null and reading ta.bytes
	/// throws.
	/// </summary>
	public void readGameData(string filename)
	{
		TextAsset ta = Resources.Load(filename) as TextAsset;
		MemoryStream ms = new MemoryStream(ta.bytes);
		readGameData(ms);
	}

	/// <summary>
	/// The stream must hold the header read by readGlobalVars, then a table capacity and a section
	/// count. Each section follows as a type name, a record count and that many records, each in
	/// the field order of its type's read method.
	/// </summary>
	public void readGameData(MemoryStream ms)
	{
		br = new BinaryReader(ms);
		// The header sits at the front of the stream, so it must be read before the section data.
		readGlobalVars();

		// The lists cleared here are refilled below, so a reload does not keep the earlier load's
		// objects in them.
		Effect.initEffectDescriptions();
		Ability.ListAll.Clear();
		AbilityGroup.ListAll.Clear();
		

		Chest.ListUnique.Clear();
		
		Item.ListAll.Clear();

		Npc.ListAll.Clear();
		Quest.ListAll.Clear();
		
		TimerGroup.ListAll.Clear();
		Tip.ListAll.Clear();
		Title.ListAll.Clear();		
		
		// Used only as the initial capacity of htData; it does not limit how many objects are
		// stored.
		int len = readInt();
		htData = new Hashtable(len);
		int numClasses = readInt();

		for (int i = 0; i < numClasses; i++)
		{
			string type = readString();

			int count = readInt();
			logMsg ("");
			logMsg("Type: " + type + ", count: " + count);

			// A type name that matches no branch reads nothing for its records, so the next reads
			// would start inside them. Every section type in the stream must therefore be one
			// handled here.
			for (int j = 0; j < count; j++) 
			{
				if (type.Equals("com.gg.object.Ability"))
				{
					Ability ability = readAbility();
					htData[ability.id] = ability;
					Ability.ListAll.Add(ability);
				}
				else if (type.Equals("com.gg.object.AbilityGroup"))
				{
					// Set on every record to the section's record count, so after the section it
					// equals the number of groups read.
					AbilityGroup.TotalCount = count;
					AbilityGroup abilityGroup = readAbilityGroup();					
					htData[abilityGroup.id] = abilityGroup;
					AbilityGroup.ListAll.Add(abilityGroup);
				}
				else if (type.Equals("com.gg.object.ActionScript"))
				{
					ActionScript actionScript = readActionScript();					
					htData[actionScript.id] = actionScript;
				}
				else if (type.Equals("com.gg.object.CharClass"))
				{
					CharClass charClass = readCharClass();
					htData[charClass.id] = charClass;
				}
				else if (type.Equals("com.gg.object.Chest"))
				{
					Chest chest = readChest();					
					htData[chest.id] = chest;
					
					// Unique chests, and later unique NPCs, are also added to ListUnique.
					if (chest.isUnique)
					{
						Chest.ListUnique.Add(chest);
					}
				}
				else if (type.Equals("com.gg.object.Effect"))
				{
					Effect effect = readEffect();
					htData[effect.id] = effect;
				}
				else if (type.Equals("com.gg.object.Faction"))
				{
					Faction faction = readFaction();
					htData[faction.id] = faction;		
					Faction.ListAll.Add(faction);
				}
				else if (type.Equals("com.gg.object.Item"))
				{
					Item item = readItem();					
					htData[item.id] = item;
					Item.ListAll.Add(item);					
				}
				else if (type.Equals("com.gg.object.Loot"))
				{
					Loot loot = readLoot();
					htData[loot.id] = loot;
				}
				else if (type.Equals("com.gg.object.LootSlot"))
				{
					LootSlot lootSlot = readLootSlot();
					htData[lootSlot.id] = lootSlot;
				}
				else if (type.Equals("com.gg.object.Npc"))
				{
					Npc npc = readNpc();
					
					htData[npc.id] = npc;
					Npc.ListAll.Add(npc);
					
					if (npc.isUnique)
					{
						Npc.ListUnique.Add(npc);
					}
				}
				else if (type.Equals("com.gg.object.Quest"))
				{
					Quest quest = readQuest();
					htData[quest.id] = quest;
					Quest.ListAll.Add(quest);
				}
				else if (type.Equals("com.gg.object.QuestGoal"))
				{
					QuestGoal goal = readQuestGoal();
					htData[goal.id] = goal;
				}
				else if (type.Equals("com.gg.object.Recipe"))
				{
					Recipe recipe = readRecipe();
					htData[recipe.id] = recipe;
				}
				else if (type.Equals("com.gg.object.TimerGroup"))
				{
					TimerGroup tg = readTimerGroup();
					htData[tg.id] = tg;
					TimerGroup.ListAll.Add(tg);
				}
				else if (type.Equals("com.gg.object.Tip"))
				{
					Tip tip = readTip();
					htData[tip.id] = tip;
					Tip.ListAll.Add(tip);

					// Only tips not limited to the tutorial also go into ListQuickTips.
					if (tip.tutorialOnly == false)
					{
						Tip.ListQuickTips.Add(tip);
					}
				}
				else if (type.Equals("com.gg.object.Title"))
				{
					Title title = readTitle();
					htData[title.id] = title;
					Title.ListAll.Add(title);
				}
				else if (type.Equals("com.gg.object.Topic"))
				{
					Topic topic = readTopic();
					htData[topic.id] = topic;
				}
			}

		}
		
		// Closing the reader also closes the memory stream; the linking pass below uses only
		// htData and the static lists.
		br.Close();
		
		// link NPCs with their end quests and topics
		foreach (Npc npc in Npc.ListAll)
		{
			// Each quest id an NPC ends must be a loaded quest, because a missing id makes
			// getQuest return null and the assignment throws. When several NPCs end the same
			// quest, the last one in ListAll is kept.
			foreach (string questId in npc.questEndList)
			{
				Quest quest = getQuest(questId);
				quest.endQuestNpcId = npc.id;
			}
			
			// Topics follow the same rule: each listed topic must exist, and the last NPC that
			// lists a topic becomes its owner.
			foreach (string topicId in npc.topicList)
			{
				Topic topic = getTopic(topicId);
				topic.npcOwnerId = npc.id;
			}
		}
	}



	/// <summary>
	/// The database name and checksum are read only to move past them and are not kept. The four
	/// floats follow in the fixed order xp multiplier, gravity, gold multiplier, move speed.
	/// </summary>
	private void readGlobalVars()
	{
		string dbName = readString();
		string dbCrc = readString();
		xpMultiplier = readFloat();
		gravity = readFloat();
		goldMultiplier = readFloat();
		playerMoveSpeed = readFloat();
		
		logMsg("xp multiplier: " + xpMultiplier + ", " + goldMultiplier + ", moveSpeed: " + playerMoveSpeed);
	}

	/// <summary>
	/// Each read method creates its object and fills its fields in the exact order they appear in
	/// the stream. Reordering, adding or removing one read shifts every later value in the whole
	/// file.
	/// </summary>
	public Ability readAbility()
	{
		Ability ability = new Ability();
		ability.id = readString();
		ability.name = readString();
		ability.duration = readInt();
		ability.actDelay = readFloat();
		ability.minTrainLevel = readInt();
		ability.maxSkill = readInt();
		ability.timerGroup = readString();
		ability.iconId = readInt();
		ability.text = readTextData();
		ability.msgActivate = readString();
		ability.msgReceive = readString();
		
		ability.animReady = readString();
		ability.animAttack = readString();
		ability.psReady = readString();
		ability.psReadyMount = readString();
		ability.psAttack = readString();
		ability.psAttackMount = readString();
		ability.psAttackType = readInt();
		ability.consumeItem = readString();
		ability.healthCost = readInt();
		ability.manaCost = readInt();
		ability.abilityTarget = readInt();
		ability.range = readFloat();
		ability.applyEvent = readInt();
		ability.type = readInt();
		ability.cooldown = readInt();
		ability.stackGroup = readInt();
		ability.reqWeapon = readInt();
		ability.reqStunned = readBool();
		ability.reqBehind = readBool();
		ability.reqBlocked = readBool();
		ability.reqParried = readBool();
		ability.reqStealth = readBool();
		ability.reqNoCombat = readBool();
		ability.canToggle = readBool();
		ability.psAttack2 = readString();
		ability.psAttackMount2 = readString();
		ability.psAttackType2 = readInt();
		ability.camShake = readInt();
		
		logMsg("Id: " + ability.id + ", name: " + ability.name + ", animReady: " + ability.animReady + "psAttack: " + ability.psAttack + "target: " + ability.abilityTarget);		

		// The effect id list comes last in an ability record.
		ability.effectList = readStringList();
		
		return ability;
	}
	
	
	public AbilityGroup readAbilityGroup()
	{
		AbilityGroup abilityGroup = new AbilityGroup();
		abilityGroup.id = readString();
		abilityGroup.name = readString();
		abilityGroup.abilityList = readStringList();
		abilityGroup.dependencyList = readStringList();
		
		logMsg("Ability Group Id: " + abilityGroup.id + ", name: " + abilityGroup.name);
		PrintValues(abilityGroup.abilityList);
		
		return abilityGroup;
	}
	
	public ActionScript readActionScript()
	{
		ActionScript actionScript = new ActionScript();
		actionScript.id = readString();
		actionScript.name = readString();
		actionScript.actionType = readInt();
		actionScript.actionCount = readInt();
		actionScript.actionDelay = readInt();
		actionScript.actionData = readString();
		actionScript.actionDataInt = readInt();
		actionScript.eventType = readInt();
		actionScript.eventReqState = readInt();
		actionScript.eventData = readInt();
		actionScript.eventData2 = readString();
		
		
		logMsg("ActionScript: " + actionScript.id + ", name: " + actionScript.name);
		
		return actionScript;
	}

	public CharClass readCharClass()
	{
		CharClass charClass = new CharClass();
		charClass.id = readString();
		charClass.name = readString();
		charClass.bonusHpPerLevel = readInt();
		charClass.abilityGroupList = readStringList();
		charClass.startingAbilityList = readStringList();
		
		logMsg("CharClass: " + charClass.id + ", name: " + charClass.name);
		
		return charClass;
	}

	public Chest readChest()
	{
		Chest chest = new Chest();
		
		chest.id = readString();
		chest.name = readString();
		chest.isUnique = readBool();
		chest.lootId = readString();
		chest.lockLevel = readInt();
		chest.itemIdKey = readString();
		chest.trapAbilityId = readString();
		chest.trapDisarmLevel = readInt();
		
		logMsg("Chest Id: " + chest.id + ", name: " + chest.name);
		
		return chest;		
	}
	
	public Effect readEffect()
	{
		Effect effect = new Effect();
		effect.id = readString();
		effect.name = readString();
		effect.type = readInt();
		effect.minPower = readInt();
		effect.maxPower = readInt();
		// Flags are stored as 32-bit ints and decoded by readBool.
		effect.reapply = readBool();
		effect.revertOnRemove = readBool();
		effect.effectData = readString();
		effect.effectDataInt = readInt();
		
		logMsg("Effect Id: " + effect.id + ", name: " + effect.name);
		
		return effect;
	}

	public Faction readFaction()
	{
		Faction faction = new Faction();
		faction.id = readString(); 
		faction.name = readString();
		faction.alignment = readInt();
		faction.opposing = readString();
		
		logMsg("Faction id: " + faction.id + ", name: " + faction.name);
		
		return faction;
	}
	
	public Item readItem()
	{
		Item item = new Item();
		item.id = readString();
		item.name = readString();
		item.slot = readInt();
		item.power = readInt();
		item.weaponSpeed = readFloat();
		item.stackSize = readInt();
		item.totalCharges = readInt();
		item.goldValue = readInt();
		item.iconId = readInt();
		item.isTwoHanded = readBool();
		item.itemType = readInt();
		item.modelName = readString();
		item.animReady = readString();
		item.animAttack = readString();
		item.range = readFloat();
		item.psAttackMode = readString();
		item.weight = readFloat();
		item.abilityId = readString();
		item.abilitySkill = readInt();
		item.startQuestId = readString();
		item.effectList = readStringList();
		item.topicList = readStringList();
		
		logMsg("Id: " + item.id + ", name: " + item.name + ", attackAnim: " + item.animAttack + ", range: " + item.range);

		return item;
	}
	
	public Loot readLoot()
	{
		Loot loot = new Loot();
		loot.id = readString();
		loot.name = readString();		
		loot.minGold = readInt();
		loot.maxGold = readInt();		
		loot.lootSlotList = readStringList ();
		
		return loot;
	}
	
	public LootSlot readLootSlot()
	{
		LootSlot lootSlot = new LootSlot();
		lootSlot.id = readString();
		lootSlot.name = readString();
		lootSlot.percent = readInt();
		lootSlot.filterUnusable = readBool();
		lootSlot.stackQuantity = readInt();		
		lootSlot.itemList = readStringList ();
		
		logMsg("LootSlot: " + lootSlot.id + ", Percecnt: " + lootSlot.percent);
		
		return lootSlot;
	}

	
	public Npc readNpc()
	{
		Npc npc = new Npc();
		npc.id = readString();
		npc.name = readString();
		npc.minLevel = readInt();
		npc.maxLevel = readInt();
		npc.factionId = readString();
		npc.moveSpeed = readFloat();
		
		logMsg("Npc: " + npc.id + ", MoveSpeed: " + npc.moveSpeed + "Faction: " + npc.factionId);
		
		npc.str = readInt();
		npc.agi = readInt();
		npc.end = readInt();
		npc.intellect = readInt();
		npc.spi = readInt();
		npc.defense = readInt();
		
		logMsg("Str: " + npc.str + ", agi: " + npc.agi + ", end: " + npc.end + ", spi: " + npc.spi);
		
		// Greeting, taunt and the other TextData fields are wrapped at 60 characters per line by
		// readTextData.
		npc.greeting = readTextData();
		npc.greetingWarm = readTextData();
		npc.taunt = readTextData();
		npc.isMerchant = readBool();
		npc.isUnique = readBool();
		npc.lootId = readString();
		npc.useInventoryWeapon = readBool();
		npc.modelName = readString();
		npc.fireResist = readInt();
		npc.poisonResist = readInt();
		npc.alterationResist = readInt();
		npc.wrathResist = readInt();
		npc.iceResist = readInt();
		npc.isBoss = readBool();
		npc.moveStyle = readInt();
		npc.labels = readString();
		npc.isHumanoid = readBool();
		
		logMsg("Greeting: " + npc.greeting);
		logMsg("isMerchant: " + npc.isMerchant + ", isUnique: " + npc.isUnique + ", LootId: " + npc.lootId);
		
		logMsg("readTopicList");
		// The four id lists follow in this order: topics, quests started, quests ended, scripts.
		// questEndList and topicList feed the linking pass in readGameData.
		npc.topicList = readStringList ();
		
		logMsg("readStartQuestList");
		npc.questStartList = readStringList ();
		
		logMsg("readEndQuestList");
		npc.questEndList = readStringList ();
		
		logMsg("scriptList");
		npc.scriptList = readStringList ();
		
		return npc;
	}
	
	public Quest readQuest()
	{
		Quest quest = new Quest();
		quest.id = readString();
		quest.name = readString();
		quest.goldValue = readInt();
		quest.prereqId = readString();
		quest.minLevel = readInt();
		quest.itemOnAccept = readString();
		quest.startText = readTextData();
		quest.progressText = readTextData();
		quest.endText = readTextData();
		quest.xp = readInt();
		quest.factionValue = readInt();
		quest.minFaction = readInt();
		quest.maxTicks = readInt();
		quest.gameFlag = readString();
		quest.journalEntry = readTextData ();		
		quest.itemList = readStringList ();
		quest.goalList = readStringList ();		
		
		logMsg("QuestId: " + quest.id + ", name: " + quest.name + ", startText: " + quest.startText);
		
		return quest;
	}
	
	public QuestGoal readQuestGoal()
	{
		QuestGoal qg = new QuestGoal();
		qg.id = readString();
		qg.name = readString();
		qg.goalType = readInt();
		qg.targetId = readString();
		qg.quantity = readInt();
		
		logMsg("Quest Goal Id: " + qg.id + ", name: " + qg.name + ", Quantity: " + qg.quantity);
		
		return qg;
	}
	
	public Recipe readRecipe()
	{
		Recipe recipe = new Recipe();
		recipe.id = readString();
		recipe.name = readString();
		recipe.itemId = readString();
		recipe.craftStation = readInt();
		recipe.itemsRequired = readStringList();
		
		logMsg("Recipe: " + recipe.itemId);
		
		return recipe;
	}
	
	public TimerGroup readTimerGroup()
	{
		TimerGroup tg = new TimerGroup();
		tg.id = readString();
		tg.name = readString();
		tg.duration = readInt();
		
		return tg;
	}
	
	public Tip readTip()
	{
		Tip tip = new Tip();
		tip.id = readString();
		tip.name = readString();
		// Tip text is wrapped at 48 characters per line instead of the default 60.
		tip.tipText = readTextData (48);
		tip.tutorialOnly = readBool();
		
		return tip;
	}

	public Title readTitle()
	{
		Title title = new Title();
		title.id = readString();
		title.name = readString();
		title.factionId = readString();
		title.value = readInt();
		
		return title;
	}

	
	public Topic readTopic()
	{
		Topic topic = new Topic();
		topic.id = readString();
		topic.name = readString();
		topic.text = readTextData();
		topic.playerText = readTextData();
		topic.recipeId = readString();
		topic.abilityId = readString();		
		topic.goldCost = readInt();
		topic.minLevel = readInt();
		topic.maxLevel = readInt();
		topic.minFaction = readInt();
		topic.maxFaction = readInt();
		topic.alignment = readInt();
		topic.questPrereq = readString();
		topic.startQuestId = readString();
		topic.questActive = readString();		
		topic.questIncomplete = readString();
		topic.gameFlag = readString();
		topic.gameFlagReq = readString();
		topic.topicPrereq = readString();
		topic.factionValue = readInt();		
		topic.scriptId = readString();
		topic.reqHenchman = readInt();
		topic.topicList = readStringList ();
		
		logMsg("Topic Id: " + topic.id + ", name: " + topic.name);
		PrintValues(topic.topicList);

		return topic;
	}
	
	/// <summary>
	/// A string is a 32-bit length followed by that many characters, decoded with the reader's
	/// encoding; a length of 0 gives an empty string.
	/// </summary>
	private string readString()
	{
		int len = br.ReadInt32();
		char[] charData = br.ReadChars(len);
		string s = new string(charData);
		
		return s;
	}	

	/// <summary>
	/// A 32-bit count followed by that many strings. A count of 0 gives an empty list, not null.
	/// </summary>
	private ArrayList readStringList()
	{
		ArrayList strList = new ArrayList();

		int count = br.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			string s = readString();
			strList.Add(s);
		}

		return strList;
	}

	private int readInt()
	{
		return br.ReadInt32();
	}

	/// <summary>
	/// A flag takes four bytes, and any nonzero value counts as true.
	/// </summary>
	private bool readBool()
	{
		int res = br.ReadInt32();
		if (res != 0)
		{
			return true;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// Reads a 4-byte IEEE single in little-endian order, as BinaryReader does.
	/// </summary>
	private float readFloat()
	{
		return br.ReadSingle();
	}

	/// <summary>
	/// Uses the default wrap width of 60 characters per line.
	/// </summary>
	public TextData readTextData()
	{
		return readTextData(60);
	}

	/// <summary>
	/// The stored line count is kept only when the text is empty. Otherwise splitText replaces it
	/// with the count for the text reflowed at the given width.
	/// </summary>
	public TextData readTextData(int charsPerTextLine)
	{
		TextData td = new TextData();
		td.numLines = readInt();
		td.txt = readString();
	
		if (td.txt == string.Empty)
		{
			return td; 
		}
	
		td.txt = splitText(charsPerTextLine, td.txt, out td.numLines);
	
		return td;
	}

	/// <summary>
	/// Splits on newlines, wraps each part with parseLine into one builder, and sums their line
	/// counts into numLines. For example, width 10 and text "ab cd efghij" give "ab cd \nefghij \n"
	/// with numLines 2.
	/// </summary>
	public static string splitText(int charsPerTextLine, string text, out int numLines)
	{
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
	
		// parse for new lines
		string[] allLines = text.Split("\n".ToCharArray ());
		numLines = 0;
		foreach(string line in allLines)
		{
			int lines = parseLine(charsPerTextLine, line, sb);
			numLines += lines;
		}

		return sb.ToString();
	}
	
	private static int parseLine(int charsPerTextLine, string line, System.Text.StringBuilder sb)
	{
		int numLines = 0;
		string[] words = line.Split(new char [] {' '});
			int charsOnCurrentLine = 0;
		for (int i = 0; i < words.Length; i++)
		{
			string word = words[i];
			// Each word counts its length plus one trailing space, and a break goes before any
			// word that would pass the width. With width 10: ab ends at 3, cd at 6, and efghij
			// would reach 13, so a break is added and efghij starts the new line at 7. A word at
			// least as long as the width gets a break even when the line is still empty.
			if (charsOnCurrentLine + word.Length + 1 > charsPerTextLine)
			{
				sb.Append ("\n");
				charsOnCurrentLine = 0;
				numLines++;
			}
			
			sb.Append (word + " ");
			charsOnCurrentLine += word.Length + 1;
		}
			
		// new line at end of each line
		sb.Append ("\n");
		// Every source line, even an empty one, ends with a newline and counts as one more line,
		// so empty text yields one line.
		numLines++;
		
		return numLines;	
	}
	
	
}
