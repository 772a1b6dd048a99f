using UnityEngine;

/// <summary>
/// A cooking fire, forge or work table (craftStation as in Recipe). Activating it opens the
/// crafting overlay for its station type; the recipe chosen there (resultId) is crafted by the
/// player.
/// </summary>
public class CraftStation : Activatable {
	public int craftStation = Recipe.CRAFT_STATION_TYPE_COOKING_FIRE;

	private bool isOpen;

	public override void onActivate() {
		GuiOverlayGame guiGame = StateMgr.instance.getGuiOverlayGame();
		StateMgr.instance.PauseGame();
		guiGame.guiCrafting.setCraftStationId(craftStation);
		guiGame.getGuiMgr().ShowOnlyGroup(GuiOverlayCrafting.GROUP_ID);
		isOpen = true;
	}

	void Update() {
		GuiOverlayCrafting guiCrafting = StateMgr.instance.getGuiOverlayGame().guiCrafting;
		if(isOpen && !StateMgr.instance.isPaused) {
			isOpen = false;
			if(guiCrafting.resultId != string.Empty) {
				StateMgr.instance.player.onBeginCraft(guiCrafting.resultId);
			}
		}
	}
}
