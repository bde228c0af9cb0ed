/*
 * Plays a video clip from Resources into a RawImage, with a time label, a seek slider and play and
 * pause buttons. The buttons and the slider release do not control playback directly: they ask the
 * owning BigScreenPlayer to send the request over the network, and the resulting Resume, Pause and
 * SetVideoTime calls come back from that player. Each frame, Update copies the decoded texture and
 * refreshes the label and slider. sliderDragging is set on drag start and cleared when the
 * VideoPlayer reports a finished seek, which keeps Update from moving the slider while the user
 * holds it.
 */
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using Hotfix.Core;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

namespace Hotfix.Custom.UI
{
    class BigScreenVideoPlayer : XRBehaviour
    {
        VideoPlayer videoPlayer;
        RawImage videoImage;
        Text videoTimeText;
        CustomSlider videoTimeSlider;
        Button videoPlayBtn;
        Button videoPauseBtn;
        BigScreenPlayer mainPlayer;

        int currentHour;
        int currentMinute;
        int currentSecond;
        int clipHour;
        int clipMinute;
        int clipSecond;
        
        bool sliderDragging = false;
        
        bool inited = false;

        public void InitBigScreenVideoPlayer()
        {
            // The VideoPlayer is on this object; ExtralDatas slots 0 to 5 are the image, time
            // text, slider, play button, pause button and owner.
            videoPlayer = BaseMono.GetComponent<VideoPlayer>();
            videoImage = BaseMono.ExtralDatas[0].parama.GetComponent<RawImage>();
            videoTimeText = BaseMono.ExtralDatas[1].parama.GetComponent<Text>();
            videoTimeSlider = BaseMono.ExtralDatas[2].parama.GetComponent<CustomSlider>();
            videoPlayBtn = BaseMono.ExtralDatas[3].parama.GetComponent<Button>();
            videoPauseBtn = BaseMono.ExtralDatas[4].parama.GetComponent<Button>();
            mainPlayer = BaseMono.ExtralDatas[5].parama.GetXRComponent<BigScreenPlayer>();
            
            // Clearing the drag flag on seekCompleted rather than on drag end keeps the slider
            // where the user released it until the new time takes effect.
            videoPlayer.seekCompleted += OnSeekCompleted;
            
            videoTimeSlider.beiginDrag += OnVideoTimeSliderBeginDrag;
            videoTimeSlider.endDrag += OnVideoTimeSliderEndDrag;
            
            videoPlayBtn.onClick.AddListener(() =>
            {
                mainPlayer.NetworkResumeVideo();
            });
            
            videoPauseBtn.onClick.AddListener(() =>
            {
                mainPlayer.NetworkPauseVideo();
            });
            
            inited = true;
        }
        
        public override void OnDestroy()
        {
            if (!inited)
            {
                return;
            }
            
            videoPlayer.seekCompleted -= OnSeekCompleted;
            
            videoTimeSlider.beiginDrag -= OnVideoTimeSliderBeginDrag;
            videoTimeSlider.endDrag -= OnVideoTimeSliderEndDrag;
            
            videoPlayBtn.onClick.RemoveAllListeners();
            videoPauseBtn.onClick.RemoveAllListeners();
        }
        
        public void PlayVideo(string path)
        {
            VideoClip clip = Resources.Load<VideoClip>(path);
            videoPlayer.clip = clip;

            // The cast applies before the division, so whole seconds are split. A 3725.4 s clip
            // gives 3725 / 3600 = 1 hour, then (int)125.4 / 60 = 2 minutes, then (int)5.4 = 5
            // seconds, shown as 01:02:05.
            clipHour = (int) videoPlayer.clip.length / 3600;
            clipMinute = (int) (videoPlayer.clip.length - clipHour * 3600) / 60;
            clipSecond = (int) (videoPlayer.clip.length - clipHour * 3600 - clipMinute * 60);
            
            videoPlayer.Play();
            // Only the button for the opposite action is visible; Resume and Pause toggle the pair
            // the same way.
            videoPlayBtn.gameObject.SetActive(false);
            videoPauseBtn.gameObject.SetActive(true);
        }
        
        public bool isPlaying()
        {
            return videoPlayer.isPlaying;
        }
        
        public void Resume()
        {
            videoPlayer.Play();
            videoPlayBtn.gameObject.SetActive(false);
            videoPauseBtn.gameObject.SetActive(true);
        }
        
        public void Pause()
        {
            videoPlayer.Pause();
            videoPlayBtn.gameObject.SetActive(true);
            videoPauseBtn.gameObject.SetActive(false);
        }
        
        public void SetVideoTime(double time)
        {
            videoPlayer.time = time;
        }
        
        private void OnVideoTimeSliderBeginDrag()
        {
            sliderDragging = true;
        }
        
        private void OnVideoTimeSliderEndDrag()
        {
            // The slider value is a 0 to 1 fraction of the clip, so 0.25 on a 200 s clip requests
            // a seek to 50 s.
            mainPlayer.NetworkSeekVideo(videoTimeSlider.value * videoPlayer.clip.length);
        }
        
        private void OnSeekCompleted(VideoPlayer source)
        {
            sliderDragging = false;
        }
        
        public override void Update()
        {
            // Nothing is drawn or updated until the VideoPlayer has produced a texture.
            if (videoPlayer.texture == null)
            {
                return;
            }
            
            videoImage.texture = videoPlayer.texture;

            ShowVideoTime();
        }
        
        private void ShowVideoTime()
        {
            // Same hour, minute and second split as for the clip length, applied to the current
            // playback time.
            currentHour = (int) videoPlayer.time / 3600;
            currentMinute = (int) (videoPlayer.time - currentHour * 3600) / 60;
            currentSecond = (int) (videoPlayer.time - currentHour * 3600 - currentMinute * 60);
            // D2 pads each part to two digits; hours above 99 print in full.
            videoTimeText.text = string.Format("{0:D2}:{1:D2}:{2:D2} / {3:D2}:{4:D2}:{5:D2}", currentHour, currentMinute, currentSecond, clipHour, clipMinute, clipSecond);

            if (!sliderDragging)
            {
                // Inverse of the end-drag mapping: 50 s into a 200 s clip puts the slider at 0.25.
                videoTimeSlider.value = (float) (videoPlayer.time / videoPlayer.clip.length);
            }
        }
    }
}
