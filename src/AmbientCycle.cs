/*
 * Sets the scene ambient light by blending keyed colors across the day. It then copies that color
 * into each synced material, keeping the material's own alpha.
 */
using UnityEngine;

public class AmbientCycle : MonoBehaviour {
	public Color[] lightColors;
	public Material[] syncMaterials;
	private int indexTex1;
	private int indexTex2;
	AmbientCycleTimeListener listener;

    void Start()
    {
		if (lightColors.Length < 1) return;
		listener = new AmbientCycleTimeListener(this);
    }
	
	public void onGameTime(float percentDay) {
		float segPer = 1.0F / lightColors.Length;
		int startIndex = (int)(percentDay / segPer);
		if (startIndex >= lightColors.Length) startIndex = 0;
		int stopIndex = startIndex + 1;
		if (stopIndex >= lightColors.Length) stopIndex = 0;
		float leftOver = percentDay;
		while (leftOver >= segPer) leftOver -= segPer;
		float per = leftOver / segPer;
		RenderSettings.ambientLight = Color.Lerp(
			lightColors[startIndex],
			lightColors[stopIndex],
			per);
		
		foreach (Material m in syncMaterials) {
			Color c = RenderSettings.ambientLight;
			c.a = m.color.a;
			m.color = c;
		}
	}
}
