/*
 * Builds small scenes from prefab text and drives the big world's props through clicks, enters,
 * exits and timed player-loop runs. Car, Deer and Tree return indented fragments that the first
 * test splices into one park scene, and Playing reads an Animator's current state on layer 0. Each
 * test starts with Boot and places its objects with Place; Window polls for an active remind
 * window by its title. The checks within a test run in order, since later steps depend on the
 * state earlier ones left, such as a tree that is gone once its apple is eaten.
 */
using System.IO;
using System.Linq;
using Baidu.VR;
using Baidu.VR.Zion;
using Baidu.VR.Zion.Global;
using Baidu.VR.Zion.Global.Event;
using Baidu.VR.Zion.Server;
using Baidu.Zion.Internal.UI;
using Hotfix.Core;
using Hotfix.Standard.BigWorld.DeerApple;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.Props.PropsScene;

namespace Game.Tests.Props
{
    // The big world's props: animals, Apollo cars, the deer and the apples, the headset booth, the greeters.
    public class BigWorldPropTests
    {
        /// <summary>
        /// Each car stands at the given x and 60 along z, with an audio source and TTS that a click
        /// starts.
        /// </summary>
        static string Car(string name, string x) => $@"
  {name}
    : Transform localPosition={x},0,60
    : AudioSource
    : AudioTTS
    : TeleportEventListener
    : XRBehaviourUnity scriptClassName=Hotfix.Standard.BigWorld.Apollo.Apollo_Driverless";

        /// <summary>
        /// The lines are indented for a top-level child; the caller deepens them one level to nest
        /// the deer.
        /// </summary>
        static string Deer(string name, string at) => $@"
  {name}
    : Transform localPosition={at}
    : Animator
    : Rigidbody
    : BoxCollider
    : XRBehaviourUnity scriptClassName=Hotfix.Standard.BigWorld.DeerApple.Deer OtherData=10";

        /// <summary>
        /// The tree passes itself and its apple to AppleFall; the apple hangs 3 units up and stays
        /// kinematic until the tree is clicked.
        /// </summary>
        static string Tree(string name, string at) => $@"
  {name}
    : Transform localPosition={at}
    : TeleportEventListener
    : XRBehaviourUnity scriptClassName=Hotfix.Standard.BigWorld.DeerApple.AppleFall ExtralDatas=[@{name}, @{name}/Apple]
    Apple
      : Transform localPosition=0,3,0
      : Rigidbody isKinematic=true";

        static bool Playing(Transform t, string state) => t.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName(state);

        [Fact]
        public void AnAnimalWanders_ApolloCarsDriveTheirPathAndTalkWhenClicked_AnAppleBringsTheNearestDeer()
        {
            Boot();
            // The Replace calls push each deer fragment two spaces deeper, so Near and Far become
            // children of DeerManage, matching its @DeerManage/Near and @DeerManage/Far
            // references.
            var park = Place(@"
Park
  Fox
    : Transform localPosition=-50,0,-50
    : Animator
    : XRBehaviourUnity scriptClassName=Hotfix.Standard.BigWorld.AnimalAI.AnimalAI OtherData=2
  Car
    : XRBehaviourUnity scriptClassName=Hotfix.Standard.BigWorld.Apollo.Apollo_Car ExtralDatas=[@Car] ExtralDataNames=[0] OtherData=ApolloPath01"
                + Car("Driverless1", "10") + Car("Driverless2", "20") + @"
  DeerManage
    : XRBehaviourUnity scriptClassName=Hotfix.Standard.BigWorld.DeerApple.DeerManage ExtralDatas=[@DeerManage/Near, @DeerManage/Far]"
                + Deer("Near", "100,0,8").Replace("\n  ", "\n    ") + Deer("Far", "100,0,60").Replace("\n  ", "\n    ")
                + Tree("Tree1", "100,0,0") + Tree("Tree2", "100,0,70") + @"
  Seat
    : XRBehaviourUnity scriptClassName=Hotfix.Standard.BigWorld.Apollo.Apollo_YunDaiJia ExtralDatas=[@Seat/Video, @Seat/Anchor, @Seat/Sit, @Seat/Stand]
    Video
      : VideoPlayer
      : NetworkObject Id=951
    Anchor
      : Transform localPosition=-20,0,5 localRotation=0,90,0
    Sit
      : TeleportEventListener
    Stand
      : TeleportEventListener");
            var fox = park.Find("Fox");
            var car = park.Find("Car");
            PlayerLoop.Run(7.5f);
            var moved = Vector3.Distance(fox.position, new Vector3(-50, 0, -50));
            // The fox has left its start but has gone no further than 7.1 units in 7.5 s.
            Assert.InRange(moved, 0.5f, 7.1f);
            Assert.True(Playing(fox, "run") || Playing(fox, "idle"));
            // The car following ApolloPath01 reaches (30, 0, 0) after 7.5 s and (30, 0, 30) after
            // another 7.5 s.
            Assert.True(Vector3.Distance(new Vector3(30, 0, 0), car.position) < 0.5f, car.position.ToString());
            PlayerLoop.Run(7.5f);
            Assert.True(Vector3.Distance(new Vector3(30, 0, 30), car.position) < 0.5f, car.position.ToString());

            AudioSource Voice(string name) => park.Find(name).GetComponent<AudioSource>();
            Click(park.Find("Driverless1"));
            Assert.True(Voice("Driverless1").isPlaying);
            // Clicking the second car silences the first, so only one car talks at a time.
            Click(park.Find("Driverless2"));
            Assert.False(Voice("Driverless1").isPlaying);
            Assert.True(Voice("Driverless2").isPlaying && park.Find("Driverless2").GetComponent<AudioTTS>().IsPlaying);

            var near = park.Find("DeerManage/Near");
            var far = park.Find("DeerManage/Far");
            // Tree1 at (100, 0, 0) is 8 units from Near at (100, 0, 8) and 60 from Far, so Near
            // comes to eat; Tree2 at (100, 0, 70) is then 10 from Far.
            Click(park.Find("Tree1"));
            Assert.False(park.Find("Tree1/Apple").GetComponent<Rigidbody>().isKinematic);
            Assert.True(Until(() => Playing(near, "chi"), 10));
            // Once the apple is eaten, the tree is gone, and Near ends within 2.5 units of the
            // apple's spot at (100, 3, 0).
            Assert.True(park.Find("Tree1") == null);
            Assert.True(Vector3.Distance(near.position, new Vector3(100, 3, 0)) <= 2.5f);
            Click(park.Find("Tree2"));
            Assert.True(Until(() => Playing(far, "chi"), 10));
            // Both deer are still in the manager's list after eating.
            Assert.Equal(2, park.Find("DeerManage").GetXRComponent<DeerManage>().deerList.Count);

            // The car seat: sitting faces the player as the seat faces and plays the promo of its media vars.
            GameServer.Instance.Execute("var 951 usr.media.type video usr.media.uri https://cdn.expo.example/car.mp4");
            // Two steps let the media vars set on network object 951 reach the seat's video.
            PlayerLoop.Step(2);
            Click(park.Find("Seat/Sit"));
            // Sitting moves the feet to the Anchor at (-20, 0, 5); the Anchor's 90° yaw turns
            // forward from +z to +x, which the next assertion checks.
            Assert.Equal(new Vector3(-20, 0, 5), Player.Instance.feetPositionGuess);
            Assert.True(Vector3.Distance(Vector3.right, Player.Instance.trackingOriginTransform.forward) < 0.01f);
            Assert.True(park.Find("Seat/Video").GetComponent<UnityEngine.Video.VideoPlayer>().isPlaying);
        }

        /// <summary>
        /// Returns null when no active window with that title appears before Until gives up.
        /// </summary>
        static CommonRemindWindow Window(string title) =>
            Until(() => Object.FindObjectsOfType<CommonRemindWindow>().Any(w => w.gameObject.activeInHierarchy && w.title.text == title))
                ? Object.FindObjectsOfType<CommonRemindWindow>().First(w => w.gameObject.activeInHierarchy && w.title.text == title) : null;

        [Fact]
        public void TheBoothCountsDownToACouponOnce_TheGreetersReactToTheVisitor()
        {
            Boot();
            var booth = Place(File.ReadAllText(Path.Combine(System.AppContext.BaseDirectory, "Props", "Scenes", "Booth.prefab")));
            // The booth runs twice: the first countdown grants one coupon with static id 3002, and
            // the second reports that none are left while the bag still holds one.
            foreach (var (result, coupons) in new[] { ("恭喜获得小度主动降噪耳机超值优惠券！\n快去背包查看吧！", 1), ("抱歉，没有更多优惠券了。", 1) })
            {
                Enter(booth);
                Window("小度好心情补给站").confirmBtn.onClick.Invoke();
                var charging = Window("充电中");
                Assert.True(booth.Find("Audio").GetComponent<AudioSource>().isPlaying);
                Assert.EndsWith("(5)", charging.content.text);
                // After 2.1 s, the countdown has gone from (5) to (3).
                PlayerLoop.Run(2.1f);
                Assert.EndsWith("(3)", charging.content.text);
                var done = Window("充电完成，解锁彩蛋！");
                Assert.Equal(result, done.content.text);
                Assert.Equal(coupons, ClientManager.Instance.Package.Values.Count(i => i.nStaticId == 3002u));
                done.confirmBtn.onClick.Invoke();
                Exit(booth);
                PlayerLoop.Step();
            }

            var greeters = Place(@"
Greeters
  XiaoDu
    : XRBehaviourUnity scriptClassName=Hotfix.Evbetec.XiaoDuController ExtralDatas=[@XiaoDu/Tip, @XiaoDu/Robot]
    !Tip
      Text
        : Text
    Robot
      : xiaodu_jiqiren_controller
  Xiaohesang
    : XRBehaviourUnity scriptClassName=Hotfix.Evbetec.Xiaohesang ExtralDatas=[@Xiaohesang/Body, @Xiaohesang/Panel]
    Body
      : Animator
    !Panel
  Hi
    : XRBehaviourUnity scriptClassName=Hotfix.Custom.NpcHi ExtralDatas=[@Hi/Npc] OtherData=wave
    Npc
      : Transform localPosition=5,0,5
      : Animator
  SpiderMan
    : XRBehaviourUnity scriptClassName=Hotfix.Standard.NPC.NPCSpiderMan ExtralDatas=[@SpiderMan/Body, @SpiderMan/Name, @SpiderMan/Bubble] OtherData=dance
    Body
      : Animator
    Name
    Bubble");
            // Entering each greeter in turn triggers its reaction to the visitor.
            foreach (var name in new[] { "XiaoDu", "Xiaohesang", "Hi", "SpiderMan" }) Enter(greeters.Find(name));
            var tip = greeters.Find("XiaoDu/Tip/Text").GetComponent<Text>().text;
            Assert.True(greeters.Find("XiaoDu/Tip").gameObject.activeSelf);
            // The robot's last action depends on the tip shown: Zhishifangxiang for tips beginning
            // with either listed prefix, otherwise Dazhaohu.
            Assert.Equal(tip.StartsWith("树林") || tip.StartsWith("这里好神奇") ? "Zhishifangxiang" : "Dazhaohu",
                greeters.Find("XiaoDu/Robot").GetComponent<xiaodu_jiqiren_controller>().LastAction);
            Assert.True(greeters.Find("Xiaohesang/Panel").gameObject.activeSelf);
            Assert.True(greeters.Find("Xiaohesang/Body").GetComponent<Animator>().GetBool("hello"));
            var npc = greeters.Find("Hi/Npc");
            Assert.True(Playing(npc, "wave"));
            // After one more step, the waving NPC faces the player's head in the horizontal plane
            // to within 1°.
            PlayerLoop.Step();
            var toHead = Player.Instance.hmdTransform.position - npc.position;
            Assert.True(Vector3.Angle(npc.forward, new Vector3(toHead.x, 0, toHead.z)) < 1);

            // Leaving hides XiaoDu's tip and Xiaohesang's panel and clears the hello flag.
            foreach (var name in new[] { "XiaoDu", "Xiaohesang" }) Exit(greeters.Find(name));
            Assert.False(greeters.Find("XiaoDu/Tip").gameObject.activeSelf || greeters.Find("Xiaohesang/Panel").gameObject.activeSelf);
            Assert.False(greeters.Find("Xiaohesang/Body").GetComponent<Animator>().GetBool("hello"));
            // The spider-man dances 4 s after the visitor came, its name and bubble hidden meanwhile.
            PlayerLoop.Run(4.1f);
            Assert.True(Playing(greeters.Find("SpiderMan/Body"), "dance"));
            Assert.False(greeters.Find("SpiderMan/Name").gameObject.activeSelf || greeters.Find("SpiderMan/Bubble").gameObject.activeSelf);
        }
    }
}
