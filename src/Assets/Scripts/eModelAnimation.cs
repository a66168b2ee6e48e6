/*
 * Plays one clip from a set on animationObject's legacy Animation component, looked up by clip
 * name, either forward from the start or backward from the end. It remembers the clip so Pause and
 * Continue can change its speed.
 */
using static ACTIONDATA;
using UnityEngine;

public class eModelAnimation : MonoBehaviour {

	public GameObject animationObject;
	public AnimationClip[] animationClip;

	private int currentIndex;
	
	public void Play(int index){
		if(animationObject != null && animationClip.Length >index ){
			currentIndex = index;
			animationObject.GetComponent<Animation>().Stop();
			animationObject.GetComponent<Animation>()[animationClip[index].name].speed = 1;
			animationObject.GetComponent<Animation>()[animationClip[index].name].time = 0;
			animationObject.GetComponent<Animation>().Play(animationClip[index].name);
		}
	}
	
	public void Pause(){
		if(animationObject.GetComponent<Animation>().IsPlaying(animationClip[currentIndex].name)){
			// Pause sets the speed to 0 rather than stopping, so the clip still counts as playing
			// and Continue can restore speed 1.
			animationObject.GetComponent<Animation>()[animationClip[currentIndex].name].speed = 0 ;
		}
	}
	
	public void Continue(){
		if(animationObject.GetComponent<Animation>().IsPlaying(animationClip[currentIndex].name) ){
			animationObject.GetComponent<Animation>()[animationClip[currentIndex].name].speed = 1f ;
		}
	}
	
	
	public void PlayBack(int index){
		if(animationObject != null && animationClip.Length >index ){
			currentIndex = index;
			// Speed -1, starting at the clip's length, runs the clip in reverse to the beginning.
			animationObject.GetComponent<Animation>()[animationClip[index].name].speed = -1;
			animationObject.GetComponent<Animation>()[animationClip[index].name].time = animationClip[index].length;
			animationObject.GetComponent<Animation>().Play(animationClip[index].name);
		}
	}
}
