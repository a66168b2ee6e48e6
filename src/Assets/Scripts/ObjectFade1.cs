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

    SkinnedMeshRenderer mr;

    Color orgineColor;
    float alphaValue = -1;
    // Use this for initialization
    void Start()
    {
        OnStart();
    }


    public void OnStart()
    {

        mr = GetComponent<SkinnedMeshRenderer>();

        if (null == mr)
        {
            return;
        }
        orgineColor = mr.material.GetColor("_Color");

        StartCoroutine(StartFade());

    }


    IEnumerator StartFade()
    {
        yield return new WaitForSeconds(startTiime);

        mr.enabled = false;
        this.enabled = false;
    }

}
