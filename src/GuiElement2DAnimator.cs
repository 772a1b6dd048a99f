/*
 * Plays one timed animation of a GuiElement2D from a start to an end position and alpha.
 * InitAnimation stores the endpoints, resets elapsed time and applies the start state to sprite
 * text. Each Animate call first counts down startDelay. It then interpolates by elapsed/total
 * time, applies alpha to the element according to its type, and returns true while the animation
 * is still running. Only sprite text is actually moved, and it can optionally pulse its character
 * size. Sprites and labels only fade.
 */
using UnityEngine;

public class GuiElement2DAnimator
{
	GuiElement2D	elem;
	public bool		isDone;
	public bool		doScale;
	public float	startDelay;
	
	bool hideWhenDone;
	Vector2 startPos;
	Vector2 endPos;
	float startAlpha;
	float endAlpha;
	float elapsedTime;
	public float totalTime;
	bool hilightSpriteText;
	
	public GuiElement2DAnimator(GuiElement2D elem)
	{
		this.elem = elem;
	
		// Idle until InitAnimation, so Animate returns false immediately.
		isDone = true;
	}
	
	/// <summary>
	/// Unscaled character size that highlighted sprite text grows toward.
	/// </summary>
	static Vector2 hilightSize = new Vector2(22,40);
	public void InitAnimation(Vector2 startPos, Vector2 endPos, float startAlpha, float endAlpha, float totalTime, bool hideWhenDone, bool hilightSpriteText)
	{
		isDone = false;
		this.startPos = startPos;
		this.endPos = endPos;
		this.startAlpha = startAlpha;
		this.endAlpha = endAlpha;
		this.totalTime = totalTime;
		this.elapsedTime = 0;
		this.hideWhenDone = hideWhenDone;
		this.hilightSpriteText = hilightSpriteText;
		
		//  Set initial state.
		if (elem.m_Type == GuiElement2D.GUI_ELEMENT_TYPE.SPRITE_TEXT) {
			elem.m_Color.a = startAlpha;
			elem.SetSpriteTextScreenPos(startPos.x,startPos.y,startAlpha);
		}		
	}
	
	public bool Animate()
	{
		if (!isDone) {
			
			// Each call uses up frame time without touching the element. InitAnimation does not
			// reset startDelay.
			if (startDelay > 0) {
				startDelay -= Time.deltaTime;
				return true;
			}
			
			// A totalTime of 0 jumps straight to the end state. Example: total 0.5 and elapsed
			// 0.25 give t 0.5, so alpha from 0 to 1 is 0.5.
			float t = totalTime > 0 ? elapsedTime/totalTime : 1f;
			Vector2 curPos = Vector2.Lerp(startPos,endPos,t);
			float curAlpha = startAlpha + t*(endAlpha-startAlpha);
			
			if (elem.m_Type == GuiElement2D.GUI_ELEMENT_TYPE.SPRITE_TEXT) {
				
				elem.m_Color.a = curAlpha;
				if (hilightSpriteText) {
					// Characters grow from the default size to hilightSize during the first 20% of
					// the animation. After that they shrink back using t itself, so at t 0.6 they
					// are 60% of the way back to the default.
					if (t<=0.2f) {
						elem.charDim = Vector3.Lerp(GuiElement2D.DEFAULT_CHAR_DIM,hilightSize,t/0.2f);
					} else {
						elem.charDim = Vector3.Lerp(hilightSize,GuiElement2D.DEFAULT_CHAR_DIM,t);
					}					
				}
				elem.SetSpriteTextScreenPos(curPos.x,curPos.y,curAlpha);
			
			} else if (elem.m_Type == GuiElement2D.GUI_ELEMENT_TYPE.SPRITE) {
				elem.m_Sprite.SetAlpha(curAlpha);
			} else if (elem.m_Type == GuiElement2D.GUI_ELEMENT_TYPE.LABEL_BUTTON) {
				elem.m_Sprite.SetAlpha(curAlpha);
				Color c = elem.m_Text.material.color;
				c.a = curAlpha;
				elem.m_Text.material.color = c;
			} else if (elem.m_Type == GuiElement2D.GUI_ELEMENT_TYPE.LABEL) {
				Color c = elem.m_Text.material.color;
				c.a = curAlpha;
				elem.m_Text.material.color = c;
			}
			
			// Elapsed time is added only after drawing, so the first frame draws t 0. Completion
			// then resets charDim to the unscaled DEFAULT_CHAR_DIM and optionally hides the
			// element.
			if (elapsedTime >= totalTime) {
				isDone = true;
				elem.charDim = GuiElement2D.DEFAULT_CHAR_DIM;
				if (hideWhenDone) {
					elem.Hide();
				}
			} else {
				elapsedTime += Time.deltaTime;
			}
		}
		return !isDone;
	}
	
}
