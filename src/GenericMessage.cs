/*
 * When an ActorPlayer enters the trigger, shows msgText to the player for 3 seconds, repeating
 * every repeatDelay seconds until any collider leaves.
 */
using UnityEngine;

public class GenericMessage: MonoBehaviour 
{
	public string msgText;
	public float repeatDelay;

	void Start()
	{

	}

	void OnTriggerEnter(Collider other)
	{
		ActorPlayer player = (ActorPlayer)other.gameObject.GetComponent(typeof(ActorPlayer));
		if (player != null)
		{
			// A zero or negative delay shows it once.
			if (repeatDelay > 0)
			{
				InvokeRepeating("onMessage", 0f, repeatDelay);
			}else{
				onMessage();	
			}			
		}
	}

	void OnTriggerExit(Collider other)
	{
		CancelInvoke();
	}

  private void onMessage()
  {
    StateMgr.instance.player.onGameMessage(msgText, 3f);
  }

}
