/*
 * Relays network updates for an NPC object: Awake takes the NetworkObject on the GameObject held
 * by the first ExtralDatas entry and subscribes OnReceiveData, which logs each MapObjectInfo and
 * re-sends it through the message dispatcher under "NPC_Wigwam".
 */
using UnityEngine;
using Baidu.VR.Zion;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;

namespace Hotfix.Standard.NPC
{
    namespace Conference
    {
        public class EasyMovieTexturePlayerController : XRBehaviour
        {
            private NetworkObject _networkObject;
            public override void Awake()
            {
                _networkObject = BaseMono.ExtralDatas[0].parama.gameObject.GetComponent<NetworkObject>();
                _networkObject.OnReceiveData += OnReceiveData;
            }

            public void OnReceiveData(MapObjectInfo data, ulong timeStamp)
            {
                Debug.Log("#####: OnReceiveData NPC Data.........");
                com.ootii.Messages.MessageDispatcher.SendMessageData("NPC_Wigwam", data);
            }

            public override void OnDestroy()
            {
            }
        }
    }
}
