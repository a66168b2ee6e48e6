/*
 * Keeps a full-screen progress slider and a duration label in step with a MediaPlayerCtrl, and
 * shows the control UI on any touch. Update acts only while the first child is active. It copies
 * the seek position into the slider unless onUserCtrl marks a user drag, and it clears that flag
 * once no touch remains. OnSliderChanged seeks to the slider value, so the slider uses the same
 * units as GetSeekPosition.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 管理全屏播放时的进度条显示
/// </summary>
public class FullVideoCtrl : MonoBehaviour
{
    public Slider progress;
    public MediaPlayerCtrl mpc;
    public GameObject ctrlUI;
    public Text time;
    private float mediaLength;
    private int curTime;
    protected GameObject fullElement;
    [SerializeField]
    internal bool onUserCtrl;


    void Start()
    {
        fullElement = transform.GetChild(0).gameObject;
    }

    public IEnumerator HideTheCtrlUI()
    {
        yield return new WaitForSeconds(10f);
        ctrlUI.SetActive(false);
    }

    public void OnSliderChanged()
    {
        Debug.Log("Test");
        onUserCtrl = false;
        mpc.SeekTo((int)progress.value);
    }

    public void OnQuitFullScreen ()
	{
		this.mpc.m_bFullScreen = false;	
	}

    void Update()
    {
        if (mpc && fullElement.activeSelf)
        {
            if (Input.touchCount > 0)
            {
                if (ctrlUI.activeSelf == false)
                {
                    ctrlUI.SetActive(true);
                }
            }

            // && binds before ||, so the maximum and the label are also refreshed during a drag
            // whenever the duration grows past the current maximum.
            if (!onUserCtrl && progress.maxValue.Equals(0) || progress.maxValue < mpc.GetDuration())
            {
                progress.maxValue = mpc.GetDuration();
                time.text = TimeConvert();
            }
            curTime = mpc.GetSeekPosition();
            if (!onUserCtrl)
            {
                progress.value = curTime;
            }
            else if (Input.touchCount <= 0)
            {
                onUserCtrl = false;
            }
        }

    }

    public void OnUserContrlDown()
    {
        onUserCtrl = true;
    }

    public void OnUserContrlUp()
    {
        onUserCtrl = false;
    }

    string TimeConvert()
    {
        int duration = mpc.GetDuration();
        int totalSeconds = duration / 1000;
        int minutes = totalSeconds / 60;
        // The duration is divided by 1000 to get seconds. For example, 125000 gives 125 s, which
        // is shown as 2:05.
        float seconds = totalSeconds % 60;
        return minutes + ":" + seconds.ToString("00");
    }

}
