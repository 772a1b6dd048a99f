/*
 * Describes one quest objective and turns it into a one-line journal text, resolving item, NPC and
 * topic ids through the loaded game data; goalType selects among the four type constants.
 */
using System.Xml.Serialization;

public class QuestGoal {
	public static int GOAL_TYPE_GATHER = 1;
	public static int GOAL_TYPE_KILL = 2;
	public static int GOAL_TYPE_ASK = 3;
	public static int GOAL_TYPE_GAME_FLAG = 4;
	
	public string id;
	public string name;//description
	public int goalType;
	public string targetId;
	public int quantity;
	
	public QuestGoal(){
		
	}
	
	public string getDesc(Quest quest){
		if(goalType == GOAL_TYPE_GATHER){
			if(quantity == 1){
				// Only single-item gather goals can read as Deliver, and only when the target is
				// the item given on accept.
				if(quest.itemOnAccept == targetId){
					return "*Deliver " + GameDataMgr.instance.gameDataLoader.getItem(this.targetId).name;
				}				
				return "*Find " + GameDataMgr.instance.gameDataLoader.getItem(this.targetId).name;
			}
			else{
				return "*Find " + quantity +" " + GameDataMgr.instance.gameDataLoader.getItem(this.targetId).name;
			}
		}
		else if(goalType == GOAL_TYPE_KILL){
			if(quantity == 1){
				UnityEngine.MonoBehaviour.print("KillTargetId: " + targetId);
				Npc mob = StateMgr.instance.gameData.getNpc(targetId);				

				return "*Kill " + mob.name;
			}
			else{
				return "*Kill " + quantity + " " + GameDataMgr.instance.gameDataLoader.getNpc(this.targetId).name;
			}
		}
		
		else if(goalType == GOAL_TYPE_ASK){
			Topic topic = GameDataMgr.instance.gameDataLoader.getTopic(this.targetId);
			// Names the NPC who owns the topic, not an NPC stored on the goal.
			return "*Ask " + GameDataMgr.instance.gameDataLoader.getNpc(topic.npcOwnerId).name + " about " + topic.name;
		}
		
		else if(goalType == GOAL_TYPE_GAME_FLAG){
			return "*" + this.name;
		}
		
			
		// Unknown goal types produce an empty description.
		return string.Empty;
	}
}
