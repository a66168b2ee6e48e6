using UnityEngine;

public class eButtonAnimation : MonoBehaviour {

    private Vector3 _bSize;
    private Vector3 _tSize;

    private float _speed;

    private bool mIsPlay;
    private bool mIsShow;


    public void InitButtonAnimation(Vector3 b, Vector3 t ,float s) {
        EnabledObject(gameObject,false);
        _bSize = b;
        _tSize = t;
        _speed = s;
        mIsPlay = false;
        mIsShow = false;
    }

    public void Play(bool f) {
        if(mIsShow != f) {
            if (f) {
                base.gameObject.transform.localScale = _bSize;
                EnabledObject(gameObject, true);
            }
            else {
                base.gameObject.transform.localScale = _tSize;
                EnabledObject(gameObject, true);
            }
            
            mIsShow = f;
            mIsPlay = true;
        }
    }

    private void EnabledObject(GameObject r, bool e) {
        Renderer[] renderers = r.GetComponentsInChildren<Renderer>(true);
        Collider[] colliders = r.GetComponentsInChildren<Collider>(true);
        foreach (Renderer ren in renderers) {
            ren.enabled = e;
        }
        foreach (Collider col in colliders) {
            col.enabled = e;
        }
    }

	
	// Update is called once per frame
	void Update () {

        if (mIsPlay) {
            if (mIsShow) {
                base.gameObject.transform.localScale = Vector3.Slerp(base.gameObject.transform.localScale, _tSize, _speed * Time.deltaTime);
                if (Vector3.Distance(base.gameObject.transform.localScale, _tSize) < 0.01f) {
                    mIsPlay = false;
                    base.gameObject.transform.localScale = _tSize;
                }
            }
            else {
                base.gameObject.transform.localScale = Vector3.Slerp(base.gameObject.transform.localScale, _bSize, _speed * Time.deltaTime);
                if (Vector3.Distance(base.gameObject.transform.localScale, _bSize) < 0.01f) {
                    mIsPlay = false;
                    EnabledObject(gameObject, false);
                    base.gameObject.transform.localScale = _bSize;
                }
            }

        }
		
	}
}
