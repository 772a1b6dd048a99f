/// <summary>
/// Describes one effect: an integer type code, a minPower..maxPower range, and two data fields
/// whose meaning depends on the type. For attribute effects, effectDataInt is an attribute index.
/// For chain effects, effectData is the ability id that Ability resolves. The two static
/// description arrays are filled once by initEffectDescriptions and read by getDesc. getDesc builds
/// short text such as an attribute name with a signed average power, and adds a percent sign for
/// attributes in ActorBase's percent range.
/// </summary>
public class Effect
{
	public static int EFFECT_INCREASE_ATTRIBUTE = 1;
	public static int EFFECT_DECREASE_ATTRIBUTE = 2;
	public static int EFFECT_RESTORE_HEALTH = 3;
	public static int EFFECT_DAMAGE_HEALTH = 4;
	public static int EFFECT_RESTORE_MANA = 5;
	public static int EFFECT_DAMAGE_MANA = 6;
    public static int EFFECT_STUN = 7;
    public static int EFFECT_MELEE_DAMAGE_BUFFER = 8;
    public static int EFFECT_DAMAGE_BONUS = 9;
    public static int EFFECT_DAMAGE_MULTIPLY = 10; 
    public static int EFFECT_ABILITY_CHAIN = 11; 
    public static int EFFECT_APPLY_FORCE = 12;
    public static int EFFECT_DRAIN_LIFE = 13;
    public static int EFFECT_MOVE_STATE_CHANGE = 18;
    public static int EFFECT_PICK_LOCK = 19;
    public static int EFFECT_SUMMON_ALLY = 20;
    public static int EFFECT_LEVITATE = 21;	
    public static int EFFECT_TELEPORT = 22;
    public static int EFFECT_CHARM_ENEMY = 23;
    public static int EFFECT_FEAR = 24;
    public static int EFFECT_COLLIDER = 25;
    public static int EFFECT_BLINK = 26;
    public static int EFFECT_CREATE_MOUNT = 27;
    public static int EFFECT_CHANGE_ALIGNMENT = 28;
    public static int EFFECT_SEND_MESSAGE = 29;
    public static int EFFECT_LEVEL_UP = 30;
    public static int EFFECT_ADD_GOLD = 31;
    public static int EFFECT_QUICKSTART = 32;
    public static int EFFECT_HENCHMAN = 33;
    public static int EFFECT_MINIGAME = 34;
    public static int EFFECT_BET_ON_DEATH = 35;
    public static int EFFECT_PLAY_CUT_SCENE = 36;
    public static int EFFECT_PICK_POCKET = 37;
    public static int EFFECT_TICK_TIME = 38; 
    public static int EFFECT_PROMO = 39; 
    public static int EFFECT_RESET_SKILLS = 40; 
    public static int EFFECT_RESET_ATTS = 41; 
    public static int EFFECT_GRANT_KARMA = 42; 

    /// <summary>
    /// Has no initializer, so it holds 0 unless assigned elsewhere.
    /// </summary>
    public static int EFFECT_ALLOW_ITEM_TYPE; 
     
	public string id;
	public string name;
	public int type;
	/// <summary>
	/// Ability multiplies both bounds by skill level for descriptions and rolls between them
	/// inclusively for actual power.
	/// </summary>
	public int minPower;
	public int maxPower;
	public bool reapply;
	public bool revertOnRemove;
	public string effectData;
	public int effectDataInt;

    public static string[] effectDesc;
    public static string[] effectAttDesc;

    /// <summary>
    /// Must run before getDesc, because both arrays are null until then. Only types 1 to 6 get
    /// text, and other type codes up to EFFECT_GRANT_KARMA give null.
    /// </summary>
    public static void initEffectDescriptions()
    {
        effectDesc = new string[EFFECT_GRANT_KARMA + 1];
        effectDesc[EFFECT_INCREASE_ATTRIBUTE] = "Increase Att";
        effectDesc[EFFECT_DECREASE_ATTRIBUTE] = "Decrease Att";
        effectDesc[EFFECT_RESTORE_HEALTH] = "Restore Health";
        effectDesc[EFFECT_RESTORE_MANA] = "Restore Energy";
        effectDesc[EFFECT_DAMAGE_HEALTH] = "Damage Health";
        effectDesc[EFFECT_DAMAGE_MANA] = "Damage Energy";

        effectAttDesc = new string[ActorBase.NUM_ATT];
        effectAttDesc[ActorBase.ATT_STRENGTH] = "Str";
        effectAttDesc[ActorBase.ATT_AGILITY] = "Agi";
        effectAttDesc[ActorBase.ATT_ENDURANCE] = "End";
        effectAttDesc[ActorBase.ATT_INTELLECT] = "Int";
        effectAttDesc[ActorBase.ATT_SPIRIT] = "Spi";
        effectAttDesc[ActorBase.ATT_DEFENSE] = "Defense";
        effectAttDesc[ActorBase.ATT_MAX_HEALTH_BONUS] = "Health";
        effectAttDesc[ActorBase.ATT_MAX_MANA_BONUS] = "Energy";
        effectAttDesc[ActorBase.ATT_HIDE] = "Stealth";
        effectAttDesc[ActorBase.ATT_BLOCK] = "Block";
        effectAttDesc[ActorBase.ATT_PARRY] = "Parry";
        effectAttDesc[ActorBase.ATT_FISHING] = "Fishing";
    }

    /// <summary>
    /// Both ends of ActorBase's percent range count as percent attributes.
    /// </summary>
    private bool isAttPercentModify(int att)
    {
        if (att >= ActorBase.START_PERCENT_CALC && att <= ActorBase.END_PERCENT_CALC)
            return true;

        return false;
    }

    /// <summary>
    /// The average uses integer division, so powers 3 and 6 give 4. Attribute types need
    /// effectDataInt below ActorBase.NUM_ATT. Other types need a type between 0 and
    /// EFFECT_GRANT_KARMA, or the array read throws.
    /// </summary>
    public string getDesc()
    {
        int powerAvg = (minPower + maxPower) / 2;
        
        if (type == EFFECT_INCREASE_ATTRIBUTE)
        {
            if (isAttPercentModify(effectDataInt))
                return effectAttDesc[effectDataInt] + "+" + powerAvg + "%";

            return effectAttDesc[effectDataInt] + "+" + powerAvg;
        }
        else if (type == EFFECT_DECREASE_ATTRIBUTE)
        {
            if (isAttPercentModify(effectDataInt))
                return effectAttDesc[effectDataInt] + "-" + powerAvg + "%";

            return effectAttDesc[effectDataInt] + "-" + powerAvg;
        }

        return effectDesc[type];
    }
}
