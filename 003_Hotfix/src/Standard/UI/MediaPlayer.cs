/*
 * Drives a video surface and its play and pause buttons through a MediaPlayerCtrl on the same
 * object. Awake keeps the controller and both buttons in static fields, so the static loaders
 * GetVideo, GetVideos and IsVideo act on whichever instance woke most recently. Play and Pause
 * swap which button is visible, and OnUIEventListener shows or hides the buttons on click, enter
 * and exit events, but only while SharePhoto.photoState is video.
 */
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Hotfix.Standard.UI
{
    class MediaPlayer : XRBehaviour
    {

        /// <summary>
        /// Static, so only one player works at a time; a later Awake overwrites these references.
        /// </summary>
        private static RawImage mediaImg;
        private static MediaPlayerCtrl playerCtrl;
        private static bool isReversal;

        private static Button play;
        private static Button pause;

        private const string PHOTO_CLICK = "photo_click";
        private const string PHOTO_ENTER = "photo_enter";
        private const string PHOTO_EXIT = "photo_exit";

        //视频总时长
        public float totalTime
        {
            get
            {
                // Divides the controller's duration by 1000 when playing, paused or completed;
                // every other state returns -1.
                if(playerCtrl.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.PLAYBACKCOMPLETED||
                    playerCtrl.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.STARTED|| 
                    playerCtrl.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.PAUSED)
                {
                    return playerCtrl.GetDuration() / 1000;
                }

                return -1;
            }
        }
        public override void Awake()
        {

            mediaImg = BaseMono.gameObject.GetComponent<RawImage>();
            playerCtrl = BaseMono.gameObject.GetComponent<MediaPlayerCtrl>();
            // ExtralDatas index 0 must be the play button and index 1 the pause button.
            play = BaseMono.ExtralDatas[0].parama.GetComponent<Button>();
            pause = BaseMono.ExtralDatas[1].parama.GetComponent<Button>();
            play.onClick.AddListener(Play);
            pause.onClick.AddListener(Pause);
        }

        public override void OnDestroy()
        {
            // Releases the loaded media when this object is destroyed.
            playerCtrl.UnLoad();
        }

        public override void Update()
        {
        }

        private void OnVideoBufferingEnd()
        {
            Debug.Log("缓冲结束");
        }

        private void OnVideoBuffering()
        {
            Debug.Log("缓冲中");
        }

        private void OnVideoFirstFrameReady()
        {
            //第一帧准备完毕
        }

        private void OnVideoError(MediaPlayerCtrl.MEDIAPLAYER_ERROR errorCode, MediaPlayerCtrl.MEDIAPLAYER_ERROR errorCodeExtra)
        {
        }



        private void OnEnd()
        {
            //播放结束
        }

        private void OnReady()
        {
            //播放准备就绪
        }

        private void OnResize()
        {
            //播放大小改变
        }

        //判断是否是视频
        public static void IsVideo(bool isvideo = false)
        {
            // A video starts with play showing and pause hidden; for non-video only play is
            // hidden, and pause is left as it was.
            if (isvideo)
            {
                play.gameObject.SetActive(true);
                pause.gameObject.SetActive(false);
            }
            else
            {
                play.gameObject.SetActive(false);
            }
        }
        public static void GetVideo(string path)
        {
            playerCtrl.m_strFileName = path;
            string url = path;
            isReversal = false;

            if (!path.Contains("http") && !path.Contains("file://"))
            {
                url = "file://" + path;
                isReversal = true;
            }
            Debug.Log("视频加载路径 : " + url);
            playerCtrl.Load(url);
            play.gameObject.SetActive(true);
            IsVideo(true);
        }
        public static void GetVideos(string path)
        {
            playerCtrl.m_strFileName = path;
            playerCtrl.DownloadStreamingVideoAndLoad(path);
        }
        private Coroutine PlayCoroutine;
        private Coroutine PauseCoroutine;
        public void Play()
        {
            playerCtrl.Play();
            play.gameObject.SetActive(false);
            pause.gameObject.SetActive(true);

            // On platforms 2 and 3 the newly shown pause button hides itself after two seconds,
            // and a click event on the video brings it back.
            if (DllMain.curPlatform == 2 || DllMain.curPlatform == 3)
            {
                CoroutineZion.Instance.StartCoroutine(HideBtnClick(pause.gameObject));
            }
        }

        public void Pause()
        {
            playerCtrl.Pause();
            play.gameObject.SetActive(true);
            pause.gameObject.SetActive(false);
            if (DllMain.curPlatform == 2 || DllMain.curPlatform == 3)
            {
                CoroutineZion.Instance.StartCoroutine(HideBtnClick(play.gameObject));
            }
        }
        IEnumerator HideBtnClick(GameObject gameObject)
        {
            // Waits two seconds, then hides the button if it is still active.
            yield return new WaitForSeconds(2);
            if (gameObject.activeSelf)
            {
                gameObject.SetActive(false);
            }
        }
        IEnumerator HideBtn(GameObject gameObject)
        {
            yield return new WaitForSeconds(2);
            if(gameObject.activeSelf)
            {
                gameObject.SetActive(false);
            }

        }
        public override bool OnUIEventListener(string EventType, GameObject go)
        {
            
            // Nothing here reacts unless the shown material is a video.
            if (SharePhoto.photoState == PhotoState.video)
            {
                if (DllMain.curPlatform == 2 || DllMain.curPlatform == 3)
                {
                    if (EventType == PHOTO_CLICK)
                    {
                        // While playing, each click flips the pause button, and the hide timer
                        // alternates between being started and being stopped. The handle is not
                        // reset when the timer finishes, so after a timeout the next click takes
                        // the stop branch and only clears it.
                        if (playerCtrl.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.STARTED)
                        {
                            pause.gameObject.SetActive(!pause.gameObject.activeSelf);

                            if (PauseCoroutine == null)
                            {
                                PauseCoroutine = CoroutineZion.Instance.StartCoroutine(HideBtn(pause.gameObject));
                            }
                            else
                            {
                                CoroutineZion.Instance.StopCoroutine(PauseCoroutine);
                                PauseCoroutine = null;
                            }

                        }
                        else if (playerCtrl.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.PAUSED
                            || playerCtrl.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.PLAYBACKCOMPLETED)
                        {
                            // When paused or finished, a click flips the play button and always
                            // starts a two-second hide timer for it.
                            play.gameObject.SetActive(!play.gameObject.activeSelf);
                            CoroutineZion.Instance.StartCoroutine(HideBtn(play.gameObject));
                            if (PlayCoroutine == null)
                            {
                                PlayCoroutine = CoroutineZion.Instance.StartCoroutine(HideBtn(pause.gameObject));
                            }
                            else
                            {
                                CoroutineZion.Instance.StopCoroutine(PlayCoroutine);
                                PlayCoroutine = null;
                            }
                        }

                    }
                }
                else
                {
                    // On other platforms the enter event shows the button for the current state.
                    // The exit event hides both while playing and keeps play visible while paused.
                    if (EventType == PHOTO_ENTER)
                    {
                        if (playerCtrl.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.STARTED)
                        {
                            pause.gameObject.SetActive(true);
                        }
                        else if (playerCtrl.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.PAUSED)
                        {
                            play.gameObject.SetActive(true);
                        }
                    }
                    else if (EventType == PHOTO_EXIT)
                    {
                        if (playerCtrl.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.STARTED)
                        {
                            pause.gameObject.SetActive(false);
                            play.gameObject.SetActive(false);
                        }
                        else if (playerCtrl.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.PAUSED)
                        {
                            pause.gameObject.SetActive(false);
                            play.gameObject.SetActive(true);
                        }
                    }
                }

            }



            return base.OnUIEventListener(EventType, go);
        }
    }
}
