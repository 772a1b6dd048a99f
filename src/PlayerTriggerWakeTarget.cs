/*
 * A trigger volume that wakes objects entering it and puts them to sleep on exit: spawn points,
 * NPCs, spawn wakers, Activatables and SpawnGeneric objects. Entering NPCs, Activatables and the
 * player are added to the player's target list, and NPCs and Activatables are removed on exit. The
 * branches are tested in order and only the first match acts, so layer checks take precedence over
 * component checks. Exit has no spawn-waker or player branch.
 */
using UnityEngine;

public class PlayerTriggerWakeTarget : MonoBehaviour 
{
	private GameObject objPlayer;

	private void PostLoadGame()
	{
		objPlayer = StateMgr.instance.player.gameObject;
		if(StateMgr.instance.getZoneInfo().isOutdoor == false) 
		{
			SphereCollider sc = (SphereCollider)this.GetComponent(typeof(SphereCollider));
			// Indoor zones use a 36-unit trigger radius; outdoor zones keep the collider's own
			// radius.
			sc.radius = 36.0f;
		}
	}



	public void OnTriggerEnter(Collider other) 
	{
		GameObject obj = other.gameObject;
		
		if(obj.layer == TagInfo.LAYER_SPAWN_POINT) 
		{
			SpawnPoint sp = (SpawnPoint)obj.GetComponent(typeof(SpawnPoint));
			sp.onWake(true);
		}
		else if(obj.layer == TagInfo.LAYER_NPC) 
		{
			ActorNPC npc = (ActorNPC)obj.GetComponent(typeof(ActorNPC));
			npc.OnTargetWake();
			StateMgr.instance.player.addTarget(npc.getExternalTargetInfo());
		}
		else if(obj.layer == TagInfo.LAYER_SPAWN_WAKER) 
		{
			SpawnWaker waker = (SpawnWaker)obj.GetComponent(typeof(SpawnWaker));
			waker.onWake();
		}
		else if(obj.GetComponent(typeof(Activatable)) != null) 
		{
			Activatable activatable = (Activatable)obj.GetComponent(typeof(Activatable));
			if(activatable.externalTargetInfo == null) 
			{
				// The TargetInfo is created once and reused, so the later removeTarget receives
				// the same instance that was added.
				activatable.externalTargetInfo = new TargetInfo(TargetInfo.TARGET_TYPE_ACTIVATABLE, obj);
			}
			StateMgr.instance.player.addTarget(activatable.externalTargetInfo);
		}
		else if(obj.GetComponent(typeof(SpawnGeneric)) != null) 
		{
			SpawnGeneric activatable = (SpawnGeneric)obj.GetComponent(typeof(SpawnGeneric));
			activatable.onWake();		
		}
		else if(obj == objPlayer) 
		{
			StateMgr.instance.player.addTarget(new TargetInfo(TargetInfo.TARGET_TYPE_PLAYER, obj));
		}
	}


	public void OnTriggerExit(Collider other) 
	{
		GameObject obj = other.gameObject;
		
		if(obj.layer == TagInfo.LAYER_SPAWN_POINT) 
		{
			SpawnPoint sp = (SpawnPoint)obj.GetComponent(typeof(SpawnPoint));
			sp.onSleep();
		}
		else if(obj.layer == TagInfo.LAYER_NPC) 
		{
			ActorNPC npc = (ActorNPC)obj.GetComponent(typeof(ActorNPC));
			if(npc.isPet) 
			{
				npc.OnTargetSleep(true);
			}
			else 
			{
				// A non-pet NPC's sleep flag is the inverse of preSpawn, while pets always pass
				// true.
				npc.OnTargetSleep(!StateMgr.instance.getZoneInfo().preSpawn());
			}
			StateMgr.instance.player.removeTarget(npc.getExternalTargetInfo());
		}
		else if(obj.GetComponent(typeof(Activatable)) != null) 
		{
			Activatable activatable = (Activatable)obj.GetComponent(typeof(Activatable));
			StateMgr.instance.player.removeTarget(activatable.externalTargetInfo);
		}
		else if(obj.GetComponent(typeof(SpawnGeneric)) != null) 
		{
			SpawnGeneric activatable = (SpawnGeneric)obj.GetComponent(typeof(SpawnGeneric));
			activatable.onSleep();		
		}
	}

}
