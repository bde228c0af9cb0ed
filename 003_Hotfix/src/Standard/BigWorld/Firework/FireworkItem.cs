/*
 * Plays firework and red-envelope effects when other code invokes two static delegates with parsed
 * messages. Awake reads a root holding one child per firework subtype from the first extra entry
 * and a ParticleItem from the second. It then subscribes both handlers and draws a random delay. A
 * firework message plays the child named by the prefix plus its subtype. A red-envelope message,
 * unless guest logic applies, waits that delay and plays the envelope effect. It then requests a
 * coupon and shows a dialog if the request succeeds.
 */
using Baidu.VR;
using Baidu.VR.Internal.Core.Utils;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using UnityEngine;
using Hotfix.Core;
namespace Hotfix.Standard.BigWorld.Firework
{
    public class FireworkItem : XRBehaviour
    {
        #region  烟花系统 

        Transform fireworksRoots;

        ParticleItem particleItem;

        string _baseEffectParent = "Effect_";  //烟花父级目录等前缀

        /// <summary>
        /// Static, so every live FireworkItem subscribes and a single invoke plays the effect on
        /// each one.
        /// </summary>
        public static System.Action<Baidu.VR.Zion.FireworksMsg> onPlayFireworkCall;

        public static System.Action<Baidu.VR.Zion.RedEnvelopeMsg> onPlayRedEnvelopeCall;

        /// <summary>
        /// Drawn once in Awake after reseeding from the clock's ticks, so the delay between 0 and
        /// 100 seconds is fixed for this instance and varies between runs.
        /// </summary>
        float redEnvelopWaitTime; //等待落下时间


        public override void Awake()
        {
            base.Awake();
            fireworksRoots = BaseMono.ExtralDatas[0].parama;

            particleItem = BaseMono.ExtralDatas[1].parama.gameObject.GetXRComponent<ParticleItem>();

            onPlayFireworkCall += OnPlayFireworkCallback;

            onPlayRedEnvelopeCall += OnPlayRedEnvelopeCallback;

            UnityEngine.Random.InitState((int)System.DateTime.Now.Ticks);
            redEnvelopWaitTime = UnityEngine.Random.Range(0f, 100f);
        }

        public override void OnDestroy()
        {
            onPlayFireworkCall -= OnPlayFireworkCallback;
            onPlayRedEnvelopeCall -= OnPlayRedEnvelopeCallback;
        }

        void OnPlayFireworkCallback(Baidu.VR.Zion.FireworksMsg _msg)
        {
            Debug.Log($"Firework Effect Play:烟花，时长：{_msg.data.duration}   类型：{_msg.data.subtype.ToString()}");

            // Example: a subtype that prints as 2 looks up a direct child named Effect_2 and plays
            // it for the message's duration.
            fireworksRoots.Find(_baseEffectParent + _msg.data.subtype.ToString())
                .gameObject.GetXRComponent<ParticleItem>()?.OnStartPlayParticle(_msg.data.duration);
        }



        void OnPlayRedEnvelopeCallback(Baidu.VR.Zion.RedEnvelopeMsg _redmsg)
        {
            Debug.Log($"Firework Effect Play:红包雨，时长：{_redmsg.data.duration}");
            // Guests get neither the envelope effect nor the coupon request.
            if (GuestLogic.NeedGuestLogic) return;


            Singleton2<CoroutineZion>.Instance.StartCoroutine(OnStartWaitTime(_redmsg, redEnvelopWaitTime));
        }



        System.Collections.IEnumerator OnStartWaitTime(Baidu.VR.Zion.RedEnvelopeMsg _redmsg,float waitTime)
        {
            yield return new WaitForSeconds(waitTime);
            // The scene may have been left while waiting.
            if (BaseMono == null)
                yield break;
            // The coupon request is made only from ParticleItem's end callback, after the effect
            // has run for the full duration, and it passes the message's subtype.
            particleItem?.OnStartPlayParticle(_redmsg.data.duration, () =>
            {
                //结束回调

                DllMain.Pick(_redmsg.data.subtype, OnPickCouponResponse);
                 
            });
        }
  
        private void OnPickCouponResponse(Baidu.VR.Zion.NetworkErrorCode errorCode, string message)
        {
            Debug.Log("[Zion] OnPickCouponResponse errorCode:" + errorCode);
            // Only OP_DONE counts as success; any other code goes to OnPickCouponErrCallBack.
            if (errorCode == Baidu.VR.Zion.NetworkErrorCode.OP_DONE)
            {
                OnPickCouponSucCallBack();
            }
            else
            {
                OnPickCouponErrCallBack();
            }
        }

        private void OnPickCouponSucCallBack()
        {
            Debug.Log("显示获取优惠券成功弹窗============");
            // Uses the same reminder prefab as the elevator dialog with a single confirm button;
            // confirming closes and destroys this instance.
            UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationHandle<UnityEngine.GameObject> asyncOperationHandle = InternalAddressable.InstantiateAsync(Singleton2<AssetsCenter>.Instance.GetAssetsPath("UI/ServiceRetaining.prefab"));
            asyncOperationHandle.Completed += (UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationHandle<UnityEngine.GameObject> obj) =>
            {
                UnityEngine.GameObject dialog_obj = obj.Result;
                Baidu.Zion.Internal.UI.CommonRemindWindow dialog = dialog_obj.GetComponent<Baidu.Zion.Internal.UI.CommonRemindWindow>();
                dialog.Init("获得优惠券", "您被一个红包砸中了，快去背包中查看吧！", Baidu.Zion.Internal.UI.RemindWindowType.CONFIRM, "", Lang.Instance.FormatString("confirm"));
                Zion.Instance.uiCanvas.Open(dialog_obj);
                dialog.onConfirmClick.AddListener(() =>
                {
                    Zion.Instance.uiCanvas.Close(dialog_obj);
                    GameObject.Destroy(dialog_obj);
                });
            };
        }

        private void OnPickCouponErrCallBack()
        {
        }

        #endregion
    }
}
