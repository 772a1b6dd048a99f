/*
 * Blends the global RenderSettings.haloStrength between entries of haloStrengths across the day,
 * using the same per-segment indexing as the color cycles; no listener is created when the array
 * is empty.
 */
using UnityEngine;

public class HaloStrengthCycle : MonoBehaviour {
    public float[] haloStrengths;

    private HaloStrengthTimeListener listener;

    // Use this for initialization
    private void Start () {
        if (haloStrengths.Length < 1)
            return;

        listener = new HaloStrengthTimeListener(this);
    }

    public void onGameTime(float percentDay) {
        // 5 steps, 5 colors
        float numHours = 1.0f / haloStrengths.Length;
        int i0 = (int)(percentDay / numHours);
        if (i0 >= haloStrengths.Length)
            i0 = 0;
        int i1 = i0 + 1;
        if (i1 >= haloStrengths.Length)
            i1 = 0;

        float itemPer = percentDay;
        while (itemPer >= numHours) {
            itemPer -= numHours;
        }
        float k = itemPer / numHours;

        // This is a hand-written linear blend, so k of 0 gives haloStrengths[i0] and k of 1 gives
        // haloStrengths[i1].
        float s = (1 - k) * haloStrengths[i0] + k * haloStrengths[i1];
        RenderSettings.haloStrength = s;
    }
}
