/*
 * Holds the data for one ability: its costs, target code, animation and particle names,
 * requirement flags, and the ids of the effects it applies. The classifier methods compare
 * duration, applyEvent, psAttackType and abilityTarget against the static integer codes declared
 * here. getTextDesc and the chain finders look up each effect id, and any chained ability, through
 * GameDataMgr's loader. getTextDesc recurses into chained abilities to build nested descriptions.
 * ListAll is one static list shared by every instance.
 */
using UnityEngine;
using System;
using System.Collections;

public class Ability
{	
    public string id;
	public string name;
	/// <summary>
	/// -1 marks a passive ability (isPassive) and 0 an instant one (isInstant).
	/// </summary>
	public int duration;
	public float actDelay;
	public int minTrainLevel;
	public int maxSkill;
    
    public string animReady;
    public string animAttack;	
	public string psReady;
	public string psAttack;
	public string psReadyMount;
	public string psAttackMount;
	public int psAttackType;
	public string timerGroup;
    public int iconId;
	public TextData text;
	public string msgActivate;
	public string msgReceive;
	public string consumeItem;
	public int manaCost;
    public int healthCost;
	public int abilityTarget;
	public float range;
	public int applyEvent;
	public int type;
	public int cooldown;
	public int stackGroup;
	public int reqWeapon;
    public bool reqStunned;
    public bool reqBehind;
    public bool reqBlocked;
    public bool reqParried;
    public bool reqStealth;
    public bool reqNoCombat; 
    
    public bool canToggle;
    public string psAttack2;
    public string psAttackMount2;
    public int psAttackType2;
    public int camShake;

    public static int TARGET_FRIENDLY = 0;
    public static int TARGET_ENEMY = 1;
    public static int TARGET_SELF = 2;
    public static int TARGET_AREA_RADIUS_FRIENDLY = 3;
    public static int TARGET_AREA_RADIUS_ENEMY = 4;
    public static int TARGET_AREA_WORLD = 5;
    public static int TARGET_OBJECT = 6;
    public static int TARGET_INVENTORY_ITEM = 7;

    public static int APPLY_DEFAULT = 0;
    public static int APPLY_ON_ATTACK_TARGET_ONCE = 1; // damages are a function of melee power
    public static int APPLY_ON_ATTACK_TARGET = 2; // adds an effect to triggered attacks
    public static int APPLY_ON_ATTACK_SELF = 3; // adds an effect to triggered attacks
    public static int APPLY_ON_HIT_ATTACKER = 4; // just a wrapper for applicable effects
    public static int APPLY_ON_HIT_SELF = 5;
    public static int APPLY_TRIGGERED = 6; // like a passive ability that is triggered by events
    public static int APPLY_ON_HIT_ATTACKER_ONCE = 7;

    public static int CAMERA_SHAKE_NONE = 0;
    public static int CAMERA_SHAKE_READY = 1;
    public static int CAMERA_SHAKE_ACTIVATE = 2;
    public static int CAMERA_SHAKE_ATTACK = 3;
    
    public static int WEAPON_REQ_NONE = 0;
    public static int WEAPON_REQ_MELEE = 1;
    public static int WEAPON_REQ_RANGE = 2;
    public static int WEAPON_REQ_DUAL = 3;
    public static int WEAPON_REQ_SHIELD = 4;

    public static int PS_STATIC = 0;
	public static int PS_BOLT = 1;
	public static int PS_RAY = 2;
	public static int PS_MULTIBOLT = 3;
	public static int PS_MULTIRAY = 4;
	public static int PS_CONE = 5;
    public static int PS_CLOUD = 6;
    public static int PS_STATIC_SOURCE_OBJ = 7;

	/// <summary>
	/// The position of each id matters: the effect at index n fills the %MINn, %MAXn and %CHAINn
	/// placeholders in getTextDesc.
	/// </summary>
	public ArrayList effectList; // List of Strings - effect ids
    public ArrayList listTargetInfo = new ArrayList(); // List of ability target info (used for cone/cloud ability types)

    public static ArrayList ListAll = new ArrayList(); // final list for all abilities in all zones

    public bool isPassive()
    {
        if (duration == -1)
            return true;

        return false;
    }

    public bool isInstant()
    {
        if (duration == 0)
            return true;

        return false;
    }

    public bool isAttackAbility()
    {
        if (applyEvent == APPLY_ON_ATTACK_TARGET_ONCE)
            return true;

        return false;
    }

	public bool isBolt()
	{
		if (psAttackType == PS_BOLT || psAttackType == PS_MULTIBOLT)
		{
			return true;	
		}
		
		return false;
	}
    
    /// <summary>
    /// Self, friendly and friendly-area targets count as friendly only when applyEvent is not
    /// APPLY_ON_ATTACK_TARGET_ONCE; such attack abilities return false without reaching the name
    /// check. Item and object targets are always friendly. For any other target, a name containing
    /// "Summon" (case-sensitive) makes the ability friendly, so an enemy-target "Summon Wolf"
    /// returns true.
    /// </summary>
    public bool isFriendly()
    {
        if (abilityTarget == TARGET_SELF || abilityTarget == TARGET_FRIENDLY || abilityTarget == TARGET_AREA_RADIUS_FRIENDLY)
        {
            if (!isAttackAbility())
                return true;
        }            
        else if (abilityTarget == TARGET_INVENTORY_ITEM || abilityTarget == TARGET_OBJECT)    // inventory items and also object actions
            return true;
        else if (name.Contains("Summon")) // always valid;        
            return true;

        return false;
    }

	
    /// <summary>
    /// The int overload of Random.Range excludes its upper bound, hence the +1 so maxPower can be
    /// rolled. Example: skill 3, powers 2..4 gives a roll of 2, 3 or 4, so the result is 6, 9 or
    /// 12.
    /// </summary>
    public static int generateEffectPower(int skillLevel, Effect effect)
    {
        return skillLevel * UnityEngine.Random.Range(effect.minPower, effect.maxPower + 1);
    }

    /// <summary>
    /// The %TARGET_NAME placeholder is replaced only when the actor has a target object, otherwise
    /// it stays in the text; actor itself must be non-null.
    /// </summary>
    public string getMsg(string srcMsg, ActorBase actor)
    {
        string ret = srcMsg;

        if (actor.targetInfo != null && actor.targetInfo.obj != null)
            ret = ret.Replace("%TARGET_NAME", actor.targetInfo.obj.name);

        return ret;
    }
  
    /// <summary>
    /// Effect n replaces %MINn and %MAXn with skillLevel times that effect's minPower and maxPower.
    /// Example: at skill 2, a first effect with powers 5..8 turns "%MIN0" into "10" and "%MAX0"
    /// into "16".
    /// </summary>
    public string getTextDesc(int skillLevel)
    {
        string textFormatted = text.txt;

        int counter = 0;
        foreach (string effectId in effectList)
        {
            Effect effect = GameDataMgr.instance.gameDataLoader.getEffect(effectId);
            
            textFormatted = textFormatted.Replace("%MIN" + counter, string.Empty + (skillLevel * effect.minPower));
            textFormatted = textFormatted.Replace("%MAX" + counter, string.Empty + (skillLevel * effect.maxPower));

            // effectData names the chained ability, and its description uses effectDataInt as the
            // skill level unless reapply passes the caller's level down. The nested text includes
            // the chained ability's own requirement lines.
            if (textFormatted.IndexOf("%CHAIN") > -1)
            {
                Ability chainAbility = GameDataMgr.instance.gameDataLoader.getAbility(effect.effectData);
                int chainSkill = effect.effectDataInt;
                if (effect.reapply)
                    chainSkill = skillLevel;

                if (chainAbility != null)
                    textFormatted = textFormatted.Replace("%CHAIN" + counter, string.Empty + chainAbility.getTextDesc(chainSkill));
            }
            
            counter++;
        }

        // Requirement notes are appended after all placeholders are filled, in this fixed order,
        // each on a new line.
        if (reqStunned)
            textFormatted += "\n*Requirement: Target must be stunned.";

        if (reqBehind)
            textFormatted += "\n*Requirement: Must be behind target.";

        if (reqParried)
            textFormatted += "\n*Requirement: Must first parry an attack.";

        if (reqBlocked)
            textFormatted += "\n*Requirement: Must first block an attack.";
            
        if (reqStealth)
            textFormatted += "\n*Requirement: Must be stealthed.";

        if (reqNoCombat)
            textFormatted += "\n*Requirement: Must be out of combat.";

        return textFormatted;
    }

    /// <summary>
    /// Scans effects in list order and returns the first of type EFFECT_ABILITY_CHAIN, or null if
    /// none.
    /// </summary>
    public Effect findFirstChainedEffect()
    {
        foreach (string effectId in effectList)
        {
            Effect effect = GameDataMgr.instance.gameDataLoader.getEffect(effectId);        
            if (effect.type == Effect.EFFECT_ABILITY_CHAIN)
                return effect;
        }

        return null;
    }

    /// <summary>
    /// Same scan as findFirstChainedEffect, but resolves the matching effect's effectData as an
    /// ability id through the loader.
    /// </summary>
    public Ability findFirstChainedAbility()
    {
        foreach (string effectId in effectList)
        {
            Effect effect = GameDataMgr.instance.gameDataLoader.getEffect(effectId);
            if (effect.type == Effect.EFFECT_ABILITY_CHAIN)
                return GameDataMgr.instance.gameDataLoader.getAbility(effect.effectData);
        }

        return null;
    }	     
}
