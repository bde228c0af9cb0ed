/*
 * Turns the transform in ExtralDatas slot 0 to face the MainCamera-tagged camera every half
 * second. The coroutine runs on the shared CoroutineZion singleton rather than on this object.
 * Start sets isEnable and launches it. OnDestroy clears the flag and stops the coroutine through
 * the same singleton, because the host would otherwise keep running it.
 */
using Baidu.VR;
using System.Collections;
using Baidu.VR.Zion.Global.Event;
using UnityEngine;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;

namespace Hotfix.Jalribex
{
    public class LookAtCamera : XRBehaviour
    {
        private Transform m_MainCamera;
        private Transform m_self;
        private WaitForSeconds _wfs;
        private bool isEnable;
        private Coroutine lookCor;
        public override void Awake()
        {
            m_MainCamera = GameObject.FindGameObjectWithTag("MainCamera").transform;
            m_self = BaseMono.ExtralDatas[0].parama;
            // A single cached wait is reused on every pass of the loop instead of creating a new
            // one every half second.
            _wfs = new WaitForSeconds(0.5f);
        }

        public override void Start()
        {
            base.Start();
            isEnable = true;
            lookCor = Singleton2<CoroutineZion>.Instance.StartCoroutine(OnCoroutineCall());
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            isEnable = false;
            Singleton2<CoroutineZion>.Instance.StopCoroutine(lookCor);
        }

        private IEnumerator OnCoroutineCall()
        {
            while (isEnable)
            {
                yield return _wfs;
                m_self?.LookAt(m_MainCamera);
            }
        }
    }
}
