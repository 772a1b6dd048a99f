using UnityEngine;

/// <summary>
/// Base of every screen and dialog handler. GuiMgr and GuiElementGroup call these back; a handler
/// overrides only the ones it needs. Handlers are made with new, so they are no MonoBehaviour.
/// </summary>
public class GuiHandler
{
	public virtual void onTouch(GuiElement2D elem) {}
	
	public virtual void onShowGroup(GuiElementGroup group) {}
	
	public virtual void onHideGroup(GuiElementGroup group) {}
	
	// A group whose parentHandler is this one has been shown.
	public virtual void onChildShown(GuiElementGroup group) {}
	
	public virtual void onModalDialogClosed(GuiElementGroup group) {}
	
	public virtual void onKeyInput(string s) {}
	
	public virtual void onTouchStarted(Vector2 pos) {}
	
	public virtual void onTouchContinued(Vector2 pos, Vector2 posDelta) {}
	
	public virtual void onTouchFinished(Vector2 pos) {}
	
	// posDelta.y is the clamped scroll step; currentScrollValue runs from 0 (top) to the scroll range.
	public virtual void onScroll(Vector2 posDelta, float currentScrollValue) {}
	
	/// <summary>
	/// Called each frame while the handler is in GuiMgr.updateList; false takes it off the list.
	/// </summary>
	public virtual bool onUpdate() {
		return false;
	}
	
	// The MonoBehaviour helpers that handlers call unqualified.
	public static void print(object message) {
		MonoBehaviour.print(message);
	}
	
	public static Object Instantiate(Object original) {
		return Object.Instantiate(original);
	}
}
