/*
 * Scales a button between a collapsed begin size and a full end size. InitButtonAnimation hides it
 * and stores the sizes and speed, Play(show) starts growing or shrinking, and Update eases the
 * scale each frame until it is within 0.01 of the target. Hiding switches renderers and colliders
 * rather than using SetActive, so Update keeps running while the button is hidden.
 */
using UnityEngine;

public class eButtonAnimation : MonoBehaviour {

    private Vector3 _beginSize;
    private Vector3 _endSize;

    private float _speed;

    private bool mIsPlay;
    private bool mIsShow;


    public void InitButtonAnimation(Vector3 beginSize, Vector3 endSize ,float speed) {
        EnabledObject(gameObject,false);
        _beginSize = beginSize;
        _endSize = endSize;
        _speed = speed;
        mIsPlay = false;
        mIsShow = false;
    }

    public void Play(bool show) {
        // Repeated calls with the same value are ignored. mIsShow starts false after
        // InitButtonAnimation, so Play(false) does nothing until the button has been shown.
        if(mIsShow != show) {
            if (show) {
                gameObject.transform.localScale = _beginSize;
                EnabledObject(gameObject, true);
            }
            else {
                gameObject.transform.localScale = _endSize;
                // Renderers stay on while shrinking so the closing motion is visible; Update turns
                // them off once the begin size is reached.
                EnabledObject(gameObject, true);
            }
            
            mIsShow = show;
            mIsPlay = true;
        }
    }

    private void EnabledObject(GameObject target, bool enable) {
        Renderer[] renderers = target.GetComponentsInChildren<Renderer>(true);
        Collider[] colliders = target.GetComponentsInChildren<Collider>(true);
        foreach (Renderer ren in renderers) {
            ren.enabled = enable;
        }
        foreach (Collider col in colliders) {
            col.enabled = enable;
        }
    }

	
	// Update is called once per frame
	void Update () {

        if (mIsPlay) {
            if (mIsShow) {
                // t = _speed * deltaTime, for example 5 * 0.02 = 0.1 per frame, so the scale
                // approaches the target gradually and the snap below ends the animation.
                gameObject.transform.localScale = Vector3.Slerp(gameObject.transform.localScale, _endSize, _speed * Time.deltaTime);
                if (Vector3.Distance(gameObject.transform.localScale, _endSize) < 0.01f) {
                    mIsPlay = false;
                    gameObject.transform.localScale = _endSize;
                }
            }
            else {
                gameObject.transform.localScale = Vector3.Slerp(gameObject.transform.localScale, _beginSize, _speed * Time.deltaTime);
                if (Vector3.Distance(gameObject.transform.localScale, _beginSize) < 0.01f) {
                    mIsPlay = false;
                    EnabledObject(gameObject, false);
                    gameObject.transform.localScale = _beginSize;
                }
            }

        }
		
	}
}
