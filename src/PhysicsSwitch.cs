/*
 * Sets gameObj's rigidbody to kinematicSetting when an allowed collider enters the trigger,
 * optionally after switchDelay seconds, and wakes the body so the change takes effect.
 */
using UnityEngine;

public class PhysicsSwitch: MonoBehaviour 
{
	public bool kinematicSetting = false;
	public GameObject gameObj;
	public bool playerTriggerOnly = true;
	public float switchDelay;
	public bool showMessage = true;

  public GameObject objTriggerOnly;

  Rigidbody rb;

	// Use this for initialization
	void Start () 
  {
	  rb = gameObj.rigidbody;
	}
	
  void OnTriggerEnter(Collider other)
  {
    print(gameObject.name + " , Tripwire enter: " + other.gameObject.name);
    // Filters apply in turn: the player-only check first, then objTriggerOnly when assigned.
    if (playerTriggerOnly && other.gameObject != StateMgr.instance.player.gameObject)
    {
      return;
    }

    if(objTriggerOnly != null && other.gameObject != objTriggerOnly)
    {
      return;
    }

    if (rb != null)
    {

      if (switchDelay > 0)
      {
        Invoke("onSwitch", switchDelay);
      }
      else
      {
        onSwitch();
      }
    }
  }

	private void onSwitch()
	{
    print("onSwitch setting: " + rb.isKinematic + " -> " + kinematicSetting);
    // Acts only on a real change, so the click message appears once per actual switch.
    if (rb.isKinematic != kinematicSetting)
    {
      if (showMessage)
      {
        StateMgr.instance.player.onGameMessage("You hear a soft click.");
      }

      rb.isKinematic = kinematicSetting;
      rb.WakeUp();      
    }	
	}

}
