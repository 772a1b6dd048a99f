using System.Collections;
using UnityEngine;

/// <summary>
/// One column hanging down from the layout position (its left edge with ALIGN_LEFT, its right
/// edge with ALIGN_RIGHT), or centred on it with ALIGN_CENTER.
/// </summary>
public class LayoutMgrVertical : LayoutMgr
{
	public override void layout(ArrayList elements, Vector2 pos)
	{
		layoutCells(elements, pos, 1, 0, 0, layoutFlag == LayoutFlag.ALIGN_CENTER, true);
	}
}
