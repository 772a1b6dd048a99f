/// <summary>
/// Tests a player's quest status against a condition chosen at construction: inactive, in progress,
/// completed, or anything but completed. Each call reads the status fresh, and an unknown condType
/// returns false.
/// </summary>
public class QuestConditionTest
{
	public static int COND_QUEST_IN_PROGRESS = 1;
	public static int COND_QUEST_COMPLETED = 2;
	public static int COND_QUEST_INACTIVE = 0;
	public static int COND_QUEST_NOT_COMPLETED = 3;
	
	public int condType;
	
	public QuestConditionTest(int condType)
	{
		this.condType = condType;
	}
	
	public bool test(ActorPlayer player, string questId)
	{
		if(condType == COND_QUEST_INACTIVE) 
		{
			int qStatus = player.questMgr.getQuestStatus(questId);
			if(qStatus == QuestMgr.QUEST_STATUS_INACTIVE) 
			{
				return true;
			}
			return false;
			
		}
		if(condType == COND_QUEST_IN_PROGRESS) 
		{
			int qStatus = player.questMgr.getQuestStatus(questId);
			if(qStatus == QuestMgr.QUEST_STATUS_IN_PROGRESS) 
			{
				return true;
			}
			return false;
			
		}
		if(condType == COND_QUEST_COMPLETED) 
		{
			int qStatus = player.questMgr.getQuestStatus(questId);
			if(qStatus == QuestMgr.QUEST_STATUS_QUEST_COMPLETED) 
			{
				return true;
			}
			return false;
			
		}
		if(condType == COND_QUEST_NOT_COMPLETED) 
		{
			int qStatus = player.questMgr.getQuestStatus(questId);
			if(qStatus == QuestMgr.QUEST_STATUS_QUEST_COMPLETED) 
			{
				return false;
			}
			return true;
			
		}
		return false;
	}
}
