/*
 * Drives one collectible shell in the scene. Gaze hover shows a throttled tip and a highlight. A
 * trigger click sends an interaction request built from the first client function the network
 * object delivered. If the server accepts the pick, the code plays a first-time or repeat sound,
 * records an analytics event, tells listeners to refresh the shell count, and plays the pick
 * effect toward the hand or head that clicked. Whether this is the first pick is kept in
 * PlayerPrefs per account.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BaiduVR.HighlightRendering;
using baidu.VR.SpeechAsistant;
using Baidu.VR;
using Baidu.VR.Internal.Core;
using Baidu.VR.Internal.Core.Utils;
using Baidu.VR.Internal.DataAnalysis;
using Baidu.VR.Zion;
using Baidu.VR.Zion.Global.Event;
using Baidu.VR.Zion.Global.Message;
using Baidu.VR.Zion.Internal;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using com.ootii.Messages;
using Hotfix.Standard.UI;
using static Teleport;
using UnityEngine;
using Object = UnityEngine.Object;
using MessageConfig = Baidu.VR.Zion.Internal.Message.Type;

namespace Hotfix.Standard
{
    /// <summary>
    /// 为贝壳收集使用
    /// </summary>
    public class Shell : XRBehaviour
    {
        /// <summary>
        /// Set by the network object's client-function callback; clicks send nothing while it is
        /// null or empty.
        /// </summary>
        private List<ClientFunction> functionList;
        private AudioPlay _audioPlayer;
        private TeleportEventListener _eventListener;
        private NetworkObject _obj;

        /// <summary>
        /// Per-account key prefix: the name of the account logged in now, the same in every run.
        /// </summary>
        public static string ID => Singleton2<ClientManager>.Instance.AccountInfo.name;
        /// <summary>
        /// Built once when the instance is created, from the account name at that moment, as the
        /// key for the first-pick flag.
        /// </summary>
        public string FirstPickUp = ID + "FirstPickUp";
        public override void OnTriggerEnter(Collider other)
        {
            Debug.Log("OnTriggerEnter");
            if (other.GetComponentInParent<Player>() != null)
            {
                // This flag uses the bare account-name key, which is separate from the FirstPickUp
                // key read by OnClick.
                if (PlayerPrefs.GetInt(ID, 0) == 0)
                {
                    PlayerPrefs.SetInt(ID, 1);
                }
            }
        }

        public override void Awake()
        {
            // ExtralDatas slots are positional: 0 holds the audio player, 1 the teleport event
            // listener, and 2 the network object. Each slot must hold that component.
            _audioPlayer = BaseMono.ExtralDatas[0].parama.GetComponent<AudioPlay>();
            _eventListener = BaseMono.ExtralDatas[1].parama.GetComponent<TeleportEventListener>();
            _obj = BaseMono.ExtralDatas[2].parama.GetComponent<NetworkObject>();
            _obj.OnReceiveClientFunction += OnReceiveClientFunction;
            _eventListener.onTriggerClick += OnClick;
            _eventListener.onHoverEnter += OnHoverEnter;
            _eventListener.onHoverExit += OnHoverExit;
            // The same name and arguments are passed to RemoveListener in OnDestroy, so the
            // registration does not outlive this object.
            MessageDispatcher.AddListener(MessageConfig.Name.ToString(), OnInternalCoreEvent, true);
        }

        public override void OnDestroy()
        {
            MessageDispatcher.RemoveListener(MessageConfig.Name.ToString(), OnInternalCoreEvent, true);
        }

        private bool _tipsTrigger = true;
        private void OnHoverEnter(GazeType gt)
        {
            // The tip shows at most once per 3 s; TipsInterval re-arms it. The highlight still
            // turns on for every hover.
            if (_tipsTrigger)
            {
                _tipsTrigger = false;
                Singleton2<CoroutineZion>.Instance.StartCoroutine(TipsInterval());

                Tips.ShowTips(Lang.Instance.FormatString("pick_shell_success"));
            }
            BaseMono.GetComponent<Highlighter>().On();
        }
        
        System.Collections.IEnumerator TipsInterval()
        {
            yield return new WaitForSeconds(3);
            _tipsTrigger = true;
        }

        private void OnHoverExit(GazeType gt)
        {
            Debug.Log("OnHoverExit");
            BaseMono.GetComponent<Highlighter>().Off();
        }

        private void OnClick(GazeType gt)
        {
            if (GuestLogic.NeedGuestLogic)
            {
                MessageDispatcher.SendMessage("StopGusetLogic");
                return;
            }

            // The flag is read before the request, so the callback uses its value at click time.
            // When the key is missing, the default 0 selects the first-pick branch.
            var firstPickUp = PlayerPrefs.GetInt(FirstPickUp, 0);

            Debug.Log("##### Pick Start");
            if (functionList != null && functionList.Count > 0)
            {
                // The request text is "#" followed by the trigger type, a space and the function
                // name, all taken from the first entry only.
                _obj.SendInteractionRequest("#" + functionList[0].strTriggerType + " " + functionList[0].strName, (NetworkErrorCode errorCode, string message) =>
                {
                    Debug.Log("##### Pick Responese" + errorCode);
                    if (errorCode == NetworkErrorCode.OP_DONE)
                    {
                        if (firstPickUp == 0)
                        {
                            PlayerPrefs.SetInt(FirstPickUp, 1);
                            PickOnlyOnce();
                            // The extra tip is sent only on these four platforms, not on VR.
                            if (DllMain.curPlatform == PlatformPath.IOS || DllMain.curPlatform == PlatformPath.ANDROID || DllMain.curPlatform == PlatformPath.WINDOWS || DllMain.curPlatform == PlatformPath.OSX)
                                MessageDispatcher.SendMessage("openPickShellTip");
                        }
                        else
                        {
                            PickUpAudio();
                        }
                        RecordPickShell();
                        // ShellHandUI listens for this message and refreshes its displayed count.
                        MessageDispatcher.SendMessage("UpdateShellCount");
                        Tips.ShowTips("恭喜你!    贝壳+1");

                        // The effect flies toward whichever hand clicked. Any other gaze type
                        // targets the head transform.
                        if (gt == GazeType.LeftHand)
                        {
                            PickShellManager.Instance.Play(BaseMono.transform, Singleton2<Player>.Instance.leftHand.transform);
                        }
                        else if (gt == GazeType.RightHand)
                        {
                            PickShellManager.Instance.Play(BaseMono.transform, Singleton2<Player>.Instance.rightHand.transform);
                        }
                        else
                        {
                            PickShellManager.Instance.Play(BaseMono.transform, Singleton2<Player>.Instance.hmdTransform);
                        }
                    }
                    else if (errorCode == NetworkErrorCode.AlreadyPicked)
                    {
                        Tips.ShowTips(Lang.Instance.FormatString("pick_once"));
                    }
                });
            }
        }

        void OnReceiveClientFunction(List<ClientFunction> clientFunction)
        {
            Debug.Log("[Zion] Shell::OnReceiveClientFunction");
            functionList = clientFunction;
        }

        void RecordPickShell()
        {
            // Records the current coin count, time and space id and name under fixed keys, with a
            // fixed data source passed to DataAnalysis.
            var hashtable = new Hashtable();
            hashtable.Add("001001", "1");
            hashtable.Add("001002", "10");
            hashtable.Add("001003", "场景拾取");
            hashtable.Add("001005", Singleton2<ClientManager>.Instance.coinXirang.ToString());
            hashtable.Add("999999", CommonInfo.currentTime.ToString());
            hashtable.Add("999998", CommonInfo.currentSpaceId.ToString());
            hashtable.Add("999997", CommonInfo.currentSpace.name);
            DataAnalysis.Get().Record(hashtable, (DataSource)1094114);
        }

        void NearByAudio()
        {
            var txt = Lang.Instance.FormatString("first_find_vr");

            if (DllMain.curPlatform == PlatformPath.VR)
            {
                if (Zion.Instance.configs.GetConfig<MainConfig>().channelID == 7)
                {
                    txt = Lang.Instance.FormatString("first_find_vr_guest");
                }
            }
            else
            {
                txt = Lang.Instance.FormatString("first_find_mobile");
            }
            
            PlayAudio(txt);
        }

        void PickUpAudio()
        {
            AudioEffectPlayer.Instance.PlayEffect("pick_up_shell");
        }

        void PickOnlyOnce()
        {
            AudioEffectPlayer.Instance.PlayEffect("first_pick_up");
        }

        void PlayAudio(string txt)
        {
        }

        public void OnInternalCoreEvent(com.ootii.Messages.IMessage rMessage)
        {
            CoreEvent loEvent = (CoreEvent)rMessage.Data;
        }
    }
}
