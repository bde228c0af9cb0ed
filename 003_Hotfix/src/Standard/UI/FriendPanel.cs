using Baidu.VR;
using Baidu.VR.Zion;
using System.Collections.Generic;
using System.Linq;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using UnityEngine;
using UnityEngine.UI;
using Hotfix.Standard.UI.VoiceCall;
using Hotfix.Core;

namespace Hotfix.Standard.UI
{
    /// <summary>
    /// 好友界面
    /// </summary>
    public class FriendPanel : XRBehaviour
    {
        #region 事件名称
        public const string FRIENDPANEL_FRIENDLISBTN = "FRIENDPANEL_FRIENDLISBTN";
        public const string FRIENDPANEL_FRIENDREQUESTBTN = "FRIENDPANEL_FRIENDREQUESTBTN";
        public const string FRIENDPANEL_FRIENDADDBTN = "FRIENDPANEL_FRIENDADDBTN";
        public const string FRIENDPANEL_CLOSEFRIENDPANEL = "FRIENDPANEL_CLOSEFRIENDPANEL";
        public const string FRIEND_FRIENDFINDBTN = "FRIEND_FRIENDFINDBTN";
        #endregion
        #region 组件
        /// <summary>
        /// 好友界面按钮的选中样式
        /// </summary>
        GameObject FriendLisBtnPitchOn;
        /// <summary>
        /// 好友请求的选中样式
        /// </summary>
        GameObject FriendRequestBtnPitchOn;
        /// <summary>
        /// 好友请求页签上的提示
        /// </summary>
        GameObject FriendRequestTip;
        /// <summary>
        /// 添加好友按钮的选中样式
        /// </summary>
        GameObject FriendAddBtnPitchOn;
        /// <summary>
        /// 所有的界面按钮选中样式
        /// </summary>
        List<GameObject> PitchOnLis;
        /// <summary>
        /// 页面抬头
        /// </summary>
        private Text PageInfo;
        /// <summary>
        /// 好友列表界面
        /// </summary>
        GameObject FriendLisView;
        /// <summary>
        /// 好友列表的容器
        /// </summary>
        Transform FriendLisContent;
        /// <summary>
        /// 所有的信息ID ObJ
        /// </summary>
        Dictionary<ulong, FriendRoleInfoList> FriendLisRoleInfos;
        /// <summary>
        /// 好友列表数据容器
        /// </summary>
        ListDataRenderPersistence FriendLisListData;
        /// <summary>
        /// 好友请求界面
        /// </summary>
        GameObject FriendRequestView;
        /// <summary>
        /// 好友请求的容器
        /// </summary>
        Transform FriendRequestContent;
        /// <summary>
        /// 所有的好友请求ID ObJ
        /// 获取每个好友申请的信息
        /// </summary>
        Dictionary<ulong, FriendRoleInfoRequest> FriendRequestRoleInfos;
        /// <summary>
        /// 好友请求数据容器
        /// </summary>
        ListDataRenderPersistence FriendRequestListData;
        /// <summary>
        /// 已经看过的好友申请，lastBufferSnamp，id
        /// </summary>
        List<System.Tuple<ulong, ulong>> FriendRequestViewedList;
        /// <summary>
        /// 添加好友界面
        /// </summary>
        GameObject FriendAddView;
        /// <summary>
        /// 查找好友输入框
        /// </summary>
        InputField FindInputAllatro;
        /// <summary>
        /// 添加好友根节点
        /// </summary>
        GameObject FriendAddRoot;
        /// <summary>
        /// 搜索列表的容器
        /// </summary>
        Transform FriendAddContent;
        /// <summary>
        /// 所有的添加好友ID Obj
        /// </summary>
        Dictionary<ulong, FriendRoleInfoAdd> FriendAddRoleInfos;
        /// <summary>
        /// 搜索好友数据容器
        /// </summary>
        ListDataRenderPersistence FriendAddListData;
        /// <summary>
        /// 搜索好友警告提示
        /// </summary>
        GameObject FindWarningTip;
        /// <summary>
        /// 无搜索结果提示
        /// </summary>
        GameObject NoItemTips;

        #endregion

        #region 当前搜索的历史列表
        /// <summary>
        /// 搜索历史记录
        /// </summary>
        List<ulong> HistoryData = new List<ulong>();
        /// <summary>
        /// 是否是好友列表
        /// </summary>
        List<ulong> FriendData = new List<ulong>();
        #endregion
        public VoiceCallManager CallManager;

        public override void Awake()
        {
            base.Awake();
            // These indices must match the order of ExtralDatas on the attached object. Components
            // are looked up on the slots at 4, 10, and on the list contents.
            FriendLisBtnPitchOn = BaseMono.ExtralDatas[0].parama.gameObject;
            FriendRequestBtnPitchOn = BaseMono.ExtralDatas[1].parama.gameObject;
            FriendRequestTip = BaseMono.ExtralDatas[2].parama.gameObject;
            FriendAddBtnPitchOn = BaseMono.ExtralDatas[3].parama.gameObject;
            PageInfo = BaseMono.ExtralDatas[4].parama.GetComponent<Text>();
            FriendLisView = BaseMono.ExtralDatas[5].parama.gameObject;
            FriendLisContent = BaseMono.ExtralDatas[6].parama;
            FriendLisRoleInfos = new Dictionary<ulong, FriendRoleInfoList>();
            FriendLisListData = FriendLisContent.GetComponent<ListDataRenderPersistence>();
            FriendRequestView = BaseMono.ExtralDatas[7].parama.gameObject;
            FriendRequestContent = BaseMono.ExtralDatas[8].parama;
            FriendRequestRoleInfos = new Dictionary<ulong, FriendRoleInfoRequest>();
            FriendRequestListData = FriendRequestContent.GetComponent<ListDataRenderPersistence>();
            FriendRequestViewedList = new List<System.Tuple<ulong, ulong>>();
            FriendAddRoot = BaseMono.ExtralDatas[9].parama.gameObject;
            FindInputAllatro = BaseMono.ExtralDatas[10].parama.GetComponent<InputField>();
            FriendAddView = BaseMono.ExtralDatas[11].parama.gameObject;
            FriendAddContent = BaseMono.ExtralDatas[12].parama;
            FriendAddRoleInfos = new Dictionary<ulong, FriendRoleInfoAdd>();
            FriendAddListData = FriendAddContent.GetComponent<ListDataRenderPersistence>();
            FindWarningTip = BaseMono.ExtralDatas[13].parama.gameObject;
            NoItemTips = BaseMono.ExtralDatas[14].parama.gameObject;
            // The order of this list matters: InitPanel selects index 0 as the friend list tab.
            PitchOnLis = new List<GameObject>() { FriendLisBtnPitchOn, FriendRequestBtnPitchOn, FriendAddBtnPitchOn };
            InitPanel();
            // The handlers for these static events check which view is active, so they do nothing
            // while their page is hidden.
            FriendDefine.onFriendListChangeUpd += onFriendListChangeUpd;
            FriendDefine.onFriendApplyListChangeUpd += onFriendApplyListChangeUpd; ;
            FriendDefine.onFriendApplyResponseUpd += onFriendApplyResponseUpd;
        }
        #region 初始化界面
        public void InitPanel()
        {
            OpenAssginPitchOn(PitchOnLis[0]);
            ShowFriendLisPage();
            FriendRequestTip.SetActive(false);
            // The badge count is fetched asynchronously. The tip stays hidden until
            // UpDateFriendRequestCount finds unseen requests.
            ShowFriendRequestCount();
            CloseFriendRequestPage();
            CloseFriendAddPage();
        }
        #endregion

        #region 关闭面板
        public void ClosePanel()
        {
            FindInputAllatro.text = "";
            CloseFriendLisPage();
            // Closing resets the badge to hidden with the text "0".
            CloseFirendRequestCount();
            CloseFriendRequestPage();
            CloseFriendAddPage();
        }
        #endregion


        #region 监听好友列表数据改变的更新
        private void onFriendListChangeUpd()
        {
            Debug.Log("有新的好友列表 ");
            // List changes are applied only while the list page is visible, because opening that
            // page always fetches a fresh list.
            if (FriendLisView.activeInHierarchy)
            {
                Debug.Log("进行更新好友列表");
                DeleteFriendLisRoleInfo();
                FriendDefine.GetFriendList(GlobalData.Instance.Me.NetworkId, OnUpdateFriendLis);
            }
        }
        #endregion

        #region 监听好友请求列表数据改变的更新
        private void onFriendApplyListChangeUpd()
        {
            Debug.Log("有新的好友申请 ");
            if (FriendRequestView.activeInHierarchy)
            {
                // The sound and the refresh happen only while the request page is open. Otherwise
                // only the log line runs.
                AudioEffectPlayer.Instance.PlayEffect("Audio/firend_message.mp3");
                Debug.Log("进行更新好友申请");
                DeleteFriendRequestRoleInfo();
                FriendDefine.GetFriendApplyList(GlobalData.Instance.Me.NetworkId, OnUpdateFriendRequest);
            }
        }
        #endregion

        #region 接受好友申请回应
        private void onFriendApplyResponseUpd(FriendApply message)
        {
            Debug.Log(string.Format("好友反馈了 是否同意 : {0}", message.accept));
            // A reply only updates a request row that is currently shown. Replies for other ids
            // are ignored.
            if (FriendRequestRoleInfos.ContainsKey(message.id))
            {
                Debug.Log(string.Format("好友反馈了 是否同意 : {0} 进行反馈", message.accept));
                FriendRequestRoleInfos[message.id].SetRequestApply(message.accept);
            }
        }
        #endregion

        #region 接受外层UI响应
        public override bool OnUIEventListener(string EventType, GameObject go)
        {
            switch (EventType)
            {
                case FRIENDPANEL_FRIENDLISBTN:
                    {
                        ShowFriendLisPage();
                    }
                    break;
                case FRIENDPANEL_FRIENDREQUESTBTN:
                    {
                        ShowFriendRequestPage();
                        // Opening the request tab hides the badge. OnUpdateFriendRequest then
                        // records the shown requests as viewed, so the next count excludes them.
                        CloseFirendRequestCount();
                    }
                    break;
                case FRIENDPANEL_FRIENDADDBTN:
                    {
                        ShowFriendAddPage();
                        break;
                    }
                case FRIEND_FRIENDFINDBTN:
                    {
                        FindFriendFunc();
                        break;
                    }
                case FRIENDPANEL_CLOSEFRIENDPANEL:
                    {
                        ClosePanel();
                        // ClosePanel runs first so the input is cleared and all pages are hidden
                        // before the canvas closes the panel.
                        Zion.Instance.uiCanvas.Close(BaseMono.gameObject);
                    }
                    break;

            }
            // Every event, handled or not, is also passed to the base listener.
            return base.OnUIEventListener(EventType, go);
        }
        #endregion

        #region 展示好友列表
        private void ShowFriendLisPage()
        {
            PageInfo.text = "好友列表";
            OpenAssginPitchOn(FriendLisBtnPitchOn);
            CloseFriendRequestPage();
            CloseFriendAddPage();
            //先删除所有的
            FriendLisView.SetActive(true);
            // Existing rows are destroyed before the fetch so friends removed on the server do not
            // linger. The callback then rebuilds every row.
            DeleteFriendLisRoleInfo();
            FriendDefine.GetFriendList(GlobalData.Instance.Me.NetworkId, OnUpdateFriendLis);
        }
        #endregion 

        #region 关闭好友列表界面
        private void CloseFriendLisPage()
        {
            if (!FriendLisView.activeInHierarchy)
            {
                return;
            }
            FriendLisView.SetActive(false);
        }
        #endregion

        #region 好友请求展示数据
        private void ShowFriendRequestPage()
        {
            PageInfo.text = "好友申请";
            OpenAssginPitchOn(FriendRequestBtnPitchOn);
            CloseFriendLisPage();
            CloseFriendAddPage();
            //先删除所有的
            FriendRequestView.SetActive(true);
            DeleteFriendRequestRoleInfo();
            FriendDefine.GetFriendApplyList(GlobalData.Instance.Me.NetworkId, OnUpdateFriendRequest);
        }

        #endregion
        #region 关闭好友申请界面
        private void CloseFriendRequestPage()
        {
            if (!FriendRequestView.activeInHierarchy)
            {
                return;
            }
            FriendRequestView.SetActive(false);
        }
        #endregion


        #region 展示好友添加
        private void ShowFriendAddPage()
        {
            // Earlier search rows are cleared whenever the add page opens.
            DeleteFriendAddRoleInfo();
            PageInfo.text = "添加好友";
            OpenAssginPitchOn(FriendAddBtnPitchOn);
            FriendAddRoot.SetActive(true);
            FriendAddView.SetActive(true);
            CloseFriendLisPage();
            CloseFriendRequestPage();
        }
        #endregion

        #region//查找好友逻辑
        private void FindFriendFunc()
        {
            if (!FriendAddRoot.activeInHierarchy)
            {
                return;
            }
            // An empty search box sends no request and leaves the current results in place.
            if (string.IsNullOrEmpty(FindInputAllatro.text))
            {
                return;
            }
            DeleteFriendAddRoleInfo();
            // Both lists are cleared before the chain refills them, so results from an earlier
            // search do not mix into this one.
            FriendData.Clear();
            HistoryData.Clear();

            // This starts a three-step callback chain: pending history, then the friend list, then
            // the user query. A failed history response stops the chain, so no search is shown.
            FriendDefine.GetFriendApplyHistoryList(GlobalData.Instance.Me.NetworkId, GetHistoryData);
        }
        /// <summary>
        /// 获取历史数据后存储
        /// </summary>
        /// <param name="reponse"></param>
        private void GetHistoryData(FriendReponse reponse)
        {
            if (!reponse.isSucceed) return;
            Dictionary<ulong, ulong> tempHistoryIdDic = new Dictionary<ulong, ulong>();
            foreach (var data in reponse.data.friends)
            {
                // This keeps, per id, only applications still pending (INIT). A later record with
                // a larger timestamp replaces the stored time if it is INIT, or drops the id if
                // not. Records with an equal or smaller timestamp are ignored.
                if (!tempHistoryIdDic.TryGetValue(data.id, out var applyTime))
                {
                    // 如果为申请中 则加入
                    if (data.status == FriendApplyStatus.INIT)
                    {
                        tempHistoryIdDic.Add(data.id, data.applyTimeSnamp);
                    }
                }
                else
                {
                    // 如果applytime小于当前id (id,历史最大时间戳)
                    if (applyTime < data.applyTimeSnamp)
                    {
                        if (data.status == FriendApplyStatus.INIT)
                        {
                            tempHistoryIdDic[data.id] = data.applyTimeSnamp;
                        }
                        else
                        {
                            tempHistoryIdDic.Remove(data.id);
                        }
                    }
                }
            }
            // HistoryData and FriendData are handed by reference to each search row in
            // OnUpdateFriendAdd. They are filled in this order (history, then friends, then the
            // user query) so both are complete before any row reads them.
            HistoryData.AddRange(tempHistoryIdDic.Keys);
            tempHistoryIdDic.Clear();
            FriendDefine.GetFriendList(GlobalData.Instance.Me.NetworkId, GetFriendData);
        }
        /// <summary>
        /// 获取好友列表总数据
        /// </summary>
        /// <param name="reponse"></param>
        private void GetFriendData(FriendReponse reponse)
        {
            // The search page may have closed while the request was in flight. In that case the
            // result is dropped and no user query is sent.
            if (!FriendAddRoot.activeInHierarchy)
            {
                return;
            }
            foreach (var data in reponse.data.friends)
            {
                if (!FriendData.Contains(data.id))
                {
                    FriendData.Add(data.id);
                }
            }
            // 该函数因为是每次点击更新，应该不用加入回收
            FriendDefine.GetQueryUserInfo(0, FindInputAllatro.text, OnUpdateFriendAdd);


        }
        #endregion
        #region 清理界面数据
        /// <summary>
        /// 删除所有的好友列表数据
        /// </summary>
        private void DeleteFriendLisRoleInfo()
        {
            foreach (var data in FriendLisRoleInfos)
            {
                UnityEngine.Object.Destroy(data.Value.BaseMono.gameObject);
            }
            FriendLisRoleInfos.Clear();
        }

        /// <summary>
        /// 删除所有的好友请求数据
        /// </summary>
        private void DeleteFriendRequestRoleInfo()
        {
            foreach (var data in FriendRequestRoleInfos)
            {
                UnityEngine.Object.Destroy(data.Value.BaseMono.gameObject);
            }
            FriendRequestRoleInfos.Clear();
        }

        /// <summary>
        /// 删除所有的查找用户列表数据
        /// </summary>
        private void DeleteFriendAddRoleInfo()
        {
            foreach (var data in FriendAddRoleInfos)
            {
                UnityEngine.Object.Destroy(data.Value.AddInfoObj);
            }
            FriendAddRoleInfos.Clear();
        }

        /// <summary>
        /// 关闭查找界面
        /// </summary>
        private void CloseFriendAddPage()
        {
            Debug.Log("关闭搜索好友界面");
            // Closing the search page also clears the input, so reopening starts empty.
            FindInputAllatro.text = "";
            FriendAddRoot.SetActive(false);
            FriendAddView.SetActive(false);
            FindWarningTip.SetActive(false);
        }
        #endregion



        #region 更新页面
        /// <summary>
        /// 好友显示
        /// </summary>
        /// <param name="reponse"></param>
        private void OnUpdateFriendLis(FriendReponse reponse)
        {
            // Stale or failed responses are dropped when the list page is no longer open, for
            // example after switching tabs before the callback.
            if (!FriendLisView.activeInHierarchy || !reponse.isSucceed)
            {
                return;
            }
            // NoItemTips is shared by the list and request pages. OpenAssginPitchOn hides it on
            // every tab switch, and this callback sets it again.
            if (reponse.data.friends.Length == 0)
            {
                NoItemTips.SetActive(true);
            }
            else
            {
                NoItemTips.SetActive(false);
            }
            //强制显示好友列表界面
            FriendLisView.SetActive(true);
            FriendLisBtnPitchOn.gameObject.SetActive(true);
            Dictionary<ulong, Friend> tempDic = new Dictionary<ulong, Friend>();
            List<System.Tuple<bool, ulong, ulong>> tempList = new List<System.Tuple<bool, ulong, ulong>>();
            foreach (var data in reponse.data.friends)
            {
                // If the response repeats an id, only its first entry is kept, both for display
                // and for sorting.
                if (!tempDic.ContainsKey(data.id))
                {
                    tempDic.Add(data.id, data);
                    // Tuples sort by Item1, then Item2, then Item3. Since false sorts before true,
                    // online friends (!online == false) come first. Within each group friends
                    // appear in ascending agree time, and id breaks ties.
                    tempList.Add(new System.Tuple<bool, ulong, ulong>(!data.online, data.agreeTimeSnamp, data.id));
                }
            }
            //按本地时间，在线状态排序
            tempList.Sort();
            foreach (var data in tempList)
            {
                ulong theId = data.Item3;
                // This guard stops duplicate rows when two list responses arrive before the rows
                // are cleared.
                if (!FriendLisRoleInfos.ContainsKey(theId))
                {
                    FriendRoleInfoList LisRequser = UnityEngine.Object.Instantiate(FriendLisListData.itemClass, FriendLisContent).GetXRComponent<FriendRoleInfoList>();
                    LisRequser.SetData(tempDic[theId], FriendLisViewDeleteRole, BaseMono.gameObject);
                    FriendLisRoleInfos.Add(theId, LisRequser);
                }
            }
            tempDic.Clear();
            tempList.Clear();
        }
        /// <summary>
        /// 好友请求显示
        /// 需要服务器记录响应时间
        /// </summary>
        /// <param name="reponse"></param>
        private void OnUpdateFriendRequest(FriendReponse reponse)
        {
            // Responses for a request page that has since closed are ignored.
            if (!FriendRequestView.activeInHierarchy || !reponse.isSucceed)
            {
                return;
            }
            if (reponse.data.friends.Length == 0)
            {
                NoItemTips.SetActive(true);
            }
            else
            {
                NoItemTips.SetActive(false);
            }
            //强制显示好友请求界面
            FriendRequestView.SetActive(true);
            Dictionary<ulong, Friend> tempDic = new Dictionary<ulong, Friend>();
            List<System.Tuple<ulong, ulong>> tempList = new List<System.Tuple<ulong, ulong>>();
            foreach (var data in reponse.data.friends)
            {
                if (!tempDic.ContainsKey(data.id))
                {
                    tempDic.Add(data.id, data);
                    // Subtracting from ulong.MaxValue reverses the order, so the ascending sort
                    // puts the newest application first. Applications at 100 and 200 get keys
                    // MaxValue-100 and MaxValue-200, so the one at 200 sorts ahead. The result
                    // never underflows because a ulong timestamp is at most MaxValue.
                    tempList.Add(new System.Tuple<ulong, ulong>(ulong.MaxValue - data.applyTimeSnamp, data.id));
                }
            }
            //按本地反转的时间排序
            tempList.Sort();
            foreach (var data in tempList)
            {
                ulong theId = data.Item2;
                if (!FriendRequestRoleInfos.ContainsKey(theId))
                {
                    var parentGameObject = UnityEngine.Object.Instantiate(FriendRequestListData.itemClass, FriendRequestContent);
                    FriendRoleInfoRequest requestRoleInfoObj = parentGameObject.GetXRComponent<FriendRoleInfoRequest>();
                    requestRoleInfoObj.FriendRoleInfoObj = parentGameObject;

                    requestRoleInfoObj.SetData(tempDic[theId], DeleteFriendRequest);
                    FriendRequestRoleInfos.Add(theId, requestRoleInfoObj);
                }
                // The viewed list stores the exact tuple shape that UpDateFriendRequestCount
                // rebuilds. Tuple equality compares values, so both places must keep the same
                // (MaxValue - applyTimeSnamp, id) form. A new application from the same id has a
                // different time, so it counts as unseen again.
                if (!FriendRequestViewedList.Contains(data)) FriendRequestViewedList.Add(data);
            }
            tempDic.Clear();
            tempList.Clear();
        }
        /// <summary>
        /// 添加好友
        /// </summary>
        /// <param name="reponse"></param>
        /// 
        private void OnUpdateFriendAdd(FriendReponse reponse)
        {
            // Results that arrive after the add page has closed are ignored, so no rows are
            // created under a hidden root.
            if (!FriendAddRoot.activeInHierarchy)
            {
                return;
            }
            //找到一个用户，注意搜索的用户不定有多少个
            if (reponse.isSucceed)
            {
                //如果找不到用户
                if (reponse.data.friends.Length == 0)
                {
                    FindWarningTip.SetActive(true);
                    FriendAddView.SetActive(false);
                }
                else
                {
                    //如果可以找到用户
                    if (FindWarningTip.activeInHierarchy)
                    {
                        FindWarningTip.SetActive(false);
                    }
                    FriendAddView.SetActive(true);
                    ulong theId;
                    for (int i = 0; i < reponse.data.friends.Length; i++)
                    {
                        theId = reponse.data.friends[i].id;
                        // The current user is never listed as a search result, and ids already
                        // shown are not created twice.
                        if (!FriendAddRoleInfos.ContainsKey(theId) && theId != GlobalData.Instance.Me.NetworkId)
                        {
                            Debug.Log("生成查找数据 : " + reponse.data.friends[i].name);
                            var parentGameObject = UnityEngine.Object.Instantiate(FriendAddListData.itemClass, FriendAddContent);
                            FriendRoleInfoAdd addRoleInfoObj = parentGameObject.GetXRComponent<FriendRoleInfoAdd>();
                            addRoleInfoObj.AddInfoObj = parentGameObject;
                            addRoleInfoObj.SetData(reponse.data.friends[i], FriendData, HistoryData, DeleteFriendAddInfo);
                            FriendAddRoleInfos.Add(reponse.data.friends[i].id, addRoleInfoObj);
                        }
                    }
                    // If the only match was the current user, no rows exist. The "not found"
                    // warning is then shown instead of an empty view.
                    if (FriendAddRoleInfos.Count <= 0)
                    {
                        // 没有找到ID
                        FindWarningTip.SetActive(true);
                        FriendAddView.SetActive(false);
                    }
                }
            }
        }
        /// <summary>
        /// 删除添加信息数据
        /// </summary>
        /// <param name="id"></param>
        public void DeleteFriendAddInfo(ulong id)
        {
            // A row removed from the search page is also removed from the friend list, if that id
            // is shown there.
            if (FriendAddRoleInfos.ContainsKey(id))
            {
                UnityEngine.Object.Destroy(FriendAddRoleInfos[id].AddInfoObj);
                FriendAddRoleInfos.Remove(id);
                Debug.Log("删除数据");
            }
            if (FriendLisRoleInfos.ContainsKey(id))
            {
                UnityEngine.Object.Destroy(FriendLisRoleInfos[id].thisGameObj);
                FriendLisRoleInfos.Remove(id);
            }
        }
        /// <summary>
        /// 删除请求信息
        /// </summary>
        /// <param name="requestId"></param>
        private void DeleteFriendRequest(ulong requestId)
        {
            // Unknown ids are ignored, so repeated callbacks for the same request are harmless.
            if (FriendRequestRoleInfos.ContainsKey(requestId))
            {
                UnityEngine.Object.Destroy(FriendRequestRoleInfos[requestId].FriendRoleInfoObj);
                FriendRequestRoleInfos.Remove(requestId);
            }
        }

        #endregion
        #region 好友请求提醒
        private void ShowFriendRequestCount()
        {
            FriendDefine.GetFriendApplyList(GlobalData.Instance.Me.NetworkId, UpDateFriendRequestCount);
        }
        private void CloseFirendRequestCount()
        {
            FriendRequestTip.SetActive(false);
            // This passes true so the text can be reset even though the tip was just deactivated.
            FriendRequestTip.GetComponentInChildren<Text>(true).text = "0";
        }
        private void UpDateFriendRequestCount(FriendReponse reponse)
        {
            if (!reponse.isSucceed) return;
            int FriendRequestCount = 0;
            foreach (var data in reponse.data.friends)
            {
                // This must match the tuple added to FriendRequestViewedList in
                // OnUpdateFriendRequest. Any change to one side makes every request count as
                // unseen.
                System.Tuple<ulong, ulong> dataTuple = new System.Tuple<ulong, ulong>(ulong.MaxValue - data.applyTimeSnamp, data.id);
                if (!FriendRequestViewedList.Contains(dataTuple)) FriendRequestCount++;
            }
            if (FriendRequestCount > 0)
            {
                // The tip is activated before the text lookup because GetComponentInChildren
                // without includeInactive skips inactive objects.
                FriendRequestTip.SetActive(true);
                FriendRequestTip.GetComponentInChildren<Text>().text = FriendRequestCount.ToString();
            }
            else
            {
                FriendRequestTip.SetActive(false);
            }
        }
        #endregion
        /// <summary>
        /// 移除好友列表中的信息
        /// </summary>
        /// <param name="userId"></param>
        private void FriendLisViewDeleteRole(ulong userId)
        {
            if (!FriendLisRoleInfos.ContainsKey(userId))
            {
                return;
            }
            // This only drops the dictionary entry. The row's GameObject is not destroyed here.
            FriendLisRoleInfos.Remove(userId);
        }

        #region 根据按钮设置选中按钮样式
        private void OpenAssginPitchOn(GameObject targetObj)
        {
            // PitchOnLis is null until Awake builds it. If this is called earlier, only the tab
            // styles are skipped.
            if (PitchOnLis == null) return;
            for (int i = 0; i < PitchOnLis.Count; i++)
            {
                if (targetObj != null && targetObj == PitchOnLis[i])
                { PitchOnLis[i].gameObject.SetActive(true); }
                else
                {
                    PitchOnLis[i].gameObject.SetActive(false);
                }
            }
            // Every tab switch hides the empty-result hint until the new page's data arrives.
            NoItemTips.SetActive(false);
        }
        #endregion



    }
}
