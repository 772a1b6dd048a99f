/*
 * Blends material alpha between keyed values across the day. A listener built in Start forwards
 * each percent-of-day update to onGameTime.
 */
using UnityEngine;

public class AlphaCycle : MonoBehaviour {
	public Material[] matList;
	public float[] matAlpha;
    AlphaTimeListener listener;

    void Start()
    {
		if (matList.Length < 1) return;
		if (matAlpha.Length < 1) return;
		
		listener = new AlphaTimeListener(this);
    }

	public void onGameTime(float percentDay) {
		// With 4 keys and percentDay 0.6, this picks segment 2 and blends 0.4 toward key 3. The
		// last segment blends back to key 0.
		float segPer = 1.0F / matAlpha.Length;
		int startIndex = (int)(percentDay / segPer);
		if (startIndex >= matAlpha.Length) startIndex = 0;
		int stopIndex = startIndex + 1;
		if (stopIndex >= matAlpha.Length) stopIndex = 0;
		float leftOver = percentDay;
		while (leftOver >= segPer) leftOver -= segPer;
		float per = leftOver / segPer;
		float finalAlpha =
			((1.0F - per) * matAlpha[startIndex]) +
			(matAlpha[stopIndex] * per);
		
		foreach (Material m in matList) {
			Color c = m.color;
			c.a = finalAlpha;
			m.color = c;
		}
	}
}
