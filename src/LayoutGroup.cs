using System.Collections;
using UnityEngine;

/// <summary>
/// An ordered list of elements that a LayoutMgr places.
/// </summary>
public class LayoutGroup
{
	public LayoutMgr layoutMgr;
	public ArrayList listElements;
	
	// owner: the group whose elements these are (GuiElementGroup.CreateLayoutGroup), or null.
	public LayoutGroup(GuiElementGroup owner, LayoutMgr layoutMgr)
	{
		this.layoutMgr = layoutMgr;
		listElements = new ArrayList();
	}
	
	public void addElement(GuiElement2D elem)
	{
		listElements.Add(elem);
	}
	
	public void clear()
	{
		listElements.Clear();
	}
	
	// pos: the point the layout hangs from, e.g. a rect's upper left corner or its centre.
	public void layout(Vector2 pos)
	{
		layoutMgr.layout(listElements, pos);
	}
}
