/*
 * Runs an ability on each actor other than the source actor that enters this trigger, up to
 * maxTotalTriggers times. It removes itself when triggers run out or, with hasDuration, when
 * timeRemaining reaches zero; the source player can also remove it by activating it. Removal
 * disables the collider, drops it as the player's target and destroys the object.
 */
using Holoville.HOTween;
using UnityEngine;

public class TriggeredEffectMgr : Activatable
{
	public ActorBase srcActor;
	public Ability ability;
	public int skillLevel;
	public bool hasDuration;
	public float timeRemaining;
	public bool canDisarm;
	public int maxTotalTriggers = 1;



	void Awake()
	{
		// Starts at -1, so with hasDuration set and no time assigned before the first Update, the
		// effect is removed at once.
		this.timeRemaining = -1f;

    externalTargetInfo = new TargetInfo(TargetInfo.TARGET_TYPE_ACTIVATABLE, gameObject);

	}

	// Use this for initialization
	void Start()
	{
		if (maxTotalTriggers < 1)
		{
			maxTotalTriggers = 1;
		}
	}

	// Update is called once per frame
	void Update()
	{
		if (hasDuration)
		{
			if (timeRemaining > 0)
			{
				this.timeRemaining -= Time.deltaTime;
			}
			else if (timeRemaining <= 0)
			{
				remove();
			}
		}

		if (maxTotalTriggers < 1)
		{
			remove();
		}
	}

	public override void onActivate()
	{
		if (StateMgr.instance.player == srcActor)
		{
			remove();
			StateMgr.instance.player.onGameMessage("Effect removed");
		}
	}

  void OnTriggerEnter(Collider other)
  {

    if (other.gameObject == srcActor.gameObject)
    {
      //Ignore collisions from the shooter
      return;
    }
    ActorBase actor = (ActorBase)other.gameObject.GetComponent(typeof(ActorBase));
    if (actor == null)
    {
      return;
    }

    externalTargetInfo.actor = srcActor;

    bool isTarget = true;
    StateMgr.instance.gameEventMgr.onActivateAbility(externalTargetInfo, actor.getExternalTargetInfo(), ability, skillLevel, 0, 0, false, isTarget);
    maxTotalTriggers--;
  }

  private void remove()
  {
    if(gameObject.collider != null)
    {
      gameObject.collider.active = false;
    }

    StateMgr.instance.player.removeTarget(externalTargetInfo);
    Destroy(gameObject);
  }
}
