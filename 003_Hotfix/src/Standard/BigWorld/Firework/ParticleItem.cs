/*
 * Plays and stops every ParticleSystem under a configured root for a set time. Awake collects the
 * systems from the first extra entry, and Start stops them so nothing shows before a request.
 * OnStartPlayParticle runs a coroutine on the shared runner that plays the systems, waits the
 * given seconds, stops them and calls the optional callback.
 */
using Baidu.VR;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using System.Collections;
using UnityEngine;
using System;
namespace Hotfix.Standard.BigWorld.Firework
{
    public class ParticleItem : XRBehaviour
    {
        ParticleSystem[] particleSystems;


        public override void Awake()
        {
            base.Awake();
            particleSystems = BaseMono.ExtralDatas[0].parama.GetComponentsInChildren<ParticleSystem>();
        }

        public override void Start()
        {
            base.Start();
            StopParticle();
        }

        public void OnStartPlayParticle(float dur, Action overCallBack=null)
        {
            Singleton2<CoroutineZion>.Instance.StartCoroutine(OnPlayEffect(dur, overCallBack));
        }

        void PlayParticle()
        {
            // An empty array simply skips the loop, so there is nothing to play or stop.
            if(particleSystems.Length > 0)
            {
                for (int i = 0; i < particleSystems.Length; i++)
                {
                    particleSystems[i].Play();
                }
            }
               
        }

        void StopParticle()
        {
            if (particleSystems.Length > 0)
            {
                for (int i = 0; i < particleSystems.Length; i++)
                {
                    particleSystems[i].Stop();
                }
            }
               
        }

        IEnumerator OnPlayEffect(float dur, Action overCallBack)
        {
            PlayParticle();
            yield return new WaitForSeconds(dur);
            // The item may have been destroyed while waiting.
            if (particleSystems.Length > 0 && particleSystems[0] == null)
                yield break;
            // If the first system was destroyed during the wait, the coroutine ends early and
            // neither the stop nor the callback runs, so a pending coupon request is skipped too.
            StopParticle();
            overCallBack?.Invoke();
        }
    }
}
