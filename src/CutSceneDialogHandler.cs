/*
 * Builds the dialog option panel, made of NUM_DIALOG_BUTTONS stacked topic buttons plus Bye and
 * Trade, and sends their touches to the CutSceneDialog set through setInfo. Bye advances the
 * scene, Trade advances it and opens trading with the NPC, and topic buttons go to onDialogButton.
 * It also handles the ability confirmation that CutSceneDialog opens: on OK it charges the cost,
 * fires the ability and queues a delay, then it re-queues the options whatever the answer was.
 */
using UnityEngine;

public class CutSceneDialogHandler : GuiHandler {
	
	public GuiElementGroup group;
	
	public static string GROUP_ID="cutSceneDialog";
	
	public static int NUM_DIALOG_BUTTONS=3;
	
	public GuiElement2D[] elemDialogBtn;
	public GuiElement2D elemDialogBtnBye;
	
	public GuiElement2D elemDialogBtnTrade;
	
	private CutSceneDialog csDialog;
	
	public string modalAction;
	
	public CutSceneDialogHandler(GuiMgr guiMgr) {
		group = guiMgr.createGroup(GROUP_ID);
		
		elemDialogBtn = new GuiElement2D[NUM_DIALOG_BUTTONS];
		for(int i=0;i<NUM_DIALOG_BUTTONS;i++) {
			elemDialogBtn[i] = guiMgr.CreateSpriteLabelButton(GROUP_ID,string.Empty, Vector2.zero, TagInfo.LAYER_GUI_TEXT, GuiMgr.BUTTON_LONG);
			
			float w = GuiMgr.getPixelSpacing(360);
			float h = GuiMgr.getPixelSpacing(40);
			// Buttons step down 44 (scaled) from 150: i=0 sits at 150, i=1 at 106 and i=2 at 62,
			// and at 40 high that leaves a 4 gap.
			elemDialogBtn[i].SetPosition2D(GuiMgr.SCREEN_CENTER.x-w*0.5f,GuiMgr.getPixelSpacing(150.0f) - i*GuiMgr.getPixelSpacing(44.0f),w,h);
			
			elemDialogBtn[i].handler = this;
		}
		elemDialogBtnBye = guiMgr.CreateSpriteLabelButton(GROUP_ID,"Bye",Vector2.zero, TagInfo.LAYER_GUI_TEXT, GuiMgr.BUTTON_SMALL);
		elemDialogBtnBye.SetPosition2D(new Vector2(GuiMgr.SCREEN_WIDTH-GuiMgr.getPixelSpacing(4.0f)-elemDialogBtnBye.m_Rect.width, GuiMgr.getPixelSpacing(4.0f)));
		elemDialogBtnBye.handler=this;
		
		
		elemDialogBtnTrade = guiMgr.CreateSpriteLabelButton(GROUP_ID, "Trade", Vector2.zero, TagInfo.LAYER_GUI_TEXT, GuiMgr.BUTTON_SMALL);
		
		// Trade sits left of Bye with a 4 gap, on the same y.
		elemDialogBtnTrade.SetPosition2D(elemDialogBtnBye.m_ScreenPos.x-(elemDialogBtnTrade.getSize().x+GuiMgr.getPixelSpacing(4.0f)),elemDialogBtnBye.m_ScreenPos.y);
		elemDialogBtnTrade.handler = this;
	}
	
	public void setInfo(CutSceneDialog csDialog) {
		this.csDialog = csDialog;
	}
	
	public override void onTouch (GuiElement2D elem)
	{
		if(elem==elemDialogBtnBye) {
			
			csDialog.UpdateCutScene();
			
			
			return;	
		}
		
		
		if(elem==elemDialogBtnTrade) {
			
			ActorNPC actorNpc = csDialog.getActorNpc();
			
			// actorNpc is fetched before advancing, because onEndCutScene clears it if the scene
			// ends.
			csDialog.UpdateCutScene();
			StateMgr.instance.getGuiOverlayGame().getGuiOverlayGameHandler().onTrade(actorNpc.getExternalTargetInfo());
			return;	
		}
		for(int i=0;i<NUM_DIALOG_BUTTONS;i++) {
			
			if(elem==elemDialogBtn[i]) {
				
				csDialog.onDialogButton(elemDialogBtn[i]);
				
			}
			
		}
	}
	
	
	
	public override void onModalDialogClosed(GuiElementGroup group) {
		
		
		if(this.modalAction == "ConfirmAbility") {
			
			print("modal closed: confirm ability");
			
			if(StateMgr.instance.getGuiOverlayGame().getGuiMgr().guiConfirmCut.result == GuiDialogConfirm.RESULT_OK) {
				
				ActorPlayer player = StateMgr.instance.player;
				
				Topic topic = GameDataMgr.instance.gameDataLoader.getTopic(StateMgr.instance.getGuiOverlayGame().getGuiMgr().guiConfirmCut.sData);
				
				int cost = topic.getCost();
				
				// Gold must cover the cost; otherwise only a message is shown, and the options
				// still come back below.
				if(cost>player.inventory.gold) {
					StateMgr.instance.getGuiOverlayGame().guiMessageGame.ShowMessage("Not enough gold.");
				} else {
					player.inventory.addGold(-cost);
					Ability ability = GameDataMgr.instance.gameDataLoader.getAbility(topic.abilityId);
					
					// Ability A40 is aimed at the player's current target; every other ability is
					// aimed at the player.
					if(ability.id=="A40") {
						StateMgr.instance.gameEventMgr.onActivateAbility(player.getExternalTargetInfo(), player.targetInfo, ability, 1, 0, 0, false, false);
					} else {
						StateMgr.instance.gameEventMgr.onActivateAbility(player.getExternalTargetInfo(), player.getExternalTargetInfo(), ability, 1, 0, 0, false, false);
					}

					
					
					// A 3 s delay is queued ahead of the options event added below.
					csDialog.addEvent(CutSceneEvent.createDelay(3.0f));
				}	
				
				
				
			} else {
				print("confirm ability cancelled");
			}
			
			ActorNPC actorNpc = csDialog.getActorNpc();
			
			// The options return only while the dialog still holds an NPC.
			if(actorNpc!=null) {
				Npc npc = actorNpc.npc;
				
				csDialog.addEvent(CutSceneEvent.createDialogOptions(npc, null));
				csDialog.UpdateCutScene();	
			}
			
		}
	}
}
