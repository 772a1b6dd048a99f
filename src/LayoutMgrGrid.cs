using System.Collections;
using UnityEngine;

/// <summary>
/// Rows of a fixed number of columns, centred on the layout position unless layoutFlag says
/// otherwise. The constructor's number is the count of elements per row: the main menu's
/// LayoutMgrGrid(1) is one column of buttons, and the character model table's LayoutMgrGrid(3)
/// holds label, Prev and Next in each row.
/// </summary>
public class LayoutMgrGrid : LayoutMgr
{
	public int fixedCellWidth;		// 0: as wide as the widest element of the column
	public int fixedCellHeight;		// 0: as high as the highest element of the row
	
	private int numColumns;
	
	public LayoutMgrGrid(int numColumns)
	{
		this.numColumns = numColumns;
		layoutFlag = LayoutFlag.ALIGN_CENTER;
	}
	
	public override void layout(ArrayList elements, Vector2 pos)
	{
		layoutCells(elements, pos, numColumns, fixedCellWidth, fixedCellHeight, layoutFlag == LayoutFlag.ALIGN_CENTER, true);
	}
}
