/*
 * Tracks the player's standing as one alignment code plus an integer value per faction id. The
 * values are kept in a Hashtable of FactionInstance entries keyed by that id, and a missing entry
 * reads as 0. The like, dislike and enemy queries compare those values with fixed thresholds.
 * Completing a quest shifts the value for the end NPC's faction, then grants any title
 * achievements whose thresholds are now met. saveToStream and loadFromStream use the same field
 * order.
 */
using System;
using System.Collections;

public class FactionInstance
{
    public FactionInstance(string factionId, int value)
    {
        this.factionId = factionId;
        this.value = value;
    }

    public string factionId;
    public int value;
}

public class FactionMgr
{
    public int currentAlignment;
    public Hashtable htFaction; // std. int of faction. + = liked. - = disliked.
        
	public FactionMgr()
	{
        htFaction = new Hashtable();
    }

    /// <summary>
    /// Alignments are enemies only when their codes differ by more than 1: lawful (0) against
    /// outlaw (2) is hostile, while neutral (1) is hostile to neither.
    /// </summary>
    public static bool isAlignmentEnemy(int alignment1, int alignment2)
    {
        int diff = Math.Abs(alignment1 - alignment2);
        if (diff > 1)
            return true;

        return false;
    }

    /// <summary>
    /// It is enough for either faction to name the other as its opposing faction.
    /// </summary>
    public static bool isFactionEnemy(Faction npcFaction1, Faction npcFaction2)
    {
        if (npcFaction1.opposing == npcFaction2.id)
            return true;

        if (npcFaction2.opposing == npcFaction1.id)
            return true;

        return false;
    }

    /// <summary>
    /// Thresholds: below -1 is enemy, below 0 is disliked, above 0 is liked. A value of -1 is
    /// disliked but not enemy, and an unknown id reads 0, so it is none of these.
    /// </summary>
    public bool isFactionEnemy(string factionId)
    {
        if (getFactionValue(factionId) < -1)
            return true;

        return false;
    }

    public bool isFactionDisliked(string factionId)
    {
        if (getFactionValue(factionId) < 0)
            return true;

        return false;
    }

    public bool isFactionLiked(string factionId)
    {
        if (getFactionValue(factionId) > 0)
            return true;

        return false;
    }

    public void setCurrentAlignment(int val)
    {
        currentAlignment = val;
    }

    public bool isAlignmentEnemy(int alignmentOther)
    {
        return isAlignmentEnemy(currentAlignment, alignmentOther);
    }

    public void setFactionValue(string factionId, int value)
    {
        FactionInstance faction = (FactionInstance)htFaction[factionId];
        if (faction == null)
        {
            faction = new FactionInstance(factionId, value);
            htFaction[factionId] = faction;
        }
        else
            faction.value = value;
    }

    /// <summary>
    /// A faction with no entry starts at the delta itself, which matches adding it to the implicit
    /// 0.
    /// </summary>
    public void modifyFactionValue(string factionId, int value)
    {
        FactionInstance faction = (FactionInstance)htFaction[factionId];
        if (faction == null)
        {
            faction = new FactionInstance(factionId, value);
            htFaction[factionId] = faction;
        }
        else
            faction.value += value;
    }

    public int getFactionValue(string factionId)
    {
        FactionInstance faction = (FactionInstance)htFaction[factionId];
        if (faction == null)
            return 0;

        return faction.value;
    }

    /// <summary>
    /// Attacking a lawful NPC turns the player outlaw. The standing with the NPC's faction is reset
    /// to 0 whatever its alignment.
    /// </summary>
    public void processAttack2(ActorNPC actorNpc)
    {
        if (actorNpc.faction.alignment == Faction.ALIGN_LAWFUL)
            currentAlignment = Faction.ALIGN_OUTLAW;

        setFactionValue(actorNpc.faction.id, 0);
    }

    public void onCompleteQuest(Quest quest) // modify the quest end npc's faction standing when completing a quest
    {   
        modifyFactionValue(GameDataMgr.instance.gameDataLoader.getNpc(quest.endQuestNpcId).factionId, quest.factionValue);                
        refreshTitles();
    }

    /// <summary>
    /// Checks every title; each one is granted and announced once, because the name is checked
    /// against existing achievements first.
    /// </summary>
    public void refreshTitles()
    {
        GameDataLoader gameDataLoader = GameDataMgr.instance.gameDataLoader;
        foreach (Title title in Title.ListAll)
            if (getFactionValue(title.factionId) >= title.value)
                if (StateMgr.instance.player.achievementMgr.hasAchievement(title.name) == false)
                {
                    StateMgr.instance.player.achievementMgr.addAchievement(new Achievement(title.name, title.name, 1, Achievement.ACHIEVEMENT_TYPE_TITLE));
                    StateMgr.instance.player.guiGame.notifyAchieve(title.name);
                }
    }

    /// <summary>
    /// Writes the alignment, then the entry count, then an id/value pair per entry in Hashtable
    /// enumeration order, which is not fixed.
    /// </summary>
    public void saveToStream(FileWriteStream stm)
    {
        stm.writeInt(currentAlignment);
        stm.writeInt(htFaction.Count);

        IDictionaryEnumerator enu = htFaction.GetEnumerator();
        while (enu.MoveNext())
        {
            FactionInstance faction = (FactionInstance)enu.Value;

            stm.writeString(faction.factionId);
            stm.writeInt(faction.value);
        }
    }

    /// <summary>
    /// Must read fields in the order saveToStream wrote them. Loaded pairs are merged through
    /// setFactionValue, so entries already in the table and absent from the stream are kept.
    /// </summary>
    public void loadFromStream(FileReadStream stm)
    {
        currentAlignment = stm.readInt();

        int totalCount = stm.readInt();
        for (int index = 0; index < totalCount; index++)
        {            
            string factionId = stm.readString();
            int value = stm.readInt();

            setFactionValue(factionId, value);
        }
    }
}
