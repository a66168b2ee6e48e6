/*
 * Fades the material alpha of every child renderer. Start makes them all transparent using the
 * first renderer's color, which must exist. FadeIn ramps alpha from 0 to 1 over inTime, and
 * FadeOut ramps it from 1 to 0 over outTime. Both share fadeTime, so starting one cancels the
 * other.
 */
using UnityEngine;

public class eFadeTween : MonoBehaviour {
    public float inTime = 1;
    public float outTime = 1f;
	
	private float fadeTime ;
	private bool inFade;
	private bool outFade;
	
	private Renderer[] renders;
	private Color color ;
	
	public void FadeIn() {
		color.a = 0f;
		foreach(Renderer ren in renders) {
			ren.material.color = color;
		}
		fadeTime = inTime;
		inFade = true;
		outFade = false;
	}
	
	public void FadeOut() {
		color.a = 1f;
		foreach(Renderer ren in renders) {
			ren.material.color = color;
		}
		fadeTime = outTime;
		outFade = true;
		inFade = false;
	}
	
	
	
	// Use this for initialization
	void Start () {
		renders = gameObject.GetComponentsInChildren<Renderer>();
		color = renders[0].material.color;
		color.a = 0f;
		foreach(Renderer ren in renders) { 
			ren.material.color = color;
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(inFade ) {
			fadeTime -= Time.deltaTime;
			if(fadeTime < 0f ) {
				fadeTime = 0f;
				inFade = false;
			}
			// Alpha is the elapsed share of inTime; for example, inTime 1 with 0.25 s left gives
			// 0.75.
			color.a = 1f - fadeTime / inTime;
			foreach(Renderer ren in renders) { 
				ren.material.color = color;
			}
		}
		
		if(outFade) {
			fadeTime -= Time.deltaTime;
			if(fadeTime < 0f ) {
				fadeTime = 0f;
				outFade = false;
			}
			color.a = fadeTime / outTime;
			foreach(Renderer ren in renders) { 
				ren.material.color = color;
			}
		}
		
	}
}
