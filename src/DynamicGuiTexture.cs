using UnityEngine;

/// <summary>
/// Scales a sprite to screen size from it's rest size.
/// </summary>
/// <remarks>
/// This component should only be applied to the background image.
/// This component scales it's from it's original sprite size (in Unity's sprite editor) to the current screen size.
/// </remarks>
public class DynamicGuiTexture : MonoBehaviour {


	public float screenFactor = 1.0f;
	
	// Use this for initialization
	void Start () {
		Rect lTemp  = guiTexture.pixelInset;
		
		// The texture is scaled by whole-number steps, so a 400 pixel texture on an 1100 pixel
		// screen at factor 1 becomes 1200 pixels wide.
		int multiplier = getTexSizeMultiplier();
		lTemp.width = multiplier*guiTexture.texture.width;
		lTemp.height = multiplier*guiTexture.texture.height;
		
		// Negative half offsets centre the image on its anchor.
		lTemp.x = -lTemp.width*0.5f;
		lTemp.y = -lTemp.height*0.5f;
		
		guiTexture.pixelInset = lTemp;
	}
	
	
	/// <summary>
	/// Determines the multiplier used to scale the image to screen size.
	/// </summary>
	protected int getTexSizeMultiplier() {
		bool lFound = false;
		int lMult = 1;
		while (lFound == false) {
			// Only width is compared; height follows by the same multiplier. A zero texture width
			// never meets the test, so the loop never ends.
			if (lMult*guiTexture.texture.width >= Screen.width*screenFactor) {
				lFound = true;
			} else {
				++lMult;
			}	
		}
		
		return lMult;
	}
}
