/*
 * Runs a big in-world screen with three views (a content selector, a slide player and a video
 * player) and switches which of them is active. Start wires the three child behaviours. When a
 * NetworkBigScreen sits on the same object, Start also replays its current content, page, play
 * state and time, so a late joiner sees what others see. After that, local UI actions go out
 * through the Network* methods, and the screen changes only when NetworkBigScreen raises events
 * handled by OnNetworkUpdateContent. On platform 1, releasing a trigger or grip while pointing at
 * the screen reopens the selector.
 */
using System;
using Baidu.VR;
using Baidu.VR.Zion;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using Hotfix.Core;

namespace Hotfix.Custom.UI
{
    class BigScreenPlayer : XRBehaviour
    {
        BigScreenContentSelector selector;
        BigScreenPPTPlayer pptPlayer;
        BigScreenVideoPlayer videoPlayer;
        NetworkBigScreen networkBigScreen;
        
        bool inited = false;
        
        public override void Start()
        {
            // Slots 0 to 2 of ExtralDatas are the selector, the slide player and the video player;
            // each Init runs before the PlayPPT or PlayVideo calls below, which use the fields
            // those Inits set.
            selector = BaseMono.ExtralDatas[0].parama.GetXRComponent<BigScreenContentSelector>();
            pptPlayer = BaseMono.ExtralDatas[1].parama.GetXRComponent<BigScreenPPTPlayer>();
            videoPlayer = BaseMono.ExtralDatas[2].parama.GetXRComponent<BigScreenVideoPlayer>();
            selector.InitBigScreenContentSelector();
            pptPlayer.InitBigScreenPPTPlayer();
            videoPlayer.InitBigScreenVideoPlayer();
            
            // Starts with only the selector visible; any restored content below switches the view.
            selector.BaseMono.gameObject.SetActive(true);
            pptPlayer.BaseMono.gameObject.SetActive(false);
            videoPlayer.BaseMono.gameObject.SetActive(false);

            networkBigScreen = BaseMono.gameObject.GetComponent<NetworkBigScreen>();
            // Without a NetworkBigScreen the player stays on the selector, receives no events, and
            // every Network* method does nothing.
            if (networkBigScreen != null)
            {
                if (networkBigScreen.CurrentContent != null)
                {
                    switch (networkBigScreen.CurrentContent.type)
                    {
                        case NetworkBigScreen.ScreenContentType.STATIC_PPT:
                        case NetworkBigScreen.ScreenContentType.DYNAMIC_PPT:
                            // PlayPPT resets to page 0, so the synced page has to be applied after
                            // it.
                            PlayPPT(networkBigScreen.CurrentContent.paths);
                            pptPlayer.SetPage((int)networkBigScreen.PPTCurPage);
                            break;
                        
                        case NetworkBigScreen.ScreenContentType.VIDEO:
                            // Video content uses only its first path. PlayVideo starts playback,
                            // so a paused shared state is applied after it, then the shared time:
                            // paused at 42.5 s gives a paused clip at 42.5 s.
                            PlayVideo(networkBigScreen.CurrentContent.paths[0]);
                            if (!networkBigScreen.VideoPlaying)
                            {
                                videoPlayer.Pause();
                            }
                            double videoTime = networkBigScreen.VideoCurProcess;
                            videoPlayer.SetVideoTime(videoTime);
                            break;
                    }
                }
                
                // Subscribes only after the state has been restored; OnDestroy removes this
                // handler once Start has run.
                networkBigScreen.EventListener += OnNetworkUpdateContent;
                selector.InitContents(networkBigScreen.ContentList);
            }

            inited = true;
        }
        
        public override void OnDestroy()
        {
            if (!inited)
            {
                return;
            }
            
            if (networkBigScreen != null)
            {
                networkBigScreen.EventListener -= OnNetworkUpdateContent;
            }
        }
        
        public void PlayContent(int index)
        {
            if (networkBigScreen != null)
            {
                // Maps the selector index to a content name in ContentList; the view does not
                // switch here, only when the START_PLAY_CONTENT event arrives.
                networkBigScreen.SetContent(networkBigScreen.ContentList[index].name);
            }
        }
        
        public void NetworkNextPage()
        {
            if (networkBigScreen != null)
            {
                networkBigScreen.NextPage();
            }
        }
        
        public void NetworkPrePage()
        {
            if (networkBigScreen != null)
            {
                networkBigScreen.PrePage();
            }
        }
        
        public void NetworkPauseVideo()
        {
            if (networkBigScreen != null)
            {
                networkBigScreen.PauseVideo();
            }
        }
        
        public void NetworkResumeVideo()
        {
            if (networkBigScreen != null)
            {
                networkBigScreen.ResumeVideo();
            }
        }
        
        public void NetworkSeekVideo(double pos)
        {
            if (networkBigScreen != null)
            {
                networkBigScreen.SeekVideo(pos);
            }
        }
        
        private void PlayPPT(string[] paths)
        {
            // PlayPPT and PlayVideo each leave only their own view active.
            selector.BaseMono.gameObject.SetActive(false);
            pptPlayer.BaseMono.gameObject.SetActive(true);
            videoPlayer.BaseMono.gameObject.SetActive(false);
            
            pptPlayer.PlayPPT(paths);
        }
        
        private void PlayVideo(string path)
        {
            selector.BaseMono.gameObject.SetActive(false);
            pptPlayer.BaseMono.gameObject.SetActive(false);
            videoPlayer.BaseMono.gameObject.SetActive(true);
            
            videoPlayer.PlayVideo(path);
        }
        
        private void OnNetworkUpdateContent(NetworkBigScreen.EventType eventType, System.Object param)
        {
            switch (eventType)
            {
                case NetworkBigScreen.EventType.SHOW_BIGSCREEN_CONTENT_SELECTOR:
                    // Each case unboxes param to the type it expects, and a param of another type
                    // throws InvalidCastException. This case shows or hides this player's own
                    // object, not just the selector.
                    bool show = (bool) param;
                    BaseMono.gameObject.SetActive(show);
                    break;
                
                case NetworkBigScreen.EventType.START_PLAY_CONTENT:
                    // Plays by content type without restoring a page or a time, so the new content
                    // starts at page 0 or at the start of the clip.
                    NetworkBigScreen.ScreenContent content = (NetworkBigScreen.ScreenContent) param;
                    switch (content.type)
                    {
                        case NetworkBigScreen.ScreenContentType.STATIC_PPT:
                        case NetworkBigScreen.ScreenContentType.DYNAMIC_PPT:
                            PlayPPT(content.paths);
                            break;
                    
                        case NetworkBigScreen.ScreenContentType.VIDEO:
                            PlayVideo(content.paths[0]);
                            break;
                    }
                    break;
                
                case NetworkBigScreen.EventType.UPDATE_PPT_PAGE:
                    // The page arrives boxed as uint, so it must be unboxed as uint before the
                    // cast to int.
                    uint page = (uint) param;
                    pptPlayer.SetPage((int)page);
                    break;
                
                case NetworkBigScreen.EventType.UPDATE_VIDEO_TIMESTAMP:
                    // Brings the local play state in line with NetworkBigScreen.VideoPlaying
                    // before seeking, so each timestamp event also corrects any play or pause
                    // mismatch.
                    if (networkBigScreen.CurrentContent.type == NetworkBigScreen.ScreenContentType.VIDEO)
                    {
                        if (networkBigScreen.VideoPlaying && !videoPlayer.isPlaying())
                        {
                            videoPlayer.Resume();
                        }

                        if (!networkBigScreen.VideoPlaying && videoPlayer.isPlaying())
                        {
                            videoPlayer.Pause();
                        }
                    }
                    
                    // The seek is applied whatever the content type.
                    double timestamp = (double) param;
                    videoPlayer.SetVideoTime(timestamp);
                    break;
                
                case NetworkBigScreen.EventType.UPDATE_VIDEO_PLAY_STATE:
                    bool playing = (bool) param;
                    if (playing)
                    {
                        videoPlayer.Resume();
                    }
                    else
                    {
                        videoPlayer.Pause();
                    }
                    break;
            }
        }

        public override void Update()
        {
            // Both hands are checked the same way, and a release on the screen from either hand
            // shows the selector without hiding the other views.
            if (DllMain.curPlatform == 1)
            {
                // GetButtonUp fires on the frame of release; the hand and its hit object are
                // null-checked before the hierarchy walk.
                if ((MotionController.Instance.GetButtonUp(KeyEnums.LeftTrigger) ||
                     MotionController.Instance.GetButtonUp(KeyEnums.LeftGrip))
                    && Player.Instance.leftHand != null && Player.Instance.leftHand.LaserPointer.CurHitObject != null
                    && CheckHoverBigScreen(Player.Instance.leftHand.LaserPointer.CurHitObject.transform))
                {
                    selector.BaseMono.gameObject.SetActive(true);
                }
                
                if ((MotionController.Instance.GetButtonUp(KeyEnums.RightTrigger) ||
                     MotionController.Instance.GetButtonUp(KeyEnums.RightGrip))
                    && Player.Instance.rightHand != null && Player.Instance.rightHand.LaserPointer.CurHitObject != null
                    && CheckHoverBigScreen(Player.Instance.rightHand.LaserPointer.CurHitObject.transform))
                {
                    selector.BaseMono.gameObject.SetActive(true);
                }
            }
        }

        private bool CheckHoverBigScreen(UnityEngine.Transform trans)
        {
            // Walks up from the hit transform through its parents and returns true at the first
            // name containing "BigScreenPlayer" (ordinal, case-sensitive). A button under
            // "BigScreenPlayer(Clone)" matches; reaching the root returns false.
            UnityEngine.Transform temp = trans;
        
            while (temp != null)
            {
                if (temp.name.Contains("BigScreenPlayer"))
                {
                    return true;
                }
            
                temp = temp.parent;
            }

            return false;
        }
    }
}
