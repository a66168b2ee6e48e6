/*
 * On click, logs webUrl when it has text, then sends each MonoScript entry's chosen method name
 * through SendMessage in list order. AddMono and RemoveMono grow and shrink that list.
 */
using static ACTIONDATA;
using UnityEngine;
using System.Collections.Generic;

public class eButton : MonoBehaviour {

    public string webUrl;

    public List<ACTIONDATA.MonoScript> monoScript = new List<ACTIONDATA.MonoScript>();

    public void OnClick() {
        if (webUrl != string.Empty && webUrl.Length > 0) {
            Debug.Log("Open URL :" + webUrl);
        }

        if (monoScript.Count > 0) {
            for (int i = 0; i < monoScript.Count; i++) {
                if (monoScript[i].gameobject != null && monoScript[i].monos.Length > 0) {
                    // monoSelect picks the receiving MonoBehaviour from monos. methodSelect picks
                    // the method name, and it must be below method's length or the entry is
                    // skipped.
                    MonoBehaviour script = monoScript[i].monos[monoScript[i].monoSelect];
                    if (monoScript[i].method.Length > 0 && monoScript[i].method.Length > monoScript[i].methodSelect) {

                        // The argument form follows monoMod: none, boolParameters or
                        // intParameters.
                        if (monoScript[i].monoMod == MonoMsgMod.None) {
                            script.SendMessage(monoScript[i].method[monoScript[i].methodSelect]);
                        } else if (monoScript[i].monoMod == MonoMsgMod.Boolean) {
                            script.SendMessage(monoScript[i].method[monoScript[i].methodSelect], monoScript[i].boolParameters);
                        } else if (monoScript[i].monoMod == MonoMsgMod.Integer) {
                            script.SendMessage(monoScript[i].method[monoScript[i].methodSelect], monoScript[i].intParameters);
                        }
                    }

                }
            }
        }
    }


    /*
     * Add a Mono object 
    **/
    public void AddMono() {
        monoScript.Add(new MonoScript());
    }
    /*
     * Remove a Mono object at position 
    **/
    public void RemoveMono(int index) {
        // An index at or past Count is ignored.
        if (monoScript.Count > index) {
            monoScript.RemoveAt(index);
        }
    }
}
