using UnityEngine;

public class iPhoneInit : MonoBehaviour {
	
	// Use this for initialization
	void Awake () {
		// Options must be loaded before the menu applies them.
		PlayerOptions.LoadOptions();
		PlayerOptions.ApplyOptionsMenu();
	}
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
