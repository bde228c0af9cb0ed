using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using Hotfix.Core;
using Hotfix.Standard.NPC.Conference;

namespace Hotfix.Standard.Wigwam
{
    /// <summary>
    /// The hall's meeting video: Init picks the main or the part player and starts the conference
    /// script on it; isPlaying tells whether the meeting video runs. ExtralDatas: 0 main player,
    /// 1 part player (MediaPlayerCtrl), 2 the PtsController object.
    /// </summary>
    public class WigwamPlayer : XRBehaviour
    {
        private MediaPlayerCtrl mediaPlayer;

        public bool isPlaying
        {
            get
            {
                return mediaPlayer != null && mediaPlayer.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.PLAYING;
            }
        }

        public void Init(WigwamKind kind)
        {
            mediaPlayer = BaseMono.ExtralDatas[kind == WigwamKind.Main ? 0 : 1].parama.GetComponent<MediaPlayerCtrl>();
            BaseMono.ExtralDatas[2].parama.GetXRComponent<PtsController>().StartPts(kind, mediaPlayer);
        }
    }
}
