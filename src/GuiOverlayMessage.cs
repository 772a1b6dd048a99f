/*
 * StatusMsg holds a set of preset offset, span and flag values. GuiOverlayMessage shows one timed
 * text line, optionally over a background frame sized to the text, and counts either scaled game
 * time or real time. Update must be called each frame to advance the timer and hide the group once
 * the duration has passed. If a new message arrives while one is still active, the older text and
 * its remaining time are handed to msgBump, so chained instances keep showing earlier messages.
 */
using UnityEngine;

public class StatusMsg
{
	public int offset;
	public int span;
	public bool good;
	
	public StatusMsg( int offset, int span, bool good )
	{
		this.offset = offset;
		this.span = span;
		this.good = good;
	}
	
	/// <summary>
	/// The offset and span ranges of these presets never overlap: CRITICAL covers 6 and 7, and
	/// LEVEL_UP starts at 8.
	/// </summary>
	public static StatusMsg STATUS_CRITICAL = new StatusMsg( 6, 2, true );
	public static StatusMsg STATUS_LEVEL_UP = new StatusMsg( 8, 2, true );
	public static StatusMsg STATUS_RESIST = new StatusMsg( 10, 1, true );
	public static StatusMsg STATUS_MISS = new StatusMsg( 12, 1, false );
	public static StatusMsg STATUS_BLOCK = new StatusMsg( 13, 1, true );
	public static StatusMsg STATUS_PARRY = new StatusMsg( 14, 1, true );
	public static StatusMsg STATUS_IMMUNE = new StatusMsg( 15, 2, true );
	public static StatusMsg STATUS_ABSORB = new StatusMsg( 17, 2, true );
	public static StatusMsg STATUS_STUN = new StatusMsg( 19, 1, false );
	public static StatusMsg STATUS_XP = new StatusMsg( 20, 1, true );
	
}

public class GuiOverlayMessage
{
	public GuiElementGroup group;
	private GuiMgr guiMgr;
	public GuiElement2D elemBg;
	private GuiElement2D elemMsg;
	
	private float currentTime;
	
	private Vector2 screenPos;
	
	private bool useGameTime;
	
	private bool backgroundFrame;
	
	/// <summary>
	/// These are unscaled layout sizes; the constructor converts them with GuiMgr.getPixelSpacing.
	/// </summary>
	public static float MESSAGE_GAME_LEFT = 70;
	public static float MESSAGE_GAME_BOTTOM = 256;
	public static float MESSAGE_TAB_LEFT = 70;
	public static float MESSAGE_TAB_BOTTOM = 160;
	public static float MESSAGE_WIDTH = 340;
	public static float MESSAGE_HEIGHT = 24;
	
	private static float MSG_TIME = 1.5f;
	
	private Vector2 center;
	
	private float timeLastFrame;
	
	private float duration;
	
	public bool isActive;
	
	private GuiOverlayMessage msgBump;
	
	public GuiOverlayMessage( GuiMgr guiMgr, string groupId, Vector2 desiredScreenPos, int guiMgrLayer, bool useGameTime, bool backgroundFrame, GuiOverlayMessage msgBump )
	{
		screenPos = GuiMgr.getPixelSpacing( desiredScreenPos );
		this.msgBump = msgBump;
		this.backgroundFrame = backgroundFrame;
		this.useGameTime = useGameTime;
		
		isActive = false;
		
		group = guiMgr.createGroup( groupId );
		
		Vector2 msgSize = GuiMgr.getPixelSpacing( new Vector2( MESSAGE_WIDTH, MESSAGE_HEIGHT ) );
		
		if( backgroundFrame )
		{
			Sprite bgSprite = guiMgr.getSpriteManager( guiMgrLayer ).AddSprite2D( Vector2.zero, Vector2.zero, new Vector2( 400, 984 ), new Vector2( 354, 38 ) );
			elemBg = guiMgr.CreateSprite( groupId, bgSprite );
			elemBg.SetPosition2D( screenPos.x, screenPos.y, msgSize.x, msgSize.y );
		}
		
		center = new Vector2( screenPos.x + msgSize.x / 2.0f, screenPos.y + msgSize.y / 2.0f );
		
		int layer = TagInfo.LAYER_GUI_TEXT;
		
		if( guiMgrLayer == GuiMgr.SPRITE_LAYER_TOP )
		{
			layer = TagInfo.LAYER_GUI_TEXT_TOP;
		}
		
		elemMsg = guiMgr.CreateLabel( groupId, string.Empty, center, GuiMgr.TEXT_PREFAB_CENTER, layer );
		
	}
	
	public void ShowMessage( string msg )
	{
		ShowMessage( msg, MSG_TIME, 1 );
	}
	
	public void ShowMessage( string msg, float duration )
	{
		ShowMessage( msg, duration, 1 );
	}
	
	public void ShowMessage( string msg, float duration, int numLines )
	{
		if( msg.Length < 1 ) return;
		
		if( isActive && msgBump != null )
		{
			// The remaining time is passed on: with a duration of 1.5 and currentTime 0.5, the
			// bumped message shows for 1.0 more.
			msgBump.ShowMessage( elemMsg.m_Text.text, this.duration - currentTime );
		}
		
		this.duration = duration;
		
		if( backgroundFrame )
		{
			// The frame width grows with the text: a 10-character message gets 12 * CHAR_WIDTH,
			// centered on the label.
			float width = (msg.Length + 2) * GuiMgr.CHAR_WIDTH;
			elemBg.SetPosition2D( center.x - width / 2, screenPos.y, width, GuiMgr.getPixelSpacing( MESSAGE_HEIGHT ) );
		}
		
		currentTime = 0;
		isActive = true;
		
		if( !useGameTime )
		{
			// Restart the real-time clock so that time spent before this message is not counted.
			timeLastFrame = Time.realtimeSinceStartup;
		}
		
		elemMsg.SetText( msg );
		group.Show();
	}
	
	public void Update()
	{
		
		if( group.isHidden )
		{
			group.Show();
		}
		
		// Game time follows Time.deltaTime, so it stops when the time scale is zero, while real
		// time keeps counting when the game is paused.
		if( useGameTime )
		{
			currentTime += Time.deltaTime;
		}
		else
		{
			currentTime += Time.realtimeSinceStartup - timeLastFrame;
			timeLastFrame = Time.realtimeSinceStartup;
		}
		
		if( currentTime > duration )
		{
			isActive = false;
			group.Hide();
		}
	}
	
	public void Hide()
	{
		// This forces the message to expire rather than hiding it at once. The next Update with
		// positive elapsed time pushes currentTime past duration and hides the group.
		currentTime = duration;
	}
	
	/// <summary>
	/// Unlike Hide, this takes effect immediately and also clears the text.
	/// </summary>
	public void ClearAll()
	{
		elemMsg.SetText( string.Empty );
		isActive = false;
		Hide();
		group.Hide();
	}
	
}
