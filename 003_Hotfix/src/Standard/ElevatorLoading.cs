/*
 * Shows an elevator-style panel while a scene loads. Start locks input, wires up the canvas taken
 * from the first extra-data slot, hides it, then listens for core events. OnCoreEvent hands
 * scene-loading events to LoadSceneProgress. At the start stage it records the current and target
 * floors and shows the panel; during progress it counts the floor number toward the target; on
 * completion it shows the target floor. OnDestroy removes the listener and gives input back, so it
 * undoes what Start set up.
 */
using Baidu.VR.Zion.Global.Message;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using com.ootii.Messages;
using UnityEngine;
using UnityEngine.UI;
using Message = Baidu.VR.Zion.Global.Message;
using Hotfix.DeveloperTool;
#pragma warning disable CS0649
namespace Hotfix.Standard
{
    class ElevatorLoading : StandardXRBehaviour
    {
        public Canvas canvas;

        Text title;
        Image imgUp;
        Image imgDown;
        Text layer;

        /// <summary>
        /// Set only at the SCENE_LOADING stage and read by the later stages, so a progress event
        /// that arrives first still sees both floors as 0.
        /// </summary>
        int curLayer;
        int targetLayer;

        public override void Start()
        {
            inputMode(false);
            SetPlayerFeetAndLookDir(Vector3.zero, Vector3.forward);

            canvas = BaseMono.ExtralDatas[0].parama.GetComponent<Canvas>();

            // The panel parts are found by fixed paths under BG, so renaming them in the prefab
            // makes Find return null and the GetComponent call throw.
            title = canvas.transform.Find("BG/Title").GetComponent<Text>();
            imgUp = canvas.transform.Find("BG/ImgUp").GetComponent<Image>();
            imgDown = canvas.transform.Find("BG/ImgDown").GetComponent<Image>();
            layer = canvas.transform.Find("BG/Text").GetComponent<Text>();

            // On these platforms the canvas is drawn as a screen overlay and scaled against a 1280
            // by 720 reference, in place of its prefab render mode.
            if (DllMain.curPlatform == XRObject.PC || DllMain.curPlatform == XRObject.EDITOR || DllMain.curPlatform == XRObject.XINGYAN
                || DllMain.curPlatform == XRObject.ZHEYANG)
            {
                canvas.renderMode = RenderMode.ScreenSpaceOverlay;

                CanvasScaler canvasScaler = canvas.gameObject.GetComponent<CanvasScaler>();
                canvasScaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
                canvasScaler.referenceResolution = new Vector2(1280, 720);
            }

            canvas.gameObject.SetActive(false);
            MessageDispatcher.AddListener(Message.Type.CORE_EVENT.ToString(), OnCoreEvent, true);
        }

        public override void OnDestroy()
        {
            MessageDispatcher.RemoveListener(Message.Type.CORE_EVENT.ToString(), OnCoreEvent, true);
            inputMode(true);
        }

        public void OnCoreEvent(IMessage rMessage)
        {
            // The direct cast throws InvalidCastException if a CORE_EVENT message carries any
            // other data type.
            CoreEvent coreEvent = (CoreEvent)rMessage.Data;
            if (coreEvent.type == CoreEventType.SCENE_LOADING.ToString())
            {
                LoadSceneProgress((SceneLoading)coreEvent.data);
            }
        }

        private void LoadSceneProgress(SceneLoading loadSceneProgress)
        {
            switch (loadSceneProgress.status)
            {
                case SceneLoadingStatus.SCENE_LOADING:
                    curLayer = CGPlayer.GetLayer(CGPlayer.lastSceneName);
                    targetLayer = CGPlayer.GetLayer(loadSceneProgress.targetScene);

                    title.text = string.Format("去往 {0} {1}层", CGPlayer.GetName(loadSceneProgress.targetScene), targetLayer);

                    imgDown?.gameObject.SetActive(curLayer > targetLayer);
                    // Equal floors show the up arrow, because only curLayer > targetLayer selects
                    // the down arrow.
                    imgUp?.gameObject.SetActive(curLayer <= targetLayer);

                    layer.text = curLayer.ToString();

                    canvas.gameObject.SetActive(true);
                    break;
                case SceneLoadingStatus.LOADING_PROGRESS:
                    // Example: going from floor 1 to floor 5 at progress 0.5 gives (1 − 5) × 0.5 =
                    // −2, and 1 − (−2) shows 3. The int cast truncates toward zero, so partial
                    // floors are dropped.
                    int curNum = (int)((curLayer - targetLayer) * (loadSceneProgress.progress));

                    layer.text = (curLayer - curNum).ToString();
                    break;
                case SceneLoadingStatus.LOADING_COMPLETE:
                    layer.text = targetLayer.ToString();
                    break;
                default:
                    break;
            }

        }
    }
}
