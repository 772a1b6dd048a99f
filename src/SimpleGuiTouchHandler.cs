using UnityEngine;



/// <summary>
/// Helper component for processing touch input.
/// </summary>
/// <remarks>
/// Used by GuiMgr.
/// </remarks>
public class SimpleGuiTouchHandler
{
	
	/// <summary>
	/// Finger ids index the flag array, so an id of 24 or more is out of range.
	/// </summary>
	public static int MAX_TOUCHES = 24;
	private bool[] uiTouchFlag;
	
	/// <summary>
	/// Initializes a new instance of the <see cref="SimpleGuiTouchHandler"/> class.
	/// </summary>
	/// <remarks>
	/// Sets up the list of flags, one for each possible touch.
	/// </remarks>
	public SimpleGuiTouchHandler() {
		uiTouchFlag = new bool[MAX_TOUCHES];
		for (int lI = 0; lI < MAX_TOUCHES; ++lI) {
			uiTouchFlag[lI] = false;
		}
	}
	
	
	/// <summary>
	/// Processes an incoming touch.
	/// </summary>
	/// <remarks>
	/// Uses a set of flags to distinguish touches that started over a UI element from those that start over a 3D scene object.  UI touches are then processed for the life of the touch event regardless of their position on the screen.
	/// </remarks>
	/// <param name='pos'>This is the current position of the touch.</param>
	/// <param name='phase'>This is the phase of the touch.</param>
	/// <param name='fingerId'>The id of the touch.</param>
	/// <param name='tapCount'>The tap count.</param>
	/// <param name='posDelta'>The change in position of the touch since the previous frame.</param>
	public void ProcessTouch( Vector2 pos, TouchPhase phase, int fingerId, int tapCount, Vector2 posDelta ) {
		// Only a touch that began over the interface is flagged; the flag then routes its end to
		// the interface wherever the finger lifts.
		if (phase == TouchPhase.Began) {
			// check ui touches first
			if (GuiMgr.instance.ProcessUITouchStarted(pos) == true) {
				// ui touch
				uiTouchFlag[fingerId] = true;
			}
		}
		else if ((phase == TouchPhase.Moved) || (phase == TouchPhase.Stationary)) {
			// continue the ui processing for the life of the touch
			if (uiTouchFlag[fingerId] == true) {
				GuiMgr.instance.ProcessUITouchContinued(pos, posDelta);
			}
		}
		else if ((phase == TouchPhase.Ended) || (phase == TouchPhase.Canceled)) {
			// continue the ui processing for the life of the touch
			if (uiTouchFlag[fingerId] == true) {
				// Clearing the flag keeps a later touch reusing this finger id from being treated
				// as an interface touch.
				GuiMgr.instance.ProcessUITouchFinished(pos, tapCount);
				uiTouchFlag[fingerId] = false;
			}
		}
	}
}
