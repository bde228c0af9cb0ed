/*
 * On any trigger entry, shows a UI panel for about five seconds and then hides it. While shown,
 * the panel is kept three units ahead of the headset along the tracking origin's forward axis and
 * faces a point two units above the tracking origin. The coroutine runs on the CoroutineZion
 * singleton.
 */
using Baidu.VR.Zion.Global.Event;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using System.Collections;
using UnityEngine;

namespace Hotfix.Jalribex
{
    public class NearCheck : XRBehaviour
    {
        private GameObject ui;
        private Baidu.VR.Player m_Player;
        public override void Awake()
        {
            m_Player = GameObject.FindObjectOfType<Baidu.VR.Player>();
            ui = BaseMono.ExtralDatas[0].parama.gameObject;
        }

        private IEnumerator OpenUI()
        {
            ui.SetActive(true);
            float timer = 0;
            while (timer <= 5)
            {
                timer += Time.deltaTime;
                yield return new WaitForFixedUpdate();
                ui.transform.position = m_Player.hmdTransform.position + m_Player.trackingOriginTransform.forward * 3;
                ui.transform.LookAt(m_Player.trackingOriginTransform.position + Vector3.up * 2);
            }
            CloseUI();
        }

        private void CloseUI()
        {
            ui.SetActive(false);
        }

        public override void OnTriggerEnter(Collider other)
        {
            // Each entry starts its own coroutine, so overlapping entries run separate five-second
            // timers, and the first one to finish hides the panel.
            Baidu.VR.Singleton2<Baidu.VR.Zion.Internal.ILRuntimeAddition.CoroutineZion>.Instance.StartCoroutine(OpenUI());
        }


    }
}
