/*
 * Holds three pairs of rectangles, one world area and one map area each for the mountain, snow and
 * lava regions. All are filled in on Awake, and myMethod is not assigned here.
 */
using UnityEngine;

public class MapInfoOutlands : MapInfo {
 
 	private RectLL mountainArea;
 	private RectLL mountainAreaMap;
	
	private RectLL snowArea;
 	private RectLL snowAreaMap;
	
 	private RectLL lavaArea;
 	private RectLL lavaAreaMap;
	
	// Use this for initialization
	void Awake() {
		mountainArea = new RectLL(-192, -192, 384, 384);
		mountainAreaMap = new RectLL(192, 86, 64, 64);
		
		snowArea = new RectLL(192, -192, 384, 384);
		snowAreaMap = new RectLL(83, 65, 64, 64);
		
		lavaArea = new RectLL(192, 192, 384, 384);
		lavaAreaMap = new RectLL(84, 121, 64, 64);
	}
}
