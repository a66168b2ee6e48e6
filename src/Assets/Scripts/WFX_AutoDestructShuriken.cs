/*
 * Every 0.5 seconds after being enabled, checks whether the ParticleSystem or any of its children
 * is still alive. Once none are, it deactivates or destroys the object, depending on
 * OnlyDeactivate.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 清理场景
/// </summary>
[RequireComponent(typeof(ParticleSystem))]
public class WFX_AutoDestructShuriken : MonoBehaviour
{
    public bool OnlyDeactivate;

    void OnEnable()
    {
        StartCoroutine("CheckIfAlive");
    }

    IEnumerator CheckIfAlive()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.5f);
            if (!this.GetComponent<ParticleSystem>().IsAlive(true))
            {
                if (OnlyDeactivate)
                    this.gameObject.SetActive(false);
                else
                    GameObject.Destroy(this.gameObject);
                break;
            }
        }
    }
}
