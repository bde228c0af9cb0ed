/*
 * Connects an avatar's TeleportEventListener gaze events to the FriendModelManager singleton.
 * Hover enter and exit switch the highlight and start the panel load, and a trigger click opens
 * the friend panel for this object.
 */
using Baidu.VR.Zion.Global.Event;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using com.ootii.Messages;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Hotfix.Standard {
    /// <summary>
    /// 每个模型加入互动模式必须携带该组件
    /// </summary>
    public class FriendMutualComponent : Baidu.VR.Zion.Internal.ILRuntimeAddition.XRBehaviour {
        private TeleportEventListener _thisFrientLister;

        public override void Start() {
            base.Start();
            Check();
        }

        private void Check() {
            // Returns when already subscribed, so each handler is added only once.
            if (_thisFrientLister) {
                return;
            }
            // The listener is looked up on this same GameObject when Start runs.
            _thisFrientLister = BaseMono.gameObject.GetComponent<TeleportEventListener>();
            _thisFrientLister.onTriggerClick += OnTrigger;
            _thisFrientLister.onHoverEnter += OnHoverEnter;
            _thisFrientLister.onHoverExit += OnHoverExit;
        }

        private void OnTrigger(Teleport.GazeType gt) {
            Debug.Log("OnTrigger");
            FriendModelManager.Instance.ToOthersTrigger(BaseMono.gameObject);
        }

        private void OnHoverExit(Teleport.GazeType gt) {
            Debug.Log("OnHoverExit");
            FriendModelManager.Instance.ToOthersRequest(BaseMono.gameObject,true);
        }

        private void OnHoverEnter(Teleport.GazeType gt) {
            FriendModelManager.Instance.ToOthersRequest(BaseMono.gameObject);
        }
    }
}
