/*
 * On Awake, sets world and map rectangles without assigning myMethod.
 */
using UnityEngine;

public class MapInfoContNorth : MapInfo {
	
 	private RectLL world;
 	private RectLL map;
	
	void Awake() {
		world = new RectLL(-192, -576, 384, 700);
		map = new RectLL(0,68,512,369);
	}
}
