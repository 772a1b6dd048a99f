/*
 * Per-model component that stores tuning values and plays up to four kinds of sound, with clips
 * loaded lazily from Resources and cached by name. It also forwards animation events to the
 * ModelMgr or to the ActorBase passed in. Awake prepares the cache and sound timers before Start
 * finds or adds an AudioSource. setModelMgr must be called before sheath or bow events fire.
 */
using UnityEngine;
using System.Collections;

public class ModelEventMgr : MonoBehaviour {
	public float colliderCenterZ;
	public float colliderForceHeight;
	public float colliderCenterYOffset;
	public Vector3 modelOffset;
	public float normalScale;
	private ModelMgr modelMgr;

	private AudioSource audioSrc;
	public static int SOUND_ATTACK = 0;
	public static int SOUND_GREETING = 1;
	public static int SOUND_PAIN = 2;
	public static int SOUND_DIE = 3;
	private float[] timeLastPlayed;
	private Hashtable htSounds;
	public bool autoCalcCollider = true;
	public float colliderRadius = 0.5f;
	public bool isArmored;

	public string soundAttackName = string.Empty;
	public string soundGreetingName = string.Empty;
	public string soundPainName = string.Empty;
	public string soundDieName = string.Empty;

	public float animSpeed = 1;

	public bool followTerrain;

	public Vector3 sheathPosPrimary = new Vector3(-12.232f, 2.114f, -13.240f);
	public Vector3 sheathRotPrimary = new Vector3(0.0f, 54.77f, 278.36f);
	public Vector3 sheathPosSecondary = new Vector3(15.65619f, -0.2099736f, -12.1545f);
	public Vector3 sheathRotSecondary = new Vector3(357.1094f, 321.0106f, 278.0432f);

	private float timeLastBowShoot = -1;

	public CombatSoundConfig.COMBAT_SOUND_POOL combatSoundPool = CombatSoundConfig.COMBAT_SOUND_POOL.BLUNT;

    /// <summary>
    /// A non-default animSpeed is pushed to every animation state once.
    /// </summary>
    public void Awake() {
		htSounds = new Hashtable();
		timeLastPlayed = new float[4];
		for(int i=SOUND_ATTACK; i<=SOUND_DIE; i++) timeLastPlayed[i] = 0;

		if(animSpeed != 1.0f) {
			foreach (AnimationState state in animation) {
				state.speed = animSpeed;
			}
		}
	}

	//Cannot be called Awake because instantiation stuff may not be done yet
	public void Start() {
		audioSrc = (AudioSource)gameObject.GetComponent(typeof(AudioSource));
		
		ensureAudioSource();
	}

	public void ensureAudioSource() {
		if(audioSrc != null) return;
		audioSrc = (AudioSource)gameObject.AddComponent(typeof(AudioSource));
		audioSrc.playOnAwake = false;
	}

	public AudioSource getAudioSource() {
		ensureAudioSource();

		return audioSrc;
	}

	public void setModelMgr(ModelMgr modelMgr) {
		this.modelMgr = modelMgr;
	}

    /// <summary>
    /// Indices outside SOUND_ATTACK..SOUND_DIE return null, which keeps PlaySound from indexing
    /// timeLastPlayed out of range.
    /// </summary>
    public AudioClip getClip(int index) {
		if(index == SOUND_ATTACK) {
			return getClip(soundAttackName);
		} else if(index == SOUND_GREETING) {
			return getClip(soundGreetingName);
		} else if(index == SOUND_PAIN) {
			return getClip(soundPainName);
		} else if(index == SOUND_DIE) {
			return getClip(soundDieName);
		}
		return null;
	}

	/// <summary>
	/// Cache entries are checked for null, so a name whose load failed is tried again on each call;
	/// an empty name returns null without loading.
	/// </summary>
	private AudioClip getClip(string clipName) {
		if(htSounds[clipName] == null) {
			if(clipName == string.Empty) return null;
			AudioClip clip = Resources.Load("sounds/low/"+clipName) as AudioClip;
			htSounds[clipName] = clip;
			return clip;
		} else {
			return htSounds[clipName] as AudioClip;
		}
	}

	/// <summary>
	/// Each sound index plays at most once per second of game time; requests inside that window are
	/// dropped, not queued.
	/// </summary>
	public void PlaySound(int index) {
		AudioClip clip = getClip(index);
		if(clip == null) return;

		if((Time.time - timeLastPlayed[index]) < 1) return;
		
		ensureAudioSource();
		
		audioSrc.clip = clip;
		audioSrc.Play();
		timeLastPlayed[index] = Time.time;
	}

	/// <summary>
	/// Only records the shot time, and only when more than 0.5 seconds have passed and the actor is
	/// alive.
	/// </summary>
	public void animEventBowShoot() {
		if((Time.time - timeLastBowShoot) > 0.5f) {
			if(!modelMgr.actor.isDead) {
				timeLastBowShoot = Time.time;
			}
		}
	}

	public void animSheath() {
		modelMgr.mountWeapons();
	}

	public void animEventAttackPrimary(ActorBase actor) {
		actor.onPrimaryAttackStrike();
	}

	public void animEventAttackSecondary(ActorBase actor) {
		actor.onSecondaryAttackStrike();
	}
}
