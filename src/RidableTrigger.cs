/*
 * Passes trigger entries on a child collider to the horse registered through setRidable.
 */
using UnityEngine;

public class RidableTrigger : MonoBehaviour 
{
	private RidableHorse rh;
	
	// Use this for initialization
	void Start () 
	{
	}
	
	public void setRidable( RidableHorse rh )
	{
		this.rh = rh;
	}
	
	void OnTriggerEnter( Collider other ) 
	{
		if ( rh == null )
		{
			return;
		}
		
		rh.OnRidableTrigger( other );
	}
}
