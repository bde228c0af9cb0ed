/*
 * Runs the first-launch guide steps, each a CheckMainProcess that sets m_isDone once it is
 * finished. All three classes read the PlayerPrefs key "Course" in their constructors. A value of
 * 0 makes a step load its window prefab through Addressables, open it on Zion's uiCanvas and wait
 * for a callback from the window. Any other value completes the step at once. Guide 1 writes 2
 * when it is skipped, and guide 2 turns that 2 into 1, so a skip also passes the later guide
 * steps.
 */
using System;
using Baidu.VR.Zion.Global.Message;
using com.ootii.Messages;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Hotfix.Core;
using Hotfix.Custom.UI.BeginnerGuide;
using UnityEngine.ResourceManagement.AsyncOperations;
using Baidu.VR.Zion;

namespace Hotfix.Standard
{
    /// <summary>
    /// Plays the first guide window with speech. The step ends when the audio stops, the user
    /// confirms or the user skips.
    /// </summary>
    public class CheckGuide1Complete : CheckMainProcess
    {
        private baidu.VR.SpeechAsistant.AudioPlay audioPlay;
        private GameObject guideSpeechWindow;


        public CheckGuide1Complete() : base()
        {
            MessageDispatcher.AddListener(Baidu.VR.Zion.Internal.Message.Type.CORE_EVENT.ToString(), OnInternalCoreEvent, true);

            // A value of 1 or 2 means the guide was already taken or skipped, so no window is
            // loaded.
            if (PlayerPrefs.GetInt("Course", 0) == 0)
            {
                AssetsCenter assetCenter = Baidu.VR.Singleton2<AssetsCenter>.Instance;
                string path = assetCenter.GetAssetsPath("UI/BeginnerGuideWindow1.prefab");

                // The completion handler runs later. From then on only the window's callbacks and
                // TtsEnd set m_isDone.
                Addressables.InstantiateAsync(path).Completed += OnWindowLoadComplete;
            }
            else
            {
                m_isDone = true;
            }
        }

        /// <summary>
        /// Unregisters the same message type, handler and flag that the constructor registered.
        /// </summary>
        ~CheckGuide1Complete()
        {
            MessageDispatcher.RemoveListener(Baidu.VR.Zion.Internal.Message.Type.CORE_EVENT.ToString(), OnInternalCoreEvent, true);
        }

        /// <summary>
        /// Runs on AudioPlay.AudioStop, so the step finishes when the narration ends, even with no
        /// click.
        /// </summary>
        private void TtsEnd()
        {
            UnityEngine.Debug.Log("TtsEnd");

            m_isDone = true;
            // Unity's overloaded null check is also true once the window is destroyed. A close
            // through skip or confirm is therefore not repeated here.
            if (guideSpeechWindow != null)
            {
                Zion.Instance.uiCanvas.Close(guideSpeechWindow);
                UnityEngine.Object.Destroy(guideSpeechWindow);
            }
        }

        private void OnWindowLoadComplete(AsyncOperationHandle<GameObject> obj)
        {
            guideSpeechWindow = obj.Result;
            BeginnerGuideWindow com = guideSpeechWindow.GetXRComponent<BeginnerGuideWindow>();
            // A skip stores 2. When CheckGuide2Complete is built later, it sees the 2, rewrites it
            // to 1 and finishes without showing its window.
            com.onSkipGuideClick = () =>
            {
                PlayerPrefs.SetInt("Course", 2);
                m_isDone = true;
                if (guideSpeechWindow != null)
                {
                    Zion.Instance.uiCanvas.Close(guideSpeechWindow);
                    UnityEngine.Object.Destroy(guideSpeechWindow);
                }
            };


            // The stop handler is hooked up before the window opens, so the end of playback is
            // always caught.
            audioPlay = guideSpeechWindow.GetComponent<baidu.VR.SpeechAsistant.AudioPlay>();
            audioPlay.AudioStop += TtsEnd;

            Zion.Instance.uiCanvas.Open(guideSpeechWindow);

            // A confirm leaves "Course" untouched. It stays 0, and guide 2 still shows its window.
            com.onConfirmClick += () =>
            {
                m_isDone = true;
                if (guideSpeechWindow != null)
                {
                    Zion.Instance.uiCanvas.Close(guideSpeechWindow);
                    UnityEngine.Object.Destroy(guideSpeechWindow);
                }
            };
        }

        public void OnInternalCoreEvent(IMessage rMessage)
        {
            CoreEvent evt = (CoreEvent)rMessage.Data;
        }
    }

    /// <summary>
    /// Shows the second guide window, using a component that matches the current platform.
    /// </summary>
    public class CheckGuide2Complete : CheckMainProcess
    {

        public CheckGuide2Complete() : base()
        {
            // The value 2 comes only from a skip in guide 1. Rewriting it to 1 lets later steps
            // that test for 0, such as the Xiaodu check, pass too. The return keeps the 0 branch
            // below from running.
            if (PlayerPrefs.GetInt("Course", 0) == 2)
            {
                PlayerPrefs.SetInt("Course", 1);
                m_isDone = true;
                return;
            }

            if (PlayerPrefs.GetInt("Course", 0) == 0)
            {
                AssetsCenter assetCenter = Baidu.VR.Singleton2<AssetsCenter>.Instance;
                string path = assetCenter.GetAssetsPath("UI/BeginnerGuideWindow2.prefab");

                Addressables.InstantiateAsync(path).Completed += OnWindowLoadComplete;
            }
            else
            {
                m_isDone = true;
            }
        }
        private void OnWindowLoadComplete(AsyncOperationHandle<GameObject> obj)
        {
            GameObject go = obj.Result;
            // The VR branch does not write "Course" on completion. The value stays as it was, for
            // example 0 after a confirm in guide 1.
            if (DllMain.curPlatform == (int)PlatformType.VR)
            {
                BeginnerGuideVR comBeginnerGuideVR = go.GetXRComponent<BeginnerGuideVR>();
                Zion.Instance.uiCanvas.Open(go);
                comBeginnerGuideVR.onComplete += () =>
                {
                    m_isDone = true;
                    Zion.Instance.uiCanvas.Close(go);
                    UnityEngine.Object.Destroy(go);
                };
            }
            else if (DllMain.curPlatform == (int)PlatformType.Mobile ||
                     DllMain.curPlatform == (int)PlatformType.Water)
            {
                BeginnerGuideMobile comBeginnerGuideMobile = go.GetXRComponent<BeginnerGuideMobile>();
                Zion.Instance.uiCanvas.Open(go);
                comBeginnerGuideMobile.onComplete += () =>
                {
                    m_isDone = true;
                    PlayerPrefs.SetInt("Course", 1);
                    Zion.Instance.uiCanvas.Close(go);
                    UnityEngine.Object.Destroy(go);
                };
            }
            else if (DllMain.curPlatform == (int)PlatformType.StandTV ||
                DllMain.curPlatform == (int)PlatformType.PC)
            {
                BeginnerGuidePC comBeginnerGuidePC = go.GetXRComponent<BeginnerGuidePC>();
                Zion.Instance.uiCanvas.Open(go);
                comBeginnerGuidePC.onComplete += () =>
                {
                    m_isDone = true;
                    PlayerPrefs.SetInt("Course", 1);
                    Zion.Instance.uiCanvas.Close(go);
                    UnityEngine.Object.Destroy(go);
                };
            }
        }
    }

    /// <summary>
    /// Shows the voice assistant guide and, if the user agrees, asks the system for microphone
    /// access.
    /// </summary>
    public class CheckGuideXiaoduComplete : CheckMainProcess
    {
        public CheckGuideXiaoduComplete() : base()
        {
            if (PlayerPrefs.GetInt("Course", 0) == 0)
            {
                AssetsCenter assetCenter = Baidu.VR.Singleton2<AssetsCenter>.Instance;
                string path = assetCenter.GetAssetsPath("UI/XiaoduGuideWindow.prefab");
                Addressables.InstantiateAsync(path).Completed += OnWindowLoadComplete;
            }
            else
            {
                m_isDone = true;
            }
        }
        private void OnWindowLoadComplete(AsyncOperationHandle<GameObject> obj)
        {
            GameObject go = obj.Result;
            BeginnerGuideXiaodu com = go.GetXRComponent<BeginnerGuideXiaodu>();
            Zion.Instance.uiCanvas.Open(go);
            // On agree, the step finishes and the window is closed before the permission is
            // requested. The request's result is handled on its own through OnPermissionResult.
            com.OnAgreeOpenSysPermissions += () =>
            {
                m_isDone = true;
                PlayerPrefs.SetInt("Course", 1);
                Zion.Instance.uiCanvas.Close(go);
                UnityEngine.Object.Destroy(go);

                // The result listener is registered before the request is sent, so an answer that
                // arrives immediately is not missed.
                MessageDispatcher.AddListener(Baidu.VR.Zion.Internal.Message.Type.REQUEST_PERMISSION_RESULT.ToString(), OnPermissionResult, true);
                Baidu.VR.Singleton2<Baidu.VR.Zion.Internal.Core.Native.ZionDeviceInterface>.Instance.RequestPemission(new Baidu.VR.Zion.Internal.PermissionType[] { Baidu.VR.Zion.Internal.PermissionType.RECORD_AUDIO });
            };
            // On decline, the step completes the same way, but no permission request is made.
            com.OnNotAgreeOpenSysPermissions += () =>
            {
                m_isDone = true;
                PlayerPrefs.SetInt("Course", 1);
                Zion.Instance.uiCanvas.Close(go);
                UnityEngine.Object.Destroy(go);
            };
        }

        /// <summary>
        /// The system dialog answers here, after the request. The voice assistant starts only if
        /// access was granted, and it also needs a VoiceCheck instance, no guest logic and no cloud
        /// phone.
        /// </summary>
        private void OnPermissionResult(IMessage rMessage)
        {
            // Results for other permissions leave the listener registered, so it keeps waiting for
            // the RECORD_AUDIO answer.
            if (((Baidu.VR.Zion.Internal.PermissionResultData)rMessage.Data).permissionType != Baidu.VR.Zion.Internal.PermissionType.RECORD_AUDIO)
            {
                return;
            }
            MessageDispatcher.RemoveListener(Baidu.VR.Zion.Internal.Message.Type.REQUEST_PERMISSION_RESULT.ToString(), OnPermissionResult, true);
            // The granted state is read back from the device interface rather than taken from the
            // message payload.
            bool haspermission = Baidu.VR.Singleton2<Baidu.VR.Zion.Internal.Core.Native.ZionDeviceInterface>.Instance.HasUserAuthorizedPermission(Baidu.VR.Zion.Internal.PermissionType.RECORD_AUDIO);
            if (haspermission && Baidu.VR.Singleton2<VoiceCheck>.Instance && !GuestLogic.NeedGuestLogic && !Baidu.VR.Singleton2<ClientManager>.Instance.CloudPhone)
            {
                Baidu.VR.Singleton2<VoiceCheck>.Instance.StartXiaodu();
            }
        }
    }
}
