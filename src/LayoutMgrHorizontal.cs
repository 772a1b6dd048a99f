using System.Collections;
using UnityEngine;

/// <summary>
/// One row in list order, left to right. The anchor says whether the row's top or its bottom is
/// at the layout position; layoutFlag whether its left edge, centre or right edge is.
/// </summary>
public class LayoutMgrHorizontal : LayoutMgr
{
	private LayoutAnchor anchor;
	
	public LayoutMgrHorizontal(LayoutAnchor anchor)
	{
		this.anchor = anchor;
	}
	
	public override void layout(ArrayList elements, Vector2 pos)
	{
		layoutCells(elements, pos, elements.Count, 0, 0, false, anchor == LayoutAnchor.ANCHOR_UPPER_LEFT);
	}
}
