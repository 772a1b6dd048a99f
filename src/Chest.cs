/*
 * Holds one chest's data fields, plus a static ListUnique list shared by all chests.
 */
using System.Collections;

public class Chest
{	
	public string id;
	public string name;
	public string lootId;
	public bool isUnique;	
	public int lockLevel;
	public string itemIdKey;
    public string trapAbilityId;
    public int trapDisarmLevel;

    public static ArrayList ListUnique = new ArrayList();
}
