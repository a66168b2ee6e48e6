/*
 * On start, calls Play(0) on this object's eTargetPlayer, if it has one.
 */
using Vuforia;
using Ixvalin.sdk;
using UnityEngine;

public class PlayTarget : MonoBehaviour
{
    void Start()
    {
        eTargetPlayer target = GetComponent<eTargetPlayer>();
        if (target != null)
        {
            target.Play(0);
        }
    }
}
