/*
 * Spawns a particle spout prefab at this object's position, aimed at a random point around an
 * offset target and launched at a random speed under gravity. Each spout schedules the next after
 * a random interval; scheduling stops while the object is invisible and restarts when it becomes
 * visible.
 */
using UnityEngine;
using System;

public class LavaSpout: MonoBehaviour
{
	private Transform myTransform;
	public GameObject objSpoutPrefab;
	public float spoutIntervalMin = 1;
	public float spoutIntervalMax = 5;

	public float spoutSpeedMin = 8;
	public float spoutSpeedMax = 12;

	public Vector3 spoutDirectionOffset;
	public float spoutDirectionRadius = 1;

	void Start()
	{
		myTransform = transform;
		Invoke("onSpout", calcNextSpoutInterval());
	}

	private float calcNextSpoutInterval()
	{
		return UnityEngine.Random.Range(spoutIntervalMin, spoutIntervalMax);
	}

	public void onSpout()
	{
		Vector2 rnd = UnityEngine.Random.insideUnitCircle;
		// Random point in a horizontal disc of radius spoutDirectionRadius; e.g. offset (0,5,0)
		// and radius 1 tilts the upward direction by up to about 11 degrees.
		Vector3 randDir = new Vector3(rnd.x , 0f, rnd.y);
		randDir *= spoutDirectionRadius;

		Vector3 spoutTarget = myTransform.position;
		spoutTarget += spoutDirectionOffset;
		spoutTarget += randDir;

		Vector3 direction = spoutTarget - myTransform.position; //New vector
		direction = direction.normalized;

		GameObject objSpout = (GameObject)Instantiate(objSpoutPrefab);
		objSpout.transform.position = myTransform.position;

		ParticleEmitter emitter = (ParticleEmitter)objSpout.GetComponent(typeof(ParticleEmitter));
		float spoutSpeed = UnityEngine.Random.Range(spoutSpeedMin, spoutSpeedMax);
		emitter.worldVelocity = direction * spoutSpeed;

		ParticleAnimator anim = (ParticleAnimator)objSpout.GetComponent(typeof(ParticleAnimator));
		anim.force = new Vector3(0, -9.8f, 0);

		float nextSpoutInterval = calcNextSpoutInterval();
		Invoke("onSpout", nextSpoutInterval);
	}
	
	public void OnBecameVisible()
	{
		// Avoids stacking a second pending onSpout when one is already scheduled.
		if(!IsInvoking())
		{
			Invoke("onSpout", calcNextSpoutInterval());
		}
	}
	
	public void OnBecameInvisible()
	{
		CancelInvoke();
	}
}
