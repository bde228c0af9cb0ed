/*
 * Keeps one guide state object alive across scene loads and sets the number of guide steps from
 * the current platform. Awake stores the instance in Instance and marks its GameObject
 * DontDestroyOnLoad. It then sets totalStep to 4 when curPlatform is 1, or to 9 when it is 2 or 3;
 * any other value leaves totalStep at 0.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;

namespace Hotfix.Standard.UI
{
    //操作步骤通知表
    public class GuideManager : XRBehaviour
    {
        public static GuideManager Instance;
        public bool isGuideMode = true;
        public bool isDone = false;
        public bool isEnd = false;

        public List<Action> guideActionList = new List<Action>();
        public int totalStep = 0;
        public int currStep = 0;

        public GameObject PupWindow;

        public override void Awake()
        {
            Instance = this;
            Debug.Log("GuideManager Init");
            GameObject.DontDestroyOnLoad(BaseMono.gameObject);


            const int PLATFORM_PICO = 1;
            const int PLATFORM_HTC = 2;
            const int PLATFORM_VIVE = 3;
            if (DllMain.curPlatform == PLATFORM_PICO)
            {
                totalStep = 4;
            }
            else if (DllMain.curPlatform == PLATFORM_HTC || DllMain.curPlatform == PLATFORM_VIVE)
            {
                totalStep = 9;
            }
        }
    }
}
