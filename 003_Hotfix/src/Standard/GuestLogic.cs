/*
 * Runs the guest-mode step of the main process: each frame, Update keeps a player collider at the
 * player's feet and, on VR, turns a controller button release into a "StopGusetLogic" message
 * while NeedGuestLogic is set. The message loads a prompt window. Confirm starts a new CheckLogin
 * and sets the inherited m_isDone flag, while cancel only closes the prompt. The endUIShowing flag
 * keeps more than one prompt from opening at a time. Dispose removes the message listener, clears
 * GlobalData's Me and destroys the objects held in its fields.
 */
using static Hotfix.Standard.Balcony;
using Baidu.VR;
using Baidu.VR.Zion;
using com.ootii.Messages;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;

namespace Hotfix.Standard
{
    class GuestLogic: CheckMainProcess
    {
        /// <summary>
        /// Static, so one value covers every instance; UpdateVRMenu sends the stop message only
        /// while this is true.
        /// </summary>
        public static bool NeedGuestLogic;
        private GameObject playerColliderObj;
        private const float PLAYER_HEAD_HEIGHT = 1.6f;
        GameObject AvatarSettingGo;
        NetworkAvatar networkAvatar;
        public GuestLogic() : base()
        {
            // The listener is registered per instance and removed by Dispose; DllMain makes one
            // instance and keeps it for the later guest logins of the session.
            MessageDispatcher.AddListener("StopGusetLogic", OnStopGusetLogic);
        }

        /// <summary>
        /// The dispatcher holds the listener, so the finalizer cannot run before Dispose removes it.
        /// </summary>
        ~GuestLogic()
        {
            MessageDispatcher.RemoveListener("StopGusetLogic", OnStopGusetLogic);
        }

        /// <summary>
        /// Set when the prompt load starts and cleared by either button, so stop messages that
        /// arrive while the prompt is loading or open are ignored; two button releases on two
        /// frames still give one prompt.
        /// </summary>
        private bool endUIShowing = false;
        private void OnStopGusetLogic(IMessage rMessage)
        {
            if (!endUIShowing)
            {
                endUIShowing = true;
                // Instantiation is asynchronous, so the window is set up in
                // OnRetainingLoadComplete once the instance exists.
                InternalAddressable.InstantiateAsync(Singleton2<AssetsCenter>.Instance.GetAssetsPath("UI/ServiceRetaining.prefab"), instantiateInWorldSpace: false).Completed += OnRetainingLoadComplete;
            }
        }

        private void OnRetainingLoadComplete(AsyncOperationHandle<GameObject> obj)
        {
            GameObject retainingObj = obj.Result;
            Baidu.Zion.Internal.UI.CommonRemindWindow commonRemindWindow = retainingObj.GetComponent<Baidu.Zion.Internal.UI.CommonRemindWindow>();
            // Fills the one-button window with fixed title, message and two button labels.
            commonRemindWindow.Init("探索邀请", "希壤世界还有更多精彩场景和玩法在等着你，登录注册，开启属于⾃⼰的全新旅程吧！", Baidu.Zion.Internal.UI.RemindWindowType.OneButton, "再看看", "登录/注册");
            Zion.Instance.uiCanvas.Open(retainingObj);
            commonRemindWindow.onConfirmClick.AddListener(() =>
            {
                Zion.Instance.uiCanvas.Close(retainingObj);

                // Confirm hands control to a new CheckLogin and raises the inherited m_isDone
                // flag.
                new CheckLogin();
                m_isDone = true;
                endUIShowing = false;
            });
            // Cancel leaves the guest in this mode; clearing the guard lets a later stop message
            // show the prompt again.
            commonRemindWindow.onCancelClick.AddListener(() =>
            {
                Zion.Instance.uiCanvas.Close(retainingObj);
                endUIShowing = false;
            });
        }

        GameObject mainUIObject;
        PlayerJoystickController playerJoystickController;
        /// <summary>
        /// Loads and opens the main panel, then adds a PlayerJoystickController to the player; only
        /// on mobile and PC Windows is the panel's Joystick bound as its move joystick.
        /// </summary>
        void InitMainUIPhone()
        {
            InternalAddressable.InstantiateAsync(Singleton2<AssetsCenter>.Instance.GetAssetsPath("UI/MainUIPanel.prefab"), instantiateInWorldSpace: false).Completed += (AsyncOperationHandle<GameObject> obj) =>
            {
                mainUIObject = obj.Result;
                Zion.Instance.uiCanvas.Open(mainUIObject);
                playerJoystickController = Singleton2<Player>.Instance.gameObject.AddComponent<PlayerJoystickController>();
                if (DllMain.curPlatform == DllMain.PLATFORM_MOBILE || DllMain.curPlatform == DllMain.PLATFORM_PCWIN)
                {
                    Joystick joystick = mainUIObject.GetComponentInChildren<Joystick>();
                    playerJoystickController.moveJoystick = joystick;
                }

            };
        }

        MonoBehaviour curBindler;
        /// <summary>
        /// Each object is destroyed only if its field is set, so this works whatever was created;
        /// for curBindler only that component is destroyed, while for networkAvatar its whole
        /// GameObject goes.
        /// </summary>
        public void Dispose()
        {
            MessageDispatcher.RemoveListener("StopGusetLogic", OnStopGusetLogic);
            Singleton<GlobalData>.Instance.Me = null;
            if (playerColliderObj != null)
            {
                GameObject.Destroy(playerColliderObj);
            }
            if (AvatarSettingGo != null)
            {
                GameObject.Destroy(AvatarSettingGo);
            }
            if (networkAvatar != null)
            {
                GameObject.Destroy(networkAvatar.gameObject);
            }
            if (curBindler != null)
            {
                GameObject.Destroy(curBindler);
            }
            if (mainUIObject != null)
            {
                GameObject.Destroy(mainUIObject);
            }
        }


        /// <summary>
        /// Runs once per frame: collider follow first, then the VR button check.
        /// </summary>
        public override void Update()
        {
            UpdatePlayerColliderPos();
            UpdateVRMenu();
        }

        void UpdatePlayerColliderPos()
        {
            if (playerColliderObj != null)
            {
                playerColliderObj.transform.position = Singleton2<Player>.Instance.feetPositionGuess;
            }
        }
        void UpdateVRMenu()
        {
            if (DllMain.curPlatform == DllMain.PLATFORM_VR)
            {
                // True when the left hand exists and App or Trigger was released this frame, or
                // the right hand exists and A or B was released; GetButtonUp reports only the
                // release frame, so holding a button sends one message.
                if ((Singleton2<Player>.Instance.leftHand != null &&
                    (Singleton2<MotionController>.Instance.GetButtonUp(KeyEnums.AppButton) || Singleton2<MotionController>.Instance.GetButtonUp(KeyEnums.Trigger))) ||
                     (Singleton2<Player>.Instance.rightHand != null &&
                     (Singleton2<MotionController>.Instance.GetButtonUp(KeyEnums.ABtn) || Singleton2<MotionController>.Instance.GetButtonUp(KeyEnums.BBtn))))
                {
                    if (NeedGuestLogic)
                    {
                        MessageDispatcher.SendMessage("StopGusetLogic", 0f);
                    }
                }
            }
        }
    }
}
