using System.Collections;
using UnityEngine;

/// <summary>
/// How a LayoutGroup places its elements. The subclasses set out cells in rows: a grid with a
/// number of columns, a vertical list (one column) or a horizontal row (one row). Each element
/// sits at the upper left of its cell: a sprite hangs down from the cell top, and so does the
/// upper-left anchored text of a label.
/// </summary>
public abstract class LayoutMgr
{
	public enum LayoutAnchor
	{
		ANCHOR_LOWER_LEFT,
		ANCHOR_UPPER_LEFT,
	}
	
	// Where the block of cells sits on the layout position: its left edge, centre or right edge.
	public enum LayoutFlag
	{
		ALIGN_LEFT,
		ALIGN_CENTER,
		ALIGN_RIGHT,
	}
	
	public enum LayoutSpecial
	{
		SCREEN_CENTER,
		SCREEN_LL,
		SCREEN_LR,
	}
	
	public LayoutFlag layoutFlag = LayoutFlag.ALIGN_LEFT;
	public Vector2 spacing = Vector2.zero;			// between cells
	public Vector2 spacingBorder = Vector2.zero;	// between the block and the layout position
	
	public abstract void layout(ArrayList elements, Vector2 pos);
	
	/// <summary>
	/// Sets the elements out in rows of numColumns cells, in list order, left to right and top down.
	/// A column is as wide as its widest element and a row as high as its highest, unless a fixed
	/// cell size (above 0) is given. Vertically the block's centre (centerY), top (anchorTop) or
	/// bottom goes to pos; the border moves the block inward from pos.
	/// </summary>
	protected void layoutCells(ArrayList elements, Vector2 pos, int numColumns, float cellWidth, float cellHeight, bool centerY, bool anchorTop)
	{
		// A short list only takes the columns it fills.
		numColumns = Mathf.Max(1, (elements.Count < numColumns) ? elements.Count : numColumns);
		int numRows = (elements.Count + numColumns - 1) / numColumns;
		float[] colWidth = new float[numColumns];
		float[] rowHeight = new float[numRows];
		for (int i = 0; i < elements.Count; i++) {
			Vector2 size = ((GuiElement2D) elements[i]).getSize();
			colWidth[i % numColumns] = (cellWidth > 0) ? cellWidth : Mathf.Max(colWidth[i % numColumns], size.x);
			rowHeight[i / numColumns] = (cellHeight > 0) ? cellHeight : Mathf.Max(rowHeight[i / numColumns], size.y);
		}
		
		float totalWidth = spacing.x * (numColumns - 1);
		foreach (float w in colWidth) {
			totalWidth += w;
		}
		float totalHeight = spacing.y * (numRows - 1);
		foreach (float h in rowHeight) {
			totalHeight += h;
		}
		
		float left = pos.x + spacingBorder.x;
		if (layoutFlag == LayoutFlag.ALIGN_CENTER) {
			left = pos.x - totalWidth / 2f;
		} else if (layoutFlag == LayoutFlag.ALIGN_RIGHT) {
			left = pos.x - spacingBorder.x - totalWidth;
		}
		float top = pos.y - spacingBorder.y;
		if (centerY) {
			top = pos.y + totalHeight / 2f;
		} else if (!anchorTop) {
			top = pos.y + spacingBorder.y + totalHeight;
		}
		
		float x = left;
		float y = top;
		for (int i = 0; i < elements.Count; i++) {
			int col = i % numColumns;
			if (col == 0 && i > 0) {
				x = left;
				y -= rowHeight[i / numColumns - 1] + spacing.y;
			}
			((GuiElement2D) elements[i]).SetPosition2DUpperLeft(x, y);
			x += colWidth[col] + spacing.x;
		}
	}
	
	/// <summary>
	/// Puts one element in the middle of the screen, or into its lower left or lower right corner
	/// with a small margin.
	/// </summary>
	public static void positionElementSpecial(LayoutSpecial where, GuiElement2D elem)
	{
		Vector2 size = elem.getSize();
		float margin = GuiMgr.getPixelSpacing(4f);
		if (where == LayoutSpecial.SCREEN_CENTER) {
			elem.SetPosition2D(GuiMgr.SCREEN_CENTER - size / 2f);
		} else if (where == LayoutSpecial.SCREEN_LL) {
			elem.SetPosition2D(margin, margin);
		} else if (where == LayoutSpecial.SCREEN_LR) {
			elem.SetPosition2D(GuiMgr.SCREEN_WIDTH - margin - size.x, margin);
		}
	}
}
