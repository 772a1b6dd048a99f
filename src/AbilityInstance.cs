/*
 * Holds an ability with its group and skill level; costs scale with the level, so level 3 with
 * healthCost 10 costs 30.
 */
using UnityEngine;

public class AbilityInstance {
  public AbilityGroup abilityGroup;
  public Ability ability;
  public int skillLevel;

  public AbilityInstance(AbilityGroup abilityGroup, Ability ability, int skillLevel) {
    this.abilityGroup = abilityGroup;
    this.ability = ability;
    this.skillLevel = skillLevel;
  }

  public int getHealthCost() {
    return skillLevel * ability.healthCost;
  }

  public int getManaCost() {
    return skillLevel * ability.manaCost;
  }
}
