/*
 * Plays sound effects by name through a lazily created pool of objects built from an audio source
 * prefab. The public PlayEffect makes sure the pool exists, loading the prefab by address on first
 * use. It then takes a pooled object, loads the named AudioClip asynchronously and plays it. A
 * coroutine waits the clip's length before returning the object to the pool and calling the
 * caller's callback.
 */
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using Hotfix.DeveloperTool.Core;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace Hotfix.Standard
{
    public class AudioEffectPlayer
    {
        private static AudioEffectPlayer _instance;

        public static AudioEffectPlayer Instance
        {
            get
            {
                // The instance is created on the first access to Instance, and later accesses
                // return that same object.
                if(_instance==null)
                {
                    _instance = new AudioEffectPlayer();
                }
                return _instance;
            }
        }
      

        /// <summary>
        /// Stays null until the prefab load completes in InitEffectPool.
        /// </summary>
        GameObjectPool _effectPool;
        public void PlayEffect(string effectName, System.Action Complete = null)
        {
            // Null or empty names return before the pool is created or touched, and Complete is
            // never called.
            if (string.IsNullOrEmpty(effectName))
            {
                return;
            }

            InitEffectPool(() =>
            {
                GameObject effectGo = _effectPool.Get();
                AudioSource audioEffect = effectGo.GetComponent<AudioSource>();
                PlayEffect(audioEffect, effectName, () =>
                {
                    // The object goes back to the pool before Complete runs.
                    _effectPool.Release(effectGo);

                    if (Complete != null)
                    {
                        Complete();
                    }

                   
                });
            });

           
        }

        void PlayEffect(AudioSource source, string effectName, System.Action Complete = null)
        {
            InternalAddressable.LoadAssetAsync<AudioClip>(effectName).Completed += (AsyncOperationHandle<AudioClip> obj) =>
            {
                source.clip = obj.Result;
                source.Play();
                Debug.Log(effectName);
                Debug.Log("#####" + source.clip.length);
                // The wait equals the clip length in seconds, so a 2.5 s clip releases its source
                // 2.5 s after Play.
                Baidu.VR.Singleton2<CoroutineZion>.Instance.StartCoroutine(AudioPlayFinished(source.clip.length, Complete));
            };
        }

        IEnumerator AudioPlayFinished(float time, Action callback)
        {
            yield return new WaitForSeconds(time);
            Debug.Log("#####" + 1111);
            callback();
        }

        private void InitEffectPool(Action back)
        {
            if (_effectPool == null)
            {   

                InternalAddressable.LoadAssetAsync<GameObject>("audiosource.prefab").Completed += (AsyncOperationHandle<GameObject> obj) =>
                {
                    // The pool is built from the loaded prefab, and only then does the waiting
                    // action run.
                    _effectPool = new GameObjectPool(obj.Result, null, null);

                    back();
                };
                return;
            }

            back();
        }
    }
}
