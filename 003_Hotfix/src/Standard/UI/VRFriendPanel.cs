/*
 * Runs the friend panel: three tabs (friend list, incoming requests, search-and-add) share one
 * panel, and each tab fetches its data from FriendDefine asynchronously and builds one row object
 * per user id. Each tab's callbacks check that the tab's view is still active before building
 * anything, so a reply that arrives after a tab switch is dropped. Rows are tracked in per-tab
 * dictionaries keyed by user id, which prevents duplicate rows and lets a row delete itself
 * through a callback. Opening a voice call from a friend row starts a timer in Update that pushes
 * the formatted call time to both call windows and to the registered rows.
 */
using System;
using System.Collections.Generic;
using Baidu.VR.IME;
using Baidu.VR.Zion;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using DG.Tweening;
using Hotfix.Core;
using Hotfix.Standard.UI.VoiceCall;
using UnityEngine;
using UnityEngine.UI;

namespace Hotfix.Standard.UI
{
    public class VRFriendPanel : XRBehaviour
    {
        #region 组件

        /// <summary>
        /// Friend-list rows that currently show the call timer, keyed by the phone id passed to
        /// OpenCallPage; CloseCallPage empties it.
        /// </summary>
        public Dictionary<ulong, VRFriendRoleInfoList> FriendLisShowTimeDic = new Dictionary<ulong, VRFriendRoleInfoList>();

        private GameObject FriendLisBtnPitchOn;
        private GameObject FriendRequestBtnPitchOn;
        private GameObject FriendAddBtnPitchOn;
        /// <summary>
        /// Holds the three tab highlight objects so OpenAssginPitchOn can turn all of them off
        /// except the selected one.
        /// </summary>
        private List<GameObject> PitchOnLis; // 方便管理Dictionary

        private GameObject FriendLisView;
        private Transform FriendLisContent;
        private Dictionary<ulong, VRFriendRoleInfoList> FriendLisDic;
        private ListDataRenderPersistence FriendListData;

        private GameObject FriendRequestView;
        private Transform FriendRequestContent;
        private Dictionary<ulong, VRFriendRoleInfoRequest> FriendRequestDic;
        private ListDataRenderPersistence FriendRequestListData;
        /// <summary>
        /// Created in Awake but otherwise unused here.
        /// </summary>
        private List<Tuple<ulong, ulong>> FriendRequestViewedList;

        private GameObject FriendAddPage;
        private GameObject FindAllatro;

        private float SourceYPosition;
        private float EndYPosition;

        private VrInputField NameInputField;
        private GameObject FriendAddView;
        private Transform FriendAddContent;
        private Dictionary<ulong, VRFriendRoleInfoAdd> FriendAddDic;
        private ListDataRenderPersistence FriendAddListData;

        private GameObject WarningTip;
        private GameObject NoItemTips;

        public VRVoiceCallPanel window_VoiceCallPanel;
        public VRMiniVoiceCall window_VoiceMiniCall;

        #endregion 组件

        /// <summary>
        /// Filled by GetHistoryData; search rows whose id is in this list start with the "already
        /// sent" icon instead of the add button.
        /// </summary>
        private List<ulong> HistoryData = new List<ulong>(); // 对方已存的friend
        /// <summary>
        /// Filled by GetFriendData before each search so existing friends are left out of the
        /// search results.
        /// </summary>
        private List<ulong> FriendData = new List<ulong>(); // 自己的好友列表

        #region 图片按钮

        private const string VRFRIEND_FRIENDLISBTN = "VRFRIEND_FRIENDLISBTN";
        private const string VRFRIEND_FRIENDREQUESTBTN = "VRFRIEND_FRIENDREQUESTBTN";
        private const string VRFRIEND_FRIENDADDBTN = "VRFRIEND_FRIENDADDBTN";
        private const string VRFRIEND_FRIENDFINDBTN = "VRFRIEND_FRIENDFINDBTN";

        // 关闭好友面板（Friend.Close）
        private const string VRFRIEND_CLOSEFRIENDPANEL = "VRFRIEND_CLOSEFRIENDPANEL";

        #endregion 图片按钮

        #region 初始化

        /// <summary>
        /// The ExtralDatas slots are read by fixed index (0 to 15), so the inspector order must
        /// match these assignments. InitPanel needs every field set first, and the event
        /// subscriptions come last so no refresh can run on a half-built panel.
        /// </summary>
        public override void Awake()
        {
            base.Awake();
            FriendLisBtnPitchOn = BaseMono.ExtralDatas[0].parama.gameObject;
            FriendRequestBtnPitchOn = BaseMono.ExtralDatas[1].parama.gameObject;
            FriendAddBtnPitchOn = BaseMono.ExtralDatas[2].parama.gameObject;

            FriendLisView = BaseMono.ExtralDatas[3].parama.gameObject;
            FriendLisContent = BaseMono.ExtralDatas[4].parama;

            FriendRequestView = BaseMono.ExtralDatas[5].parama.gameObject;
            FriendRequestContent = BaseMono.ExtralDatas[6].parama;

            FriendAddPage = BaseMono.ExtralDatas[7].parama.gameObject;

            FindAllatro = BaseMono.ExtralDatas[8].parama.gameObject;
            Debug.Log("开始获取 VRInputField  " + BaseMono.ExtralDatas[9].parama.gameObject.name);
            NameInputField = BaseMono.ExtralDatas[9].parama.gameObject.GetComponent<VrInputField>();
            FriendAddView = BaseMono.ExtralDatas[10].parama.gameObject;
            FriendAddContent = BaseMono.ExtralDatas[11].parama;

            WarningTip = BaseMono.ExtralDatas[12].parama.gameObject;

            window_VoiceCallPanel = BaseMono.ExtralDatas[13].parama.GetXRComponent<VRVoiceCallPanel>();

            NoItemTips = BaseMono.ExtralDatas[14].parama.gameObject;
            window_VoiceMiniCall = BaseMono.ExtralDatas[15].parama.GetXRComponent<VRMiniVoiceCall>();

            FriendLisDic = new Dictionary<ulong, VRFriendRoleInfoList>();
            FriendListData = FriendLisContent.GetComponent<ListDataRenderPersistence>();

            FriendRequestDic = new Dictionary<ulong, VRFriendRoleInfoRequest>();
            FriendRequestListData = FriendRequestContent.GetComponent<ListDataRenderPersistence>();
            FriendRequestViewedList = new List<Tuple<ulong, ulong>>();

            FriendAddDic = new Dictionary<ulong, VRFriendRoleInfoAdd>();
            FriendAddListData = FriendAddContent.GetComponent<ListDataRenderPersistence>();

            InitPanel();

            // These are static events, so OnDestroy must remove the same handlers or the destroyed
            // panel would keep receiving refreshes.
            FriendDefine.onFriendListChangeUpd += onFriendListChangeUpd;
            FriendDefine.onFriendApplyListChangeUpd += onFriendApplyListChangeUpd;
            FriendDefine.onFriendApplyResponseUpd += onFriendApplyResponseUpd;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            FriendDefine.onFriendListChangeUpd -= onFriendListChangeUpd;
            FriendDefine.onFriendApplyListChangeUpd -= onFriendApplyListChangeUpd;
            FriendDefine.onFriendApplyResponseUpd -= onFriendApplyResponseUpd;
        }

        /// <summary>
        /// A list change while another tab is open is ignored; the list is fetched again anyway
        /// when its tab is next opened.
        /// </summary>
        private void onFriendListChangeUpd()
        {
            if (!FriendLisView.activeInHierarchy)
            {
                return;
            }

            FriendDefine.GetFriendList(GlobalData.Instance.Me.NetworkId, UpdateFriendLis);
        }

        private void onFriendApplyListChangeUpd()
        {
            if (!FriendRequestView.activeInHierarchy)
            {
                return;
            }

            FriendDefine.GetFriendApplyList(GlobalData.Instance.Me.NetworkId, UpDateRequestList);
        }

        /// <summary>
        /// Forwards an apply response only to a request row that is currently shown; a response for
        /// an id without a row is dropped.
        /// </summary>
        private void onFriendApplyResponseUpd(FriendApply message)
        {
            if (!FriendRequestView.activeInHierarchy)
            {
                return;
            }

            if (FriendRequestDic.ContainsKey(message.id))
            {
                FriendRequestDic[message.id].ReceiveFeedBack(message.accept);
            }
        }

        public void InitPanel()
        {
            Debug.Log("进入初始化界面函数中");
            // FindAllatro rests at y 105 and slides to y 173 once search results arrive.
            SourceYPosition = 105.0f;
            EndYPosition = 173.0f;
            // Built here rather than in Awake, so OpenAssginPitchOn returns early if it is called
            // before InitPanel.
            PitchOnLis = new List<GameObject>()
            {
                FriendLisBtnPitchOn,
                FriendRequestBtnPitchOn,
                FriendAddBtnPitchOn
            };

            // A null target turns all three highlights off and hides NoItemTips before the default
            // tab is chosen.
            OpenAssginPitchOn(null);

            FriendLisView.SetActive(false);
            FriendRequestView.SetActive(false);
            FriendAddPage.SetActive(false);
            FriendAddView.SetActive(false);
            WarningTip.SetActive(false);
            // A zero-length tween snaps the allatro into place without animating.
            FindAllatro.transform.DOLocalMoveY(SourceYPosition, 0.0f);
            FindAllatro.SetActive(true);

            // Gives the call panel a back-reference and starts it closed, so it only appears
            // through OpenCallPage.
            window_VoiceCallPanel.vrFriendPanel = this;
            Zion.Instance.uiCanvas.Close(this.window_VoiceCallPanel.BaseMono.gameObject);

            // The friend list is the default tab, so its highlight is on and its fetch starts as
            // soon as the panel is set up.
            ShowFriendLisPage();
        }

        #endregion 初始化

        #region 界面行为

        /// <summary>
        /// The base handler runs for every event, including the ones handled here, and its result
        /// is returned unchanged.
        /// </summary>
        public override bool OnUIEventListener(string EventType, GameObject go)
        {
            switch (EventType)
            {
                case VRFRIEND_FRIENDLISBTN:
                    ShowFriendLisPage();
                    break;

                case VRFRIEND_FRIENDREQUESTBTN:
                    ShowFriendRequestPage();
                    break;

                case VRFRIEND_FRIENDADDBTN:
                    ShowFriendAddPage();
                    break;

                case VRFRIEND_FRIENDFINDBTN:
                    FindFriendFunc();
                    break;

                case VRFRIEND_CLOSEFRIENDPANEL:
                    Zion.Instance.uiCanvas.Close(BaseMono.gameObject);
                    break;
            }

            return base.OnUIEventListener(EventType, go);
        }

        /// <summary>
        /// Called through a row's OpenCallPage event. Only the first row registered for a phone id
        /// is kept, and StartVoice resets the start time, so the timer counts from the latest call.
        /// </summary>
        public void OpenCallPage(Texture2D headPic, Phone phone, VRFriendRoleInfoList prefab)
        {
            // A friend without a downloaded picture gets no sprite.
            Sprite head = headPic == null ? null : Sprite.Create(headPic, new Rect(0, 0, headPic.width, headPic.height), new Vector2(0.5f, 0.5f));
            window_VoiceCallPanel.SetData(head, phone, true);

            Zion.Instance.uiCanvas.Open(this.window_VoiceCallPanel.BaseMono.gameObject);

            // 只好通过传入prefab进行查询了(记录好了物体showtime 和 对应物体)
            if (!FriendLisShowTimeDic.ContainsKey(phone.id))
            {
                FriendLisShowTimeDic.Add(phone.id, prefab);
            }

            StartVoice();
        }

        /// <summary>
        /// Stops the timer before clearing the rows so Update no longer writes durations.
        /// </summary>
        public void CloseCallPage()
        {
            Zion.Instance.uiCanvas.Close(this.window_VoiceCallPanel.BaseMono.gameObject);
            Zion.Instance.uiCanvas.Close(window_VoiceMiniCall.BaseMono.gameObject);
            isPlay = false;
            FriendLisShowTimeDic.Clear();
        }

        // 通话语音时长相关参数
        private int startVoice;
        private int callDuration;

        private bool isPlay;

        /// <summary>
        /// Time.time is truncated to whole seconds, so durations count in whole-second steps.
        /// </summary>
        private void StartVoice()
        {
            startVoice = (int) (Time.time);
            isPlay = true;
        }

        /// <summary>
        /// Example: a call started at 12.9 s stores 12; at 75.2 s the duration is 75 - 12 = 63,
        /// which FormatTime shows as "00:01:03" in both call windows and every registered row.
        /// </summary>
        public override void Update()
        {
            if (isPlay)
            {
                callDuration = (int) (Time.time) - startVoice;
                window_VoiceMiniCall.SetCallDuration(FormatTime(callDuration));
                window_VoiceCallPanel.SetCallDuration(FormatTime(callDuration));
                foreach (var VARIABLE in FriendLisShowTimeDic)
                {
                    VARIABLE.Value.SetCallDuration(FormatTime(callDuration));
                }
            }
        }

        #endregion 界面行为

        #region 静态方法

        /// <summary>
        /// Destroys each row's infoObj and then empties the map, so the next fetch rebuilds every
        /// row.
        /// </summary>
        private void ClearFriendLis()
        {
            Debug.Log("清空数据");
            foreach (var VARIABLE in FriendLisDic)
            {
                UnityEngine.GameObject.Destroy(VARIABLE.Value.infoObj);
            }

            FriendLisDic.Clear();
        }

        private void ClearFriendRequestLis()
        {
            foreach (var VARIABLE in FriendRequestDic)
            {
                UnityEngine.GameObject.Destroy(VARIABLE.Value.infoObj);
            }

            FriendRequestDic.Clear();
        }

        private void ClearFriendAddLis()
        {
            foreach (var VARIABLE in FriendAddDic)
            {
                UnityEngine.GameObject.Destroy(VARIABLE.Value.infoObj);
            }

            FriendAddDic.Clear();
        }

        /// <summary>
        /// Passed to every friend row as its delete callback; it does nothing when the id has no
        /// row.
        /// </summary>
        private void DeleteAssginFriendData(ulong userId)
        {
            if (!FriendLisDic.ContainsKey(userId))
            {
                return;
            }

            UnityEngine.GameObject.Destroy(FriendLisDic[userId].infoObj);
            FriendLisDic.Remove(userId);
        }

        private void DeleteAssginFriendRequestData(ulong userId)
        {
            if (!FriendRequestDic.ContainsKey(userId))
            {
                return;
            }

            UnityEngine.GameObject.Destroy(FriendRequestDic[userId].infoObj);
            FriendRequestDic.Remove(userId);
        }

        private void DeleteAssginFriendAddData(ulong userId)
        {
            if (!FriendAddDic.ContainsKey(userId))
            {
                return;
            }

            UnityEngine.GameObject.Destroy(FriendAddDic[userId].infoObj);
            FriendAddDic.Remove(userId);
        }

        #endregion 静态方法

        #region 页面管理

        /// <summary>
        /// Rows are cleared before the fetch because UpdateFriendLis skips ids already in
        /// FriendLisDic and would otherwise keep stale rows.
        /// </summary>
        private void ShowFriendLisPage()
        {
            Debug.Log("打开好友界面");
            ClearFriendLis();
            CloseFriendAddPage();
            CloseFriendRequestPage();
            FriendLisView.SetActive(true);
            OpenAssginPitchOn(FriendLisBtnPitchOn);
            FriendDefine.GetFriendList(GlobalData.Instance.Me.NetworkId, UpdateFriendLis);
        }

        /// <summary>
        /// Hiding an inactive view is skipped.
        /// </summary>
        private void CloseFriendLisPage()
        {
            if (!FriendLisView.activeInHierarchy)
            {
                return;
            }

            FriendLisView.SetActive(false);
        }

        private void ShowFriendRequestPage()
        {
            ClearFriendRequestLis();
            CloseFriendAddPage();
            CloseFriendLisPage();

            FriendRequestView.SetActive(true);
            OpenAssginPitchOn(FriendRequestBtnPitchOn);
            FriendDefine.GetFriendApplyList(GlobalData.Instance.Me.NetworkId, UpDateRequestList);
        }

        private void CloseFriendRequestPage()
        {
            if (!FriendRequestView.activeInHierarchy)
            {
                return;
            }

            FriendRequestView.SetActive(false);
        }

        /// <summary>
        /// Resets the search: old results destroyed, input emptied and FindAllatro snapped back to
        /// its rest height. The search itself waits for the find button.
        /// </summary>
        private void ShowFriendAddPage()
        {
            ClearFriendAddLis();
            NameInputField.text = "";
            CloseFriendLisPage();
            CloseFriendRequestPage();

            OpenAssginPitchOn(FriendAddBtnPitchOn);
            FindAllatro.transform.DOLocalMoveY(SourceYPosition, 0.0f);
            FriendAddPage.SetActive(true);
        }

        /// <summary>
        /// Besides hiding the page, this hides the results and the warning and puts FindAllatro
        /// back, so the next visit starts from a clean page.
        /// </summary>
        private void CloseFriendAddPage()
        {
            if (!FriendAddPage.activeInHierarchy)
            {
                return;
            }

            FriendAddPage.SetActive(false);
            FriendAddView.SetActive(false);
            WarningTip.SetActive(false);
            FindAllatro.transform.DOLocalMoveY(SourceYPosition, 0.0f);
        }

        /// <summary>
        /// Ignored unless the add page is open and the input has text. Both lists are emptied
        /// before the requests start because each search fills them again.
        /// </summary>
        private void FindFriendFunc()
        {
            if (!FriendAddPage.activeInHierarchy)
            {
                return;
            }

            if (string.IsNullOrEmpty(NameInputField.text))
            {
                return;
            }

            Debug.Log("??FindFriendFunc");
            //先更新列表 再交给GetFriendData  再交给UpdateFriendAdd
            ClearFriendAddLis();
            HistoryData.Clear();
            FriendData.Clear();
            FriendDefine.GetFriendApplyHistoryList(GlobalData.Instance.Me.NetworkId, GetHistoryData);
        }

        /// <summary>
        /// Keeps the ids that have a pending (INIT) application. An id is added only on an INIT
        /// record. Once it is stored, a record that is not newer is skipped, a newer INIT record
        /// updates the timestamp and a newer non-INIT record removes the id. Example: for id 7, (ts
        /// 10, INIT) then (ts 20, other) adds 7 at 10 and then removes it.
        /// </summary>
        private void GetHistoryData(FriendReponse reponse)
        {
            if (!FriendAddPage.activeInHierarchy)
            {
                return;
            }
            //相同对象只获取最近的
            Dictionary<ulong , ulong> dic = new Dictionary<ulong, ulong>();
            foreach (var p in reponse.data.friends)
            {
                if (!dic.TryGetValue(p.id,out var outh))
                {
                    if (p.status == FriendApplyStatus.INIT)
                    {
                        dic.Add(p.id,p.applyTimeSnamp);
                    }
                }
                else
                {
                    if (outh >= p.applyTimeSnamp)
                    {
                        continue;
                    }
                    if (p.status == FriendApplyStatus.INIT)
                    {
                        dic[p.id] = p.applyTimeSnamp;
                    }
                    else
                    {
                        dic.Remove(p.id);
                    }
                }
            }

            // Appended rather than replaced, which depends on FindFriendFunc having cleared
            // HistoryData first.
            HistoryData.AddRange(dic.Keys);
            dic.Clear();
            FriendDefine.GetFriendList(GlobalData.Instance.Me.NetworkId, GetFriendData);
        }

        /// <summary>
        /// Records each friend id once, then runs the actual name query with the current input
        /// text. UpdateFriendAdd depends on FriendData being complete at that point.
        /// </summary>
        private void GetFriendData(FriendReponse reponse)
        {
            if (!FriendAddPage.activeInHierarchy)
            {
                return;
            }
            foreach (var p in reponse.data.friends)
            {
                if (!FriendData.Contains(p.id))
                {
                    FriendData.Add(p.id);
                }
            }

            FriendDefine.GetQueryUserInfo(0, NameInputField.text, UpdateFriendAdd);
        }

        /// <summary>
        /// Shows the friend rows. A failed reply leaves the current rows untouched. NoItemTips uses
        /// the raw count before duplicates are removed.
        /// </summary>
        private void UpdateFriendLis(FriendReponse reponse)
        {
            if (!FriendLisView.activeInHierarchy)
            {
                return;
            }

            if (!reponse.isSucceed)
            {
                return;
            }

            NoItemTips.SetActive(reponse.data.friends.Length == 0);

            FriendLisBtnPitchOn.gameObject.SetActive(true);
            //先察重 再排序
            var temp = new Dictionary<ulong, Friend>();
            foreach (var p in reponse.data.friends)
            {
                if (!temp.ContainsKey(p.id))
                {
                    temp.Add(p.id, p);
                }
            }

            List<Tuple<bool, ulong, ulong>> FriendLis = new List<Tuple<bool, ulong, ulong>>();

            foreach (var p in temp)
            {
                // Tuple order sorts on !online first, so online friends (false) come before
                // offline ones, then by ascending agreeTimeSnamp, then by id. Example: A online ts
                // 50, B offline ts 10, C online ts 30 sorts to C, A, B.
                FriendLis.Add(new Tuple<bool, ulong, ulong>(!p.Value.online, p.Value.agreeTimeSnamp, p.Value.id));
            }

            //排序
            FriendLis.Sort();
            
            foreach (Tuple<bool, ulong, ulong> p in FriendLis)
            {
                //获取id
                ulong id = p.Item3;
                if (!FriendLisDic.ContainsKey(id))
                {
                    GameObject friendObj = GameObject.Instantiate(FriendListData.itemClass, FriendLisContent);
                    VRFriendRoleInfoList vrFriend = friendObj.GetXRComponent<VRFriendRoleInfoList>();
                    // The row's call events route back to this panel, so calls opened from any row
                    // share the single timer.
                    vrFriend.CloseCallPage += CloseCallPage;
                    vrFriend.OpenCallPage += OpenCallPage;
                    vrFriend.SetData(temp[id], DeleteAssginFriendData, BaseMono.gameObject);
                    FriendLisDic.Add(id, vrFriend);
                }
            }
            temp.Clear();
            FriendLis.Clear();
        }

        /// <summary>
        /// Builds request rows with the newest application first, and like the list it keeps
        /// existing rows for ids already present.
        /// </summary>
        private void UpDateRequestList(FriendReponse reponse)
        {
            if (!FriendRequestView.activeInHierarchy || !reponse.isSucceed)
            {
                return;
            }

            NoItemTips.SetActive(reponse.data.friends.Length == 0);

            //察重
            var temp = new Dictionary<ulong, Friend>();
            foreach (var p in reponse.data.friends)
            {
                if (!temp.ContainsKey(p.id))
                {
                    temp.Add(p.id, p);
                }
            }

            List<Tuple<ulong, ulong>> FriendRequestLis = new List<Tuple<ulong, ulong>>();
            foreach (var p in temp)
            {
                // Subtracting from ulong.MaxValue reverses the ascending sort. Timestamps 100 and
                // 200 give keys Max-100 and Max-200, so 200 comes first.
                FriendRequestLis.Add(new Tuple<ulong, ulong>(ulong.MaxValue - p.Value.applyTimeSnamp, p.Value.id));
            }

            //排序
            FriendRequestLis.Sort();

            foreach (Tuple<ulong, ulong> p in FriendRequestLis)
            {
                //获取id
                ulong id = p.Item2;
                if (!FriendRequestDic.ContainsKey(id))
                {
                    GameObject friendRequestObj =
                        GameObject.Instantiate(FriendRequestListData.itemClass, FriendRequestContent);
                    VRFriendRoleInfoRequest vrFriendRequest = friendRequestObj.GetXRComponent<VRFriendRoleInfoRequest>();
                    // infoObj is set here so ClearFriendRequestLis and the delete callback can
                    // destroy the row.
                    vrFriendRequest.infoObj = friendRequestObj;
                    vrFriendRequest.SetData(temp[id], DeleteAssginFriendRequestData);
                    FriendRequestDic.Add(id, vrFriendRequest);
                }
            }
            temp.Clear();
            FriendRequestLis.Clear();
        }

        /// <summary>
        /// Last step of the search chain. The slide runs even when the query failed, and a failed
        /// query leaves the results and the warning as they were.
        /// </summary>
        private void UpdateFriendAdd(FriendReponse reponse)
        {
            if (!FriendAddPage.activeInHierarchy)
            {
                return;
            }

            // The slide-up starts only if the allatro is not already at the end position; the 0.2 s
            // tween runs once per search.
            if (FindAllatro.transform.localPosition.y != EndYPosition)
            {
                FindAllatro.transform.DOLocalMoveY(EndYPosition, 0.2f);
            }

            //反馈

            if (reponse.isSucceed)
            {
                // An empty result shows the warning instead of the list and stops here.
                if (reponse.data.friends.Length == 0)
                {
                    WarningTip.SetActive(true);
                    FriendAddView.SetActive(false);
                    return;
                }

                if (WarningTip.activeInHierarchy)
                {
                    WarningTip.SetActive(false);
                }

                FriendAddView.SetActive(true);

                // The user, existing friends and ids already listed are skipped.
                for (int i = 0; i < reponse.data.friends.Length; i++)
                {
                    //剔除自己 剔除已经是好友的 剔除重复的
                    if (reponse.data.friends[i].id != GlobalData.Instance.Me.NetworkId &&
                        !FriendData.Contains(reponse.data.friends[i].id) &&
                        !FriendAddDic.ContainsKey(reponse.data.friends[i].id))
                    {
                        GameObject friendAddObj =
                            GameObject.Instantiate(FriendAddListData.itemClass, FriendAddContent);
                        VRFriendRoleInfoAdd vrFriendAdd = friendAddObj.GetXRComponent<VRFriendRoleInfoAdd>();
                        vrFriendAdd.infoObj = friendAddObj;
                        vrFriendAdd.SetData(reponse.data.friends[i], HistoryData);

                        FriendAddDic.Add(reponse.data.friends[i].id, vrFriendAdd);
                    }
                }

                // Results can be non-empty yet all filtered out, for example when searching one's
                // own name; the warning is shown in that case too.
                if (FriendAddDic.Count == 0)
                {
                    WarningTip.SetActive(true);
                    FriendAddView.SetActive(false);
                }
            }
        }

        #endregion 页面管理

        #region 小方块点击样式

        /// <summary>
        /// Activates only the highlight equal to targetObj and deactivates the rest, so null clears
        /// all of them. Every tab switch also hides NoItemTips until the next reply decides it.
        /// </summary>
        private void OpenAssginPitchOn(GameObject targetObj)
        {
            if (PitchOnLis == null)
            {
                return;
            }

            for (int i = 0; i < PitchOnLis.Count; i++)
            {
                if (targetObj != null && targetObj == PitchOnLis[i])
                {
                    PitchOnLis[i].gameObject.SetActive(true);
                    continue;
                }

                PitchOnLis[i].gameObject.SetActive(false);
            }

            NoItemTips.SetActive(false);
        }

        #endregion 小方块点击样式

        #region 将秒数格式化成小时、分钟、秒

        /// <summary>
        /// Splits seconds into hours, minutes and seconds, each padded to two digits. Example: 3725
        /// gives 1 h, (3725 - 3600) / 60 = 2 min and 5 s, which prints "01:02:05". Hours from 100
        /// up print with more digits.
        /// </summary>
        public String FormatTime(int totalSeconds)
        {
            // 计算小时数
            int hours = totalSeconds / 3600;
            string formattedHours = hours < 10 ? "0" + hours : hours.ToString();

            // 计算分钟数
            int minutes = (totalSeconds - hours * 3600) / 60;
            string formattedMinutes = minutes < 10 ? "0" + minutes : minutes.ToString();

            // 计算剩余秒数
            int seconds = totalSeconds - hours * 3600 - minutes * 60;
            string formattedSeconds = seconds < 10 ? "0" + seconds : seconds.ToString();
            return String.Format("{0}:{1}:{2}", formattedHours, formattedMinutes, formattedSeconds);
        }

        #endregion 将秒数格式化成小时、分钟、秒
    }
}
