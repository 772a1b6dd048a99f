/*
 * Plays the attached audio source once, delaySeconds after Start, rather than on awake.
 */
using UnityEngine;

public class DelayedAudio : MonoBehaviour
{
    public float delaySeconds;

    // Use this for initialization
    void Start()
    {
        audio.playOnAwake = false;
        Invoke("playAudio", delaySeconds);
    }

    void playAudio()
    {
        audio.Play();
    }
}
