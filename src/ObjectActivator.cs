/*
 * When any ActorBase enters the trigger, sets gameObj's active flag to activeSetting, after
 * switchDelay seconds if positive, otherwise immediately; each entry schedules its own switch.
 */
using UnityEngine;

public class ObjectActivator: MonoBehaviour 
{
	public GameObject gameObj;
  public bool activeSetting = true;
  public float switchDelay;

  void OnTriggerEnter(Collider other)
  {
    ActorBase actor = (ActorBase)other.gameObject.GetComponent(typeof(ActorBase)); //Player or enemy
    if (actor != null)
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
    gameObj.active = activeSetting;
  }
}
