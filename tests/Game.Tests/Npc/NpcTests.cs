using System.Collections.Generic;
using System.Linq;
using Baidu.VR;
using Baidu.VR.Zion;
using Baidu.VR.Zion.Global.Event;
using Baidu.VR.Zion.Internal;
using Baidu.VR.Zion.Server;
using Baidu.Zion.Internal.UI;
using Hotfix;
using Hotfix.Standard.NPC;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Npc
{
    public class NpcTests
    {
        // A config NPC as the scene places it: LocalNpc with the NPC id, the model (MoveNPC) with its bubble and
        // name tag, and the patrol markers.
        static GameObject Place(int id, Vector3 at, string markers = "") => PrefabFile.Parse($@"
Npc{id}
  : Transform localPosition={at.x},{at.y},{at.z}
  : XRBehaviourUnity scriptClassName=Hotfix.Standard.NPC.LocalNpc ExtralDatas=[@MoveNPC/Canvas] OtherData={id}
  MoveNPC
    : TeleportEventListener
    : Animator
    BubbleDialog
      : RectTransform
      : ContentSizeFitter
      Panel
        Text
          : RectTransform
          : Text
          : Image
    Canvas
      NameBillboard
        : Image
        Name
          : Text
  UrlCanvas
  MovePosition{markers}");

        /// <summary>
        /// The only Text under BubbleDialog in the Place layout is Panel/Text, so this returns the
        /// bubble's current line.
        /// </summary>
        static string Bubble(GameObject npc) => npc.transform.Find("MoveNPC/BubbleDialog").GetComponentInChildren<Text>().text;

        [Fact]
        public void ConfigNpcsGetTheirBubblesNameSpinPathAndOrca()
        {
            // Boot defaults to the desktop platform.
            NpcScene.Boot();
            var player = Player.Instance.transform;
            var guide = Place(1, new Vector3(0, 0, 30));
            // Two frames pass before the name tag is read, so the NPC component has had them to
            // fill it in.
            PlayerLoop.Step(2);
            Assert.Equal("小度", guide.transform.Find("MoveNPC/Canvas/NameBillboard").GetComponentInChildren<Text>().text);
            guide.transform.Find("MoveNPC").GetComponent<TeleportEventListener>().OnTriggerClick(Teleport.GazeType.RightHand);
            // A click shows one of two lines, so either one is accepted.
            Assert.Contains(Bubble(guide), new[] { "你好，欢迎光临！", "往前走就是会展中心。" });
            PlayerLoop.Run(1);
            // Moving the player to z 31 brings it within one unit of the guide at z 30, which
            // switches the bubble to another line.
            player.position = new Vector3(0, 0, 31);
            PlayerLoop.Run(1);
            Assert.Equal("走近一点，我给你讲讲这里。", Bubble(guide));

            var spin = Place(3, new Vector3(10, 0, 0));
            PlayerLoop.Run(1);
            // Two full seconds have passed since the spinning NPC was placed, and its yaw must
            // then lie between 90 and 110 degrees.
            Assert.InRange(spin.transform.eulerAngles.y, 90, 110);

            // P0 has no Transform, so it sits at the NPC's own spot. The markers are local to Npc2
            // at -10,0,0, so P1 is -6,0,0 in the world and P2 is -6,0,4.
            var patrol = Place(2, new Vector3(-10, 0, 0), "\n    P0\n    P1\n      : Transform localPosition=4,0,0\n    P2\n      : Transform localPosition=4,0,4");
            var walker = patrol.transform.Find("MoveNPC");
            // The second marker's action shows bubble 4 for its reading time (12 / 8 + 2 s) before the walk there.
            Assert.True(PlayerLoop.RunUntil(() => Bubble(patrol) == "我在这里巡逻，有事叫我。", 1));
            // 3.4 s stays just under the 3.5 s reading time, so the walker must still stand at its
            // start.
            Assert.False(PlayerLoop.RunUntil(() => walker.position != new Vector3(-10, 0, 0), 3.4f));
            // The first leg is 4 units and must end within 4 s; the second leg of 4 units must end
            // within 3 s.
            Assert.True(PlayerLoop.RunUntil(() => walker.position == new Vector3(-6, 0, 0), 4));
            Assert.True(PlayerLoop.RunUntil(() => walker.position == new Vector3(-6, 0, 4), 3));
            Assert.True(walker.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("run"));

            // The orca is NPC id 20. Its MoveNPC position is local, relative to Npc20 at y -5.
            var orca = Place(20, new Vector3(0, -5, 0)).transform.Find("MoveNPC");
            PlayerLoop.Step();
            orca.GetComponent<TeleportEventListener>().OnTriggerClick(Teleport.GazeType.LeftHand);
            // A left-hand click starts the swim; 10.5 s later it has stopped, with x between 0 and
            // 19 and y unchanged at 0.
            Assert.True(orca.GetComponent<Animator>().GetBool("isSwimming"));
            PlayerLoop.Run(10.5f);
            Assert.False(orca.GetComponent<Animator>().GetBool("isSwimming"));
            Assert.InRange(orca.localPosition.x, 0, 19);
            Assert.Equal(0, orca.localPosition.y);

            // An entry without bubble dialogs (the key missing or empty) loads with none, and the table with it.
            var table = new Hotfix.Standard.NPCData();
            // Entry 4 lacks the BubbleDialogID key and entry 5 has it empty. Both must parse to an
            // empty list without the whole table failing.
            table.ParseJson("[{\"NpcId\":4,\"AITree\":[]},{\"NpcId\":5,\"BubbleDialogID\":\"\",\"AITree\":[]}]");
            Assert.Empty(table.NonPlayerDatas[4].BubbleDialogID);
            Assert.Empty(table.NonPlayerDatas[5].BubbleDialogID);
        }
    
        [Fact]
        public void WebNpcOpensItsPage_PostersCountVoteAndCancelOnTheirOwnVotes()
        {
            NpcScene.Boot();
            // The vote service is disposed at the end of the test. Its vote ids 7 and 8 start at
            // 41 and 3, and posters 201 and 202 read them.
            using var service = VoteService.Start();
            service.Votes[7] = 41;
            service.Votes[8] = 3;
            HttpProtocol.VoteUrl = service.Url;
            var counts = new Dictionary<int, int>();
            // The handler stores the like count under each id the event reports. It is removed in
            // finally so a later test does not write into this dictionary.
            GetUrl counted = id => counts[id] = XRnpc.GetInstance().intLikeNumber;
            XRnpc.GetLikeNumber += counted;
            try
            {
                // ExtralDatas refers to the object itself and to its Model child, which carries
                // the click listener.
                var web = PrefabFile.Parse("WebNpc\n  : NetworkObject Id=101\n  : XRBehaviourUnity scriptClassName=Hotfix.Standard.NPC.PopoutScreenNpc ExtralDatas=[@., @Model]\n  Model\n    : TeleportEventListener");
                foreach (var id in new[] { 201, 202 })
                    PrefabFile.Parse($"Poster{id}\n  : NetworkObject Id={id}\n  : XRBehaviourUnity scriptClassName=Hotfix.Standard.NPC.PosterNpc ExtralDatas=[@.]");
                // Both posters must report their counts within 2 s of being placed.
                Assert.True(PlayerLoop.RunUntil(() => counts.Count == 2, 2));
                Assert.Equal(41, counts[201]);
                Assert.Equal(3, counts[202]);

                web.transform.Find("Model").GetComponent<TeleportEventListener>().OnTriggerClick(Teleport.GazeType.RightHand);
                PlayerLoop.Step();
                // The click opens exactly one page, and its URL carries a timestamp query.
                Assert.StartsWith("https://expo.example/booth?timestamp=", GameServer.Instance.OpenedPages.Single());

                // A like on poster 201 raises its shown count and the service's id 7 from 41 to
                // 42, leaving id 8 at 3. The cancel then takes both back to 41.
                XRnpc.GetInstance().SendLikeMessage(201);
                Assert.True(PlayerLoop.RunUntil(() => counts[201] == 42, 2));
                Assert.Equal(new[] { 42, 3 }, new[] { service.Votes[7], service.Votes[8] });
                XRnpc.GetInstance().SendCancelLikeMessage(201);
                Assert.True(PlayerLoop.RunUntil(() => counts[201] == 41, 2));
                Assert.Equal(41, service.Votes[7]);
            }
            finally { XRnpc.GetLikeNumber -= counted; }
        }

        [Fact]
        public void TeleportNpcShowsTheNoticeOffItsPlatforms_ElseItsRequestTransfers()
        {
            NpcScene.Boot();
            // The player's capsule is the collider passed with each OnTriggerEnter message.
            var player = Player.Instance.gameObject.AddComponent<CapsuleCollider>();
            // Clearing NPC 301's server variables means the NPC starts with no platform list.
            GameServer.Instance.NpcObjects[301].vars.Clear();
            var npc = PrefabFile.Parse("TransNpc\n  : NetworkObject Id=301\n  : XRBehaviourUnity scriptClassName=Hotfix.Standard.NPC.TransNpc ExtralDatas=[@.]");
            var requests = npc.GetComponent<NetworkObject>().SentRequests;
            PlayerLoop.Step(2);
            // Before the server names its platforms the NPC neither transfers nor shows a notice.
            npc.SendMessage("OnTriggerEnter", player);
            // A false RunUntil proves that no notice appears within one second.
            Assert.False(PlayerLoop.RunUntil(() => Object.FindObjectOfType<CommonRemindWindow>() != null, 1));
            // With the list 1,1,0,0,0 the entry shows the notice and sends no request. With
            // 1,1,1,0,0 the request is sent.
            GameServer.Instance.Execute("var 301 trans_platform_available 1,1,0,0,0");
            PlayerLoop.Step();
            npc.SendMessage("OnTriggerEnter", player);
            CommonRemindWindow notice = null;
            Assert.True(PlayerLoop.RunUntil(() => (notice = Object.FindObjectOfType<CommonRemindWindow>()) != null, 2));
            Assert.Equal("检测到该开发者发布的空间当前仅支持[ANDORID][VR]，\n暂不支持您当前所使用的客户端类型", notice.content.text);
            Assert.Empty(requests);
            notice.confirmBtn.onClick.Invoke();

            GameServer.Instance.Execute("var 301 trans_platform_available 1,1,1,0,0");
            PlayerLoop.Step();
            npc.SendMessage("OnTriggerEnter", player);
            // Single proves the entry sent exactly one request. The client's and the server's
            // current space must then both become the target within 10 s.
            Assert.Equal("#transfer go_chip", requests.Single());
            Assert.True(PlayerLoop.RunUntil(() => DllMain.curSpace == "芯片" && GameServer.Instance.CurrentSpace?.name == "芯片", 10));
        }
    
        // The meeting guide as the scene places it: its trigger opens the hall window (MeetingTrigger).
        static GameObject Guide(int id) => PrefabFile.Parse($"Meeting\n  : XRBehaviourUnity scriptClassName=Hotfix.Standard.UI.Meeting.MeetingTrigger ExtralDatas=[@Guide]\n  Guide\n    : NetworkObject Id={id}\n    : XRBehaviourUnity scriptClassName=Hotfix.Standard.NPC.TransMeetingNpc ExtralDatas=[@Guide]").transform.Find("Guide").gameObject;

        /// <summary>
        /// Counts every MeetingTips clone in the scene, so a tip shown twice would count twice.
        /// </summary>
        static int Tips() => Object.FindObjectsOfType<Transform>().Count(t => t.name == "MeetingTips(Clone)");

        [Fact]
        public void MeetingGuideOpensTheHallWindow_AHallLaterOnIsRefused_TheOpenHallTransfers()
        {
            NpcScene.Boot();
            var player = Player.Instance.gameObject.AddComponent<CapsuleCollider>();
            var guide = Guide(401);
            PlayerLoop.Step(2);
            guide.SendMessage("OnTriggerEnter", player);
            GameObject window = null;
            Assert.True(PlayerLoop.RunUntil(() => (window = GameObject.Find("MeetingPlaceWindow(Clone)")) != null, 2));
            // Hall buttons are keyed by their label; ToDictionary would throw if two halls had the
            // same label.
            var halls = window.transform.Find("Content").Cast<Transform>().ToDictionary(b => b.Find("Text").GetComponent<Text>().text);
            Assert.Equal(new[] { "分会场1", "分会场2" }, halls.Keys);
            Assert.Equal("<color=#FEAB2E>进行中...</color>", halls["分会场1"].Find("TextTime").GetComponent<Text>().text);

            // Choosing hall 2 and confirming gives the not-yet-open tip, while hall 1 sends one
            // transfer request.
            halls["分会场2"].GetComponent<Button>().onClick.Invoke();
            window.GetComponent<CommonRemindWindow>().confirmBtn.onClick.Invoke();
            PlayerLoop.Step(2);
            Assert.Equal("当前会场未到开放时间，请关注官方公布的会议时间", GameObject.Find("MeetingTips(Clone)/Content").GetComponent<Text>().text);
            halls["分会场1"].GetComponent<Button>().onClick.Invoke();
            window.GetComponent<CommonRemindWindow>().confirmBtn.onClick.Invoke();
            Assert.Equal("#transfer branch_1", guide.GetComponent<NetworkObject>().SentRequests.Single());
            Assert.True(PlayerLoop.RunUntil(() => DllMain.curSpace == "分会场1" && GameServer.Instance.CurrentSpace?.name == "分会场1", 10));
        }

        [Fact]
        public void EachRefusedMainHallTransferShowsOneTip()
        {
            NpcScene.Boot();
            var player = Player.Instance.gameObject.AddComponent<CapsuleCollider>();
            var guide = Guide(402);
            PlayerLoop.Step(2);
            // Each round enters, confirms, leaves and waits four frames. The tip count must equal
            // the round number, so each refusal adds exactly one tip.
            for (int i = 1; i <= 2; i++)
            {
                guide.SendMessage("OnTriggerEnter", player);
                GameObject window = null;
                Assert.True(PlayerLoop.RunUntil(() => (window = GameObject.Find("MainMeetingPlaceWindow(Clone)")) != null, 2));
                window.GetComponent<CommonRemindWindow>().confirmBtn.onClick.Invoke();
                guide.SendMessage("OnTriggerExit", player);
                PlayerLoop.Step(4);
                Assert.Equal(i, Tips());
            }
        }
    }
}
