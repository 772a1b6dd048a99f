/*
 * Represents one owned copy of an Item. It holds its own charge count, the item's innate ability
 * resolved once at construction, and an optional temporary on-attack ability with separate skill
 * and charges. setAbilityOnAttack installs that temporary ability. onAttack then spends charges
 * from the temporary ability first and the innate one second, activating each through the game
 * event manager.
 */
using UnityEngine;

public class ItemInstance 
{
    public Item item;
    public int currentCharges;
    public Ability ability = null;
    public Ability abilityOnAttack = null; // used for temporary on attack effect (ie a magic scroll) or specific compatibility based rune
    public int onAttackAbilitySkill;
    public int onAttackCharges;
    public string runeItemId = string.Empty; // if applicable, this is the rune applied to the item
    
    public ItemInstance(Item item, int currentCharges)
    {
        this.item = item;
        // Caller-supplied charge count; the other constructor starts full at item.totalCharges.
        this.currentCharges = currentCharges;
        abilityOnAttack = null;
        // The ability is looked up once here and cached; an item whose abilityId is the empty
        // string gets no ability, so the second block of onAttack never runs for it.
        if (item.abilityId != string.Empty)
        {
            ability = GameDataMgr.instance.gameDataLoader.getAbility(item.abilityId);
        }
    }
    
    public ItemInstance(Item item)
    {
        this.item = item;
        this.currentCharges = item.totalCharges;
        abilityOnAttack = null;
        if (item.abilityId != string.Empty)
        {
            ability = GameDataMgr.instance.gameDataLoader.getAbility(item.abilityId);
        }
    }
    
    public void setAbilityOnAttack(Ability ability, int skill, int charges)
    {
        MonoBehaviour.print ("set Ability onAttack Item: " + item.name + " charges: " + charges);
        abilityOnAttack = ability;
        // A new call replaces any earlier on-attack ability and its remaining charges rather than
        // adding to them.
        onAttackAbilitySkill = skill;
        onAttackCharges = charges;
    }

    // called by CombatEvent when applicable, onAttack should already verified
    public void onAttack(CombatEvent evt, ActorBase srcActor, ActorBase actorTarget)
    {
        if (abilityOnAttack != null && onAttackCharges>0)
        {
            // The last remaining charge always fires, while earlier charges fire only on a
            // successful proc roll: with 3 charges, the first two each need a roll and the third
            // triggers on the next attack.
            if (onAttackCharges == 1 || evt.gameEventMgr.abilityProcRoll(srcActor, abilityOnAttack))
            {
                if (evt.objTargetInfo.isNPC())
                {
                    // The check looks at the target's effect group for the ability's stack group;
                    // returning here keeps the charge and also skips the item's innate ability
                    // below for this attack.
                    if (evt.objTargetInfo.actor.effectGroup[abilityOnAttack.stackGroup].hasEffects && 
                        evt.objTargetInfo.actor.effectGroup[abilityOnAttack.stackGroup].srcAbility == abilityOnAttack)
                    {
                        // rule:  no restack on the same NPC
                        return;
                    }
                }
                // The charge is spent before activation and before the resist roll, so a resisted
                // effect still costs it.
                onAttackCharges--;
                StateMgr.instance.gameEventMgr.onActivateAbility(evt.objSrcInfo, evt.objTargetInfo, abilityOnAttack, onAttackAbilitySkill, 0, 0, false, true);
                if (onAttackCharges < 1)
                {
                    // Abilities applied once to the target expire silently; others tell the
                    // attacker that the weapon effect has run out.
                    if (abilityOnAttack.applyEvent != Ability.APPLY_ON_ATTACK_TARGET_ONCE)
                    {
                        srcActor.onGameMessage("Your weapon's effect has expired.");
                    }
                }
                // The resist roll comes after the ability has already been activated; a successful
                // resist only triggers the target's onResist reaction with the attacker's info.
                if (StateMgr.instance.gameEventMgr.resistRoll(
                    srcActor.getExternalTargetInfo(), 
                    actorTarget.getExternalTargetInfo(), 
                    abilityOnAttack))
                {
                    actorTarget.onResist(srcActor.getExternalTargetInfo());
                }
            }
        }
        if (ability != null && currentCharges > 0)
        {
            // Unlike the temporary ability, the innate ability always needs a successful proc
            // roll, even on its last charge.
            if (evt.gameEventMgr.abilityProcRoll(srcActor, ability))
            {
                currentCharges--;
                StateMgr.instance.gameEventMgr.onActivateAbility(evt.objSrcInfo, evt.objTargetInfo, ability, item.abilitySkill, 0, 0, false, true);
                // no message when weapon effect is used up
                
                // rule:  innate item abilities are not subject to resist
            }
        }
    }
}
