/*
 * One color from matColors is blended across the day, using the same segment indexing as the other
 * cycle components, and written to every listed material's main color; no MaterialTimeListener is
 * created if either array is empty.
 */
using UnityEngine;

public class MaterialCycle : MonoBehaviour {
    // Materials in sync with matColors
    public Material[] matList;
    // Colors in sync with matList
    public Color[] matColors;


    private MaterialTimeListener listener;

    // Use this for initialization
    private void Start () {
        if (matList.Length < 1)
            return;
        if (matColors.Length < 1)
            return;

        listener = new MaterialTimeListener(this);
    }
	
    public void onGameTime(float percentDay) {
        // 5 steps, 5 colors
        float numHours = 1.0f / matColors.Length;
        int i0 = (int)(percentDay / numHours);
        if (i0 >= matColors.Length)
            i0 = 0;
        int i1 = i0 + 1;
        if (i1 >= matColors.Length)
            i1 = 0;

        float itemPer = percentDay;
        while (itemPer >= numHours) {
            itemPer -= numHours;
        }
        float k = itemPer / numHours;

        Color c = Color.Lerp(matColors[i0], matColors[i1], k);

        foreach (Material m in matList) {
            // Each material keeps its own alpha, so only its RGB follows the cycle.
            Color temp = c;
            temp.a = m.color.a;
            m.color = temp;
        }
    }
}
