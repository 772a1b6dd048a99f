/*
 * Describes one NPC type as loaded game data: level range, attributes, resistances, faction,
 * dialogue text, topic and quest lists, and model. At talk time its methods combine that data with
 * the player's faction standing and quest state. getGreetingText picks a greeting, while
 * getEnabledTopics and getEnabledQuests build the lists of topic and quest ids to offer, each
 * looked up through GameDataMgr and filtered by the topic's or quest's own checks.
 */
using UnityEngine;
using System.Collections;

public class Npc  {

    /// <summary>
    /// Values for the moveStyle field.
    /// </summary>
    public static int MOVE_NORMAL = 0;
    public static int MOVE_WATERBOUND = 1;
    public static int MOVE_FLYING = 2;
    public static int MOVE_SPIDER = 3;
    
    public static ArrayList ListUnique = new ArrayList();
    public static ArrayList ListAll = new ArrayList();
    
	public string id;
    public string name;
	public int minLevel;
	public int maxLevel;
	public string factionId;
	public float moveSpeed;
	public int str;
	public int agi;
	public int end;
	public int intellect;
	public int spi;
	public int defense; // flat defense
	public TextData greeting;
	public TextData greetingWarm; // if player has good-will with faction
	public TextData taunt;
	public bool isMerchant;
    public bool isUnique;
    public string lootId;
    public bool useInventoryWeapon;
    public string modelName;
    public int fireResist;
    public int poisonResist;
    public int alterationResist;
    public int wrathResist;
    public int iceResist;
    public bool isBoss;
    public int moveStyle; // normal, waterbound, flying, spider?
    public string labels;
    public bool isHumanoid;
    public ArrayList topicList;
    public ArrayList questStartList = null;
    public ArrayList questEndList = null;
    public ArrayList scriptList;

	
	public Npc()
	{
    }

    public TextData getGreetingText()
    {
        // Standing is tested from worst to best, so an enemy faction always gets the hostile line
        // even if a later check would also pass.
        if (StateMgr.instance.player.factionMgr.isFactionEnemy(factionId))
        {
            return new TextData() { txt = "\"Prepare to die!\"" };
        }
        if (StateMgr.instance.player.factionMgr.isFactionDisliked(factionId))
        {
            return new TextData() { txt = "\"I have nothing to say to you.  Leave me alone.\"" };
        }
        if (StateMgr.instance.player.factionMgr.isFactionLiked(factionId))
        {
            // An empty warm greeting falls back to the normal one.
            if (greetingWarm.txt != string.Empty)
                return greetingWarm;
            return greeting;
        }
        return greeting;
    }
    
    public ArrayList getEnabledTopics(string currentTopicId, ActorNPC actorNpc)
    {
        ArrayList topicList = new ArrayList();
        
        if (StateMgr.instance.player.factionMgr.isFactionDisliked(factionId))
        {
            // no topics, only farewell should be available
            return topicList;
        }
        
        // With no topic selected, the NPC's own top-level topics are offered. Inside a topic, that
        // topic's children come first, followed by the NPC's top-level topics minus the current
        // one and any topic the current one is a child of.
        if (currentTopicId == null)
        {
            foreach(string id in this.topicList)
            {
                if (GameDataMgr.instance.gameDataLoader.getTopic(id).isEnabled(StateMgr.instance.player, actorNpc))
                {
                    topicList.Add(id);
                }
            }
        }
        else
        {
            Topic currentTopic = GameDataMgr.instance.gameDataLoader.getTopic(currentTopicId);
            foreach(string id in currentTopic.topicList)
            {
                if (GameDataMgr.instance.gameDataLoader.getTopic(id).isEnabled(StateMgr.instance.player, actorNpc))
                {
                    topicList.Add(id);
                }
            }
            
            foreach(string id in this.topicList)
            {
                if (currentTopicId == id)
                    continue;
                    
                // Already added child topics
                if (currentTopic.isChildOf(GameDataMgr.instance.gameDataLoader.getTopic(id)))
                    continue;
                

                if (GameDataMgr.instance.gameDataLoader.getTopic(id).isEnabled(StateMgr.instance.player, actorNpc))
                {
                    topicList.Add(id);
                }
            }
        }
        return topicList;
    }
    
    public ArrayList getEnabledQuests(string currentTopicId)
    {
        ArrayList questList = new ArrayList();
        ActorPlayer player = StateMgr.instance.player;
        
        // Both branches start with every quest in questStartList whose canStartQuest accepts this
        // NPC; a selected topic can add one more, its startQuestId, when that quest can start.
        if (currentTopicId == null)
        {
            foreach(string questId in questStartList)
            {
                Quest quest = GameDataMgr.instance.gameDataLoader.getQuest(questId);  
                if (quest.canStartQuest(this))
                {
                    questList.Add(questId);
                }
            }
        }
        else
        {
            foreach(string questId in questStartList)
            {
                Quest quest = GameDataMgr.instance.gameDataLoader.getQuest(questId);  
                if (quest.canStartQuest(this))
                {
                    questList.Add(questId);
                }
            }
            
            Topic topic = (Topic)GameDataMgr.instance.gameDataLoader.getTopic(currentTopicId);
            // Topics with an empty startQuestId offer no quest.
            if (topic.startQuestId != string.Empty)
            {
                Quest quest = (Quest)GameDataMgr.instance.gameDataLoader.getQuest(topic.startQuestId);
                if (quest.canStartQuest(this))
                {
                    questList.Add(topic.startQuestId);
                }
            }
        }
        
        
        // Quests this NPC ends are listed while they are active and not completed; the Contains
        // check keeps a quest already listed for starting from appearing twice.
        foreach(string questId in questEndList)
        {
            Quest quest = GameDataMgr.instance.gameDataLoader.getQuest(questId);
            // active quests that are not yet completed show up
            int questStatus = player.questMgr.getQuestStatus(quest.id);
            if (!player.questMgr.isCompleted(quest.id) &&
                questStatus != QuestMgr.QUEST_STATUS_INACTIVE && 
                !questList.Contains(questId)) // duplicates not allowed
                questList.Add(questId);
        }
        return questList;
    }
    
    // called when player initiates end quest, return true if this NPC is the end quest
    public bool isEndQuestNpc(Quest q)
    {
        // Compares the quest's end-NPC id with this type's id.
        if (q.endQuestNpcId == id)
        {
            return true;
        }
        return false;
    }
}
