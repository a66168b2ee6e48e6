/*
 * Counts time from Start and, after lastTime seconds, destroys its GameObject if _isDestroy is
 * set, then stops counting. With fadeOut, it lowers the alpha of every child renderer linearly
 * from fadeTime seconds until lastTime, using the first renderer's colour for all of them.
 * fadeTime is capped at lastTime. RestTime restarts the count only while it is still running.
 */
using UnityEngine;


/// <summary>
/// 清理场景
/// </summary>
public class ObjectDestroy : MonoBehaviour
{
    public bool _isDestroy;
    public float lastTime;

    public bool fadeOut;
    public float fadeTime;

    private float time;
    private float ftime;
    private bool isFade;
    private Renderer[] renderers;
    private Color color;
    private bool mIsPlay;

    public void RestTime()
    {
        time = 0;
    }

    void Start()
    {
        if (fadeOut)
        {
            renderers = this.gameObject.GetComponentsInChildren<Renderer>();
            color = renderers[0].material.color;
            isFade = false;
            if (fadeTime > lastTime)
            {
                fadeTime = lastTime;
            }
            ftime = fadeTime;
        }

        time = 0;
        mIsPlay = true;
    }

    void Update()
    {
        if (mIsPlay)
        {
            time += Time.deltaTime;
            if (fadeOut && time >= ftime)
            {
                isFade = true;
            }

            if (time >= lastTime)
            {
                if (_isDestroy)
                {
                    Destroy(this.gameObject);
                }
                mIsPlay = false;
            }

            if (isFade)
            {
                // Example: with lastTime 5 and fadeTime 3, alpha is 0.5 at 4 s. When the two times
                // are equal, alpha drops straight to 0.
                color.a = lastTime > ftime ? 1 - (time - ftime) / (lastTime - ftime) : 0;
                foreach (Renderer render in renderers)
                {
                    render.material.color = color;
                }
            }
        }

    }

}
