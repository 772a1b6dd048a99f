using UnityEngine;

// If the player swipes through place, it displays an overlay message
public class LocationMsg : MonoBehaviour {
    public string locName;
    
    /// <summary>
    /// The player gets the overlay. Any other collider with an ActorNPC is reported to the quest
    /// manager instead.
    /// </summary>
    private void OnTriggerEnter(Collider other) {
        if(other.gameObject == StateMgr.instance.player.gameObject) {
            GuiOverlayGame.createOverlayMessage(locName, 0.65f);
        }
        else {
            ActorNPC npc = (ActorNPC)other.gameObject.GetComponent(typeof(ActorNPC));
            if (npc != null) {
                StateMgr.instance.player.questMgr.onLocationMsgNpc(locName, npc);
            }
        }
    }
}
