/*
 * Applies per-clip playback speeds from inspector fields to this object's attack animations at
 * startup; a field left at 1 leaves its clip untouched.
 */
using UnityEngine;

public class AnimationConfigDetail : MonoBehaviour {
	public static float ANIM_SPEED_CLIMB = 1.5f;
	public static float ANIM_SPEED_FISH_CAST = 1.3f;
	public static float ANIM_SPEED_FISH_REEL = 0.75f;
	
	
	public float oneHandSlash = 1.0f;
	public float oneHandChop = 1.0f;
	public float oneHandSlice = 1.0f;
	public float oneHandStab = 1.0f;
	public float sweep = 1.0f;
	public float shSlash = 1.0f;
	public float shStab = 1.0f;
	public float shCross = 1.0f;

	
	// Use this for initialization
	void Start () {
		configAnim( ModelMgr.ANIM_1HSLASH, oneHandSlash);
		configAnim( ModelMgr.ANIM_1HCHOP, oneHandChop);
		configAnim( ModelMgr.ANIM_1HSLICE, oneHandSlice);
		configAnim( ModelMgr.ANIM_STAB, oneHandStab);
		configAnim( ModelMgr.ANIM_SWEEP, sweep);
		configAnim( ModelMgr.ANIM_SHSLASH, shSlash);
		configAnim( ModelMgr.ANIM_SHSTAB, shStab);
		configAnim( ModelMgr.ANIM_SHCROSS, shCross);
		
	}
	private void configAnim( string animName, float t)
	{
		// Skipping 1 keeps whatever speed the clip already has, and a clip name the Animation
		// indexer doesn't find returns null and is skipped.
		if(t == 1.0f) return;
		if(this.animation[animName] != null){
			this.animation[animName].speed = t; 
		}
	}
}
