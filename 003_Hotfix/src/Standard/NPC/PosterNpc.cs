/*
 * Ties a poster object to a like counter kept on a remote service. When networked data arrives,
 * the poster url is handed to the XRnpc singleton under this object's id, and a vote id is turned
 * into a JSON body such as {"auto_id":42} and used to fetch the current count and whether the user
 * has voted. Like and cancel requests come in through callbacks registered with XRnpc in Awake and
 * go out as HTTP messages through MessageDispatcher. On success the cached count moves by one, and
 * the new count and like state are pushed back to XRnpc. Vote and CancelVote send the body built
 * from the last vote id, so that data has to arrive first.
 */
using com.ootii.Messages;
using Baidu.VR.Zion;
using Baidu.VR.Zion.Global;
using Baidu.VR.Zion.Global.Event;
using Baidu.VR.Zion.Internal;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using Baidu.VR.Zion.Internal.Message;
using Newtonsoft.Json;
using UnityEngine;

namespace Hotfix.Standard.NPC
{
    public class PosterNpc : XRBehaviour
    {
        public override void Awake()
        {
            // Slot 0 of the extra data must hold the network object; its id, cast to int, is the
            // key this poster uses with XRnpc.
            _obj = BaseMono.ExtralDatas[0].parama.GetComponent<NetworkObject>();
            npcId = (int)_obj.Id;
            // Each poster takes the likes sent for its own id while it is in the scene.
            XRnpc.GetInstance().SetLikeMessage(id => { if (id == npcId && BaseMono != null) Vote(); });
            // Both handlers check BaseMono, so a like or cancel that arrives after the host object
            // is gone does nothing.
            XRnpc.GetInstance().SetCancleLikeMessage(id => { if (id == npcId && BaseMono != null) CancelVote(); });
            _obj.OnReceiveData += OnReceiveData;
        }

        private void OnReceiveData(MapObjectInfo data, ulong timeStamp)
        {
            Debug.LogWarning("PosterNpc::ReceiveData data:" + data);
            //解析        
            var vars = data.Object.Pool;

            // A non-string value is skipped, which leaves the previous url in place.
            if (vars.AllVars.TryGetValue("usr.url.develop_haibao_url", out VarObj var))
            {
                if (var != null)
                {
                    if (var.Var is string)
                    {
                        PosterUrl = (string)var.Var;
                        XRnpc.GetInstance().SetUrl(npcId, PosterUrl);
                    }
                }
            }
            if (vars.AllVars.TryGetValue("usr.url.develop_vote_id", out var))
            {
                if (var != null)
                {
                    if (var.Var is long)
                    {
                        // The vote id arrives as a boxed long and is narrowed to int. Each new id
                        // rebuilds the request body, for example 42 gives {"auto_id":42}, and
                        // refreshes the count at once.
                        autoId = (int)(long)var.Var;
                        Debug.Log("autoId" + autoId);
                        LitJson.JsonData data1 = new LitJson.JsonData();
                        data1["auto_id"] = autoId;
                        body = data1.ToJson();
                        GetVoteNum();
                    }
                }
            }
        }

        public void Vote()
        {
            Debug.Log("[Zion] VOTE body: " + body);
            // The request is asynchronous, and the count changes only inside the response
            // callback.
            var msgData = new HTTP()
            {
                url = HttpProtocol.VOTE,
                method = "POST",
                param = body,
                response = new System.Action<int, string>((errorCode, message) =>
                {
                    bool isSuccess = false;
                    // Success needs both a zero transport error code and a zero code in the
                    // response body; anything else counts as a failure.
                    if (errorCode == 0)
                    {
                        var response = JsonConvert.DeserializeObject<BasicHttpResponse>(message);
                        if (response.code == 0)
                        {
                            isSuccess = true;
                        }
                    }

                    if (isSuccess)
                    {
                        // The local count moves by one instead of being fetched again, for example
                        // 10 becomes 11. The flag passed to SetCanLike has the same meaning as
                        // voted in GetVoteNum: true after a like and false after a cancel.
                        initialLikeNum++;
                        XRnpc.GetInstance().SetLikeNumber(npcId, initialLikeNum);
                        XRnpc.GetInstance().SetCanLike(npcId, true);  //代点赞控件
                        onVoteSuccess?.Invoke();
                    }
                    else
                    {
                        onVoteFailed?.Invoke();
                    }
                    // The result is reported to XRnpc on success and on failure, after the
                    // matching callback has run.
                    XRnpc.GetInstance().SetGiveALikeResult(npcId, isSuccess);

                })
            };
            MessageDispatcher.SendMessageData(Type.HTTP.ToString(), msgData);
        }

        public void CancelVote()
        {
            Debug.Log("[Zion] CancelVote body: " + body);
            var msgData = new HTTP()
            {
                url = HttpProtocol.CANCLE_VOTE,
                method = "POST",
                param = body,
                response = new System.Action<int, string>((errorCode, message) =>
                {
                    bool isSuccess = false;
                    if (errorCode == 0)
                    {
                        var response = JsonConvert.DeserializeObject<BasicHttpResponse>(message);
                        if (response.code == 0)
                        {
                            isSuccess = true;
                        }
                    }
                    if (isSuccess)
                    {

                        // Mirrors Vote: 11 becomes 10, and the liked flag is cleared.
                        initialLikeNum--;
                        XRnpc.GetInstance().SetLikeNumber(npcId, initialLikeNum);
                        XRnpc.GetInstance().SetCanLike(npcId, false);//代点赞控件
                        onCancelVoteSuccess?.Invoke();
                    }
                    else
                    {
                        onCancelFailed?.Invoke();
                    }
                    XRnpc.GetInstance().SetGiveALikeResult(npcId, isSuccess);
                })
            };
            MessageDispatcher.SendMessageData(Type.HTTP.ToString(), msgData);
        }

        public void GetVoteNum()
        {
            // The vote id goes as a query parameter, for example ?auto_id=42 appended to the count
            // endpoint.
            var url = string.Format("{0}?auto_id={1}", HttpProtocol.GET_NUM_VOTES, autoId.ToString());
            Debug.Log("[Zion] getNumLikes url:" + url);
            var msgData = new HTTP()
            {
                url = url,
                method = "GET",
                response = new System.Action<int, string>((errorCode, message) =>
                {
                    // A non-zero transport error or response code is dropped without a log; only a
                    // missing data block is logged.
                    if (errorCode == 0)
                    {
                        VoteNumResponse response = JsonConvert.DeserializeObject<VoteNumResponse>(message);
                        if (response.code == 0)
                        {
                            if (response.data != null)
                            {
                                // The server count replaces the cached one, so later local changes
                                // by one start from it.
                                initialLikeNum = response.data.vote_num;
                                XRnpc.GetInstance().SetCanLike(npcId, response.data.voted);//代点赞控件
                                Debug.Log("本用户已经投票: " + response.data.voted);
                                XRnpc.GetInstance().SetLikeNumber(npcId, initialLikeNum);
                                Debug.Log("获得赞数: " + response.data.vote_num);
                            }
                            else
                            {
                                Debug.LogError("投票数据获取失败: " + message);
                            }
                        }
                    }
                })
            };
            MessageDispatcher.SendMessageData(Type.HTTP.ToString(), msgData);
        }
        /// <summary>
        /// Taken from the network object id in Awake and compared with the ids passed to the XRnpc
        /// callbacks.
        /// </summary>
        private int npcId;
        private int initialLikeNum;  //投票数据
        private NetworkObject _obj;
        private TeleportEventListener teleportEventListenerLike;
        private TeleportEventListener teleportEventListenerCancelLike;
        private string PosterUrl;   //图片url
        /// <summary>
        /// JSON body shared by Vote and CancelVote; it is null until a vote id has arrived.
        /// </summary>
        private string body;
        private int autoId;    //投票ID
        /// <summary>
        /// These actions are raised after the XRnpc count and flag are updated and before
        /// SetGiveALikeResult is called.
        /// </summary>
        public System.Action onVoteSuccess;
        public System.Action onCancelVoteSuccess;
        public System.Action onVoteFailed;
        public System.Action onCancelFailed;
    }
}
