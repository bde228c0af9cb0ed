/*
 * Seat for the cloud-driving car. The sit button moves the player onto a seat anchor, sets the
 * sitting animation and plays a promo video. The stand button returns the player to where they
 * stood. The video's type and address arrive over the network through a NetworkObject on the
 * video's object, and OnReceiveData keeps the last non-empty value of each. ExtralDatas slots 0 to
 * 3 must hold the video, the seat anchor, the sit button and the stand button.
 */
using UnityEngine;
using static Teleport;
using Baidu.VR.Zion;
using Baidu.VR;
using Baidu.VR.Zion.Global.Event;
using UnityEngine.Video;

namespace Hotfix.Standard.BigWorld.Apollo
{
    public class Apollo_YunDaiJia : ApolloBase
    {
        private NetworkObject networkObject;

        private VideoPlayer video;

        private Transform anchor_sitdown;

        private Transform btn_sitdown;

        private Transform btn_stand;

        /// <summary>
        /// Feet position saved when the player sits, so Stand can put them back there.
        /// </summary>
        private Vector3 anchor_stand;

        private TeleportEventListener eventSitdown;

        private TeleportEventListener eventStand;

        /// <summary>
        /// These stay empty until a network update arrives, so before then PlayTrailer does
        /// nothing.
        /// </summary>
        string curMediaType = "";
        string curMediaName = "";
        string curMediaUri = "";

        public override void Awake()
        {
            base.Awake();

            video = BaseMono.ExtralDatas[0].parama.GetComponent<VideoPlayer>();
            anchor_sitdown = BaseMono.ExtralDatas[1].parama;
            btn_sitdown = BaseMono.ExtralDatas[2].parama;
            btn_stand = BaseMono.ExtralDatas[3].parama;

            eventSitdown = btn_sitdown.GetComponent<TeleportEventListener>();
            eventStand = btn_stand.GetComponent<TeleportEventListener>();
            networkObject = BaseMono.ExtralDatas[0].parama.GetComponent<NetworkObject>();
        }

        public override void Start()
        {
            base.Start();

            eventSitdown.onTriggerClick += SitDown;
            eventStand.onTriggerClick += Stand;
            btn_sitdown.gameObject.SetActive(true);
            // Only one button is visible at a time. SitDown and Stand swap them, so the two
            // handlers always alternate.
            btn_stand.gameObject.SetActive(false);

            if(networkObject != null)
            {
                // Subscribed only when the video object carries a NetworkObject. Without one, the
                // media fields stay empty.
                networkObject.OnReceiveData += OnReceiveData;
            }
        }

        public void OnReceiveData(MapObjectInfo data, ulong timeStamp)
        {
            VarPool varPool = data.Object.Pool;
            // Each key is read on its own, so an update carrying only some of them leaves the
            // others at their last value. A value that is empty or not a string fails the
            // as-string check and is ignored.
            if(varPool.AllVars.TryGetValue("usr.media.type", out VarObj varUsrType))
            {// 数据更新成功
                if(!string.IsNullOrEmpty(varUsrType?.Var as string))
                {// 数据不能为空
                    curMediaType = varUsrType.Var as string;
                }
            }

            if (varPool.AllVars.TryGetValue("usr.media.name", out VarObj varUsrName))
            {// 数据更新成功
                if (!string.IsNullOrEmpty(varUsrName?.Var as string))
                {// 数据不能为空
                    curMediaName = varUsrName.Var as string;
                }
            }

            if (varPool.AllVars.TryGetValue("usr.media.uri", out VarObj varUsrUri))
            {// 数据更新成功
                if (!string.IsNullOrEmpty(varUsrUri?.Var as string))
                {// 数据不能为空
                    curMediaUri = varUsrUri.Var as string;
                }
            }
        }

        private void PlayTrailer()
        {
            // Only the type "video" plays, and a clip that is already running is not restarted.
            if(curMediaType == "video" && video.isPlaying == false)
            {
                video.enabled = true;
                video.url = curMediaUri;
                video.Play();

                Debug.Log("云代驾车 - 播放宣传片");
            }
        }

        private void SitDown(GazeType type)
        {
            btn_sitdown.gameObject.SetActive(false);
            btn_stand.gameObject.SetActive(true);
            // Stored before the teleport, because after the move feetPositionGuess would report
            // the seat.
            anchor_stand = Player.Instance.feetPositionGuess;

            Vector3 anchorPos = anchor_sitdown.position;
            Vector3 anchorRot = anchor_sitdown.forward;
            // The feet go to the anchor's position and the view turns to face along the anchor's
            // forward axis.
            Player.Instance.SetFeetPositionAndLookDirection(anchorPos, anchorRot);
            Player.Instance.GetComponentInChildren<Animator>().SetBool("isSitdown", true);
            Debug.Log("[ApolloPark] 玩家坐下到 5G云驾驶");

            PlayTrailer();
        }

        private void Stand(GazeType type)
        {
            Debug.Log("[ApolloPark] 玩家站起 5G云驾驶");
            btn_sitdown.gameObject.SetActive(true);
            btn_stand.gameObject.SetActive(false);
            // Only the position is restored. The look direction stays as it was set at the seat.
            Player.Instance.SetFeetPosition(anchor_stand);
            Player.Instance.GetComponentInChildren<Animator>().SetBool("isSitdown", false);
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            eventSitdown.onTriggerClick -= SitDown;
            eventStand.onTriggerClick -= Stand;
        }
    }
}
