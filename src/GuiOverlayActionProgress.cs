/*
 * Draws a timed progress bar with a title label. ShowProgress resets the bar and shows its group.
 * Each Update call then adds the frame's delta to the elapsed time and widens the fill sprite in
 * proportion. The bar hides itself shortly after it fills, and CancelProgress hides it at once.
 * isActive tells callers whether a run is still going.
 */
using UnityEngine;

public class GuiOverlayActionProgress
{
	public static string GROUP_ID = "actionProgress";
	
	public GuiElementGroup group;
	private GuiMgr guiMgr;
	
	private float totalTime;
	private float currentTime;
	private float timeSinceFinished;
	
	private GuiElement2D elemTitle;
	private GuiElement2D elemBg;
	private GuiElement2D elemFg;
	private GuiElement2D elemFgFrame;
	
	public bool isActive;
	
	/// <summary>
	/// These sizes are static, so every instance shares them, and each constructor recomputes them
	/// from unscaled sizes through GuiMgr.getPixelSpacing.
	/// </summary>
	private static float PROGRESS_LEFT;
	private static float PROGRESS_BOTTOM;
	private static float PROGRESS_WIDTH;
	private static float PROGRESS_HEIGHT;
	
	public GuiOverlayActionProgress( GuiMgr guiMgr )
	{
		PROGRESS_LEFT = GuiMgr.getPixelSpacing( 160 );
		PROGRESS_BOTTOM = GuiMgr.getPixelSpacing( 64 );
		PROGRESS_WIDTH = GuiMgr.getPixelSpacing( 200 );
		PROGRESS_HEIGHT = GuiMgr.getPixelSpacing( 12 );
		
		this.guiMgr = guiMgr;
		
		isActive = false;
		
		group = guiMgr.createGroup( GROUP_ID );
		
		Vector2 fgSpriteBg = new Vector2( 0, 669 );
		Vector2 fgSpriteFgFrame = new Vector2( 100, 669 );
		Vector2 spriteSize = new Vector2( 100, 12 );
		
		elemTitle = guiMgr.CreateLabel( GROUP_ID, "Progress", new Vector2( PROGRESS_LEFT + GuiMgr.getPixelSpacing( 4 ), PROGRESS_BOTTOM + PROGRESS_HEIGHT + 4 ) );
		
		Sprite spriteBg = guiMgr.getSpriteManager( GuiMgr.SPRITE_LAYER_GAME ).AddSprite2D( new Vector2( PROGRESS_LEFT, PROGRESS_BOTTOM ), new Vector2( PROGRESS_WIDTH, PROGRESS_HEIGHT ), fgSpriteFgFrame, spriteSize );
		elemBg = guiMgr.CreateSprite( GROUP_ID, spriteBg );
		
		Sprite spriteFg = guiMgr.getSpriteManager( GuiMgr.SPRITE_LAYER_GAME ).AddSprite2D( new Vector2( PROGRESS_LEFT, PROGRESS_BOTTOM ), new Vector2( PROGRESS_WIDTH, PROGRESS_HEIGHT ), new Vector2( 0, 701 ), spriteSize );
		elemFg = guiMgr.CreateSprite( GROUP_ID, spriteFg );
		
		Sprite spriteFgFrame = guiMgr.getSpriteManager( GuiMgr.SPRITE_LAYER_GAME ).AddSprite2D( new Vector2( PROGRESS_LEFT, PROGRESS_BOTTOM ), new Vector2( PROGRESS_WIDTH, PROGRESS_HEIGHT ), fgSpriteBg, spriteSize );
		elemFgFrame = guiMgr.CreateSprite( GROUP_ID, spriteFgFrame );
		
	}
	
	public void ShowProgress( string title, float totalTime )
	{
		// A zero total would make the fill ratio in Update divide by zero, so such a request is
		// ignored and nothing is shown.
		if( totalTime == 0 ) return;
		
		elemTitle.SetText( title );
		
		this.totalTime = totalTime;
		currentTime = 0;
		timeSinceFinished = 0;
		// Collapse the fill to zero width so that a new run starts empty.
		elemFg.SetPosition2D( PROGRESS_LEFT, PROGRESS_BOTTOM, 0, PROGRESS_HEIGHT );
		isActive = true;
		
		group.Show();
	}
	
	/// <summary>
	/// Overwrites the elapsed time directly, and Update still adds the next frame's delta on top of
	/// it.
	/// </summary>
	public void setProgressTime( float f )
	{
		currentTime = f;
	}
	
	public void Update()
	{
		
		if( group.isHidden )
		{
			group.Show();
		}
		
		// Elapsed time is clamped to the total, so the fill can never grow wider than the bar.
		currentTime += Time.deltaTime;
		if( currentTime > totalTime )
		{
			currentTime = totalTime;
		}
		// The fill width is the elapsed fraction of the bar width: with totalTime 2 and
		// currentTime 0.5 the fill is 0.25 * PROGRESS_WIDTH.
		elemFg.SetPosition2D( PROGRESS_LEFT, PROGRESS_BOTTOM, ( currentTime / totalTime) * PROGRESS_WIDTH, PROGRESS_HEIGHT );
		// Once full, the bar stays visible for just over 0.2 seconds of game time, then hides and
		// clears isActive.
		if( currentTime >= totalTime )
		{
			timeSinceFinished += Time.deltaTime;
			if( timeSinceFinished > 0.2f )
			{
				isActive = false;
				group.Hide();
			}
		}
	}
	
	public void CancelProgress()
	{
		isActive = false;
		group.Hide();
	}
	
}
