/*
 * A switch that, when activated, tells objSecretDoor to reveal itself, shows an optional message,
 * and animates from its scene pose to objTransformSwitched's pose in 0.05-second Invoke steps. Its
 * switched state is saved as userDataInt1 on its Persister and restored in PostLoadGameLate.
 */
using UnityEngine;

public class SecretDoorSwitch : Activatable 
{	
	public GameObject objTransformSwitched;
	public GameObject objSecretDoor;
	public string msgText;
	private Transform myTransform;
	
	public bool isSwitched;
	private float timeSwing;

	// Used to track movement and position
	private Vector3 posOff;
	private Vector3 posOn;
	private Quaternion rotOff;
	private Quaternion rotOn;
	
	public static float SWITCH_TIME = 0.6f;

	private void PreLoadGame()
	{
		myTransform = transform;
		
		rotOff = myTransform.rotation;
		rotOn = objTransformSwitched.transform.rotation;
		
		posOff = myTransform.position;
		posOn = objTransformSwitched.transform.position;
	}
	
	public override void onActivate ()
	{
		isSwitched = true;
		// DontRequireReceiver means no error is raised if the target has no msgReveal method.
		objSecretDoor.SendMessage( SecretDoor.MSG_REVEAL, null, SendMessageOptions.DontRequireReceiver );
		
		if ( msgText != null && msgText != string.Empty )
		{
			StateMgr.instance.player.onGameMessage( msgText );
		}

		moveSwitch();
	}
	
	private void moveSwitch()
	{
		// At 0.05 per step and SWITCH_TIME 0.6, the swing takes about 12 steps.
		timeSwing += 0.05f;
		
		float percent = timeSwing / SWITCH_TIME;
		
		myTransform.rotation = Quaternion.Slerp( rotOff, rotOn, percent );
		myTransform.position = Vector3.Lerp( posOff, posOn, percent );
		
		if ( percent < 1.0f )
		{
			base.Invoke( "moveSwitch", 0.05f );
		}
		else
		{
			timeSwing = -1;
		}
	}
	
	private void PostLoadGameLate()
	{
		Persister p = getPersister();
		
		if ( p != null )
		{
			if ( p.dataRestored )
			{
				if ( p.userDataInt1 == 1 )
				{
					isSwitched = true;
					
					myTransform.position = posOn;
					myTransform.rotation = rotOn;
				}
				else
				{
					isSwitched = false;
				}
			}
			
			p.setPersistAlways( true );
		}
		else
		{
			print ("Warning: SecretDoorSwitch " + gameObject.name + " has no persister!");
		}
	}
	
	public void PreSaveGame()
	{
		Persister p = getPersister();
		
		if ( p != null )
		{
			if ( isSwitched )
			{
				p.userDataInt1 = 1;
			}
			else
			{
				p.userDataInt1 = 0;
			}
		}
	}
}
