/*
 * Builds a modal accept/cancel dialog whose caller fills in a title and text and later reads back
 * which button was pressed. The constructor creates every element once in the confirmCut group: a
 * full-screen black backing sprite, a frame, a vertical title/text layout and a horizontal button
 * row. It then hides the group. setInfo changes the labels, and onShowGroup lays both rows out
 * again against the current screen rect. onTouch copies the touched button's integer data into
 * result and closes the modal dialog.
 */
using UnityEngine;

public class GuiDialogConfirmCut : GuiHandler
{
	
	
	/// <summary>
	/// Group name passed to every create call below, so all of the dialog's sprites, labels and
	/// buttons are shown and hidden together.
	/// </summary>
	public static string GROUP_ID = "confirmCut";

	
	private GuiMgr guiMgr;
	private GuiElement2D elemTitle;
	private GuiElement2D elemText;
	private GuiElement2D elemOK;
	private GuiElement2D elemCancel;
	private LayoutGroup layoutGroup;
	private LayoutGroup layoutGroup2;
	/// <summary>
	/// Copied from the touched button's m_UserDataInt in onTouch, so it holds
	/// GuiDialogConfirm.RESULT_OK or RESULT_CANCEL once the dialog closes.
	/// </summary>
	public int result;
	public string sData;
	
	public GuiDialogConfirmCut(GuiMgr guiMgr)
	{
		this.guiMgr = guiMgr;
		
		GuiElementGroup group = guiMgr.createGroup(GROUP_ID);
		// Registers this object as the group's handler so the group can call the onShowGroup,
		// onHideGroup and onTouch overrides below.
		group.handler = this;
		
		// Get the screen rect
		RectLL universalRect;
		GuiMgr.getUniversalRect(out universalRect);

		// Get the lower left corner of the screen
		Vector2 pos2D = universalRect.getLowerLeft();
		Vector2 size2D = new Vector2(universalRect.width,universalRect.height);
		
		// Create a black sprite to cover the area "behind" the dialog
		Sprite black = guiMgr.createBlackSprite(GuiMgr.SPRITE_LAYER_TOP);
		black.SetPosition2D(pos2D,size2D);
		guiMgr.CreateSprite(GROUP_ID, black);
		
		// Create the outermost frame
		guiMgr.CreateGuiFrame(GROUP_ID, universalRect, GuiMgr.getPixelSpacing(4), GuiMgr.SPRITE_LAYER_TOP); 
				
		// Create the title and text layout
		LayoutMgrVertical blmgr = new LayoutMgrVertical();
		blmgr.spacingBorder = new Vector2(GuiMgr.getPixelSpacing(8), GuiMgr.getPixelSpacing(8));
		layoutGroup = new LayoutGroup(null,blmgr);
		
		// create ui elements
		elemTitle = guiMgr.CreateLabel(GROUP_ID, "Title", new Vector2(pos2D.x + GuiMgr.getPixelSpacing(10), pos2D.y + size2D.y - GuiMgr.getPixelSpacing(20)), GuiMgr.TEXT_PREFAB_UPPER_LEFT, TagInfo.LAYER_GUI_TEXT_TOP);
		layoutGroup.addElement(elemTitle);
		elemText = guiMgr.CreateLabel(GROUP_ID, "Text", new Vector2(pos2D.x + GuiMgr.getPixelSpacing(10), pos2D.y + size2D.y - GuiMgr.getPixelSpacing(20)), GuiMgr.TEXT_PREFAB_UPPER_LEFT, TagInfo.LAYER_GUI_TEXT_TOP);
		layoutGroup.addElement(elemText);
		// First layout, anchored at the screen's upper left; onShowGroup repeats it whenever the
		// group is shown.
		layoutGroup.layout(universalRect.getUpperLeft());

		// Create buttons to dismiss the window
		elemOK = guiMgr.CreateSpriteLabelButton(GROUP_ID, "Accept" , Vector2.zero, TagInfo.LAYER_GUI_TEXT_TOP,GuiMgr.BUTTON_MEDIUM);
		elemOK.handler = this;
		// The integer stored here is what onTouch reads back into result.
		elemOK.SetData(GuiDialogConfirm.RESULT_OK);
		
		elemCancel = guiMgr.CreateSpriteLabelButton(GROUP_ID, "Cancel", Vector2.zero, TagInfo.LAYER_GUI_TEXT_TOP,GuiMgr.BUTTON_MEDIUM);
		elemCancel.handler = this;
		elemCancel.SetData(GuiDialogConfirm.RESULT_CANCEL);
		
		// layout the buttons	
		LayoutMgrHorizontal hlayout = new LayoutMgrHorizontal(LayoutMgr.LayoutAnchor.ANCHOR_LOWER_LEFT);
		hlayout.layoutFlag = LayoutMgr.LayoutFlag.ALIGN_RIGHT;
		hlayout.spacing = new Vector2(10f, 4f);
		layoutGroup2 = new LayoutGroup(null, hlayout);
		// Cancel is added before OK, so the horizontal layout receives them in that order.
		layoutGroup2.addElement(elemCancel);
		layoutGroup2.addElement(elemOK);
		// The button row is anchored at the screen's lower right corner.
		layoutGroup2.layout(universalRect.getLowerRight());
				
		// Start group hidden
		group.Hide();
	}
	
	/// <summary>
	/// Only changes the label strings; the new sizes are taken into account by the relayout in
	/// onShowGroup, so call this before showing the group.
	/// </summary>
	public void setInfo(string title, string text)
	{
		elemTitle.SetText(title);
		elemText.SetText(text);
	}	
	
	public override void onShowGroup(GuiElementGroup group)
	{
		RectLL universalRect;
		GuiMgr.getUniversalRect(out universalRect);
		
		// Re-running both layouts on every show picks up label text set through setInfo and any
		// change in the universal rect since construction.
		layoutGroup.layout(universalRect.getUpperLeft());
		layoutGroup2.layout(universalRect.getLowerRight());
	}
	
	public override void onHideGroup(GuiElementGroup group)
	{        
	}
	
	public override void onTouch(GuiElement2D elem)
	{
		// Any element routed here ends the dialog; its integer data becomes the result.
		result = elem.m_UserDataInt;
		guiMgr.closeModalDialog();
	}

}
