/*
 * Shows the renderer of a MediaPlayerCtrl video two seconds after the player reports PLAYING and
 * keeps it hidden before then. Show turns that check on or off.
 */
using UnityEngine;
using System.Collections;

public class eShowVideoPlayer : MonoBehaviour {

    public bool isAutoShow = true;


    private MediaPlayerCtrl _mediaPlayer ;
    private bool _isShow ;


    private void Awake() {
        _mediaPlayer = GetComponent<MediaPlayerCtrl>();
    }


    /*
     * Show video texture
     */
    public void Show(bool show) {
        isAutoShow = show;
    }

    // Update is called once per frame
    void Update () {

        if(_mediaPlayer == null || _isShow ) {
            return ;
        }

        if (!isAutoShow) {
            return ;
        }

        MediaPlayerCtrl.MEDIAPLAYER_STATE state = _mediaPlayer.GetCurrentState();
        if (state == MediaPlayerCtrl.MEDIAPLAYER_STATE.PLAYING) {
            StartCoroutine(ShowNow());
        }else {
            GetComponent<Renderer>().enabled = false;
            _isShow = false;
        }
    }

    IEnumerator ShowNow() {
        // Set before the wait so Update stops starting new coroutines; from then on, Update does
        // nothing.
        _isShow = true;
        yield return new WaitForSeconds(2f);
        GetComponent<Renderer>().enabled = true;
    }
}
