using System;
using System.Collections.Generic;
using UnityEngine;

namespace Hotfix.Standard.NPC.Conference
{
    /// <summary>
    /// One animation of the conference script: the object it plays on, whether it is playing and
    /// whether it repeats.
    /// </summary>
    [Serializable]
    public class AnimCtrl
    {
        public string animName;
        public GameObject animGo;
        public bool on;
        public bool isRepeat;

        public AnimCtrl(string animName, GameObject animGo, bool on, bool isRepeat)
        {
            this.animName = animName;
            this.animGo = animGo;
            this.on = on;
            this.isRepeat = isRepeat;
        }
    }

    /// <summary>
    /// An animation name and the object that plays it.
    /// </summary>
    [Serializable]
    public class AnimGo
    {
        public string animName;
        public GameObject animGo;

        public AnimGo(string animName, GameObject animGo)
        {
            this.animName = animName;
            this.animGo = animGo;
        }
    }

    /// <summary>
    /// The scene's animations that the conference script (PtsController) may name, its default
    /// animation, and the time step of the script.
    /// </summary>
    public class AnimCtrlStore : MonoBehaviour
    {
        public List<AnimGo> AnimGos = new List<AnimGo>();
        public AnimCtrl defaultAnim;
        public float TimeGranularity;
    }
}
