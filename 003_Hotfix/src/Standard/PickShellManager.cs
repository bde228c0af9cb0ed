/*
 * Flies a pooled copy of one prefab along an arc from one transform to another. Play loads the
 * prefab the first time and builds the pool, then PlaySync tweens each flight and returns the
 * object to the pool.
 */
using DG.Tweening;
using Hotfix.Core;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;

namespace Hotfix.Standard
{
    public class PickShellManager
    {
        public static PickShellManager _instance;

        public static PickShellManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new PickShellManager();
                }
                return _instance;
            }
        }
        private GameObject _shell;

        private GameObjectPool aniShellPool;

        public void Play(Transform origin, Transform target)
        {
            Debug.Log("##### Play");
            // A null pool means the prefab isn't loaded yet, so this flight waits for the load to
            // finish.
            if (aniShellPool == null)
            {
                InternalAddressable.LoadAssetAsync<GameObject>("Common/Baidu_Ani.prefab").Completed +=
                    obj =>
                    {
                        _shell = obj.Result;
                        aniShellPool = new GameObjectPool(_shell, OnAdd, OnRemove);
                        PlaySync(origin, target);
                    };
            }
            else
            {
                PlaySync(origin, target);
            }
        }

        private void PlaySync(Transform origin, Transform target)
        {
            GameObject go = aniShellPool.Get();
            go.SetActive(true);
            go.transform.position = origin.position;
            // The value runs from 0 to 1 over 0.8 seconds as the arc progress; origin.position is
            // read again on each step, so a moving origin moves the start of the arc.
            DOTween.To((value) =>
            {
                Debug.Log(value);
                go.transform.position = EMath.Parabola(origin.position, target, 0.8f, value);
            }, 0, 1, 0.8f).onComplete += () => { aniShellPool.Release(go); };
        }

        private void OnAdd(GameObject go)
        {
        }

        /// <summary>
        /// This is the pool's remove callback; it deactivates the object, which is why PlaySync
        /// activates it again.
        /// </summary>
        private void OnRemove(GameObject go)
        {
            go.SetActive(false);
        }
    }
}
