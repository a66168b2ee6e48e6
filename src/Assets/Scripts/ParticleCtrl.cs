/*
 * Runs a timed script of particle commands. Start launches one coroutine per ppData entry, and
 * each waits its own atCurrentTimeStop seconds before playing, stopping or pausing its
 * ParticleSystem, optionally with its children. Every wait is measured from Start, so entries fire
 * in order of their times, not their list order. When debug is on, each entry logs its index and
 * the object's name.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 控制粒子的方法
/// </summary>
public class ParticleCtrl : MonoBehaviour {
	
	public bool debug;

    public List<ParticleParameter> ppData=new List<ParticleParameter>();

    public void Start()
    {
        for (int i = 0; i < ppData.Count; i++)
        {
            StartCoroutine(CtrlParticle(i));   
        }
    }

    IEnumerator CtrlParticle(int index)
    {
        yield return new WaitForSeconds(ppData[index].atCurrentTimeStop);
        switch (ppData[index].curStatus)
        {
            case ParticleParameter.CurStatus.Play:
                ppData[index].ps.Play(ppData[index].ctrlWithChild);
                if (debug)
                {
                    Debug.Log(string.Format("已执行到第{0}步---{1}",index,this.gameObject.name));
                }
                break;
            case ParticleParameter.CurStatus.Stop:
                ppData[index].ps.Stop(ppData[index].ctrlWithChild);
                if (debug)
                {
                    Debug.Log(string.Format("已执行到第{0}步---{1}", index, this.gameObject.name));
                }
                break;
            case ParticleParameter.CurStatus.Pasue:
                ppData[index].ps.Pause(ppData[index].ctrlWithChild);
                if (debug)
                {
                    Debug.Log(string.Format("已执行到第{0}步---{1}", index, this.gameObject.name));
                }
                break;
        }
    }
}

/// <summary>
/// One timed command. atCurrentTimeStop is read when its coroutine starts, and the other fields are
/// read when the command fires.
/// </summary>
[System.Serializable]
public class ParticleParameter
{
    public ParticleSystem ps;//引用的粒子
    public bool ctrlWithChild;//是否同时控制子粒子 
    public float atCurrentTimeStop;//当前的时间点是多少时执行当前操作
    public CurStatus curStatus;//当前状态

    public enum CurStatus
    {
        Play,
        Stop,
        Pasue
    }
}
