/*
 * Builds a roadside cut scene at startup when spawns are active. A temporary camera anchor is
 * placed ahead of and above the player, then the dialogue alternates the camera between a named
 * scene character and the player while spawn 0 walks up.
 */
using UnityEngine;

[AddComponentMenu("CutScenes/EncounterBanditBridge")]
public class EncounterBanditBridge : CutSceneEncounter {

	// Use this for initialization
	void Start () {
		if(!verifySpawnsActive()){
			return;
		}
		GameObject obj = new GameObject("BanditCamBridge");
		obj.transform.position = StateMgr.instance.player.myTransform.position;
		// The offset is two units along the player's facing and two units up; facing +z gives an
		// anchor at the player position plus (0, 2, 2).
		Vector3 v3 = StateMgr.instance.player.myTransform.forward * 2;
		v3.y +=2;
		obj.transform.position += v3;
		
		addEvent( CutSceneEvent.createCamTarget(obj));
		
		GameObject objLight = GameObject.Find("Rorn Lightfoot");
		addEvent( CutSceneEvent.createCameraLookAt(objLight, new Vector3(0, 1.5f, 0)));

	    addEvent( CutSceneEvent.createTextMsg("\"Hail Traveler!  I need some assistance.\"", true));
		
		CutSceneEvent evtGrp = CutSceneEvent.createEventGroup();
		addEvent( evtGrp);
		
		CutSceneEvent evt = createMoveTowardsPlayer( 0, 8.0f, 1.0f);
		addEventToEventGroup(evt, evtGrp);	
		
		addEvent( CutSceneEvent.createCameraLookAt(StateMgr.instance.player.gameObject, new Vector3(0, 1.5f, 0)));
		
		
	    addEvent( CutSceneEvent.createTextMsg("\"What can I do for you?\"", true));
		
		addEvent( CutSceneEvent.createCameraLookAt(objLight, new Vector3(0, 1.5f, 0)));
		
	    addEvent( CutSceneEvent.createTextMsg("\"I need that purse at your belt!\"", true));
		
		
	}

}
