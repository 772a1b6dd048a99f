// Stand-in for the Sprite class of the customised community SpriteManager script: one quad's worth of data
// (screen position and size, or world size for sprites that follow a client object; atlas rectangle as UVs;
// colour; hidden flag; icon id; the digit cell or message strip it shows, for a host to read). Only SpriteManager
// creates them. See SpriteManager.cs for the atlas layout.
using UnityEngine;

public class Sprite
{
	public SpriteManager m_manager;
	public Vector2 m_screenPos;		// lower-left corner, screen pixels
	public float width;				// screen pixels; world units after SetSizeXY/SetSizeXZ
	public float height;
	public Vector2 lowerLeftUV;
	public Vector2 uvDimensions;
	public Color color = Color.white;
	public bool hidden;
	public int iconId;
	public int digit = -1;			// digit cell shown (SetToDigit: 0-9, 10 blank, 11 '+', 12 '-', 13 '%', 14 '/'), else -1
	public int msgOffset = -1;		// message strip shown (SetToMsg), else -1
	public int msgSpan;
	public Transform clientTransform;
	private GameObject m_client;

	public Sprite(SpriteManager manager) {
		m_manager = manager;
	}

	// The object the sprite follows; setting it also sets clientTransform.
	public GameObject client {
		get { return m_client; }
		set {
			m_client = value;
			clientTransform = (value != null) ? value.transform : null;
		}
	}

	public Vector2 GetScreenPos() {
		return m_screenPos;
	}

	public void SetPosition2D(float x, float y) {
		m_screenPos = new Vector2(x, y);
	}

	public void SetPosition2D(float x, float y, float width, float height) {
		m_screenPos = new Vector2(x, y);
		this.width = width;
		this.height = height;
	}

	public void SetPosition2D(Vector2 pos, Vector2 size) {
		SetPosition2D(pos.x, pos.y, size.x, size.y);
	}

	// World-space size of a quad lying in the XY plane / XZ plane of its client.
	public void SetSizeXY(float width, float height) {
		this.width = width;
		this.height = height;
	}

	public void SetSizeXZ(float width, float height) {
		this.width = width;
		this.height = height;
	}

	// Would rebuild the quad's vertices from clientTransform; there is no mesh, so there is nothing to do.
	public void Transform() {
	}

	public void SetColor(Color c) {
		color = c;
	}

	public void SetAlpha(float alpha) {
		color.a = alpha;
	}

	public void SetToIcon(int iconId) {
		this.iconId = iconId;
		digit = msgOffset = -1;
		int col = iconId % SpriteManager.ICONS_PER_ROW;
		int row = iconId / SpriteManager.ICONS_PER_ROW;
		SetAtlasRect(col * SpriteManager.ICON_CELL, row * SpriteManager.ICON_CELL, SpriteManager.ICON_CELL, SpriteManager.ICON_CELL);
	}

	public void SetToDigit(int digit) {
		this.digit = digit;
		msgOffset = -1;
		SetAtlasRect(digit * SpriteManager.DIGIT_WIDTH, SpriteManager.TEXT_ROW_Y, SpriteManager.DIGIT_WIDTH, SpriteManager.DIGIT_HEIGHT);
	}

	public void SetToMsg(int msgOffset, int span) {
		this.msgOffset = msgOffset;
		msgSpan = span;
		digit = -1;
		float x = msgOffset * SpriteManager.MSG_CELL;
		float w = Mathf.Min(span * SpriteManager.MSG_CELL, SpriteManager.ATLAS_SIZE - x);
		SetAtlasRect(x, SpriteManager.TEXT_ROW_Y, w, SpriteManager.MSG_HEIGHT);
	}

	// Atlas rectangle in pixels from the top-left corner -> UVs (origin bottom-left).
	internal void SetAtlasRect(float x, float y, float w, float h) {
		lowerLeftUV = new Vector2(x / SpriteManager.ATLAS_SIZE, 1f - (y + h) / SpriteManager.ATLAS_SIZE);
		uvDimensions = new Vector2(w / SpriteManager.ATLAS_SIZE, h / SpriteManager.ATLAS_SIZE);
	}
}
