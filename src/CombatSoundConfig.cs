/*
 * Picks and plays combat sound effects. Each weapon category has inspector-filled arrays of clip
 * names, and a random name is drawn from the array that matches the weapon's sound pool. The clip
 * is loaded on first use and cached by name, then played through the audio source of the model
 * event manager passed in. For hits, the target decides between the armor and flesh variants while
 * the attacker's source plays the sound. The static mapping turns an item's type into the pool a
 * model uses.
 */
using UnityEngine;
using System.Collections.Generic;

public class CombatSoundConfig : MonoBehaviour {
	
	/// <summary>
	/// Pool values start at 1, so a value of 0 matches no branch in the play methods, leaving the
	/// clip name null and playing nothing.
	/// </summary>
	public enum COMBAT_SOUND_POOL
	{
		HEAVY_BLADE=1,
		LIGHT_BLADE,
		BLUNT,
		BOW,
	}
	
	public string[] heavyBladeUnsheathe;
	public string[] heavyBladeSwing;
	public string[] heavyBladeHitArmor;
	public string[] heavyBladeHitFlesh;
	public string[] lightBladeUnsheathe;
	public string[] lightBladeSwing;
	public string[] lightBladeHitArmor;
	public string[] lightBladeHitFlesh;
	public string[] bluntUnsheathe;
	public string[] bluntSwing;
	public string[] bluntHitArmor;
	public string[] bluntHitFlesh;
	public string[] arrowRelease;
	public string[] arrowHitArmor;
	public string[] arrowHitFlesh;
	public string[] criticalHit;
	public string[] parry;
	public string[] block;
	
	/// <summary>
	/// Cache of loaded clips keyed by clip name; it is created in Awake, so the play methods must
	/// not run before Awake.
	/// </summary>
	private Dictionary<string, AudioClip> dictClip;
	void Awake () {
		dictClip = new Dictionary<string, AudioClip>();
	}
	
	public void PlaySwing( ModelEventMgr modelEvtMgr)
	{
		string clipName = null;
		if(modelEvtMgr.combatSoundPool == COMBAT_SOUND_POOL.HEAVY_BLADE)
		{
			// Random.Range with int arguments excludes the upper bound, so any index from 0 to
			// Length-1 can be chosen; an empty array makes the index 0 lookup throw.
			clipName = heavyBladeSwing[ Random.Range(0, heavyBladeSwing.Length)];
		}
		else if(modelEvtMgr.combatSoundPool == COMBAT_SOUND_POOL.LIGHT_BLADE)
		{
			clipName = lightBladeSwing[ Random.Range(0, lightBladeSwing.Length)];
		}
		else if(modelEvtMgr.combatSoundPool == COMBAT_SOUND_POOL.BLUNT)
		{
			clipName = bluntSwing[ Random.Range(0, bluntSwing.Length)];
		}
		else if(modelEvtMgr.combatSoundPool == COMBAT_SOUND_POOL.BOW)
		{
			clipName = arrowRelease[ Random.Range(0, arrowRelease.Length)];
		} 
		// A pool value outside the four cases leaves clipName null, which getClip turns into null,
		// so nothing plays.
		AudioClip clip = getClip(clipName);
		if(clip != null){
			modelEvtMgr.getAudioSource().PlayOneShot(clip);
		}
		
	}
	public void PlayHit( ModelEventMgr modelEvtMgrSrc, ModelEventMgr modelEvtMgrTarget)
	{
		string clipName = null;
		if(modelEvtMgrSrc.combatSoundPool == COMBAT_SOUND_POOL.HEAVY_BLADE)
		{
			// The target's armor flag selects the impact variant, while the sound still plays from
			// the attacker's audio source below.
			if(modelEvtMgrTarget.isArmored){
				clipName = heavyBladeHitArmor[ Random.Range(0, heavyBladeHitArmor.Length)];
			}else {
				clipName = heavyBladeHitFlesh[ Random.Range(0, heavyBladeHitFlesh.Length)];
			}
			
		}
		else if(modelEvtMgrSrc.combatSoundPool == COMBAT_SOUND_POOL.LIGHT_BLADE)
		{
			if(modelEvtMgrTarget.isArmored){
				clipName = lightBladeHitArmor[ Random.Range(0, lightBladeHitArmor.Length)];
			}else {
				clipName = lightBladeHitFlesh[ Random.Range(0, lightBladeHitFlesh.Length)];
			}
		}
		else if(modelEvtMgrSrc.combatSoundPool == COMBAT_SOUND_POOL.BLUNT)
		{
			if(modelEvtMgrTarget.isArmored){
				clipName = bluntHitArmor[ Random.Range(0, bluntHitArmor.Length)];
			}else {
				clipName = bluntHitFlesh[ Random.Range(0, bluntHitFlesh.Length)];
			}
		}
		else if(modelEvtMgrSrc.combatSoundPool == COMBAT_SOUND_POOL.BOW)
		{
			if(modelEvtMgrTarget.isArmored){
				clipName = arrowHitArmor[ Random.Range(0, arrowHitArmor.Length)];
			}else {
				clipName = arrowHitFlesh[ Random.Range(0, arrowHitFlesh.Length)];
			}
		}
		AudioClip clip = getClip(clipName);
		if(clip != null){
			modelEvtMgrSrc.getAudioSource().PlayOneShot(clip);
		}
	}
	public void PlayUnsheathe( ModelEventMgr modelEvtMgr)
	{
		
		string clipName = null;
		if(modelEvtMgr.combatSoundPool == COMBAT_SOUND_POOL.HEAVY_BLADE)
		{
			clipName = heavyBladeUnsheathe[ Random.Range(0, heavyBladeUnsheathe.Length)];
		}
		else if(modelEvtMgr.combatSoundPool == COMBAT_SOUND_POOL.LIGHT_BLADE)
		{
			clipName = lightBladeUnsheathe[ Random.Range(0, lightBladeUnsheathe.Length)];
		}
		else if(modelEvtMgr.combatSoundPool == COMBAT_SOUND_POOL.BLUNT)
		{
			clipName = bluntUnsheathe[ Random.Range(0, bluntUnsheathe.Length)];
		}
		else if(modelEvtMgr.combatSoundPool == COMBAT_SOUND_POOL.BOW)
		{
			clipName = bluntUnsheathe[ Random.Range(0, bluntUnsheathe.Length)];
		}
		AudioClip clip = getClip(clipName);
		if(clip != null){
			modelEvtMgr.getAudioSource().PlayOneShot(clip);
		}
	}
	public void PlayCriticalHit( ModelEventMgr modelEvtMgr)
	{
		string clipName =criticalHit[ Random.Range(0, criticalHit.Length)];
		AudioClip clip = getClip(clipName);
		if(clip != null){
			modelEvtMgr.getAudioSource().PlayOneShot(clip);
		}
	}
	public void PlayParry( ModelEventMgr modelEvtMgr)
	{
		string clipName = parry[ Random.Range(0, parry.Length)];
		AudioClip clip = getClip(clipName);
		if(clip != null){
			modelEvtMgr.getAudioSource().PlayOneShot(clip);
		}
	}
	public void PlayBlock( ModelEventMgr modelEvtMgr)
	{
		string clipName =block[ Random.Range(0, block.Length)];
		AudioClip clip = getClip(clipName);
		if(clip != null){
			modelEvtMgr.getAudioSource().PlayOneShot(clip);
		}
	}

	/// <summary>
	/// Loads a clip from the Resources folder under sounds/low on the first request for a name and
	/// caches it. Null or empty names and failed loads return null. Failed loads are not cached, so
	/// each later request for that name retries the load and logs again.
	/// </summary>
	private AudioClip getClip( string clipName)
	{
		if(clipName == null) return null;
		if(dictClip.ContainsKey(clipName) == false){
			if(clipName == string.Empty) return null;
			AudioClip clip = Resources.Load("sounds/low/" + clipName) as AudioClip;
			if(clip == null){
				print("Couldn't find sound clip: " + clipName );
				return null;
			}
			dictClip[clipName] = clip;
			return clip;
		}else {
			return dictClip[clipName];
		}
	}
	
	/// <summary>
	/// Bows are checked first, then blunt types, heavy blades and light blades; a null item or any
	/// other type falls back to blunt.
	/// </summary>
	public static COMBAT_SOUND_POOL getItemSoundPool(Item item) 
	{
		if(item == null) return COMBAT_SOUND_POOL.BLUNT;
		
		if(item.isBow()){
			return COMBAT_SOUND_POOL.BOW;
		}
		if(item.itemType == Item.ITEM_TYPE_STAFF || item.itemType == Item.ITEM_TYPE_BLUNT){
			return COMBAT_SOUND_POOL.BLUNT;
		}
		if(item.itemType == Item.ITEM_TYPE_LONG_BLADE || item.itemType == Item.ITEM_TYPE_AXE){
			return COMBAT_SOUND_POOL.HEAVY_BLADE;
		}
		if(item.itemType == Item.ITEM_TYPE_SIMPLE_WEAPON || item.itemType == Item.ITEM_TYPE_SHORT_BLADE){
			return COMBAT_SOUND_POOL.LIGHT_BLADE;
		}
		return COMBAT_SOUND_POOL.BLUNT;
	}
}
