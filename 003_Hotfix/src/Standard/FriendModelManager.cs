/*
 * Drives the friend panel that appears above another avatar. Hovering an avatar within 15 units
 * turns on its highlighter and starts a one-time async load of the panel prefab. A click then
 * attaches the panel above that avatar through headTopManager and asks FriendDefine for the
 * player's own friend list, then if needed the apply-history list. Those replies pick whether the
 * panel shows the friend, applied or add state. Update shows or hides the panel by scale each
 * frame and releases the click lock 0.3 seconds after a click.
 */
using Baidu.VR.Zion;
using Baidu.VR.Zion.Internal.Message;
using com.ootii.Messages;
using Hotfix.Core;
using System;
using UnityEngine;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;

namespace Hotfix.Standard {
    public class FriendModelManager : Baidu.VR.Zion.Internal.ILRuntimeAddition.XRBehaviour {
        private static FriendModelManager _instance;
        private UnityEngine.Transform _uiNode;
        private FriendAddUI _frientaddUI;
        private NetworkAvatar _networkAvatar;
        private bool _isShow;//是否显示UI
        private bool _isInit;//是否初始化过UI
        private UnityEngine.GameObject _curTarget;

        #region ----- 模型滑过描边 -----
        /// <summary>
        /// 模型滑过描边
        /// </summary>
        public BaiduVR.HighlightRendering.Highlighter _targetLight;
        #endregion

        #region ----- 头顶UIFun -----

        private bool _isWait = true;

        private bool _isOnclick; //按钮点击过多
        private float _timeClick;//点击时间

        #endregion

        #region ----- 单例模式 -----
        public static FriendModelManager Instance
        {
            get { return _instance; }
        }

        #endregion

        public override void Awake()
        {
            base.Awake();
            UnityEngine.Object.DontDestroyOnLoad(BaseMono.gameObject);
            // Only the first instance becomes the singleton; a later one is kept across scenes but
            // is never returned by Instance.
            if (_instance == null) _instance = this;
        }

        public override void Start()
        {
            base.Start();
        }

        private void OnFriendAddUI(UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationHandle<GameObject> obj) {
            var friend = obj.Result;
            _frientaddUI = friend.GetXRComponent<FriendAddUI>();
            _uiNode = friend.transform;
        }

        private void InitFrientaddUI() {
            // Unity's null check is true for a destroyed Transform, so when the panel's GameObject
            // is gone the stale component is cleared and the prefab is loaded again.
            if (_frientaddUI != null && _uiNode == null) {
                _frientaddUI = null;
                _isInit = false;
            }
            // _isInit stays true while the load is pending, so repeated hovers start only one
            // load.
            if (_frientaddUI == null&&!_isInit) {
                _isInit = true;
                InternalAddressable.InstantiateAsync("Assets/Prefabs/VR/UI/ApplyforFriendPanel.prefab").Completed += OnFriendAddUI;
            }
        }

        /// <summary>
        /// 全部命中触发器OnTriggerStay
        /// </summary>
        /// <param name="target"></param>
        public void ToOthersTrigger(UnityEngine.GameObject target) {

            if (_isOnclick) return;

            // The lock is taken before the null checks, so even an ignored click blocks further
            // clicks until Update releases it.
            _isOnclick = true;

            // Requires _uiNode and _frientaddUI to be set by the panel load, started on hover; a
            // click before it completes is ignored.
            if (_uiNode == null || _frientaddUI == null) return;
            if (target != null && target != Baidu.VR.Player.Instance.transform.gameObject) {
                if (_curTarget == null) _curTarget = target;

                // Clicking a different avatar closes the panel at the old one and forces it shown;
                // clicking the same avatar again toggles it.
                if (_curTarget != target) {
                    //退出
                    Zion.Instance.headTopManager.Close(_uiNode.gameObject,HeadTopShowType.Name);
                    _isShow = true;
                } else {
                    _isShow = !_isShow;
                }

                _curTarget = target;

                _networkAvatar = target.transform.GetComponent<NetworkAvatar>();
                // Checks against the player's own friend list. CheckFriend reads _networkAvatar
                // when the reply arrives, so it uses the most recently clicked avatar.
                FriendDefine.GetFriendList(GlobalData.Instance.Me.NetworkId, CheckFriend);
                _frientaddUI.WaitNext();
                Zion.Instance.headTopManager.Show(target.transform, _uiNode.gameObject,HeadTopShowType.Firend);
            }
        }

        public override void Update() {
            base.Update();

            // The avatar it was shown over is gone (it left, or the space changed): the panel goes with it.
            if (_curTarget == null) _isShow = false;
            if (_uiNode) {
                // Shown at 0.003 scale only when toggled on and the UI is not waiting; otherwise
                // it is shrunk to zero rather than deactivated.
                if (_isShow && !_frientaddUI.IsWait) {
                    _uiNode.localScale = new UnityEngine.Vector3(0.003f, 0.003f, 0.003f);
                } else {
                    _uiNode.localScale = UnityEngine.Vector3.zero;
                }
            }

            if (_isOnclick) {
                _timeClick += UnityEngine.Time.deltaTime;

                // At 60 fps, with frames of about 0.0167 s, roughly 19 frames pass before
                // _timeClick exceeds 0.3 and clicks are accepted again.
                if (_timeClick > .3f) {
                    _isOnclick = false;
                    _timeClick = 0f;
                }
            }
        }
    
        public void ToOthersRequest(UnityEngine.GameObject target, bool isleave = false) {

            // Every hover, whether enter or exit, makes sure the panel prefab is loaded or
            // loading.
            InitFrientaddUI();

            // isleave true (hover exit) turns the highlight off and false turns it on, both only
            // within 15 units. A highlight turned on nearby stays on if the hover ends beyond that
            // distance.
            if (isleave) {
              
                var thisPos = Baidu.VR.Player.Instance.transform.position;
                var targetPos = target.transform.position;

                if (UnityEngine.Vector3.Distance(thisPos, targetPos) < 15f) {
                    _targetLight = target.GetComponent<BaiduVR.HighlightRendering.Highlighter>();
                    _targetLight.Off();
                }
            } else {

                var thisPos = Baidu.VR.Player.Instance.transform.position;
                var targetPos = target.transform.position;

                if (UnityEngine.Vector3.Distance(thisPos, targetPos) < 15f) {
                    _targetLight = target.GetComponent<BaiduVR.HighlightRendering.Highlighter>();
                    _targetLight.On();
                }
            }
        }

        /// <summary>
        ///  查询是不是邀请的好友
        /// </summary>
        /// <param name="reponse"></param>
        private void CheckFriend(FriendReponse reponse) {
            
            // A failed reply or null data falls through to the apply-history check instead of
            // ending the chain.
            if (reponse.isSucceed && reponse.data != null) {
                bool isFriend = false;
                foreach (var item in reponse.data.friends) {

                    if (item.id == _networkAvatar.Id) {
                        isFriend = true;
                    }
                }

                if (isFriend) {
                    _frientaddUI.ChangeType(EFriendUiType.IsFriend, _networkAvatar.Id, _networkAvatar.name);
                    return;
                }
            }

            FriendDefine.GetFriendApplyHistoryList(GlobalData.Instance.Me.NetworkId,CheckIsAppFriend);
        }
        /// <summary>
        /// 查询是否自己启动过邀请
        /// </summary>
        /// <param name="reponse"></param>
        private void CheckIsAppFriend(FriendReponse reponse) {
            
            if (reponse.isSucceed && reponse.data != null) {
                bool isFriend = false;
                foreach (var item in reponse.data.friends) {

                    // Only entries whose id matches and whose status is INIT count; entries in any
                    // other status lead to the AddFriend state.
                    if (item.id == _networkAvatar.Id && item.status == FriendApplyStatus.INIT) {
                        isFriend = true;
                    }
                }

                if (isFriend) {
                    _frientaddUI.ChangeType(EFriendUiType.ApplyFriend, _networkAvatar.Id, _networkAvatar.name);
                    return;
                }
            }
            //默认显示添加好友按钮
            _frientaddUI.ChangeType(EFriendUiType.AddFriend, _networkAvatar.Id, _networkAvatar.name);
        }

    }
   
}
