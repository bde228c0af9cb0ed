/*
 * Keeps a configured anchor at the player's position by moving it every half second. The coroutine
 * runs on the shared runner, so OnDestroy must stop it explicitly or it would keep running after
 * this behaviour is gone.
 */
using Baidu.VR;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using UnityEngine;

namespace Hotfix.Standard.BigWorld.Firework
{
    public class RedEnvelopFollowPlayer : XRBehaviour
    {
        Transform rootAncher;

        WaitForSeconds _wfs;

        Coroutine followCoroutine;

        public override void Awake()
        {
            base.Awake();
            rootAncher = BaseMono.ExtralDatas[0].parama;
            _wfs = new WaitForSeconds(0.5f);
        }

        public override void Start()
        {
            base.Start();

            followCoroutine = Singleton2<CoroutineZion>.Instance.StartCoroutine(OnCoroutineCall());
        }

        public override void OnDestroy()
        {
            if (followCoroutine != null)
            {
                Singleton2<CoroutineZion>.Instance.StopCoroutine(followCoroutine);
            }
        }

        System.Collections.IEnumerator OnCoroutineCall()
        {
            while (true)
            {
                yield return _wfs;
                // While the player singleton or the anchor is missing, nothing moves, but the loop
                // keeps polling.
                if (Singleton2<Player>.Instance != null)
                {
                    if (rootAncher != null)
                    {
                        rootAncher.position = Singleton2<Player>.Instance.transform.position;
                    }
                }
            }
        }
    }
}
