/*
 * Queues a short ambush cut scene at startup: the camera switches to a named camera object, spawns
 * 0 and 1 approach together in one event group, and three lines of dialogue follow.
 */
using UnityEngine;

[AddComponentMenu("CutScenes/EncounterBandits")]
public class EncounterBandits : CutSceneEncounter {

	// Use this for initialization
	void Start () {
		addEvent( CutSceneEvent.createCamTarget( "BanditCam1"));
		CutSceneEvent evtGrp = CutSceneEvent.createEventGroup();
		addEvent( evtGrp);
		CutSceneEvent evt = createMoveTowardsPlayer( 0, 7.0f, 0.5f);
		addEventToEventGroup(evt, evtGrp );	
		
		evt = createMoveTowardsPlayer( 1, 7.0f, 0.5f);
		addEventToEventGroup(evt, evtGrp );	

	    addEvent( CutSceneEvent.createTextMsg("\"Well, look at what we have here.\"", true));
		
	    addEvent( CutSceneEvent.createTextMsg("\"A lonesome traveler out for a stroll.\"", true));
		
	    addEvent( CutSceneEvent.createTextMsg("\"You should have stayed home today.\"", true));
		
	}
}
