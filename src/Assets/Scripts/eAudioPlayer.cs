/*
 * Wraps the required AudioSource. Start caches it and loads audioClip, playing at once when
 * autoPlay is set. The public methods then play, pause, stop or loop that cached source.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class eAudioPlayer : MonoBehaviour {

    public AudioClip audioClip;
    public bool autoPlay = false;
    private AudioSource source;
	// Use this for initialization
	void Start () {
        source = GetComponent<AudioSource>();
        if(audioClip != null) {
            source.clip = audioClip;
            if (autoPlay) {
                Play();
            }
        }
	}
    /**
     * Grabbing the clip of AudioSource from outside
     **/
    public void SetClip(AudioClip clip) {
        // Looks the AudioSource up again so a clip can be set even before Start has cached it.
        source = GetComponent<AudioSource>();
        source.clip = clip;
    }
    /**
     * Set Loop Play
     */
    public void SetLoop(bool loop) {
        // Uses the cached source, so Start or SetClip must have run first.
        source.loop = loop;
    }
    /**
     * Playing the AudioSource 
     */
    public void Play() {
        // A clip already on the source, such as one from SetClip, takes priority over audioClip.
        if(source.clip != null) {
            source.Play();
        }else if(audioClip != null){
            source.clip = audioClip;
            source.Play();
        }
    }
    /**
     * Pausing the AudioSource
     */
    public void Pause() {
        if (source.clip != null && source.isPlaying) {
            source.Pause();
        }
    }
    /**
     * Stop The AudioSource
     */
    public void Stop() {
        if (source.clip != null && source.isPlaying) {
            source.Stop();
        }
    }


}
