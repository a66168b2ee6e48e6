/*
 * Hides the object's SkinnedMeshRenderer once startTiime seconds have passed, then disables this
 * component. If there is no such renderer, OnStart returns before starting the wait. The
 * material's _Color is read into originColor before the wait begins.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// ps:暂时在用的作用就是 几秒后消失
/// </summary>
public class ObjectFade1 : MonoBehaviour
{
    public float startTiime;

    public float startValue;
    public float endValue;
    [Range(0, 1)]
    public float transitionSpeed;

    SkinnedMeshRenderer skinnedRenderer;

    Color originColor;
    float alphaValue = -1;
    // Use this for initialization
    void Start()
    {
        OnStart();
    }


    public void OnStart()
    {

        skinnedRenderer = GetComponent<SkinnedMeshRenderer>();

        if (null == skinnedRenderer)
        {
            return;
        }
        originColor = skinnedRenderer.material.GetColor("_Color");

        StartCoroutine(StartFade());

    }


    IEnumerator StartFade()
    {
        yield return new WaitForSeconds(startTiime);

        skinnedRenderer.enabled = false;
        this.enabled = false;
    }

}
