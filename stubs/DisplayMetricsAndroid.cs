// Stand-in for the community DisplayMetricsAndroid snippet (reads Android's DisplayMetrics through JNI):
// the screen size comes from the engine's Screen, and the density is a plain 160 dpi (Android's baseline).
using UnityEngine;

public class DisplayMetricsAndroid
{
	public static int WidthPixels { get { return Screen.width; } }
	public static int HeightPixels { get { return Screen.height; } }
	public static float XDPI { get { return 160f; } }
}
