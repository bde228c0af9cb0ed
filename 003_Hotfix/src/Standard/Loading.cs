/*
 * Shows a progress panel while a scene downloads and then loads. Start turns input off, puts the
 * player at the origin facing forward, and instantiates the panel prefab asynchronously. Only when
 * that finishes is the panel reset, opened and subscribed to core events. SCENE_LOADING events
 * then move the bar through two phases, download and load, each reported from 0 to 1. On load
 * completion, unused assets are released, a collection is forced and the panel closes half a
 * second later. OnDestroy does the same teardown if it has not yet happened, and it always turns
 * input back on.
 */
using System;
using System.Collections;
using Baidu.VR;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using Baidu.VR.Zion.Global.Message;
using Baidu.Zion.Internal.UI;
using com.ootii.Messages;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using Hotfix.DeveloperTool;

namespace Hotfix.Standard
{
    class Loading : StandardXRBehaviour
    {
        /// <summary>
        /// Null until the prefab finishes instantiating and again after teardown; every use checks
        /// it, so events outside that window change nothing on screen.
        /// </summary>
        private LoadingPanel lPanel;

        public override void Start()
        {
            inputMode(false);
            SetPlayerFeetAndLookDir(Vector3.zero, Vector3.forward);
            InternalAddressable.InstantiateAsync(AssetsCenter.Instance.GetAssetsPath("UI/LoadingPanel.prefab")).Completed +=  (AsyncOperationHandle<GameObject> obj) =>
            {
                GameObject loadingPanel = obj.Result;
                lPanel = loadingPanel.GetComponent<LoadingPanel>();
                lPanel._versionInfo.gameObject.SetActive(false);
                lPanel.UpdateProcess(0);
                lPanel._loadingText.text =$"";
                Zion.Instance.uiCanvas.Open(lPanel.gameObject);
                MessageDispatcher.AddListener(Baidu.VR.Zion.Global.Message.Type.CORE_EVENT.ToString(), OnCoreEvent, true);
            };        
        }

        public override void OnDestroy()
        {
            // The listener is added in the same callback that sets lPanel, so a non-null panel
            // also means the subscription is live; if DelayCloseUI already tore down, this block
            // is skipped.
            if (lPanel)
            {
                Zion.Instance.uiCanvas.Close(lPanel.gameObject);
                UnityEngine.Object.Destroy(lPanel.gameObject);
                lPanel = null;
                MessageDispatcher.RemoveListener(Baidu.VR.Zion.Global.Message.Type.CORE_EVENT.ToString(), OnCoreEvent, true);
            }
            inputMode(true);
        }


        public void OnCoreEvent(IMessage rMessage)
        {
            // The cast throws if the message data is not a CoreEvent; other event kinds are
            // filtered by comparing against the enum name as a string.
            CoreEvent coreEvent = (CoreEvent) rMessage.Data;
            if (coreEvent.type == CoreEventType.SCENE_LOADING.ToString())
            {
                LoadSceneProgress((SceneLoading) coreEvent.data);
            }
        }

        private void LoadSceneProgress(SceneLoading loadSceneProgress)
        {
            switch (loadSceneProgress.status)
            {
                case SceneLoadingStatus.CREATE_PROGRESS:
                    if (lPanel)
                    {
                        lPanel.UpdateProcess(0);
                        lPanel._loadingText.text =$"下载中 {0}%";
                    }

                    break;
                case SceneLoadingStatus.UPDATE_PROGRESS:
                    if (lPanel)
                    {
                        lPanel.UpdateProcess(loadSceneProgress.progress);
                        // For example, progress 0.456 gives RoundToInt(45.6) = 46, shown as 46%.
                        lPanel._loadingText.text =$"下载中 {Mathf.RoundToInt(loadSceneProgress.progress * 100):D}%";
                    }

                    break;
                case SceneLoadingStatus.DOWNLOAD_COMPLETE:
                    if (lPanel)
                    {
                        lPanel.UpdateProcess(1);
                        lPanel._loadingText.text =$"下载完成 {100}%";
                    }

                    break;
                case SceneLoadingStatus.SCENE_LOADING:
                    if (lPanel)
                    {
                        // The allatro goes back to 0 because the load phase reports its own 0 to 1
                        // progress after the download phase.
                        lPanel.UpdateProcess(0);
                        lPanel._loadingText.text =$"加载中 {0}%";
                    }

                    break;
                case SceneLoadingStatus.LOADING_PROGRESS:
                    if (lPanel)
                    {
                        lPanel.UpdateProcess(loadSceneProgress.progress);
                        lPanel._loadingText.text =$"加载中 {Mathf.RoundToInt(loadSceneProgress.progress * 100):D}%";
                    }

                    break;
                case SceneLoadingStatus.LOADING_COMPLETE:
                    if (lPanel)
                    {
                        lPanel.UpdateProcess(1);
                        lPanel._loadingText.text =$"加载完成 {100}%";
                    }
                    // Runs only after loading has finished, so assets the previous scene no longer
                    // uses can be released before the panel closes.
                    Resources.UnloadUnusedAssets();
                    GC.Collect();
                    // The half-second delay keeps the 100% state visible before the panel
                    // disappears.
                    Singleton2<CoroutineZion>.Instance.StartCoroutine(DelayCloseUI());
                    break;
            }
        }


        IEnumerator DelayCloseUI()
        {
            yield return new WaitForSeconds(0.5f);
            // Null here when OnDestroy already closed the panel, so the close and the listener
            // removal never run twice.
            if (lPanel)
            {
                Zion.Instance.uiCanvas.Close(lPanel.gameObject);
                UnityEngine.Object.Destroy(lPanel.gameObject);
                lPanel = null;
                MessageDispatcher.RemoveListener(Baidu.VR.Zion.Global.Message.Type.CORE_EVENT.ToString(), OnCoreEvent, true);
            }
        }
    }
}
