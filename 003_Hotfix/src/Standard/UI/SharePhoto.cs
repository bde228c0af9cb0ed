/*
 * Runs a share panel for one captured photo or video. Awake binds widgets from
 * BaseMono.ExtralDatas by index, locks the three friend toggles and requests the friend list.
 * SetPhoto or PlayLocalVideo then stores the media in the static resource; once that
 * PhotoFileCache reports IsSync, its code is added to SendShareResource and a QR code built from
 * its share path is drawn on the four platform images. OnUIEventListener routes clicks: platform
 * buttons go to ShareImage, friend toggles fill SelectFriendDic and SendShareFriends, and the send
 * button posts them through SendShare. SetLoadingState switches between the upload, failure and
 * share views, and Update fills the slider over duration seconds before the share view appears.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Baidu.VR.Zion;
using Baidu.VR.Zion.Global;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using Hotfix;
using Hotfix.Core;
using Hotfix.Standard;
using Hotfix.Standard.UI;
using Hotfix.Standard.UI.VoiceCall;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Networking;
using UnityEngine.UI;
using ShareSDK = cn.sharesdk.unity3d.ShareSDK;

namespace Hotfix.Standard.UI
{
    /// <summary>
    /// A UI behaviour whose widgets come from its BaseMono host, and which keeps its share
    /// selections and current media in static fields.
    /// </summary>
    public class SharePhoto : XRBehaviour
    {
        private RawImage photo;
        private Slider upLoadSlider;
        private Transform uploadGame;
        private Transform uploadingGame;
        private Transform uploadFaillGame;
        private Toggle friend_1;
        private Toggle friend_2;
        private Toggle friend_3;
        private Transform shareSend;
        private Transform shorePlatform;
        private Transform shoreFriend;
        private RawImage weixin_QR;
        private RawImage pengyouquan_QR;
        private RawImage weibo_QR;
        private RawImage qq_QR;
        private RawImage friendHead_1;
        private RawImage friendHead_2;
        private RawImage friendHead_3;
        private Image loadingImage;
        private Transform headTips;
        private Text headTipsText;
        private GameObject photoShoreFriendListGame;
        private Loading loading;
        /// <summary>
        /// Parallel lists: index i pairs a friend toggle with its head image, and GetFriendList
        /// fills them in that order.
        /// </summary>
        private List<Toggle> friendToggles = new List<Toggle>();
        private List<RawImage> friendHeads = new List<RawImage>();
        /// <summary>
        /// Seconds Update takes to move the slider from 0 to 1 before the share view appears.
        /// </summary>
        private float duration = 1f;

        /// <summary>
        /// Static, so other code can read whether the panel last showed a photo or a video; only
        /// the media setters here assign it.
        /// </summary>
        public static PhotoState photoState = PhotoState.none;
        /// <summary>
        /// Keyed by toggle GameObject, so each toggle adds at most one entry; SelectFriendToggle
        /// shows the send button while it has entries.
        /// </summary>
        private static Dictionary<GameObject, Friend> selectFriendDic = new Dictionary<GameObject, Friend>();
        public static Dictionary<GameObject, Friend> SelectFriendDic
        {
            get {
                return selectFriendDic;
            }
            set {
                selectFriendDic = value;
            }

        }
        /// <summary>
        /// Friend ids passed to SendShare; Awake replaces the list each time a panel opens.
        /// </summary>
        private static List<ulong> sendShareFriends;
        public static List<ulong> SendShareFriends
        {
            get { return SharePhoto.sendShareFriends; }
            set { SharePhoto.sendShareFriends = value; }
        }

        /// <summary>
        /// Media codes passed to SendShare; SetPhoto, WaitUploading and PlayLocalVideo append to it
        /// once the media is usable.
        /// </summary>
        private static List<string> sendShareResource;

        public static List<string> SendShareResource
        {
            get { return SharePhoto.sendShareResource; }
            set { SharePhoto.sendShareResource = value; }
        }

        /// <summary>
        /// Current media, shared statically with the friend-list window; OnDestroy clears it so a
        /// pending WaitUploading(Texture2D, PhotoFileCache) skips its QR step.
        /// </summary>
        private static PhotoFileCache resource = null;
        /// <summary>
        /// When true, Update advances timer and the slider each frame.
        /// </summary>
        private bool isUploading;

        /// <summary>
        /// close
        /// </summary>
        const string CLOSE = "close";

        /// <summary>
        /// open_friendlist
        /// </summary>
        const string OPEN_FRIENDLIST = "Open_friendlist";

        /// <summary>
        /// 微信
        /// </summary>
        const string SHARETO_WEIXIN = "ShareTo_weixin";
        /// <summary>
        /// 朋友圈
        /// </summary>
        const string SHARETO_PENGYOUQUAN = "ShareTo_pengyouquan";
        /// <summary>
        /// 微博
        /// </summary>
        const string SHARETO_WEIBO = "ShareTo_weibo";
        /// <summary>
        /// QQ
        /// </summary>
        const string SHARETO_QQ = "ShareTo_qq";
        /// <summary>
        /// 微信二维码打开
        /// </summary>
        const string OPEN_WEIXIN_QR = "Open_weixin_Qr";
        /// <summary>
        /// 微信二维码关闭
        /// </summary>
        const string CLOSE_WEIXIN_QR = "Close_weixin_Qr";
        /// <summary>
        /// 朋友圈二维码打开
        /// </summary>
        const string OPEN_PENGYOUQUAN_QR = "Open_pengyouquan_Qr";
        /// <summary>
        /// 朋友圈二维码关闭
        /// </summary>
        const string CLOSE_PENGYOUQUAN_QR = "Close_pengyouquan_Qr";
        /// <summary>
        /// 微博二维码打开
        /// </summary>
        const string OPEN_WEIBO_QR = "Open_weibo_Qr";
        /// <summary>
        /// 微博二维码关闭
        /// </summary>
        const string CLOSE_WEIBO_QR = "Close_weibo_Qr";
        /// <summary>
        /// QQ二维码打开
        /// </summary>
        const string OPEN_QQ_QR = "Open_qq_Qr";
        /// <summary>
        /// QQ二维码关闭
        /// </summary>
        const string CLOSE_QQ_QR = "Close_qq_Qr";
        /// <summary>
        /// Event names for the friend send button and the retry button after a failed upload.
        /// </summary>
        const string SHARE_SEND = "shareSend";
        const string RETRY = "retry_upload";

        /// <summary>
        /// Handle to the pending HieShareTips coroutine, kept so a new ShowTips can stop the old
        /// 3-second timer and start a new one.
        /// </summary>
        public Coroutine HieTips;
        /// <summary>
        /// Seconds elapsed in the current slider run; reset to 0 whenever a run starts or ends.
        /// </summary>
        private float timer;

        public override void Awake()
        {
            base.Awake();

            // Each ExtralDatas index must hold the matching widget in the prefab; indices 0 to 15
            // are read on every platform, and index 16 is read only when curPlatform is not 1.
            photo = BaseMono.ExtralDatas[0].parama.GetComponent<RawImage>();
            upLoadSlider = BaseMono.ExtralDatas[1].parama.GetComponent<Slider>();
            uploadGame = BaseMono.ExtralDatas[2].parama;
            uploadingGame = BaseMono.ExtralDatas[3].parama;
            uploadFaillGame = BaseMono.ExtralDatas[4].parama;
            friend_1 = BaseMono.ExtralDatas[5].parama.GetComponent<Toggle>();
            friend_2 = BaseMono.ExtralDatas[6].parama.GetComponent<Toggle>();
            friend_3 = BaseMono.ExtralDatas[7].parama.GetComponent<Toggle>();
            shareSend = BaseMono.ExtralDatas[8].parama;
            weixin_QR = BaseMono.ExtralDatas[9].parama.GetComponent<RawImage>();
            pengyouquan_QR = BaseMono.ExtralDatas[10].parama.GetComponent<RawImage>();
            weibo_QR = BaseMono.ExtralDatas[11].parama.GetComponent<RawImage>();
            qq_QR = BaseMono.ExtralDatas[12].parama.GetComponent<RawImage>();
            shorePlatform = BaseMono.ExtralDatas[13].parama;
            shoreFriend = BaseMono.ExtralDatas[14].parama;
            loadingImage = BaseMono.ExtralDatas[15].parama.GetComponent<Image>();
            if (DllMain.curPlatform != 1)
            {
                // headTips and headTipsText stay null on platform 1, so ShowTips and HieShareTips
                // skip the tip there.
                headTips = BaseMono.ExtralDatas[16].parama;
                headTipsText = headTips.Find("Text").GetComponent<Text>();
                headTips.gameObject.SetActive(false);
            }
            // Each head image is the RawImage on its toggle's target graphic, so the downloaded
            // avatar becomes the toggle's visible face.
            friendHead_1 = friend_1.targetGraphic.gameObject.GetComponent<RawImage>();
            friendHead_2 = friend_2.targetGraphic.gameObject.GetComponent<RawImage>();
            friendHead_3 = friend_3.targetGraphic.gameObject.GetComponent<RawImage>();

            // New lists replace the static ones, so selections from an earlier panel are not sent
            // again.
            SendShareFriends = new List<ulong>();
            SendShareResource = new List<string>();

            friendToggles.Add(friend_1);
            friendToggles.Add(friend_2);
            friendToggles.Add(friend_3);
            friendHeads.Add(friendHead_1);
            friendHeads.Add(friendHead_2);
            friendHeads.Add(friendHead_3);

            // Loading.none makes SharePlatform return at once, so the first visibility of the
            // upload and share views is whatever the prefab sets.
            SetLoadingState(Loading.none);
            // Toggles stay locked until GetFriendList unlocks one per returned friend.
            for (int i = 0; i < friendToggles.Count; i++)
            {
                friendToggles[i].interactable = false;
            }
            // The callback can arrive after the panel is destroyed; GetFriendList then returns.
            FriendDefine.GetFriendList(GlobalData.Instance.Me.NetworkId, GetFriendList);

            if (DllMain.curPlatform != 1)
            {
                // The photo keeps the screen's aspect: on a 1920 by 1080 screen, ver / hor is
                // 0.5625, so the photo is 1600 by 900 and its parent frame 1605 by about 902.8.
                float ver = Screen.height;
                float hor = Screen.width;
                photo.rectTransform.sizeDelta = new Vector2(1600, 1600 * (ver / hor));
                photo.transform.parent.GetComponent<RectTransform>().sizeDelta = new Vector2(1605, 1605 * (ver / hor));
            }

        }

        public override void OnDestroy()
        {
            // Only resource is reset; the static selection lists keep their contents until the
            // next Awake replaces them.
            resource = null;

        }
        public void SetPhoto(Texture2D texture2D, PhotoFileCache res)
        {
            ((Graphic)qq_QR.transform.parent.GetComponent<Image>()).color = Color.white;
            loadingImage.gameObject.SetActive(false);
            photo.uvRect = new Rect(0, 0, 1, 1);
            // Synced media gets its QR code right away; unsynced media is shown now and waits in
            // WaitUploading for its QR code.
            if (res.IsSync)
            {
                resource = res;
                SendShareResource.Add(resource.code);
                photoState = PhotoState.photo;
                photo.texture = texture2D;
                MediaPlayer.IsVideo(false);
                ShowQRCode();
                return;
            }

            // Started on CoroutineZion.Instance rather than on this object.
            CoroutineZion.Instance.StartCoroutine(WaitUploading(texture2D, res));
        }
        /// <summary>
        /// Polls res.IsSync once a second while the texture already shows. After the sync it adds
        /// the code and builds the QR code only if resource is still set, which OnDestroy prevents
        /// by clearing it.
        /// </summary>
        IEnumerator WaitUploading(Texture2D texture2D, PhotoFileCache res)
        {
            photoState = PhotoState.photo;
            photo.texture = texture2D;
            resource = res;

            while (!res.IsSync)
            {
                yield return new WaitForSeconds(1.0f);
            }
            Debug.Log(String.Format("是否同步完成 : {0} 资源是否为空 : {1}", res.IsSync, resource == null));
            if (resource != null)
            {
                SendShareResource.Add(resource.code);
                ShowQRCode();
                MediaPlayer.IsVideo(false);
            }
        }
        /// <summary>
        /// Unlike SetPhoto, this adds the code and builds the QR code without waiting for IsSync.
        /// </summary>
        public void PlayLocalVideo(PhotoFileCache res)
        {
            ((Graphic)qq_QR.transform.parent.GetComponent<Image>()).color = Color.white * 0.5f;
            string videoPath = res.PlayPath;
            
            // The video is displayed through the cache's MasterMaterial texture on the same
            // RawImage as photos.
            photo.texture = res.MasterMaterial;

            photo.uvRect = new Rect(0, 0, 1, 1);
            Debug.Log("[SharePhoto][PlayLocalVideo]视频路径: " + videoPath);
            loadingImage.gameObject.SetActive(false);
            resource = res;
            SendShareResource.Add(resource.code);
            photoState = PhotoState.video;
            MediaPlayer.GetVideo(res.PlayPath);
            ShowQRCode();
        }
        /// <summary>
        /// 获取好友列表
        /// </summary>
        /// <param name="friendReponse"></param>
        void GetFriendList(FriendReponse friendReponse)
        {
            // The reply can come after the host is gone; returning here avoids touching destroyed
            // widgets.
            if (BaseMono == null)
                return;
            int num = 0;
            // num is the count of toggles to fill, at most 3: 2 friends give num 2 and leave
            // toggle 2 locked, 0 friends lock all three, and 5 friends give num 3.
            if (friendReponse.data.friends.Length <= 3)
            {
                num = friendReponse.data.friends.Length;
                if (num != 3)
                {
                    for (int i = num; i < friendToggles.Count; i++)
                    {
                        friendToggles[i].interactable = false;
                    }
                }
            }
            else
            {
                num = 3;
            }

            for (int i = 0; i < num; i++)
            {
                friendToggles[i].interactable = true;
                friendToggles[i].transform.Find("Text").GetComponent<Text>().text = friendReponse.data.friends[i].name;

                // Each head download runs as its own coroutine, so avatars appear as they arrive,
                // in any order.
                RawImage temporary = friendHeads[i];
                CoroutineZion.Instance.StartCoroutine(GetFreindHead(friendReponse.data.friends[i].icon, temporary));

                // Copied into locals declared inside the loop so each listener captures its own
                // friend and toggle; reading friendToggles[i] inside the lambda would see i after
                // the loop ends.
                Friend friend = friendReponse.data.friends[i];
                Toggle toggle = friendToggles[i];
                friendToggles[i].onValueChanged.AddListener((isOn) =>
                {
                    SelectFriendToggle(isOn, toggle, friend);
                });

            }
        }
        /// <summary>
        /// 设置二维码
        /// </summary>
        /// <param name="texture2D"></param>
        void SetQR(Texture2D texture2D)
        {
            // One QR texture serves all four platform images, since they share the same link.
            weixin_QR.texture = texture2D;
            pengyouquan_QR.texture = texture2D;
            weibo_QR.texture = texture2D;
            qq_QR.texture = texture2D;

            // For platform values 4 and 5, the first child of each QR image is hidden once the
            // code is ready.
            if (DllMain.curPlatform == 4 || DllMain.curPlatform == 5)
            {
                weixin_QR.transform.GetChild(0).gameObject.SetActive(false);
                pengyouquan_QR.transform.GetChild(0).gameObject.SetActive(false);
                weibo_QR.transform.GetChild(0).gameObject.SetActive(false);
                qq_QR.transform.GetChild(0).gameObject.SetActive(false);
            }
        }
        /// <summary>
        /// 分享
        /// type
        /// </summary>
        /// <param name="type"></param>

        void ShareImage(GameObject go, string type)
        {
            // Without media there is nothing to share, so the click does nothing.
            if (resource == null)
            {
                return;
            }
            // A local file is shared directly; without one, the shared link from GetSharePath is
            // used once the upload has synced.
            if (resource.fileInfo != null && resource.fileInfo.Exists)
            {
                //分享图片或录频
                if (resource.type == Baidu.VR.Zion.Internal.Message.MaterialType.PHOTO)
                {
                    ShareTool.ShareImage(go, resource.fileInfo.FullName, type, true);
                }
                else if (resource.type == Baidu.VR.Zion.Internal.Message.MaterialType.VIDEO)
                {
                    // For a video only the Weibo and WeChat buttons start a share; the other
                    // buttons only report the share below.
                    if (type == SHARETO_WEIBO)
                    {
                        ShareTool.ShareVideo(go, resource.fileInfo.FullName, type, true);
                    }
                    else if (type == SHARETO_WEIXIN)
                    {
                        // The WeChat video share goes straight to ShareSDK with a content object
                        // that carries the file path and an mp4 extension, instead of going
                        // through ShareTool.
                        ShareSDK shareSDK = ShareTool.GetShareSDK();
                        cn.sharesdk.unity3d.ShareContent content = new cn.sharesdk.unity3d.ShareContent();
                        content.SetTitle("视频分享");
                        content.SetFilePath(resource.fileInfo.FullName);
                        content.SetShareType(8);
                        content.SetSourceFileExtension("mp4");
                        shareSDK.ShareContent(cn.sharesdk.unity3d.PlatformType.WeChat, content);
                    }
                }

                // The outside share is reported with an empty callback whichever branch ran above,
                // even when no share call was made.
                PhotoDefine.SendMaterialShareOutside(type, resource.type, (responseCode, info) =>
                {
                });

            }
            else
            {
                // With a synced upload the share view is shown; only a photo gets a share call,
                // while a video is just reported.
                if (resource.IsSync)//图片和视频Id同步完成修改状态
                {
                    SetLoadingState(Loading.uploadSuccessful);
                    if (resource.type == Baidu.VR.Zion.Internal.Message.MaterialType.PHOTO)
                    {
                        resource.GetSharePath(str =>
                        {
                            ShareTool.ShareImage(go, str, type, false);
                        });
                    }
                    PhotoDefine.SendMaterialShareOutside(type, resource.type, (responseCode, info) =>
                    {
                    });
                }
                else
                {//还没有上传完成 
                    // SharePlatform shows the upload view and starts the parameterless
                    // WaitUploading, which starts the slider once the sync completes.
                    SetLoadingState(Loading.upLoading);
                }
            }
        }
        /// <summary>
        /// 上传倒计时
        /// </summary>
        /// <returns></returns>
        IEnumerator WaitUploading()
        {
            // Checks the sync once per frame, then starts a slider run whose end in Update
            // switches to the share view.
            while (!resource.IsSync)
            {

                yield return null;

            }
            timer = 0;
            isUploading = true;
            upLoadSlider.value = 0;
            upLoadSlider.gameObject.SetActive(true);
        }
        void ShowQRCode()
        {
            // GetSharePath returns the link through a callback, so the QR images update whenever
            // that callback fires; the code is drawn at 256 by 256.
            resource.GetSharePath(str =>
            {
                var qr = ShareTool.ShowQRCode(str, 256, 256);
                SetQR(qr);
            });
        }

        /// <summary>
        /// 显示tips
        /// </summary>
        public void ShowTips(string content = "")
        {
            // On platform 1 headTips was never bound, so no tip text shows, but the close timer
            // below still starts.
            if (headTips != null)
            {
                headTips.gameObject.SetActive(true);
                // An empty content shows the default success text.
                if (content != "")
                {
                    headTipsText.text = content;
                }
                else
                {
                    headTipsText.text = "分享成功";
                }
            }
            // Restarting the coroutine means the 3-second countdown always runs from the latest
            // call.
            if (HieTips == null)
            {
                HieTips = CoroutineZion.Instance.StartCoroutine(HieShareTips());
            }
            else
            {
                CoroutineZion.Instance.StopCoroutine(HieTips);
                HieTips = null;
                HieTips = CoroutineZion.Instance.StartCoroutine(HieShareTips());
            }
        }
        IEnumerator HieShareTips()
        {
            // Any ShowTips call therefore ends with this panel closed and destroyed 3 seconds
            // later.
            yield return new WaitForSeconds(3.0f);
            if (headTips != null)
            {
                headTips.gameObject.SetActive(false);
            }
            Zion.Instance.uiCanvas.Close(BaseMono.gameObject);
            GameObject.Destroy(BaseMono.gameObject);
        }

        #region 交互
        /// <summary>
        /// UI交互
        /// </summary>
        /// <param name="EventType"></param>
        /// <param name="go"></param>
        /// <returns></returns>
        public override bool OnUIEventListener(string EventType, GameObject go)
        {

            // Each event handled here returns false; unmatched events fall through to the base
            // handler.
            if (EventType == CLOSE)
            {
                Zion.Instance.uiCanvas.Close(BaseMono.gameObject);
                GameObject.Destroy(BaseMono.gameObject);
                return false;
            }
            // Retry shows the upload view, asks PhotoDefine to upload the cached media again and
            // starts the slider run.
            if (EventType == RETRY)
            {
                SetLoadingState(Loading.upLoading);
                // The retry restarts the upload and the 1-second allatro at once. SetLoadingState has
                // already started a WaitUploading that restarts the allatro again once the sync
                // completes.
                PhotoDefine.PhotoFileCacheUpload(resource);
                timer = 0;
                isUploading = true;

                return false;
            }
            if (EventType == OPEN_FRIENDLIST)
            {
                // The friend-list window is instantiated on first use and cached; later clicks
                // reopen the same instance.
                if (photoShoreFriendListGame == null)
                {
                    InternalAddressable.InstantiateAsync(AssetsCenter.Instance.GetAssetsPath("UI/PhotoShoreFriendListBG.prefab"), null, false, true).Completed += obj =>
                    {
                        photoShoreFriendListGame = obj.Result;
                        // The window receives the media code, its type and this panel, so it can
                        // share to further friends.
                        photoShoreFriendListGame.GetXRComponent<ShareFriendWindow>().SetData(resource.code, resource.type, BaseMono.gameObject.GetXRComponent<SharePhoto>());
                        Zion.Instance.uiCanvas.Open(photoShoreFriendListGame);
                    };

                }
                else
                {
                    Zion.Instance.uiCanvas.Open(photoShoreFriendListGame);
                }
                return false;
            }
            // Friends are sent to only when the media has synced; otherwise the upload view is
            // shown.
            if (EventType == SHARE_SEND)
            {
                if (resource.IsSync)
                {
                    SendShare();
                }
                else
                {
                    SetLoadingState(Loading.upLoading);
                }
                // Turning each toggle off fires its listener, which removes the friend from
                // SelectFriendDic and SendShareFriends.
                for (int i = 0; i < friendToggles.Count; i++)
                {
                    friendToggles[i].isOn = false;
                }
                shareSend.gameObject.SetActive(false);
                return false;
            }
            // For platform values 2 and 3 the buttons share directly; for 4 and 5 they show or
            // hide QR codes instead.
            if (DllMain.curPlatform == 2 || DllMain.curPlatform == 3)
            {
                if (EventType == SHARETO_WEIXIN)
                {
                    Debug.Log(go.name);
                    ShareImage(go, SHARETO_WEIXIN);
                    return false;
                }
                if (EventType == SHARETO_PENGYOUQUAN)
                {
                    Debug.Log(go.name);
                    // The Moments share runs only when its QR parent frame is exactly white.
                    if (((Graphic)pengyouquan_QR.transform.parent.GetComponent<Image>()).color == Color.white)
                    {
                        ShareImage(go, SHARETO_PENGYOUQUAN);
                    }

                    return false;
                }
                if (EventType == SHARETO_WEIBO)
                {
                    Debug.Log(go.name);
                    ShareImage(go, SHARETO_WEIBO);
                    return false;
                }
                if (EventType == SHARETO_QQ)
                {
                    Debug.Log(go.name);
                    // QQ sharing needs the white frame that SetPhoto sets, so it does nothing in
                    // video mode.
                    if (((Graphic)qq_QR.transform.parent.GetComponent<Image>()).color == Color.white)
                    {
                        ShareImage(go, SHARETO_QQ);
                    }

                    return false;
                }

            }
            if (DllMain.curPlatform == 4 || DllMain.curPlatform == 5)
            {
                if (EventType == OPEN_WEIXIN_QR)
                {
                    weixin_QR.gameObject.SetActive(true);
                    return false;
                }
                if (EventType == CLOSE_WEIXIN_QR)
                {
                    weixin_QR.gameObject.SetActive(false);
                    return false;
                }
                if (EventType == OPEN_PENGYOUQUAN_QR)
                {
                    pengyouquan_QR.gameObject.SetActive(true);
                    return false;
                }
                if (EventType == CLOSE_PENGYOUQUAN_QR)
                {
                    pengyouquan_QR.gameObject.SetActive(false);
                    return false;
                }
                if (EventType == OPEN_WEIBO_QR)
                {
                    weibo_QR.gameObject.SetActive(true);
                    return false;
                }
                if (EventType == CLOSE_WEIBO_QR)
                {
                    weibo_QR.gameObject.SetActive(false);
                    return false;
                }
                if (EventType == OPEN_QQ_QR)
                {
                    // The QQ QR code opens and closes only in photo mode, marked by the white
                    // frame.
                    if (((Graphic)qq_QR.transform.parent.GetComponent<Image>()).color == Color.white)
                    {
                        qq_QR.gameObject.SetActive(true);
                    }
                    return false;
                }
                if (EventType == CLOSE_QQ_QR)
                {
                    if (((Graphic)qq_QR.transform.parent.GetComponent<Image>()).color == Color.white)
                    {
                        qq_QR.gameObject.SetActive(false);
                    }
                    return false;
                }
            }

            return base.OnUIEventListener(EventType, go);
        }

        #endregion
        public override void Update()
        {
            // With duration 1 and about 60 frames a second, the slider fills in about 60 frames,
            // then the share view appears.
            if (isUploading)
            {
                timer += Time.deltaTime;
                // With duration 1, a frame at timer 0.25 shows the allatro a quarter full; on reaching
                // 1 the state flips to uploadSuccessful. The allatro shows elapsed time, not real
                // upload progress.
                upLoadSlider.value = Mathf.Lerp(0, 1, timer / duration);
                if (timer >= duration)
                {
                    isUploading = false;
                    timer = 0;
                    SetLoadingState(Loading.uploadSuccessful);
                }
            }
        }
        /// <summary>
        /// 设置分享状态
        /// </summary>
        /// <param name="_loading"></param>
        public void SetLoadingState(Loading _loading)
        {
            // Every state change applies its view at once through SharePlatform.
            loading = _loading;
            SharePlatform();
        }

        /// <summary>
        /// 分享平台状态
        /// </summary>
        void SharePlatform()
        {
            // States are checked in order and each returns after applying its view; upLoading is
            // the only one that starts a coroutine.
            if (loading.Equals(Loading.none))
            {
                return;
            }
            if (loading.Equals(Loading.uploadSuccessful))
            {
                upLoadSlider.gameObject.SetActive(false);
                uploadFaillGame.gameObject.SetActive(false);
                uploadGame.gameObject.SetActive(false);
                uploadingGame.gameObject.SetActive(false);
                shorePlatform.gameObject.SetActive(true);
                shoreFriend.gameObject.SetActive(true);
                return;
            }
            if (loading.Equals(Loading.uploadFail))
            {
                upLoadSlider.gameObject.SetActive(false);
                shorePlatform.gameObject.SetActive(false);
                shoreFriend.gameObject.SetActive(false);
                uploadingGame.gameObject.SetActive(false);
                uploadGame.gameObject.SetActive(true);
                uploadFaillGame.gameObject.SetActive(true);
                return;
            }
            if (loading.Equals(Loading.upLoading))
            {
                shorePlatform.gameObject.SetActive(false);
                shoreFriend.gameObject.SetActive(false);
                uploadFaillGame.gameObject.SetActive(false);
                uploadingGame.gameObject.SetActive(true);
                uploadGame.gameObject.SetActive(true);
                upLoadSlider.gameObject.SetActive(true);
                // Each call with upLoading starts another WaitUploading, so repeated calls start
                // several slider runs once the sync completes.
                CoroutineZion.Instance.StartCoroutine(WaitUploading());
            }
        }

        /// <summary>
        /// 好友选中
        /// </summary>
        /// <param name="isOn"></param>
        /// <param name="toggle"></param>
        /// <param name="friend"></param>
        private void SelectFriendToggle(bool isOn, Toggle toggle, Friend friend)
        {
            // Listeners are only added for returned friends, but a null entry is ignored here.
            if (friend == null)
            {
                return;
            }
            if (isOn)
            {
                // The Frame child of the toggle's check graphic shows whether that friend is
                // selected.
                toggle.graphic.transform.Find("Frame").gameObject.SetActive(isOn);
                if (!SelectFriendDic.ContainsKey(toggle.gameObject))
                {
                    SelectFriendDic.Add(toggle.gameObject, friend);
                }
                // After an add the dictionary holds at least one entry, so the send button appears
                // with the first selection.
                if (SelectFriendDic.Count > 0)
                {
                    shareSend.gameObject.SetActive(true);
                }

                SendShareFriends.Add(friend.id);
            }
            else
            {
                toggle.graphic.transform.Find("Frame").gameObject.SetActive(isOn);
                if (SelectFriendDic.ContainsKey(toggle.gameObject))
                {
                    SelectFriendDic.Remove(toggle.gameObject);
                }

                // The send button hides only after the last selection is removed.
                if (SelectFriendDic.Count <= 0)
                {
                    shareSend.gameObject.SetActive(false);
                }
                SendShareFriends.Remove(friend.id);
            }

        }


        /// <summary>
        /// 发送分享
        /// </summary>
        private void SendShare()
        {
            // Sends the selected friend ids and the media codes with the media type. A non-zero
            // response code shows a failure tip, which closes the panel 3 seconds later; a zero
            // code shows success and closes and destroys the panel at once.
            PhotoDefine.SendMaterialShareInside(SendShareFriends, SendShareResource, resource.type,
            (int responseCode, string info) =>
            {
                if (responseCode != 0)
                {
                    Debug.Log(string.Format("错误 {0} : {1}", responseCode, info));
                    VoiceCallManager.ShowMiddleTips("分享失败");
                    ShowTips("分享失败");
                    return;
                }
                VoiceCallManager.ShowMiddleTips("分享成功");
                ShowTips("分享成功");
                Zion.Instance.uiCanvas.Close(BaseMono.gameObject);
                GameObject.Destroy(BaseMono.gameObject);
            });
        }
        /// <summary>
        /// Loads one avatar into rawImage; an empty url leaves the image unchanged, and an HTTP or
        /// network error is only logged.
        /// </summary>
        public static IEnumerator GetFreindHead(string url, RawImage rawImage)
        {
            if (string.IsNullOrEmpty(url))
            {
                yield break;
            }
            UnityWebRequest request = UnityWebRequestTexture.GetTexture(url);
            yield return request.SendWebRequest();
            if (request.isHttpError || request.isNetworkError)
            {
                Debug.Log("网络错误");
            }
            else if (request.isDone)
            {
                // The image is enabled only after a texture arrives.
                rawImage.texture = DownloadHandlerTexture.GetContent(request);
                rawImage.enabled = true;
            }
        }
    }
}
