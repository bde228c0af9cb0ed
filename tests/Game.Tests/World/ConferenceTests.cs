using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Baidu.VR;
using Baidu.VR.Zion;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using Baidu.VR.Zion.Server;
using com.ootii.Messages;
using Hotfix;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.World.WorldScenes;

namespace Game.Tests.World
{
    // The conference hall (the ConferenceHall scene holds WigwamController, its seats, stage and fly route, the meeting
    // screen relaying the conference script to PtsController), entered from the big world through the game server.
    public class ConferenceTests
    {
        // The hall as its scene holds it, the store's animation lists included.
        static readonly string Hall = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "World", "Scenes", "ConferenceHall.prefab"));

        // The meeting starts on the screen, and the screen's object receives the conference script (ms of the video).
        static void Meeting(string script)
        {
            var screen = GameObject.Find("Hall/Screen");
            screen.GetComponent<MediaPlayerCtrl>().Load("http://127.0.0.1:8600/meeting/live.flv");
            var info = new MapObjectInfo();
            info.Object.Pool.AllVars["usr.sceneani.params"] = new VarObj { Var = script };
            screen.GetComponent<NetworkObject>().ReceiveData(info, 0);
        }

        static Transform Find(string path) => GameObject.Find(path).transform;
        static Vector3 Rig => Player.Instance.transform.position;

        IEnumerator Other() { while (true) { othersTicks++; yield return null; } }
        int othersTicks;

        [Fact]
        public void PlayersTakeSeats_TheScriptRunsImmersionFlightsAndTheForcedLeave_AnEarlyConfirmStopsTheCountdown()
        {
            Start(null, null);
            Holds("ConferenceHall", Hall);
            Holds("ConferenceHallLoading", "Loading\n  : XRBehaviourUnity scriptClassName=Hotfix.Standard.ConferenceHallLoading");
            var leaves = new List<string>();
            MessageDispatcher.AddListener("BCP", m => leaves.Add(((SyncObject)m.Data).cmd), true);
            Enter("主会场");
            PlayerLoop.Step(2);
            Assert.True(DllMain.isExitWigwam);
            Assert.True(ClientManager.Instance.GetRtcManager().InConference);
            Assert.Equal(Find("Hall/Seats/Seat0").position, Rig);
            Assert.Equal(GameServer.Instance.CurrentSpace, GameServer.Instance.Conference);

            // Two players join and take seats 2 and 3 (slots 1 and 2, their billboards hidden); the first leaves.
            Assert.Equal("小度同学 sits on seat 2 of 主会场", GameServer.Instance.Execute("as 1002 join"));
            GameServer.Instance.Execute("as 1003 join");
            PlayerLoop.Step(2);
            var seat1 = Find("Hall/Seats/Seat1").Find("Billboard").gameObject;
            Assert.Equal(Find("Hall/Seats/Seat1").position, GameObject.Find("Avatar 小度同学").transform.position);
            Assert.Equal(Find("Hall/Seats/Seat2").position, GameObject.Find("Avatar 会场嘉宾").transform.position);
            Assert.False(seat1.activeSelf);
            PlayerLoop.Run(5);
            Assert.True(GameObject.Find("Avatar 会场嘉宾/Model").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("sit_down_2"));
            GameServer.Instance.Execute("as 1002 leave");
            PlayerLoop.Step(2);
            Assert.True(seat1.activeSelf);
            Assert.Null(GameObject.Find("Avatar 小度同学"));

            // The script: immersive 1–3 s, back to the seat at 3.5 s, the flight at 4.5 s and again at 8 s, the end at 12 s.
            Meeting("name:singleMode,_,start_pts:1000,end_pts:3000,is_repeat:0;name:meetingMode,_,start_pts:3500,end_pts:4000,is_repeat:0;" +
                "name:flyingMode,_,start_pts:4500,end_pts:5000,is_repeat:0;name:flyingMode,_,start_pts:8000,end_pts:8500,is_repeat:0;" +
                "name:leaveConference,_,start_pts:12000,end_pts:12500,is_repeat:0");
            var seat = Rig;
            var rtc = ClientManager.Instance.GetRtcClient();
            Assert.True(Until(() => Rig == Find("Hall/SingleMain").position, 2));
            Assert.False(rtc.NearVolumeEnabled || rtc.BGMEnabled);
            Assert.True(Until(() => Rig == seat, 3));
            Assert.True(rtc.NearVolumeEnabled && rtc.BGMEnabled);
            var flights = new List<string>();
            Until(() => false, 8, () => Note(flights, Rig == Find("Hall/FlyFrom").position ? "from" : Rig == Find("Hall/FlyTo").position ? "to" : null));
            Assert.Equal(new[] { "from", "to", "from", "to" }, flights);

            // The leave: a 15 s countdown window, then "#leaveScn" by BCP; the hall is left for the big world.
            var dialog = Dialog(2);
            Assert.Contains("<b> 15 </b></color>秒后自动离开会场", dialog.content.text);
            PlayerLoop.Run(5.5f);
            Assert.Contains("<b> 10 </b>", dialog.content.text);
            Assert.True(Until(() => leaves.Count == 1, 11));
            Assert.True(Until(() => Scene() == "BigWorld", 10));
            Assert.False(ClientManager.Instance.GetRtcManager().InConference);
            Assert.True(GlobalData.Instance.Me.Avatar.gameObject.activeSelf);

            // Again, confirmed at once: one leave, and the countdown stops with it; others' coroutines keep running.
            CoroutineZion.Instance.StartCoroutine(Other());
            Enter("主会场");
            Meeting("name:leaveConference,_,start_pts:500,end_pts:1000,is_repeat:0");
            Dialog(3).confirmBtn.onClick.Invoke();
            Assert.True(Until(() => Scene() == "BigWorld", 10));
            PlayerLoop.Run(16);
            Assert.Equal(2, leaves.Count);
            int ticks = othersTicks;
            PlayerLoop.Step(2);
            Assert.Equal(ticks + 2, othersTicks);

            // Left by the return to the spawn point: the conference ends too (its HUD goes, the own avatar shows again).
            Enter("主会场");
            PlayerLoop.Step(2);
            DllMain.ResetScene();
            Dialog(3).confirmBtn.onClick.Invoke();
            Assert.True(Until(() => Scene() == "BigWorld", 10));
            Assert.False(ClientManager.Instance.GetRtcManager().InConference);
            Assert.True(GlobalData.Instance.Me.Avatar.gameObject.activeSelf && GameObject.Find("WigwamMain(Clone)") == null);
        }
    }
}
