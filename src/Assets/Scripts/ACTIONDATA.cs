/*-----------------------------------------------------------------

ACTION表格实体类数据类
 动作数据列表
----------------------------------------------------------------*/
using System.Collections.Generic;
using System;
using UnityEngine;


/// <summary>
/// A container only for the nested serializable types below. It has no fields or methods of its
/// own.
/// </summary>
public class ACTIONDATA
{
   [Serializable]
   public enum MonoMsgMod : int{
     No_Parameters,
     /// <summary>
     /// None reuses the value 0 of No_Parameters, so Boolean continues from it as 1 and Integer as
     /// 2, and the two names compare equal.
     /// </summary>
     None = No_Parameters,
     Boolean,
     Integer
   }
 

    [Serializable]
	public class MonoScript{

        public GameObject   gameobject;
        public MonoBehaviour[] monos;
        public int      monoSelect;
        public string[] method;
        public int      methodSelect;
        public MonoMsgMod monoMod;
        public bool     boolParameters;
        public int      intParameters;

        /// <summary>
        /// method and methodSelect keep their defaults of null and 0. monos starts as null, not as
        /// an empty array.
        /// </summary>
        public MonoScript(){
            gameobject = null;
            monos      = null;
            monoSelect = 0;
            monoMod    = MonoMsgMod.No_Parameters;
            boolParameters = false;
            intParameters  = 0;
        }
	}


    [Serializable]
    public enum EnabledMod:int{
          Renderer_ON,
          Renderer_OFF,
          Enabled_ON,
          Enabled_OFF,
          Instantiate,
    }

    [Serializable]
    public class ObjectEnabled{
        public GameObject objects;
       
        public EnabledMod enabledMode;
        public Transform  enabledPos;

        /// <summary>
        /// Only enabledMode is given a value here. objects and enabledPos stay null until they are
        /// assigned.
        /// </summary>
        public ObjectEnabled(){
            enabledMode = EnabledMod.Renderer_ON;
        }
    }


    [Serializable]
    public class Action{

       public float time;

       public List<ObjectEnabled> objectEnabled;
       public List<MonoScript> monoScript;


       /// <summary>
       /// Both lists start empty, so entries can be added right away without a null check.
       /// </summary>
       public Action(){
           objectEnabled = new List<ObjectEnabled>();
           monoScript = new List<MonoScript>();
       }
    }

    [Serializable]
    public enum PlayMode
    {
        Once,
        Loop,
        Custom
    }

    [Serializable]
    public class ActionList{
       public PlayMode playMode;
       public int loopIndex;
       public float length;
       public List<Action> action;

       /// <summary>
       /// By default the list plays once from index 0, with zero length and no actions.
       /// </summary>
       public ActionList(){
            action = new List<Action>();
            playMode = PlayMode.Once;
            loopIndex = 0;
            length = 0;
       }
    }

}
