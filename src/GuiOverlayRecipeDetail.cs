/*
 * Shows one crafting recipe inside the tab view: the crafted item's icon and name, the required
 * crafting location and up to MAX_REQS required-item buttons with repeat counts. setRecipeInfo
 * must run before the group is shown, because onShowGroup rebuilds every element from the stored
 * recipe and item. Touching an item icon opens the shared item detail popup in info-only mode, and
 * Done hides this group and shows whichever group id setRecipeInfo recorded.
 */
using UnityEngine;

public class GuiOverlayRecipeDetail : GuiHandler {
	private GuiMgr guiMgr;
	private GameDataLoader gameData;
	private GuiOverlayGame guiGame;
	private Recipe recipe;
	private Item item;
	/// <summary>
	/// Group shown again when Done is touched; set by setRecipeInfo.
	/// </summary>
	private string returnGroupId;
	private GuiElement2D elemIcon;
	private GuiElement2D elemName;
	private GuiElement2D elemReqLabel;
	private GuiElement2D[] elemItemReq;
	private GuiElement2D elemDone;
	/// <summary>
	/// Reused for each item popup and refilled before every display.
	/// </summary>
	private ItemSlotDetailInfo detailInfo;

	public static string GROUP_ID = "recipeDetail";

	public GuiOverlayRecipeDetail(GuiMgr guiMgr, GuiOverlayGame guiGame, StateMgr stateMgr) { 
		this.guiMgr = guiMgr;
		this.guiGame = guiGame;
		this.gameData = stateMgr.gameData;
		
		RectLL rectBgTop;
		// Large screens anchor the layout to the upper-left rect and others use the universal
		// rect; every position below is an offset from its lower-left corner scaled by
		// getPixelSpacing.
		if (GuiMgr.useLargeScreen()){
			GuiMgr.getRect(out rectBgTop, GuiMgr.RECT_UPPER_LEFT);
		}
		else {
			GuiMgr.getUniversalRect(out rectBgTop);
		}
		
		
		GuiElementGroup group = guiMgr.createGroup(GROUP_ID, 152);
		group.handler = this;
		GuiElementGroup groupTabView = guiMgr.getGroup(GuiOverlayTabView.GROUP_ID);
		
		// Registers this group as a child of the tab view, whose handler also becomes this group's
		// parent handler.
		group.parentHandler = groupTabView.handler;
		GuiOverlayTabView tabView = (GuiOverlayTabView)groupTabView.handler;
		tabView.addChildGroup(group);
		
		elemIcon = guiMgr.CreateSpriteButton(GROUP_ID, GuiMgr.ICON_EMPTY, rectBgTop.getLowerLeft() + GuiMgr.getPixelSpacing(new Vector2(2, 216)));
		elemIcon.handler = this;
		
		elemReqLabel = guiMgr.CreateLabel(GROUP_ID, string.Empty, rectBgTop.getLowerLeft() + GuiMgr.getPixelSpacing(new Vector2(4, 210)), GuiMgr.TEXT_PREFAB_UPPER_LEFT, TagInfo.LAYER_GUI_TEXT);
		
		float upperY = rectBgTop.getLowerLeft().y + GuiMgr.getPixelSpacing(140);
		// Requirement buttons start at upperY and stack downward one icon height apart; on large
		// screens the column starts 20 units lower.
		if (GuiMgr.useLargeScreen()){ upperY -= 20;	}
		float iconSize =  GuiMgr.getPixelSpacing(40);
		
		elemItemReq = new GuiElement2D[MAX_REQS];
		for (int i = 0; i < MAX_REQS; i++){
			// Each requirement button gets its own sprite so the slots can show different icons.
			Sprite iconCopy = guiMgr.getSpriteManager(GuiMgr.SPRITE_LAYER_DEFAULT).AddSpriteIcon(GuiMgr.ICON_EMPTY, Vector2.zero);
			elemItemReq[i] = guiMgr.CreateSpriteButton(GROUP_ID, iconCopy, string.Empty, false, TagInfo.LAYER_GUI_TEXT);
			elemItemReq[i].SetPosition2D(rectBgTop.getLowerLeft().x+GuiMgr.getPixelSpacing(2),
										 upperY - i*iconSize, iconSize, iconSize);
			elemItemReq[i].handler = this;
		}
		
		elemName = guiMgr.CreateLabel(GROUP_ID, string.Empty, rectBgTop.getLowerLeft() + GuiMgr.getPixelSpacing(new Vector2(54, 224)));
		elemDone = guiMgr.CreateSpriteLabelButton(GROUP_ID, "Done", rectBgTop.getLowerLeft() + GuiMgr.getPixelSpacing(new Vector2(396, 4)), TagInfo.LAYER_GUI_TEXT);
		elemDone.rectPadding = new Vector2(4, 8);
		elemDone.handler = this;
		elemDone.SetHilighted(true);
		
		detailInfo = new ItemSlotDetailInfo(gameData);
	}
	
	public static int MAX_REQS = 4;
	
	
	
	public void setRecipeInfo(string returnGroupId, Recipe recipe){
		this.returnGroupId = returnGroupId;
		
		this.recipe = recipe;
		// The crafted item is resolved once here, and refreshRecipeDetails reads both fields, so
		// this call has to come before the group is shown.
		item = gameData.getItem(this.recipe.itemId);
	}

	
	public override void onShowGroup( GuiElementGroup group ){ 
		refreshRecipeDetails();
	}
	private void refreshRecipeDetails(){
		// All slots are cleared first so that findItemReq cannot match an item id left over from a
		// previous recipe.
		for (int k = 0; k < MAX_REQS; k++){
			elemItemReq[k].m_Sprite.SetToIcon(GuiMgr.ICON_EMPTY);
			elemItemReq[k].SetText(string.Empty);
			elemItemReq[k].SetData(string.Empty, string.Empty, 0);
		}
		
		elemIcon.m_Sprite.SetToIcon(item.iconId);
		elemIcon.SetData("Item", item.id);
		elemName.SetText("Crafting Recipe:\n" + item.name); // name, crafting
		
		string reqStr = "Location Required: " + recipe.getCraftStationDesc();
		if (recipe.itemsRequired.Count > 0){
			reqStr += "\nItems Required:";
		}
		elemReqLabel.SetText(reqStr);
		
		int i = 0;
		// Duplicates in itemsRequired share one slot, with a counter in m_UserDataInt: for wood,
		// wood, stone, slot 0 shows the wood name with (2) and slot 1 shows stone, while an item
		// listed once shows its bare name.
		foreach (string itemId in recipe.itemsRequired){
			Item item = gameData.getItem(itemId);
			GuiElement2D elemBtn = findItemReq(item.id);
			if (elemBtn != null){
				elemBtn.m_UserDataInt++;
				elemBtn.SetText(item.name + " (" + elemBtn.m_UserDataInt + ")");
			}
			else {
				elemItemReq[i].m_Sprite.SetToIcon(item.iconId);
				elemItemReq[i].SetText(item.name);
				elemItemReq[i].SetData("Item", item.id, 1);
				i++;
			}
		}
		for (int j = i; j < MAX_REQS; j++){ // blank the rest
			elemItemReq[j].m_Sprite.SetToIcon(GuiMgr.ICON_EMPTY);
			elemItemReq[j].SetText(string.Empty);
			elemItemReq[j].SetData(string.Empty, string.Empty, 0);
		}
	}
	/// <summary>
	/// Linear search over all slots by item id; blank slots hold an empty id.
	/// </summary>
	private GuiElement2D findItemReq(string itemId){
		for (int i = 0; i < MAX_REQS; i++){
			if (elemItemReq[i].m_UserData2 == itemId){
				return elemItemReq[i];
			}
		}
		return null;
	}
	public override void onTouch(GuiElement2D elem){ 
		// Returns to the group recorded by setRecipeInfo.
		if (elem == elemDone){
			guiMgr.HideGroup(GROUP_ID);
			guiMgr.ShowGroup(returnGroupId);
		}
		else if (elem.m_UserData == "Item"){
			string itemId = elem.m_UserData2;
			Item item = gameData.getItem(itemId);
			
			// A fresh instance is built from the item definition for display only, and the popup
			// is placed at the touched element's screen position.
			ItemInstance itemInstance = new ItemInstance(item);
			detailInfo.fillInfo(itemInstance, false);
			guiGame.guiItemDetailPopup.setInfo(GuiOverlayItemDetailPopup.MODE_INFO_ONLY, guiMgr.getGroup(GROUP_ID), this, elem.m_ScreenPos, itemInstance, false, detailInfo);
			guiGame.guiItemDetailPopup.group.Show();
		}		
	}
} // end GuiOverlayRecipeDetail
