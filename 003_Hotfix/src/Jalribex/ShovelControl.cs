/*
 * Turns a set of targets into dig spots that need three clicks. ExtralDatas[0] is the message UI;
 * every later entry is a target with a TeleportEventListener whose clicks raise that target's
 * counter and move the UI to it with a keep-going message. On the third click the target is hidden
 * and the message tells whether it held something.
 */
using System.Collections.Generic;
using Baidu.VR.Zion;
using Baidu.VR.Zion.Global.Event;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using DG.Tweening;
using Hotfix.Core;
using UnityEngine;
using UnityEngine.UI;
using BaseMono = Baidu.VR.Zion.Internal.ILRuntimeAddition.BaseMono;

namespace Hotfix.Jalribex
{
    public class ShovelControl : XRBehaviour
    {
        /// <summary>
        /// Per-target click count and whether the target holds a find.
        /// </summary>
        class HolItem
        {
            public Transform target;
            public int index;
            public bool has;
        }

        private GameObject ui;

        private Dictionary<TeleportEventListener, HolItem> m_EventListeners =
            new Dictionary<TeleportEventListener, HolItem>();

        public override void Awake()
        {
            ui = ((Transform)BaseMono.ExtralDatas[0].parama).gameObject;
            for (int i = 0; i < BaseMono.ExtralDatas.Count; i++)
            {
                TeleportEventListener tel;
                if (i != 0)
                {
                    HolItem hi = new HolItem();
                    hi.target = BaseMono.ExtralDatas[i].parama;
                    // Even entry indices hold a find: entries 2 and 4 do, 1 and 3 do not.
                    hi.has = i % 2 == 0;
                    tel = hi.target.GetComponent<TeleportEventListener>();
                    m_EventListeners.Add(tel, hi);
                    // tel is declared inside the loop, so each handler captures its own listener.
                    tel.onTriggerClick += gt => OnClick(tel);
                    tel.onHoverEnter += OnHoverEnter;
                    tel.onHoverExit += OnHoverExit;
                }
            }
        }

        private void OnClick(TeleportEventListener tel)
        {
            HolItem hi = m_EventListeners[tel];
            hi.index++;
            Vector3 pos = hi.target.position;
            string msg = "加把劲，马上就挖出来了！";
            if (hi.index >= 3)
            {
                msg = hi.has ? "挖到宝贝了！" : "好可惜，这里没有挖到任何东西！别放弃，继续寻找吧！";
                hi.target.gameObject.SetActive(false);
            }

            // The text goes to the first TMP_Text found under the UI.
            ui.GetComponentInChildren<TMPro.TMP_Text>().text = msg;
            ui.transform.position = pos;
        }

        private void OnHoverEnter(Teleport.GazeType gt)
        {
            Debug.Log("OnHoverEnter");
        }

        private void OnHoverExit(Teleport.GazeType gt)
        {
            Debug.Log("OnHoverExit");
        }
    }
}
