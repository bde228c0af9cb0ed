/*
 * Runs a timed stop for the player inside a trigger volume. Entering shows a welcome window;
 * confirming it starts looping audio and a charging window that counts down chargeTime seconds. If
 * the player is still inside when the countdown ends, a coupon request of type 2 is sent and a
 * result window is shown. Every window is instantiated asynchronously from the same addressable
 * prefab, so the window fields are set only when each load completes. Leaving the volume stops the
 * audio and the countdown and closes whichever windows are recorded, and isEnter links the trigger
 * callbacks to the coroutine.
 */
using Baidu.VR;
using Baidu.VR.Zion;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Baidu.Zion.Internal.UI;
using Baidu.VR.Internal.Core.Utils;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.Events;
using com.ootii.Messages;

namespace Hotfix.Standard.BigWorld.DuHeadset
{
    public class DuHeadsetItem : XRBehaviour
    {
        private Transform duHeadSet;

        /// <summary>
        /// Countdown length in seconds, also used as the first number in the charging text: with 5
        /// the window opens showing (5) and reaches (0) after five one-second waits.
        /// </summary>
        private float chargeTime = 5f;

        private Text text_Bubble;
        private Transform anchor_Bubble;

        private AudioSource audioSource;

        private GameObject window_Welcome;
        private GameObject window_ChargeOver;

        /// <summary>
        /// Cached after the first load and never destroyed in the shown code, so later entries
        /// re-init and reopen this same instance instead of loading another.
        /// </summary>
        private CommonRemindWindow window_charging;

        /// <summary>
        /// Set on a qualifying entry and cleared on exit; the countdown goes on to the coupon step
        /// only if this is still true when its loop ends.
        /// </summary>
        private bool isEnter;

        /// <summary>
        /// One cached one-second wait, reused for every tick so each tick does not allocate a new
        /// yield instruction.
        /// </summary>
        private WaitForSeconds _wfs_1;

        /// <summary>
        /// Handle of the running countdown, which runs on CoroutineZion.Instance rather than on
        /// this behaviour, so OnTriggerExit stops it through that same instance.
        /// </summary>
        private Coroutine countDownCoroutine;
        public override void Awake()
        {
            base.Awake();
            // ExtralDatas slots are positional: 0 is the headset, 1 holds the bubble Text, 2 the
            // bubble anchor, 3 the AudioSource; the configured entries must follow this order.
            duHeadSet = BaseMono.ExtralDatas[0].parama;
            anchor_Bubble = BaseMono.ExtralDatas[2].parama;
            text_Bubble = BaseMono.ExtralDatas[1].parama.GetComponent<Text>();
            audioSource = BaseMono.ExtralDatas[3].parama.GetComponent<AudioSource>();
            _wfs_1 = new WaitForSeconds(1);
        }

        public override void Start()
        {
            base.Start();
            anchor_Bubble.gameObject.SetActive(false);
            // Looping keeps the audio going until OnTriggerExit calls Stop; the end of the
            // countdown does not stop it.
            audioSource.loop = true;
        }

        public override void OnTriggerEnter(Collider other)
        {
            base.OnTriggerEnter(other);
            Debug.Log("当前进入的Collider Tag：" + other.transform.name);
            // Only colliders whose parent carries a Player component count; anything else is
            // logged by name and ignored.
            if (other.transform.parent.GetComponent<Baidu.VR.Player>() == null)
            {
                return;
            }
            CheckCanPlayHeadSet();
        }

        private void CheckCanPlayHeadSet()
        {
            // In guest mode the whole welcome flow is skipped and a StopGusetLogic message is sent
            // instead, leaving isEnter unchanged.
            if (GuestLogic.NeedGuestLogic)
            {
                MessageDispatcher.SendMessage("StopGusetLogic", 0f);
                return;
            }
            isEnter = true;
            OnPlayerEnter();
        }

        private void OnPlayerEnter()
        {

            // Instantiation is asynchronous; the welcome window exists only once
            // OnRetainingLoadComplete runs.
            Addressables.InstantiateAsync(Singleton<AssetsCenter>.Instance.GetAssetsPath("UI/ServiceRetaining.prefab")).Completed += OnRetainingLoadComplete;

        }

        private void OnRetainingLoadComplete(AsyncOperationHandle<GameObject> obj)
        {
            GameObject go = obj.Result;
            window_Welcome = go;
            CommonRemindWindow window = go.GetComponent<CommonRemindWindow>();
            window.Init("小度好心情补给站", "欢迎来到小度好心情补给站", RemindWindowType.Simple, "", "快给自己充充电吧");
            Zion.Instance.uiCanvas.Open(go);
            // Confirm is the only route from welcome to charging: it closes and destroys this
            // instance, clears window_Welcome so OnTriggerExit will not close a destroyed object,
            // then starts the audio and countdown.
            window.onConfirmClick.AddListener(() =>
            {
                Zion.Instance.uiCanvas.Close(go);
                window_Welcome = null;
                OnPlayDuHeadsetAudio();
                GameObject.Destroy(go);
            });
        }

        private void OnPlayDuHeadsetAudio()
        {
            audioSource.Play();
            // First call only: the charging window loads asynchronously and is cached in
            // window_charging when the load completes, while the countdown below starts without
            // waiting.
            if (window_charging == null)
            {
                Addressables.InstantiateAsync(Singleton<AssetsCenter>.Instance.GetAssetsPath("UI/ServiceRetaining.prefab")).Completed += (obj) =>
                {

                    GameObject go = obj.Result;
                    CommonRemindWindow window = go.GetComponent<CommonRemindWindow>();
                    window_charging = window;
                    // The initial text shows chargeTime; afterwards the coroutine rewrites only
                    // content.text.
                    window.Init("充电中", "入耳即安静 智能更贴心" + "\n" + "小度主动降噪耳机屏蔽一切纷扰" + "\n" + "(" + chargeTime + ")", RemindWindowType.None, "", "");
                    Zion.Instance.uiCanvas.Open(go);
                };
            }
            else
            {
                window_charging.Init("充电中", "入耳即安静 智能更贴心" + "\n" + "小度主动降噪耳机屏蔽一切纷扰" + "\n" + "(" + chargeTime + ")", RemindWindowType.None, "", "");
                Zion.Instance.uiCanvas.Open(window_charging.gameObject);
            }
            // Started right away while the first load may still be pending; each text update
            // waits until window_charging is set.
            countDownCoroutine = CoroutineZion.Instance.StartCoroutine(OnStartHeadsetCountDown());
        }

        IEnumerator OnStartHeadsetCountDown()
        {
            // Counts down from chargeTime by one per second: with 5 the texts (4), (3), (2), (1),
            // (0) appear at roughly 1, 2, 3, 4 and 5 seconds.
            float _index = chargeTime;
            while (_index > 0)
            {
                yield return _wfs_1;
                // Holds each tick until the first asynchronous load has set window_charging, so a
                // slow load delays the count rather than writing text to a missing window.
                while (window_charging == null)
                {
                    yield return null;
                }
                _index--;
                window_charging.content.text = "入耳即安静 智能更贴心" + "\n" + "小度主动降噪耳机屏蔽一切纷扰" + "\n" + "(" + _index + ")";
            }
            // The coupon step runs only while the player is still counted as inside.
            if (isEnter)
            {
                OnCloseBubble();
            }
        }

        private void OnCloseBubble()
        {
            // Closes but does not destroy the charging window, keeping it for reuse on the next
            // entry.
            Zion.Instance.uiCanvas.Close(window_charging.gameObject);
            anchor_Bubble.gameObject.SetActive(false);
            /* 请求集赞优惠券 type = 2 */
            DllMain.Pick(2, OnPickCouponResponse);
        }

        /// <summary>
        /// 领券
        /// </summary>
        private void OnPickCouponResponse(NetworkErrorCode errorCode, string message)
        {
            Debug.Log("[Zion] OnPickCouponResponse errorCode:" + errorCode);
            // Only OP_DONE counts as success; any other code shows the no-more-coupons window.
            if (errorCode == NetworkErrorCode.OP_DONE)
            {
                OnPickCouponSucCallBack();
            }
            else
            {
                OnPickCouponErrCallBack();
            }
        }
        /// <summary>
        /// 领取集赞优惠券成功
        /// </summary>
        private void OnPickCouponSucCallBack()
        {
            // Recorded in window_ChargeOver so leaving the trigger can close the result window
            // before it is confirmed.
            Addressables.InstantiateAsync(Singleton<AssetsCenter>.Instance.GetAssetsPath("UI/ServiceRetaining.prefab")).Completed += (obj) =>
            {
                GameObject go = obj.Result;
                window_ChargeOver = go;
                CommonRemindWindow window = go.GetComponent<CommonRemindWindow>();
                string title = "充电完成，解锁彩蛋！";
                string desc = "恭喜获得小度主动降噪耳机超值优惠券！\n快去背包查看吧！";
                window.Init(title, desc, RemindWindowType.Simple, "", Lang.Instance.FormatString("confirm"));
                Zion.Instance.uiCanvas.Open(go);
                window.onConfirmClick.AddListener(() =>
                {
                    Zion.Instance.uiCanvas.Close(go);
                    window_ChargeOver = null;
                    GameObject.Destroy(go);
                });
            };

        }
        /// <summary>
        /// 领取集赞优惠券失败
        /// </summary>
        private void OnPickCouponErrCallBack()
        {
            // Same as the success path except for the description; both share window_ChargeOver.
            Addressables.InstantiateAsync(Singleton<AssetsCenter>.Instance.GetAssetsPath("UI/ServiceRetaining.prefab")).Completed += (obj) =>
            {
                GameObject go = obj.Result;
                window_ChargeOver = go;
                CommonRemindWindow window = go.GetComponent<CommonRemindWindow>();
                string title = "充电完成，解锁彩蛋！";
                string desc = "抱歉，没有更多优惠券了。";
                window.Init(title, desc, RemindWindowType.Simple, "", Lang.Instance.FormatString("confirm"));
                Zion.Instance.uiCanvas.Open(go);
                window.onConfirmClick.AddListener(() =>
                {
                    Zion.Instance.uiCanvas.Close(go);
                    window_ChargeOver = null;
                    GameObject.Destroy(go);
                });
            };

        }
        public override void OnTriggerExit(Collider other)
        {
            base.OnTriggerExit(other);
            // A collider with no parent, or with no Player on its parent, is ignored.
            if (other.transform.parent == null || other.transform.parent.GetComponent<Baidu.VR.Player>() == null)
            {
                return;
            }
            // Cleared before anything else so that a countdown ending now does not go on to the
            // coupon step.
            isEnter = false;

            audioSource.Stop();
            if (countDownCoroutine != null)
            {
                CoroutineZion.Instance.StopCoroutine(countDownCoroutine);
                countDownCoroutine = null;
            }

            anchor_Bubble.gameObject.SetActive(false);


            // Windows are only closed here, not destroyed or cleared; window_charging stays cached
            // for the next entry.
            if (window_Welcome != null)
            {
                Zion.Instance.uiCanvas.Close(window_Welcome);
            }
            if (window_ChargeOver != null)
            {
                Zion.Instance.uiCanvas.Close(window_ChargeOver);
            }
            if (window_charging != null)
            {
                Zion.Instance.uiCanvas.Close(window_charging.gameObject);
            }
        }


    }
}
