/*
 * Derives corners, centre and size of a lower-left-anchored pixel rectangle from four public
 * fields, which Set overwrites together, so each getter recomputes from the current values.
 */
using UnityEngine;

/// <summary>
/// A screen rectangle in pixels with its origin at the lower left, as the GUI places sprites.
/// </summary>
public class RectLL
{
	public float left;
	public float bottom;
	public float width;
	public float height;
	
	public RectLL(float left, float bottom, float width, float height)
	{
		Set(left, bottom, width, height);
	}
	
	public void Set(float left, float bottom, float width, float height)
	{
		this.left = left;
		this.bottom = bottom;
		this.width = width;
		this.height = height;
	}
	
	// Edges count as inside.
	public bool Contains(float x, float y)
	{
		// With left 10 and width 20, x passes from 10 to 30 inclusive; a negative width or height
		// lets no point pass.
		return (x >= left && x <= left + width && y >= bottom && y <= bottom + height);
	}
	
	public bool Contains(Vector2 pos)
	{
		return Contains(pos.x, pos.y);
	}
	
	public Vector2 getLowerLeft()
	{
		return new Vector2(left, bottom);
	}
	
	public Vector2 getLowerRight()
	{
		return new Vector2(left + width, bottom);
	}
	
	public Vector2 getUpperLeft()
	{
		return new Vector2(left, bottom + height);
	}
	
	public Vector2 getUpperRight()
	{
		return new Vector2(left + width, bottom + height);
	}
	
	public Vector2 getUpperRightWithOffset(Vector2 offset)
	{
		return getUpperRight() + offset;
	}
	
	public Vector2 getCenter()
	{
		// A rectangle (10, 20, 100, 50) gives a centre of (60, 45).
		return new Vector2(left + width / 2f, bottom + height / 2f);
	}
	
	public Vector2 getSize()
	{
		return new Vector2(width, height);
	}
}
