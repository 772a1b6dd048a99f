using UnityEngine;

/// <summary>
/// Component of the area-message prefab (GuiText/<dir>/OverlayAreaMsg): a GUIText with the name of
/// the area just entered, or a quest message. It stays up for showTime seconds, then fades out over
/// fadeTime and destroys itself, since nobody keeps the spawned object.
/// </summary>
public class OverlayAreaTitle : MonoBehaviour
{
	public float showTime = 3;
	public float fadeTime = 1;
	
	private float timeStart;
	
	// Instantiated at the origin (GuiOverlayGame.createOverlayMessage): the message shows in the screen's middle.
	void Awake()
	{
		transform.position = new Vector3(0.5f, 0.5f, transform.position.z);
	}

	void Start()
	{
		timeStart = Time.time;
	}
	
	public void setText(string msg)
	{
		guiText.text = msg;
	}
	
	// x, y from 0 to 1 across the screen, as GUIText positions are.
	public void setPosition(float x, float y)
	{
		transform.position = new Vector3(x, y, transform.position.z);
	}
	
	void Update()
	{
		float t = Time.time - timeStart - showTime;
		if (t > 0) {
			Color c = guiText.material.color;
			c.a = 1 - t / fadeTime;
			guiText.material.color = c;
			if (c.a <= 0) {
				Destroy(gameObject);
			}
		}
	}
}
