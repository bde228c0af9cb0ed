/*
 * Shows album photos and videos full screen as a horizontally paged scroll list, with delete, save
 * and share. InitPreViewPage must run first, since it takes every UI reference from fixed
 * BaseMono.ExtralDatas slots whose layout differs between VR and other platforms. OpenPreviewPage
 * fills the ListDataRender from the caller's list, selects the clicked item and tweens the scroll
 * to its slot, using the normalized positions that SetContent puts in posList. LAST/NEXT buttons
 * and the end of a drag change CurrentIndex and select that item; off VR, Update glides the scroll
 * to the slot the drag snapped to. CurrentIndex, posList and RecordData are shared by navigation,
 * share, save and delete.
 */
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using DG.Tweening;
using Hotfix.Core;
using Hotfix.Standard.Core;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Events;
using UnityEngine.UI;
namespace Hotfix.Standard.UI
{
    public class PhotoPreviewCombine : XRBehaviour
    {
        /// <summary>
        /// Event names compared by the switch in OnUIEventListener; each must equal the string the
        /// UI sends for that button or drag.
        /// </summary>
        private const string RETURN        = "return";
        private const string OPEN_DELETE   = "open_delete";
        private const string CLOSE_DELETE  = "close_delete";
        private const string DELETE        = "delete";

        private const string RETRY         = "retry";
        private const string SAVE          = "preview_save";
        private const string SHARE         = "share";
        private const string LAST          = "last";
        private const string NEXT          = "next";
        private const string CLOSE         = "close";
        private const string STARTDRAG     = "StartDrag";
        private const string ENDDRAG       = "EndDrag";

        /// <summary>
        /// Album that opened this page; delete removes the photo from its list and close reports
        /// back to it.
        /// </summary>
        private PhotoAlbum PhotoAlbumClass;
        private GameObject PhotoPreviewPage;

        private Transform load;
        private Transform retry;

        private Text public_photoName;

        /// <summary>
        /// 安卓平板: 自己图片的日期
        /// </summary>
        private Text AndroidOrPc_photoDate;  //自己图片的日期
        private Transform AndroidOrPc_myTop;
        private Transform AndroidOrPc_shareTop;
        /// <summary>
        /// 安卓平板: 来自
        /// </summary>
        private Text shareFrom;  //来自
        /// <summary>
        /// 安卓平板: 名字
        /// </summary>
        private Text shareName;

        private GameObject VR_OneBtn;
        private GameObject Public_shareBtn;

        private Transform public_confirmWindow;

        private Transform shareOrdelete;

        private ListDataRender previewGameContent;
        private ScrollRect scrollRect;
        /// <summary>
        /// Normalized horizontal scroll positions, one per content child, rebuilt by SetContent;
        /// drag snapping and LAST/NEXT index into it by CurrentIndex.
        /// </summary>
        private List<float> posList = new List<float>();
        /// <summary>
        /// True while Update's glide is idle; the end of a drag sets it false and Update sets it
        /// back once the glide finishes.
        /// </summary>
        private bool stopMove = true;
        /// <summary>
        /// Multiplies the elapsed time in Update's glide; at 2 the glide reaches its target after
        /// 0.5 s.
        /// </summary>
        public float smooting = 2;
        /// <summary>
        /// Extra travel added to a drag: at 0.3, a drag from 0.2 to 0.4 is projected to 0.4 + 0.2 ×
        /// 0.3 = 0.46 before snapping.
        /// </summary>
        public float sensitivity = 0.3f;
        /// <summary>
        /// Whether the shown list holds shared photos; passed on to delete, close and the rebuild
        /// after a delete.
        /// </summary>
        private bool IsShare;

        /// <summary>
        /// The list given to OpenPreviewPage, kept by reference, so removing from it in
        /// DeleteAssginIndexObj also changes the caller's list.
        /// </summary>
        List<PhotoFileCache> RecordData;

        /// <summary>
        /// Hides the page and binds the UI fields. On VR, slots 0–7 are read and the AndroidOrPc_*
        /// fields and shareName stay null. Other platforms read slots 0, 1, 4–10, 13 and 14 and
        /// leave shareOrdelete and Public_shareBtn null. Code that touches a field must therefore
        /// check the platform first, as SetConfirmWindow and SetPhotoName do.
        /// </summary>
        public void InitPreViewPage(PhotoAlbum thisClass)
        {

            PhotoAlbumClass = thisClass;
            PhotoPreviewPage = BaseMono.gameObject;
            PhotoPreviewPage.SetActive(false);

            Debug.Log("关闭预览界面");
            load        = BaseMono.ExtralDatas[0].parama;
            retry       = BaseMono.ExtralDatas[1].parama;

            if (DllMain.curPlatform == PlatformPath.VR)
            {
                public_photoName        = BaseMono.ExtralDatas[2].parama.GetComponent<Text>();

                scrollRect              = BaseMono.ExtralDatas[3].parama.GetComponent<ScrollRect>();

                previewGameContent      = XRGameObjectExtral.GetXRComponent<ListDataRender>(BaseMono.ExtralDatas[4].parama);

                shareOrdelete           = BaseMono.ExtralDatas[5].parama;

                Public_shareBtn         = BaseMono.ExtralDatas[6].parama.gameObject;

                public_confirmWindow    = BaseMono.ExtralDatas[7].parama;
            }
            else
            {
                public_photoName        = BaseMono.ExtralDatas[4].parama.GetComponent<Text>();
                AndroidOrPc_photoDate   = BaseMono.ExtralDatas[5].parama.GetComponent<Text>();

                AndroidOrPc_shareTop    = BaseMono.ExtralDatas[6].parama;
                AndroidOrPc_myTop       = BaseMono.ExtralDatas[9].parama;
                shareFrom               = BaseMono.ExtralDatas[7].parama.GetComponent<Text>();
                shareName               = BaseMono.ExtralDatas[8].parama.GetComponent<Text>();
                public_confirmWindow    = BaseMono.ExtralDatas[10].parama;

                previewGameContent      = XRGameObjectExtral.GetXRComponent<ListDataRender>(BaseMono.ExtralDatas[13].parama);
                scrollRect              = BaseMono.ExtralDatas[14].parama.GetComponent<ScrollRect>();
            }

        }
        /// <summary>
        /// Slot position picked at the end of a drag; Update glides toward it.
        /// </summary>
        private float targethorizontal = 0;
        /// <summary>
        /// Seconds since the current glide began, reset to 0 at the end of a drag.
        /// </summary>
        float startTime = 0;
        /// <summary>
        /// Set between the drag start and end events so Update does not fight the user's finger.
        /// </summary>
        bool isDrag = false;
        private float startDragHorizontal;

        /// <summary>
        /// Handled events return false. CLOSE and unknown events fall through to the base handler.
        /// </summary>
        public override bool OnUIEventListener(string EventType, GameObject go) //点击其中的按钮  
        {
            switch (EventType)
            {
                case RETURN:
                    ClosePreviewPage();
                    Return();
                    return false;
                case CLOSE:
                    // Only when the platform value is 1 does CLOSE close and destroy the whole
                    // preview module, the parent of this page.
                    if (DllMain.curPlatform == 1)
                    {
                        /// 关闭当前图片预览模块
                        Zion.Instance.uiCanvas.Close(BaseMono.transform.parent);
                        Object.Destroy(BaseMono.transform.parent.gameObject);
                    }

                    break;

                case RETRY:
                    Retry();
                    return false;
                case SAVE:
                    Save();
                    return false;
                case SHARE:
                    ShareSend();
                    return false;
                case OPEN_DELETE:
                    SetConfirmWindow(true);
                    return false;
                case CLOSE_DELETE:
                    SetConfirmWindow(false);
                    return false;
                case DELETE:
                    // Deletes the item now shown, then hides the confirm window.
                    DeleteAssginIndexObj(CurrentIndex);
                    SetConfirmWindow(false);
                    return false;
                case LAST:
                    VRLast();
                    return false;
                case NEXT:
                    VRNext();
                    return false;
                case STARTDRAG:
                    startDragHorizontal = scrollRect.horizontalNormalizedPosition;
                    isDrag = true;
                    return false;
                case ENDDRAG:
                    // Extends the drag by sensitivity times its length, then clamps the result
                    // into 0..1.
                    var endDragHorizontal = scrollRect.horizontalNormalizedPosition;
                    endDragHorizontal += (endDragHorizontal - startDragHorizontal) * sensitivity;
                    endDragHorizontal = endDragHorizontal < 1 ? endDragHorizontal : 1;
                    endDragHorizontal = endDragHorizontal > 0 ? endDragHorizontal : 0;
                    // Finds the slot nearest the projected position. A tie keeps the lower index.
                    // With slots 0, 0.5 and 1 and a projected 0.46, slot 1 wins. posList must hold
                    // at least one slot, which SetContent provides.
                    var _index = 0;
                    var minDis = Mathf.Abs(posList[_index] - endDragHorizontal);
                    for (int i = 1; i < posList.Count; i++)
                    {
                        float dis = Mathf.Abs(posList[i] - endDragHorizontal);
                        if (dis < minDis)
                        {
                            _index = i;
                            minDis = dis;
                        }
                    }
                    targethorizontal = posList[_index];
                    // Selects the snapped item and restarts Update's glide from time 0.
                    CurrentIndex = _index;
                    SelectCurrent();
                    isDrag = false;
                    startTime = 0;
                    stopMove = false;
                    return false;
            }


            return base.OnUIEventListener(EventType, go);
        }

        private void SetConfirmWindow(bool isOpen)
        {
            // On VR the share/delete allatro is hidden while the confirm window is open, so the two
            // never show together.
            if (DllMain.curPlatform == PlatformPath.VR)
            {
                shareOrdelete.gameObject.SetActive(!isOpen);
            }
            public_confirmWindow.gameObject.SetActive(isOpen);
        }

        /// <summary>
        /// Loads a share window prefab asynchronously. The lambda reads CurrentIndex when loading
        /// completes, so it shares whatever item is current then, not at the click.
        /// </summary>
        private void ShareSend()
        {
            ////点击唤起分享界面
            if (DllMain.curPlatform == 1)
            {
                Addressables.InstantiateAsync(AssetsCenter.Instance.GetAssetsPath("UI/PhotoShoreFriendListBG.prefab")).Completed += obj =>
                {
                    ShareFriendWindow _game = XRGameObjectExtral.GetXRComponent<ShareFriendWindow>(obj.Result);

                    var _temp = XRGameObjectExtral.GetXRComponent<PreviewGame>(previewGameContent.ItemList[CurrentIndex]).Record_photoFileCache.type;
                    var _cache = XRGameObjectExtral.GetXRComponent<PreviewGame>(previewGameContent.ItemList[CurrentIndex]).Record_photoFileCache;

                    // Gives the window the photo's code and type and this page's component.
                    _game.SetData(_cache.code, _cache.type, XRGameObjectExtral.GetXRComponent<PhotoPreviewCombine>(BaseMono.gameObject));
                    Zion.Instance.uiCanvas.Open(_game.BaseMono.gameObject);
                };

            }
            else
            {
                Addressables.InstantiateAsync(AssetsCenter.Instance.GetAssetsPath("UI/Album_ShoreFriendListWindow.prefab")).Completed += obj =>
                {
                    Album_ShoreFriendWindow _game = XRGameObjectExtral.GetXRComponent<Album_ShoreFriendWindow>(obj.Result);

                    var _temp = XRGameObjectExtral.GetXRComponent<PreviewGame>(previewGameContent.ItemList[CurrentIndex]).Record_photoFileCache.type;
                    var _cache = XRGameObjectExtral.GetXRComponent<PreviewGame>(previewGameContent.ItemList[CurrentIndex]).Record_photoFileCache;


                    // The window gets a one-element id list holding the photo's code.
                    _game.SetSendShareIds(new List<string>() { _cache.code }, true);

                    // The share resource is set only when GetSharePath calls back; the window
                    // below is opened without waiting for it.
                    _cache.GetSharePath((str) =>
                    {

                        Debug.Log("资源地址 : " + str);
                        _game.SetSendShareResource(_cache);
                    });

                    Zion.Instance.uiCanvas.Open(_game.BaseMono.gameObject);
                };
            }
        }

        /// <summary>
        /// Returns quietly if the current item has no PreviewGame or no file cache; the save itself
        /// is done by the cache's LocalFileMapping.
        /// </summary>
        private void Save()
        {
            Debug.Log("开始保存了!!!!!!!!!!!!");
            var _temp = XRGameObjectExtral.GetXRComponent<PreviewGame>(previewGameContent.ItemList[CurrentIndex]);
            if (_temp == null)
            {
                return;
            }
            PhotoFileCache cache = _temp.Record_photoFileCache;

            if (cache == null)
            {
                return;
            }


            cache.LocalFileMapping(true);
            Debug.Log("保存完成了!!!!!!!!!!!!");
        }

        private void Retry()
        {
            OpenLoding(true);
            retry.gameObject.SetActive(false);
        }

        private void Return()
        {
            PhotoPreviewPage.SetActive(false);
        }

        /// <summary>
        /// 预览页面放置截图摘要信息
        /// </summary>
        /// <param name="_name"></param>
        /// <param name="_date"></param>
        public void SetPhotoName(string _name, string _date)
        {
            if (DllMain.curPlatform == PlatformPath.VR)
            {

                public_photoName.text = _name + "   " + _date;


            }
            else
            {
                public_photoName.text = _name;
                AndroidOrPc_photoDate.text = _date;
            }
        }

        /// <summary>
        /// 设置分享者信息
        /// </summary>
        /// <param name="_formName"></param>
        /// <param name="IsShare"></param>
        public void SetSharePhotoData(string _formName, bool IsShare)
        {
            shareName.text = _formName;
            AndroidOrPc_myTop.gameObject.SetActive(!IsShare);
            AndroidOrPc_shareTop.gameObject.SetActive(IsShare);
        }




        private int index;
        /// <summary>
        /// Shows or hides the loading marker and always hides the retry control.
        /// </summary>
        private void OpenLoding(bool isOpen)
        {
            load.gameObject.SetActive(isOpen);
            if (retry.gameObject.activeSelf)
            {
                retry.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Also called by DeleteAssginIndexObj to rebuild the page after a delete. Falls back to
        /// this object when PhotoPreviewPage is unset.
        /// </summary>
        public void OpenPreviewPage(PhotoFileCache prefabData, bool isShare, List<PhotoFileCache> targetData)
        {
            if (PhotoPreviewPage == null)
            {
                PhotoPreviewPage = BaseMono.gameObject;
            }
            PhotoPreviewPage.SetActive(true);
            IsShare = isShare;
            if (DllMain.curPlatform == PlatformPath.VR)
            {
                Public_shareBtn.SetActive(IsShare);
            }
            else if (DllMain.curPlatform != PlatformPath.VR)
            {
                SetSharePhotoData(prefabData.GetShareName, IsShare);

            }
            RecordData = targetData;

            // Wraps the list in ZData and hands it to the renderer, which rebuilds its items from
            // it.
            ZData ZDataList = new ZData();

            ZDataList.AddRange(RecordData);
            previewGameContent.setData(ZDataList);

            // Compares with the list's equality, so with duplicates the last match is used.
            CurrentIndex = targetData.LastIndexOf(prefabData); //找到数据源下点击数据的 index

            // Selects only the clicked item here; LAST, NEXT and drags select through
            // SelectCurrent.
            var _temp = XRGameObjectExtral.GetXRComponent<PreviewGame>(previewGameContent.GetItem(CurrentIndex));
            if (_temp != null)
            {
                _temp.SetSelected(true);
            }
            SetContent(CurrentIndex);

            ChangPreviceInfo(prefabData);
        }
        /// <summary>
        /// 获取图片详细信息
        /// </summary>
        /// <param name="photoFileCache"></param>
        private void ChangPreviceInfo(PhotoFileCache photoFileCache)
        {
            photoFileCache.GetDetail((PhotoFileCache v) => {

                SetPhotoName(v.GetCurtendPosition(), v.GetCurtendTime().ToString("yyyy-MM-dd HH:mm"));

            });
        }
        /// <summary>
        /// Index of the shown item, shared by RecordData, posList and the renderer's items.
        /// </summary>
        private int CurrentIndex;
        /// <summary>
        /// Stops the item's video, deletes the stored file through PhotoDefine, removes the item
        /// from the renderer and from the album's list, then from RecordData. After that it reopens
        /// the page or closes it.
        /// </summary>
        public void DeleteAssginIndexObj(int assginIndex)
        {
            /// 停止视频播放
            var _temp = XRGameObjectExtral.GetXRComponent<PreviewGame>(previewGameContent.GetItem(assginIndex));
            _temp.StopVideo();
            /// 删除指定预览的数据
            PhotoDefine.DeletePhotoFileCache(_temp.Record_photoFileCache, IsShare);

            previewGameContent.DeleteItem(_temp.Record_photoFileCache);
            // The album's list, which the preview shows, loses the photo too.
            PhotoAlbumClass.curListData.DeleteItem(_temp.Record_photoFileCache);
            RecordData.RemoveAt(assginIndex);

            // Traces: deleting index 2 of 3 leaves 2 items, so the index moves to 1, the new last
            // item. Deleting index 0 of 3 keeps index 0. Deleting the only item leaves 0 and
            // closes the page.
            if (RecordData.Count - 1 < assginIndex && RecordData.Count != 0)
            {
                assginIndex--;
            }
            else
            {
                if (RecordData.Count <= 0)
                {
                    ClosePreviewPage();
                    return;
                }
                // The page is rebuilt whenever the index is still in range, the first item and
                // the second-to-last too.
                if (assginIndex < 0 || assginIndex >= RecordData.Count)
                {
                    Debug.Log("~~~跳出 最后一位或者你");
                    return;

                }

            }
            // Rebuilds the renderer, posList and selection at the adjusted index, keeping IsShare.
            OpenPreviewPage(RecordData[assginIndex], IsShare, RecordData);
        }




        /// <summary>
        /// Reports the close to the album with IsShare, then hides the page.
        /// </summary>
        public void ClosePreviewPage()
        {
            PhotoAlbumClass.ClosePreview(IsShare);
            PhotoPreviewPage.SetActive(false);
        }

        public void SetContent(int curIndex)
        {
            posList.Clear();
            for (int i = 0; i < scrollRect.content.transform.childCount; i++)
            {
                // Slots are evenly spaced over 0..1. With 4 children they sit at 0, 1/3, 2/3 and
                // 1. A single child sits at 0.
                posList.Add((float)i / (float)Mathf.Max(1, scrollRect.content.transform.childCount - 1));
            }
            Debug.Log("#####: curIndex" + curIndex);
            // Tweens the scroll to the slot over 0.5 s through a getter and a setter on
            // horizontalNormalizedPosition.
            DOTween.To(() => { return scrollRect.horizontalNormalizedPosition; },
                   x => { scrollRect.horizontalNormalizedPosition = x; },
                    posList[curIndex],
                   0.5f);
        }


        /// <summary>
        /// Off VR only. t = startTime × smooting grows every frame. Mathf.Lerp clamps t, so once t
        /// reaches 1 the position equals the target exactly and the glide stops; with smooting 2
        /// that happens after 0.5 s.
        /// </summary>
        public override void Update()
        {
            ////准备用脚本控制滚动条，解决滚动条无法完全滚动完全的问题。
            if (DllMain.curPlatform != PlatformPath.VR)
            {
                if (!isDrag && !stopMove)
                {
                    startTime += Time.deltaTime;
                    float t = startTime * smooting;
                    scrollRect.horizontalNormalizedPosition = Mathf.Lerp(scrollRect.horizontalNormalizedPosition, targethorizontal, t);
                    if (t >= 1)
                    {
                        stopMove = true;
                    }
                }
            }
        }



        /// <summary>
        /// Walks all items, selects the current one and loads its details into the title, and
        /// deselects every other one. In PreviewGame, deselecting a video stops and unloads it.
        /// </summary>
        private void SelectCurrent()
        {
            for (int i = 0; i < previewGameContent.ItemList.Count; i++)
            {
                if (i == CurrentIndex)
                {
                    var _temp = XRGameObjectExtral.GetXRComponent<PreviewGame>(previewGameContent.GetItem(CurrentIndex));
                    _temp.SetSelected(true);

                    ChangPreviceInfo(_temp.Record_photoFileCache);
                }
                else
                {
                    XRGameObjectExtral.GetXRComponent<PreviewGame>(previewGameContent.GetItem(i)).SetSelected(false);
                }
            }
        }

        private void VRLast()
        {
            // LAST moves to a higher slot index and NEXT to a lower one. Both are clamped to the
            // valid range, and select the slide they move to as a swipe does.
            CurrentIndex += 1;


            if (CurrentIndex >= posList.Count)
            {
                CurrentIndex = posList.Count - 1;
            }
            SelectCurrent();
            // Moves by tween over 0.5 s, like SetContent, not by Update's glide.
            DOTween.To(() => { return scrollRect.horizontalNormalizedPosition; },
                  x => { scrollRect.horizontalNormalizedPosition = x; },
                   posList[CurrentIndex],
                  0.5f);
        }

        private void VRNext()
        {
            CurrentIndex -= 1;
            if (CurrentIndex < 0)
            {
                CurrentIndex = 0;
            }
            SelectCurrent();
            DOTween.To(() => { return scrollRect.horizontalNormalizedPosition; },
                   x => { scrollRect.horizontalNormalizedPosition = x; },
                    posList[CurrentIndex],
                   0.5f);
        }
    }
}
