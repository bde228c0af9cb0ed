/*
 * Runs the whole program with an in-process game server, builds networked objects from prefab
 * text, and changes them by sending server var commands to their NetworkObject ids, then waits
 * with RunUntil for the client to react. The curved screen test checks that usr.media vars load an
 * image texture or start the media player. The conference test checks that usr.sceneani.params
 * entries take effect at positions in the meeting video's playback.
 */
using System;
using System.IO;
using Baidu.VR.Zion;
using Baidu.VR.Zion.Server;
using Hotfix.Core;
using Hotfix.Standard.NPC.Conference;
using Hotfix.Standard.Wigwam;
using UnityEngine;
using Xunit;

namespace Game.Tests.Npc
{
    // The networked curved screen, and the hall's conference script played by the meeting video's time.
    public class ScreenTests
    {
        [Fact]
        public void MediaVarsPutAnImageOrAVideoOnTheCurvedScreen()
        {
            NpcScene.Boot();
            // The process id in the file name keeps parallel test processes from writing to the
            // same temp file.
            var png = Path.Combine(Path.GetTempPath(), $"npc-screen{Environment.ProcessId}.png");
            File.WriteAllBytes(png, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAQAAAACCAYAAAB/qH1jAAAAEklEQVR42mP4z8DwHxkzoAsAAA8hD/H+RRRjAAAAAElFTkSuQmCC"));
            // Id 501 is the one the var commands address; ExtralDatas binds the screen itself, the
            // player, the video node and the image renderer.
            var screen = PrefabFile.Parse("Screen\n  : NetworkObject Id=501\n  : XRBehaviourUnity scriptClassName=Hotfix.Standard.NPC.NPCCurvedScreen ExtralDatas=[@., @Player, @Video, @Image]\n  Player\n    : MediaPlayerCtrl\n  Video\n  Image\n    : MeshRenderer").transform;
            var player = screen.Find("Player").GetComponent<MediaPlayerCtrl>();
            var image = screen.Find("Image").GetComponent<Renderer>().material;
            PlayerLoop.Step();

            // An image var loads the file URI into the image material's _MainTex and leaves the
            // player disabled.
            GameServer.Instance.Execute($"var 501 usr.media.type image usr.media.name 展台 usr.media.uri {new Uri(png).AbsoluteUri}");
            Assert.True(PlayerLoop.RunUntil(() => image.GetTexture("_MainTex") != null, 2));
            // A width of 4 shows that the file written above is the texture that was loaded.
            Assert.Equal(4, image.GetTexture("_MainTex").width);
            Assert.False(player.enabled);

            // A video var enables the player and plays the given URI.
            GameServer.Instance.Execute("var 501 usr.media.type video usr.media.uri https://cdn.expo.example/keynote.mp4 usr.media.start_time 1700000000");
            Assert.True(PlayerLoop.RunUntil(() => player.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.PLAYING, 2));
            Assert.True(player.enabled);
            Assert.Equal("https://cdn.expo.example/keynote.mp4", player.m_strFileName);

            // A live stream after an image plays too (the image turned the player off).
            GameServer.Instance.Execute($"var 501 usr.media.type image usr.media.uri {new Uri(png).AbsoluteUri}");
            // Waiting for the player to turn off confirms the image was applied, so the live var
            // starts from a disabled player.
            Assert.True(PlayerLoop.RunUntil(() => !player.enabled, 2));
            GameServer.Instance.Execute("var 501 usr.media.type live usr.media.uri https://live.expo.example/hall.m3u8");
            Assert.True(PlayerLoop.RunUntil(() => player.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.PLAYING, 2));
        }

        [Fact]
        public void TheConferenceScriptRunsItsAnimationsByTheMeetingVideosTime()
        {
            NpcScene.Boot();
            var hall = PrefabFile.Parse(@"
Hall
  : XRBehaviourUnity scriptClassName=Hotfix.Standard.Wigwam.WigwamPlayer ExtralDatas=[@MainPlayer, @PartPlayer, @Pts]
  MainPlayer
    : MediaPlayerCtrl
  PartPlayer
    : MediaPlayerCtrl
  Conference
    : NetworkObject Id=502
    : XRBehaviourUnity scriptClassName=Hotfix.Standard.NPC.Conference.EasyMovieTexturePlayerController ExtralDatas=[@Conference]
  Anims
    : AnimCtrlStore TimeGranularity=0.1
    Dancer
      : Animator
    !Robot
    Host
      : Animator
  !Pts
    : XRBehaviourUnity scriptClassName=Hotfix.Standard.NPC.Conference.PtsController ExtralDatas=[@Anims]").transform;
            // The store's entries are added in code after parsing; each name maps a name used in
            // the var to an object.
            var store = hall.Find("Anims").GetComponent<AnimCtrlStore>();
            GameObject Anim(string name) => hall.Find("Anims/" + name).gameObject;
            store.AnimGos.Add(new AnimGo("Dancer", Anim("Dancer")));
            store.AnimGos.Add(new AnimGo("manMachine", Anim("Robot")));
            // singleMode has no object, because that entry switches single mode and plays no
            // animation; Host's idle is the default.
            store.AnimGos.Add(new AnimGo("singleMode", null));
            store.defaultAnim = new AnimCtrl("idle", Anim("Host"), true, true);
            // Pts is turned on only after the store holds its entries and default.
            hall.Find("Pts").gameObject.SetActive(true);
            hall.GetXRComponent<WigwamPlayer>().Init(WigwamKind.Main);
            var video = hall.Find("MainPlayer").GetComponent<MediaPlayerCtrl>();
            // The meeting stream is loaded into MainPlayer, whose seek position the waits below
            // follow.
            video.Load("https://live.expo.example/meeting.m3u8");
            PlayerLoop.Step();
            // Each ';'-separated entry gives a name, start_pts and end_pts in ms, and is_repeat:
            // singleMode 500–1500, Dancer 1000–3000, manMachine 2000–4000.
            GameServer.Instance.Execute("var 502 usr.sceneani.params name:singleMode,_,start_pts:500,end_pts:1500,is_repeat:0;name:Dancer,_,start_pts:1000,end_pts:3000,is_repeat:0;name:manMachine,_,start_pts:2000,end_pts:4000,is_repeat:1");

            // At waits up to 5 s for the seek position to reach ms; each check lands about 100 ms
            // inside or past an entry's bounds.
            void At(int ms) => Assert.True(PlayerLoop.RunUntil(() => video.GetSeekPosition() >= ms, 5));
            At(600);
            Assert.True(ClientManager.Instance.ForceSingleMode);
            At(1100);
            Assert.True(Anim("Dancer").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Dancer"));
            At(1600);
            Assert.False(ClientManager.Instance.ForceSingleMode);
            At(2100);
            Assert.True(Anim("Robot").activeSelf);
            At(4100);
            // By 4100 manMachine's end has passed, so Robot is hidden again even though the entry
            // repeats.
            Assert.False(Anim("Robot").activeSelf);
        }
    }
}
