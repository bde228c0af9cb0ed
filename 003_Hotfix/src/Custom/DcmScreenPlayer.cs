/*
 * Shows a video on a RawImage only while a player stands in this object's trigger. Start takes the
 * VideoPlayer from the same object and the RawImage from the first extra-data entry. Update copies
 * the video texture to the image each frame, and entering or leaving the trigger plays or pauses
 * the video.
 */
using Baidu.VR;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

namespace Hotfix.Custom
{
    class DcmScreenPlayer : XRBehaviour
    {
        private VideoPlayer videoPlayer;
        private RawImage videoImage;
        private bool inited;
        public override void Start()
        {
            videoPlayer = BaseMono.GetComponent<VideoPlayer>();
            videoImage = BaseMono.ExtralDatas[0].parama.GetComponent<RawImage>();
            inited = true;
            // The black tint hides the image until a player first enters.
            videoImage.color = Color.black;
        }

        public override void OnDestroy()
        {
        }

        public override void Update()
        {
            if (videoPlayer.texture == null) return;
            videoImage.texture = videoPlayer.texture;
        }

        public override void OnTriggerEnter(Collider other)
        {
            if (other.GetComponentInParent<Player>() != null)
            {
                videoPlayer.Play();
                // A white tint leaves the video colours as they are, while black on exit blanks
                // the paused frame.
                videoImage.color = Color.white;
            }
        }

        public override void OnTriggerExit(Collider other)
        {
            if (other.GetComponentInParent<Player>() != null)
            {
                videoPlayer.Pause();
                videoImage.color = Color.black;
            }
        }
    }
}
