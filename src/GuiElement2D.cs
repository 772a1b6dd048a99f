/*
 * A 2D GUI element wraps one of three visuals: a single sprite with an optional GUIText label, a
 * GUIText alone, or a list of sprite cells used as sprite text for numbers and messages. The
 * position setters store m_ScreenPos and move whichever visual is present. They then call
 * UpdateRect, which rebuilds m_Rect from the visuals for buttons and clipped elements, and move
 * the highlight sprite onto that rect. The sprite-text setters choose a glyph for each cell and
 * set cellSpan, which SetSpriteTextScreenPos reads to lay the cells out, so content is set before
 * positioning. Animations are delegated to a GuiElement2DAnimator registered in the group
 * manager's animateList.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GuiElement2D
{
	public enum GUI_ELEMENT_TYPE
	{
		SPRITE,
		SPRITE_BUTTON,
		LABEL,
		LABEL_BUTTON,
		SCROLLBAR,
		SPRITE_TEXT,
        SLIDER,
		
	}
	
	public bool				hidden;
	
	public bool				isButton;
	
	/// <summary>
	/// String compared by isCommand against m_UserData.
	/// </summary>
	public static string CMD_SHOW_GROUP = "showGroup";
	
	public GuiElementGroup	group;
	public GUI_ELEMENT_TYPE	m_Type;

	public Sprite			m_Sprite;
	public Sprite			m_SpriteHilight;	//  the same type as m_Sprite
	
	public List<Sprite>				m_SpriteList;		//	list of only numbers and % signs
	public Color			m_Color;		//	the color of the sprites in SpriteList
	
	public int			cellSpan;			//	If the SpriteText is counting from the left,
											//	the number is negative showing the cell position of the 
											//	number sign.  
											//	If the SpriteText uses SetSpriteMsg, the cellSpan will 
											//	be positive.
	
	public GuiElement2DAnimator	animator;
		
	public static int	DEFAULT_HILIGHT_ICON		= 142;
	public static int	CIRCLE_HILIGHT_ICON			= 345;
	public static float DEFAULT_CHAR_WIDTH			= 12;  // 10 + 2 pixel padding
	public static float DEFAULT_CHAR_HEIGHT			= 18; 
	/// <summary>
	/// Unscaled character size; SetSpriteTextScreenPos divides by its width to scale message
	/// widths, and the animator restores charDim to it when an animation ends.
	/// </summary>
	public static Vector2 DEFAULT_CHAR_DIM			= new Vector2(DEFAULT_CHAR_WIDTH,DEFAULT_CHAR_HEIGHT);
	public Vector2		charDim;		//	The width and height of spritetext characters
	
	public bool			noSound;		//	Used to suppress touch sound from getting played				
	
	public GameObject	m_TextObj;
	public GUIText		m_Text;
	public string		m_GroupName;
	/// <summary>
	/// When true, UpdateRect returns immediately and m_Rect keeps whatever the client assigned.
	/// </summary>
	public bool			manualRect;		//  true if a client has set the rect
	public RectLL 		m_Rect;
	/// <summary>
	/// Makes UpdateRect compute m_Rect for non-button elements; SetHilighted turns it on when it
	/// creates a plain highlight sprite.
	/// </summary>
	public bool			forceClipToRect;
	/// <summary>
	/// Added on every side of the computed rect, so width and height grow by twice each component.
	/// </summary>
	public Vector2		rectPadding;	//  extra x and y padding for the current rect
	public Bounds		bounds;
	public bool			includeTextInButton;	//  do we auto-generate the rect to include the text dimensions?

	public Vector2	m_ScreenPos;	//  The lower left corner of the element
									//  used for label position in debug
	
	public bool 	isDisabled;	//	disable touches and show in disabled state (if possible)
	public bool		isHilighted;
	public bool		showPress;
	public int		hilightIconId;
	
	public GuiHandler handler;
	public string				m_UserData;
	public string				m_UserData2;
	/// <summary>
	/// Integer payload set through SetData; GuiDialogConfirmCut reads it from the touched button as
	/// its result.
	/// </summary>
	public int					m_UserDataInt;
	public PlayerAction			playerAction;		//	if this causes the player to do some action
													//	it is assigned here.
	
	public GuiElement2D()
	{
		hidden = false;
		m_Sprite = null;
		m_Text = null;
		m_TextObj = null;
		includeTextInButton = false;
		m_UserData = string.Empty;
		m_UserData2 = string.Empty;;
		m_UserDataInt = 0;
		playerAction = null;
		handler = null;
		isDisabled = false;
		isHilighted = false;
		m_SpriteHilight = null;
		hilightIconId = DEFAULT_HILIGHT_ICON;
		showPress = false;
		forceClipToRect = false;
		m_Rect = new RectLL(0,0,0,0);
		rectPadding = Vector2.zero;
		
		// Scaled through getPixelSpacing, unlike DEFAULT_CHAR_DIM; sliders reuse charDim as width
		// and travel length.
		charDim = GuiMgr.getPixelSpacing( new Vector2(DEFAULT_CHAR_WIDTH, DEFAULT_CHAR_HEIGHT));
	}
	
	
	public void SetData(string userData1)
	{
		m_UserData = userData1;
	}
	
	public void SetData(int userDataInt)
	{
		m_UserDataInt = userDataInt;
	}
	
	public void SetData(string userData1, string userData2)
	{
		// Goes through the three-argument overload, so m_UserDataInt is reset to 0.
		SetData(userData1, userData2, 0);
	}
	
	public void SetData(string userData1, int userDataInt)
	{
		m_UserData = userData1;
		m_UserDataInt = userDataInt;
	}
	
	public void SetData(string userData1, string userData2, int userDataInt)
	{
		m_UserData = userData1;
		m_UserData2 = userData2;
		m_UserDataInt = userDataInt;
	}
	
	
	/// <summary>
	/// Exact, case-sensitive string equality; a null m_UserData returns false.
	/// </summary>
	public bool isCommand(string cmd)
	{
		if(m_UserData == null)
		{
			return false;
		}
		
		if(m_UserData == cmd)
		{
			return true;
		}
		
		return false;
	}

	
	/// <summary>
	/// Lazily creates the animator and adds this element to group.guiMgr.animateList at most once,
	/// so group must be set before calling.
	/// </summary>
	public void InitAnimation(Vector2 startPos, Vector2 endPos, float startAlpha, float endAlpha, float totalTime, bool hideWhenDone, bool hilightSpriteText)
	{
		if (animator == null) {
			animator = new GuiElement2DAnimator(this);
		}
		if (!group.guiMgr.animateList.Contains(this)) {
			group.guiMgr.animateList.Add(this);
		}		
		animator.InitAnimation(startPos,endPos,startAlpha,endAlpha,totalTime,hideWhenDone,hilightSpriteText);
		
	}
	
	public void CalcIsButton()
	{
		// Only SPRITE_BUTTON, LABEL_BUTTON and SCROLLBAR count as buttons. Call this after m_Type
		// is set, because UpdateRect and SetHilighted branch on isButton.
		if (m_Type == GUI_ELEMENT_TYPE.SPRITE_BUTTON || 
			m_Type == GUI_ELEMENT_TYPE.LABEL_BUTTON || 
			m_Type == GUI_ELEMENT_TYPE.SCROLLBAR) 
		{
			isButton = true;
		} else {
			isButton = false;
		}
	}
	
	public void SetDisabled(bool disable)
	{
		// The sprite is recoloured only when the state actually changes: dark grey at 0.3 when
		// disabled, plain white when enabled again. Elements without m_Sprite only get the flag.
		if ( isDisabled != disable ) {
			if ( disable == true) {
				if (m_Sprite != null) {
					Color disableColor = Color.grey;
					
					disableColor.r = .3f;
					disableColor.g = .3f;
					disableColor.b = .3f;
					m_Sprite.SetColor(disableColor);
				}
			}
			else {
				if (m_Sprite != null) {
					Color debugColor = Color.white;
	
					m_Sprite.SetColor(debugColor);
				}
			}
		}

		isDisabled = disable;
	}
	
	public void SetHilighted(bool hilight)
	{
		// Repeated calls with the same state do nothing, so the highlight sprite is not
		// repositioned.
		if (isHilighted == hilight) return;
		
		// The highlight sprite is created once, on first use, and reused afterwards. A button gets
		// an icon at its sprite's position. Any other sprite element gets a generic 2D sprite and
		// starts clipping to its rect. A text-only element takes its sprite manager from its text
		// object's layer, so m_TextObj must exist.
		if (m_SpriteHilight == null) {
			if (m_Sprite != null) {
				if (isButton) {
					m_SpriteHilight = m_Sprite.m_manager.AddSpriteIcon(hilightIconId,m_Sprite.m_screenPos);
				}
				else {
					m_SpriteHilight = m_Sprite.m_manager.AddSprite2D(Vector2.zero, Vector2.zero, new Vector2(350f, 400f), new Vector2(150f, 50f));
					forceClipToRect = true;
					UpdateRect();											
				}
			} else {

				SpriteManager spriteMgr = null;
				if (m_TextObj.layer == TagInfo.LAYER_GUI_TEXT_TOP) {
					spriteMgr = group.guiMgr.getSpriteManager(GuiMgr.SPRITE_LAYER_TOP);
				}
				else {
					spriteMgr = group.guiMgr.getDefaultSpriteManager();
				}

				m_SpriteHilight = spriteMgr.AddSprite2D(Vector2.zero, Vector2.zero, new Vector2(350f, 400f), new Vector2(150f, 50f));
				forceClipToRect = true;
				UpdateRect();
				m_SpriteHilight.SetPosition2D(new Vector2(m_Rect.left,m_Rect.bottom),new Vector2(m_Rect.width,m_Rect.height));
			}
		}
		
		if (hilight) {
			// Each time it is shown, the highlight covers the current m_Rect exactly.
			m_SpriteHilight.SetPosition2D(m_Rect.left,m_Rect.bottom,m_Rect.width,m_Rect.height);
			m_SpriteHilight.hidden= false;
		} else {
			m_SpriteHilight.hidden = true;
		}
		
		isHilighted = hilight;
	}
	
	//  Rect dimensions
	//  For buttons, the dimensions of the collider are based on the sprite position,
	//  and the text position.
	
	public void UpdateRect()
	{
		// Other elements that are neither buttons nor forced to clip keep their previous m_Rect.
		// Bounds start inverted, so the first Encapsulate sets min and max. Example: a sprite at
		// (100,50), 80x30, with padding (4,2) gives min (100,50) and max (180,80). The rect is
		// then left 96, bottom 48, width 88, height 34.
		if (manualRect) return;
		
		if (forceClipToRect || isButton)
		{		
			bounds = InitBounds();
			if (m_Sprite != null) {
				Vector2 sp = m_Sprite.GetScreenPos();
				bounds.Encapsulate(new Vector3(sp.x,sp.y,0));
				bounds.Encapsulate(new Vector3(sp.x + m_Sprite.width,sp.y + m_Sprite.height,0));
			}
			
			if (m_Text != null) {
				Rect r = m_Text.GetScreenRect();
				// Two opposite corners of the text's screen rect are enough to enclose it
				// completely.
				bounds.Encapsulate(new Vector3(r.xMin,r.yMax,0));
				bounds.Encapsulate(new Vector3(r.xMax,r.yMin,0));
			}
			
			if (m_SpriteList != null) {
				// Sprite text contributes only its origin point, not the extent of its cells.
				bounds.Encapsulate(m_ScreenPos);
			}
			
			Vector3 min = bounds.min;
			Vector3 max = bounds.max;
			
			m_Rect.left = min.x - rectPadding.x;
			m_Rect.bottom = min.y - rectPadding.y;
			m_Rect.width = (max.x - min.x) + 2*rectPadding.x;
			m_Rect.height = (max.y - min.y) + 2*rectPadding.y;
		}
	}
	
	public void SetSpriteTextToNumberWithMsg(int num, bool showSign, int msgOffset, int span, Color c)
	{
		// Writes the number, then puts the message in the cell just after the digits and sign.
		// Example: num -42 with showSign gives digCount 3 and cellSpan -3. Cell 3 then holds the
		// message, so the list needs more than digCount cells.
		SetSpriteTextToNumber(num,c, showSign);
		cellSpan = 0;
		int digCount = GuiMgr.getDigitCount(Mathf.Abs(num));
		if (showSign) digCount++;
		cellSpan = -1 * digCount;
		
		Sprite s = m_SpriteList[digCount];
		s.hidden = false;
		s.SetColor(c);
		s.SetToMsg(msgOffset,span);
	}
	
	public void SetSpriteTextToMsg(int msgOffset, int span, Color c)
	{
		// A positive cellSpan makes SetSpriteTextScreenPos size only the first cell, as a message
		// span wide.
		cellSpan = span;
		
		m_Color = c;
		int charPos = 0;
		foreach (Sprite s in m_SpriteList) {
			if (charPos == 0) {
				s.hidden = false;
				s.SetColor(c);
				s.SetToMsg(msgOffset,span);
			} else {
				// Cells after the message are all set to glyph index 10.
				s.SetToDigit(10);
			}
			charPos++;
		}
	}
	
	public void SetSpriteTextToNumber(int n, Color c)
	{
		SetSpriteTextToNumber(n,c, false);
	}
	
	/// <summary>
	/// The sign takes cell 0 and the digits start at cell 1. Example: -305 with showSign puts index
	/// 12 in cell 0 and getDigit(305,0..2) in cells 1 to 3. Remaining cells get index 10, and their
	/// hidden flag is left unchanged.
	/// </summary>
	public void SetSpriteTextToNumber(int n, Color c, bool showSign)
	{
		cellSpan = 0;
		
		m_Color = c;
		int abs = Mathf.Abs(n);
		int digitCount = GuiMgr.getDigitCount(abs);
		int pos = 0;
		bool skipSign = false;
		
		if (showSign) {
			skipSign = true;
			Sprite sign = m_SpriteList[0];
			sign.hidden = false;
			// Zero and positive values take index 11, negatives index 12.
			if (n > -1) {
				sign.SetToDigit(11);
			} else {
				sign.SetToDigit(12);
			}
			sign.SetColor(c);
		}
		
		
		
		foreach (Sprite s in m_SpriteList) {
			if (showSign && skipSign) {
				skipSign = false;
				continue;
			}
			if (pos < digitCount) {
				s.hidden = false;
				s.SetToDigit(GuiMgr.getDigit(abs,pos));
				s.SetColor(c);
			} else {
				s.SetToDigit(10);
			}
			pos++;
		}
	}
	
	//	Sets the % sign to a high value to right justify the number
	public void SetSpriteTextToPercent(int n, Color c)
	{
		// Uses n as given, without Mathf.Abs. The cell right after the last digit gets index 13,
		// and cells beyond it get index 10.
		cellSpan = 0;
		
		m_Color = c;
		int digitCount = GuiMgr.getDigitCount(n);
		int pos = 0;
		foreach (Sprite s in m_SpriteList) {
			if (pos < digitCount) {
				s.hidden = false;
				s.SetToDigit(GuiMgr.getDigit(n,pos));
				s.SetColor(c);
			} else if (pos == digitCount) {
				s.hidden = false;
				s.SetToDigit(13);
				s.SetColor(c);
			} else {
				s.SetToDigit(10);
			}
			pos++;
		}
	}
	
	
	//	Sets a range of numbers with a 1 length sprite number in
	//	between.
	//
	//	i.e. min = 75, spriteBetween = '/' max = 124
	//	This will create a string - 75/124
	
	public void SetSpriteTextToRange(int min, int spriteBetween, int max, Color c)
	{
		cellSpan = 0;

		m_Color = c;
		int digitCountMin = GuiMgr.getDigitCount(min);
		int digitCountMax = GuiMgr.getDigitCount(max);
	
		// Index where the max digits end. Example 75/124: cells 0-1 hold the digits of 75 and cell
		// 2 the separator. Cells 3-5 hold getDigit(124,0..2) through pos2, since 2+3+1 = 6.
		int sprite0DigitCount = digitCountMin + digitCountMax + 1;
		int pos = 0;
		int pos2 = 0;
		foreach (Sprite s in m_SpriteList) {
			if (pos < digitCountMin) {
				s.hidden = false;
				s.SetToDigit(GuiMgr.getDigit(min,pos));
				s.SetColor(c);
			} else if (pos == digitCountMin) {
				s.hidden = false;
				s.SetToDigit(spriteBetween);
				s.SetColor(c);
			} else if (pos < sprite0DigitCount) {
				s.hidden = false;
				s.SetToDigit(GuiMgr.getDigit(max,pos2));
				s.SetColor(c);
				pos2++;
			} else {
				s.SetToDigit(10);
			}
			pos++;
		}
	}
	
	//  For Sprite Text, this is the the lower left corner of the character 0 position
	public void SetSpriteTextScreenPos(Vector2 pos)
	{
		SetSpriteTextScreenPos(pos.x,pos.y);
	}	
		
	//SpritePos - lower left corner of character position 0
	public void SetSpriteTextScreenPos(float x, float y)
	{
		// The layout depends on cellSpan. At 0, cells are spaced evenly: x 100 with charDim.x 12
		// gives 100, 112, 124 and so on. When positive, only the first cell is placed, 50*cellSpan
		// wide, scaled by charDim.x/12. When negative, the first -cellSpan cells are laid out as
		// characters and the next cell is raised 2 units. Its width is 28 or 50 pixel units,
		// chosen by whether its UV rect ends at the texture's right edge.
		m_ScreenPos.x = x;
		m_ScreenPos.y = y;
		if (cellSpan == 0) {
			int pos = 0;
			foreach (Sprite s in m_SpriteList) {
				s.SetPosition2D(m_ScreenPos.x + pos*charDim.x, m_ScreenPos.y, charDim.x, charDim.y);
				pos++;
			}
		} else if (cellSpan > 0) {
			foreach (Sprite s in m_SpriteList) {
				s.SetPosition2D(m_ScreenPos.x, m_ScreenPos.y, 50*cellSpan * (charDim.x/DEFAULT_CHAR_DIM.x),charDim.y);
				break;
			}
		} else {
			int offset = -1*cellSpan;
			int pos = 0;
			foreach (Sprite s in m_SpriteList) {
				if (pos < offset) {
					s.SetPosition2D(m_ScreenPos.x + pos*charDim.x, m_ScreenPos.y, charDim.x, charDim.y);
				} else {
					if (s.lowerLeftUV.x + s.uvDimensions.x == 1)
					{
						s.SetPosition2D(m_ScreenPos.x + offset*charDim.x, m_ScreenPos.y+2, GuiMgr.getPixelSpacing(28), charDim.y);
					}
					else {
						s.SetPosition2D(m_ScreenPos.x + offset*charDim.x, m_ScreenPos.y+2, GuiMgr.getPixelSpacing(50), charDim.y);
					}
						
					break;
				}
				pos++;
			}			
		}
	}
	
	/// <summary>
	/// Same layout as the two-coordinate overload. In the zero and positive branches it also writes
	/// alpha into each placed sprite's colour.
	/// </summary>
	public void SetSpriteTextScreenPos(float x, float y, float alpha)
	{
		m_ScreenPos.x = x;
		m_ScreenPos.y = y;
		if (cellSpan == 0) {
			int pos = 0;
			foreach (Sprite s in m_SpriteList) {
				s.SetPosition2D(m_ScreenPos.x + pos*charDim.x, m_ScreenPos.y, charDim.x, charDim.y);
				s.color.a = alpha;
				s.SetColor(s.color);
				pos++;
			}
		} else if (cellSpan > 0) {
			foreach (Sprite s in m_SpriteList) {
				s.SetPosition2D(m_ScreenPos.x, m_ScreenPos.y, 50*cellSpan * (charDim.x/DEFAULT_CHAR_DIM.x),charDim.y);
				s.color.a = alpha;
				s.SetColor(s.color); 
				break;
			}
		} else {
			int offset = -1*cellSpan;
			int pos = 0;
			foreach (Sprite s in m_SpriteList) {
				if (pos < offset) {
					s.SetPosition2D(m_ScreenPos.x + pos*charDim.x, m_ScreenPos.y, charDim.x, charDim.y);
				} else {
					if (s.lowerLeftUV.x + s.uvDimensions.x == 1)
					{
						s.SetPosition2D(m_ScreenPos.x + offset*charDim.x, m_ScreenPos.y+2, GuiMgr.getPixelSpacing(28), charDim.y);
					}
					else {
						s.SetPosition2D(m_ScreenPos.x + offset*charDim.x, m_ScreenPos.y+2, GuiMgr.getPixelSpacing(50), charDim.y);
					}
						
					break;
				}
				pos++;
			}			
		}
	}
	
	/// <summary>
	/// Sets every cell to index 10 and resets cellSpan, so the next positioning uses the even
	/// per-cell layout.
	/// </summary>
	public void ClearSpriteText()
	{
		foreach (Sprite s in m_SpriteList)
		{
			s.SetToDigit(10);
		}
		
		cellSpan = 0;
	}
	
	
	
	/**
	 * Setting label text based on element type
	 */
	public void SetText(string s)
	{
		// Does nothing for elements without a GUIText. Otherwise the rect and any visible
		// highlight are refreshed, because the text's size may have changed.
		if (m_Text != null) {
			m_Text.text = s;
			UpdateRect();
            UpdateHilightRect();
		}
	}
    
    //  Sliders
    //
    //  For sliders, the amount of travel in the X direction needs to be
    //  less than the total vertical size.  The amount of travel is defined as
    //  the total height - the width.
    //  The slider position is the (position x - width)/travel range 
    public float CalcSliderValue()
    {
        // The slider reuses charDim: x is the knob width and y the total length. Example: charDim
        // (20,120) gives a travel of 100, so m_ScreenPos.x 70 yields 0.5. The result is clamped to
        // 0..1.
        float travelRange = charDim.y - charDim.x;
        float t = (m_ScreenPos.x - charDim.x)/travelRange;
        if (t < 0) t = 0;
        if (t > 1) t = 1;
        return t;
    }
    
    public void UpdateSliderPosition(float t)
    {
        // Inverse of CalcSliderValue: with the same charDim, t 0.5 places x at 20 + 50 = 70,
        // keeping y.
        float travelRange = charDim.y - charDim.x;
		SetPosition2D(charDim.x + t*travelRange,m_ScreenPos.y);
    }
    
    public void UpdateHilightRect()
    {
        // Guarded by isHilighted because m_SpriteHilight stays null until the first
        // SetHilighted(true).
        if (isHilighted) {
            m_SpriteHilight.SetPosition2D(m_Rect.left,m_Rect.bottom,m_Rect.width,m_Rect.height);
        }        
    }	
	
	public Vector2 getSize()
	{
		// A sprite's size takes precedence over text. Text is measured through Camera.main.
		// Sprite-text-only elements return zero.
		if(this.m_Sprite != null)
		{
			return new Vector2(m_Sprite.width, m_Sprite.height);
		}
		
		if(m_Text != null)
		{
			Rect r = m_Text.GetScreenRect(Camera.main);
			return new Vector2(r.width, r.height);
		}
		
		return Vector2.zero;
	}
	
	public void Move2D(float x, float y)
	{
        // Moves by a relative offset rather than to an absolute position. It clears the hidden
        // flag but does not unhide sprites.
        m_ScreenPos.x += x;
        m_ScreenPos.y += y;
        hidden = false;
        if (m_Sprite != null) {
            m_Sprite.SetPosition2D(m_ScreenPos.x,m_ScreenPos.y);
            if (m_Text != null) {
                m_TextObj.transform.position = GuiMgr.calcTextPosition(this.m_Type,m_Sprite);
            }
        } else {
            if (m_Text != null) {
                m_TextObj.transform.position = GuiMgr.screenToWorld(m_ScreenPos);
            } else if (m_SpriteList != null) {
                SetSpriteTextScreenPos(m_ScreenPos.x,m_ScreenPos.y);
            }
        }
        UpdateRect();
        
        if (isHilighted) {
            m_SpriteHilight.SetPosition2D(m_Rect.left,m_Rect.bottom,m_Rect.width,m_Rect.height);
        }

        if (m_Text != null) {
            // An inactive text object is reactivated only if the new rect's lower-left corner lies
            // inside the group's rect. This requires group to be set.
            if (!m_TextObj.activeSelf) {
                if (group.m_Rect.Contains(m_Rect.left,m_Rect.bottom)) {
                    m_TextObj.SetActive(true);
                }
            }
        }
	}
	
	public void SetPosition2DAutoAdjust(Vector2 screenPos)
	{
		// Converts the coordinates through getPixelSpacing before positioning.
		SetPosition2D(GuiMgr.getPixelSpacing(screenPos.x), GuiMgr.getPixelSpacing(screenPos.y));
	}
	
	//  If sprite - this is the lower left corner of the sprite
	//  If label - this is the center of the text
	public void SetPosition2D(Vector2 screenPos)
	{
		SetPosition2D(screenPos.x,screenPos.y);
	}
	
	public void SetPosition2DAutoAdjust(float x, float y)
	{
		SetPosition2D(GuiMgr.getPixelSpacing(x), GuiMgr.getPixelSpacing(y));
	}
	
	/// <summary>
	/// The branches are exclusive: a sprite, with its text placed relative to the sprite through
	/// calcTextPosition, or text alone at the world point of m_ScreenPos, or sprite text. Only the
	/// hidden flag is cleared here; the underlying sprites stay as they were.
	/// </summary>
	public void SetPosition2D(float x, float y)
	{
		m_ScreenPos.x = x;
		m_ScreenPos.y = y;
		hidden = false;

        if (m_Sprite != null) {
            
            m_Sprite.SetPosition2D(x,y);
            if (m_Text != null) {
                m_TextObj.transform.position = GuiMgr.calcTextPosition(this.m_Type,m_Sprite);
            }
            
        } else if (m_Text != null) {
            
            m_TextObj.transform.position = GuiMgr.screenToWorld(m_ScreenPos);
        
        } else if (m_SpriteList != null) {
            
            SetSpriteTextScreenPos(x,y);
        }

        UpdateRect();
        
        if (isHilighted) {
            m_SpriteHilight.SetPosition2D(m_Rect.left,m_Rect.bottom,m_Rect.width,m_Rect.height);
        }
	}
	
	public void SetPosition2DAutoAdjust(float x, float y, float width, float height)
	{
		SetPosition2D(GuiMgr.getPixelSpacing(x), GuiMgr.getPixelSpacing(y), GuiMgr.getPixelSpacing(width), GuiMgr.getPixelSpacing(height));
	}
	
		
	/// <summary>
	/// Width and height reach only a sprite; text-only elements ignore them, and sprite-text cells
	/// are not moved by this overload.
	/// </summary>
	public void SetPosition2D(float x, float y, float width, float height)
	{
		m_ScreenPos.x = x;
		m_ScreenPos.y = y;
		hidden = false;
        
        if (m_Sprite != null) {
            
            m_Sprite.SetPosition2D(x,y, width, height);
            if (m_Text != null) {
                m_TextObj.transform.position = GuiMgr.calcTextPosition(this.m_Type,m_Sprite);
            }
            
        } else if (m_Text != null) {
            
            m_TextObj.transform.position = GuiMgr.screenToWorld(m_ScreenPos);
        }
        
        UpdateRect();
		
		if (isHilighted) {
            m_SpriteHilight.SetPosition2D(m_Rect.left,m_Rect.bottom,m_Rect.width,m_Rect.height);
        }
	}

	public void SetSizeAutoAdjust(float width, float height)
	{
		SetSize(GuiMgr.getPixelSpacing(width), GuiMgr.getPixelSpacing(height));
	}
	
	public void SetSize(float width, float height)
	{
		// Keeps the current lower-left position and changes only the size.
		SetPosition2D(m_ScreenPos.x, m_ScreenPos.y, width, height);
	}
	
	//  Valid only for elements with a sprite
	public void SetPosition2DUpperLeftAutoAdjust(float x, float y)
	{
		SetPosition2DUpperLeft(GuiMgr.getPixelSpacing(x), GuiMgr.getPixelSpacing(y));
	}
	
	public void SetPosition2DUpperLeft(float x, float y) 
	{
		// Example: y 400 with a 60-high sprite sets the lower-left corner at 340. Elements without
		// a sprite use the point unchanged.
		if (m_Sprite != null) {
			SetPosition2D(x, y - m_Sprite.height);
		} else {
			SetPosition2D(x, y);
		}
	}
	//  Valid only for elements with a sprite
	public void SetPosition2DUpperLeftAutoAdjust(Vector2 pos) 
	{
		SetPosition2DUpperLeft(GuiMgr.getPixelSpacing(pos.x), GuiMgr.getPixelSpacing(pos.y));
	}	
	
	//  Valid only for elements with a sprite
	public void SetPosition2DUpperLeft(Vector2 pos) 
	{
		SetPosition2DUpperLeft(pos.x, pos.y);
	}
	
	//  valid only for elements with a sprite
	public void SetPosition2DLowerRight(float x, float y) 
	{
		// Subtracts the sprite width so that x becomes the right edge; elements without a sprite
		// use the point unchanged.
		if (m_Sprite != null) {
			SetPosition2D(x - m_Sprite.width, y);
		} else {
			SetPosition2D(x, y);
		}	
	}
	
	//  Valid only for elements with a sprite
	public void SetPosition2DLowerRightAutoAdjust(Vector2 pos) 
	{
		SetPosition2DLowerRight(GuiMgr.getPixelSpacing(pos.x), GuiMgr.getPixelSpacing(pos.y));
	}	
	
	//  Valid only for elements with a sprite
	public void SetPosition2DLowerRight(Vector2 pos) 
	{
		SetPosition2DLowerRight(pos.x, pos.y);
	}	
	
	public void Hide()
	{
		hidden = true;
		
		// A single sprite and a sprite list are treated as alternatives; the list is hidden only
		// when m_Sprite is null.
		if (m_Sprite != null) {
			m_Sprite.hidden = true;
		} else if (m_SpriteList != null) {
            foreach (Sprite s in m_SpriteList) {
                s.hidden = true;
            }
        }
		
		if (isHilighted) {
			m_SpriteHilight.hidden = true;
		}
		
		if (m_TextObj != null) {			
            m_TextObj.SetActive(false);
		}
	}
	
	/// <summary>
	/// Unhides every visual that exists and then recomputes the rect. The highlight reappears only
	/// if the element is still marked highlighted.
	/// </summary>
	public void Show()
	{
		hidden = false;
		
		if (m_Sprite != null) {		
			m_Sprite.hidden = false;
		}
		
		if (isHilighted) {
			m_SpriteHilight.hidden = false;
		}
		
		if (m_SpriteList != null) {
			foreach (Sprite s in m_SpriteList) {
                    s.hidden = false;
            }			
		}
		
		if (m_TextObj != null) {
			m_TextObj.SetActive(true);
		}
        UpdateRect();

    }
	
	public Vector2 GetSpriteTextPosition()
	{
		// Fixed +6, +2 offset from the lower-left corner, not scaled by getPixelSpacing.
		return new Vector2(m_ScreenPos.x + 6, m_ScreenPos.y + 2);
	}

	
	//
	//  Debug
	//
	
	public Bounds InitBounds()
	{
		// Min starts at +999999 and max at -999999, so the first Encapsulate in UpdateRect
		// replaces both.
		Bounds result = new Bounds();
		Vector3 left = new Vector3(999999.0f,999999.0f,999999.0f);
		Vector3 right = new Vector3(-999999.0f,-999999.0f,-999999.0f);
	
		result.SetMinMax(left,right);
		return result;
	}
	
	/// <summary>
	/// Overloads taking a parameter, not overrides of object.ToString, for formatting values as
	/// text.
	/// </summary>
	public string ToString(Vector2 v)
	{
		return "Vec2: " + v.x + ", " + v.y;
	}
	
	public string ToString(Vector3 v)
	{
		return "Vec3: " + v.x + ", " + v.y + ", " + v.z;
	}
	
	public string ToString(RectLL r)
	{
		return "Rect: " + r.left + "," 
					 		+ r.bottom + "," 
					 		+ r.width + "," 
					 		+ r.height;
	}
	
	public string ToString(Bounds b)
	{
		Vector3 min = b.min;
		Vector3 max = b.max;
		return "Bounds Min: " + ToString(min) + ", Max: " + ToString(max);
	}
	
}
