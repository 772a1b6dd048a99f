/*
 * On Awake, selects METHOD_3 and fills in this area's own world and map rectangles.
 */
using UnityEngine;

public class MapInfoCallaheimEast : MapInfo {
	
	private RectLL world;
 	private RectLL map;
	
	void Awake() {
		myMethod = MapInfo.MapInfoMethod.METHOD_3;
		world = new RectLL(-50, -55, 190, 170);
		map = new RectLL(0,0,512,512);
	}
}
