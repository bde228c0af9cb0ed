/*
 * Drives a scripted scene as one coroutine that moves through numbered steps held in playerStep.
 * Start reads its scene objects from BaseMono.ExtralDatas by fixed index, hides most of them,
 * wires the click handlers and starts the coroutine. Only OnGarroRelLogic and SelectItem raise
 * playerStep, and each accepts its trigger only from the step just before it. The coroutine polls
 * playerStep every frame. At each new step it plays the intro animation, opens the cup or fan
 * choice, then reveals the matching guide icons and enables the picture colliders. DarkScene and
 * LightScene tween the sky and sand materials, and PicEffect calls them as well.
 */
using Baidu.VR;
using Baidu.VR.Zion;
using com.ootii.Messages;
using DG.Tweening;
using Hotfix.DeveloperTool;
using Hotfix.DeveloperTool.Core;
using System.Collections;
using static Teleport;
using UnityEngine;
using Baidu.VR.Zion.DeveloperTool.ILRuntimeAddition;
using Baidu.VR.Zion.Global.Event;

namespace Hotfix.Custom.GarroRel
{
    class GarroRel : StandardXRBehaviour
    {
        /// <summary>
        /// Target color for DarkScene: 0.35 on each RGB channel with full alpha dims the sky and
        /// sand while keeping them opaque.
        /// </summary>
        private Color DARK_COLOR = new Color(0.35F, 0.35F, 0.35F, 1F);
        private Material skyMat;
        private Material sandMat;
        private Transform startPoint;
        private Animator enterGarroRelAnim;
        private Animator enterGarroRelFontAnim;
        private GameObject enterGarroRelAudio;
        private GameObject selectCupFanRoot;
        private GameObject selectCupObj;
        private GameObject selectFanObj;
        private TeleportEventListener selectCupTeleportEventListener;
        private TeleportEventListener selectFanTeleportEventListener;
        private Transform guideCupRoot;
        private Transform guideFanRoot;
        private Transform picRoot;
        private GameObject endPosObj;
        private GameObject endCupObj;
        private GameObject endFanObj;
        private TeleportEventListener endCupTeleportEventListener;
        private TeleportEventListener endFanTeleportEventListener;

        public const int ITEM_CUP = 0;
        public const int ITEM_FAN = 1;
        /// <summary>
        /// Holds ITEM_CUP or ITEM_FAN once SelectItem has run, and -1 before that; being static it
        /// is shared by all instances, and Start does not reset it.
        /// </summary>
        public static int selectedItem = -1;

        Color skyMatStartColor;
        Color sandMatStartColor;
        /// <summary>
        /// Story progress from 0 to 4; StartGarroRel waits on it, while OnGarroRelLogic and
        /// SelectItem move it forward one step at a time.
        /// </summary>
        int playerStep = 0;
        Coroutine mainCoroutine;
        public override void Start()
        {
            inputMode(true);
            // ExtralDatas entries are read by fixed index, so the scene's list must keep this
            // order; entries 2, 8, 9 and 10 are used directly as Transforms, and entry 14 holds
            // the intro audio object.
            this.skyMat = ((Component)BaseMono.ExtralDatas[0].parama).GetComponent<Renderer>().material;
            this.sandMat = ((Component)BaseMono.ExtralDatas[1].parama).GetComponent<Renderer>().material;
            this.startPoint = BaseMono.ExtralDatas[2].parama;
            this.enterGarroRelAnim = ((Component)BaseMono.ExtralDatas[3].parama).GetComponent<Animator>();
            this.enterGarroRelFontAnim = ((Component)BaseMono.ExtralDatas[4].parama).GetComponent<Animator>();
            this.enterGarroRelAudio = ((Component)BaseMono.ExtralDatas[14].parama).gameObject;
            this.selectCupFanRoot = ((Component)BaseMono.ExtralDatas[5].parama).gameObject;
            this.selectCupObj = ((Component)BaseMono.ExtralDatas[6].parama).gameObject;
            this.selectFanObj = ((Component)BaseMono.ExtralDatas[7].parama).gameObject;
            this.guideCupRoot = BaseMono.ExtralDatas[8].parama;
            this.guideFanRoot = BaseMono.ExtralDatas[9].parama;
            this.picRoot = BaseMono.ExtralDatas[10].parama;
            this.endPosObj = ((Component)BaseMono.ExtralDatas[11].parama).gameObject;
            this.endCupObj = ((Component)BaseMono.ExtralDatas[12].parama).gameObject;
            this.endFanObj = ((Component)BaseMono.ExtralDatas[13].parama).gameObject;

            // Captured before any tween runs, so LightScene can fade back to the authored colors.
            this.skyMatStartColor = skyMat.color;
            this.sandMatStartColor = sandMat.color;

            // The intro animators stay paused until step 1 enables them in StartGarroRel.
            this.enterGarroRelAnim.enabled = false;
            this.enterGarroRelFontAnim.enabled = false;
            this.enterGarroRelAudio.SetActive(false);
            this.selectCupFanRoot.SetActive(false);
            this.selectCupTeleportEventListener = this.selectCupObj.GetComponent<TeleportEventListener>();
            // Clicking either choice object calls SelectItem, which ignores the click unless
            // playerStep is 2.
            selectCupTeleportEventListener.onTriggerClick += OnSelectCup;
            this.selectFanTeleportEventListener = this.selectFanObj.GetComponent<TeleportEventListener>();
            selectFanTeleportEventListener.onTriggerClick += OnSelectFan;
            // Each guide icon gets its position among its siblings; GuideIcon compares this index
            // with the broadcast index to decide which icons are visible.
            for (int i = 0; i < guideCupRoot.childCount; i++)
            {
                guideCupRoot.GetChild(i).GetXRComponent<GuideIcon>().index = i;
            }
            guideCupRoot.gameObject.SetActive(false);
            for (int i = 0; i < guideFanRoot.childCount; i++)
            {
                guideFanRoot.GetChild(i).GetXRComponent<GuideIcon>().index = i;
            }
            guideFanRoot.gameObject.SetActive(false);
            // Pictures are linked back to this controller so they can dim and relight the scene,
            // and their colliders stay off until step 3 enables them.
            for (int i = 0; i < picRoot.childCount; i++)
            {
                Transform t = picRoot.GetChild(i);
                var picEffect = t.GetXRComponent<PicEffect>();
                picEffect.SetGarroRelCtrl(this);
                t.GetComponent<Collider>().enabled = false;
            }
            // The end cup and end fan toggle: clicking one hides it and shows the other.
            this.endCupTeleportEventListener = this.endCupObj.GetComponentInChildren<TeleportEventListener>();
            endCupTeleportEventListener.onTriggerClick += OnEndSelectCup;
            this.endFanTeleportEventListener = this.endFanObj.GetComponentInChildren<TeleportEventListener>();
            endFanTeleportEventListener.onTriggerClick += OnEndSelectFan;
            this.endPosObj.SetActive(false);
            this.endCupObj.SetActive(false);

            inputMode(true);

            // The start point becomes the initial player pose only when CurPlayerCG is null or
            // empty.
            if (string.IsNullOrEmpty(ClientManager.Instance.CurPlayerCG))
            {
                ClientManager.Instance.InitPosition = startPoint.position;
                ClientManager.Instance.InitRotation = startPoint.rotation;
            }
            // Steps 1, 2 and 4 are advanced through this message; step 3 comes from a click on the
            // cup or fan.
            MessageDispatcher.AddListener("GarroRelLogic", this.OnGarroRelLogic, true);
            // The coroutine runs on CoroutineZion.Instance rather than on this behaviour, so the
            // handle is kept for OnDestroy to stop it.
            this.mainCoroutine = CoroutineZion.Instance.StartCoroutine(this.StartGarroRel());
        }
        public override void OnDestroy()
        {
            if (mainCoroutine != null)
            {
                // Stops the story coroutine so it no longer polls playerStep or touches scene
                // objects after this behaviour is gone.
                CoroutineZion.Instance.StopCoroutine(mainCoroutine);
            }
            MessageDispatcher.RemoveListener("GarroRelLogic", this.OnGarroRelLogic, true);
            selectCupTeleportEventListener.onTriggerClick -= OnSelectCup;
            selectFanTeleportEventListener.onTriggerClick -= OnSelectFan;
        }
        /// <summary>
        /// 剧情逻辑
        /// </summary>
        /// <returns></returns>
        IEnumerator StartGarroRel()
        {
            #region 1.开始文案播放
            // Polls once per frame until an EnterTrigger message sets playerStep to 1.
            while (playerStep < 1)
            {
                yield return null;
            }
            Debug.Log("GarroRel Step 1 Start");

            enterGarroRelAnim.enabled = true;
            enterGarroRelFontAnim.enabled = true;
            // Yield one frame after enabling, so the animator has updated before its state is
            // read.
            yield return null;
            // Wait until the Write state plays and is 78% through before starting the intro audio.
            while (!enterGarroRelAnim.GetCurrentAnimatorStateInfo(0).IsName("Write"))
            {
                yield return null;
            }
            while (enterGarroRelAnim.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.78f)
            {
                yield return null;
            }
            enterGarroRelAudio.SetActive(true);
            // Then wait for the Shader state to reach 99% before hiding the intro and showing the
            // end position object.
            while (!enterGarroRelAnim.GetCurrentAnimatorStateInfo(0).IsName("Shader"))
            {
                yield return null;
            }
            while (enterGarroRelAnim.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.99f)
            {
                yield return null;
            }

            enterGarroRelAnim.gameObject.SetActive(false);
            endPosObj.SetActive(true);
            #endregion
            #region 2.打开杯签选择界面
            while (playerStep < 2)
            {
                yield return null;
            }
            Debug.Log("GarroRel Step 2 Start");

            selectCupFanRoot.SetActive(true);
            // A half-second fade to DARK_COLOR while the player chooses; step 3 fades back over 3
            // seconds.
            DarkScene(0.5F);
            #endregion
            #region 3.选择杯签
            while (playerStep < 3)
            {
                yield return null;
            }
            Debug.Log("GarroRel Step 3 Start");

            selectCupFanRoot.GetComponent<Animator>().enabled = false;
            LightScene(3F);
            float fadeTime = 2F;
            // Both objects tween _RimWidth up to 5 over fadeTime, and the coroutine waits the same
            // 2 seconds before moving the chosen one.
            selectCupObj.GetComponent<Renderer>().material.DOFloat(5F, "_RimWidth", fadeTime);
            selectFanObj.GetComponent<Renderer>().material.DOFloat(5F, "_RimWidth", fadeTime);
            yield return new WaitForSeconds(fadeTime);
            if (selectedItem == ITEM_CUP)
            {
                // The chosen object drops to world y = 0 and keeps its x and z, so an object at
                // (1, 1.5, 3) moves to (1, 0, 3) over 2 seconds; the other object is hidden.
                Vector3 endPos = new Vector3(selectCupObj.transform.position.x, 0F, selectCupObj.transform.position.z);
                selectCupObj.transform.DOMove(endPos, fadeTime);
                selectFanObj.SetActive(false);
            }
            else if (selectedItem == ITEM_FAN)
            {
                Vector3 endPos = new Vector3(selectFanObj.transform.position.x, 0F, selectFanObj.transform.position.z);
                selectFanObj.transform.DOMove(endPos, fadeTime);
                selectCupObj.SetActive(false);
            }
            // Wait for the move to finish, then show only the guide path that matches
            // selectedItem; if it matches neither constant, no path appears.
            yield return new WaitForSeconds(fadeTime);
            selectCupFanRoot.SetActive(false);
            if (selectedItem == ITEM_CUP)
            {
                guideCupRoot.gameObject.SetActive(true);
            }
            else if (selectedItem == ITEM_FAN)
            {
                guideFanRoot.gameObject.SetActive(true);
            }
            // Broadcasting 0 falls inside the window of icons with index 0, 1 and 2, so those fade
            // in and any others stay hidden.
            MessageDispatcher.SendMessageData("GarroRelGuideIconTriggered", 0);

            // Picture colliders, which Start disabled, are turned on only now, after the guide
            // path appears.
            for (int i = 0; i < picRoot.childCount; i++)
            {
                Transform t = picRoot.GetChild(i);
                t.GetComponent<Collider>().enabled = true;
            }
            #endregion
            #region 4.结束
            // An EndTrigger message sets step 4, and only while at step 3; after that the
            // coroutine just logs and ends.
            while (playerStep < 4)
            {
                yield return null;
            }
            Debug.Log("GarroRel Step 4 Start");


            #endregion
            Debug.Log("GarroRel End");
        }

        /// <summary>
        /// Starts DOTween color tweens on the sky and sand material instances from their current
        /// colors; PicEffect calls this on picture entry.
        /// </summary>
        public void DarkScene(float fadeTime = 0.5F)
        {
            this.skyMat.DOColor(DARK_COLOR, fadeTime);
            this.sandMat.DOColor(DARK_COLOR, fadeTime);
        }
        /// <summary>
        /// Fades back to the colors captured in Start; PicEffect calls this on picture exit.
        /// </summary>
        public void LightScene(float fadeTime = 0.5F)
        {
            this.skyMat.DOColor(skyMatStartColor, fadeTime);
            this.sandMat.DOColor(sandMatStartColor, fadeTime);
        }
        private void OnSelectCup(GazeType type)
        {
            SelectItem(ITEM_CUP);
        }
        private void OnSelectFan(GazeType type)
        {
            SelectItem(ITEM_FAN);
        }
        private void OnEndSelectCup(GazeType type)
        {
            endCupObj.SetActive(false);
            endFanObj.SetActive(true);
        }
        private void OnEndSelectFan(GazeType type)
        {
            endCupObj.SetActive(true);
            endFanObj.SetActive(false);
        }
        /// <summary>
        /// Only a click while playerStep is 2 counts: it disables both choice colliders, records
        /// the item and moves to step 3, which the coroutine picks up on its next poll.
        /// </summary>
        private void SelectItem(int item)
        {
            if (playerStep == 2)
            {
                selectCupObj.GetComponent<Collider>().enabled = false;
                selectFanObj.GetComponent<Collider>().enabled = false;
                selectedItem = item;
                playerStep = 3;
            }
        }

        /// <summary>
        /// 剧情步骤推进
        /// </summary>
        /// <param name="rMessage"></param>
        public void OnGarroRelLogic(IMessage rMessage)
        {
            // The payload is cast to string, so senders must pass a string. Each trigger advances
            // only from the step before it, so early or repeated triggers are ignored; EndTrigger
            // at step 2 leaves playerStep at 2.
            string data = (string)rMessage.Data;
            if (data == "EnterTrigger" && playerStep == 0)
            {
                playerStep = 1;
            }
            else if (data == "ChooseCupFanTrigger" && playerStep == 1)
            {
                playerStep = 2;
            }
            else if (data == "EndTrigger" && playerStep ==  3)
            {
                playerStep = 4;
            }
        }
    }
}
