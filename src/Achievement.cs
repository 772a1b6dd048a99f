/// <summary>
/// Holds one achievement record: an id, free-form data, a counter and a type from the
/// ACHIEVEMENT_TYPE constants; the static strings and thresholds name shared counters and the kill
/// counts that award titles.
/// </summary>
public class Achievement {

  public static string ACHIEVEMENT_GOLD_ACQUIRED    = "Gold Acquired";
  public static string ACHIEVEMENT_ENEMIES_DEFEATED = "Enemies Defeated";
  public static int THRESHOLD_SLAYER    = 5;
  public static int THRESHOLD_VANQUISHER = 20;

  public static int ACHIEVEMENT_TYPE_NPC = 1;
  public static int ACHIEVEMENT_TYPE_TOPIC = 2;
  public static int ACHIEVEMENT_TYPE_TITLE = 3;
  public static int ACHIEVEMENT_TYPE_NPC_THRESHOLD = 4;
  public static int ACHIEVEMENT_TYPE_GAME_FLAG = 5;

  public string id;
  public string data;
  public int quantity;
  public int type;

  public Achievement(string id, string data, int quantity, int type) {
    this.id = id;
    this.data = data;
    this.quantity = quantity;
    this.type = type;
  }
}
