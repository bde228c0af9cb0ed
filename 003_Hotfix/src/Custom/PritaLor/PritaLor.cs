/*
 * Drives a three-step guided scene around a row of 21 bottles. After an opening narration the
 * player gazes at and clicks a glass, then a bottle, then a sealing robot, and each click unlocks
 * the next target only once its own clip has ended. Each step removes its own listener handlers,
 * moves the pipeline coroutine held in the shared coroutine field to its next stage, and plays a
 * clip through the shared audioSource field. The pipeline first loops a moving animation, then is
 * replaced by a fill loop, and finally by a fill loop that also seals. While a target waits, its
 * hover handlers toggle a "Shader" flag and a sound on its parent.
 */
using Baidu.VR;
using Baidu.VR.Zion;
using Baidu.VR.Zion.DeveloperTool.ILRuntimeAddition;
using Baidu.VR.Zion.Global.Event;
using Hotfix.DeveloperTool;
using Hotfix.Standard;
using Newtonsoft.Json;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace Hotfix.Custom.PritaLor
{
    class PritaLor : StandardXRBehaviour
    {
        /// <summary>
        /// Filled in Start from ExtralDatas slots 0 to 20. Index i matches the animation state name
        /// bottle_move{i}, and slot 20 is the bottle that is shown and sealed in the last step.
        /// </summary>
        private GameObject[] bottles;
        private GameObject GlassMod;
        private GameObject BottleMod;
        private GameObject SealMod;
        private GameObject milkball2, milkball3;
        private GameObject bubble, arrow1, arrow2, arrow3;
        private GameObject straw, ring;
        private GameObject robot3;
        /// <summary>
        /// sealAnim and robotSealAnim end up as the same Animator, because SealMod is assigned
        /// robot3 in Awake.
        /// </summary>
        private Animator glassAnim, bottleAnim, sealAnim, robotSealAnim;
        private Animator ringAnim, bubbleAnim;
        private AudioSource PritaLorNarrator;
        private AudioSource audioSource;

        private const int startFill = 7; // index 7开始灌装，只有第一批是index 7开始灌装，后面都是每次三个

        /// <summary>
        /// Stages passed to PipeLineAnimLogic; EnterScene has no case in the switches below, so it
        /// does nothing there.
        /// </summary>
        private enum YXHMod
        {
            EnterScene = 0,
            StartPipeline = 1,
            FillBottle = 2,
            SealBottle = 3
        }

        public override void Awake()
        {
            base.Awake();
            GlassMod = BaseMono.ExtralDatas[22].parama.gameObject;
            BottleMod = BaseMono.ExtralDatas[24].parama.gameObject;
            robot3 = BaseMono.ExtralDatas[25].parama.gameObject;
            // The sealing step targets the robot itself, so its Animator, AudioSource and
            // TeleportEventListener serve as the third clickable.
            SealMod = robot3;
            ring = BaseMono.ExtralDatas[23].parama.gameObject;
            bubble = BaseMono.ExtralDatas[21].parama.gameObject;

            // Each arrow is a child named robot_jt of its target's parent, and all three stay
            // hidden until their step is unlocked.
            arrow1 = GlassMod.transform.parent.Find("robot_jt").gameObject;
            arrow2 = BottleMod.transform.parent.Find("robot_jt").gameObject;
            arrow3 = robot3.transform.parent.Find("robot_jt").gameObject;
            arrow1.SetActive(false);
            arrow2.SetActive(false);
            arrow3.SetActive(false);

            PritaLorNarrator = BaseMono.ExtralDatas[27].parama.GetComponent<AudioSource>();

            // These are looked up by name across the scene, so each must exist and be active at
            // Awake, or Find returns null.
            milkball2 = GameObject.Find("milkball2_visible");
            milkball3 = GameObject.Find("milkball3_visible");
            straw = GameObject.Find("bottle_straw");
            ringAnim = ring.GetComponent<Animator>();
            bubbleAnim = bubble.GetComponent<Animator>();
            glassAnim = GlassMod.GetComponent<Animator>();
            bottleAnim = BottleMod.GetComponent<Animator>();
            sealAnim = SealMod.GetComponent<Animator>();
            robotSealAnim = robot3.GetComponent<Animator>();
        }

        /// <summary>
        /// Waits the given seconds of scaled time, then runs the callback if one was given; called
        /// with a clip's length so it acts when that clip ends.
        /// </summary>
        private IEnumerator AudioPlayFinished(float time, UnityAction callback)
        {
            yield return new WaitForSeconds(time);
            callback?.Invoke();
        }

        public override void Start()
        {
            #region 场景互动逻辑脚本。
            // ExtralDatas slots 0 to 20 are the bottles, and every slot read in Awake is 21 or
            // above.
            bottles = new GameObject[21];
            for (int i = 0; i < 21; i++)
            {
                bottles[i] = BaseMono.ExtralDatas[i].parama.gameObject;
            }

            //第一段语音
            audioSource = PritaLorNarrator.GetComponent<AudioSource>();
            audioSource.Play();
            // The callback reads the audioSource field when it fires. Nothing can reassign the
            // field before then, because the glass click handler is only registered inside this
            // callback.
            Singleton2<CoroutineZion>.Instance.StartCoroutine(
                AudioPlayFinished(audioSource.clip.length, () =>
                {
                    arrow1.SetActive(true);
                    // Starts the glass highlight and sets soundEffect, which BottleAnimPlay and
                    // SealAnimPlay stop before replacing it, so this call must come first.
                    GlassAnimPlay(Teleport.GazeType.None);

                    selectGlassTeleportEventListener = GlassMod.GetComponent<TeleportEventListener>();
                    selectGlassTeleportEventListener.onTriggerClick += OnSelectGlass;
                    // Gazing at the glass stops its highlight and sound, and looking away restarts
                    // them, so the pulse runs only while the glass is not gazed at.
                    selectGlassTeleportEventListener.onHoverEnter += GlassAnimStop;
                    selectGlassTeleportEventListener.onHoverExit += GlassAnimPlay;
                    // Hidden here and shown again on the glass click; the ring and bubble
                    // animators are likewise held off until their own step.
                    milkball2.SetActive(false);
                    milkball3.SetActive(false);
                    ringAnim.enabled = false;
                    bubbleAnim.enabled = false;

                    audioSource.Stop();
                }));
            #endregion
        }


        #region 三个交互过程

        private TeleportEventListener selectGlassTeleportEventListener;

        /// <summary>
        /// First step: removes all three glass handlers so a second click does nothing, then starts
        /// the bubble animation from time 0 and the moving pipeline. The bottle step is registered
        /// only after the glass clip ends.
        /// </summary>
        private void OnSelectGlass(Teleport.GazeType type)
        {
            Debug.Log("OnSelectGlass");
            // A click sound on this component's own object, separate from the shared audioSource
            // field.
            BaseMono.gameObject.GetComponent<AudioSource>().Play();

            #region 模型动效
            arrow1.SetActive(false);
            glassAnim.SetBool("Shader", false);
            selectGlassTeleportEventListener.onTriggerClick -= OnSelectGlass;
            selectGlassTeleportEventListener.onHoverEnter -= GlassAnimStop;
            selectGlassTeleportEventListener.onHoverExit -= GlassAnimPlay;
            bubbleAnim.enabled = true;
            bubbleAnim.Play("Take 001", 0, 0.0f);
            milkball2.SetActive(true);
            milkball3.SetActive(true);
            #endregion

            #region 播发管线动效
            PipeLineAnimLogic(YXHMod.StartPipeline);
            #endregion

            #region 播放音效
            audioSource = GlassMod.GetComponent<AudioSource>();
            audioSource.Play();
            Singleton2<CoroutineZion>.Instance.StartCoroutine(
                AudioPlayFinished(audioSource.clip.length, () =>
                {
                    //注册第二个
                    arrow2.SetActive(true);
                    BottleAnimPlay(Teleport.GazeType.None);
                    selectBottleTeleportEventListener = BottleMod.GetComponent<TeleportEventListener>();
                    selectBottleTeleportEventListener.onTriggerClick += OnSelectBottle;
                    selectBottleTeleportEventListener.onHoverEnter += BottleAnimStop;
                    selectBottleTeleportEventListener.onHoverExit += BottleAnimPlay;

                    audioSource.Stop();
                }));
            #endregion
        }

        private TeleportEventListener selectBottleTeleportEventListener;
        /// <summary>
        /// Second step: mirrors OnSelectGlass for the bottle, starts the ring animation and
        /// switches the pipeline from moving to filling. The seal step is unlocked when the bottle
        /// clip ends.
        /// </summary>
        private void OnSelectBottle(Teleport.GazeType type)
        {
            Debug.Log("OnSelectBottle");
            BaseMono.gameObject.GetComponent<AudioSource>().Play();

            #region 模型动效
            arrow2.SetActive(false);
            bottleAnim.SetBool("Shader", false);
            selectBottleTeleportEventListener.onTriggerClick -= OnSelectBottle;
            selectBottleTeleportEventListener.onHoverEnter -= BottleAnimStop;
            selectBottleTeleportEventListener.onHoverExit -= BottleAnimPlay;
            ringAnim.enabled = true;
            ringAnim.Play("Take 001", 0, 0.0f);
            #endregion

            #region 播发管线动效
            PipeLineAnimLogic(YXHMod.FillBottle);
            #endregion

            #region 播放音效
            audioSource = BottleMod.GetComponent<AudioSource>();
            audioSource.Play();
            Singleton2<CoroutineZion>.Instance.StartCoroutine(
                AudioPlayFinished(audioSource.clip.length, () =>
                {
                    SealAnimPlay(Teleport.GazeType.None);
                    arrow3.SetActive(true);
                    //注册第三个
                    selectSealTeleportEventListener = SealMod.GetComponent<TeleportEventListener>();
                    selectSealTeleportEventListener.onTriggerClick += OnSelectSeal;
                    selectSealTeleportEventListener.onHoverEnter += SealAnimStop;
                    selectSealTeleportEventListener.onHoverExit += SealAnimPlay;

                    audioSource.Stop();
                }));
            #endregion
        }

        private TeleportEventListener selectSealTeleportEventListener;
        /// <summary>
        /// Last step: removes the seal handlers and switches the pipeline to filling with sealing.
        /// Nothing is registered after its clip ends, so the sequence stops here.
        /// </summary>
        private void OnSelectSeal(Teleport.GazeType type)
        {
            Debug.Log("OnSelectSeal");
            BaseMono.gameObject.GetComponent<AudioSource>().Play();

            #region 模型动效
            arrow3.SetActive(false);
            sealAnim.SetBool("Shader", false);
            selectSealTeleportEventListener.onTriggerClick -= OnSelectSeal;
            selectSealTeleportEventListener.onHoverEnter -= SealAnimStop;
            selectSealTeleportEventListener.onHoverExit -= SealAnimPlay;
            #endregion
            #region 播发管线动效
            PipeLineAnimLogic(YXHMod.SealBottle);
            #endregion

            #region 播放音效
            audioSource = SealMod.GetComponent<AudioSource>();
            audioSource.Play();
            Singleton2<CoroutineZion>.Instance.StartCoroutine(
                AudioPlayFinished(audioSource.clip.length, () =>
                {
                    audioSource.Stop();
                }));
            #endregion
        }

        #endregion

        #region 通用互动逻辑

        private void PlayNarratorAudioAndWaitForFinish(YXHMod yXHMod)
        {
            audioSource.Stop();
            switch (yXHMod)
            {
                case YXHMod.StartPipeline:
                    audioSource = null;
                    break;
                case YXHMod.FillBottle:
                    audioSource = null;
                    break;
                case YXHMod.SealBottle:
                    audioSource = null;
                    break;
            }
            audioSource.Play();
        }

        private enum InteractiveSoundEffectState
        {
            PreClick = 0,
            Focus = 1,
            Click = 2
        }

        private void PlayInteractiveGOSoundEffect(InteractiveSoundEffectState interactiveSoundEffectState)
        {
            audioSource.Stop();
            switch (interactiveSoundEffectState)
            {
                case InteractiveSoundEffectState.PreClick:
                    audioSource = null;
                    break;
                case InteractiveSoundEffectState.Focus:
                    audioSource = null;
                    break;
                case InteractiveSoundEffectState.Click:
                    audioSource = null;
                    break;
            }
            audioSource.Play();
        }

        #endregion

        #region 管线动效

        /// <summary>
        /// Keeps one pipeline coroutine at a time by stopping the one held in coroutine before
        /// starting the next. The stop calls rely on StartPipeline having run first, which the
        /// click order ensures.
        /// </summary>
        private void PipeLineAnimLogic(YXHMod yXHMod)
        {
            switch (yXHMod)
            {
                case YXHMod.StartPipeline:
                    coroutine = Singleton2<CoroutineZion>.Instance.StartCoroutine(PipeLineMovingAnim());
                    break;
                case YXHMod.FillBottle:
                    //先顺序等待瓶子移动，再填满瓶子
                    //停止持续移动动画
                    Singleton2<CoroutineZion>.Instance.StopCoroutine(coroutine);
                    coroutine = Singleton2<CoroutineZion>.Instance.StartCoroutine(FillAll());
                    break;
                case YXHMod.SealBottle:
                    //先顺序等待瓶子移动，再填满瓶子。再找到瓶子，将瓶子显示出来，然后就在我应该停止的地方，播动效。
                    Singleton2<CoroutineZion>.Instance.StopCoroutine(coroutine);
                    coroutine = Singleton2<CoroutineZion>.Instance.StartCoroutine(FillAllAndSeal());
                    break;
            }
        }

        /// <summary>
        /// Handle of the running pipeline coroutine, replaced at each stage.
        /// </summary>
        private Coroutine coroutine;

        /// <summary>
        /// Every 1.5 seconds, restarts each bottle's bottle_move{i} state on layer 0 from time 0,
        /// then updates each animator with a zero delta. It loops until PipeLineAnimLogic stops it.
        /// </summary>
        private IEnumerator PipeLineMovingAnim()
        {
            //持续等待瓶子移动
            while (true)
            {
                for (int i = 0; i < 21; i++)
                {
                    bottles[i].GetComponent<Animator>().Play("bottle_move" + i.ToString(), 0, 0.0f);
                }
                yield return new WaitForSeconds(1.5f);
                for (int i = 0; i < 21; i++)
                {
                    bottles[i].GetComponent<Animator>().Update(0.0f);
                }
            }
        }

        private IEnumerator _PipeLineMoveThreeBlocksAnim(int newFullBottleIndex)
        {
            yield return _PipeLineMoveThreeBlocksAnim(newFullBottleIndex, null);
        }

        /// <summary>
        /// One batch: starts the filling state on layer 1 for bottles 7 to 9 and waits 1.5 seconds.
        /// Then, three times, it marks one bottle from newFullBottleIndex onward as full, replays
        /// filling on the next of bottles 7 to 9 at normalized time -100, restarts every move
        /// animation and waits 1.5 seconds. When a seal callback is given, it also waits 2.1
        /// seconds more after calling it.
        /// </summary>
        private IEnumerator _PipeLineMoveThreeBlocksAnim(int newFullBottleIndex, UnityAction seal_callback)
        {
            //播放填充动画
            //开始填充动画
            for (int i = 0; i < 3; i++)
            {
                bottles[startFill + i].GetComponent<Animator>().Play("filling", 1, 0);
            }
            //等待填充播放完成回调播放移动动画
            yield return new WaitForSeconds(1.5f);
            //开始移动动画
            for (int k = 0; k < 3; k++)
            {
                // Indexes of 21 or more are skipped: for newFullBottleIndex 19 only bottles 19 and
                // 20 are set full, and from 22 on none are.
                if (newFullBottleIndex + k < 21)
                    bottles[newFullBottleIndex + k].GetComponent<Animator>().Play("filling", 1, 1.0f);
                bottles[startFill + k].GetComponent<Animator>().Play("filling", 1, -100);
                for (int i = 0; i < 21; i++)
                {
                    bottles[i].GetComponent<Animator>().Play("bottle_move" + i.ToString(), 0, 0.0f);
                }
                yield return new WaitForSeconds(1.5f);
                if (seal_callback != null)
                {
                    // Called once for each moved bottle, so three times per batch when sealing.
                    seal_callback?.Invoke();
                    yield return new WaitForSeconds(2.1f);
                }
            }
        }

        private IEnumerator FillAll()
        {
            yield return FillAll(null);
        }

        /// <summary>
        /// Runs batches forever with newFullBottleIndex 10, 13, 16, 19, 22 and so on, passing the
        /// callback to each batch. It ends only when PipeLineAnimLogic stops the coroutine.
        /// </summary>
        private IEnumerator FillAll(UnityAction callback)
        {
            int newFullBottleIndex = startFill;
            while (true)
            {
                newFullBottleIndex += 3;
                yield return _PipeLineMoveThreeBlocksAnim(newFullBottleIndex, callback);
            }
        }

        /// <summary>
        /// Restarts the fill loop from the first batch with a callback that shows bottles[20] and
        /// its Yxh_pingzi7 child. The callback plays the seal state on layer 2 of that bottle and
        /// on layer 0 of the robot.
        /// </summary>
        private IEnumerator FillAllAndSeal()
        {
            UnityAction sealBottleCallback = () =>
            {
                bottles[20].SetActive(true);
                bottles[20].transform.Find("pro_pz01/Yxh_pingzi7").gameObject.SetActive(true);
                bottles[20].GetComponent<Animator>().Play("seal", 2, 0);
                robotSealAnim.Play("seal", 0, 0);
            };
            yield return FillAll(sealBottleCallback);
        }

        #endregion

        #region 按钮动效

        /// <summary>
        /// Hover-exit handler for the seal target: stops whatever sound soundEffect holds, switches
        /// the field to the robot parent's source, plays it and turns the Shader flag on.
        /// </summary>
        private void SealAnimPlay(Teleport.GazeType type)
        {
            soundEffect.Stop();
            soundEffect = SealMod.transform.parent.GetComponent<AudioSource>();
            soundEffect.Play();
            sealAnim.SetBool("Shader", true);
        }

        /// <summary>
        /// Hover-enter handler: stops the parent's source directly rather than through soundEffect,
        /// and turns the flag off.
        /// </summary>
        private void SealAnimStop(Teleport.GazeType type)
        {
            SealMod.transform.parent.GetComponent<AudioSource>().Stop();
            sealAnim.SetBool("Shader", false);
        }

        /// <summary>
        /// The last hover sound started: first set by GlassAnimPlay, then stopped and replaced by
        /// the bottle and seal handlers.
        /// </summary>
        AudioSource soundEffect;

        private void BottleAnimPlay(Teleport.GazeType type)
        {
            bottleAnim.SetBool("Shader", true);
            soundEffect.Stop();
            soundEffect = BottleMod.transform.parent.GetComponent<AudioSource>();
            soundEffect.Play();
        }
        private void BottleAnimStop(Teleport.GazeType type)
        {
            bottleAnim.SetBool("Shader", false);
            BottleMod.transform.parent.GetComponent<AudioSource>().Stop();
        }

        /// <summary>
        /// Unlike the bottle and seal versions, it assigns soundEffect without stopping the
        /// previous value, which lets it run first while the field is still unset.
        /// </summary>
        private void GlassAnimPlay(Teleport.GazeType type)
        {
            soundEffect = GlassMod.transform.parent.GetComponent<AudioSource>();
            soundEffect.Play();
            glassAnim.SetBool("Shader", true);
        }

        private void GlassAnimStop(Teleport.GazeType type)
        {
            GlassMod.transform.parent.GetComponent<AudioSource>().Stop();
            glassAnim.SetBool("Shader", false);
        }

        #endregion
    }
}
