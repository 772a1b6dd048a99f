/*
 * Describes a faction by id, name, integer alignment code and one opposing faction id. FactionDesc
 * gives display text indexed by the alignment codes. A few fixed faction ids and a static ListAll
 * are shared by all factions.
 */
using System.Collections.Generic;

public class Faction
{
	public static int ALIGN_LAWFUL = 0;
	public static int ALIGN_NEUTRAL = 1;
	public static int ALIGN_OUTLAW = 2;
	public static int ALIGN_ENEMY = 3; // no longer used

    public static string[] FactionDesc = { "Lawful", "Neutral", "Outlaw", "Enemy" };
    public static string Neutral = "F0_neutral";
	public static string Lawful = "F2_lawful";
	public static string Outlaw = "F3_outlaw";
	public static string Enemy = "F1_enemy";	

    public static List<Faction> ListAll = new List<Faction>(); // Final list of factions for all zones

	public string id;
	public string name;
	public int alignment;
	public string opposing; // opposing faction
}
