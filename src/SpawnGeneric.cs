using UnityEngine;

/// <summary>
/// Spawn a desired prefab.
/// </summary>
public class SpawnGeneric : MonoBehaviour 
{
	public int minSpawn = 1;
	public int maxSpawn = 2;
	
	public GameObject prefabToSpawn;
	
	public float minSpawnInterval;
	private float timeLastSpawn;
	
	void Start () 
	{
		timeLastSpawn = 0;
	}
	
	public void onWake()
	{
		InvokeRepeating( "onUpdate", 0.1f, 2f );

		// Only the first wake spawns, because timeLastSpawn stays 0 until doSpawn runs.
		if ( timeLastSpawn == 0 )
		{
			doSpawn();
		}
	}
	
	public void onUpdate()
	{
	}
	
	public void doSpawn()
	{
		timeLastSpawn = Time.time;
		
		// Integer Random.Range excludes the max, so the +1 lets maxSpawn occur. The defaults give
		// 1 or 2.
		int count = Random.Range( minSpawn, maxSpawn + 1 );
		for ( int i = 0; i < count; i++ )
		{
			GameObject obj = Instantiate( prefabToSpawn ) as GameObject;
			obj.transform.position = transform.position;			
		}
	}
	
	// Used to toggle spawn, handle when the player walks into the room
	public void onSleep()
	{
		// Stops the repeating onUpdate started in onWake.
		CancelInvoke();
	}
}
