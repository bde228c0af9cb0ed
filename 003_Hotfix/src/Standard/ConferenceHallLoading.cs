/*
 * Bridges a scene load into or out of a meeting area. Start turns input off and puts the player at
 * the origin facing forward. It then calls PrepareExit or PrepareEnter on SceneMeetingTransfer by
 * DllMain.isExitWigwam and listens for core events. Exit completes the transfer when a
 * SCENE_LOADING event reports LOADING_COMPLETE or when the object is destroyed.
 */
using com.ootii.Messages;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using LitJson;
using Baidu.VR.Zion;
using Baidu.VR.Zion.Global.Message;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using UnityEngine.Events;
using Type = Baidu.VR.Zion.Global.Message.Type;
using Hotfix.DeveloperTool;

namespace Hotfix.Standard
{
    internal class ConferenceHallLoading : StandardXRBehaviour
    {
        /// <summary>
        /// Exit is reached from both loading completion and OnDestroy, and this flag makes it run
        /// only once.
        /// </summary>
        private bool exit;

        public override void Start()
        {
            inputMode(false);

            SetPlayerFeetAndLookDir(Vector3.zero, Vector3.forward);
            if (DllMain.isExitWigwam)
            {
                BigWorld.Scene.SceneMeetingTransfer.Get().PrepareExit();
            }
            else
            {
                BigWorld.Scene.SceneMeetingTransfer.Get().PrepareEnter();
            }

            MessageDispatcher.AddListener(Type.CORE_EVENT.ToString(), OnCoreEvent, true);
        }

        public override void OnDestroy()
        {
            Exit();
            inputMode(true);
        }

        public void OnCoreEvent(IMessage rMessage)
        {
            // A direct cast, so data on CORE_EVENT that is not a CoreEvent throws
            // InvalidCastException.
            var rEvent = (CoreEvent)rMessage.Data;
            if (CoreEventType.SCENE_LOADING.ToString() == rEvent.type)
            {
                LoadSceneProgress((SceneLoading)rEvent.data);
            }
        }

        private void LoadSceneProgress(SceneLoading loadSceneProgress)
        {
            switch (loadSceneProgress.status)
            {
                case SceneLoadingStatus.LOADING_COMPLETE:
                    Exit();
                    Resources.UnloadUnusedAssets();
                    GC.Collect();
                    break;
                default:
                    break;
            }
        }

        private void Exit()
        {
            if (exit) return;
            exit = true;

            // On the exit path, CompleteExit runs and the flag is cleared; CompleteEnter is called
            // afterward on both paths.
            if (DllMain.isExitWigwam)
            {
                BigWorld.Scene.SceneMeetingTransfer.Get().CompleteExit();
                DllMain.isExitWigwam = false;
            }

            BigWorld.Scene.SceneMeetingTransfer.Get().CompleteEnter();
            MessageDispatcher.RemoveListener(Type.CORE_EVENT.ToString(), OnCoreEvent, true);
        }

    }
}
