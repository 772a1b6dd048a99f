/*
 * Shows its text to the player when activated, and renames its GameObject to that text on Start.
 */
using UnityEngine;

public class Signpost : Activatable 
{
	public string signText;

	// Use this for initialization
	void Start () 
	{
		gameObject.name = signText;
	}
	
	public override void onActivate()
	{
		StateMgr.instance.player.onGameMessage( "The sign reads: " + signText );
	}
}
