using System;
using System.Collections;

/// <summary>
/// Both lists hold ids only: ability group ids and starting ability ids.
/// </summary>
public class CharClass
{	
	public string id;
	public string name;
    public int bonusHpPerLevel;
    public ArrayList abilityGroupList; // which ability groups are available to the player Strings - GroupId
    public ArrayList startingAbilityList; //String - AbilityId
}
