/*
 * Dialog topic data: its text, optional unlocks and costs, and the conditions under which it is
 * offered. isEnabled checks the player and, when given, the NPC; isChildOf walks the topic tree
 * through child ids resolved by the game data loader.
 */
using System;
using System.Collections;
using System.Xml.Serialization;
using UnityEngine;

public class Topic {
	public string id;
	public string name;
	public TextData text;
	public TextData playerText;//player dialog, only npc dialog is used for history
	public string recipeId;
	public string abilityId;
	public int goldCost;
	public int minLevel;
	public int maxLevel;
	public int minFaction;
	public int maxFaction;
	public int alignment;
	public string questPrereq;
	public string startQuestId;
	public string questActive;//must be active
	public string questIncomplete;//must be inactive or incomplete
	public string gameFlagReq;
	public string gameFlag;
	public string topicPrereq;
	public int factionValue;
	public string scriptId;
	public int reqHenchman;
	public string npcOwnerId;
	
	public ArrayList topicList;
	
	public Topic(){
		
	}
	
	/// <summary>
	/// A negative goldCost means a per-level price: goldCost -5 at player level 4 costs 20.
	/// </summary>
	public int getCost(){
		if(goldCost < 0){
			return (-1 * goldCost) * StateMgr.instance.player.level;
		}
		return goldCost;
	}
	
	/// <summary>
	/// Checks run in order and the first failing one returns false; level and faction bounds are
	/// inclusive, and an alignment below 0 or an empty quest or flag id skips its check.
	/// </summary>
	public bool isEnabled(ActorPlayer player, ActorNPC actorNpc){
		if(player.level < minLevel){
			return false;
		}
		
		if(player.level > maxLevel){
			return false;
		}
		if(alignment > -1){
			if(alignment != player.factionMgr.currentAlignment){
				return false;
			}
		}
		
		if(questActive != string.Empty){
			if(player.questMgr.isActive(questActive) == false){
				return false;
			}
		}
		if(questPrereq != string.Empty){
			if(player.questMgr.isCompleted(questPrereq) == false){
				return false;	
			}
		}
		
		if(questIncomplete != string.Empty){
			if(player.questMgr.isCompleted(questIncomplete) == true){
				return false;
			}
		}
		
		if(gameFlagReq != string.Empty){
			if(!player.achievementMgr.hasAchievement(gameFlagReq)){
				// This one flag value is also accepted without the achievement, but only inside
				// the date window and before the done flag is set; it then returns true at once,
				// skipping the NPC checks below.
				if(gameFlagReq == "Promo"){
					bool isInPromoWindow = this.isInPromoWindow(3,3,6,2011);
					MonoBehaviour.print("in promo window: " + isInPromoWindow);
					if(player.achievementMgr.hasAchievement("PromoDone")){
						return false;
					}
					if(isInPromoWindow == false){
						return false;
					}
					return true;
				}
				return false;
			}
		}
		
		if(actorNpc != null){
			if(actorNpc.isDead){
				return false;
			}
			// reqHenchman -1 forbids pets, 1 requires one, and any other value accepts both.
			if(reqHenchman == -1){
				if(actorNpc.isPet){
					return false;
				}
			}
			else if(reqHenchman == 1){
				if(!actorNpc.isPet){
					return false;
				}
			}
		
			if(player.factionMgr.getFactionValue(actorNpc.npc.factionId) < minFaction){
				return false;
			}
		
			if(player.factionMgr.getFactionValue(actorNpc.npc.factionId) > maxFaction){
				return false;
			}
		}
		
		return true;
	}
	
	/// <summary>
	/// True only when the local date has the given year and month and the day lies between startDay
	/// and finalDay inclusive.
	/// </summary>
	public bool isInPromoWindow(int startMonth, int startDay, int finalDay, int startYear){
		DateTime dNow = System.DateTime.Now;
		int yearToday = dNow.Year;
		int monthToday = dNow.Month;
		int dayOfMonthToday = dNow.Day;
		if(yearToday != startYear){
			MonoBehaviour.print("year: " + startYear + " -> " + yearToday);
			return false;
		}
		if(monthToday != startMonth){		
			return false;
		}
		if(dayOfMonthToday < startDay || dayOfMonthToday > finalDay){
			MonoBehaviour.print("day: " + startDay + "-" + finalDay + " -> " + dayOfMonthToday);
			return false;
		}
		
		return true;
	}
	
	//can apply to self
	public bool isChildOf(Topic tRoot){
		// Depth-first search: true if this topic is tRoot or any topic reachable through the
		// topicList ids below it.
		if(tRoot == null){
			return false;
		}
		
		if(tRoot.id == this.id){
			return true;
		}
		
		foreach(string childId in tRoot.topicList){
			if(isChildOf(GameDataMgr.instance.gameDataLoader.getTopic(childId))){
				return true;
			}
		}
		
		return false;
	}
	
	public void fillGuiElement(GuiElement2D elem){
		elem.SetText(name);
		elem.SetData("Topic", id);
	}
}
