using UnityEngine;
/// <summary>
/// Controls the music on a zone level.  Assumes prefab resource with path "music " and file name with objectName saved.
/// </summary>
public class ZoneMusicMgr : MonoBehaviour {
	public static float FADE_INTERVAL = 0.1f;
	
	public string zoneMusicClipName;
	
	private AudioClip myMusicClip;
	
	public AudioSource audioSrc;
	
	private AudioClip nextClip;
	private float fadeStep;
	
	// to verify onSceneDone happened
	private bool sceneDone;
	
	// Use this for initialization
	void Awake () {
		audioSrc = (AudioSource)GetComponent(typeof(AudioSource));
		// nextClip starts as the source's clip, so PlayMusic leaves that clip alone if it is
		// already playing.
		nextClip = audioSrc.clip;
		
		myMusicClip = Resources.Load (getMusicPath()) as AudioClip;
		
		PlayMusic(myMusicClip, 1f);
	}
	
	/// <summary>
	/// Gets the music path for the zone music.
	/// Also adds Low to such that the music resource should be lower setting.
	/// </summary>
	/// <returns>
	/// The music path.
	/// </returns>
	private string getMusicPath()
	{
		string rtnStr = "music/" + zoneMusicClipName;
		
		// Older devices load a "Low" variant, for example "music/villageLow".
		if (PlayerOptions.DEVICE_GEN < 3) {
			rtnStr += "Low";
		}
		return rtnStr;
	}
	
	public void SetVolume(float f)
	{
		audioSrc.volume = f;
	}
	
	void OnDisable ()
	{
		myMusicClip = null;
	}
	
	public void onSceneDone()
	{
		sceneDone = true;
		
		StopMusic();
	}
	
	// Get audio source to stop
	private void StopMusic ()
	{
		StopMusic(0f);
	}
	
	private void StopMusic(float timeFade)
	{
		CancelInvoke();
		
		if (audioSrc.isPlaying)
		{
			audioSrc.Stop();
		}
		audioSrc.clip = null;
	}
	
	private void PlayMusic (AudioClip musicClip, float timeFade)
	{
		if (musicClip == null) {
			print("music clip is null");
			// no music clip, just stop kill whatever might be playing
			StopMusic();
			return;
		}
		// updateMusic calls this every tick. This return stops the clip from restarting while it
		// plays or while a switch to it is already scheduled.
		if(nextClip == musicClip && (audioSrc.isPlaying || IsInvoking()))
		{
			return;
		}
		
		nextClip = musicClip;
		
		fadeStep = 0f;
		CancelInvoke();
		if(timeFade > 0f)
		{
			// controls time it takes to fade each INTERVAL step
			fadeStep = 1f / timeFade;
			// Each 0.1 s step subtracts 0.1 * fadeStep. With a fade time of 2 that is 0.05, so a
			// volume of 0.25 reaches zero in 5 steps before the clip is switched and set back to
			// 0.25.
			InvokeRepeating("FadeOut", 0.1f, FADE_INTERVAL);
		}
		else
		{
			Invoke("SetCurrentMusic", 0.1f);
		}
		
	}
	
	private void SetCurrentMusic()
	{
		if (nextClip != null) {
			if (audioSrc.isPlaying) {
				audioSrc.Stop();
			}

			audioSrc.clip = nextClip;
			audioSrc.Play();
			audioSrc.volume = 0.25f;
		}
	}
	
	void FadeOut()
	{
		if (audioSrc.volume > 0) {
			float fadeSpeed = FADE_INTERVAL * fadeStep;
			float newVolume = audioSrc.volume - fadeSpeed;
			if (newVolume < 0) {
				newVolume = 0;
			}
			audioSrc.volume = newVolume;
		} else {
			audioSrc.volume = 0;
			CancelInvoke();
			// set track
			Invoke("SetCurrentMusic", 0.1f);
		}
	}
	
	/// <summary>
	/// Call this once per game tick to update music
	/// </summary>
	public void updateMusic()
	{
		// sceneDone check is used to stop rare loop when player dies.
		if (sceneDone) {
			return;
		}
		PlayMusic(myMusicClip, 2);
	}
}
