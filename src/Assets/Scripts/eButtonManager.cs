/*
 * Drives a menu in one of two styles chosen by useUiMod. In 3D mode, Start gathers child
 * eButtonAnimation buttons, derives a collapsed start scale from uiPlayMod and initialises each
 * one; OpenUI and CloseUI then play them one after another, uiPlaySpace seconds apart. In 2D mode,
 * Start turns each uiSkin button's fractional position and size into a pixel Rect. OnGUI draws
 * those buttons while the UI is open and OnMenu has not suppressed them, sending each clicked
 * button's pushMono messages.
 */
using static ACTIONDATA;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class eButtonManager : MonoBehaviour {

    public UIDATA.UIStyle useUiMod ;
    public UIDATA.Player uiPlayMod;
    public float uiPlaySpeed = 0;
    public float uiPlaySpace = 0;

    /// <summary>
    /// The scale buttons start from and return to when hidden. Only Start in 3D mode sets it;
    /// otherwise it stays at Vector3.zero.
    /// </summary>
    private Vector3 uiBeginSize;
    private Vector3 uiEndSize = new Vector3(1.0f, 1.0f, 1.0f);

    private List<eButtonAnimation> ui3DButtonObject;

    public UIDATA.UI uiSkin = new UIDATA.UI();

    private bool uiIsShow = false;
    /// <summary>
    /// Set through OnMenu. While it is true, the 2D buttons are not drawn even if the UI is open.
    /// </summary>
    private bool isOnMenu = false;

    public bool showUI = true;

    void Start () {

        isOnMenu = false;

        if (useUiMod == UIDATA.UIStyle.Use3DUI) {
            eButtonAnimation[] buttons = GetComponentsInChildren<eButtonAnimation>();
            ui3DButtonObject = new List<eButtonAnimation>();
            foreach (eButtonAnimation button in buttons) {
                ui3DButtonObject.Add(button);
            }

            //启动动画模式
            switch (uiPlayMod) {
                case UIDATA.Player.NO:
                    uiBeginSize = new Vector3(1.0f, 1.0f, 1.0f);
                    break;
                case UIDATA.Player.X:
                    uiBeginSize = new Vector3(0.0f, 1.0f, 1.0f);
                    break;
                case UIDATA.Player.Y:
                    uiBeginSize = new Vector3(1.0f, 0f, 1.0f);
                    break;
                case UIDATA.Player.Z:
                    uiBeginSize = new Vector3(1.0f, 1.0f, 0);
                    break;
                case UIDATA.Player.XY:
                    uiBeginSize = new Vector3(0f, 0f, 1f);
                    break;
                case UIDATA.Player.XZ:
                    uiBeginSize = new Vector3(0f, 1f, 0f);
                    break;
                case UIDATA.Player.YZ:
                    uiBeginSize = new Vector3(1f, 0f, 0f);
                    break;
                case UIDATA.Player.XYZ:
                    uiBeginSize = new Vector3(0f, 0f, 0f);
                    break;
            }

            if(ui3DButtonObject != null && ui3DButtonObject.Count > 0) {
                for(int i = 0; i < ui3DButtonObject.Count ; i++) {
                    // The scale is set here because InitButtonAnimation only stores the sizes and
                    // hides the renderers.
                    ui3DButtonObject[i].gameObject.transform.localScale = uiBeginSize;
                    ui3DButtonObject[i].InitButtonAnimation(uiBeginSize, uiEndSize, uiPlaySpeed);
                }
            
            }




        }else if(useUiMod == UIDATA.UIStyle.UseSystem2DUI) {  //显示默认2DUI

            uiIsShow = false;

            if (uiSkin.button.Count > 0) {
                
                for (int i = 0; i < uiSkin.button.Count; i++) {
                    float x = 0;
                    float y = 0;
                    float width = 0;
                    float height = 0;

                    //宽
                    if (uiSkin.button[i].widthStyle == UIDATA.ButtonStyle.Default) {
                        width = uiSkin.button[i].width;
                    }else if (uiSkin.button[i].widthStyle == UIDATA.ButtonStyle.UseScreenWidth) {
                        width = uiSkin.button[i].width * Screen.width;
                    }else if(uiSkin.button[i].widthStyle == UIDATA.ButtonStyle.UseScreenHeight) {
                        width = uiSkin.button[i].width * Screen.height;
                    }

                    //高
                    if (uiSkin.button[i].heightStyle == UIDATA.ButtonStyle.Default) {
                        height = uiSkin.button[i].height;
                    }else if(uiSkin.button[i].heightStyle == UIDATA.ButtonStyle.UseScreenWidth) {
                        height = uiSkin.button[i].height * Screen.width;
                    }else if (uiSkin.button[i].heightStyle == UIDATA.ButtonStyle.UseScreenHeight) {
                        height = uiSkin.button[i].height * Screen.height;
                    }

                    // posX and posY are the button's centre as fractions of the screen, in GUI
                    // space from the top-left. For example, posX 0.5 and width 0.2 with
                    // UseScreenWidth on a 1920-pixel screen give width 384 and x = 960 - 192 =
                    // 768.
                    x = uiSkin.button[i].posX * Screen.width - width * 0.5f ;
                    y = uiSkin.button[i].posY * Screen.height - height * 0.5f;

                    // Rects are computed only here, so OnGUI keeps using the screen size seen at
                    // Start.
                    uiSkin.button[i].rect = new Rect(x, y, width, height);
                }
            }
        }
	}

    void OnGUI() {

        if (!showUI) return;
        if(useUiMod == UIDATA.UIStyle.UseSystem2DUI ) {
            if (uiSkin.button.Count > 0) {
                if (uiIsShow && !isOnMenu) {
                    for (int i = 0; i < uiSkin.button.Count; i++) {
                        // The button has an empty label and takes its look from the skin's custom
                        // style at index useStyle; GUI.Button returns true on the frame it is
                        // clicked.
                        if (GUI.Button(uiSkin.button[i].rect, "", uiSkin.skin.customStyles[uiSkin.button[i].useStyle])) {
                            if (uiSkin.button[i].pushMono.Count > 0) {

                                for (int a = 0; a < uiSkin.button[i].pushMono.Count; a++) {
                                    if (uiSkin.button[i].pushMono[a].gameobject != null && uiSkin.button[i].pushMono[a].monos.Length > 0) {
                                        // monoSelect picks the receiver and methodSelect the
                                        // method name, which is skipped when out of range. monoMod
                                        // decides whether a bool, an int or no argument is sent.
                                        MonoBehaviour script = uiSkin.button[i].pushMono[a].monos[uiSkin.button[i].pushMono[a].monoSelect];
                                        if (uiSkin.button[i].pushMono[a].method.Length > 0 && uiSkin.button[i].pushMono[a].method.Length > uiSkin.button[i].pushMono[a].methodSelect) {

                                            if (uiSkin.button[i].pushMono[a].monoMod == MonoMsgMod.None) {
                                                script.SendMessage(uiSkin.button[i].pushMono[a].method[uiSkin.button[i].pushMono[a].methodSelect]);
                                            }
                                            else if (uiSkin.button[i].pushMono[a].monoMod == MonoMsgMod.Boolean) {
                                                script.SendMessage(uiSkin.button[i].pushMono[a].method[uiSkin.button[i].pushMono[a].methodSelect], uiSkin.button[i].pushMono[a].boolParameters);
                                            }
                                            else if (uiSkin.button[i].pushMono[a].monoMod == MonoMsgMod.Integer) {
                                                script.SendMessage(uiSkin.button[i].pushMono[a].method[uiSkin.button[i].pushMono[a].methodSelect], uiSkin.button[i].pushMono[a].intParameters);
                                            }
                                        }

                                    }
                                }

                            }
                        }


                    }


                }
            }
        }
    }



    /**
     * These method for Unity Edit 
     */
    public void Remove2DMonoScript(int index, int monoIndex) {
        // The index checks make out-of-range edits do nothing.
        if (uiSkin.button.Count > index && uiSkin.button[index].pushMono.Count > monoIndex) {
            uiSkin.button[index].pushMono.RemoveAt(monoIndex);
        }
    }
    public void Add2DMonoScript(int index) {
        if (uiSkin.button.Count > index) {
            uiSkin.button[index].pushMono.Add(new MonoScript());
        }
    }
    public void Remove2DButton(int index) {
        if (uiSkin.button.Count > index ) {
            uiSkin.button.RemoveAt(index);
        }
    }
    public void Add2DButton() {
        uiSkin.button.Add(new UIDATA.Button());
    }




    /* ***************************
     * control func 
     * *************************** 
     */
    /**
     * Open UI
     **/
    public void OpenUI() {
        // 3D mode starts a staggered coroutine, while 2D mode only sets the flag that OnGUI reads
        // on its next pass. Other styles do nothing.
        switch (useUiMod) {
            case UIDATA.UIStyle.Use3DUI:
                StartCoroutine(Open3DButton(true));
                break;
            case UIDATA.UIStyle.UseSystem2DUI:
                uiIsShow = true;
                break;
        }
    }
    /**
     * Close UI
     **/
    public void CloseUI() {
        switch (useUiMod) {
            case UIDATA.UIStyle.Use3DUI:
                StartCoroutine(Open3DButton(false));
                break;
            case UIDATA.UIStyle.UseSystem2DUI:
                uiIsShow = false;
                break;
        }
    }
    /**
     * Is On Menu?
     **/
    public void OnMenu(bool onMenu) {
        isOnMenu = onMenu;
    }
    /**
     * Add Button to Manager
     **/
    public void InitCloudButton(GameObject button) {
        // Registers a button created after Start, using the uiBeginSize computed in Start. Called
        // earlier or outside 3D mode, it starts the button from zero scale.
        if(ui3DButtonObject == null) {
            ui3DButtonObject = new List<eButtonAnimation>();
        }
        ui3DButtonObject.Add(button.GetComponent<eButtonAnimation>());
        button.transform.localScale = uiBeginSize;
        button.GetComponent<eButtonAnimation>().InitButtonAnimation(uiBeginSize, uiEndSize, uiPlaySpeed);
    }

    /// <summary>
    /// Waits uiPlaySpace before each button, so 3 buttons at 0.1 s start at 0.1, 0.2 and 0.3 s. It
    /// needs ui3DButtonObject to have been created by Start in 3D mode or by InitCloudButton.
    /// </summary>
    IEnumerator Open3DButton(bool open) {
        if (ui3DButtonObject.Count > 0) {
            for (int i = 0; i < ui3DButtonObject.Count; i++) {
                yield return new WaitForSeconds(uiPlaySpace);
                ui3DButtonObject[i].Play(open);
            }

        }
    }
}
