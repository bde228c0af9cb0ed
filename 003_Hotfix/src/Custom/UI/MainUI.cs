/*
 * Drives the main HUD panel: it registers the panel with UIManager and shows or hides its status
 * bar, mini map and phone controls in response to dispatcher messages. It also handles taps on
 * avatars. On platforms 2 to 5, a click on the blocker panel raycasts from the third-person camera
 * under the mouse. Hitting a NetworkAvatar either stops guest logic or opens an AvatarMutePin for
 * that avatar, while a miss closes the pin. An open pin closes itself after a countdown kept in
 * static fields, which ShowTimeExtraTime can extend.
 */
using System;
using Baidu.VR;
using Baidu.VR.Zion;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using Baidu.VR.Zion.Internal.Message;
using com.ootii.Messages;
using Hotfix.Core;
using System.Collections;
using Hotfix.Standard;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Hotfix.Custom.UI
{
    internal class MainUI : XRBehaviour
    {
        private UIClickHandler HitAvatarBlockerPanel;

        private AvatarMutePin avatarMutePin;
        
        /// <summary>
        /// Static, so the countdown and the generation number are shared by every MainUI instance
        /// and by the static ShowTimeExtraTime.
        /// </summary>
        private static int globalCountDownTime = 0;

        private static int autoCloseGeneration = 0;

        private NetworkAvatar hittedAvatar;
        public override void Awake()
        {
			// This fixed name is also the key UIManager stores the panel under.
			BaseMono.gameObject.name = "MainUIPanel";
			UIManager.Instance.AddPanel(BaseMono.gameObject.name, BaseMono.gameObject);
            
            HitAvatarBlockerPanel = BaseMono.ExtralDatas[0].parama.GetComponent<UIClickHandler>();
            HitAvatarBlockerPanel.onClick += UpdateHitAvatar;
            
            MessageDispatcher.AddListener(CoreEventType.HIDE_JOYSTIC.ToString(), hideJoystick);
            MessageDispatcher.AddListener(CoreEventType.SHOW_JOYSTIC.ToString(), showJoystick);
            MessageDispatcher.AddListener(CoreEventType.HIDE_MAIN_UI.ToString(), hideMainUI);
            MessageDispatcher.AddListener(CoreEventType.SHOW_MAIN_UI.ToString(), showMainUI);
            
            // Violation notice messages reuse the same hide and show handlers as the main UI
            // messages.
            MessageDispatcher.AddListener(CoreEventType.HIDE_VIOLATION_NOTICE_MAIN_UI.ToString(), hideMainUI);
            MessageDispatcher.AddListener(CoreEventType.SHOW_VIOLATION_NOTICE_MAIN_UI.ToString(), showMainUI);
            
            avatarMutePin = BaseMono.ExtralDatas[1].parama.GetXRComponent<AvatarMutePin>();
            // The pin's closePin action hides the pin's whole object.
            avatarMutePin.closePin = new Action(() =>
            {
                avatarMutePin.BaseMono.gameObject.SetActive(false);
            });
            avatarMutePin.BaseMono.gameObject.SetActive(false);
            
        }

        private void UpdateHitAvatar(PointerEventData eventData)
        {
            if (DllMain.curPlatform == 2 || DllMain.curPlatform == 3 || DllMain.curPlatform == 4 || DllMain.curPlatform == 5)
            {
                RaycastHit hit;
                // Raycasts from the third-person camera at the mouse position;
                // GetComponentInParent also finds an avatar above a child collider.
                if (Physics.Raycast(Player.Instance.GetComponent<PlayerThirdCamera>().GetThirdCamera().ScreenPointToRay(Input.mousePosition), out hit))
                {
                    hittedAvatar = hit.transform.GetComponentInParent<NetworkAvatar>();
                }
                
                // hittedAvatar is cleared after each use, so a tap on nothing, or on something
                // with no NetworkAvatar above it, takes the close branch.
                if (hittedAvatar != null)
                {
                    if (GuestLogic.NeedGuestLogic)
                    {
                        // In guest mode a tapped avatar opens no pin; only the StopGusetLogic
                        // message is sent.
                        MessageDispatcher.SendMessage("StopGusetLogic" , 0);
                        hittedAvatar = null;
                    }
                    else
                    {
                        MessageDispatcher.SendMessageData("OnTouchAvatar", hittedAvatar, 0f);
                        avatarMutePin.BaseMono.gameObject.SetActive(true);
                        avatarMutePin.Open(hittedAvatar);
                        // Each tap starts another coroutine on one static countdown; a new tap
                        // resets the time and earlier coroutines stop counting.
                        CoroutineZion.Instance.StartCoroutine(WaitForAutoCloseAvatarMutePin(5));
                        hittedAvatar = null;
                    }
                }
                else
                {
                    avatarMutePin.BaseMono.gameObject.SetActive(false);
                    avatarMutePin.Close();
                }
            }
        }
        
        public static void ShowTimeExtraTime()
        {
            // Adds to whatever time remains, so 3 s left becomes 8 s; with no countdown running,
            // the next start overwrites the value.
            globalCountDownTime +=5;
        }
        
        IEnumerator WaitForAutoCloseAvatarMutePin(int waitTime = 10)
        {
            // Each run takes a new generation number and checks it after every one-second wait, so
            // only the newest run can reach Close.
            int generation = ++autoCloseGeneration;
            // Without an extension the loop makes waitTime one-second waits, so 5 closes the pin
            // after about five seconds.
            globalCountDownTime = waitTime;
            while (globalCountDownTime>0)
            {
                yield return new WaitForSeconds(1);
                if (generation != autoCloseGeneration) yield break;
                globalCountDownTime--;
            }
            // Only the newest countdown gets here; it closes the pin and drops any stored avatar.
            avatarMutePin.Close();
            hittedAvatar = null;
        }
        
        public void showJoystick(com.ootii.Messages.IMessage rMessage)
        {
            // The PhoneOperationWindow child is toggled only on iOS and Android.
            if (DllMain.curPlatform == PlatformPath.IOS || DllMain.curPlatform == PlatformPath.ANDROID)
            {
                BaseMono.transform.Find("PhoneOperationWindow").gameObject.SetActive(true);
            }
        }

        public void hideJoystick(com.ootii.Messages.IMessage rMessage)
        {
            if (DllMain.curPlatform == PlatformPath.IOS || DllMain.curPlatform == PlatformPath.ANDROID)
            {
                BaseMono.transform.Find("PhoneOperationWindow").gameObject.SetActive(false);
            }
        }
        
        public void showMainUI(com.ootii.Messages.IMessage rMessage)
        {
            // Child objects are looked up by name on every call, so renaming them in the panel
            // breaks these handlers.
            BaseMono.transform.Find("StatusAllatro").gameObject.SetActive(true);
            BaseMono.transform.Find("MiniMap").gameObject.SetActive(true);
            if (DllMain.curPlatform == PlatformPath.IOS || DllMain.curPlatform == PlatformPath.ANDROID)
            {
                BaseMono.transform.Find("PhoneOperationWindow").gameObject.SetActive(true);
            }
        }

        public void hideMainUI(com.ootii.Messages.IMessage rMessage)
        {
            BaseMono.transform.Find("StatusAllatro").gameObject.SetActive(false);
            BaseMono.transform.Find("MiniMap").gameObject.SetActive(false);
            if (DllMain.curPlatform == PlatformPath.IOS || DllMain.curPlatform == PlatformPath.ANDROID)
            {
                BaseMono.transform.Find("PhoneOperationWindow").gameObject.SetActive(false);
            }
        }
    }
}
