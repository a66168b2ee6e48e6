/// <summary>
/// Plays timed sequences of actions on scene objects. Each ActionList holds actions with absolute
/// times, a total length and a play mode. Play turns those times into waits and starts the
/// PlayTarget coroutine. At each action the coroutine toggles renderers, colliders or active state,
/// instantiates objects, or sends messages; at the end it loops, jumps to another list or stops.
/// currentActionIndex and currentActionTime are shared between Play and the coroutine, and the Add
/// and Remove methods edit the lists in place.
/// </summary>
public class eTargetPlayer : UnityEngine.MonoBehaviour
{
    public int currentActionIndex;
    public System.Collections.Generic.List<ACTIONDATA.ActionList> actionList = new System.Collections.Generic.List<ACTIONDATA.ActionList>();
    public System.Collections.Generic.List<float> currentActionTime = new System.Collections.Generic.List<float>();
    void Start()
    {
        // Hides this object at start: its renderers and colliders, including those of inactive
        // children, stay off until an action turns them on.
        RendererObject(gameObject, false);
    }
    public void Play(int index)
    {
        // Any running sequence is stopped first, so a later Play replaces the earlier one instead
        // of running beside it.
        StopAllCoroutines();
        currentActionIndex = index;
        // An index past the list, or a list with no actions, leaves nothing playing, since the
        // earlier sequence was already stopped.
        if (currentActionIndex < actionList.Count && actionList[currentActionIndex].action.Count > 0)
        {
            // Turns absolute action times into waits between them, plus a final wait up to length.
            // For times 1, 3, 4 and length 6 the list becomes 1, 2, 1, 2, so it always holds one
            // more entry than there are actions.
            currentActionTime.Clear();
            currentActionTime.Add(actionList[currentActionIndex].action[0].time);
            for (int i = 1; i < actionList[currentActionIndex].action.Count; i++)
            {
                float time = actionList[currentActionIndex].action[i].time - actionList[currentActionIndex].action[i - 1].time;
                currentActionTime.Add(time);
            }
            currentActionTime.Add(actionList[currentActionIndex].length - actionList[currentActionIndex].action[actionList[currentActionIndex].action.Count - 1].time);
            StartCoroutine(PlayTarget());
        }
    }
    public void Stop()
    {
        StopAllCoroutines();
        RendererObject(gameObject, false);
    }
    System.Collections.IEnumerator PlayTarget()
    {
        // Each pass waits its delta and then runs action i; the extra last entry is kept for the
        // tail wait after the loop.
        for (int i = 0; i < currentActionTime.Count - 1; i++)
        {
            yield return new UnityEngine.WaitForSeconds(currentActionTime[i]);
            #region  object 
            if (actionList[currentActionIndex].action[i].objectEnabled.Count > 0)
            {
                for (int m = 0; m < actionList[currentActionIndex].action[i].objectEnabled.Count; m++)
                {
                    switch (actionList[currentActionIndex].action[i].objectEnabled[m].enabledMode)
                    {
                        case ACTIONDATA.EnabledMod.Renderer_ON:
                            RendererObject(actionList[currentActionIndex].action[i].objectEnabled[m].objects, true);
                            break;
                        case ACTIONDATA.EnabledMod.Renderer_OFF:
                            RendererObject(actionList[currentActionIndex].action[i].objectEnabled[m].objects, false);
                            break;
                        case ACTIONDATA.EnabledMod.Enabled_ON:
                            actionList[currentActionIndex].action[i].objectEnabled[m].objects.SetActive(true);
                            break;
                        case ACTIONDATA.EnabledMod.Enabled_OFF:
                            actionList[currentActionIndex].action[i].objectEnabled[m].objects.SetActive(false);
                            break;
                        case ACTIONDATA.EnabledMod.Instantiate:
                            // Spawns at enabledPos when it is set, otherwise at this object's
                            // position and rotation; the new copy is not stored anywhere.
                            if (actionList[currentActionIndex].action[i].objectEnabled[m].enabledPos != null)
                            {
                                UnityEngine.Object.Instantiate(actionList[currentActionIndex].action[i].objectEnabled[m].objects, actionList[currentActionIndex].action[i].objectEnabled[m].enabledPos.position, actionList[currentActionIndex].action[i].objectEnabled[m].enabledPos.rotation);
                            }
                            else
                            {
                                UnityEngine.Object.Instantiate(actionList[currentActionIndex].action[i].objectEnabled[m].objects, gameObject.transform.position, gameObject.transform.rotation);
                            }
                            break;
                    }
                }
            }
            #endregion 
            #region monoscript 
            if (actionList[currentActionIndex].action[i].monoScript.Count > 0)
            {
                for (int j = 0; j < actionList[currentActionIndex].action[i].monoScript.Count; j++)
                {
                    // Entries with no gameobject or no monos are skipped. The message goes to the
                    // chosen component, and Unity's SendMessage calls the named method on every
                    // MonoBehaviour of that component's GameObject.
                    if (actionList[currentActionIndex].action[i].monoScript[j].gameobject != null && actionList[currentActionIndex].action[i].monoScript[j].monos.Length > 0)
                    {
                        UnityEngine.MonoBehaviour mono = actionList[currentActionIndex].action[i].monoScript[j].monos[actionList[currentActionIndex].action[i].monoScript[j].monoSelect];
                        // methodSelect must fall inside method, otherwise the entry is skipped.
                        if (actionList[currentActionIndex].action[i].monoScript[j].method.Length > 0 && actionList[currentActionIndex].action[i].monoScript[j].method.Length > actionList[currentActionIndex].action[i].monoScript[j].methodSelect)
                        {
                            switch (actionList[currentActionIndex].action[i].monoScript[j].monoMod)
                            {
                                case ACTIONDATA.MonoMsgMod.No_Parameters:
                                    mono.SendMessage(actionList[currentActionIndex].action[i].monoScript[j].method[actionList[currentActionIndex].action[i].monoScript[j].methodSelect]);
                                    break;
                                case ACTIONDATA.MonoMsgMod.Boolean:
                                    mono.SendMessage(actionList[currentActionIndex].action[i].monoScript[j].method[actionList[currentActionIndex].action[i].monoScript[j].methodSelect], actionList[currentActionIndex].action[i].monoScript[j].boolParameters);
                                    break;
                                case ACTIONDATA.MonoMsgMod.Integer:
                                    mono.SendMessage(actionList[currentActionIndex].action[i].monoScript[j].method[actionList[currentActionIndex].action[i].monoScript[j].methodSelect], actionList[currentActionIndex].action[i].monoScript[j].intParameters);
                                    break;
                            }
                        }
                    }
                }
            }
            #endregion
        }
        yield return new UnityEngine.WaitForSeconds(currentActionTime[currentActionTime.Count - 1]);
        // After the tail wait the sequence has taken length seconds in total (6 in the example
        // above). Loop starts a fresh coroutine for the same list. Custom replays through Play at
        // loopIndex, which clears and rebuilds the waits. Any other mode ends playback, and
        // objects stay as the last action left them.
        switch (actionList[currentActionIndex].playMode)
        {
            case ACTIONDATA.PlayMode.Loop:
                StartCoroutine(PlayTarget());
                break;
            case ACTIONDATA.PlayMode.Custom:
                Play(actionList[currentActionIndex].loopIndex);
                break;
        }
    }

    /// <summary>
    /// Turns renderers and colliders on or off for target and all its children, inactive ones
    /// included, without changing their active state.
    /// </summary>
    void RendererObject(UnityEngine.GameObject target, bool enable)
    {
        UnityEngine.Renderer[] renderers = target.GetComponentsInChildren<UnityEngine.Renderer>(true);
        UnityEngine.Collider[] colliders = target.GetComponentsInChildren<UnityEngine.Collider>(true);
        foreach (UnityEngine.Renderer renderer in renderers)
        {
            renderer.enabled = enable;
        }
        foreach (UnityEngine.Collider collider in colliders)
        {
            collider.enabled = enable;
        }
    }

    /// <summary>
    /// index selects the ActionList, i the action and b the entry, and an index past the end of its
    /// list makes the call do nothing. currentActionTime is not rebuilt here, so edits to times
    /// reach playback only through the next Play.
    /// </summary>
    public void RemoveMonoScript(int index, int i, int b)
    {
        if (actionList.Count > index)
        {
            if (actionList[index].action.Count > i)
            {
                if (actionList[index].action[i].monoScript.Count > b)
                {
                    actionList[index].action[i].monoScript.RemoveAt(b);
                }
            }
        }
    }
    public void AddMonoScript(int index, int i)
    {
        if (actionList.Count > index)
        {
            if (actionList[index].action.Count > i)
            {
                actionList[index].action[i].monoScript.Add(new ACTIONDATA.MonoScript());
            }
        }
    }
    public void RemoveObjectEnabled(int index, int i, int b)
    {
        if (actionList.Count > index)
        {
            if (actionList[index].action.Count > i)
            {
                if (actionList[index].action[i].objectEnabled.Count > b)
                {
                    actionList[index].action[i].objectEnabled.RemoveAt(b);
                }
            }
        }
    }
    public void AddObjectEnabled(int index, int i)
    {
        if (actionList.Count > index)
        {
            if (actionList[index].action.Count > i)
            {
                actionList[index].action[i].objectEnabled.Add(new ACTIONDATA.ObjectEnabled());
            }
        }
    }
    /// <summary>
    /// Appends a new action at the end. Waits come from differences of consecutive times, so a time
    /// smaller than the one before it gives a negative wait.
    /// </summary>
    public void AddTime(int index)
    {
        if (actionList.Count > index)
        {
            actionList[index].action.Add(new ACTIONDATA.Action());
        }
    }
    public void RemoveTime(int index, int i)
    {
        if (actionList.Count > index)
        {
            if (actionList[index].action.Count > i)
            {
                actionList[index].action.RemoveAt(i);
            }
        }
    }
    public void AddAction()
    {
        actionList.Add(new ACTIONDATA.ActionList());
    }
    public void RemoveAction(int index)
    {
        if (index < actionList.Count)
        {
            actionList.RemoveAt(index);
        }
    }
}
