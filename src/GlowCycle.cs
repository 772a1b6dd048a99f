/*
 * Fades the "_GlowColor" shader property of every listed material through glowColors over the day;
 * Start creates a GlowTimeListener only when both arrays are non-empty.
 */
using UnityEngine;


public class GlowCycle : MonoBehaviour {
    // The start and end colors
    public Material[] matList;
    public Color[] glowColors;



    private GlowTimeListener listener;

    private void Start() {
        if (matList.Length < 1)
            return;
        if (glowColors.Length < 1)
            return;

        listener = new GlowTimeListener(this);
    }

    public void onGameTime(float percentDay) {
        // 5 steps, 5 colors
        float numHours = 1.0f / glowColors.Length;
        // Each color owns 1/Length of the day, so with 4 colors and percentDay 0.6, i0 is 2, i1 is
        // 3 and k is 0.4; in the last segment i1 wraps to 0, which blends back toward the first
        // color.
        int i0 = (int)(percentDay / numHours);
        if (i0 >= glowColors.Length)
            i0 = 0;
        int i1 = i0 + 1;
        if (i1 >= glowColors.Length)
            i1 = 0;

        float itemPer = percentDay;
        while (itemPer >= numHours) {
            itemPer -= numHours;
        }
        float k = itemPer / numHours;

        Color c = Color.Lerp(glowColors[i0], glowColors[i1], k);


        foreach (Material m in matList) {
            m.SetColor("_GlowColor", c);
        }
    }
}
