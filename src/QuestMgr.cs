/*
 * Tracks the player's quests: active ones as QuestInstance objects keyed by quest id, capped at
 * MAX_ACTIVE_QUESTS, and completed ones as a list of ids. onCompleteQuest pays rewards, consumes
 * gathered items and notifies the faction and achievement managers, then moves the quest from
 * active to completed. Game events such as ticks, NPC deaths and location messages scan the active
 * quests to abandon timed-out ones or post overlay messages. findQuestProgressUpdate stores a
 * pending update that onDisplayQuestProgress later shows and clears.
 */
using System.Collections;
using UnityEngine;

public class QuestMgr {
	/// <summary>
	/// Status codes returned by getQuestStatus and mapped to text by getQuestStatusText.
	/// </summary>
	public static int QUEST_STATUS_INACTIVE = 0;
	public static int QUEST_STATUS_IN_PROGRESS = 1;
	public static int QUEST_STATUS_GOALS_COMPLETED = 2;
	public static int QUEST_STATUS_QUEST_COMPLETED = 3;
	/// <summary>
	/// addActiveQuest refuses a quest when the table already holds exactly this many entries.
	/// </summary>
	public static int MAX_ACTIVE_QUESTS = 8;
	
    /// <summary>
    /// Quest id to QuestInstance; the Hashtable indexer returns null for absent ids, which the
    /// lookups here rely on.
    /// </summary>
    public Hashtable htActiveQuest;
	/// <summary>
	/// Completed quest ids; addCompletedQuest adds without checking for duplicates.
	/// </summary>
	public ArrayList completedQuestList;

	public QuestInstance currentQuestToTrack;
	public Vector3 currentQuestTrackNpcPos;
	/// <summary>
	/// Pending update written by findQuestProgressUpdate and consumed by onDisplayQuestProgress;
	/// when several quests match, the last one scanned wins.
	/// </summary>
	public QuestProgressUpdate questProgressUpdate;
	
	ActorPlayer player;
	GameDataLoader gameData;
	
	// ---------------------------------------------------------------------------
	
	public QuestMgr(ActorPlayer player) {
		this.player = player;
		this.gameData = GameDataMgr.instance.gameDataLoader;
        htActiveQuest = new Hashtable();
		completedQuestList = new ArrayList();
	}

	public int getNumActiveQuests() {
		return htActiveQuest.Count;
	}

	public int getNumCompletedQuests() {
		return completedQuestList.Count;
	}
	
	public void fillActiveQuests(ArrayList list) {
		// The caller's list is cleared first, so it ends with exactly the active instances, in the
		// Hashtable's unspecified order.
		list.Clear();
		
		IDictionaryEnumerator e = htActiveQuest.GetEnumerator();
		while(e.MoveNext()) {
			QuestInstance qi = (QuestInstance)e.Value;
			list.Add(qi);
		}		
	}
	
	/// <summary>
	/// An active quest reports goals-completed or in-progress; any other id falls back to
	/// isCompleted, so an empty id returns QUEST_STATUS_QUEST_COMPLETED.
	/// </summary>
	public int getQuestStatus(string questId) {
		QuestInstance qi = (QuestInstance)htActiveQuest[questId];
		if(qi == null) {
			if(isCompleted(questId)) {
				return QUEST_STATUS_QUEST_COMPLETED;
			}
			return QUEST_STATUS_INACTIVE;
		}
		if(qi.isGoalsCompleted()) {
			return QUEST_STATUS_GOALS_COMPLETED;
		}
		return QUEST_STATUS_IN_PROGRESS;
	}
	
	public void addCompletedQuest(string questId) {
		completedQuestList.Add(questId);
	}
	
	public bool isCompleted(string questId) {
		if(questId == string.Empty) {
			return true; // Special case where there is no quest requirement.
		}
		if(completedQuestList.Contains(questId)) {
			return true;
		}
		return false;
	}
	
	public bool addActiveQuest(string questId) {
		if(htActiveQuest.Count == MAX_ACTIVE_QUESTS) {
			return false; // Reached max capacity.
		}
		// Assigning through the indexer replaces an existing entry for the same id with a fresh
		// instance without raising the count.
		htActiveQuest[questId] = new QuestInstance(player, gameData.getQuest(questId));
		return true;
	}
	
	public void removeActiveQuest(string questId) {
		htActiveQuest.Remove(questId);
	}
	
	/// <summary>
	/// Returns false and changes nothing if the quest is inactive or addItemInstance returns a
	/// negative value, because the reward item is added before any XP or gold is given.
	/// </summary>
	public bool onCompleteQuest(string questId, Item rewardItem) {
		QuestInstance qi = (QuestInstance)htActiveQuest[questId];
		if(qi == null) {
			return false;
		}
		if(rewardItem != null) {
			int reward = player.inventory.addItemInstance(new ItemInstance(rewardItem));
			if(reward < 0) {
				return false;
			}
		}
		player.addXP(qi.quest.xp);
		player.inventory.addGold(qi.quest.goldValue);
		
		// Each gather goal consumes its items one call at a time; a quantity of 3 calls
		// consumeItem three times.
		foreach(string questGoalId in qi.quest.goalList) {
			QuestGoal goal = gameData.getQuestGoal(questGoalId);
			
			// Consume special gather based quest items.
			if(goal.goalType == QuestGoal.GOAL_TYPE_GATHER) {
				for(int i = 0; i < goal.quantity; i++) {
					player.inventory.consumeItem(gameData.getItem(goal.targetId));
				}
			}			
		}
		
		player.factionMgr.onCompleteQuest(qi.quest);
		
		// The quest is still active here, so findQuestProgressUpdate may pick this quest itself as
		// the pending update.
		if(qi.quest.gameFlag != string.Empty) {
			player.achievementMgr.ensureAchievement(qi.quest.gameFlag, Achievement.ACHIEVEMENT_TYPE_GAME_FLAG);
			findQuestProgressUpdate(qi.quest.gameFlag);
		}
		
		// The move to completed happens only after all rewards, so saved data lists the quest in
		// one place.
		removeActiveQuest(questId);
		addCompletedQuest(questId);
		
		if(currentQuestToTrack == qi) {
			setCurrentQuestToTrack(null);
		}
		
		return true;
	}
	
	public bool isActive(string questId) {
		QuestInstance qi = (QuestInstance)htActiveQuest[questId];
		if(qi != null) {
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Reads in the order saveToStream writes. Entries go through addActiveQuest, so those past
	/// MAX_ACTIVE_QUESTS are skipped along with their start tick, and existing state is added to,
	/// not cleared.
	/// </summary>
	public void loadFromStream(FileReadStream stm) {
		int numActive = stm.readInt();
		for(int i = 0; i < numActive; i++) {
			string id = stm.readString();
			int tickStart = stm.readInt();
			addActiveQuest(id);
			QuestInstance qi = (QuestInstance)htActiveQuest[id];
			if(qi != null) {
				qi.tickStart = tickStart;
			}
		}
		int numCompleted = stm.readInt();
		for(int i = 0; i < numCompleted; i++) {
			string id = stm.readString();
			addCompletedQuest(id);
		}
	}
	
	public void saveToStream(FileWriteStream stm) {
		stm.writeInt(htActiveQuest.Count);
		IDictionaryEnumerator e = htActiveQuest.GetEnumerator();
        while (e.MoveNext())
        {
			QuestInstance qi = (QuestInstance)e.Value;
			stm.writeString(qi.quest.id);
			stm.writeInt(qi.tickStart);
        }
		stm.writeInt(completedQuestList.Count);
		foreach(string questId in completedQuestList) {		
			stm.writeString(questId);
		}
	}
	
	/// <summary>
	/// Null clears tracking and zeroes the position. Otherwise the tracked instance is the table
	/// entry for the id, or null if the quest is inactive. The position comes from the first NPC
	/// that ends the quest and is left unchanged if none does.
	/// </summary>
	public void setCurrentQuestToTrack(string questId) {
		if(questId == null) {
			currentQuestToTrack = null;
			currentQuestTrackNpcPos = Vector3.zero;
			return;
		}			
		
		QuestInstance currentQuestToComplete = (QuestInstance)htActiveQuest[questId];
		currentQuestToTrack = currentQuestToComplete;
		
		foreach(ActorNPC npc in StateMgr.instance.npcListAll) {
			if(npc.isEndQuestNpc(questId)) {
				currentQuestTrackNpcPos = npc.gameObject.transform.position;
				break;
			}
		}
	}
	
	/// <summary>
	/// Returns the active instance or null; currentQuestToTrack is neither read nor changed.
	/// </summary>
	public QuestInstance getCurrentQuestToTrack(string questId) {
		QuestInstance currentQuestToComplete = (QuestInstance)htActiveQuest[questId];
		return currentQuestToComplete;
	}

	/// <summary>
	/// Gather goals count inventory capped at the goal, so 7 held for a goal of 5 reads "5 / 5".
	/// Kill goals read the achievement quantity, and ask and game-flag goals read Complete or
	/// Incomplete. Other types return empty.
	/// </summary>
	public string getGoalStatusText(QuestGoal goal) {
		if(goal.goalType == QuestGoal.GOAL_TYPE_GATHER) {
			int num = player.inventory.getTotalItemQuantity(goal.targetId);
			if(num > goal.quantity) {
				num = goal.quantity; // Don't go over completed quantity.
			}
			return num + " / " + goal.quantity;
		}
		
		if(goal.goalType == QuestGoal.GOAL_TYPE_KILL) {
			return player.achievementMgr.getAchievement(goal.targetId, true).quantity + " / " + goal.quantity;
		}
		if(goal.goalType == QuestGoal.GOAL_TYPE_ASK || goal.goalType == QuestGoal.GOAL_TYPE_GAME_FLAG) {
			if(player.achievementMgr.hasAchievement(goal.targetId)) {
				return "Complete";
			} else {
				return "Incomplete";
			}
		}
		return string.Empty;
	}
	
	/// <summary>
	/// With maxTicks 600, a start tick of 100 and a current tick of 400, this leaves 300 ticks,
	/// converted by StateMgr.ticksToMinutes.
	/// </summary>
	public string getQuestTimeRemaining(Quest quest) {
		QuestInstance qi = (QuestInstance)htActiveQuest[quest.id];
		if(qi == null) {
			return string.Empty;
		}
		
		int elapsed = StateMgr.instance.gameTick - qi.tickStart;
		int remains = quest.maxTicks - elapsed;
		return StateMgr.ticksToMinutes(remains) + " minutes";
	}
	
	public string getQuestStatusText(string questId) {
		int status = getQuestStatus(questId);
		if(status == QUEST_STATUS_INACTIVE) {
			return "Inactive";
		}
		if(status == QUEST_STATUS_IN_PROGRESS) {
			return "In Progress";
		}
		if(status == QUEST_STATUS_GOALS_COMPLETED) {
			return "Ready To Complete";
		}
		if(status == QUEST_STATUS_QUEST_COMPLETED) {
			return "Complete";
		}
		return string.Empty;
	}
	
	/// <summary>
	/// Posts one message for each active quest with a kill goal on this NPC, showing its current
	/// count.
	/// </summary>
	public void onNpcDeath(Npc npc) {
		IDictionaryEnumerator e = htActiveQuest.GetEnumerator();
		while(e.MoveNext()) {
			QuestInstance qi = (QuestInstance)e.Value;
			QuestGoal goal = qi.isKillGoal(npc);
			
			if(goal != null) {
				string desc = goal.getDesc(qi.quest) + " (" + getGoalStatusText(goal) + ")";
				GuiOverlayGame.createOverlayMessage(qi.quest.name + "\n" + desc);
			}
		}
	}
	
	/// <summary>
	/// Only quests with positive maxTicks are timed. When fewer than one tick remains, the quest is
	/// removed and the loop stops, because changing a Hashtable invalidates its enumerator; other
	/// expired quests wait for later ticks. A summary is shown whenever the remaining ticks are a
	/// multiple of 30.
	/// </summary>
	public void onTick() {
		IDictionaryEnumerator e = htActiveQuest.GetEnumerator();
		while(e.MoveNext()) {		
			QuestInstance qi = (QuestInstance)e.Value;
			if(qi.quest.maxTicks > 0) {
				int elapsed = StateMgr.instance.gameTick - qi.tickStart;
				int remains = qi.quest.maxTicks - elapsed;
				if(remains < 1) {
					GuiOverlayGame.createOverlayMessage("Quest Abandoned: " + qi.quest.name);
					removeActiveQuest(qi.quest.id);
					break;
				} else if((remains % 30) == 0) {
					GuiOverlayGame.createOverlayMessage(qi.quest.getSummaryTextSimple(gameData, true, this));
				}
			}
		}
	}
	
	/// <summary>
	/// Nothing is displayed here; the match waits in questProgressUpdate.
	/// </summary>
	public void findQuestProgressUpdate(Item item) {
		IDictionaryEnumerator e = htActiveQuest.GetEnumerator();
		while(e.MoveNext()) {
			QuestInstance qi = (QuestInstance)e.Value;
			QuestGoal goal = qi.isItemGoal(item);
			
			if(goal != null) {
				questProgressUpdate = new QuestProgressUpdate();
				questProgressUpdate.qi = qi;
				questProgressUpdate.goal = goal;
			}
		}
	}
	
	public void findQuestProgressUpdate(string gameFlag) {
		IDictionaryEnumerator e = htActiveQuest.GetEnumerator();
		while(e.MoveNext()) {
			QuestInstance qi = (QuestInstance)e.Value;
			QuestGoal goal = qi.isGameFlagGoal(gameFlag);
			
			if(goal != null) {
				questProgressUpdate = new QuestProgressUpdate();
				questProgressUpdate.qi = qi;
				questProgressUpdate.goal = goal;
			}
		}
	}

	/// <summary>
	/// True if any active quest has a goal on this game flag.
	/// </summary>
	public bool isGameFlagGoal(string gameFlag) {
		IDictionaryEnumerator e = htActiveQuest.GetEnumerator();
		while(e.MoveNext()) {
			QuestInstance qi = (QuestInstance)e.Value;
			QuestGoal goal = qi.isGameFlagGoal(gameFlag);
			
			if(goal != null) {
				return true;
			}
		}
		return false;
	}
		
	/// <summary>
	/// The flag joins the NPC id and the message with an underscore, so id guard and message gate
	/// give guard_gate. The achievement is recorded only when some active quest has a goal on that
	/// flag.
	/// </summary>
	public void onLocationMsgNpc(string locationMsg, ActorNPC actorNpc) {
		string locationGameFlag = actorNpc.npc.id + "_" + locationMsg;
		IDictionaryEnumerator e = htActiveQuest.GetEnumerator();
		while(e.MoveNext()) {
			QuestInstance qi = (QuestInstance)e.Value;
			QuestGoal goal = qi.isGameFlagGoal(locationGameFlag);
			
			if(goal != null) {
				player.achievementMgr.ensureAchievement( locationGameFlag, Achievement.ACHIEVEMENT_TYPE_GAME_FLAG);
				string desc = goal.getDesc(qi.quest) + " (" + getGoalStatusText(goal) + ")";
				GuiOverlayGame.createOverlayMessage(qi.quest.name + "\n" + desc);
			}
		}
	}
	
	/// <summary>
	/// Shows the pending update once and clears it, so a second call shows nothing until a new
	/// update is found.
	/// </summary>
	public void onDisplayQuestProgress() {
		if(questProgressUpdate == null) {
			return;
		}
		
		string desc = questProgressUpdate.goal.getDesc(questProgressUpdate.qi.quest) + " (" + getGoalStatusText(questProgressUpdate.goal) + ")";
		GuiOverlayGame.createOverlayMessage(questProgressUpdate.qi.quest.name + "\n" + desc);
		questProgressUpdate = null;
	}
}
