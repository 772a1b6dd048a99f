/*
 * Binds a quest to a player and checks its goals against the player's inventory and achievements,
 * looking each goal up by id in gameData. tickStart is the next game tick, or 0 when no StateMgr
 * exists.
 */
using System.Xml.Serialization;

public class QuestInstance
{
	private ActorPlayer player; 
	public Quest quest;
	public int tickStart;

	public QuestInstance(ActorPlayer player, Quest quest)
	{
		this.player = player;
		this.quest = quest;
		if(StateMgr.instance != null) 
		{
			tickStart = StateMgr.instance.gameTick + 1;
		}
		else
		{
			tickStart = 0;
		}
	}
	
	
	
	
	
	
	/// <summary>
	/// Every goal must pass: gather goals compare item count, kill goals compare the achievement's
	/// quantity, and ask or flag goals need the achievement. Unknown goal types and an empty goal
	/// list pass.
	/// </summary>
	public bool isGoalsCompleted()
	{
		foreach(string goalId in quest.goalList) 
		{
			QuestGoal goal = player.gameData.getQuestGoal(goalId);

			if(goal.goalType == QuestGoal.GOAL_TYPE_GATHER) 
			{
				if(player.inventory.getTotalItemQuantity(goal.targetId) < goal.quantity) 
				{
					return false;
				}				
			}
			else if(goal.goalType == QuestGoal.GOAL_TYPE_KILL) 
			{
				if(player.achievementMgr.getAchievement(goal.targetId, true).quantity < goal.quantity) 
				{
					return false;
				}				
			}
			else if(goal.goalType == QuestGoal.GOAL_TYPE_ASK) 
			{
				if(!player.achievementMgr.hasAchievement(goal.targetId)) 
				{
					return false;
				}
			}
			else if(goal.goalType == QuestGoal.GOAL_TYPE_GAME_FLAG) 
			{
				if(!player.achievementMgr.hasAchievement(goal.targetId)) 
				{
					return false;
				}
			}

		}
		return true;
	}
	
	/// <summary>
	/// Returns the first kill goal for this NPC, or null; the item and flag lookups below work the
	/// same way.
	/// </summary>
	public QuestGoal isKillGoal(Npc npc)
	{
		foreach(string goalId in quest.goalList) 
		{
			QuestGoal goal = player.gameData.getQuestGoal(goalId);
			
			if(goal.goalType == QuestGoal.GOAL_TYPE_KILL && goal.targetId == npc.id) 
			{
				return goal;
			}
		}
		return null;
	}



	public QuestGoal isItemGoal(Item item)
	{
		foreach(string goalId in quest.goalList) 
		{
			QuestGoal goal = player.gameData.getQuestGoal(goalId);
			
			if(goal.goalType == QuestGoal.GOAL_TYPE_GATHER && goal.targetId == item.id) 
			{
				return goal;
			}
		}
		return null;
	}



	public QuestGoal isGameFlagGoal(string flag)
	{
		foreach(string goalId in quest.goalList) 
		{
			QuestGoal goal = player.gameData.getQuestGoal(goalId);
			
			if(goal.goalType == QuestGoal.GOAL_TYPE_GAME_FLAG && goal.targetId == flag) 
			{
				return goal;
			}
		}
		return null;
	}



}
