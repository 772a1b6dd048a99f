/*
 * Draws an animation viewer for objTarget: OnGUI shows one button per animation state and toggles
 * for both weapon objects and looping, while Update turns the target about its vertical axis as
 * the left mouse button drags. The loop toggle is read only when a button is pressed.
 */
using UnityEngine;

public class AnimationTool : MonoBehaviour {
	public GameObject objTarget;
	public GameObject objPrimary;
	public GameObject objSecondary;

	bool showPrimary = true;
	bool showSecondary = true;

	bool pan;
	Vector2 lastTouchPosMouse;

	bool loopAnim;

	// Use this for initialization
	void Start () {
	
	}

	void OnGUI() {
		if (objTarget.animation) {
			int xPos = 35;
			int yPos = 5;

			// Iterate over all animations in the animation component
			int idx = 0;
			foreach (AnimationState state in objTarget.animation) {
				// Display a button for each animation
				
				if (state != null) {
					// yPos is passed as the Rect's x and xPos as its y, so yPos picks the column
					// and xPos the row.
					if (GUI.Button(new Rect(yPos, xPos, 150, 30), state.name)) {
						objTarget.animation.Stop();
						if (loopAnim) {
							state.wrapMode = WrapMode.Loop;	
						} else {
							state.wrapMode = WrapMode.ClampForever;	
						}
						objTarget.animation.CrossFade(state.name, 0.0f);
					}
				}
				
				idx++;
				// idx counts null states too; at 20, 40 and 60 a new column starts, the last two
				// measured from the right screen edge.
				if (idx == 20) {
					yPos += 155;
					xPos = 35;
				} else if (idx == 40) {
					yPos = Screen.width - 320;
					xPos = 35;
				} else if (idx == 60) {
					yPos = Screen.width - 155;
					xPos = 35;
				} else {
					xPos += 30;
				}				
			}
		}

		showPrimary = GUI.Toggle(new Rect(160, 5, 160, 30), showPrimary, "Primary Weapon");
		showSecondary = GUI.Toggle(new Rect(320, 5, 160, 30), showSecondary, "Secondary Weapon");
		loopAnim = GUI.Toggle(new Rect(480, 5, 100, 30), loopAnim, "Loop");
		if (objPrimary != null) objPrimary.SetActive(showPrimary);
		if (objSecondary != null) objSecondary.SetActive(showSecondary);
	}
	
	// Update is called once per frame
	void Update () {
		if (pan) {
			Vector2 thisTouchPosMouse = Input.mousePosition;
			Vector2 delta = thisTouchPosMouse - lastTouchPosMouse;
			lastTouchPosMouse = Input.mousePosition;
			
			// A 10-pixel drag at deltaTime 0.02 turns the target by -6 degrees.
			objTarget.transform.Rotate(Vector3.up, delta.x * Time.deltaTime * -30.0f);
		}
		
		if (Input.GetMouseButtonDown(0)) {
			pan = true;
			lastTouchPosMouse = Input.mousePosition;
		}
		
		if (Input.GetMouseButtonUp(0)) {
			pan = false;
		}
	}
}
