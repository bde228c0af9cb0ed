/*
 * Wraps the core messaging layer's friend and phone features in static calls. Each Get* request
 * puts its callback on a queue for that kind of request and sends a message through
 * MessageDispatcher. The single CORE_EVENT listener registered in Init sends each success or
 * failure event to a handler. That handler wraps the payload in a FriendReponse and dequeues the
 * oldest callback, so replies pair with requests first-in, first-out. Notifications the core
 * pushes unasked (list updates, apply replies, phone call, answer, hang-up, abort) go straight to
 * the static events. Send* calls build a message object and send it; the apply, apply-reply and
 * delete sends also record an analytics entry through DataAnalysis.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Baidu.VR.Zion.Global.Message;
using Baidu.VR.Zion.Internal.Message;
using Baidu.VR.Internal.DataAnalysis;
using Baidu.VR.Zion;
using com.ootii.Messages;
using Type = Baidu.VR.Zion.Internal.Message.Type;
using CoreEventType = Baidu.VR.Zion.Internal.Message.CoreEventType;


namespace Hotfix.Standard
{
    /// <summary>
    /// Every caller in the process shares this state: the four callback queues and the last
    /// apply-history list that was fetched.
    /// </summary>
    public static class FriendDefine
    {
        /// <summary>
        /// These are raised directly from the CORE_EVENT listener and are not tied to any queued
        /// request. The phone events pass the event data cast to Phone. The apply-response event
        /// passes it cast to Baidu.VR.Zion.FriendApply.
        /// </summary>
        public static event FriendUpdate onFriendListChangeUpd;
        public static event FriendUpdate onFriendApplyListChangeUpd;
        public static event FriendResponse onFriendApplyResponseUpd;
        public static event FriendPhoneCallback onPhoneCallUpd;
        public static event FriendPhoneCallback onPhoneAnswerUpd;
        public static event FriendPhoneCallback onPhoneHungUpUpd;
        public static event Action onPhoneAbortUpd;

        /// <summary>
        /// Runs before any member is first used, so the history comparison starts from an empty
        /// array and the queues and listener exist before any Get* call. Starting empty means the
        /// first history fetch treats every entry as new and plays a sound for each.
        /// </summary>
        static FriendDefine()
        {
            applyFriends = new Friend[0];
            Init();
        }

        //注册接收数据的监听
        public static void Init()
        {
            // One listener serves every reply kind; OnInternalCoreEventToFriend tells them apart
            // by comparing the event's type string.
            MessageDispatcher.AddListener(Type.CORE_EVENT.ToString(), OnInternalCoreEventToFriend);

            // There is one queue per request kind, and a reply of one kind only ever dequeues from
            // its own queue.
            getFriendEvents = new Queue<FriendSenCallbackMulti>();
            getFriendApplyListEvent = new Queue<FriendSenCallbackMulti>();
            getFriendApplyHistoryListEvent = new Queue<FriendSenCallbackMulti>();
            getQueryUserInfos = new Queue<FriendSenCallbackMulti>();
        }
        //注销数据接收监听
        public static void Disponse()
        {
            MessageDispatcher.RemoveListener(Type.CORE_EVENT.ToString(), OnInternalCoreEventToFriend);
            // After this the queues are null, so Init has to run again before any Get* request is
            // made.
            getFriendEvents = null;
            getFriendApplyListEvent = null;
            getFriendApplyHistoryListEvent = null;
            getQueryUserInfos = null;

            // Drops all subscribers of the six events listed here; callers must subscribe again
            // after a later Init.
            onFriendListChangeUpd = null;
            onFriendApplyListChangeUpd = null;
            onPhoneCallUpd = null;
            onPhoneAnswerUpd = null;
            onPhoneHungUpUpd = null;
            onPhoneAbortUpd = null;
        }
        /// <summary>
        /// 获取到实体类型
        /// </summary>
        /// <param name="rMessage"></param>
        static private void OnInternalCoreEventToFriend(IMessage rMessage)
        {
            // The message data is taken to be a CoreEvent. Its type string selects one branch of
            // the chain below, and types that match no branch are ignored.
            CoreEvent cEvent = (CoreEvent)rMessage.Data;

            //好友列表
            if (cEvent.type == CoreEventType.GET_FRIEND_LIST_SUCCEED.ToString())
                OnGetFriendListSuccessed(cEvent);
            else if (cEvent.type == CoreEventType.GET_FRIEND_LIST_FAILED.ToString())
                OnGetFriendListFailed(cEvent);
            //好友申请列表
            else if (cEvent.type == CoreEventType.GET_FRIEND_APPLY_LIST_SUCCEED.ToString())
                OnGetFriendApplyListSuccessed(cEvent);
            else if (cEvent.type == CoreEventType.GET_FRIEND_APPLY_LIST_FAILED.ToString())
                OnGetFriendApplyListFailed(cEvent);
            //好友历史申请
            else if (cEvent.type == CoreEventType.GET_FRIEND_APPLY_HISTORY_LIST_SUCCEED.ToString())
                OnGetFriendApplyHistoryListSuccessed(cEvent);
            else if (cEvent.type == CoreEventType.GET_FRIEND_APPLY_HISTORY_LIST_FAILED.ToString())
                OnGetFriendApplyHistoryListFailed(cEvent);
            //获取好友用户数据
            else if (cEvent.type == CoreEventType.QUERY_USER_INFO_SUCCEED.ToString())
                OnQueryUserInfoSuccessed(cEvent);
            else if (cEvent.type == CoreEventType.QUERY_USER_INFO_FAILED.ToString())
                OnQueryUserInfoFailed(cEvent);

            //好友列表更新
            else if (cEvent.type == CoreEventType.FRIENDLIST_UPDATED.ToString())
                onFriendListChangeUpd?.Invoke();
            //好友申请更新
            else if (cEvent.type == CoreEventType.FRIENDLISTAPPLY_UPDATE.ToString())
                onFriendApplyListChangeUpd?.Invoke();
            //好友来电
            else if (cEvent.type == CoreEventType.PHONE_CALL.ToString())
                onPhoneCallUpd?.Invoke((Phone)cEvent.data);
            //他人的通话回复
            else if (cEvent.type == CoreEventType.PHONE_ANSWER.ToString())
                onPhoneAnswerUpd?.Invoke((Phone)cEvent.data);
            //好友通话挂断
            else if (cEvent.type == CoreEventType.PHONE_HUNGUP.ToString())
                onPhoneHungUpUpd?.Invoke((Phone)cEvent.data);
            //通话取消事件
            else if (cEvent.type == CoreEventType.PHONE_ABORT.ToString())
                onPhoneAbortUpd?.Invoke();
            //好友申请回复
            else if (cEvent.type == CoreEventType.FRIEND_APPLY_REPLY.ToString())
            {
                // The cast happens before the try, so the try guards only the log line below.
                Baidu.VR.Zion.FriendApply appReply = (Baidu.VR.Zion.FriendApply)cEvent.data;

                try
                {
                    // Reads id and accept from the reply. If this throws, for instance on a null
                    // payload, the error is logged and subscribers are still invoked.
                    Debug.Log("好友申请反馈 : " + appReply.id + "好友是否同意 : " + appReply.accept);
                }
                catch (Exception e)
                {
                    Debug.Log("回调错误 : " + e.Message);
                }
                onFriendApplyResponseUpd?.Invoke((Baidu.VR.Zion.FriendApply)cEvent.data);
            }
        }
        //--------------------------------接收数据--------------------------------
        #region --------------获取好友列表--------------
        private static void OnGetFriendListSuccessed(CoreEvent coreEvent)
        {
            // A reply with no pending request is dropped, so unsolicited or duplicate replies
            // never dequeue from an empty queue.
            if (getFriendEvents.Count == 0) return;

            FriendReponse reponse = new FriendReponse();
            try
            {
                FriendList data = null;
                // A null payload casts to null without throwing, which gives isSucceed true with
                // null data; CheckFriend checks data for null for this reason. A payload of
                // another type throws InvalidCastException and is reported as a failure.
                data = (FriendList)coreEvent.data;

                reponse.isSucceed = true;
                reponse.data = data;
            }
            catch (Exception e)
            {
                Debug.LogError("GetFriendList data convert error ,info :" + e);
                reponse.isSucceed = false;
            }

            // Exactly one callback, the oldest, is removed per reply. With two GetFriendList calls
            // in flight, the first reply goes to the first caller whatever id the reply was for.
            getFriendEvents.Dequeue()?.Invoke(reponse);
        }
        /// <summary>
        /// 获取好友列表失败
        /// </summary>
        /// <param name="coreEvent"></param>
        private static void OnGetFriendListFailed(CoreEvent coreEvent)
        {
            if (getFriendEvents.Count == 0) return;

            FriendReponse reponse = new FriendReponse();
            try
            {
                FriendList data = null;
                data = (FriendList)coreEvent.data;

                // isSucceed is false here whether or not the cast works; the event's FriendList is
                // still passed through as data when the cast succeeds.
                reponse.isSucceed = false;
                reponse.data = data;
            }
            catch (Exception e)
            {
                Debug.LogError("GetFriendList data convert error ,info :" + e);
                reponse.isSucceed = false;
            }

            getFriendEvents.Dequeue()?.Invoke(reponse);
        }
        #endregion

        #region  --------------获取好友申请列表--------------

        //好友申请列表，成功
        private static void OnGetFriendApplyListSuccessed(CoreEvent coreEvent)
        {
            // Mirrors the friend-list handlers but uses getFriendApplyListEvent, so apply-list
            // replies never consume friend-list callbacks.
            if (getFriendApplyListEvent.Count == 0) return;
            FriendReponse reponse = new FriendReponse();
            try
            {
                FriendList data = null;
                data = (FriendList)coreEvent.data;
                reponse.isSucceed = true;
                reponse.data = data;
            }
            catch (Exception e)
            {
                Debug.LogError("GetFriendApplyList data convert error ,info :" + e);
                reponse.isSucceed = false;
            }
            getFriendApplyListEvent.Dequeue()?.Invoke(reponse);
        }
        /// <summary>
        /// 获取好友申请失败
        /// </summary>
        /// <param name="coreEvent"></param>
        private static void OnGetFriendApplyListFailed(CoreEvent coreEvent)
        {
            if (getFriendApplyListEvent.Count == 0) return;
            FriendReponse reponse = new FriendReponse();
            try
            {
                FriendList data = null;
                data = (FriendList)coreEvent.data;
                reponse.isSucceed = false;
                reponse.data = data;
            }
            catch (Exception e)
            {
                Debug.LogError("GetFriendApplyListEvent data convert error ,info :" + e);
                reponse.isSucceed = false;
            }
            getFriendApplyListEvent.Dequeue()?.Invoke(reponse);
        }
        #endregion

        #region --------------获取好友申请历史列表--------------
        private static void OnGetFriendApplyHistoryListSuccessed(CoreEvent coreEvent)
        {
            if (getFriendApplyHistoryListEvent.Count == 0) return;
            FriendReponse reponse = new FriendReponse();
            try
            {
                FriendList data = null;
                data = (FriendList)coreEvent.data;

                reponse.isSucceed = true;
                reponse.data = data;

                // This runs after isSucceed is set to true. If it throws, including when data is
                // null because the payload was null, the response flips to failed while data stays
                // set. Because of the early return above, the sound check only runs when a history
                // request is waiting.
                FriendApplyHistoryPlayAudio(data.friends);
            }
            catch (Exception e)
            {
                Debug.LogError("FriendApplyHistoryList data convert error ,info :" + e);
                reponse.isSucceed = false;
            }

            // The waiting caller is invoked only after the sound check has finished and
            // applyFriends has been updated.
            getFriendApplyHistoryListEvent.Dequeue()?.Invoke(reponse);
        }
        /// <summary>
        /// 好友申请音效方法提取--》因sdk处理缺陷问题
        /// </summary>
        /// <param name="friends"></param>
        private static void FriendApplyHistoryPlayAudio(Friend[] friends)
        {
            // A null or empty list returns before applyFriends is replaced. The previous snapshot
            // survives, and the next non-empty list is compared against it.
            if (friends == null || friends.Length == 0)
            {
                return;
            }

            // Collects the indexes of entries whose id was not in the previous snapshot; only the
            // count of these indexes is used.
            List<int> applySizeIndex = new List<int>();

            for (int i = 0; i < friends.Length; i++)
            {
                // isNew ends up true when the id already exists in applyFriends, so an index is
                // recorded only when it stays false.
                bool isNew = false;
                for (int j = 0; j < applyFriends.Length; j++)
                {
                    if (applyFriends[j].id == friends[i].id)
                    {
                        isNew = true;
                    }
                }
                // Example: previous snapshot ids {5, 8} and new list ids {8, 9, 12}. Ids 9 and 12
                // are unmatched, so applySizeIndex holds {1, 2} and the effect plays twice.
                if (!isNew)
                {
                    applySizeIndex.Add(i);
                }
            }

            // The new list replaces the snapshot rather than merging with it, so ids absent from
            // this list are not remembered for the next comparison.
            applyFriends = friends;

            // One PlayEffect call per new entry, all made in the same call of this method.
            for (int i = 0; i < applySizeIndex.Count; i++)
            {
                AudioEffectPlayer.Instance.PlayEffect("Audio/shellFirst.mp3");

            }
        }

        private static void OnGetFriendApplyHistoryListFailed(CoreEvent coreEvent)
        {
            // Unlike the success path, this plays no sound and leaves applyFriends unchanged.
            if (getFriendApplyHistoryListEvent.Count == 0) return;
            FriendReponse reponse = new FriendReponse();
            try
            {
                FriendList data = null;
                data = (FriendList)coreEvent.data;

                reponse.isSucceed = false;
                reponse.data = data;
            }
            catch (Exception e)
            {
                Debug.LogError("GetFriendApplyHistoryListFailed data convert error ,info :" + e);
                reponse.isSucceed = false;
            }

            getFriendApplyHistoryListEvent.Dequeue()?.Invoke(reponse);
        }
        #endregion

        #region --------------获取好友用户数据--------------

        /// <summary>
        /// Hold the name and id from the latest SendFriendApplyReply so FriendApplyReplyRespone can
        /// read them back. A second reply sent before the first answer arrives overwrites them, so
        /// both answers record the later friend.
        /// </summary>
        private static string firendName;
        private static string firendId;

        private static void OnQueryUserInfoSuccessed(CoreEvent coreEvent)
        {
            // The payload is read as a FriendList, the same shape as the friend-list reply.
            if (getQueryUserInfos.Count == 0) return;
            FriendReponse reponse = new FriendReponse();
            try
            {
                FriendList data = null;
                data = (FriendList)coreEvent.data;

                reponse.isSucceed = true;
                reponse.data = data;
            }
            catch (Exception e)
            {
                Debug.LogError("GetFriendList data convert error ,info :" + e);
                reponse.isSucceed = false;
            }

            getQueryUserInfos.Dequeue()?.Invoke(reponse);
        }

        private static void OnQueryUserInfoFailed(CoreEvent coreEvent)
        {
            if (getQueryUserInfos.Count == 0) return;
            FriendReponse reponse = new FriendReponse();

            // The failure payload is not read at all; the caller gets isSucceed false and data is
            // not set here.
            reponse.isSucceed = false;
            getQueryUserInfos.Dequeue()?.Invoke(reponse);
        }
        #endregion
        //--------------------------------------发送数据--------------------------------
        /// <summary>
        /// 先定义个空的回调，防止发送时没带回调出错
        /// </summary>
        private static void dummyFriendSenCallbackMulti(FriendReponse reponse) { }
        #region  -------------获取好友相关列表--------------
        /// <summary>
        /// 获取好友列表
        /// </summary>
        /// <param name="id">获取自己的好友列表，传自己的id  获取对方好友列表，传对方id</param>
        /// <param name="callback"></param>
        public static void GetFriendList(ulong id, FriendSenCallbackMulti callback)
        {
            // A null callback is replaced by the no-op so the queue still gets an entry. Without
            // that entry, the next reply would be paired with the wrong request.
            if (callback == null)
                callback = dummyFriendSenCallbackMulti;
            //添加回调事件到队列
            getFriendEvents.Enqueue(callback);
            //创建实体类型
            Baidu.VR.Zion.Internal.Message.FriendApply application = new Baidu.VR.Zion.Internal.Message.FriendApply();
            //获取好友列表
            application.id = id;
            // The message carries no completion callback. The result arrives as a CORE_EVENT and
            // is handled by OnGetFriendListSuccessed or OnGetFriendListFailed.
            application.response = null;

            //发送消息
            MessageDispatcher.SendMessageData(Type.GET_FRIEND_LIST.ToString(), application);
        }
        /// <summary>
        /// 获取好友申请列表
        /// </summary>
        /// <param name="id">获取自己的好友列表，传自己的id  获取对方好友列表，传对方id</param>
        /// <param name="callback"></param>
        public static void GetFriendApplyList(ulong id, FriendSenCallbackMulti callback)
        {
            // Same order as GetFriendList: the callback is queued before the message is sent, so
            // the entry exists by the time any reply is handled.
            if (callback == null)
                callback = dummyFriendSenCallbackMulti;
            //添加回调事件到队列
            getFriendApplyListEvent.Enqueue(callback);
            //创建实体类型
            Baidu.VR.Zion.Internal.Message.FriendApply application = new Baidu.VR.Zion.Internal.Message.FriendApply();

            application.id = id;
            application.response = null;
            MessageDispatcher.SendMessageData(Type.GET_FRIEND_APPLY_LIST.ToString(), application);
        }
        /// <summary>
        /// 获取好友申请历史列表
        /// </summary>
        /// <param name="id"></param>
        /// <param name="callback"></param>
        public static void GetFriendApplyHistoryList(ulong id, FriendSenCallbackMulti callback)
        {
            // The reply handler for this request also compares the returned list with applyFriends
            // and plays a sound for each new entry.
            if (callback == null)
                callback = dummyFriendSenCallbackMulti;
            //添加回调事件到队列
            getFriendApplyHistoryListEvent.Enqueue(callback);
            //创建实体类型
            Baidu.VR.Zion.Internal.Message.FriendApply application = new Baidu.VR.Zion.Internal.Message.FriendApply();

            application.id = id;
            application.response = null;
            MessageDispatcher.SendMessageData(Type.GET_FRIEND_APPLY_HISTORY_LIST.ToString(), application);
        }
        #endregion

        #region --------------获取好友用户数据--------------

        /// <summary>
        /// Results come back through getQueryUserInfos. Both id and the name pattern are sent, and
        /// the reply is read as a FriendList.
        /// </summary>
        public static void GetQueryUserInfo(ulong id, string fuzzyName, FriendSenCallbackMulti callback)
        {
            if (callback == null)
                callback = dummyFriendSenCallbackMulti;
            //添加回调事件到队列
            getQueryUserInfos.Enqueue(callback);
            //创建实体类型
            Baidu.VR.Zion.Internal.Message.QueryUserInfo queryUserInfo = new Baidu.VR.Zion.Internal.Message.QueryUserInfo();
            queryUserInfo.id = id;
            // The name is wrapped in percent signs, so "tom" becomes "%tom%"; a null name becomes
            // "%%".
            queryUserInfo.fuzzyName = "%" + fuzzyName + "%";

            MessageDispatcher.SendMessageData(Type.QUERY_USER_INFO.ToString(), queryUserInfo);
        }

        #endregion
        #region --------------发起好友申请相关发送--------------
        /// <summary>
        /// 发起好友申请
        /// </summary>
        /// <param name="id"></param>
        public static void SendFriendApply(ulong id, string name = "")
        {
            // Record is called before SendMessageData inside one try. If building or recording the
            // analytics entry throws, the apply message is not sent and only an error is logged.
            try
            {
                //创建实体类型
                Baidu.VR.Zion.Internal.Message.FriendApply application = new Baidu.VR.Zion.Internal.Message.FriendApply();

                application.id = id;
                application.response = null;

                Hashtable hashtable = new Hashtable();
                // The value under "001001" differs per action in this class. It is "1" for sending
                // an apply, "2" or "3" for accepting or declining, "4" for deleting, and "6" or
                // "7" for a reply that succeeded or failed. The other keys carry the friend id,
                // the name, and the current time and space.
                hashtable.Add("001001", "1");
                hashtable.Add("001002", id.ToString());
                hashtable.Add("001003", name);
                hashtable.Add("999999", CommonInfo.currentTime.ToString());
                hashtable.Add("999998", CommonInfo.currentSpaceId.ToString());
                hashtable.Add("999997", CommonInfo.currentSpace.name);
                DataAnalysis.Get().Record(hashtable, DataSource.VR_DATA_ANALYSIS_VIEW_WORLD_TEST218);

                //发送消息
                MessageDispatcher.SendMessageData(Type.SEND_FRIEND_APPLY.ToString(), application);
            }
            catch (Exception e)
            {
                Debug.LogError("FriendApply send Info error ,info :" + e);
            }
        }
        /// <summary>
        /// 好友申请回应消息
        /// </summary>
        /// <param name="id"></param>
        /// <param name="accept">是否同意</param>
        public static void SendFriendApplyReply(ulong id, bool accept, string name)
        {
            try
            {
                //创建实体类型
                Baidu.VR.Zion.Internal.Message.FriendApplyReply application = new Baidu.VR.Zion.Internal.Message.FriendApplyReply();

                application.id = id;
                // Saved for FriendApplyReplyRespone, which receives only a code and a message and
                // so cannot know which friend the reply was for.
                firendName = name;
                firendId = id.ToString();
                application.accept = accept;
                // Unlike the plain apply, this message carries FriendApplyReplyRespone as its
                // response, which records the outcome using the name and id saved above.
                application.response = new Action<NetworkErrorCode, string>(FriendApplyReplyRespone);

                // The accept or decline entry is recorded when the reply is sent, before its
                // outcome is known.
                if (accept)
                {
                    DataAnalysis.Get().Record(new Hashtable()
                    {
                        { "001001", "2" },
                        { "001002", id.ToString() },
                        { "001003", name },
                        { "999999", CommonInfo.currentTime.ToString() },
                        { "999998", CommonInfo.currentSpaceId.ToString() },
                        { "999997", CommonInfo.currentSpace.name },
                    }, DataSource.VR_DATA_ANALYSIS_VIEW_WORLD_TEST218);
                }
                else
                {
                    DataAnalysis.Get().Record(new Hashtable()
                    {
                        { "001001", "3" },
                        { "001002", id.ToString() },
                        { "001003", name },
                        { "999999", CommonInfo.currentTime.ToString() },
                        { "999998", CommonInfo.currentSpaceId.ToString() },
                        { "999997", CommonInfo.currentSpace.name },
                    }, DataSource.VR_DATA_ANALYSIS_VIEW_WORLD_TEST218);
                }
                //发送消息
                MessageDispatcher.SendMessageData(Type.SEND_FRIEND_APPLY_REPLY.ToString(), application);
            }
            catch (Exception e)
            {
                Debug.LogError("FriendApplyReply send Info error ,info :" + e);
            }
        }
        //发送好友申请回复反馈
        private static void FriendApplyReplyRespone(NetworkErrorCode code, string message)
        {
            // Any code other than OP_DONE is recorded as a failed reply; the message text is not
            // read.
            if (code == NetworkErrorCode.OP_DONE)
            {
                DataAnalysis.Get().Record(new Hashtable()
                {
                    { "001001", "6" },
                    { "001002", firendId },
                    { "001003", firendName },
                    { "999999", CommonInfo.currentTime.ToString() },
                    { "999998", CommonInfo.currentSpaceId.ToString() },
                    { "999997", CommonInfo.currentSpace.name },
                }, DataSource.VR_DATA_ANALYSIS_VIEW_WORLD_TEST218);
            }
            else
            {
                DataAnalysis.Get().Record(new Hashtable()
                {
                    { "001001", "7" },
                    { "001002", firendId },
                    { "001003", firendName },
                    { "999999", CommonInfo.currentTime.ToString() },
                    { "999998", CommonInfo.currentSpaceId.ToString() },
                    { "999997", CommonInfo.currentSpace.name },
                }, DataSource.VR_DATA_ANALYSIS_VIEW_WORLD_TEST218);
            }
        }
        #endregion
        #region --------------删除好友--------------
        /// <summary>
        /// 删除好友
        /// </summary>
        /// <param name="id"></param>
        public static void SendFriendDelete(ulong id, string name)
        {
            try
            {
                //创建实体类型
                Baidu.VR.Zion.Internal.Message.FriendDelete application = new Baidu.VR.Zion.Internal.Message.FriendDelete();

                application.id = id;
                // FriendDeleteRespone is attached as the response, and the delete is recorded in
                // analytics before sending whatever the outcome turns out to be.
                application.response = new Action<NetworkErrorCode, string>(FriendDeleteRespone);
                DataAnalysis.Get().Record(new Hashtable()
                {
                    { "001001", "4" },
                    { "001002", id.ToString() },
                    { "001003", name },
                    { "999999", CommonInfo.currentTime.ToString() },
                    { "999998", CommonInfo.currentSpaceId.ToString() },
                    { "999997", CommonInfo.currentSpace.name },
                }, DataSource.VR_DATA_ANALYSIS_VIEW_WORLD_TEST218);

                //发送消息
                MessageDispatcher.SendMessageData(Type.SEND_FRIEND_DELETE.ToString(), application);
            }
            catch (Exception e)
            {
                Debug.LogError("FriendDelete send Info error ,info :" + e);
            }
        }

        //发送删除好友反馈
        private static void FriendDeleteRespone(NetworkErrorCode code, string message)
        {
            // Only OP_DONE leads to a Record call; other codes are ignored.
            if (code == NetworkErrorCode.OP_DONE)
            {
                Hashtable hashtable = new Hashtable();
                DataAnalysis.Get().Record(hashtable, DataSource.VR_DATA_ANALYSIS_VIEW_WORLD_TEST218);
            }
        }
        #endregion
        #region  -------------备注好友--------------
        public static void SendFriendSetNote(ulong id, string note)
        {
            try
            {
                //创建实体类型
                Baidu.VR.Zion.Internal.Message.FriendSetNote application = new Baidu.VR.Zion.Internal.Message.FriendSetNote();

                application.id = id;
                application.note = note;
                // No response callback is attached, so the outcome of the note update is not
                // reported back to the caller.
                application.response = null;

                //发送消息
                MessageDispatcher.SendMessageData(Type.SEND_FRIEND_SET_NOTE.ToString(), application);
            }
            catch (Exception e)
            {
                Debug.LogError("FriendSetNote send Info error ,info :" + e);
            }
        }
        #endregion
        #region ----------------发起电话呼叫（多好友默认同意）-----------------
        /// <summary>
        /// 发起电话呼叫（多好友默认同意）
        /// </summary>
        /// <param name="ids"></param>
        public static void SendPhoneCall(List<ulong> ids)
        {
            try
            {
                //创建实体类型
                Baidu.VR.Zion.Internal.Message.PhoneCall application = new Baidu.VR.Zion.Internal.Message.PhoneCall();

                // No response callback is set. Any later call state reaches callers only through
                // the phone events raised by the CORE_EVENT listener.
                application.ids = ids;
            //电话回调标识
            application.response = null;

            //发送消息
            MessageDispatcher.SendMessageData(Type.SEND_PHONE_CALL.ToString(), application);
            }
            catch (Exception e)
            {
                Debug.LogError("PhoneCall send Info error ,info :" + e);
            }
        }
        #endregion
        #region ----------------接受通话呼叫（多好友默认同意）-----------------
        /// <summary>
        /// accept false sends the same message type with accept cleared; there is no separate
        /// decline call.
        /// </summary>
        public static void SendPhoneAnswer(ulong id, bool accept)
        {
            try
            {
                //创建实体类型
                Baidu.VR.Zion.Internal.Message.PhoneAnswer application = new Baidu.VR.Zion.Internal.Message.PhoneAnswer();

                application.id = id;
            application.accept = accept;
            //电话回调标识
            application.response = null;
            //发送消息
            MessageDispatcher.SendMessageData(Type.SEND_PHONE_ANSWER.ToString(), application);
            }
            catch (Exception e)
            {
                Debug.LogError("PhoneAnswer send Info error ,info :" + e);
            }
        }
        #endregion
        #region ----------------挂断通话呼叫（多好友都挂机才算挂机）-----------------
        /// <summary>
        /// 挂断通话呼叫（多好友都挂机才算挂机）
        /// </summary>
        public static void SendPhoneHungUp()
        {
            // The message carries no id; only its response field is set, to null.
            try
            {
                //创建实体类型
                Baidu.VR.Zion.Internal.Message.PhoneHungUp application = new Baidu.VR.Zion.Internal.Message.PhoneHungUp();

                //电话回调标识
                application.response = null;

                //发送消息
                MessageDispatcher.SendMessageData(Type.SEND_PHONE_HUNGUP.ToString(), application);
            }
            catch (Exception e)
            {
                Debug.LogError("PhoneHungUp send Info error ,info :" + e);
            }

        }
        #endregion
        #region -------------好友模块内存设置-------------
        /// <summary>
        /// Each queue holds the callbacks of requests whose reply has not yet arrived, oldest
        /// first.
        /// </summary>
        private static Queue<FriendSenCallbackMulti> getFriendEvents;//获取某人的好友列表
        private static Queue<FriendSenCallbackMulti> getFriendApplyListEvent;//申请好友列表
        private static Queue<FriendSenCallbackMulti> getFriendApplyHistoryListEvent;//申请好友历史列表
        private static Queue<FriendSenCallbackMulti> getQueryUserInfos;//查询好友用户
        /// <summary>
        /// Snapshot of the last non-empty apply-history list, used only to count newly appeared
        /// entries for the sound.
        /// </summary>
        private static Friend[] applyFriends;
        #endregion
    }
}
