/*
 * Drives a photo album window with two tabs: the user's own photos and photos shared by friends.
 * Each tab is shown through its own ListDataRender. Awake binds scene objects from
 * BaseMono.ExtralDatas by index, using a separate index layout for VR and non-VR. It then wires
 * the tab toggles and bottom-of-scroll paging, subscribes to the static PhotoDefine data events,
 * and requests the first page of own photos. Data callbacks append items to the matching list and
 * refresh the loading/empty indicators. curListData always points at the active tab's list and is
 * what multi-select, delete, save and preview act on.
 */
using Hotfix.Core;
using Hotfix.Standard.Core;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using ALLATRO.Nuwa;

namespace Hotfix.Standard.UI
{
    /// <summary>
    /// Overrides the XRBehaviour lifecycle hooks and the string-based UI event hook. Every scene
    /// object it touches is reached through BaseMono.
    /// </summary>
    public class PhotoAlbum : Baidu.VR.Zion.Internal.ILRuntimeAddition.XRBehaviour
    {
        /// <summary>
        /// Filled in Awake and handed to the preview page and to every PhotoInfo item, so those
        /// objects can call back into this window.
        /// </summary>
        private PhotoAlbum ThisClass;

        private Toggle tog_MyPhotoAlbum;
        private Toggle tog_FriendShare;
        private Button btn_MultiSelect;
        private Transform my_MultipleChoiceAllatro;
        private Text text_pageInfo;
        private Transform myAlbumView;
        private Transform friendShareView;
        private Transform friendShare_MultipleChoiceAllatro;
        private Transform loading;
        private Transform _null;
        private Transform loadFail;
        private PhotoPreviewCombine preview;
        private Button btn_FriendMultiSelect;
        private Transform tips;
        private Text tipsText;
        private Text selectText;
        private Transform showDeleteTips;
        private Text deleteText;

        /// <summary>
        /// True from a request to PhotoDefine for own photos (first page or more) until its
        /// callback. While set, the scroll listener sends no further load-more request, and
        /// switching to the own tab keeps the current indicator instead of showing the empty
        /// placeholder.
        /// </summary>
        private bool isPhoneAlbumDataLoading = false;
        /// <summary>
        /// Same role as the own-photo loading flag, but for friend-share requests.
        /// </summary>
        private bool isFriendSharePhoneAlbumDataLoading = false;
        /// <summary>
        /// Becomes true once the first friend-share page has arrived, even an empty one. After that
        /// the friend tab no longer requests the first page, and scroll paging for friends is
        /// allowed.
        /// </summary>
        private bool isFriendSharePhoneAlbumDataLoaded = false;

        /// <summary>
        /// VR-only panels that OpenPreview hides and ClosePreview shows again.
        /// </summary>
        private GameObject TopAllatro;
        private GameObject PageState;
        private GameObject CreateView;
        private GameObject DownBtnAllatro;

        /// <summary>
        /// Non-VR delete confirmation dialogs. SetDeleteConfirm picks one depending on whether the
        /// preview page is currently active.
        /// </summary>
        private GameObject photo_DeleteConfirm;
        private GameObject preview_DeleteConfirm;


        /// <summary>
        /// 相冊数据
        /// </summary>
        public ListDataRender m_PhotoMineList;

        /// <summary>
        /// 分享数据
        /// </summary>
        private ListDataRender m_PhotoFrientShare;

        /// <summary>.
        /// 当前选中的模块数据
        /// </summary>
        public ListDataRender curListData;

        #region 事件

        /// <summary>
        /// 关閉圖片
        /// </summary>
        private const string CLOSE = "close";

        /// <summary>
        /// 相冊 ---多選
        /// </summary>
        private const string MY_PHOTO_MULTISELECT = "photomultiple";
        /// <summary>
        /// 相冊 ---取消
        /// </summary>
        private const string MY_PHOTO_CANCEL = "cancel";
        /// <summary>
        /// 相冊 ---刪除
        /// </summary>
        private const string MY_PHOTO_DELETE = "delete";
        /// <summary>
        /// 相冊 ---保存
        /// </summary>
        private const string MY_PHOTO_SAVE = "save";
        /// <summary>
        /// 打開刪除提示
        /// </summary>
        private const string MY_PHOTO_OPEN_DELETE = "open_delete";
        /// <summary>
        /// 關閉刪除提示
        /// </summary>
        private const string MY_PHOTO_OPEN_CANCEL = "close_delete";

        /// <summary>
        /// 好分分享
        /// </summary>
        private const string SHARE = "share";
        /// <summary>
        /// 分享 ---多選
        /// </summary>
        private const string FRIEND_PHOTO_MULTISELECT = "friendphotomultiple";
        /// <summary>
        /// 相分享 ---取消
        /// </summary>
        private const string FRIEND_PHOTO_CANCEL = "friendcancel";
        /// <summary>
        /// 相分享 ---刪除
        /// </summary>
        private const string FRIEND_PHOTO_DELETE = "frienddelete";
        /// <summary>
        /// 相分享 ---保存
        /// </summary>
        private const string FRIEND_PHOTO_SAVE = "friendsave";

        /// <summary>
        /// 重新
        /// </summary>
        private const string RELOAD = "reload";

        #endregion

        /// <summary>
        /// 算上2D场景VR场景選中的数量
        /// </summary>
        public int selectNum = 0;
        /// <summary>
        /// VR場景選中數量
        /// </summary>
        public int vr_SelectNum = 0;

        public ShareFriendWindow PhotoShoreFriendListBG;

        #region 生命周期
        /// <summary>
        /// Binding must finish before any listener is added or data requested, because the handlers
        /// use these fields. Own-photo callbacks are subscribed before RefreshPhoneData sends its
        /// request. Friend-share data is first requested only from OnFriendShareValueChange, so its
        /// subscriptions can come last.
        /// </summary>
        public override void Awake()
        {
            // Looks up the PhotoAlbum component on the same game object, which is then passed
            // around as this window's reference.
            ThisClass = BaseMono.gameObject.GetXRComponent<PhotoAlbum>();

            // Indices 0 to 2 mean the same thing on both platforms. From index 3 on the layouts
            // differ, so any change to the ExtralDatas order on the prefab must be mirrored in the
            // matching branch below.
            tog_MyPhotoAlbum = BaseMono.ExtralDatas[0].parama.GetComponent<Toggle>();
            tog_FriendShare = BaseMono.ExtralDatas[1].parama.GetComponent<Toggle>();
            //TopAllatro
            btn_MultiSelect = BaseMono.ExtralDatas[2].parama.GetComponent<Button>();

            // Fields assigned only in this branch (loading, _null, loadFail, tips,
            // my_MultipleChoiceAllatro, the delete dialogs) stay null on VR. Every use of them is
            // guarded by a platform check or by SetState returning early on VR.
            if (DllMain.curPlatform != PlatformPath.VR)
            {
                // Non-VR layout, indices 3 to 19.
                my_MultipleChoiceAllatro = BaseMono.ExtralDatas[3].parama;
                //PageState
                text_pageInfo = BaseMono.ExtralDatas[4].parama.GetComponent<Text>();
                //myAlbumView
                myAlbumView = BaseMono.ExtralDatas[5].parama;
                friendShareView = BaseMono.ExtralDatas[6].parama;
                friendShare_MultipleChoiceAllatro = BaseMono.ExtralDatas[7].parama;
                //loading
                loading = BaseMono.ExtralDatas[8].parama;
                //null
                _null = BaseMono.ExtralDatas[9].parama;
                loadFail = BaseMono.ExtralDatas[10].parama;
                preview = BaseMono.ExtralDatas[11].parama.GetXRComponent<PhotoPreviewCombine>();
                // Gives the preview page a reference to this window before it is ever opened.
                preview.InitPreViewPage(ThisClass);

                btn_FriendMultiSelect = BaseMono.ExtralDatas[12].parama.GetComponent<Button>();
                m_PhotoMineList = BaseMono.ExtralDatas[13].parama.GetXRComponent<ListDataRender>();
                m_PhotoFrientShare = BaseMono.ExtralDatas[14].parama.GetXRComponent<ListDataRender>();
                tips = BaseMono.ExtralDatas[15].parama;
                tipsText = BaseMono.ExtralDatas[16].parama.GetComponent<Text>();

                // The two dialogs are kept as GameObjects and only toggled active or inactive.
                photo_DeleteConfirm = BaseMono.ExtralDatas[17].parama.gameObject;
                preview_DeleteConfirm = BaseMono.ExtralDatas[18].parama.gameObject;

                
                selectText = BaseMono.ExtralDatas[19].parama.GetComponent<Text>();

                // Logs the name of the preview delete dialog only; there is no other effect.
                Debug.Log($"我的名字叫 {preview_DeleteConfirm.gameObject.name} !!!!!!!!!!!!!!!!!!!!!!!!!!!!!!");
            }
            else if (DllMain.curPlatform == PlatformPath.VR)
            {
                // VR layout. Indices 6 and 7 are not read here. VR keeps its selection counter
                // text and its two-step delete prompt in separate fields.
                selectText = BaseMono.ExtralDatas[3].parama.GetComponent<Text>();
                showDeleteTips = BaseMono.ExtralDatas[4].parama;
                deleteText = BaseMono.ExtralDatas[5].parama.GetComponent<Text>();
                myAlbumView = BaseMono.ExtralDatas[8].parama;
                m_PhotoMineList = BaseMono.ExtralDatas[9].parama.GetXRComponent<ListDataRender>();
                preview = BaseMono.ExtralDatas[10].parama.GetXRComponent<PhotoPreviewCombine>();
                preview.InitPreViewPage(ThisClass);
                TopAllatro = BaseMono.ExtralDatas[11].parama.gameObject;
                PageState = BaseMono.ExtralDatas[12].parama.gameObject;
                CreateView = BaseMono.ExtralDatas[13].parama.gameObject;
                DownBtnAllatro = BaseMono.ExtralDatas[14].parama.gameObject;
                friendShareView = BaseMono.ExtralDatas[15].parama;
                m_PhotoFrientShare = BaseMono.ExtralDatas[16].parama.GetXRComponent<ListDataRender>();
            }
            // The two toggles behave like radio buttons: each handler turns the other toggle off
            // when its own toggle turns on.
            tog_MyPhotoAlbum.onValueChanged.AddListener(OnPhoneAlbumValueChange);
            tog_FriendShare.onValueChanged.AddListener(OnFriendShareValueChange); ;

            //添加滑动按键
            foreach (var view in new[] { myAlbumView, friendShareView })
            view.GetComponent<ScrollRect>().onValueChanged.AddListener((Vector2 f) =>
            {
                // Reacts only at the bottom of a view, where the vertical normalized position is 0
                // or below (for example during overscroll). Which list loads more is decided by
                // the active toggle, not by which view scrolled.
                if (view.GetComponent<ScrollRect>().verticalNormalizedPosition <= 0.0f)
                {
                    // Own-photo paging needs at least one item already present. An empty list at
                    // the bottom never pages; its first page comes only from RefreshPhoneData.
                    if (tog_MyPhotoAlbum.isOn && m_PhotoMineList.ItemList.Count > 0)
                    {
                        if (!isPhoneAlbumDataLoading) //屏蔽重复数据获取
                        {
                            LoadMorePhoto();

                        }
                    }
                    else if (tog_FriendShare.isOn && m_PhotoFrientShare.ItemList.Count > 0)
                    {
                        // Friend paging also waits until the first friend page has arrived, so a
                        // scroll cannot race the initial request.
                        if (isFriendSharePhoneAlbumDataLoaded && !isFriendSharePhoneAlbumDataLoading)//屏蔽重复数据获取
                        {
                            LoadMoreFriendPhoto();

                        }
                    }

                }
                else
                {
                    return;
                }
            });
            // These are static events, so each handler added here is removed in OnDestroy. Without
            // that, later PhotoDefine data would reach the handlers of a destroyed window.
            PhotoDefine.OnPhotoDataUpdateCallback += OnPhotoDataUpdateCallback;
            PhotoDefine.OnPhotoMoreDataUpdateCallback += OnPhotoMoreDataUpdateCallback;

            RefreshPhoneData();

            PhotoDefine.OnFriendSharePhotoDataUpdateCallback += OnFriendSharePhotoDataUpdateCallback;
            PhotoDefine.OnFriendSharePhotoMoreDataUpdateCallback += OnFriendSharePhotoMoreDataUpdateCallback;

        }

        public override void Start()
        {

        }

        public override void OnDestroy()
        {
            // Removes exactly the four handlers added in Awake.
            PhotoDefine.OnPhotoDataUpdateCallback -= OnPhotoDataUpdateCallback;
            PhotoDefine.OnPhotoMoreDataUpdateCallback -= OnPhotoMoreDataUpdateCallback;
            
            PhotoDefine.OnFriendSharePhotoDataUpdateCallback -= OnFriendSharePhotoDataUpdateCallback;
            PhotoDefine.OnFriendSharePhotoMoreDataUpdateCallback -= OnFriendSharePhotoMoreDataUpdateCallback;
        }

        #endregion

        /// <summary>
        /// 刷新手机相册数据
        /// </summary>
        private void RefreshPhoneData()
        {
            Debug.Log($"[PhotoAlbum][RefreshPhoneData]开始");
            // The loading indicator appears only when the list is empty, so a refresh over
            // existing items keeps them visible. On VR, SetState does nothing.
            if (m_PhotoMineList.ItemList.Count == 0)
            {
                SetState(LoadState.Loding);
            }

            // Set before the request so scroll paging stays blocked until
            // OnPhotoDataUpdateCallback clears it.
            isPhoneAlbumDataLoading = true;

            PhotoDefine.RefreshPhotoInfo();
        }

        /// <summary>
        /// 手机相冊數據更新
        /// </summary>
        private void OnPhotoDataUpdateCallback(List<PhotoFileCache> photoList)
        {
            Debug.Log($"[PhotoAlbum][OnPhotoDataUpdateCallback]开始");
            // UpdatePhoneList appends and does not clear. A repeated refresh therefore places the
            // returned photos after the ones already shown.
            UpdatePhoneList(photoList);
            isPhoneAlbumDataLoading = false;
        }

        /// <summary>
        /// 更新手机相冊数据列表
        /// </summary>
        /// <param name="photoList"></param>
        private void UpdatePhoneList(List<PhotoFileCache> photoList)
        {
            Debug.Log($"[PhotoAlbum][UpdatePhoneList]开始");
            Debug.Log($"[PhotoAlbum][UpdatePhoneList]当前列表长度为 : {m_PhotoMineList.ItemList.Count}");
            Debug.Log($"[PhotoAlbum][UpdatePhoneList]增加数据长度为 : {photoList.Count}");
            // The count is taken before appending, so count + i addresses the item just added.
            // This relies on AddItem with -1 putting it at the end of ItemList. Example: 20 items
            // plus 5 new ones are read back at indices 20 to 24.
            int count = m_PhotoMineList.ItemList.Count;
            for (int i = 0; i < photoList.Count; i++)
            {
                var data = photoList[i];
                m_PhotoMineList.AddItem(data, -1);
                Debug.Log($"[PhotoAlbum][UpdatePhoneList]增加数据 : {data.isUpload}");
                PhotoInfo photoInfo = m_PhotoMineList.ItemList[count + i].GetXRComponent<PhotoInfo>();
                //添加界面指针
                photoInfo.PhotoAlbumClass = ThisClass;
                //分享状态
                photoInfo.IsShare = (data.userMaterial is null) ? true : false;

            }

            // The list only becomes current, and the indicators only refresh, when the own tab is
            // on. Otherwise items are added silently and the state is applied later when the tab
            // is switched on.
            if (tog_MyPhotoAlbum.isOn)
            {
                curListData = m_PhotoMineList;
                SetState(LoadState.None);
                SetState(LoadState._null, m_PhotoMineList.ItemList.Count);
                myAlbumView.GetComponent<ScrollRect>().SetLayoutVertical();
            }

            //设置是否是多选状态
            if (!btn_MultiSelect.IsActive())
            {
                SetMultitle();
            }
        }

        /// <summary>
        /// 加载手机相冊
        /// </summary>
        private void LoadMorePhoto()
        {
            Debug.Log($"[PhotoAlbum][LoadMorePhoto]开始");
            // Blocks further scroll paging until OnPhotoMoreDataUpdateCallback arrives.
            isPhoneAlbumDataLoading = true;
            PhotoDefine.RefreshPhotoInfoMore();
        }

        /// <summary>
        /// 加载手機相冊更多數據
        /// </summary>
        /// <param name="photoList"></param>
        private void OnPhotoMoreDataUpdateCallback(List<PhotoFileCache> photoList)
        {
            // The flag is cleared before the empty check, so an empty page (no more data) still
            // unblocks later scroll requests. An empty page leaves the list and the indicators
            // unchanged.
            isPhoneAlbumDataLoading = false;
            Debug.Log($"[PhotoAlbum][OnPhotoMoreDataUpdateCallback]开始");
            if (photoList.Count <= 0)
            {
                return;
            }
            UpdatePhoneList(photoList);
        }


        /// <summary>
        /// 刷新好友分享数据
        /// </summary>
        private void RefreshFriendSharePhoneData()
        {
            Debug.Log($"[PhotoAlbum][RefreshFriendSharePhoneData]开始");
            // Same pattern as RefreshPhoneData, applied to the friend-share list.
            if (m_PhotoFrientShare.ItemList.Count == 0)
            {
                SetState(LoadState.Loding);
            }
            isFriendSharePhoneAlbumDataLoading = true;
            PhotoDefine.RefreshFriendShareInfo();
        }

        /// <summary>
        /// 手机相冊好友分享數據更新
        /// </summary>
        private void OnFriendSharePhotoDataUpdateCallback(List<PhotoFileCache> photoList)
        {
            // Both flags are set before the list update, so even an empty first page marks friend
            // data as loaded. The tab then shows the empty placeholder instead of requesting
            // again.
            isFriendSharePhoneAlbumDataLoaded = true;
            isFriendSharePhoneAlbumDataLoading = false;

            UpdateFriendSharePhoneList(photoList);
            
        }

        /// <summary>
        /// 加载手机相冊
        /// </summary>
        private void LoadMoreFriendPhoto()
        {
            Debug.Log($"[PhotoAlbum][LoadMoreFriendPhoto]开始");
            isFriendSharePhoneAlbumDataLoading = true;
            PhotoDefine.RefreshFriendSharePhotoInfoMore();
        }

        /// <summary>
        /// 加载手機相册更多好友分享数据
        /// </summary>
        /// <param name="photoList"></param>
        private void OnFriendSharePhotoMoreDataUpdateCallback(List<PhotoFileCache> photoList)
        {
            // Cleared before the empty check for the same reason as in
            // OnPhotoMoreDataUpdateCallback.
            isFriendSharePhoneAlbumDataLoading = false;
            Debug.Log($"[PhotoAlbum][OnFriendSharePhotoMoreDataUpdateCallback]开始");
            if (photoList.Count <= 0)
            {
                return;
            }
            UpdateFriendSharePhoneList(photoList);
        }

        /// <summary>
        /// Same indexing as UpdatePhoneList. Every friend item is marked as shared and as a friend
        /// share, whatever its record holds. No multi-select sync is done here.
        /// </summary>
        private void UpdateFriendSharePhoneList(List<PhotoFileCache> photoList)
        {
            Debug.Log($"[PhotoAlbum][UpdateFriendSharePhoneList]开始");
            Debug.Log($"[PhotoAlbum][UpdateFriendSharePhoneList]当前列表长度为 : {m_PhotoFrientShare.ItemList.Count}");
            Debug.Log($"[PhotoAlbum][UpdateFriendSharePhoneList]增加数据长度为 : {photoList.Count}");
            int count = m_PhotoFrientShare.ItemList.Count;
            for (int i = 0; i < photoList.Count; i++)
            {
                var data = photoList[i];
                m_PhotoFrientShare.AddItem(data, -1);
                PhotoInfo photoInfo = m_PhotoFrientShare.ItemList[count + i].GetXRComponent<PhotoInfo>();
                //添加界面指针
                photoInfo.PhotoAlbumClass = ThisClass;
                //分享状态
                photoInfo.IsShare = true;
                //是否是好友分享
                photoInfo.IsFriendShare = true;

            }

            if (tog_FriendShare.isOn)
            {
                curListData = m_PhotoFrientShare;
                SetState(LoadState.None);
                SetState(LoadState._null, m_PhotoFrientShare.ItemList.Count);
                myAlbumView.GetComponent<ScrollRect>().SetLayoutVertical();
            }


        }

        /// <summary>
        /// 我的相冊
        /// </summary>
        private void OnPhoneAlbumValueChange(bool isOn)
        {
            Debug.Log($"[PhotoAlbum][OnPhototAlbumValueChange]Tog进入回调监听事件");
            // Turning the tab off only hides its view. All other work happens when it turns on.
            myAlbumView.gameObject.SetActive(isOn);
            //多选按钮
            if (isOn)
            {
                // Setting the other toggle off fires OnFriendShareValueChange(false), which hides
                // the friend view.
                tog_FriendShare.isOn = false;
                btn_MultiSelect.gameObject.SetActive(true);

                if (DllMain.curPlatform != PlatformPath.VR)
                {
                    my_MultipleChoiceAllatro.gameObject.SetActive(false);
                }
                // MultipleCancel runs before curListData is switched, so it clears the selection
                // on the list that was active before.
                MultipleCancel();
                curListData = m_PhotoMineList;
                // While a first-page or paging request is pending, the current indicator is left
                // alone rather than replaced by the empty placeholder.
                if(!isPhoneAlbumDataLoading)
                    SetState(LoadState._null, m_PhotoMineList.ItemList.Count);
            }

        }

        /// <summary>
        /// 分享界面
        /// </summary>
        private void OnFriendShareValueChange(bool isOn)
        {
            Debug.Log($"[PhotoAlbum][OnFriendShareValueChange]Tog进入回调监听事件");
            // Turning the tab off only hides its view.
            friendShareView.gameObject.SetActive(isOn);
            //多选按钮
            if (isOn)
            {
                tog_MyPhotoAlbum.isOn = false;

                if (DllMain.curPlatform != PlatformPath.VR)
                {
                    btn_FriendMultiSelect.gameObject.SetActive(true);
                    friendShare_MultipleChoiceAllatro.gameObject.SetActive(false);
                }

                MultipleCancel();
                curListData = m_PhotoFrientShare;
                // Three cases. If data is loaded, show the empty placeholder when the list has no
                // items. If it was never requested, request the first page. If a request is in
                // flight, leave the loading indicator.
                if(isFriendSharePhoneAlbumDataLoaded)
                    SetState(LoadState._null, m_PhotoFrientShare.ItemList.Count);
                else if (!isFriendSharePhoneAlbumDataLoading)
                    RefreshFriendSharePhoneData();
            }
        }


        /// <summary>
        /// 设置浏览状态
        /// </summary>
        /// <param name="isShare"></param>
        public void SetPageInfo(bool isShare = false)
        {
            // Writes to text_pageInfo, which is bound only in the non-VR layout.
            if (isShare)
            {
                //好友分享
                text_pageInfo.text = "好友分享";
            }
            else
            {
                text_pageInfo.text = "相册列表";
            }
        }

        /// <summary>
        /// The label text itself stores the running count. Zero resets it to "0" and hides the
        /// badge; any other value is added to the parsed text. Example: text "3" with count 2
        /// becomes "5", and a negative count subtracts. The text must hold an integer for int.Parse
        /// to succeed.
        /// </summary>
        public void SetTipsCount(int count = 0)
        {
            if (count == 0)
            {
                tips.gameObject.SetActive(false);
                tipsText.text = "0";
            }
            else
            {
                tips.gameObject.SetActive(true);
                tipsText.text = (int.Parse(tipsText.text) + count).ToString();
            }
        }

        /// <summary>
        /// 设置条目状态
        /// </summary>
        /// <param name="isOpen"></param>
        private void SetMultitle(bool isOpen = true)
        {
            // Acts on curListData, so it must already point at a list. Each PhotoInfo switches its
            // own selection display.
            for (int i = 0; i < curListData.ItemList.Count; i++)
            {
                curListData.ItemList[i].GetXRComponent<PhotoInfo>().SetOpenMultiple(isOpen);
            }
        }

        /// <summary>
        /// 删除我的选中得相片
        /// </summary>
        private void DelectMyPhoto()
        {
            // Selected indices are copied and sorted in descending order. Removing a higher index
            // first leaves the lower indices still to delete unchanged. Example: selection {2, 7,
            // 4} is processed as 7, 4, 2.
            List<int> oldSortData = new List<int>();
            for (int i = curListData.SelectedIndexs.Count - 1; i >= 0; i--)
            {
                oldSortData.Add(curListData.SelectedIndexs[i]);
            }
            oldSortData.Sort((a, b) => b.CompareTo(a));

            for (int i = 0; i < oldSortData.Count; i++)
            {
                Debug.Log($"长度 : {curListData.ItemList.Count} 下标 : {oldSortData[i]}");
                if(curListData.ItemList.Count >= oldSortData[i])
                {
                    // Each item's PhotoInfo.Delete runs before its row is removed from the list.
                    curListData.ItemList[oldSortData[i]].GetXRComponent<PhotoInfo>().Delete();
                    curListData.DeleteItem(oldSortData[i]);
                }
            }
            // The old indices no longer match the shortened list, so the selection is emptied.
            curListData.SelectedIndexs.Clear();

            // Shows the empty placeholder if the active tab's list is now empty.
            if (tog_MyPhotoAlbum.isOn)
                SetState(LoadState._null, m_PhotoMineList.ItemList.Count);
            else
                SetState(LoadState._null, m_PhotoFrientShare.ItemList.Count);

        }

        /// <summary>
        /// 保存选中图片
        /// </summary>
        private void SavePhoto()
        {
            // Calls LocalFileMapping(true) on the record of every selected item. The selection and
            // multi-select mode are left as they were.
            for (int i = curListData.SelectedIndexs.Count - 1; i >= 0; i--)
            {
                curListData.ItemList[curListData.SelectedIndexs[i]].GetXRComponent<PhotoInfo>().Record_PhotoData.LocalFileMapping(true);
            }
        }

        /// <summary>
        /// 重置/增加vr場景選中數量
        /// </summary>
        public void SetVRSelectTips(int count = -2)
        {
            // A count of -2 (the default) is a reset marker. Any other value is added as a delta,
            // with the total floored at 0. Example: 1 then -1 gives 0, and another -1 stays 0.
            // Non-VR counts in selectNum and VR in vr_SelectNum; both write selectText.
            if (DllMain.curPlatform != PlatformPath.VR)
            {
                if (count == -2)
                {
                    selectNum = 0;
                    selectText.text = $"已选择 {"0"} 项";
                }
                else
                {
                    selectNum += count;
                    if (selectNum < 0)
                    {
                        selectNum = 0;
                    }

                    selectText.text = $"已选择 {selectNum.ToString()} 项";
                }
            }
            else
            {
                if (count == -2)
                {
                    vr_SelectNum = 0;
                    selectText.text = $"已选择 {"0"} 项";
                }
                else
                {
                    vr_SelectNum += count;
                    if (vr_SelectNum < 0)
                    {
                        vr_SelectNum = 0;
                    }

                    selectText.text = $"已选择 {vr_SelectNum.ToString()} 项";
                }
            }
        }

        /// <summary>
        /// 取消多选
        /// </summary>
        private void MultipleCancel()
        {
            // Returns the UI to browse mode on both platforms, clears the current selection, and
            // resets the selection counter.
            btn_MultiSelect.gameObject.SetActive(true);
            //BAR隱藏
            if (DllMain.curPlatform == PlatformPath.VR)
            {
                showDeleteTips.gameObject.SetActive(false);
                deleteText.gameObject.SetActive(false);
            }
            else
            {
                my_MultipleChoiceAllatro.gameObject.SetActive(false);
                friendShare_MultipleChoiceAllatro.gameObject.SetActive(false);
                btn_FriendMultiSelect.gameObject.SetActive(true);
            }
            //條目選中顯示狀態關閉
            if (curListData is ListDataRender)
            {
                SetMultitle(false);
                curListData.SelectedIndexs.Clear();
            }
            SetVRSelectTips();
        }


        #region OnUIEventListener
        /// <summary>
        /// Handled events return false. MY_PHOTO_OPEN_DELETE and MY_PHOTO_OPEN_CANCEL also reach
        /// the base call after handling. Any other event goes only to the base behaviour.
        /// </summary>
        public override bool OnUIEventListener(string EventType, GameObject go)
        {
            ///关闭界面
            if (EventType == CLOSE)
            {
                // The window is closed on the UI canvas first and then destroyed, which triggers
                // OnDestroy and the event unsubscription.
                Zion.Instance.uiCanvas.Close(BaseMono.gameObject);
                GameObject.Destroy(BaseMono.gameObject);
                return false;
            }
            #region 手机相册
            ///多选
            else if (EventType == MY_PHOTO_MULTISELECT || EventType == FRIEND_PHOTO_MULTISELECT)
            {
                // Enters multi-select mode. The bar shown depends on platform and event. Items of
                // curListData switch to selection mode, and any earlier selection is dropped.
                btn_MultiSelect.gameObject.SetActive(false);

                if (DllMain.curPlatform == PlatformPath.VR)
                {
                    showDeleteTips.gameObject.SetActive(true);
                }
                else if (EventType == FRIEND_PHOTO_MULTISELECT)
                {
                    btn_FriendMultiSelect.gameObject.SetActive(false);
                    friendShare_MultipleChoiceAllatro.gameObject.SetActive(true);
                }
                else
                {
                    my_MultipleChoiceAllatro.gameObject.SetActive(true);
                }
                SetMultitle();
                curListData.SelectedIndexs.Clear();
                return false;
            }
            ///取消多选
            else if (EventType == MY_PHOTO_CANCEL || EventType == FRIEND_PHOTO_CANCEL)
            {
                MultipleCancel();
                return false;
            }
            //刪除
            else if (EventType == MY_PHOTO_DELETE || EventType == FRIEND_PHOTO_DELETE)
            {
                // VR deletes in two steps. The first press shows deleteText as a prompt; a press
                // while it is visible hides it and deletes. Non-VR deletes at once, because its
                // confirmation is the dialog opened by the open_delete event, and then leaves
                // multi-select mode.
                if (DllMain.curPlatform == PlatformPath.VR)
                {
                    if (deleteText.gameObject.activeSelf)
                    {
                        deleteText.gameObject.SetActive(false);
                        DelectMyPhoto();
                        Debug.Log("删除");
                    }
                    else
                    {
                        deleteText.gameObject.SetActive(true);
                    }
                }
                else
                {
                    DelectMyPhoto();
                    //關閉刪除框
                    SetDeleteConfirm(false);
                    MultipleCancel();
                }
                return false;
            }
            //打開刪除提示框
            else if (EventType == MY_PHOTO_OPEN_DELETE)
            {
                SetDeleteConfirm(true);
            }
            //關閉刪除提示框
            else if (EventType == MY_PHOTO_OPEN_CANCEL)
            {
                SetDeleteConfirm(false);
            }
            ///保存
            else if (EventType == MY_PHOTO_SAVE || EventType == FRIEND_PHOTO_SAVE)
            {
                Debug.Log("進入保存所選了？");
                SavePhoto();
                return false;
            }
            #endregion


            // Events not handled above are passed to the base behaviour.
            return base.OnUIEventListener(EventType, go);
        }

        /// <summary>
        /// 手机相冊關閉刪除框
        /// </summary>
        /// <param name="isOpen"></param>
        public void SetDeleteConfirm(bool isOpen)
        {
            //是否在預覽界面關閉刪除提示框
            if (preview.BaseMono.gameObject.activeSelf)
            {
                // While the preview page is active, its own dialog is used. Otherwise the album's
                // dialog is used.
                preview_DeleteConfirm.gameObject.SetActive(isOpen);
                return;
            }
            photo_DeleteConfirm.gameObject.SetActive(isOpen);
            return;
        }
        #endregion

        /// <summary>
        /// 打开单张图片预览
        /// photoData 只是一个索引数据，
        /// </summary>
        /// <param name="photoData"></param>
        public void OpenPreview(PhotoInfo photoData, bool isShare)
        {
            // Collects the records of curListData in display order and skips any record already
            // added. The preview receives this list together with the record that was picked.
            List<PhotoFileCache> photoList = new List<PhotoFileCache>();
            Debug.Log($"[PhotoAlbum][OpenPreview]开始,{curListData.ItemList.Count}");
            for (int i = 0; i < curListData.ItemList.Count; i++)
            {

                PhotoFileCache photoFileCache = curListData.ItemList[i].GetXRComponent<PhotoInfo>().Record_PhotoData;

                if (!photoList.Contains(photoFileCache))
                {
                    photoList.Add(photoFileCache);
                }
            }

            
            // On VR the album panels are hidden while the preview is open.
            if (DllMain.curPlatform == PlatformPath.VR)
            {
                TopAllatro.SetActive(false);
                PageState.SetActive(false);
                CreateView.SetActive(false);
                DownBtnAllatro.SetActive(false);
            }


            preview.OpenPreviewPage(photoData.Record_PhotoData, isShare, photoList);
        }



        /// <summary>
        /// 关闭预览时调用
        /// </summary>
        /// <param name="IsShare">是否显示share数据</param>
        public void ClosePreview(bool IsShare)
        {
            // Re-shows the VR panels hidden by OpenPreview, except PageState, which is left
            // inactive. Non-VR has nothing to restore here.
            if (DllMain.curPlatform == PlatformPath.VR)
            {
                TopAllatro.SetActive(true);
                PageState.SetActive(false);
                CreateView.SetActive(true);
                DownBtnAllatro.SetActive(true);
            }
        }




        /// <summary>
        /// 设置界面
        /// </summary>
        /// <param name="loadState"></param>
        void SetState(LoadState loadState, int photoCount = 0)
        {
            // Does nothing on VR, where the indicator objects are not bound.
            if (DllMain.curPlatform == PlatformPath.VR)
            {
                return;
            }
            // All three indicators are hidden first, so at most one is visible afterwards.
            // LoadState.None leaves them all hidden.
            loading.gameObject.SetActive(false);
            _null.gameObject.SetActive(false);
            loadFail.gameObject.SetActive(false);
            switch (loadState)
            {
                case LoadState._null:
                    // _null shows the placeholder only for a count of 0. With items present, the
                    // call just clears the indicators.
                    if (photoCount == 0)
                    {
                        _null.gameObject.SetActive(true);
                    }
                    break;
                case LoadState.Loding:
                    loading.gameObject.SetActive(true);
                    break;
                case LoadState.Lodfaild:
                    loadFail.gameObject.SetActive(true);
                    break;
                default:
                    break;
            }
        }

        internal void InitShow()
        {
        }
    }
}
