/*
 * Scripts a raid cut scene in two stages. PreStartCutScene queues the opening camera, the warning
 * line and a send-message event that targets the object named BanditRaid with addOtherEvents. The
 * remaining events, including three approaching spawns, are therefore appended only when playback
 * reaches that message.
 */
using UnityEngine;

[AddComponentMenu("CutScenes/EncounterBanditRaid")]
public class EncounterBanditRaid : CutSceneEncounter {

	// Use this for initialization
	void Awake () {
	
	}
	
	public override void PreStartCutScene()
	{
		freeCamera = true;
		Vector3 v3 = GameObject.Find("BanditRaid").transform.position;
		addEvent( CutSceneEvent.createActorLookAt(GameObject.Find("Jarvis"), v3));
		addEvent( CutSceneEvent.createCamTarget(GameObject.Find("CamBanditRaid2")));
	    addEvent( CutSceneEvent.createTextMsg("\"I see movement in the shadows.  Stand ready!\"", true));
		addEvent( CutSceneEvent.createDelay(1));
		addEvent( CutSceneEvent.createSendMessage("BanditRaid", "addOtherEvents", this));
		addEvent( CutSceneEvent.createDelay(1));
	}
	public void addOtherEvents( UnityEngine.Object param)
	{
		addEvent( CutSceneEvent.createCamTarget(GameObject.Find("CamBanditRaid")));
		
		CutSceneEvent evtGrp = CutSceneEvent.createEventGroup();
		addEvent( evtGrp);
		
		GameObject jarvis = GameObject.Find("Jarvis");
		// Spawn 0 heads for the named ally if it exists, otherwise for the player; spawns 1 and 2
		// get 12 + i*1.5 as their second argument, which is 13.5 and 15.
		for(int i=0;i< 3;i++){
			
			if(i == 0){
				if(jarvis != null){
					CutSceneEvent evt = createSpawnMoveTowardsObject( i, jarvis, 16.0f, 0.5f);
					addEventToEventGroup(evt, evtGrp );	
				}else {
					CutSceneEvent evt = createMoveTowardsPlayer( i, 14.0f, 0.5f);
					addEventToEventGroup(evt, evtGrp );	
				}
			}else {
				CutSceneEvent evt = createMoveTowardsPlayer( i, 12.0f + (i * 1.5f), 0.5f);
				addEventToEventGroup(evt, evtGrp );	
			}
		}
		addEvent( CutSceneEvent.createTextMsg("\"We are followers of Kyle Stronghand.  Lay down your weapons and your death will be quick and merciful.\"", true));
		// The reply exchange is queued only when the named ally exists in the scene.
		if(jarvis != null){
			
			addEvent( CutSceneEvent.createCamTarget(GameObject.Find("CamBanditRaid2")));
		    addEvent( CutSceneEvent.createTextMsg("\"Come then,  and die on my blade.\"", true));
			addEvent( CutSceneEvent.createCamTarget(GameObject.Find("CamBanditRaid")));
		    addEvent( CutSceneEvent.createTextMsg("\"Kill these insolent fools!\""));
		}else {
		}
	}
	public override bool forceSpawn()
	{
		return true;
	}
	
	/// <summary>
	/// Runs initEncounter as a side effect of the validity check and always accepts.
	/// </summary>
	public override bool isValid()
	{
		initEncounter();
		return true;
	}
}
