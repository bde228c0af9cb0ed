using Baidu.VR;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using com.ootii.Messages;
using UnityEngine;
using UnityEngine.ResourceManagement.AsyncOperations;
using CoreEvent = Baidu.VR.Zion.Global.Message.CoreEvent;
using CoreEventType = Baidu.VR.Zion.Internal.Message.CoreEventType;
using MessageType = Baidu.VR.Zion.Internal.Message.Type;

namespace Hotfix.Standard
{
    /// <summary>
    /// Lives across scenes from start-up (DllMain.InitMainLogic). Once the player has entered a world
    /// space and no onboarding guide is running, it puts up the main UI once: the bracelet and the radio
    /// on the VR headset, else the MainUIPanel HUD with the move joystick on phones and Windows.
    /// </summary>
    public class MainLogic : XRBehaviour
    {
        /// <summary>
        /// Set while the onboarding guides run (Balcony), so the main UI waits for "AllGuideComplete".
        /// </summary>
        public static bool waitInitMainUI = false;

        private bool enteredWorld;
        private bool mainUIInited;

        public override void Awake()
        {
            UnityEngine.Object.DontDestroyOnLoad(BaseMono.gameObject);
            MessageDispatcher.AddListener("AllGuideComplete", OnAllGuideComplete);
            MessageDispatcher.AddListener(MessageType.CORE_EVENT.ToString(), OnInternalCoreEvent, true);
        }

        public override void OnDestroy()
        {
            MessageDispatcher.RemoveListener("AllGuideComplete", OnAllGuideComplete);
            MessageDispatcher.RemoveListener(MessageType.CORE_EVENT.ToString(), OnInternalCoreEvent, true);
        }

        private void OnAllGuideComplete(IMessage rMessage)
        {
            waitInitMainUI = false;
        }

        private void OnInternalCoreEvent(IMessage rMessage)
        {
            CoreEvent msg = rMessage.Data as CoreEvent;
            // A login starts with no guides running: a restart cut off the ones it interrupted (Balcony sets the flag again).
            if (msg != null && msg.type == CoreEventType.LOGIN.ToString()) waitInitMainUI = false;
            if (msg != null && msg.type == CoreEventType.ENTER_WORLD_SPACE_SUCCESSED.ToString())
            {
                enteredWorld = true;
                // A restart closed every UI (ENTER_ROOM_*): the HUD comes back with the world.
                UIManager.Instance.OpenPanel("MainUIPanel");
            }
        }

        public override void Update()
        {
            if (enteredWorld && !waitInitMainUI && !mainUIInited)
            {
                mainUIInited = true;
                InitMainUI();
            }
        }

        private void InitMainUI()
        {
            if (DllMain.curPlatform == DllMain.PLATFORM_VR)
            {
                DllMain.InitBraceletModel();
                // The headset has no HUD radio button (StatusAllatro opens the radio there): the radio
                // starts with the bracelet, whose menu shows its state.
                RadioManager.Instance.Open();
                return;
            }
            InternalAddressable.InstantiateAsync(AssetsCenter.Instance.GetAssetsPath("UI/MainUIPanel.prefab"), instantiateInWorldSpace: false).Completed += (AsyncOperationHandle<GameObject> obj) =>
            {
                GameObject mainUIObject = obj.Result;
                Zion.Instance.uiCanvas.Open(mainUIObject);
                PlayerJoystickController playerJoystickController = Player.Instance.GetComponent<PlayerJoystickController>();
                if (playerJoystickController == null)
                {
                    playerJoystickController = Player.Instance.gameObject.AddComponent<PlayerJoystickController>();
                }
                if (DllMain.curPlatform == DllMain.PLATFORM_MOBILE || DllMain.curPlatform == DllMain.PLATFORM_PCWIN)
                {
                    playerJoystickController.moveJoystick = mainUIObject.GetComponentInChildren<Joystick>();
                }
            };
        }
    }
}
