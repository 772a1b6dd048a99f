/*
 * Handles taps and show/hide changes for the in-game overlay. Action-bar presses go to the player
 * (attack, defend, activate, loot, talk, equip, use item, ability, dismount), and other buttons
 * open paused tab views for profile, map, loot and trade. The constructor looks up scene objects
 * and cameras once, and onShowGroup and onHideGroup then switch those same sprite layers, world
 * icons and actor-model camera on and off. Views that show character models set the terrain
 * camera's culling mask to zero, and onShowGroup puts it back from camTerrainMask. Abilities that
 * need a confirmation or an item choice pause the game and record modalMode and
 * selectedAbilityInstance, which onModalDialogClosed reads to finish the action.
 */
using System;
using UnityEngine;

public class GuiOverlayGameHandler : GuiHandler
{
	public GuiOverlayGameHandler (GuiMgr guiMgr, StateMgr stateMgr, ActorPlayer player, GuiOverlayGame guiGame)
	{
		this.guiMgr = guiMgr;
		this.stateMgr = stateMgr;
		this.player = player;
		this.guiGame = guiGame;
		
		this.guiTabView  = guiGame.guiTabView;
		
		// These GameObject.Find lookups run only here, and onShowGroup and onHideGroup use the
		// results without null checks, so the named objects must already exist in the scene when
		// the handler is built.
		spriteManagerTabObj = GameObject.Find("SpriteManagerTab");
		spriteManagerTopObj = GameObject.Find("SpriteManagerTop");
		spriteManagerTabBackgroundObj = GameObject.Find("SpriteManagerTabBackground");
		worldIconMgr = GameObject.Find("WorldIconMgr");
		textLayerTopObj = GameObject.Find("GuiCameraTextTop");
		SpriteManager sm = guiGame.gameObject.GetComponent<SpriteManager>();
		spriteManagerGameRenderer = sm.meshRenderer;
		
		// camTerrain is the main camera. The profile, map and trade views set its cullingMask to
		// zero, and onShowGroup restores it.
		GameObject obj =  Camera.main.gameObject;
		camTerrain = (Camera)obj.GetComponent(typeof(Camera));
		
		GameObject objCamActorModelTerrain = GameObject.Find("CameraActorModelTerrainObject");
		if(objCamActorModelTerrain != null) {
			camActorModel = (Camera)objCamActorModelTerrain.GetComponent(typeof(Camera));
		}
		
		// Unity's layerCullDistances takes one entry per layer, 32 in all. An entry of zero means
		// that layer uses the camera's far clip plane, so only the terrain detail layers get their
		// own distances here.
		float[] distances = new float[32];
		ZoneInfo zoneInfo = (ZoneInfo)GameObject.FindObjectOfType(typeof(ZoneInfo));
				
        distances[TagInfo.LAYER_TERRAIN_DETAIL] = zoneInfo.terrainDetailDistance;
        distances[TagInfo.LAYER_TERRAIN_DETAIL_MEDIUM] = zoneInfo.terrainDetailMediumDistance;
		// The terrain object layer gets its own distance only when it differs from the zone's
		// default view distance. Otherwise its entry stays 0 and the far plane applies.
		if (zoneInfo.defaultViewDistance != zoneInfo.terrainObjectDistance) {
			distances[TagInfo.LAYER_TERRAIN_OBJECT] = zoneInfo.terrainObjectDistance;				
		}
		
		// The actor-model camera is optional, so the distances are applied only when it was found.
		if( camActorModel != null) {
			camActorModel.layerCullDistances = distances;
		}
	}

	private GuiMgr guiMgr;
	private ActorPlayer player;
	private StateMgr stateMgr;
	private GuiOverlayGame guiGame;
	public GuiOverlayTabView guiTabView;
	
	private GameObject spriteManagerTabObj;
	private GameObject spriteManagerTabBackgroundObj;
	private GameObject spriteManagerTopObj;
	private GameObject worldIconMgr;
	private GameObject textLayerTopObj;
	private MeshRenderer spriteManagerGameRenderer;
	
	/// <summary>
	/// Set by onLoot when the looted inventory belongs to a non-player actor. onShowGroup calls its
	/// onLoot once the game overlay returns, then clears it.
	/// </summary>
	private ActorNPC actorNpcLooted = null;
	private QuestProgressUpdate questProgressUpdate = null;
	
	private Camera camActorModel;
	private Camera camTerrain;
	/// <summary>
	/// Public and assigned elsewhere. onShowGroup copies it back into the terrain camera only when
	/// that camera's mask is zero.
	/// </summary>
	public int camTerrainMask;
	
	/// <summary>
	/// Holds "ChooseItem", "ConfirmCrime" or "ConfirmAttackFriend", which tells onModalDialogClosed
	/// which pending action to finish.
	/// </summary>
	private string modalMode;
	private AbilityInstance selectedAbilityInstance;
	
	/// <summary>
	/// Ranges are in world units. The talk check adds the target controller's radius to TALK_RANGE,
	/// but the loot check uses LOOT_NPC_RANGE as it is.
	/// </summary>
	private static float TALK_RANGE = 7f;
	private static float LOOT_NPC_RANGE = 6f;
	
	
	// ----------------------------------------------------
	public override void onTouch(GuiElement2D elem) {
		// Elements carrying a playerAction are action links, and disabled links do nothing. Other
		// elements are matched by their user data string or by identity with known overlay
		// elements.
		if(elem.playerAction != null) {			
			if(!elem.playerAction.isEnabled()){
				return;
			}
			
			int actionType = elem.playerAction.actionType;
			if(actionType == PlayerAction.PLAYER_ACTION_ATTACK) {
				player.toggleAttack();
				// With autoSwing off, toggling attack also turns the player toward a target that
				// is not in front and updates attacks at once, without waiting.
				if(!PlayerOptions.autoSwing) {
					if((player.targetInfo != null) && !player.isInFrontOfMe(player.targetInfo.t)) {
						player.faceTarget();
					}
					player.updateAttacks();
				}
				guiGame.updatePlayerStatus();
			}
			else if (actionType == PlayerAction.PLAYER_ACTION_DEFEND) {
				player.onActionDefend();
			}
			else if(actionType == PlayerAction.PLAYER_ACTION_ACTIVATE){
				// Casts the target's Activatable component directly, so this branch needs a
				// current target that has one.
				Activatable activatable = (Activatable)player.targetInfo.obj.GetComponent(typeof(Activatable));
				if (activatable.isInActivateRange(player)) {
					activatable.onActivate();
				} else {
					guiGame.guiMessageGame.ShowMessage("You are too far away.");
				}
			}
			else if(actionType == PlayerAction.PLAYER_ACTION_LOOT) {
				// The loot range test is strict. A corpse 5.9 units away opens the loot view, but
				// one exactly 6 units away shows the too-far message.
				if ((Vector3.Distance(player.targetInfo.t.position, player.myTransform.position) < LOOT_NPC_RANGE)) {
					onLoot(player.targetInfo.targetName, player.targetInfo.actorNpc.inventory);
				}else {
					guiGame.guiMessageGame.ShowMessage("You are too far away.");
				}
			}
			else if(actionType == PlayerAction.PLAYER_ACTION_TALK) {
				// Example: with a controller radius of 0.5, talking works up to 7.5 units away. A
				// target within that distance but 2 units higher or lower still fails the 1.5
				// height check below.
				if(Vector3.Distance(player.targetInfo.t.position, player.myTransform.position) > TALK_RANGE + player.targetInfo.actor.controller.radius) {
					guiGame.guiMessageGame.ShowMessage("You are too far away.");
				}
				else if (System.Math.Abs(player.targetInfo.t.position.y - player.myTransform.position.y) > 1.5f) {
					guiGame.guiMessageGame.ShowMessage("You are too far away.");
				} else {
					onTalk(player.targetInfo);
				}
			}
			else if(actionType == PlayerAction.PLAYER_ACTION_ITEM_EQUIP) {
				onEquipLink(elem.playerAction.item);
				guiGame.updatePlayerStatus();
			}
			else if(actionType == PlayerAction.PLAYER_ACTION_ITEM_USE) {
				onUseItemLink(elem.playerAction.item);
				guiGame.updatePlayerStatus();
			}
			else if(actionType ==  PlayerAction.PLAYER_ACTION_ABILITY) {
				// isActive is passed on so that a toggle ability that is already running gets
				// cancelled instead of started again.
				onAbilityLink(elem.playerAction.abilityInstance, elem.playerAction.isActive());
				guiGame.updatePlayerStatus();
			}
			else if(actionType ==  PlayerAction.PLAYER_ACTION_DISMOUNT) {
				player.onActionDismount();
				guiGame.updatePlayerStatus();
			}
		}else if(elem.m_UserData == "ShowProfile") {
			onProfile();
		}
		else if(elem.m_UserData == "ShowMap") {
			onMap();
		}
		else if(elem == guiGame.elemToggleActionLinkPage) {
			guiGame.toggleCurrentActionLinkOffset();
		}		
		else if(elem == guiGame.elemToggleActionBar) {
			StateMgr.instance.player.audioSrc.PlayOneShot(StateMgr.instance.soundActionBar);
			guiGame.toggleActionBar();
		}
	}

	// ----------------------------------------------------
	public override void onShowGroup(GuiElementGroup group) {
		
		// Reverses onHideGroup: the tab, top and background sprite layers and the top text layer
		// are for non-game GUIs, while world icons and the game sprite renderer belong to this
		// overlay.
		spriteManagerTabObj.SetActive(false);
		spriteManagerTabBackgroundObj.SetActive(false);
		spriteManagerTopObj.SetActive(false);
		textLayerTopObj.active = false;
		
		worldIconMgr.SetActive(true);
		spriteManagerGameRenderer.enabled = true;
		StateMgr.instance.getZoneInfo().onShowGameGUI();
		
		if(camActorModel != null) {
			camActorModel.enabled = true;
		}
		
		// Restores the mask only when a model view cleared it, so a nonzero mask set elsewhere is
		// left alone.
		if(camTerrain.cullingMask == 0){
			camTerrain.cullingMask = camTerrainMask;
		}
		
		player.verifyActionLinks();
		
		// Refreshes the target panel, because the target may have changed or gone while another
		// view was open.
		if(player.targetInfo != null)
         {
            guiGame.onTarget(player.targetInfo.obj);
         } else {
            guiGame.onNoTarget();
         }
		 
		// Damage texts still on screen from before the switch are hidden before the layout is
		// rebuilt.
		foreach(GuiElement2D elem in guiGame.elemDamageText){
			elem.Hide();
		}
		guiGame.layoutElements();
		
		// This deferred loot notice fires only after the loot view has closed, and it is cleared
		// so it fires only once.
		if(actorNpcLooted != null){
			actorNpcLooted.onLoot();
			actorNpcLooted = null;
		}
		
		player.questMgr.onDisplayQuestProgress();
		
		// Stops every coroutine running on guiGame, such as pulse effects from before, so that
		// updatePulses can start again from a clean state.
		guiGame.StopAllCoroutines();
		guiGame.updatePulses();
	}
	
	// ----------------------------------------------------
	public override void onHideGroup(GuiElementGroup group) {
		// The actor-model camera, world icons and zone game-GUI state stay active while the player
		// is dead or a cutscene is running. They are switched off only in the normal case.
		if((camActorModel != null) && !player.isDead && !StateMgr.instance.cutSceneActive) {
			camActorModel.enabled = false;
		}

		{ // must have these objects active on non game gui's
			spriteManagerTabObj.SetActive(true);
			spriteManagerTopObj.SetActive(true);
			spriteManagerTabBackgroundObj.SetActive(true);
			textLayerTopObj.active = true;
		}
						
		guiGame.updatePulses();
		if(!player.isDead && !StateMgr.instance.cutSceneActive) {
			worldIconMgr.SetActive(false);
			StateMgr.instance.getZoneInfo().onHideGameGUI();
		}
	}

	// ----------------------------------------------------
	public void onProfile(){
		
		// Opens a paused menu. Selling and putting items are turned off because this is neither a
		// merchant nor a container view.
		stateMgr.PauseGame();
		guiGame.guiInventoryNew.setEnableSell(false);
		guiGame.guiInventoryNew.setEnablePut(false);
		
		guiTabView.clearTabs();
		// A large screen shows the inventory and stats groups next to the tab view, so they are
		// not tabs. On a small screen they become the Equip and Stats tabs, and Equip opens first.
		if(GuiMgr.useLargeScreen()) {			
			guiTabView.addTabGroup(GuiOverlayGame.GROUP_ID, "Return");
			// With more than one ability group, the Skill tab opens the group chooser. Otherwise
			// group 0 is preselected, so this needs at least one group.
			if(player.abilityMgr.listAbilityGroups.Count > 1) {
				guiTabView.addTabGroup(GuiOverlayAbilityGroups.GROUP_ID, "Skill");
			} else {
				AbilityGroup abilityGroup = (AbilityGroup)player.abilityMgr.listAbilityGroups[0];
				guiGame.guiAbilities.setAbilityGroup(abilityGroup);
				guiTabView.addTabGroup(GuiOverlayAbilities.GROUP_ID, "Skill");
			}
			guiGame.guiTopicsNew.group.groupIconId = 155;
            guiGame.guiTopicsNew.fillPlayerQuestTopics();
			guiTabView.addTabGroup(GuiOverlayTopicsNew.GROUP_ID, "Quest");
			guiTabView.addTabGroup(GuiOverlayCrafting.GROUP_ID, "Craft");
			guiGame.guiCrafting.setCraftStationId(-1); // use this for showing all crafting stations it can learn
			
			guiTabView.addTabGroup(GuiOverlayMap.GROUP_ID, "Map");
			guiTabView.addTabGroup(GuiOverlayAchievements.GROUP_ID, "Achv");
			guiTabView.addTabGroup(GuiOverlaySystem.GROUP_ID, "Game");
			guiTabView.addTabGroup(GuiOverlayTradeKarma.GROUP_ID, "KarmaShop");
			if(player.abilityMgr.listAbilityGroups.Count > 1) {
				guiTabView.setCurrentTabGroup(GuiOverlayAbilityGroups.GROUP_ID);
			} else {
				guiTabView.setCurrentTabGroup(GuiOverlayAbilities.GROUP_ID);
			}
			guiMgr.ShowGroup(GuiOverlayTabView.GROUP_ID);
			
			// ShowOnlyGroup hides every other group, including the tab view shown just above, so
			// the tab view is shown again afterwards. This order is needed for all three groups to
			// end up visible.
			guiMgr.ShowOnlyGroup(GuiOverlayInventoryNew.GROUP_ID);
			guiMgr.ShowGroup(GuiOverlayStats.GROUP_ID);
			
			guiMgr.ShowGroup(GuiOverlayTabView.GROUP_ID);			
		} else {
			guiTabView.addTabGroup(GuiOverlayGame.GROUP_ID, "Return");
			guiTabView.addTabGroup(GuiOverlayInventoryNew.GROUP_ID, "Equip");
			guiTabView.addTabGroup(GuiOverlayStats.GROUP_ID, "Stats");
			if(player.abilityMgr.listAbilityGroups.Count > 1) {
				guiTabView.addTabGroup(GuiOverlayAbilityGroups.GROUP_ID, "Skill");
			} else {
				AbilityGroup abilityGroup = (AbilityGroup)player.abilityMgr.listAbilityGroups[0];
				guiGame.guiAbilities.setAbilityGroup(abilityGroup);
				guiTabView.addTabGroup(GuiOverlayAbilities.GROUP_ID, "Skill");
			}
			guiGame.guiTopicsNew.group.groupIconId = 155;
            guiGame.guiTopicsNew.fillPlayerQuestTopics();
			guiTabView.addTabGroup(GuiOverlayTopicsNew.GROUP_ID, "Quest");
			
			guiTabView.addTabGroup(GuiOverlayMap.GROUP_ID, "Map");
			
			guiTabView.addTabGroup(GuiOverlayCrafting.GROUP_ID, "Craft");
			guiGame.guiCrafting.setCraftStationId(-1); // use this for showing all crafting stations it can learn
			
			guiTabView.addTabGroup(GuiOverlayAchievements.GROUP_ID, "Achv");
			guiTabView.addTabGroup(GuiOverlaySystem.GROUP_ID, "Game");
			guiTabView.addTabGroup(GuiOverlayTradeKarma.GROUP_ID, "KarmaShop");
			guiTabView.setCurrentTabGroup(GuiOverlayInventoryNew.GROUP_ID);
			
			guiMgr.ShowOnlyGroup(GuiOverlayTabView.GROUP_ID);
		}
		// The game overlay's onShowGroup puts the mask back when the player returns.
		camTerrain.cullingMask = 0; // so the models are not blocked by the terrain
		
		guiGame.guiMessageGame.ClearAll();
		guiGame.guiMessageGame2.ClearAll();
		// Only one reminder is shown, and unspent attribute points take priority over skill
		// points.
		if(player.attPointsToSpend > 0){
			guiGame.guiMessageTabView.ShowMessage("You have attribute points to spend.");
		} else if (player.abilityMgr.pointsToSpend > 0){
			guiGame.guiMessageTabView.ShowMessage("You have skill points to spend.");
		}
	}
	
	// ----------------------------------------------------
	public void onMap(){
		
		stateMgr.PauseGame();
		guiGame.guiInventoryNew.setEnableSell(false);
		guiGame.guiInventoryNew.setEnablePut(false);
		
		guiTabView.clearTabs();
		// The tab view with a Map tab is built only on large screens. The pause and the cleared
		// culling mask apply on any screen.
		if(GuiMgr.useLargeScreen()) {			
			guiTabView.addTabGroup(GuiOverlayGame.GROUP_ID, "Return");
			guiTabView.addTabGroup(GuiOverlayMap.GROUP_ID, "Map");
			guiTabView.setCurrentTabGroup(GuiOverlayMap.GROUP_ID);
			guiMgr.ShowOnlyGroup(GuiOverlayTabView.GROUP_ID);
		} 
				
		camTerrain.cullingMask = 0; // so the models are not blocked by the terrain
	}
	
	// ----------------------------------------------------
	public void onLoot(string targetName, Inventory inventory){
		stateMgr.PauseGame();
		guiGame.guiLoot.setInventoryInfo(targetName, inventory);
		
		guiGame.guiInventoryNew.setEnableSell(false);
		// Items can be put into the looted inventory only when that inventory allows it.
		guiGame.guiInventoryNew.setEnablePut(inventory.canPut());
		
		guiTabView.clearTabs();
		guiTabView.addTabGroup(GuiOverlayGame.GROUP_ID, "Return");
		if(GuiMgr.useLargeScreen()) {
			guiTabView.addTabGroup(GuiOverlayLoot.GROUP_ID, "Loot");
			guiTabView.setCurrentTabGroup(GuiOverlayLoot.GROUP_ID);
			guiMgr.ShowOnlyGroup(GuiOverlayInventoryNew.GROUP_ID);
			guiMgr.ShowGroup(GuiOverlayStats.GROUP_ID);
			
			guiMgr.ShowGroup(GuiOverlayTabView.GROUP_ID);			
		} else {
			guiTabView.addTabGroup(GuiOverlayInventoryNew.GROUP_ID, "Equip");
			guiTabView.addTabGroup(GuiOverlayLoot.GROUP_ID, "Loot");
						
			guiTabView.setCurrentTabGroup(GuiOverlayLoot.GROUP_ID);
			
			guiMgr.ShowOnlyGroup(GuiOverlayTabView.GROUP_ID);
		}

		// Only a non-player owner is remembered, for the deferred onLoot call in onShowGroup.
		// Player-owned or ownerless inventories are not tracked.
		if(inventory.getOwner() != null && !inventory.getOwner().isPlayer()){
			actorNpcLooted = inventory.getOwner().asNPC();
		}
	}
	
	private CutSceneDialog csDialog = null;
	// ----------------------------------------------------
	public void onTalk(TargetInfo targetInfo){
		ActorNPC npc = targetInfo.actorNpc;
		
		npc.modelMgr.onTalk();
		
		// Reuses the CutSceneDialog already on the NPC object, resetting it, or adds one the first
		// time. The greeting and then the dialog options event are queued before the cutscene
		// starts.
		csDialog = (CutSceneDialog)targetInfo.obj.GetComponent(typeof(CutSceneDialog));
		if(csDialog == null){
			csDialog = (CutSceneDialog)targetInfo.obj.AddComponent(typeof(CutSceneDialog));
		} else {
			csDialog.reset();
		}
		
		guiGame.cutSceneDialogHandler.setInfo(csDialog);
		
		csDialog.addDialogText(npc.npc.getGreetingText(), true);
		csDialog.addEvent(CutSceneEvent.createDialogOptions(npc.npc, null));		
		
		csDialog.StartCutScene();
	}
		
	// ----------------------------------------------------
	public void onTrade(TargetInfo targetInfo) {
		stateMgr.PauseGame();
		ActorNPC npc = targetInfo.actorNpc;
			
		guiTabView.clearTabs();
		guiTabView.addTabGroup(GuiOverlayGame.GROUP_ID, "Return");
		
		// Only merchants get a Buy tab and selling. For any other NPC the game is still paused and
		// the culling mask cleared, with just the Return tab.
		if(npc.npc.isMerchant) {
			guiGame.guiInventoryNew.setEnableSell(true);
			guiGame.guiInventoryNew.setEnablePut(false);
			guiGame.guiTrade.setInventoryInfo(targetInfo.targetName, npc.inventory);
			guiTabView.addTabGroup(GuiOverlayTrade.GROUP_ID, "Buy");
			guiTabView.setCurrentTabGroup(GuiOverlayTrade.GROUP_ID);
		
			if(GuiMgr.useLargeScreen()) {
				guiMgr.ShowOnlyGroup(GuiOverlayInventoryNew.GROUP_ID);
				guiMgr.ShowGroup(GuiOverlayStats.GROUP_ID);				
				guiMgr.ShowGroup(GuiOverlayTabView.GROUP_ID);			
			} else {
				// On small screens the player's inventory becomes a Sell tab, because it is not
				// shown next to the tab view.
				guiTabView.addTabGroup(GuiOverlayInventoryNew.GROUP_ID, "Sell");										
				guiMgr.ShowOnlyGroup(GuiOverlayTabView.GROUP_ID);
			}
		}
		camTerrain.cullingMask = 0; // so the models are not blocked by the terrain
	}

	// ----------------------------------------------------
	public void onEquipLink(Item item) {
		// The checks run in this order: the item is still held, it is not already in the found
		// slot, and the player can use it. Only then is the item stored in actionInfo and the
		// equip action started.
		int slot = player.inventory.findItem(item);
		if(slot < 0) {
			return; // item is no longer in inventory
		}
		if(item.slot == slot){
			return; // already equiped
		}
		
		if(!player.canUseItem(item)) {
			guiGame.guiMessageGame.ShowMessage("You can't use that.", 1);
			return;
		}
		
		player.actionInfo.item = item;
		player.onActionEquip();
		guiGame.guiProgress.ShowProgress(item.name, ActorBase.DELAY_EQUIP);
		guiGame.guiMessageGame.ShowMessage("Equipped " + item.name, 1);
	}

	// ----------------------------------------------------
	public void onUseItemLink(Item item) {
		player.onBeginUseItem(item);
		// The progress bar uses the fixed item-use delay, not a value taken from the item.
		guiGame.guiProgress.ShowProgress(item.name, ActorBase.DELAY_USE_ITEM);
	}
	
	public void onAbilityLink(AbilityInstance abilityInstance, bool isActive) {
		// There are three paths. Toggle abilities start (after requirement checks) or are
		// cancelled, and cancelling skips the checks. Inventory-item abilities go to
		// onAbilityTargetItem. All others may need a confirmation first.
		if(abilityInstance.ability.canToggle){
			if(!isActive) {
				if(!stateMgr.gameEventMgr.verifyBasicReqs(player.getExternalTargetInfo(), abilityInstance.ability, abilityInstance.ability.healthCost, abilityInstance.ability.manaCost, true)) {
        			return;
    	   		}
				player.onBeginAbility(abilityInstance, null);
				guiGame.guiProgress.ShowProgress(abilityInstance.ability.name, abilityInstance.ability.actDelay);
			} else {
				player.onCancelAbility(abilityInstance.ability);
			}
		} else if(abilityInstance.ability.abilityTarget == Ability.TARGET_INVENTORY_ITEM) {
			if(!stateMgr.gameEventMgr.verifyBasicReqs(player.getExternalTargetInfo(), abilityInstance.ability, abilityInstance.ability.healthCost, abilityInstance.ability.manaCost, true)) {
        		return;
    	   	}
			onAbilityTargetItem(abilityInstance);
    	} else {
			if(!stateMgr.gameEventMgr.verifyBasicReqs(player.getExternalTargetInfo(), abilityInstance.ability, abilityInstance.ability.healthCost, abilityInstance.ability.manaCost, true)) {
        		return;
    	   	}
			// Stored before any dialog opens, so that onModalDialogClosed can start this ability
			// once the player confirms.
			selectedAbilityInstance = abilityInstance;
			// The crime check comes first. Otherwise a living, non-aggressive target hit with a
			// non-friendly ability asks for confirmation before the attack turns it hostile.
			if(player.isCommittingCrime(abilityInstance)){
				stateMgr.PauseGame();				
				modalMode = "ConfirmCrime";
				stateMgr.showOutlawConfirmDialog(this);
			} else if (!player.isTargetEnemy && (player.targetInfo != null) && (player.targetInfo.actor != null) && !player.targetInfo.actor.asNPC().isAggro && !player.targetInfo.actor.isDead && !abilityInstance.ability.isFriendly()) {
				// this block is for hitting non aggros and accidentally becoming an outlaw
				// this not only causes the issues of becoming an outlaw, but causes all mobs with 
				// faction orders to become aggressive
				stateMgr.PauseGame();				
				modalMode = "ConfirmAttackFriend";
				stateMgr.showAttackConfirmDialog(this);
			} else {
				player.onBeginAbility(abilityInstance, null);
				guiGame.guiProgress.ShowProgress(abilityInstance.ability.name, abilityInstance.ability.actDelay);
			}
		}
	}
	
	public void onAbilityTargetItem(AbilityInstance abilityInstance) {
		// Abilities applied once on the attack target skip the chooser: the primary slot is
		// written into guiChooseReward.result and the ability starts at once. Every other item
		// ability opens the chooser as a paused modal dialog.
		if(abilityInstance.ability.applyEvent == Ability.APPLY_ON_ATTACK_TARGET_ONCE) {
			player.guiGame.guiChooseReward.result = Item.EQUIP_SLOT_PRIMARY;
			player.onBeginAbility(abilityInstance, null);
			guiGame.guiProgress.ShowProgress(abilityInstance.ability.name, abilityInstance.ability.actDelay);
		} else {
			stateMgr.PauseGame();
			guiGame.guiChooseReward.abilityInstance = abilityInstance;
			guiGame.guiChooseReward.configWeapons();
			guiMgr.ShowOnlyGroup(GuiDialogChooseReward.GROUP_ID);
			
			modalMode = "ChooseItem";
			guiMgr.showModalDialog(guiMgr.getGroup(GuiDialogChooseReward.GROUP_ID), this);
		}
	}
 
	// when a modal dialog is closed
	public override void onModalDialogClosed(GuiElementGroup group) {
		// Every close unpauses and goes back to the game overlay before the pending action in
		// modalMode is carried out.
		stateMgr.UnpauseGame();
		guiMgr.ShowOnlyGroup(GuiOverlayGame.GROUP_ID);
		
		if(modalMode == "ChooseItem"){
			// A result above -1 means an item was chosen. Otherwise the ability is dropped.
			if(guiGame.guiChooseReward.result > -1){
				AbilityInstance abilityInstance = guiGame.guiChooseReward.abilityInstance;
				player.onBeginAbility(abilityInstance, null);
				guiGame.guiProgress.ShowProgress(abilityInstance.ability.name, abilityInstance.ability.actDelay);
			}
		} else if(modalMode == "ConfirmCrime"){
			if(guiGame.getGuiMgr().guiConfirmGame.result == GuiDialogConfirm.RESULT_OK){
				// The player is made an outlaw before the ability starts, so the crime is recorded
				// first.
				stateMgr.onBecomeOutlaw();
				player.onBeginAbility(selectedAbilityInstance, null);
				guiGame.guiProgress.ShowProgress(selectedAbilityInstance.ability.name, selectedAbilityInstance.ability.actDelay);
				if(player.targetInfo != null && player.targetInfo.isNPC()){
				}
			}
		} else if(modalMode == "ConfirmAttackFriend"){
			if(guiGame.getGuiMgr().guiConfirmGame.result == GuiDialogConfirm.RESULT_OK){
				// The NPC treats the player as a faction enemy first, the target is then re-read
				// so its shown reaction updates, and the NPC attacks the player before the
				// player's ability begins.
				player.targetInfo.actor.asNPC().setPlayerAsFactionEnemy();
				guiGame.onTarget(player.targetInfo.obj); // need to reverify the target reaction
				player.targetInfo.actor.asNPC().attackTarget(player.getExternalTargetInfo());
				player.onBeginAbility(selectedAbilityInstance, null);
				guiGame.guiProgress.ShowProgress(selectedAbilityInstance.ability.name, selectedAbilityInstance.ability.actDelay);
			}
		}
	}
}
