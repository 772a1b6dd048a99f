/*
 * Holds the player's settings as static cyclers, each pairing display labels with values by
 * position, plus a few plain fields derived from them. initOptions builds the cyclers with
 * defaults, and the detail choices depend on device generation and screen. LoadOptions builds them
 * first if needed, then restores saved indices from PlayerPrefs over those defaults and derives
 * camStyle and autoSwing. SaveOptions writes the indices back. ApplyOptionsMenu and SaveOptions
 * assume the cyclers already exist, so one of the set-up methods must run before them.
 */
using UnityEngine;

public class PlayerOptions {
	/// <summary>
	/// Overwritten in initOptions by calcDeviceGen; a value below 3 selects the shorter detail
	/// lists.
	/// </summary>
	public static int DEVICE_GEN = 3;

	/// <summary>
	/// PlayerPrefs keys; renaming one makes previously saved values unreachable, so loading falls
	/// back to the current defaults.
	/// </summary>
	public static string OPTION_ORIENT_SCREEN = "OrientScreen";
	public static string OPTION_ORIENT_CONTROLS = "OrientControls";
	public static string OPTION_CAMERA_STYLE = "CameraStyle";
	public static string OPTION_INVERT_Y =  "InvertY";
	public static string OPTION_AUTO_SWING = "AutoSwing";
	public static string OPTION_TEXTURE_DETAIL = "TextureDetail";
	public static string OPTION_TERRAIN_DETAIL = "TerrainDetail";
	public static string OPTION_SKY_DETAIL = "SkyDetail";
	public static string OPTION_MUSIC = "Music";
	public static string OPTION_MUSIC_VOLUME = "MusicVolume";
	public static string OPTION_SOUNDS = "Sounds";


	public static IntValueCycler optionOrientScreen;
	public static IntValueCycler optionOrientControls;
	public static IntValueCycler optionCameraStyle;
	public static IntValueCycler optionInvertY;
	public static IntValueCycler optionAutoSwing;
	public static IntValueCycler optionTextureDetail;
	public static FloatValueCycler optionTerrainDetail;

	public static IntValueCycler optionSkyDetail;
	public static IntValueCycler optionMusic;
	public static IntValueCycler optionSound;

	/// <summary>
	/// Stored as a raw float rather than a cycler, saved with SetFloat; 0.25 is also the load
	/// fallback.
	/// </summary>
	public static float optionMusicVolume = 0.25f;

	/// <summary>
	/// Copies taken only at the end of LoadOptions; later changes to the cyclers are not reflected
	/// here until LoadOptions runs again.
	/// </summary>
	public static int camStyle;
	public static bool autoSwing;

	public static bool initialized = false;

	public static int OPTION_OFF = 0;
	public static int OPTION_ON = 1;

	public static int OPTION_LOW = 1;
	public static int OPTION_MEDIUM = 2;
	public static int OPTION_HIGH = 3;
	public static int OPTION_VERY_HIGH = 4;

	public static int ORIENT_LEFT = 0;
	public static int ORIENT_RIGHT = 1;

	public static int CAM_STYLE_3RD_RELATIVE = 0;
	public static int CAM_STYLE_3RD_FIXED = 1;
	public static int CAM_STYLE_FIRST = 2;

	public static void ApplyOptionsMenu() {
		iPhoneSettings.screenCanDarken = false;
		// Uses whichever AudioSource the search returns first; the scene must contain one, or the
		// null reference below throws.
		AudioSource music = (AudioSource)Object.FindObjectOfType(typeof(AudioSource));
		if (optionMusic.getValue() == OPTION_ON) {
			if (!music.isPlaying) {
				music.Play();
			}
		} else {
			if (music.isPlaying) {
				music.Stop();
			}
		}
		ApplyQualityLevel();	
	}

	public static void ApplyOptionsGame() {

	}

	static int  calcDeviceGen() {
		return 3;
	}

	public static void initOptions() {
		DEVICE_GEN = calcDeviceGen();
		MonoBehaviour.print("initOptions DeviceGen: " + DEVICE_GEN);

		// Labels and values are parallel arrays: entry i of one pairs with entry i of the other,
		// and the index is what gets saved.
		optionOrientScreen = new IntValueCycler(new string[] { "Landscape Left", "Landscape Right" }, new int[] {ORIENT_LEFT, ORIENT_RIGHT});
		optionOrientControls = new IntValueCycler(new string[] { "Left", "Right" }, new int[] {ORIENT_LEFT, ORIENT_RIGHT});

		optionCameraStyle = new IntValueCycler(new string[] { "3rd Person Relative", "3rd Person Fixed", "First Person" }, new int[] {CAM_STYLE_3RD_RELATIVE, CAM_STYLE_3RD_FIXED, CAM_STYLE_FIRST});
		optionInvertY = new IntValueCycler(new string[] { "Off", "On" }, new int[] {OPTION_OFF, OPTION_ON});
		optionAutoSwing = new IntValueCycler(new string[] { "Off", "On" }, new int[] { OPTION_OFF, OPTION_ON });

		if (DEVICE_GEN < 3) {
			optionTextureDetail = new IntValueCycler(new string[] { "Low", "Medium"}, new int[] {OPTION_LOW, OPTION_MEDIUM});
			optionTextureDetail.setIndex(0);
			optionTerrainDetail = new FloatValueCycler(new string[] { "Off", "Low"}, new float[] {0f, 0.25f});
			optionSkyDetail = new IntValueCycler(new string[] { "Low", "Medium" }, new int[] {OPTION_LOW, OPTION_MEDIUM});
		} else {
			// Values 1 to 4 map to Fastest, Fast, Simple and Good in ApplyQualityLevel.
			optionTextureDetail = new IntValueCycler(new string[] { "Low", "Medium", "High", "Very High"}, new int[] {OPTION_LOW, OPTION_MEDIUM, OPTION_HIGH, OPTION_VERY_HIGH});
			// Very High (index 3) for iPhone 4, first-generation iPad or a screen at least 1024
			// wide; otherwise High (index 2).
			if (iPhoneSettings.generation == iPhoneGeneration.iPhone4 || iPhoneSettings.generation == iPhoneGeneration.iPad1Gen || Screen.width >= 1024) {
				optionTextureDetail.setIndex(3);
			} else {
				optionTextureDetail.setIndex(2);
			}

			// Terrain values are fractions; the default index 2 gives 0.5.
			optionTerrainDetail = new FloatValueCycler(new string[] { "Off", "Low", "Medium", "High"}, new float[] {0, 0.25f, 0.50f, 1.0f});
			optionTerrainDetail.setIndex(2);

			optionSkyDetail = new IntValueCycler(new string[] { "Low", "Medium", "High" }, new int[] {OPTION_LOW, OPTION_MEDIUM, OPTION_HIGH});
			optionSkyDetail.setIndex(1);
		}

		// Unlike the invert and swing options, "On" comes first here, so a saved index 0 means on.
		optionMusic = new IntValueCycler(new string[] { "On", "Off" }, new int[] {OPTION_ON, OPTION_OFF});
		optionSound = new IntValueCycler(new string[] { "On", "Off" }, new int[] {OPTION_ON, OPTION_OFF});
		optionMusicVolume = 0.25f;

		initialized = true;

	}

	/// <summary>
	/// Saves positions, not values, so reordering or changing the lengths of the label arrays
	/// changes what a saved setting means.
	/// </summary>
	public static void SaveOptions() {
		PlayerPrefs.SetInt(OPTION_ORIENT_SCREEN, optionOrientScreen.getIndex());
		PlayerPrefs.SetInt(OPTION_ORIENT_CONTROLS, optionOrientControls.getIndex());
		PlayerPrefs.SetInt(OPTION_CAMERA_STYLE, optionCameraStyle.getIndex());
		PlayerPrefs.SetInt(OPTION_INVERT_Y, optionInvertY.getIndex());
		PlayerPrefs.SetInt(OPTION_AUTO_SWING, optionAutoSwing.getIndex());
		PlayerPrefs.SetInt(OPTION_TEXTURE_DETAIL, optionTextureDetail.getIndex());
		PlayerPrefs.SetInt(OPTION_TERRAIN_DETAIL, optionTerrainDetail.getIndex());
		PlayerPrefs.SetInt(OPTION_SKY_DETAIL, optionSkyDetail.getIndex());
		PlayerPrefs.SetInt(OPTION_MUSIC, optionMusic.getIndex());
		PlayerPrefs.SetFloat(OPTION_MUSIC_VOLUME, optionMusicVolume);
		PlayerPrefs.SetInt(OPTION_SOUNDS, optionSound.getIndex());
	}

	public static void LoadOptions() {
		// Lazy set-up lets LoadOptions be called first; the GetInt fallbacks below read each
		// cycler's current index.
		if (!initialized) {
			initOptions();
		}

		// Passing the current index as the fallback keeps the initOptions default when a key has
		// never been saved.
		optionOrientScreen.setIndex(PlayerPrefs.GetInt(OPTION_ORIENT_SCREEN, optionOrientScreen.getIndex()));
		optionOrientControls.setIndex(PlayerPrefs.GetInt(OPTION_ORIENT_CONTROLS, optionOrientControls.getIndex()));

		optionCameraStyle.setIndex(PlayerPrefs.GetInt(OPTION_CAMERA_STYLE, optionCameraStyle.getIndex()));
		optionInvertY.setIndex(PlayerPrefs.GetInt(OPTION_INVERT_Y, optionInvertY.getIndex()));
		optionAutoSwing.setIndex(PlayerPrefs.GetInt(OPTION_AUTO_SWING, optionAutoSwing.getIndex()));
		optionTextureDetail.setIndex(PlayerPrefs.GetInt(OPTION_TEXTURE_DETAIL, optionTextureDetail.getIndex()));
		// Saved as an int index even though the cycler's values are floats.
		optionTerrainDetail.setIndex(PlayerPrefs.GetInt(OPTION_TERRAIN_DETAIL, optionTerrainDetail.getIndex()));
		optionSkyDetail.setIndex(PlayerPrefs.GetInt(OPTION_SKY_DETAIL, optionSkyDetail.getIndex()));
		optionMusic.setIndex(PlayerPrefs.GetInt(OPTION_MUSIC, optionMusic.getIndex()));
		optionMusicVolume = PlayerPrefs.GetFloat(OPTION_MUSIC_VOLUME, 0.25f);
		optionSound.setIndex(PlayerPrefs.GetInt(OPTION_SOUNDS, optionSound.getIndex()));

		// The camera style value is 0, 1 or 2, matching the CAM_STYLE constants.
		camStyle = optionCameraStyle.getValue();
		if (optionAutoSwing.getValue() == OPTION_ON) {
			autoSwing = true;
		} else {
			autoSwing = false;
		}
	}

	public static void ApplyQualityLevel() {
		// A texture detail value outside 1 to 4 leaves the current quality level untouched.
		if (optionTextureDetail.getValue() == OPTION_LOW) {
			QualitySettings.currentLevel = QualityLevel.Fastest;
		} else if (optionTextureDetail.getValue() == OPTION_MEDIUM) {
			QualitySettings.currentLevel = QualityLevel.Fast;
		} else if (optionTextureDetail.getValue() == OPTION_HIGH) {
			QualitySettings.currentLevel = QualityLevel.Simple;
		} else if (optionTextureDetail.getValue() == OPTION_VERY_HIGH) {
			QualitySettings.currentLevel = QualityLevel.Good;
		}	
	}
}
