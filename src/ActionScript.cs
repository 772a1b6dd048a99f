/// <summary>
/// Holds a triggered rule as plain fields: an event part (eventType, eventReqState, eventData,
/// eventData2) and an action part (actionType, actionCount, actionDelay, actionData,
/// actionDataInt). The EVENT_ and ACTION_ integer codes are declared beside it. No behaviour is
/// defined here.
/// </summary>
public class ActionScript
{
	public static int EVENT_ALWAYS = 0;
	public static int EVENT_HEALTH_PERCENT_BELOW = 1;
	public static int EVENT_DEATH = 2;
	public static int EVENT_DISTANCE_GREATER_THAN = 3;
	public static int EVENT_DISTANCE_LESS_THAN = 4;
    public static int EVENT_FRIEND_HEALTH_PERCENT_BELOW = 5;
    public static int EVENT_QUEST_ACTIVE = 6; 
    public static int EVENT_QUEST_INACTIVE = 7;  
    public static int EVENT_QUEST_COMPLETE = 8;

	public static int ACTION_USE_ABILITY = 0;
	public static int ACTION_FLEE = 1;
	public static int ACTION_CUSTOM_SCRIPT = 2; 
    public static int ACTION_FOLLOW_PLAYER = 3;
    public static int ACTION_DESPAWN = 4;
    public static int ACTION_UNSET_PET = 5;

	public string id;
	public string name;
	public int actionType;
	public int actionCount; // ALWAYS, Bound 0 - etc.
	public int actionDelay; // seconds
	public string actionData;
	public int actionDataInt;
	public int eventType;
	public int eventReqState;
	public int eventData;
	public string eventData2;
}
