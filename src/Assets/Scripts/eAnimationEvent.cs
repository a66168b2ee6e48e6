/*
 * Runs configured event steps by position in events. PlayAnimationEvents(index) takes one Action
 * and applies its objectEnabled entries first, in list order. Each entry shows, hides, activates,
 * deactivates or instantiates a GameObject. It then sends each monoScript entry's chosen method
 * name to a chosen MonoBehaviour through SendMessage. The Add and Remove methods grow or shrink
 * those lists at a given position.
 */
using static ACTIONDATA;
using UnityEngine;
using System.Collections.Generic;

public class eAnimationEvent : MonoBehaviour {

    /// <summary>
    /// Each entry is one event addressed by its position. PlayAnimationEvents, the Remove methods
    /// and the Add methods for objects and scripts all take that position as index.
    /// </summary>
    public List<ACTIONDATA.Action> events = new List<ACTIONDATA.Action>();

    public void PlayAnimationEvents (int index) {
        // An index at or past the end makes the call do nothing, so an event that was never
        // configured can be fired without effect.
        if (events.Count > index ) {

            //GameObject Enabled
            if(events[index].objectEnabled.Count > 0) {
                // Object entries run before any message entry of the same event, so a message can
                // rely on objects already switched or spawned.
                for(int i = 0; i < events[index].objectEnabled.Count; i++) {
                    switch(events[index].objectEnabled[i].enabledMode) {

                        // Renderer modes switch only renderers and colliders and leave the
                        // GameObject active, so its scripts keep running. The Enabled modes use
                        // SetActive instead.
                        case EnabledMod.Renderer_ON:
                            RendererObject(events[index].objectEnabled[i].objects ,true);
                            break;
                        case EnabledMod.Renderer_OFF:
                            RendererObject(events[index].objectEnabled[i].objects, false);
                            break;
                        case EnabledMod.Enabled_ON:
                            events[index].objectEnabled[i].objects.SetActive(true);
                            break;
                        case EnabledMod.Enabled_OFF:
                            events[index].objectEnabled[i].objects.SetActive(false);
                            break;
                        // Instantiate treats objects as the template. The copy goes to enabledPos
                        // when it is set, otherwise to this component's own position and rotation.
                        case EnabledMod.Instantiate:
                            if(events[index].objectEnabled[i].enabledPos != null) {
                                Instantiate(events[index].objectEnabled[i].objects, events[index].objectEnabled[i].enabledPos.position, events[index].objectEnabled[i].enabledPos.rotation);
                            }else {
                                Instantiate(events[index].objectEnabled[i].objects, gameObject.transform.position, gameObject.transform.rotation);
                            }
                            break;
                    }

                }
            }

            //MonoScript
            if (events[index].monoScript.Count > 0) {
                for (int i = 0; i < events[index].monoScript.Count; i++) {  
                    // An entry needs a target GameObject and at least one MonoBehaviour in monos;
                    // monoSelect picks which one receives the message.
                    if(events[index].monoScript[i].gameobject != null && events[index].monoScript[i].monos.Length > 0) {

                        MonoBehaviour script = events[index].monoScript[i].monos[events[index].monoScript[i].monoSelect];
                        // method holds candidate method names and methodSelect picks one. An index
                        // at or past its length skips the entry: with three names, methodSelect 3
                        // sends nothing.
                        if (events[index].monoScript[i].method.Length > 0 && events[index].monoScript[i].method.Length > events[index].monoScript[i].methodSelect) {

                            // monoMod chooses the SendMessage form: no argument, boolParameters or
                            // intParameters. Any other mode sends nothing.
                            if (events[index].monoScript[i].monoMod == MonoMsgMod.None) {
                                script.SendMessage(events[index].monoScript[i].method[events[index].monoScript[i].methodSelect]) ;
                            }else if(events[index].monoScript[i].monoMod == MonoMsgMod.Boolean) {
                                script.SendMessage(events[index].monoScript[i].method[events[index].monoScript[i].methodSelect], events[index].monoScript[i].boolParameters);
                            }else if(events[index].monoScript[i].monoMod == MonoMsgMod.Integer) {
                                script.SendMessage(events[index].monoScript[i].method[events[index].monoScript[i].methodSelect], events[index].monoScript[i].intParameters);
                            }
                        }

                    }
                }
            }
        }
    }

    /*
     * Remove a Mono object at Event position 
    **/
    public void RemoveMonoScript(int index, int i) {
        // Both positions are checked against Count, so out-of-range removals are ignored.
        if(events.Count > index && events[index].monoScript.Count > i) {
            events[index].monoScript.RemoveAt(i);
        }
    }
    /*
     * Add a Mono object 
    **/
    public void AddMonoScript(int index) {
        if(events.Count > index) {
            events[index].monoScript.Add(new MonoScript());
        }
    }

    /*
     * Remove a GameObject data at Event position 
    **/
    public void RemoveObjectEnabled(int index, int i) {
        if (events.Count > index && events[index].objectEnabled.Count > i) {
            events[index].objectEnabled.RemoveAt(i);
        }
    }
    /*
     * Add a GameObject data at Event position 
    */
    public void AddObjectEnabled(int index) {
        if (events.Count > index) {
            events[index].objectEnabled.Add(new ObjectEnabled());
        }
    }
    /*
     * Remove an Event at position 
    **/
    public void RemoveEvents(int index) {
        if (events.Count > index ) {
            events.RemoveAt(index);
        }
    }
    /*
     * Add a Event 
    */
    public void AddEvents() {
        events.Add(new ACTIONDATA.Action());
    }

    /// <summary>
    /// Enables or disables every Renderer and Collider under target, including those on inactive
    /// children because of the true argument.
    /// </summary>
    private void RendererObject( GameObject target , bool enable) {
        Renderer[] renderers = target.GetComponentsInChildren<Renderer>(true);
        Collider[] colliders = target.GetComponentsInChildren<Collider>(true);
        foreach (Renderer ren in renderers) {
            ren.enabled = enable;
        }
        foreach (Collider col in colliders) {
            col.enabled = enable;
        }
    }
}
