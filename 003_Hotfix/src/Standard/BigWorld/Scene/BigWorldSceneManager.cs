/*
 * Drives prefab loading for the big-world scene and routes cross-screen messages to the firework
 * effects. Awake registers two message listeners; OnDestroy removes them and stops prefab loading.
 * Once the app context becomes active, loading starts a few frames later, and it starts again
 * whenever the player leaves this trigger. Core events of the cross-screen type carry JSON whose
 * type field selects a firework or red-envelope message, which is passed to FireworkItem's static
 * delegates.
 */
using Baidu.VR;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using UnityEngine;
using Hotfix.DeveloperTool;

namespace Hotfix.Standard.BigWorld.Scene
{
    internal class BigWorldSceneManager : StandardXRBehaviour
    {
        public override void Awake()
        {
            com.ootii.Messages.MessageDispatcher.AddListener(Baidu.VR.Zion.Internal.Message.Type.AppContext_ApplyActive.ToString(), OnApplyActiveFinished, true);
            com.ootii.Messages.MessageDispatcher.AddListener(Baidu.VR.Zion.Internal.Message.Type.CORE_EVENT.ToString(), OnInternalCoreEvent, true);
        }

        public override void OnDestroy()
        {
            com.ootii.Messages.MessageDispatcher.RemoveListener(Baidu.VR.Zion.Internal.Message.Type.AppContext_ApplyActive.ToString(), OnApplyActiveFinished, true);
            com.ootii.Messages.MessageDispatcher.RemoveListener(Baidu.VR.Zion.Internal.Message.Type.CORE_EVENT.ToString(), OnInternalCoreEvent, true);
            Baidu.VR.Singleton2<Baidu.VR.Zion.PrefabHandlerManager>.Instance.StopLoadPrefab();
        }

        public void OnApplyActiveFinished(com.ootii.Messages.IMessage rMessage)
        {
            Singleton2<CoroutineZion>.Instance.StartCoroutine(DelayLoadPrefab());
        }

        System.Collections.IEnumerator DelayLoadPrefab()
        {
            // Each null yield waits one frame, so loading starts on the third frame after the
            // message.
            yield return null;
            yield return null;
            yield return null;
            Baidu.VR.Singleton2<Baidu.VR.Zion.PrefabHandlerManager>.Instance.StartLoadPrefab(1);
        }

        public override void Start()
        {
        }

        /// <summary>
        /// True while a collider belonging to a Player is inside this trigger.
        /// </summary>
        bool inCenterPlaza;
        public override void OnTriggerEnter(Collider other)
        {
            // GetComponentInParent also checks the collider's own object, so a collider on any
            // part of the player counts.
            Player player = other.GetComponentInParent<Player>();
            if (player != null)
            {
                inCenterPlaza = true;
            }
        }

        public override void OnTriggerExit(Collider other)
        {
            Player player = other.GetComponentInParent<Player>();
            if (player != null)
            {
                inCenterPlaza = false;
                Baidu.VR.Singleton2<Baidu.VR.Zion.PrefabHandlerManager>.Instance.StartLoadPrefab(1);
            }
        }
        public static void OnInternalCoreEvent(com.ootii.Messages.IMessage rMessage)
        {
            Baidu.VR.Zion.Global.Message.CoreEvent coreEvent = (Baidu.VR.Zion.Global.Message.CoreEvent)rMessage.Data;
            if (coreEvent.type == Baidu.VR.Zion.Internal.Message.CoreEventType.CROSS_SCREEN_MSG.ToString())
            {
                string msgJsonStr = (string)coreEvent.data;
                if (!string.IsNullOrEmpty(msgJsonStr))
                {
                    // The JSON is parsed twice: first as BasicMsg to read the type, then as the
                    // specific message class. Example: a Fireworks payload is re-read as
                    // FireworksMsg and passed to every subscribed FireworkItem; other types are
                    // ignored.
                    Baidu.VR.Zion.BasicMsg basicMsg = Newtonsoft.Json.JsonConvert.DeserializeObject<Baidu.VR.Zion.BasicMsg>(msgJsonStr);
                    if (basicMsg.type == "Fireworks")
                    {
                        Baidu.VR.Zion.FireworksMsg fireworksMsg = Newtonsoft.Json.JsonConvert.DeserializeObject<Baidu.VR.Zion.FireworksMsg>(msgJsonStr);
                        Hotfix.Standard.BigWorld.Firework.FireworkItem.onPlayFireworkCall?.Invoke(fireworksMsg);
                    }
                    else if (basicMsg.type == "RedEnvelope")
                    {
                        Baidu.VR.Zion.RedEnvelopeMsg redMsg = Newtonsoft.Json.JsonConvert.DeserializeObject<Baidu.VR.Zion.RedEnvelopeMsg>(msgJsonStr);
                        Hotfix.Standard.BigWorld.Firework.FireworkItem.onPlayRedEnvelopeCall?.Invoke(redMsg);
                    }
                }
            }
        }
    }
}
