using UnityEngine;

public class MaterialFade : MonoBehaviour {

    // true to go from transparent to full, 
    // false to go the opposite
    public bool fadeIn;
    // Time to fade in secs
    public float fadeTime = 1;
    // One fade only is misnamed
    public bool destroyWhenDone = true;

    private float step;
    private Material mat;
    private Color c;

	// Use this for initialization
	private void Start () {
        MeshRenderer m = (MeshRenderer)GetComponentInChildren(typeof(MeshRenderer));
        // .material gives this renderer its own copy, so only this object fades.
        mat = m.material;
        // step is alpha per second: a fadeTime of 2 changes alpha by 0.5 each second.
        step = 1 / fadeTime;
        c = mat.color;

        if (fadeIn)
            c.a = 0;
        else
            c.a = 1;
        mat.color = c;
	}

	private void Update () {
        // The colour is reread each frame, so only alpha is driven here.
        c = mat.color;

        if (fadeIn) {
            c.a += step * Time.deltaTime;
            if (c.a >= 1) {
                if (destroyWhenDone) {
                    Destroy(gameObject);
                }
            }
        }
        else {
            c.a -= step * Time.deltaTime;
            if (c.a <= 0) {
                if (destroyWhenDone) {
                    Destroy(gameObject);
                }
            }
        }
        mat.color = c;
	}
}
