/*
 * Tracks the ability groups a character has, the skill level reached in each ability, and a pool
 * of unspent training points. Abilities sit in a table keyed by ability id, so each id has one
 * instance. canTrain decides whether a point may go into an ability, trainAbility spends it, and
 * clearAll unhooks every ability from the player before dropping it. saveToStream and
 * loadFromStream use the same layout: group ids, then group/ability/level triples, then the point
 * count.
 */
using System.Collections;
using UnityEngine;

public class AbilityMgr {
  public int pointsToSpend;
  public ArrayList listAbilityGroups;
  public Hashtable htAbility;

  public AbilityMgr() {
    this.listAbilityGroups = new ArrayList();
    this.htAbility = new Hashtable();
  }

  public void addAbilityGroup(AbilityGroup abilityGroup) {
    // Skips groups already in the list, so adding or loading the same group twice does not
    // duplicate it.
    if (listAbilityGroups.Contains(abilityGroup) == false) {
      listAbilityGroups.Add(abilityGroup);
    }
  }

  public bool hasAbility(string abilityId) {
    // The Hashtable indexer yields null for a missing key, which is what marks the ability as
    // absent.
    AbilityInstance abilityInstance = (AbilityInstance)htAbility[abilityId];
    if (abilityInstance != null) {
      return true;
    }
    return false;
  }

  public void addAbility(AbilityGroup abilityGroup, Ability ability, int skillLevel) {
    // Assigning by id replaces any existing instance, so re-adding an ability resets its level to
    // the given one.
    htAbility[ability.id] = new AbilityInstance(abilityGroup, ability, skillLevel);
  }

  public int getAbilitySkillLevel(string abilityId) {
    AbilityInstance abilityInstance = getAbilityInstance(abilityId);
    return abilityInstance.skillLevel;
  }

  public AbilityInstance getAbilityInstance(string abilityId) {
    return (AbilityInstance)htAbility[abilityId];
  }

  public void trainAbility(string abilityId) {
    AbilityInstance abilityInstance = getAbilityInstance(abilityId);
    // A point is spent only when the level actually rises; at maxSkill the call does nothing.
    if (abilityInstance.skillLevel < abilityInstance.ability.maxSkill) {
      abilityInstance.skillLevel++;
      pointsToSpend--;
    }
  }

  public bool canTrain(AbilityGroup abilityGroup, string abilityId) {
    if (pointsToSpend < 1) {
      return false;
    }

    // An ability already held only needs room below maxSkill; the group, dependency and level
    // checks apply only to first-time training.
    if (hasAbility(abilityId)) {
      AbilityInstance abilityInstance = getAbilityInstance(abilityId);

      if (abilityInstance.skillLevel < abilityInstance.ability.maxSkill) {
        return true;
      }
      return false;
    }

    // First, check if abilityId is contained in the abilityGroup
    int index = abilityGroup.getAbilityIndex(abilityId);
    if (index < 0) {
      return false;
    }

    // Verify the abilityId's dependency has been maxed
    string depdendencyAbilityId = abilityGroup.getDependencyAbilityId(index);
    // A dependency counts only when fully trained, e.g. a prerequisite with maxSkill 3 held at
    // level 2 blocks training.
    if (depdendencyAbilityId != null) {
      if (hasAbility(depdendencyAbilityId) == false) {
        return false;
      }
      AbilityInstance dependencyAbilityInstance = getAbilityInstance(depdendencyAbilityId);
      if (dependencyAbilityInstance.skillLevel < dependencyAbilityInstance.ability.maxSkill) {
        return false;
      }
    }

    if (StateMgr.instance.player.level < StateMgr.instance.gameData.getAbility(abilityId).minTrainLevel) {
      return false;
    }
    return true;
  }

  public void clearAll() {
    // Player links are cleared per key first and the table is emptied only after the loop, since
    // changing a Hashtable while enumerating it throws.
    foreach (string key in htAbility.Keys) {
      StateMgr.instance.player.clearActionLink(key);
      StateMgr.instance.player.removeAbilityIfActive(key);
    }
    htAbility.Clear();
  }

  public void loadFromStream(int version, FileReadStream stm) {
    int count = stm.readInt();

    for (int i = 0; i < count; i++) {
      string abilityGroupId = stm.readString();
      addAbilityGroup(StateMgr.instance.gameData.getAbilityGroup(abilityGroupId));
    }

    count = stm.readInt();
    for (int i = 0; i < count; i++) {
      string abilityGroupId = stm.readString();
      string abilityId = stm.readString();
      int skillLevel = stm.readInt();
      addAbility(StateMgr.instance.gameData.getAbilityGroup(abilityGroupId), 
                 StateMgr.instance.gameData.getAbility(abilityId), skillLevel);
    }

    pointsToSpend = stm.readInt();
  }

  public void saveToStream(FileWriteStream stm) {
    stm.writeInt(listAbilityGroups.Count);
    foreach (AbilityGroup abilityGroup in listAbilityGroups) {
      stm.writeString(abilityGroup.id);
    }

    stm.writeInt(htAbility.Count);
    IDictionaryEnumerator iter = htAbility.GetEnumerator();
    while (iter.MoveNext()) {
      AbilityInstance abilityInstance = (AbilityInstance)iter.Value;
      stm.writeString(abilityInstance.abilityGroup.id);
      stm.writeString(abilityInstance.ability.id);
      stm.writeInt(abilityInstance.skillLevel);
    }

    stm.writeInt(pointsToSpend);
  }
}
