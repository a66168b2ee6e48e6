/*
 * Flips through a list of textures at fps frames per second, writing each to the renderer's main
 * texture, or to its _Mask texture when isMask is set. Start sorts the list and fixes the frame
 * count and interval. Play and Playback run forward or backward from either end. Update steps one
 * frame whenever the interval has passed, wrapping when loop is set and otherwise stopping at the
 * last frame.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class eFrameAnimation : MonoBehaviour {

    public float fps = 10.0f;
    public bool isMask = false;
    public bool autoPlay = false;
    public bool loop = false;
    public List<Texture> _tex;
	
	private float time ;
	private float changeTime;
	private int currentIndex ;
	private int maxIndex;
	
	private bool isPlay;
	private bool isForward ;
	
    public float GetCurrentPos() {
        // Position as a fraction of the frame count; for example, frame 2 of 5 gives 0.4.
        return currentIndex * 1f / maxIndex;
    }
	
	public void Play() {
		currentIndex = 0;
		isPlay = true ;
		isForward = true;
	}
	
	public void Playback() {
		currentIndex = maxIndex - 1;
		isForward = false;
		isPlay = true; ;
	}
	
	public void Pause() {
		isPlay = false;
	}
	
	// Use this for initialization
	void Start () {
		if(_tex != null) {
			// Frames are ordered by texture name, descending, so the order the list was given in
			// is not kept.
			_tex = _tex.OrderByDescending(i => i.name).ToList();
			maxIndex = _tex.Count ;
			
			changeTime = 1f / fps;
			if(autoPlay) {
				Play(); 
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(isPlay) {
			time += Time.deltaTime;
			// time resets to zero rather than carrying the overshoot, so at most one frame
			// advances per Update.
			if(time >= changeTime) {
				time = 0.0f;
				if(isForward) {
					currentIndex += 1;
					if(loop) {
						if(currentIndex >= maxIndex ) {
							currentIndex = 0;
						}
					}else {
						if(currentIndex >= maxIndex - 1) {
                            currentIndex = maxIndex - 1;
                            isPlay = false;
						}
					}
				}else {
					currentIndex -= 1;
					if(loop) {
						if(currentIndex < 0) {
							currentIndex = maxIndex - 1 ;
						}
					}else {
						if(currentIndex <= 0) {
							currentIndex = 0;
							isPlay = false;
						}
					}
				}
				if(!isMask) {
					GetComponent<Renderer>().material.mainTexture = _tex[currentIndex]; 
				}else {
					GetComponent<Renderer>().material.SetTexture("_Mask", _tex[currentIndex]);
				}
			}
		}
	}
}
