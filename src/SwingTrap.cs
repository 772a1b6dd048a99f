/*
 * Swings this object back and forth between its starting rotation and rotationDown, each half
 * taking swingTime seconds, and saves direction and elapsed time through a Persister. PreLoadGame
 * caches the transform and both end rotations that Update relies on.
 */
using Holoville.HOTween;
using UnityEngine;

public class SwingTrap : MonoBehaviour
{

	public Vector3 rotationDown;
	public float swingTime;//in seconds
	
	private bool isUpSwing;
	private Quaternion qUpRot;
	private Quaternion qDownRot;

	private Transform myTransform;

	Persister persister;
	float currentTime;

	public void PreLoadGame()
	{
		myTransform = transform;
		qUpRot = myTransform.rotation;
		// rotationDown is an absolute rotation, not an offset from the start.
		qDownRot = Quaternion.Euler(rotationDown);
	}

	public void PostLoadGameLate()
	{
		persister = (Persister)GetComponent(typeof(Persister));
		if (persister != null)
		{
			if (persister.dataRestored)
			{
				if (persister.userDataInt1 == 1)
				{
					isUpSwing = true;
				}
				else
				{
					isUpSwing = false;
				}

				this.currentTime = persister.userDataFloat1;
			}
			persister.setPersistAlways(false);		
		}
		else
		{
			print("Warning:Swing Trap " + gameObject.name + " has no persister!");
		}
	}

	public void PreSaveGame()
	{
		if (persister == null)
		{
			return;
		}
		if (isUpSwing)
		{
			persister.userDataInt1 = 1;
		}
		else
		{
			persister.userDataInt1 = 0;
		}

		persister.userDataFloat1 = currentTime;
	}

	// Update is called once per frame
	void Update()
	{
		currentTime += Time.deltaTime;
		// e.g. swingTime 2 and currentTime 1.5 give factor 0.75; at 1 the direction flips and time
		// restarts from 0.
		float factor = currentTime / swingTime;
		if (factor > 1)
		{
			factor = 1;
		}

		if (isUpSwing)
		{
			myTransform.rotation = Quaternion.Slerp(qDownRot, qUpRot, factor);
			if (factor >= 1)
			{
				isUpSwing = false;
				currentTime = 0;
			}
		}
		else
		{
			myTransform.rotation = Quaternion.Slerp(qUpRot, qDownRot, factor);
			if (factor >= 1)
			{
				currentTime = 0;
				isUpSwing = true;
			}
		}

	}

}
