using UnityEngine;

/// <summary>
/// Named places (town vendors and the like) that the map overlay marks: labels[i] sits at
/// labelPosition[i], in map pixels of the 480x320 layout.
/// </summary>
public class MapLabels : MonoBehaviour
{
	public string[] labels;
	public Vector2[] labelPosition;
}
