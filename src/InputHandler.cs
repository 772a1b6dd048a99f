/*
 * Turns touch or mouse input into calls on a single touch-handler delegate and manages an
 * on-screen keyboard. On devices, each touch is forwarded. In the editor, the left mouse button is
 * mapped to touch phases. showKeyboard only marks the keyboard as needed, the next onGuiUpdate
 * opens it, and both update methods poll it while it is open.
 */
using UnityEngine;

public class InputHandler {

	static public bool	useTouches = true;	
	
	/// <summary>
	/// Must run before onUpdate so that editor sessions take the mouse path.
	/// </summary>
	static public void init()
	{
        if( Application.isEditor )
		{
			useTouches = false;
		}
		MonoBehaviour.print ("Use touches: " + useTouches );
	}
	
	bool	mouseDown=false;
	Vector2 	lastPosMouse;
	
	public ProcessTouchHandler	myTouchHandler;
	public string			keyInput;
	
	bool	needShow=false;
	string	keyTextShow;
	
	iPhoneKeyboard	keyboard;
	
	public GuiHandler		keyboardNotify;
		
	public void showKeyboard(GuiHandler keyboardNotify, string s)
	{
		MonoBehaviour.print ("setup show keyboard call");
		needShow = true;
		keyTextShow = s;
		this.keyboardNotify = keyboardNotify;
	}
	
	public void onGuiUpdate()
	{	
		if( needShow ){
			MonoBehaviour.print ("showing keyboard");
			iPhoneKeyboard.autorotateToPortrait = false;
			iPhoneKeyboard.autorotateToLandscapeLeft = true;
			iPhoneKeyboard.autorotateToLandscapeRight = true;
			keyboard = iPhoneKeyboard.Open(keyTextShow, iPhoneKeyboardType.Default, false, false, false, false, "Player");
			needShow = false;
		}
	
		if( keyboard != null ){
			keyInput = keyboard.text;
			// Clearing keyboard once it reports done makes onKeyInput fire only once, whichever
			// update method sees it first.
			if( keyboard.done ){
				keyboardNotify.onKeyInput(keyInput);
				keyboard = null;
			}
		}
	}
	
	public void onUpdate()
	{
		if( useTouches ){
			int tot = Input.touchCount;
			if( tot > 0 ){
				for( int ii=0; ii<tot; ii++ ){
					Touch touch = Input.GetTouch(ii);
					// myTouchHandler must be assigned before onUpdate runs.
					myTouchHandler(touch.position, touch.phase, touch.fingerId, touch.tapCount, touch.deltaPosition );
				}
			}

			
			if( keyboard != null ){
                keyInput = keyboard.text;
                if( keyboard.done ){
					keyboardNotify.onKeyInput(keyInput);
					keyboard = null;
				}
			}
	
		}
		else {
			// On the frame the button is pressed, mouseDown is still false, so the first Moved
			// event arrives on a later frame. On release, one last Moved is sent before Ended.
			if( mouseDown == true){
				Vector2 posMouse = Input.mousePosition;
				Vector2 delta;
				delta = posMouse - lastPosMouse;
				lastPosMouse = Input.mousePosition;
				myTouchHandler(Input.mousePosition, TouchPhase.Moved, 1, 0, delta);
			}
			if( Input.GetMouseButtonDown(0) ){
				lastPosMouse = Input.mousePosition;
				mouseDown = true;
				myTouchHandler(Input.mousePosition, TouchPhase.Began, 1, 0, Vector2.zero);
			}
			else if( Input.GetMouseButtonUp(0) ){
				mouseDown = false;
				myTouchHandler(Input.mousePosition, TouchPhase.Ended, 1, 0, Vector2.zero);
			}
			else if( Input.GetMouseButtonDown(1) ){
				// A right click is reported as an Ended phase with tapCount 2.
				myTouchHandler(Input.mousePosition, TouchPhase.Ended, 1, 2, Vector2.zero);
			}
		}
	}
}
