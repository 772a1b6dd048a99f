/*
 * On Awake, picks METHOD_3 and sets the world and map rectangles.
 */
using UnityEngine;

public class MapInfoCallaheim : MapInfo {
 	
	private RectLL world;
 	private RectLL map;
	
	void Awake() {
		myMethod = MapInfo.MapInfoMethod.METHOD_3;
		world = new RectLL(-106, -90, 181, 180);
		map = new RectLL(0,0,512,512);
	}
}
