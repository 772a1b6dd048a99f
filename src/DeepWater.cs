/*
 * A deep-water trigger volume that switches actors between swimming and normal movement as they
 * cross its collider. On entry the player goes into the swimming state and NPCs lose gravity; both
 * get splash and bubble particle effects. On exit the bubbles are removed and movement is
 * restored. While the player stays inside, it tracks which side of the surface the camera is on
 * and notifies the zone only when that changes. PostLoadGameLate must run first to cache the
 * player, zone and camera references the trigger handlers use.
 */
using UnityEngine;

public class DeepWater : MonoBehaviour
{
    /// <summary>
    /// Particle system names passed to ParticleSystemMgr. PS_WATER_BUBBLES is also the name
    /// searched for on exit to destroy the bubbles.
    /// </summary>
    public static string PS_SPLASH = "Splash1";
    public static string PS_WATER_BUBBLES = "waterbubbles";

    private ActorPlayer player;
    private GameObject objPlayer;
    private ZoneInfo zoneInfo;
    private float waterHeight;
    /// <summary>
    /// Last known side of the surface for the camera, so onPlayerUnderWater and onPlayerAboveWater
    /// fire only when it changes.
    /// </summary>
    private bool cameraBelowWater;

    private Transform cameraTransform;
    private CameraSmooth camSmooth;

    /////////////////////////////////////////

    void PostLoadGameLate()
    {
        player = StateMgr.instance.player;
        objPlayer = player.gameObject;
        zoneInfo = StateMgr.instance.getZoneInfo();

        cameraTransform = Camera.main.transform;
        // The surface is one unit above the top of this trigger's bounds; for example, a bounds
        // max y of 10 gives 11.
        waterHeight = collider.bounds.max.y + 1;

        camSmooth = (CameraSmooth)Camera.main.GetComponent(typeof(CameraSmooth));
    }

    public void OnTriggerEnter(Collider other)
    {
        GameObject obj = other.gameObject;

        if (obj == objPlayer)
        {
            player.setState(ActorBase.STATE_SWIMMING);
            player.enableVerticalMove = true;

            playSoundSplash();

            onActorEnterWater(player);
        }
        else
        {
            ActorNPC c = (ActorNPC)other.GetComponent(typeof(ActorNPC));
            if (c != null)
            {
                // NPCs get no swimming state; disabling gravity and allowing vertical movement
                // lets them float.
                c.useGravity = false;
                c.enableVerticalMove = true;

                onActorEnterWater(c);

                c.setSwimmingAnims();
            }
        }
    }

    public void OnTriggerStay(Collider other)
    {
        if (other.gameObject == objPlayer)
        {
            player.enableVerticalMove = true;

            // Stealth inside the water is switched back to swimming.
            if (player.moveState == ActorBase.STATE_STEALTH)
                player.setState(ActorBase.STATE_SWIMMING);

            if (player.myTransform.position.y <= waterHeight) {
                if (cameraTransform.position.y > waterHeight)
                {
                    // When entering the water deep, we don't want the camera to jump from outside to 
                    // under the water, so ramp it up.
                    camSmooth.height = 0;
                }

            }

            
            // Edge detection: with the surface at 11, a camera dropping from 12 to 10 fires
            // onPlayerUnderWater once, and later frames just keep the flag true.
            if (cameraTransform.position.y <= waterHeight)
            {
                if (!cameraBelowWater)
                {
                    zoneInfo.onPlayerUnderWater();
                }
                cameraBelowWater = true;
            }
            else
            {
                if (cameraBelowWater)
                {
                    zoneInfo.onPlayerAboveWater();
                }
                cameraBelowWater = false;
            }
        }
    }

    public void OnTriggerExit(Collider other)
    {
        GameObject obj = other.gameObject;
        if (obj == objPlayer)
        {
            player.setState(ActorBase.STATE_NORMAL);

            // Vertical movement stays enabled while the player holds a climbable.
            if (player.climbable == null)
                player.enableVerticalMove = false;

            // The flag is reset and the zone notified unconditionally, so the zone returns to
            // above-water whatever the camera's last state was.
            cameraBelowWater = false;
            zoneInfo.onPlayerAboveWater();
            playSoundSplash();

            onActorLeaveWater(player);
        }
        else
        {
            ActorNPC c = (ActorNPC)other.GetComponent(typeof(ActorNPC));
            if (c != null)
            {
                // Only NPCs with MOVE_NORMAL get gravity back; other move styles keep vertical
                // movement.
                if (c.npc.moveStyle == Npc.MOVE_NORMAL)
                {
                    c.useGravity = true;
                    c.enableVerticalMove = false;
                }

                onActorLeaveWater(c);

                c.setDefaultAnims();
            }
        }
    }

    public void playSoundSplash()
    {
        // The splash is played through the player's audio source, also when an NPC enters the
        // water.
        player.audioSrc.PlayOneShot(StateMgr.instance.soundSplash);
    }

    public void onActorEnterWater(ActorBase actor)
    {
        ParticleSystemMgr.createParticleSystem(PS_SPLASH, actor.modelMgr.getMountPoint(ModelMgr.MOUNT_ROOT));
        GameObject obj = ParticleSystemMgr.createParticleSystem(PS_WATER_BUBBLES, actor.modelMgr.getMountPoint(ModelMgr.MOUNT_ROOT));
        // Offsets the bubbles by -50 along the root mount point's local z.
        obj.transform.localPosition = new Vector3(0f, 0f, -50f);

        //// Turn off light reflection for torch.
        if (actor.itemInstanceSecondary != null && actor.itemInstanceSecondary.item.isTorch()) {
            // While in the water, the torch's "fire-plane" child is disabled on the secondary item
            // object.
            GameUtil.disableByName(actor.modelMgr.getObjSecondary(), "fire-plane");
        }
    }

    public void onActorLeaveWater(ActorBase actor)
    {
        // Finds the bubbles by wildcard name under the root mount point; if none are found,
        // nothing is destroyed.
        GameObject obj = GameUtil.FindFromBaseWildcard(actor.modelMgr.getMountPoint(ModelMgr.MOUNT_ROOT), PS_WATER_BUBBLES);
        if (obj != null)
            GameObject.Destroy(obj);
    }

}
