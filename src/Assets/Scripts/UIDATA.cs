/*-----------------------------------------------------------------

UI表格实体类数据类
----------------------------------------------------------------*/
using System.Collections.Generic;
using System;
using UnityEngine;




/// <summary>
/// A container only for the nested serializable types below. It has no members of its own.
/// </summary>
public class UIDATA
{

  [Serializable]
  public enum UIStyle:int
    {
        UseSystem2DUI,
        Use3DUI,
    }

   [Serializable]
   public enum Player : int{
       /// <summary>
       /// Values run from 0 to 7, and each axis combination has its own value rather than bit
       /// flags. For example, XY is 4, not X|Y, which would be 3.
       /// </summary>
       NO,
       X,
       Y,
       Z,
       XY,
       XZ,
       YZ,
       XYZ
    }

    [Serializable]
    public enum ButtonStyle:int{

        Default,//无
        UseScreenWidth,//使用屏幕宽度
        UseScreenHeight,//使用屏幕高度
        
    }

    [Serializable]
	public class Button
    {
        public ButtonStyle widthStyle;
        public ButtonStyle heightStyle;
        public float posX;
        public float posY;
        public float width;
        public float height;
        public Rect rect;
        public int useStyle;
        public string pushUrl;
        public List<ACTIONDATA.MonoScript> pushMono;

        /// <summary>
        /// Sizes, positions and useStyle start at 0, both styles start at Default, rect is empty
        /// and pushMono is an empty list. pushUrl stays null.
        /// </summary>
        public Button() {
            
            widthStyle=ButtonStyle.Default;
            heightStyle=ButtonStyle.Default;
            pushMono = new List<ACTIONDATA.MonoScript>();
            rect = new Rect();
        }
    }


    [Serializable]
	public class UI
    {
        public GUISkin skin;
        public List<Button> button;

        /// <summary>
        /// skin stays null, and button starts as an empty list.
        /// </summary>
        public UI() {
            button = new List<Button>();
        }
    }

}
