/*
 * Keeps a world-space canvas in front of the headset and routes UI objects to panel, window or
 * tips containers. Awake takes the three containers from the host's extra data and builds one
 * manager for panels and one for windows. Update holds the canvas at head height and, on VR,
 * re-places it once per second when the user has moved far enough. Open places the canvas and
 * keyboard before the first UI appears, then dispatches by uiMode; Close dispatches the same way.
 */
using System;
using Baidu.VR;
using Baidu.VR.IME.Keyboard;
using Baidu.VR.Standard.UI;
using Baidu.VR.Zion.Global.Event.UI;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using DG.Tweening;
using Hotfix.Standard.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Hotfix.Standard.UI
{
    public class UICanvas : XRBehaviour
    {
        public Transform panelTrans;
        public Transform windowTrans;
        public Transform tipsTrans;

        float passTime = 0;

        private WindowManager _windowManager;
        private PanelManager _panelManager;

        private Canvas _canvas;

        private const float UI_HEIGHT = 0f; //  ui距离地面的固定高度
        private const float UI_FAR = 3f; //  ui距离hmd的距离
        private const float UI_FOLLOW_TIME = 1f;//  ui更新时间
        private const float DISTANCE = 2f; //  ui触发跟随的最小距离

        /// <summary>
        /// Half the canvas RectTransform width, set in Awake; being static, it holds the value from
        /// the last canvas to wake.
        /// </summary>
        public static float canvasW;
        private Camera m_uiCamera;

        public Camera UICamera => m_uiCamera;

        public static Action OnWiondowClick;

        public override void Awake()
        {
            // The order of extra data matters: index 0 is the panel container, 1 the window
            // container and 2 the tips container.
            panelTrans = BaseMono.ExtralDatas[0].parama;
            windowTrans = BaseMono.ExtralDatas[1].parama;
            tipsTrans = BaseMono.ExtralDatas[2].parama;
            _windowManager = new WindowManager(windowTrans);
            _panelManager = new PanelManager(panelTrans);
            _canvas = BaseMono.GetComponent<Canvas>();
            canvasW = BaseMono.GetComponent<RectTransform>().sizeDelta.x / 2;
        }

        void MoveUI()
        {
            // The headset rotation is cut to yaw only for a moment so forward lies flat; the
            // canvas spot is 3 units ahead and the look-at point 6 units ahead, so after LookAt
            // the canvas faces away from the user. The original angles are restored because this
            // writes to the live headset transform.
            Transform hmdTransform = Player.Instance.hmdTransform;
            var eulerAngles = hmdTransform.eulerAngles;
            hmdTransform.eulerAngles = new Vector3(0, hmdTransform.rotation.eulerAngles.y, 0);
            Vector3 canvasPos = hmdTransform.position + hmdTransform.forward * UI_FAR;
            Vector3 lookAtPos = hmdTransform.position + hmdTransform.forward * UI_FAR * 2;
            hmdTransform.eulerAngles = eulerAngles;
            // Moves only when the target spot is at least 2 units from the current position, so
            // small head movements leave the canvas still.
            if (Vector3.Distance(new Vector3(canvasPos.x, hmdTransform.position.y - UI_HEIGHT, canvasPos.z),
                    BaseMono.transform.position) >= DISTANCE)
            {
                BaseMono.transform.position = canvasPos;
                BaseMono.transform.LookAt(lookAtPos);
                BaseMono.transform.position =
                    new Vector3(canvasPos.x, hmdTransform.position.y - UI_HEIGHT, canvasPos.z);
            }
        }

        public override void Update()
        {
            Transform hmdTransform = Player.Instance.hmdTransform;
            BaseMono.transform.position = new Vector3(BaseMono.transform.position.x,
                hmdTransform.position.y - UI_HEIGHT, BaseMono.transform.position.z);

            // PC和3D_VideoPlayer下UI位置不跟随HMD
            if (DllMain.curPlatform == PlatformPath.VR)
            {
                // At a frame time of 0.016 s, about 63 frames pass before MoveUI runs; any time
                // beyond the second is dropped when passTime resets.
                passTime += Time.deltaTime;
                if (passTime >= UI_FOLLOW_TIME)
                {
                    passTime = 0;
                    MoveUI();
                }
            }
        }

        public override bool OnUIEventListener(string EventType, GameObject go)
        {
            // Both branches report false; only a "Window" event fires the static OnWiondowClick
            // callback.
            if (EventType == "Window")
            {
                OnWiondowClick?.Invoke();
                return false;
            }
            else
            {
                return false;
            }
        }

        public void Open(Transform trans)
        {
            ZionBaseUI ui = trans.GetComponent<ZionBaseUI>();
            if (ui != null)
                Open(ui);
        }

        public void Open(GameObject go)
        {
            ZionBaseUI ui = go.GetComponent<ZionBaseUI>();
            if (ui != null)
                Open(ui);
        }

        public void Close(GameObject go)
        {
            ZionBaseUI ui = go.GetComponent<ZionBaseUI>();
            if (ui != null)
                Close(ui);
        }

        public void Close(Transform trans)
        {
            ZionBaseUI ui = trans.GetComponent<ZionBaseUI>();
            if (ui != null)
                Close(ui);
        }

        public void CloseAllUI()
        {
            _windowManager.CloseAll();
            _panelManager.CloseAll();
        }

        public void Open(ZionBaseUI ui)
        {
            // Placement happens only when DllMain.curPlatform is 1 and no window or panel is open,
            // so later UIs open at the current canvas spot.
            if (DllMain.curPlatform == 1
                && _windowManager.WindowCount == 0 && _panelManager.PanelCount == 0)
            {
                // 以水平方向ui到头显的距离固定
                Transform hmdTransform = Player.Instance.hmdTransform;

                Vector3 eulerAngles = hmdTransform.eulerAngles;
                hmdTransform.eulerAngles = new Vector3(0, hmdTransform.rotation.eulerAngles.y, 0);
                Vector3 canvasPos = hmdTransform.position + hmdTransform.forward * UI_FAR;
                Vector3 lookAtPos = hmdTransform.position + hmdTransform.forward * UI_FAR * 2;
                hmdTransform.eulerAngles = eulerAngles;
                BaseMono.transform.position = canvasPos;
                BaseMono.transform.LookAt(lookAtPos);
                BaseMono.transform.position =
                    new Vector3(canvasPos.x, hmdTransform.position.y - UI_HEIGHT, canvasPos.z);

                if (VRKeyboard.Instance != null)
                {
                    // 防止右手UI挡住了左手键盘
                    Vector3 toKeyboardDir = VRKeyboard.Instance.transform.position - hmdTransform.position;
                    // The keyboard goes 1.5 units below the canvas spot and 1 unit back toward the
                    // headset along the headset-to-keyboard direction, facing that direction.
                    VRKeyboard.Instance.transform.position = canvasPos + new Vector3(0, -1.5f, 0) - toKeyboardDir.normalized * 1;
                    VRKeyboard.Instance.transform.forward = toKeyboardDir;
                }
            }

            if (ui.uiMode == UIMode.PANEL)
            {
                _panelManager.OpenPanel(ui);
            }
            else if (ui.uiMode == UIMode.WINDOW)
            {
                _windowManager.OpenWindow(ui);
            }
            else
            {
                // Parenting with worldPositionStays false keeps the tip's local layout under the
                // tips container.
                ui.transform.SetParent(tipsTrans, false);
                ui.transform.gameObject.SetActive(true);
            }
        }

        public void Close(ZionBaseUI ui)
        {
            if (ui.uiMode == UIMode.PANEL)
            {
                _panelManager.BackPanel(ui);
            }
            else if (ui.uiMode == UIMode.WINDOW)
            {
                _windowManager.HideWindow(ui);
            }
            else
            {
                // Tips are only deactivated and stay parented under the tips container.
                ui.gameObject.SetActive(false);
            }
        }
    }
}
