/*
 * Drives one spawned particle effect every frame, in a mode picked by effectType. As a bolt it
 * flies at a target and applies an ability or basic attack on arrival. As a ray it aims its
 * emitters at the target until duration runs out; any other type stays in place, counts down and
 * can fade its color. The set methods configure the mode, target and ability after spawning. The
 * object destroys itself when it loses its target, hits terrain, runs out of time, or lingers
 * destroyDelay seconds after a hit.
 */
using UnityEngine;

/*

  Used anywhere to manage a particle system.
  Onus is on the emitting object to destroy it.
                    
*/

public class ParticleSystemUpdater : MonoBehaviour {

    public int          effectType          = 0;
    public float        duration;
    public bool         effectDelivered     = false;
    /// <summary>
    /// Seconds the object lingers after emission stops before it is destroyed; the static mode also
    /// uses it as the trail's fade time.
    /// </summary>
    public float        destroyDelay        = 1;            

	public Transform	effectTarget		= null;
	public ActorBase    srcActor            = null;
	public string       boltAbilityId        = null;
	public int          boltSkill           = 0;
	/// <summary>
	/// Bolt travel speed in units per second; ray mode uses the same value as the emitters'
	/// particle world speed.
	/// </summary>
	public float        boltSpeed           = 10;

	public bool         animateColor        = false;
	public Color        startColor;
	public Color        endColor;

	public bool		forceLocalPosition	= false;
	/// <summary>
	/// Offset added once to the world position in Start, only when forceLocalPosition is set.
	/// </summary>
	public Vector3		myLocalPos;
	
    public bool         isBasicAttack       = false;


    private Transform   myTransform;

    public GameEventMgr gameEventMgr;
    private float       timeRemaining;
    private ParticleEmitter[] emitters = null;
    private TrailRenderer trail;

    private AudioSource     audioSrc;
    public AudioClip        boltHitAudioClip;

    void Awake() {
        myTransform = transform;
        
        audioSrc = (AudioSource)GetComponent(typeof(AudioSource));

        // Collects every ParticleEmitter on this object and its children; emitters stays null when
        // there are none, and stopEmitting and UpdateRay check for that.
        Component [] children = gameObject.GetComponentsInChildren(typeof(ParticleEmitter));
        if (children.Length > 0) {
            emitters = new ParticleEmitter[children.Length];
            for (int i = 0; i < children.Length; i++) {
                emitters[i] = (ParticleEmitter)children[i];
            }
        }

        trail = (TrailRenderer)gameObject.GetComponent(typeof(TrailRenderer));
    }

	void Start () {
	    if (forceLocalPosition) {
		    Vector3 v = transform.position;
		    transform.position = v + myLocalPos;
	    }		

        // Only the ray and static modes count this down; bolt mode ignores duration.
        timeRemaining = duration;
	}

    public void setEffectType(int effectType) {
        this.effectType = effectType;
    }

    public void setEffectTarget(Transform t) {
        effectTarget = t;
    }


    /// <summary>
    /// Switches to bolt mode carrying an ability; objTarget must be non-null because its transform
    /// is read here.
    /// </summary>
    public void setBoltInfo(GameEventMgr evtMgr, ActorBase srcActor, 
                  GameObject objTarget, string abilityId, int abilitySkill) {
        gameEventMgr = evtMgr;
        this.srcActor = srcActor;
        effectTarget = objTarget.transform;
        boltAbilityId = abilityId;
        boltSkill = abilitySkill;
        effectType = Ability.PS_BOLT;
        isBasicAttack = false;
    }    

    /// <summary>
    /// Bolt mode with no ability id; on hit, the attack is applied only if the source actor has
    /// arrows.
    /// </summary>
    public void setBoltInfoBasicAttack(GameEventMgr evtMgr, ActorBase srcActor, 
                  GameObject objTarget) {
        gameEventMgr = evtMgr;
        this.srcActor = srcActor;
        effectTarget = objTarget.transform;
        boltAbilityId = null;
        boltSkill = 0;
        effectType = Ability.PS_BOLT;
        isBasicAttack = true;
    }    

    /// <summary>
    /// Changes the ability without touching the mode or the basic-attack flag.
    /// </summary>
    public void setAbilityInfo(string abilityId, int abilitySkill) {
        boltAbilityId = abilityId;
        boltSkill = abilitySkill;
    }    


    void OnTriggerEnter(Collider other) {
        print("PSysUpdater collided: " + other.gameObject.name);

        // Only the two terrain layers end a bolt here, and the source actor is told it missed;
        // other colliders are ignored.
        if (other.gameObject.layer == TagInfo.LAYER_TERRAIN_WORLD ||                     
            other.gameObject.layer == TagInfo.LAYER_TERRAIN_OBJECT) {

            if (srcActor != null) {
                srcActor.onGameMessage("Your bolt missed its target.");
            }
            print("Destroying bolt");

            Destroy(gameObject);
            return;

        }
    }


    void Update() {
        // Any effectType other than bolt or ray falls through to the static mount behavior.
        if (effectType == Ability.PS_BOLT) {            
            UpdateBolt();
        }
        else if (effectType == Ability.PS_RAY) {
            UpdateRay();
        }
        else {
            UpdateStaticMount();
        }
    }


    void UpdateStaticMount() {
        // stop emitting, update and change colors
        timeRemaining -= Time.deltaTime;
        if (timeRemaining < 0) {
            stopEmitting();
            if (trail != null) {
                // Once time is up, the trail is shrunk to near-zero width and given destroyDelay
                // seconds to fade, matching the delayed Destroy.
                trail.startWidth = .00001f;
                trail.endWidth = .00001f;
                trail.time = destroyDelay;
            }
            Destroy(gameObject, destroyDelay);
        }
        else {
            if (animateColor) {
                // Fraction of duration elapsed, for example duration 2 and timeRemaining 0.5 give
                // 0.75, so the color is 75% of the way to endColor.
                float percentTime = 1f - (timeRemaining / duration);

                Color c = Color.Lerp(startColor, endColor, percentTime);
                renderer.material.color = c;
            }
        }
    }

    void UpdateBolt() {        
        
        if (effectTarget == null) {
            Destroy(gameObject);
            return;
        }

        // already hit, have nothing else to do
        if (effectDelivered) {
            // After a hit the bolt stops moving and cannot hit again while it lingers before
            // destruction.
            return;
        }

        Vector3 v = effectTarget.position;
        // Aims one unit above the target's pivot.
        v.y++;
        Vector3 toTarget = v - myTransform.position;
        // Counts as a hit within 0.5 units; at boltSpeed 10 and a 0.02 second frame, each step is
        // 0.2 units, so the bolt lands inside that radius instead of jumping past it.
        if (toTarget.magnitude <.5f) {
            onBoltHit();
            return;
        }

        Vector3 newPos = toTarget.normalized * boltSpeed * Time.deltaTime;
        myTransform.position += newPos;

    }

    void onBoltHit() {
        ActorBase target = (ActorBase)effectTarget.gameObject.GetComponent(typeof(ActorBase));
        // A non-basic bolt always tries its ability. A basic attack without arrows still plays the
        // sound and is destroyed, but has no effect.
        if (!isBasicAttack) {
            applyBoltAbility();            
        }

        if (isBasicAttack && srcActor.hasArrows()) {
            applyBoltAbility();
            gameEventMgr.onBasicAttack(Item.EQUIP_SLOT_PRIMARY, 
                                       srcActor.getExternalTargetInfo(), 
                                       target.getExternalTargetInfo(), null);
            srcActor.consumeAmmo();
        }
                

        if (audioSrc != null && boltHitAudioClip != null) {
            audioSrc.clip = boltHitAudioClip;
            audioSrc.Play();
        }
        
        // stop emitting bolt particles after a tiny delay
        effectDelivered = true;
        // Emission stops 0.25 seconds after the hit, and the object is destroyed destroyDelay
        // seconds after it.
        Invoke("stopEmitting", .25f);

        // destroy this particle system after its linger time
        // which allow trail particles finish their natural dissolve
        Destroy(gameObject, destroyDelay);
    }

    private void applyBoltAbility() {
        ActorBase target = (ActorBase)effectTarget.gameObject.GetComponent(typeof(ActorBase));
        // With no ability id nothing is applied. The ability is looked up through the stored event
        // manager, but the resist roll and notifications go through StateMgr's manager.
        if (boltAbilityId != null) {            
            Ability a = gameEventMgr.gameData.getAbility(boltAbilityId);            
            if (StateMgr.instance.gameEventMgr.resistRoll(srcActor.getExternalTargetInfo(), 
                                                         target.getExternalTargetInfo(), a)) {
                target.onResist(srcActor.getExternalTargetInfo());
            }
            else {
                target.processAbilityEffects(srcActor, a, boltSkill);
                StateMgr.instance.gameEventMgr.notifyAbilityActivated(
                            srcActor.getExternalTargetInfo(), a);
                StateMgr.instance.gameEventMgr.notifyAbilityReceived(target.getExternalTargetInfo(), a);
                if (a.camShake == Ability.CAMERA_SHAKE_ATTACK) {
                    gameEventMgr.shakeCamera();
                }
            }
        }
    }

    void UpdateRay() {
        
        if (effectTarget == null) {
            Destroy(gameObject);
            return;
        }

        timeRemaining -= Time.deltaTime;
        // When time runs out, emission stops and destruction is scheduled; until then, each frame
        // re-aims every emitter's particle velocity at the target's current position.
        if (timeRemaining < 0) {
            stopEmitting();
            Destroy(gameObject, destroyDelay);
            return;
        }

        Vector3 v = effectTarget.position;
        Vector3 toTarget = v - myTransform.position;
        if (emitters != null) {
            for (int i = 0; i < emitters.Length; i++) {
                if (emitters[i] != null) {
                    emitters[i].worldVelocity = toTarget.normalized * boltSpeed;
                }
            }
        }
    }


    // stops emitting shortly after effect is complete
    private void stopEmitting() {
        // Turning emit off stops new particles, while particles already alive finish on their own.
        if (emitters != null) {
            for (int i = 0; i < emitters.Length; i++) {
                if (emitters[i] != null) {
                    emitters[i].emit = false;
                }
            }
        }
    }
}
