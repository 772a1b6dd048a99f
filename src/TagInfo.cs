/// <summary>
/// Static layer numbers and tag names shared across the game. Each layer value is a Unity layer
/// index from 0 to 31 and only matches the intended layer if the project's layer settings place it
/// at that index. The strings are tag names used for tag comparisons.
/// </summary>
public class TagInfo
{
	//Faster
	public static int LAYER_TERRAIN_OBJECT = 8;
	public static int LAYER_TERRAIN_WORLD = 11; //trees, grass
	public static int LAYER_NPC = 12;
	public static int LAYER_GUI_TEXT = 14;
	public static int LAYER_GUI_OVERLAY3 = 15;
	public static int LAYER_GUI_TEXT_TOP = 17;
	public static int LAYER_WATER_PLANE = 10;
	public static int LAYER_ACTOR_MODEL = 18;
	public static int LAYER_SKYBOX = 19;
	public static int LAYER_SPAWN_POINT = 20;
	public static int LAYER_GUI_BACKGROUND = 21;
	public static int LAYER_LIFT = 22;
	public static int LAYER_SPAWN_WAKER = 23;
	public static int LAYER_UILAYER = 24;
	public static int LAYER_UILAYER_TEXT = 25;
  public static int LAYER_TERRAIN_DETAIL = 26;
  public static int LAYER_TERRAIN_DETAIL_MEDIUM = 27;

	public static int LAYER_TRANSPARENT_FX = 1; //Buildings and walls


	public static string TAG_WAYPOINT = "Waypoint";
	public static string TAG_CHEST = "Chest";
	public static string TAG_POOLED = "Pooled";
}
