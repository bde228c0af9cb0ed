/*
 * Renders one item of the preview list: a photo as a texture, or a video played through a
 * MediaPlayerCtrl. SetData binds the overlays, shows loading and asks the file cache for artwork;
 * SetTexture hides loading once it arrives. The preview page calls SetSelected: selecting a video
 * creates the player on first use and starts DownLoadVideo, which loads, then plays; deselecting
 * stops and unloads it. The play and pause buttons reach PlayOrPauseVideo through
 * OnUIEventListener.
 */
using Baidu.VR;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using Baidu.VR.Zion.Internal.Message;
using Hotfix.Standard.Core;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
namespace Hotfix.Standard.UI
{
    class PreviewGame : ItemBase
    {

        private RawImage rawImage;

        /// <summary>
        /// Set from the ZData in SetData; the preview page reads it to share, save and delete.
        /// </summary>
        public PhotoFileCache Record_photoFileCache;

        /// <summary>
        /// Created the first time a video item is selected and reused on later selections.
        /// </summary>
        private MediaPlayerCtrl video_MediaPlayer;
        public PhotoPreviewCombine PreviewPage;

        /// <summary>
        /// 播放按钮
        /// </summary>
        private GameObject play;
        /// <summary>
        /// 暂停按钮
        /// </summary>
        private GameObject pause;
        /// <summary>
        /// 加载HUD
        /// </summary>
        private GameObject load;
        /// <summary>
        /// 重试按钮
        /// </summary>
        private GameObject retry;
        private Button retryBtn;
        public const string PLAY = "play";
        public const string PAUSE = "pause";
        /// <summary>
        /// PLAY and PAUSE return false; other events go to the base handler.
        /// </summary>
        public override bool OnUIEventListener(string EventType, GameObject go) //点击其中的按钮  
        {
            switch (EventType)
            {
                case PLAY:
                    PlayOrPauseVideo(true);
                    return false;

                case PAUSE:
                    PlayOrPauseVideo(false);
                    return false;
            }

            return base.OnUIEventListener(EventType, go);
        }


        /// <summary>
        /// Called by SetData each time data is set; binds the overlays from ExtralDatas slots 0–4
        /// and hides all four.
        /// </summary>
        private void InitGame()
        {
            rawImage = this.BaseMono.gameObject.GetComponent<RawImage>();
            play = BaseMono.ExtralDatas[0].parama.gameObject;
            pause = BaseMono.ExtralDatas[1].parama.gameObject;
            load = BaseMono.ExtralDatas[2].parama.gameObject;
            retry = BaseMono.ExtralDatas[3].parama.gameObject;
            retryBtn = BaseMono.ExtralDatas[4].parama.GetComponent<Button>();
            retryBtn.onClick.AddListener(Retry);

            load.SetActive(false);
            retry.SetActive(false);
            play.SetActive(false);
            pause.SetActive(false);

        }

        /// <summary>
        /// Only switches the overlays to loading; it does not restart a load.
        /// </summary>
        private void Retry()
        {
            OpenLoding(true);
            retry.gameObject.SetActive(false);
        }

        private void OpenLoding(bool v)
        {
            load.SetActive(v);
        }

        /// <summary>
        /// 配置数据
        /// </summary>
        /// <param name="data"></param>
        public override void SetData(ZData data)
        {
            InitGame();
            OpenLoding(true);
            // Cast through object because the renderer passes each list entry as ZData.
            Record_photoFileCache = (PhotoFileCache)(object)data;


            SetMaterialType();
            // Off Windows, a video's image is flipped vertically: the rect starts at y = 1 with
            // height −1.
            if (Record_photoFileCache.type == MaterialType.VIDEO && DllMain.curPlatform != PlatformPath.WINDOWS)
            {
                rawImage.uvRect = new Rect(0, 1, 1, -1);
            }
        }
        private void SetMaterialType()
        {
            Record_photoFileCache.GetArtwork(SetTexture);
        }


        /// <summary>
        /// Selecting a video turns the item and both buttons 180° about z and starts DownLoadVideo
        /// on the CoroutineZion singleton, not on this object. Selecting a photo resets the turn.
        /// Deselecting a video stops and unloads it but keeps the turn; deselecting a photo resets
        /// it.
        /// </summary>
        public override void SetSelected(bool selected)
        {
            Debug.Log(string.Format("[Zion][PreviewGame][SetSelected]select: {0}", selected));
            base.SetSelected(selected);

            if (selected)
            {
                if (Record_photoFileCache.type == MaterialType.VIDEO)
                {
                    if (video_MediaPlayer == null)
                    {
                        video_MediaPlayer = this.BaseMono.gameObject.AddComponent<MediaPlayerCtrl>();
                        video_MediaPlayer.m_TargetMaterial = new GameObject[] { rawImage.gameObject };
                        video_MediaPlayer.m_bAutoPlay = false;
                    }
                    this.BaseMono.transform.localRotation = Quaternion.Euler(0, 0, 180);
                    pause.transform.localRotation = Quaternion.Euler(0, 0, 180);
                    play.transform.localRotation = Quaternion.Euler(0, 0, 180);
                    Singleton2<CoroutineZion>.Instance.StartCoroutine(DownLoadVideo(Record_photoFileCache.PlayPath));
                }
                else
                {

                    this.BaseMono.transform.localRotation = Quaternion.Euler(0, 0, 0);
                    pause.transform.localRotation = Quaternion.Euler(0, 0, 0);
                    play.transform.localRotation = Quaternion.Euler(0, 0, 0);
                }
            }
            else
            {
                if (Record_photoFileCache.type == MaterialType.VIDEO)
                {
                    if (video_MediaPlayer != null)
                    {
                        Debug.Log("[Zion][PreviewGame][SetSelected]video_MediaPlayer stop");
                        video_MediaPlayer.Stop();
                        video_MediaPlayer.UnLoad();
                    }
                }
                else
                {
                    this.BaseMono.transform.localRotation = Quaternion.Euler(0, 0, 0);
                    pause.transform.localRotation = Quaternion.Euler(0, 0, 0);
                    play.transform.localRotation = Quaternion.Euler(0, 0, 0);
                }
            }
        }


        /// <summary>
        /// Only photos take the texture; every type hides the loading marker here.
        /// </summary>
        private void SetTexture(Texture2D return_texture)
        {
            if (Record_photoFileCache.type == MaterialType.PHOTO)
            {
                rawImage.texture = return_texture;
            }

            OpenLoding(false);
        }

        IEnumerator DownLoadVideo(string playPath)
        {
            if (!playPath.Contains("file://") && !playPath.Contains("http"))
            {
                playPath = "file://" + playPath;
            }
            Debug.Log("[Zion][PreviewGame][DownLoadVideo]~~~进行加载的视频路径为 : " + playPath);
            Debug.Log(string.Format("[Zion][PreviewGame][DownLoadVideo]~~~当前物体的宽高为 : {0}", this.BaseMono.gameObject.GetComponent<RectTransform>().sizeDelta));
            Debug.Log(string.Format("[Zion][PreviewGame][DownLoadVideo]~~~当前窗口的宽高为 : {0} :  {1}", Screen.width,
                 Screen.height));
            video_MediaPlayer.Load(playPath);
            // Waits frame by frame while the player loads; a deselect ends the wait.
            while (video_MediaPlayer.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.NOT_READY)
            {
                if (!selected) yield break;
                yield return null;
            }
            Debug.Log("[Zion][PreviewGame][DownLoadVideo]视频ready");
            // Pauses once ready, then PlayOrPauseVideo(true) starts playback right away and swaps
            // the play button for pause.
            video_MediaPlayer.Pause();
            play.gameObject.SetActive(true);

            PlayOrPauseVideo(true);

            OpenLoding(false);
        }

        /// <summary>
        /// Shows the opposite button to the new state. It needs video_MediaPlayer, which exists
        /// only after a video item has been selected.
        /// </summary>
        private void PlayOrPauseVideo(bool IsPlay)
        {
            Debug.Log(string.Format("[Zion][PreviewGame][PlayOrPauseVideo]IsPlay: {0}", IsPlay));
            pause.SetActive(IsPlay);
            play.SetActive(!IsPlay);
            if (IsPlay)
            {
                video_MediaPlayer.Play();
            }
            else
            {
                video_MediaPlayer.Pause();
            }
        }

        /// <summary>
        /// 停止正在播放的视频
        /// </summary>
        internal void StopVideo()
        {
            Debug.Log("[Zion][PreviewGame][StopVideo]");
            if (Record_photoFileCache != null)
            {
                if (Record_photoFileCache.type == MaterialType.VIDEO && video_MediaPlayer != null)
                {
                    if (video_MediaPlayer.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.PLAYING)
                    {
                        video_MediaPlayer.Stop();
                    }
                }
            }
        }
    }
}
