/*
 * Shows the zone map in its own group: a map texture drawn by a dedicated sprite manager and
 * camera, the player's position arrow, labelled location icons, the game time and a Wait 1 Hour
 * button. The constructor loads the texture named by guiGame.lastWorldMap and creates one icon for
 * each entry of every MapLabels object in the scene. Showing the group activates the map object,
 * positions the map and places the arrow; hiding the group deactivates the object. On normal
 * screens, dragging scrolls the map within limits and keeps the labels attached to it, and
 * dragging over a label icon shows its description.
 */
using UnityEngine;
using System.Collections.Generic;

public class GuiOverlayMap : GuiHandler {

	public static string GROUP_ID = "map";
	public static string GAME_OBJECT_MAP = "SpriteManagerMapOverview";
	public static int ICON_ARROW = 170;
	
	// Instance vars
	GuiMgr guiMgr;
	ActorPlayer player;
	GuiOverlayGame guiGame;
	GameObject spriteManagerMapObj;
	ZoneInfo zoneInfo;
	SpriteManager spriteManager;
	
	GuiElementGroup group;
	
	GuiElement2D elemWorldMap;
	GuiElement2D btnHidden;
	GuiElement2D elemPlayerLoc;
	GuiElement2D elemTimeBg;
	GuiElement2D elemTimeInfo;
	GuiElement2D elemWait;
	Vector2 timeOffset;
	Vector2 waitOffset;
	
	GuiElement2D elemLabelText;

	List<GuiElement2D> listLabels = new List<GuiElement2D>();

	bool zoneHasMapInfo = false;
	/// <summary>
	/// Its transform carries the map heading; in the constructor it is set as the client of the
	/// arrow sprite.
	/// </summary>
	GameObject objMapRotation;
	Transform tMap;
	Vector2 iconPosOffset;
	
	public GuiOverlayMap(GuiMgr guiMgr, GuiOverlayGame guiGame, ActorPlayer player) {
		this.guiMgr = guiMgr;
		this.player = player;

		this.guiGame = guiGame;

		RectLL rect;
		if(GuiMgr.useLargeScreen()) {
			// Rely on large screen map counter code for sizing map.
			GuiMgr.getRect(out rect, GuiMgr.RECT_UPPER_LEFT);
		}
		else {
			GuiMgr.getUniversalRect(out rect);
		}

		group = guiMgr.createGroup(GROUP_ID, 156);
		group.handler = this;
		
		group.m_Rect = rect;

		iconPosOffset = new Vector2(GuiMgr.getIconHalfSize(), GuiMgr.getIconHalfSize());

		// Can't rotate a SpriteManager, so we'll create a GameObject to contain it
		// and then rotate the GameObject.
		objMapRotation = new GameObject("MapRotation");

		spriteManagerMapObj = GameObject.Find(GAME_OBJECT_MAP);
		Camera cameraMap = (Camera)spriteManagerMapObj.GetComponent(typeof(Camera));
		spriteManager = (SpriteManager)spriteManagerMapObj.GetComponent(typeof(SpriteManager));
		spriteManager.Configure2D(cameraMap, GuiMgr.SCREEN_WIDTH, GuiMgr.SCREEN_HEIGHT);
		// Unity layer mask: the map camera renders only layer 31, and both the sprite manager
		// object and its mesh are placed on that layer.
		cameraMap.cullingMask = 1<<31;
		spriteManagerMapObj.layer = 31;			// SPRITE_MANAGER_LAYER
		
		Sprite spriteIcon = spriteManager.AddSprite2D(new Vector2(0, 0), GuiMgr.getPixelSpacing(new Vector2(512f, 512f)), new Vector2(0f, 0f), new Vector2(512f, 512f));
		elemWorldMap = guiMgr.CreateSprite(GROUP_ID, spriteIcon);
		elemWorldMap.SetPosition2D(rect.getLowerLeft());
		
		SpriteManager mgrBg2 = guiMgr.getSpriteManager(GuiMgr.SPRITE_LAYER_BACKGROUND2);

		spriteIcon = mgrBg2.AddSprite2D(
			rect.getLowerLeft() + GuiMgr.getPixelSpacing( new Vector2(2f, 2f)), 
			GuiMgr.getPixelSpacing(new Vector2(110f, 68f)), 
			new Vector2(213f, 185f), 
			new Vector2(197f, 175f)
			);
		elemTimeBg = guiMgr.CreateSprite(
			GROUP_ID, 
			spriteIcon
			);
		timeOffset = GuiMgr.getPixelSpacing(new Vector2(10f, 64f));
		waitOffset = GuiMgr.getPixelSpacing(new Vector2(6f, 8f));
		elemTimeInfo = guiMgr.CreateLabel(
			GROUP_ID, 
			"Day", 
			rect.getLowerLeft() + timeOffset, 
			GuiMgr.TEXT_PREFAB_UPPER_LEFT,
			TagInfo.LAYER_GUI_TEXT_TOP
			);
		elemWait = guiMgr.CreateSpriteLabelButton(GROUP_ID, "Wait 1 Hour", Vector2.zero, TagInfo.LAYER_GUI_TEXT_TOP, GuiMgr.BUTTON_MEDIUM);
		elemWait.SetPosition2D(rect.getLowerLeft() + waitOffset);
		elemWait.handler = this;
		
		if(GuiMgr.useLargeScreen()) {
			// Override default scaling code values.
			elemTimeBg.SetSize(elemTimeBg.getSize().x*1.4f, elemTimeBg.getSize().y);
			elemWait.SetSize(elemWait.getSize().x*1.4f, elemWait.getSize().y);
		}
		

		// Invisible button covering the map area, 264 spaced pixels tall, so that drags across the
		// map reach this handler; it plays no sound.
		btnHidden = guiMgr.CreateSpriteButton(GROUP_ID, GuiMgr.ICON_EMPTY, Vector2.zero);
		btnHidden.noSound = true;
		Vector2 posMapTouchUL = rect.getLowerLeft();
		Vector2 size = rect.getSize();
		size.y = GuiMgr.getPixelSpacing(264f);
		btnHidden.SetPosition2D(posMapTouchUL.x, posMapTouchUL.y, size.x, size.y);
		btnHidden.handler = this;
		// Clear icon reference to OverworldMap
		btnHidden.m_Sprite.iconId = 0;
		
		SpriteManager mgrMain = guiMgr.getSpriteManager(GuiMgr.SPRITE_LAYER_DEFAULT);
		spriteIcon = mgrMain.AddSpriteIcon(ICON_ARROW, Vector2.zero);
		elemPlayerLoc = guiMgr.CreateSprite(GROUP_ID, spriteIcon);
		
		// Rotate map instead.
		spriteIcon.client = objMapRotation;
		tMap = objMapRotation.transform;
		tMap.position = Vector3.zero;
		
		GameObject objZoneInfo = GameObject.Find(ZoneInfo.ZONE_INFO_OBJECT);
		zoneInfo = (ZoneInfo)objZoneInfo.GetComponent(typeof(ZoneInfo));
		MeshRenderer meshRend = spriteManager.meshRenderer;
		meshRend.gameObject.layer = 31;		// SPRITE_MANAGER_LAYER
		string mapTextureName = "maps/low/" + guiGame.lastWorldMap;
		MonoBehaviour.print("Map overlaying loading tex: "+mapTextureName);
		Texture2D mapTex = (Texture2D)Resources.Load(mapTextureName);
		// When the texture fails to load, the material keeps the texture it already had.
		if(mapTex != null) {
			meshRend.material.mainTexture = mapTex;
			MonoBehaviour.print("zoneMap tex: "+meshRend.material.mainTexture.name);
			mapTex = null;
		}
		
		// The map starts hidden; showWorldMap makes it visible each time the group is shown.
		elemWorldMap.Hide();
		
		Object[] objects = Object.FindObjectsOfType(typeof(MapLabels));
		for(int i=0; i<objects.Length; ++i) {
			MapLabels mapLabels = (MapLabels)objects[i];
			// Add a label so can label town vendors, etc.
			for(int j=0; j<mapLabels.labels.Length; ++j) {
				createMapLabel(mapLabels.labels[j], mapLabels.labelPosition[j]);
			}
		}
		
		elemLabelText = guiMgr.CreateSpriteLabelButton(GROUP_ID, " ", group.m_Rect.getLowerLeft() + posMapTouchUL, TagInfo.LAYER_GUI_TEXT_TOP, GuiMgr.BUTTON_LONG);
		
	}
	
	public void createMapLabel(string desc, Vector2 pos) {
		GuiElement2D elemIcon = guiMgr.CreateSpriteButton(GROUP_ID, 385, group.m_Rect.getLowerLeft() + GuiMgr.getPixelSpacing(pos), GuiMgr.SPRITE_LAYER_GAME);
		elemIcon.SetSize(GuiMgr.getPixelSpacing(36f), GuiMgr.getPixelSpacing(36f));
		elemIcon.SetData("MapLoc", desc);
		listLabels.Add(elemIcon);
		elemIcon.handler = this;
		// charDim keeps the unscaled, map-relative position so that drags can re-place the icon
		// against the map's current screen position.
		elemIcon.charDim = pos;
	}
	
	void showWorldMap() {
		elemWorldMap.Show();
		
		if(GuiMgr.useLargeScreen()) {
			// Override default scaling code values.
			Vector2 mapPos = new Vector2(10f, 128f);
			// Clamp map image if it's too tall for the screen.
			if(GuiMgr.SCREEN_HEIGHT < 768) {
				// Screens under 768 pixels tall pin the map at (10,10) instead of (10,128); the
				// wait button, time background and time text keep their offsets from the map.
				mapPos = new Vector2(10f, 10f);
			}

			elemWorldMap.SetPosition2D(mapPos);
			elemWait.SetPosition2D(mapPos + waitOffset);
			elemTimeBg.SetPosition2D(mapPos + new Vector2(2f, 2f));
			elemTimeInfo.SetPosition2D(mapPos + timeOffset);
		}
		
		// Recomputed on every show, because it decides where updatePlayerPos takes the player
		// position from.
		zoneHasMapInfo = StateMgr.instance.getZoneInfo().findMapInfo();
		updatePlayerPos();
	}
	
	void updatePlayerPos() {
		float dir = StateMgr.instance.playerMapDir;
		Vector2 pos = StateMgr.instance.playerMapPos;
		// When the zone has map info, live coordinates from the player's transform replace the
		// position and direction stored in StateMgr.
		if(zoneHasMapInfo) {
			pos = StateMgr.instance.getZoneInfo().getMapCoordinates(StateMgr.instance.player.myTransform.position);
			dir = StateMgr.instance.getZoneInfo().getMapDirection(StateMgr.instance.player.myTransform.eulerAngles);
		}
		
		Vector2 mapPos = elemWorldMap.m_ScreenPos;
		// Map coordinates are scaled and then offset from the map's current screen position, so
		// the arrow follows scrolling.
		elemPlayerLoc.SetPosition2D(mapPos.x + GuiMgr.getPixelSpacing(pos.x), mapPos.y + GuiMgr.getPixelSpacing(pos.y));
		
		tMap.rotation = Quaternion.Euler(new Vector3(0f, 0f, dir));
		elemPlayerLoc.m_Sprite.color = new Color(1f, 1f, 1f, 0.3f);
		// Recalc player icon (not map icon), so it doesn't remain rotated 180 degree
		elemPlayerLoc.m_Sprite.Transform();
	}
	
	public override void onTouchStarted(Vector2 pos) {
	}
	/// <summary>
	/// Truncates to int before clamping. With bounds -256 and 256, f = 300.7 becomes 300 and is
	/// clamped to 256, while f = 10.9 returns 10.
	/// </summary>
	private float clampIntValue(float f, float min, float max) {
		int ff = (int)f;
		int minff = (int)min;
		int maxff = (int)max;
		if(ff <= minff) { return minff; }
		if(ff >= maxff) { return maxff; }
		return ff;
	}
	public override void onTouch(GuiElement2D elem) {
		if(elem == elemWait) {
			if(StateMgr.instance.player.isInCombat()) {
				guiGame.guiMessageTabView.ShowMessage("You can't wait while in combat.");
				return;
			}
			// Advances one tick at a time, calling the zone's onTick for each, rather than adding
			// an hour's worth of ticks at once.
			for(int i=0; i<StateMgr.TICKS_PER_HOUR; ++i) {
				StateMgr.instance.gameTick++;
				zoneInfo.onTick();
			}
			updateTimeInfo();
		}
		else {
			foreach(GuiElement2D elemL in listLabels) {
				if(elemL.m_Rect.Contains(guiMgr.lastTouchStartPos)) {
					break;
				}
			}
		}
	}
	public override void onTouchContinued(Vector2 pos, Vector2 posDelta) {
		// Scroll the map with drag.
		Vector2 spos = elemWorldMap.m_ScreenPos;
		bool found = false;
		// Only normal screens scroll. The map moves by the drag delta and is clamped to 256 spaced
		// pixels either side of the group's left edge, and from 256 below to 100 above its bottom
		// edge.
		if(!GuiMgr.useLargeScreen()) {
			spos.x += posDelta.x;
			spos.y += posDelta.y;
			spos.x = clampIntValue(spos.x, group.m_Rect.left + GuiMgr.getPixelSpacing(-256f), group.m_Rect.left + GuiMgr.getPixelSpacing(256f));
			spos.y = clampIntValue(spos.y, group.m_Rect.bottom + GuiMgr.getPixelSpacing(-256f), group.m_Rect.bottom + GuiMgr.getPixelSpacing(100f));
			elemWorldMap.SetPosition2D(spos.x, spos.y);
		}
		
		// Labels are re-placed on every drag, large screens included. Only the first label under
		// the touch shows its text, with a width of character count times CHAR_WIDTH plus 4.
		foreach(GuiElement2D elemL in listLabels) {
			elemL.SetPosition2D(spos + GuiMgr.getPixelSpacing(elemL.charDim));
			
			if(found == false && elemL.m_Rect.Contains(pos)) {
				elemLabelText.SetText(elemL.m_UserData2);
				float shiftX = GuiMgr.getPixelSpacing(32f);
				float labelX = pos.x + shiftX;
				elemLabelText.SetPosition2D(labelX, pos.y + GuiMgr.getPixelSpacing(-12f), elemL.m_UserData2.Length * GuiMgr.CHAR_WIDTH + 4f, elemLabelText.getSize().y);
				elemLabelText.Show();
				found = true;
			}
		}
		if(!found) {
			elemLabelText.Hide();
		}
		updatePlayerPos();
	}
	public override void onTouchFinished(Vector2 pos) {
		elemLabelText.Hide();
	}
	public override void onShowGroup(GuiElementGroup group) {
		// The map sprite manager object is active only while this group is shown.
		spriteManagerMapObj.active = true;
		showWorldMap();
		updateTimeInfo();
		elemLabelText.Hide();
	}
	void updateTimeInfo() {
		elemTimeInfo.SetText(StateMgr.getTimeDesc(StateMgr.instance.gameTick));
	}
	
	public override void onHideGroup(GuiElementGroup group) {
		spriteManagerMapObj.active = false;
	}
}
