/*
 * Shows the welcome speech window and waits until the user chooses either to log in or to look
 * around. The window is loaded asynchronously from the constructor. Once it is loaded, each string
 * completed by its AudioTTS component replaces the window's text. Both choices mark the wait done,
 * then close and destroy the window.
 */
using baidu.VR.SpeechAsistant;
using Baidu.VR;
using Baidu.VR.Zion.Global;
using Hotfix.Core;
using Hotfix.Custom.UI.WelcomeSpeech;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.Video;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;

namespace Hotfix.Standard
{
    // 欢迎
    public class CheckWelcome : CheckMainProcess
    {
        private AudioPlay audioPlay;
        private GameObject welcomeWindow;
        /// <summary>
        /// Stays false on the login path and becomes true only through the look-around button, so a
        /// caller can read it after its yield on this object returns.
        /// </summary>
        public bool confirmLookAround;
        
        public CheckWelcome()
        {
            var task = InternalAddressable.LoadAssetAsync<GameObject>(Singleton2<AssetsCenter>.Instance.GetAssetsPath("UI/WelcomeSpeechWindow.prefab"));
            task.Completed += OnWindowLoadComplete;
        }
        

        ~CheckWelcome()
        {
        }


        // 窗口加载完成
        private void OnWindowLoadComplete(AsyncOperationHandle<GameObject> obj)
        {
            welcomeWindow = GameObject.Instantiate(obj.Result);
            var welcomeSpeechWindow = welcomeWindow.GetXRComponent<WelcomeSpeechWindow>();
            var tts =  welcomeWindow.GetComponent<AudioTTS>();
            tts.OnTTSStringComplete = (txt) =>
            {
                welcomeSpeechWindow.SetText(txt);
            };
            Zion.Instance.uiCanvas.Open(welcomeWindow);
            
            // 点击「确定登录」
            welcomeSpeechWindow.onConfirmLogin += () =>
            {
                m_isDone = true;
                Zion.Instance.uiCanvas.Close(welcomeWindow);
                GameObject.Destroy(welcomeWindow);
            };
            
            // 点击「先逛逛」
            welcomeSpeechWindow.onConfirmLookAround += () =>
            {
                // Set before m_isDone so the flag is already true when the waiting caller resumes.
                confirmLookAround = true;
                m_isDone = true;
                Zion.Instance.uiCanvas.Close(welcomeWindow);
                GameObject.Destroy(welcomeWindow);
            };
        }
    }
}
