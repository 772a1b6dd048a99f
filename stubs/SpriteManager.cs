// Stand-in for the project's customised copy of the community SpriteManager sprite-batching script.
// No mesh is built: each Sprite keeps what would be drawn (screen rectangle or world size, atlas rectangle as UVs,
// colour, hidden flag, client object), and the manager keeps the list of its sprites and the MeshRenderer that
// stands for the batch (its material, enabled flag and layer are what the game code touches).
// GUI atlas layout assumed here (1024x1024 pixels, pixel coordinates from the top-left corner):
//   icons: 50x50 cells, 20 per row, icon id -> column id % 20, row id / 20 (ids 0-399 fill 1000x1000);
//   text strip below them (y 1000-1024): digit cells 12x18 from x 0 (0-9, 10 blank, 11 '+', 12 '-', 13 '%', 14 '/'),
//   message strips 50 pixels per span from x = offset * 50, cut at the atlas's right edge.
using System.Collections.Generic;
using UnityEngine;

public class SpriteManager : MonoBehaviour
{
	internal const float ATLAS_SIZE = 1024f;
	internal const int ICON_CELL = 50;
	internal const int ICONS_PER_ROW = 20;
	internal const float TEXT_ROW_Y = 1000f;
	internal const float DIGIT_WIDTH = 12f;
	internal const float DIGIT_HEIGHT = 18f;
	internal const float MSG_CELL = 50f;
	internal const float MSG_HEIGHT = 24f;

	public MeshRenderer meshRenderer;

	// Every sprite this manager holds, in the order they were added (a host lists them from here).
	[System.NonSerialized] public List<Sprite> sprites = new List<Sprite>();
	// Set by Configure2D: the camera that shows this manager's 2D sprites and the screen size they are laid out in.
	[System.NonSerialized] public Camera camera2D;
	[System.NonSerialized] public int screenWidth;
	[System.NonSerialized] public int screenHeight;

	void Awake() {
		meshRenderer = GetComponent<MeshRenderer>();
		if (meshRenderer == null) {
			meshRenderer = gameObject.AddComponent<MeshRenderer>();
		}
	}

	public void Configure2D(Camera cam, int screenWidth, int screenHeight) {
		camera2D = cam;
		this.screenWidth = screenWidth;
		this.screenHeight = screenHeight;
	}

	// screenPos/screenSize in screen pixels (lower-left corner); texPixelPos/texPixelSize in atlas pixels.
	public Sprite AddSprite2D(Vector2 screenPos, Vector2 screenSize, Vector2 texPixelPos, Vector2 texPixelSize) {
		Sprite s = new Sprite(this);
		s.iconId = -1;
		s.SetPosition2D(screenPos, screenSize);
		s.SetAtlasRect(texPixelPos.x, texPixelPos.y, texPixelSize.x, texPixelSize.y);
		sprites.Add(s);
		return s;
	}

	// An icon sprite is one icon cell, shown at the game's icon size.
	public Sprite AddSpriteIcon(int iconId, Vector2 screenPos) {
		Sprite s = new Sprite(this);
		float size = GuiMgr.getIconSize();
		s.SetPosition2D(screenPos.x, screenPos.y, size, size);
		s.SetToIcon(iconId);
		sprites.Add(s);
		return s;
	}

	public void RemoveSprite(Sprite sprite) {
		sprites.Remove(sprite);
	}

	// Billboarding would turn the quad to the camera when the mesh is built; without a mesh there is nothing to turn.
	public void SetBillboarded(Sprite sprite) {
	}

	public void SetSpriteToIcon(Sprite sprite, int iconId) {
		sprite.SetToIcon(iconId);
	}
}
