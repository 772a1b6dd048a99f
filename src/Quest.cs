/*
 * Quest definition data plus the logic that decides whether the player may start it and builds its
 * journal and reward texts. Eligibility reads the player through StateMgr.instance and combines
 * faction standing, level, prerequisite quest and completion state. Each summary builder resets
 * and recounts numSummaryLines, so getSummaryNumLines reports the line count of whichever summary
 * was built last.
 */
using System.Collections;
using System.Xml.Serialization;
using System.Collections.Generic;

public class Quest {
	public static int MAX_REWARDS = 4;
	public static List<Quest> ListAll = new List<Quest>();
	public string id;
	public string name;
	public int goldValue;
	public string prereqId;
	public int minLevel;
	public string itemOnAccept;
	public TextData startText;
	public TextData progressText;
	public TextData endText;
	public int xp;
	public int factionValue;
	public int minFaction;
	public int maxTicks;
	public string gameFlag;
	public TextData journalEntry;
	public ArrayList itemList;
	public ArrayList goalList;
	public string endQuestNpcId;
	
	private int numSummaryLines;

	public Quest(){
		
	}

	/// <summary>
	/// Faction standing is checked only when a giver NPC is passed; a null giver skips it. A quest
	/// already completed can never be started again.
	/// </summary>
	public bool canStartQuest(Npc npcGiver){		
		if(npcGiver != null){
			if(StateMgr.instance.player.factionMgr.getFactionValue(npcGiver.factionId) < minFaction){
				return false;
			}	
		}
		
		if(isPrereqsComplete(StateMgr.instance.player.questMgr)){
			if(!StateMgr.instance.player.questMgr.isCompleted(id)){
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Gold and XP lines appear only when positive, and the item line only when an item is passed.
	/// </summary>
	public string getRewardSummary(Item itemChosen){
		string summary = "Quest Completed: " + this.name + "\n";
		
		if(goldValue > 0){
			summary += "\nYou receive: " + goldValue + " gold";
		}
		
		if(xp > 0){
			summary += "\nYou receive: " + xp + " XP";
		}
		
		if(itemChosen != null){
			summary += "\nYou receive: " + itemChosen.name;
		}
		
		return summary;
	}
	
	/// <summary>
	/// Shorter variant: a plain name heading, and every goal gets a status suffix when showStatus
	/// is set.
	/// </summary>
	public string getSummaryTextSimple(GameDataLoader gameData, bool showStatus, QuestMgr questMgr){
		numSummaryLines = 0;
		string summary = name + "\n";
		numSummaryLines += 1;
		if(showStatus){
			summary += "Status: " + questMgr.getQuestStatusText(id) + "\n";
			numSummaryLines += 1;
			if(this.maxTicks > 0){
				summary += "Time Remaining: " + questMgr.getQuestTimeRemaining(this) + "\n";
				numSummaryLines += 1;
			}
		}

		// Time remaining is shown with status and the total time allowed without it; quests with
		// maxTicks 0 show neither.
		if(this.maxTicks > 0 && (!showStatus)){
			summary += "Time Allowed: " + StateMgr.ticksToMinutes(this.maxTicks) + " minutes" + "\n";
			numSummaryLines += 1;
		}

		foreach(string goalId in goalList){
			QuestGoal goal = gameData.getQuestGoal(goalId);
			summary += goal.getDesc(this);
			if(showStatus){
				summary += " (" + questMgr.getGoalStatusText(goal) + ")";
			}
			summary += "\n";
			numSummaryLines += 1;
		}
		
		return summary;
	}
	
	/// <summary>
	/// Line count example: no status, no time limit, two goals, gold 10 and xp 0 give 1 heading + 2
	/// goals + 3 (speak line, blank, rewards heading) + 1 gold line = 7.
	/// </summary>
	public string getSummaryText(GameDataLoader gameData, bool showStatus, QuestMgr questMgr){
		numSummaryLines = 0;
		string summary = "Quest: " + name + "\n";
		numSummaryLines += 1;
		if(showStatus){
			summary += "Status: " + questMgr.getQuestStatusText(id) + "\n";
			numSummaryLines += 1;
			if(this.maxTicks > 0){
				summary += "Time Remaining: " + questMgr.getQuestTimeRemaining(this) + "\n";
				numSummaryLines += 1;
			}
		}
		
		
		if(this.maxTicks > 0 && (!showStatus)){
			summary += "Time Allowed: " + StateMgr.ticksToMinutes(this.maxTicks) + " minutes" + "\n";
			numSummaryLines += 1;
		}
		
		
		foreach(string goalId in goalList){
			QuestGoal goal = gameData.getQuestGoal(goalId);
			summary += goal.getDesc(this);
			// The goal whose target is the item handed over on accept gets no status suffix.
			if(showStatus && itemOnAccept != goal.targetId){				
				summary += " (" + questMgr.getGoalStatusText(goal) + ")";
			}
			summary += "\n";
			numSummaryLines += 1;
		}
		
		summary += "*Speak with " + gameData.getNpc(endQuestNpcId).name;
		
		summary += "\n\nQuest Rewards\n";
		numSummaryLines += 3;
		if(goldValue != 0){
			summary += "Gold: " + goldValue + "\n";
			numSummaryLines += 1;
		}

		if(xp != 0){
			summary += "XP: " + xp + "\n";
			numSummaryLines += 1;
		}
		
		return summary;		
	}
	
	/// <summary>
	/// Always prints both gold and XP, even when zero, and counts fixed blocks of 3 and 6 lines for
	/// the heading and for the speak-plus-rewards text.
	/// </summary>
	public string getSummaryTextOld(GameDataLoader gameData, bool showStatus, QuestMgr questMgr){
		numSummaryLines = 0;
		string summary = "Quest Summary\n\n";
		numSummaryLines += 3;
		if(showStatus){
			summary += "Status: " + questMgr.getQuestStatusText(id) + "\n";
			numSummaryLines += 1;
			if(this.maxTicks > 0){
				summary += "Time Remaining: " + questMgr.getQuestTimeRemaining(this) + "\n";
				numSummaryLines += 1;
			}
		}
		
		
		if(this.maxTicks > 0 && (!showStatus)){
			summary += "Time Allowed: " + StateMgr.ticksToMinutes(this.maxTicks) + " minutes" + "\n";
			numSummaryLines += 1;
		}
		
		
		foreach(string goalId in goalList){
			QuestGoal goal = gameData.getQuestGoal(goalId);
			summary += goal.getDesc(this);
			if(showStatus && itemOnAccept != goal.targetId){				
				summary += " (" + questMgr.getGoalStatusText(goal) + ")";
			}
			summary += "\n";
			numSummaryLines += 1;
		}
		
		summary += "*Speak with " + gameData.getNpc(endQuestNpcId).name;
		
		summary += "\n\nQuest Rewards\n\n" 
			+ "Gold: " + goldValue
			+ "\nXP: " + xp;
	
		numSummaryLines += 6;
		
		return summary;		
	}

	/// <summary>
	/// Only meaningful after one of the summary methods has run on this instance.
	/// </summary>
	public int getSummaryNumLines(){
		return numSummaryLines;
	}

	
	/// <summary>
	/// Passes when the player's level is at least minLevel and either no prerequisite is set or
	/// that prerequisite has been completed.
	/// </summary>
	public bool isPrereqsComplete(QuestMgr questMgr){
		if(StateMgr.instance.player.level < minLevel){
			return false;
		}
		if(prereqId != string.Empty){
			if(!questMgr.isCompleted(prereqId)){
				return false;
			}
		}
		
		return true;
	}	
	
	public void fillGuiElement(GuiElement2D elem){
		elem.SetText("*" + name);
		elem.SetData("Quest", id);
	}
}
