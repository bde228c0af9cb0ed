/*
 * Runs the wigwam screen's buttons and panels. It picks each control out of the extra data by
 * position, wires the buttons to a WigwamController, and switches between the normal panel and the
 * single (immersive) panel. Init must run before any button click or core event, because those
 * handlers call m_controller. Exit sends a "#leaveScn" scene-change request, and a skybox-data
 * core event tells the controller to exit the wigwam.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Baidu.VR.Zion;
using Baidu.VR.Zion.Global.Message;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using com.ootii.Messages;
using Hotfix.Standard;
using Hotfix.Standard.Wigwam;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using MessageType = Baidu.VR.Zion.Global.Message.Type;

namespace Hotfix.Standard
{
    public class WigwamMainUI : XRBehaviour
    {
        private Button ClosedModeButton;
        private GameObject CloseModeTips;
        private Button ExitButton;

        private GameObject SingleModeUi;
        private GameObject NormalModeUi;
        private WigwamKind wigwamMode;
        private WigwamController m_controller;
        private Button ExitVRSingleButton;
        /// <summary>
        /// Only assigned when the platform is not VR, so it stays null on VR.
        /// </summary>
        private RawImage m_RawImage;

        public override void Awake()
        {
            // ExtralDatas is read by fixed position: 0 close-mode button, 1 exit button, 2 tips, 3
            // normal panel, 4 single panel, 5 exit-single button. Reordering these entries in the
            // scene data breaks the lookups.
            ClosedModeButton = BaseMono.ExtralDatas[0].parama.GetComponent<Button>();
            ExitButton = BaseMono.ExtralDatas[1].parama.GetComponent<Button>();
            CloseModeTips = BaseMono.ExtralDatas[2].parama.gameObject;
            NormalModeUi = BaseMono.ExtralDatas[3].parama.gameObject;
            SingleModeUi = BaseMono.ExtralDatas[4].parama.gameObject;
            ExitVRSingleButton = BaseMono.ExtralDatas[5].parama.GetComponent<Button>();

            // The tip hides five seconds after Awake. The coroutine runs on the shared
            // CoroutineZion instance, not on this behaviour.
            CoroutineZion.Instance.StartCoroutine(CloseTips());

            if (DllMain.curPlatform != PlatformPath.VR)
            {
                m_RawImage = SingleModeUi.GetComponent<RawImage>();
            }

            MessageDispatcher.AddListener(MessageType.CORE_EVENT.ToString(), OnCoreEvent);
            ClosedModeButton.onClick.AddListener(() =>
            {
                // For the Part kind, this button calls EnterSingleMode(false) instead of toggling
                // close mode.
                if (wigwamMode == WigwamKind.Part)
                {
                    m_controller.EnterSingleMode(false);
                }
                else
                {
                    m_controller.EnterOrExitCloseMode();
                }
            });
            ExitButton.onClick.AddListener(() =>
            {
                var sync = new SyncObject();
                sync.cmd = "#leaveScn";
                // The scene-change handler reports the result through this callback, passing an
                // error code and a message.
                sync.response = ExitWigwam;
                MessageDispatcher.SendMessageData(MessageType.SceneChange.ToString(), sync, 0);
            });

            ExitVRSingleButton.onClick.AddListener(() => { m_controller.ExitSingleMode(); });
        }

        private IEnumerator CloseTips()
        {
            yield return new WaitForSeconds(5);
            CloseModeTips.SetActive(false);
        }

        private void OnCoreEvent(IMessage msg)
        {
            // Core events of any other type are ignored.
            var coreEvent = (CoreEvent) (msg.Data);
            if (coreEvent.type == CoreEventType.SkyboxData.ToString())
            {
                m_controller.ExitWigwam();
            }
        }

        public override void OnDestroy()
        {
            MessageDispatcher.RemoveListener(MessageType.CORE_EVENT.ToString(), OnCoreEvent);
        }

        private void ExitWigwam(NetworkErrorCode code, string ms)
        {
            if (code == NetworkErrorCode.OP_DONE)
            {
                Debug.Log("Exit Wigwam.....");
            }
        }

        private IEnumerator ShowTips()
        {
            yield return new WaitForSeconds(6);
            CloseModeTips.SetActive(false);
        }

        public void SwitchMode(WigwamMode wigwamMode, bool force = false)
        {
            // Forcing restores the normal layout with the close-mode button hidden, whatever mode
            // is passed in.
            if (force)
            {
                SingleModeUi.SetActive(false);
                NormalModeUi.SetActive(true);
                ExitButton.gameObject.SetActive(true);
                ClosedModeButton.gameObject.SetActive(false);
            }
            else
            {
                // Immerse only swaps the panels and leaves the button visibility as it was.
                if (wigwamMode == WigwamMode.Immerse)
                {
                    SingleModeUi.SetActive(true);
                    NormalModeUi.SetActive(false);
                }
                else
                {
                    NormalModeUi.SetActive(true);
                    ExitButton.gameObject.SetActive(true);
                    ClosedModeButton.gameObject.SetActive(true);
                    SingleModeUi.SetActive(false);
                }
            }
        }

        public void Init(WigwamKind wigwamKind, WigwamController controller)
        {
            m_controller = controller;
            // The close-mode button is hidden for the Part kind and shown for every other kind.
            if (wigwamKind == WigwamKind.Part)
            {
                ClosedModeButton.gameObject.SetActive(false);
            }
            else
            {
                ClosedModeButton.gameObject.SetActive(true);
            }
        }

        public void SetRenderTexture(Texture2D texture)
        {
            // This relies on m_RawImage, which Awake only looks up on a non-VR platform.
            m_RawImage.texture = texture;
        }
    }
}
