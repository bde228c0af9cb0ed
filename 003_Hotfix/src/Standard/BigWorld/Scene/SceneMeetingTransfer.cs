/*
 * Lazily created single entry point that starts and finishes the meeting-room transition. Each
 * Prepare call instantiates the timeline prefab asynchronously, stores its SceneMeetingTimeline
 * and then runs enter or exit. The Complete calls finish the transition and clear the reference.
 * CompleteExit polls once a second until the timeline exists and the current space name matches a
 * fixed value, so it can be called before the load or the space switch has ended.
 */
using UnityEngine;
using DG.Tweening;
using Hotfix.Core;
using System.Collections;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using Baidu.VR;

namespace Hotfix.Standard.BigWorld.Scene
{
    // 会议室传送相关逻辑
    public class SceneMeetingTransfer
    {
        SceneMeetingTimeline transfer;
        static SceneMeetingTransfer instance;
        private SceneMeetingTransfer() { }

        public static SceneMeetingTransfer Get()
        {
            if (instance == null)
            {
                instance = new SceneMeetingTransfer();
            }
            return instance;
        }

        #region 进入
        public void PrepareEnter()
        {
            CreateTransfer(() => { transfer.PrepareEnter(); });
        }
        
        public void CompleteEnter()
        {
            // Before the prefab has loaded, transfer is null and this call does nothing.
            if (transfer != null)
            {
                transfer.CompleteEnter();
                transfer = null;
            }
        }
        #endregion

        #region 离开
        public void PrepareExit()
        {
            CreateTransfer(() => { transfer.PrepareExit(); });
        }

        public void CompleteExit()
        {
            Singleton2<CoroutineZion>.Instance.StartCoroutine(_CompleteExit());
        }

        IEnumerator _CompleteExit()
        {
            while(transfer == null || DllMain.curSpace != "希壤大世界")
            {
                yield return new WaitForSeconds(1.0f);
            }
            transfer.CompleteExit();
            transfer = null;
        }
        #endregion 

        void CreateTransfer(UnityEngine.Events.UnityAction callback)
        {
            string name = "LoadMeetTimeline.prefab";
            UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationHandle<GameObject> handle = InternalAddressable.InstantiateAsync(Singleton2<AssetsCenter>.Instance.GetAssetsPath(name));
            handle.Completed += (UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationHandle<GameObject> obj) =>
            {
                GameObject _prefab = obj.Result;
                // Assigned before the callback runs, so the lambda from PrepareEnter or
                // PrepareExit sees the new timeline.
                transfer = _prefab.GetXRComponent<SceneMeetingTimeline>();
                callback?.Invoke();
            };
        }
    }
}
