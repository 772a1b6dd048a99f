/*
 * On Awake, sets world and map rectangles without assigning myMethod.
 */
using UnityEngine;

public class MapInfoContDesert : MapInfo {
	
	private RectLL world;
 	private RectLL map;
	
	void Awake() {
		world = new RectLL(-960, -192, 768, 384);
		map = new RectLL(116, 0, 256, 512);
	}
}
