using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A named set of elements that are shown and hidden together. GuiMgr.createGroup makes it and
/// keeps it by groupId. Show and Hide tell the handler; showing also tells the parentHandler (a
/// tab view hides its other pages then). A group may own one vertical scrollbar.
/// </summary>
public class GuiElementGroup
{
	public GuiMgr guiMgr;
	public string groupId;
	public int groupIconId;		// icon of the group's tab in the tab view
	public RectLL m_Rect;
	public List<GuiElement2D> list;
	public bool isHidden;
	
	public GuiHandler handler;
	public GuiHandler parentHandler;
	
	public LayoutGroup layoutGroup;
	
	public GuiElement2D elemScrollbar;	// its m_Rect is the whole track; the sprite is the knob
	private float scrollSize;			// height of the scrolled content
	private float scrollValue;			// 0 at the top, up to scrollSize less the track height
	
	public GuiElementGroup(GuiMgr guiMgr, string groupId, RectLL rect)
	{
		this.guiMgr = guiMgr;
		this.groupId = groupId;
		m_Rect = rect;
		list = new List<GuiElement2D>();
		isHidden = false;
	}
	
	public void Show()
	{
		isHidden = false;
		foreach (GuiElement2D elem in list) {
			elem.Show();
		}
		// The parent hides the other pages first, so groups that this handler shows stay up.
		if (parentHandler != null) {
			parentHandler.onChildShown(this);
		}
		if (handler != null) {
			handler.onShowGroup(this);
		}
	}
	
	public void Hide()
	{
		isHidden = true;
		foreach (GuiElement2D elem in list) {
			elem.Hide();
		}
		if (handler != null) {
			handler.onHideGroup(this);
		}
	}
	
	/// <summary>
	/// Lays out the elements created in this group so far; elements created later keep their own
	/// position.
	/// </summary>
	public void CreateLayoutGroup(LayoutMgr layoutMgr)
	{
		layoutGroup = new LayoutGroup(this, layoutMgr);
		foreach (GuiElement2D elem in list) {
			layoutGroup.addElement(elem);
		}
	}
	
	public GuiElement2D FindElementWithData(string data)
	{
		foreach (GuiElement2D elem in list) {
			if (elem.m_UserData == data) {
				return elem;
			}
		}
		return null;
	}
	
	/// <summary>
	/// The track is the screen rect pos/size; dragging inside it scrolls the content of scrollSize
	/// height. The knob is the slider knob of the GUI atlas, as wide as the track.
	/// </summary>
	public void CreateScrollbar(Vector2 pos, Vector2 size, float scrollSize)
	{
		Sprite knob = guiMgr.getDefaultSpriteManager().AddSprite2D(pos, new Vector2(size.x, size.x), new Vector2(258f, 993f), new Vector2(36, 36));
		elemScrollbar = guiMgr.CreateScrollbar(groupId, knob, pos);
		elemScrollbar.manualRect = true;
		elemScrollbar.m_Rect = new RectLL(pos.x, pos.y, size.x, size.y);
		resetScrollBar(scrollSize);
	}
	
	// Back to the top, with a new content height.
	public void resetScrollBar(float scrollSize)
	{
		this.scrollSize = scrollSize;
		scrollValue = 0;
		positionScrollKnob();
	}
	
	public void setEnableScrollbar(bool enable)
	{
		elemScrollbar.SetDisabled(!enable);
	}
	
	/// <summary>
	/// A drag inside the track. Dragging up scrolls down the content. The handler gets the step
	/// clamped to the scroll range, so content moved by it never leaves the range.
	/// </summary>
	public void onScroll(Vector2 pos, Vector2 posDelta)
	{
		if (elemScrollbar.isDisabled) {
			return;
		}
		float maxScroll = Mathf.Max(0, scrollSize - elemScrollbar.m_Rect.height);
		float newValue = Mathf.Clamp(scrollValue + posDelta.y, 0, maxScroll);
		float delta = newValue - scrollValue;
		scrollValue = newValue;
		positionScrollKnob();
		if (handler != null) {
			handler.onScroll(new Vector2(posDelta.x, delta), scrollValue);
		}
	}
	
	private void positionScrollKnob()
	{
		RectLL track = elemScrollbar.m_Rect;
		float knobHeight = elemScrollbar.m_Sprite.height;
		float maxScroll = Mathf.Max(0, scrollSize - track.height);
		float t = (maxScroll > 0) ? scrollValue / maxScroll : 0;
		elemScrollbar.SetPosition2D(track.left, track.bottom + track.height - knobHeight - t * (track.height - knobHeight));
	}
}
