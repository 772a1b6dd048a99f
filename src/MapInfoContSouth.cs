/*
 * On Awake, selects METHOD_1 and stores two rectangles, rect and map.
 */
using UnityEngine;

public class MapInfoContSouth : MapInfo {
	
 	private RectLL rect;
 	private RectLL map;
	
	// Use this for initialization
	void Awake() {
		myMethod = MapInfo.MapInfoMethod.METHOD_1;
		rect = new RectLL(-190, -190, 384, 768);
		map = new RectLL(0,134,512,256);
	}
}
