/*
 * Places the exhibit prefabs and walks a visitor through each one: the art story's triggers and
 * cup choice, the bottling tour's three stations, the four World Congress halls, and a portal for
 * a logged-in visitor and for a guest. The hall and screen-style props keep their status on the
 * in-process GameServer, so those tests start it first. The portal tests boot the whole program
 * into BigWorld, because the portal changes scene and space. Assertions poll with Until, or step
 * the loop where a change is expected only on the next frame.
 */
using System.Linq;
using Baidu.VR.Zion.Global.Event;
using Baidu.VR.Zion.Server;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Game.Tests.Props.PropsScene;

namespace Game.Tests.Props
{
    // The art show's story (GarroRel), the bottling tour (PritaLor), the World Congress halls, the portals.
    public class ExhibitTests
    {
        /// <summary>
        /// The "ICONS" line is a placeholder. Replacing it with indented icon lines that end in a
        /// newline puts those icons under GuideCup and leaves GuideFan at the top level with its
        /// single Icon. Each EventTrigger's OtherData names the event that its trigger raises.
        /// </summary>
        const string Story = @"
GarroRel
  : XRBehaviourUnity scriptClassName=Hotfix.Custom.GarroRel.GarroRel ExtralDatas=[@Sky, @Sand, @Start, @Intro, @Intro/Font, @Select, @Select/Cup, @Select/Fan, @GuideCup, @GuideFan, @Pics, @End, @End/Cup, @End/Fan, @Intro/Audio]
  Sky
    : MeshRenderer
  Sand
    : MeshRenderer
  Start
  Intro
    : Animator
    Font
      : Animator
    Audio
  Select
    : Animator
    Cup
      : MeshRenderer
      : BoxCollider
      : TeleportEventListener
    Fan
      : MeshRenderer
      : BoxCollider
      : TeleportEventListener
  GuideCup
ICONS  GuideFan
    Icon
      : MeshRenderer
      : BoxCollider
      : XRBehaviourUnity scriptClassName=Hotfix.Custom.GarroRel.GuideIcon
  Pics
    Pic
      : BoxCollider
      : XRBehaviourUnity scriptClassName=Hotfix.Custom.GarroRel.PicEffect
      Trigger
        : MeshRenderer
  End
    Cup
      : TeleportEventListener
    Fan
      : TeleportEventListener
  Triggers
    Enter
      : XRBehaviourUnity scriptClassName=Hotfix.Custom.GarroRel.EventTrigger OtherData=EnterTrigger
    Choose
      : XRBehaviourUnity scriptClassName=Hotfix.Custom.GarroRel.EventTrigger OtherData=ChooseCupFanTrigger
    End
      : XRBehaviourUnity scriptClassName=Hotfix.Custom.GarroRel.EventTrigger OtherData=EndTrigger";

        /// <summary>
        /// Shown uses activeInHierarchy, so an object counts as hidden when any of its parents is.
        /// Collides reads Collider.enabled and fails if the object has no Collider.
        /// </summary>
        static bool Shown(Transform t, string path) => t.Find(path).gameObject.activeInHierarchy;
        static bool Collides(Transform t, string path) => t.Find(path).GetComponent<Collider>().enabled;

        [Fact]
        public void TheArtShowsFourSteps_TriggersAndTheCupChoiceLeadTheVisitorThrough()
        {
            PlayerLoop.Reset();
            // Logs starts recording before the show is placed, so its start-up lines are captured,
            // and it unhooks itself on the next Reset.
            var logs = Logs();
            // Builds five icons, Icon0 to Icon4, each with a renderer, a collider and a GuideIcon
            // script, indented to sit under GuideCup.
            var icons = string.Concat(Enumerable.Range(0, 5).Select(i => $"    Icon{i}\n      : MeshRenderer\n      : BoxCollider\n      : XRBehaviourUnity scriptClassName=Hotfix.Custom.GarroRel.GuideIcon\n"));
            var show = Place(Story.Replace("ICONS", icons));
            var intro = show.Find("Intro").GetComponent<Animator>();
            Assert.False(intro.enabled);
            Assert.False(Shown(show, "Select"));
            Enter(show.Find("Triggers/Choose"));
            PlayerLoop.Step(2);
            // Choose has no effect before Enter, so the steps only run in order.
            Assert.False(Shown(show, "Select"));

            Enter(show.Find("Triggers/Enter"));
            Assert.True(Until(() => intro.enabled, 1));
            // The intro's animation runs its states; the audio comes in late in "Write", the intro goes at the end of "Shader".
            intro.Play("Write");
            PlayerLoop.Run(0.5f);
            // Half a run into "Write" the audio is still hidden, which shows that it comes in late
            // rather than at the start.
            Assert.False(Shown(show, "Intro/Audio"));
            Assert.True(Until(() => Shown(show, "Intro/Audio"), 1));
            intro.Play("Shader");
            Assert.True(Until(() => !Shown(show, "Intro") && Shown(show, "End"), 2));

            Enter(show.Find("Triggers/Choose"));
            Assert.True(Until(() => Shown(show, "Select"), 1));
            var sky = show.Find("Sky").GetComponent<Renderer>().material;
            // While Select is up, the sky's red channel falls below 0.4, and it is back above 0.9
            // once the choice is made.
            Assert.True(Until(() => sky.color.r < 0.4f, 2));
            // The cup is clicked first. The Fan click right after it does not change the choice:
            // Fan ends hidden, and GuideCup, not GuideFan, is shown.
            Click(show.Find("Select/Cup"));
            Click(show.Find("Select/Fan"));
            Assert.True(Until(() => !Shown(show, "Select"), 5));
            Assert.False(show.Find("Select/Fan").gameObject.activeSelf);
            Assert.True(Shown(show, "GuideCup") && !Shown(show, "GuideFan"));
            // At first only icons 0 to 2 of the guide collide.
            Assert.Equal(new[] { true, true, true, false, false }, Enumerable.Range(0, 5).Select(i => Collides(show, "GuideCup/Icon" + i)));
            Assert.True(Collides(show, "Pics/Pic"));
            Assert.True(sky.color.r > 0.9f);
            Enter(show.Find("GuideCup/Icon2"));
            // After the visitor enters Icon2, icons 2 to 4 collide and icons 0 and 1 no longer do.
            Assert.Equal(new[] { false, false, true, true, true }, Enumerable.Range(0, 5).Select(i => Collides(show, "GuideCup/Icon" + i)));

            Click(show.Find("End/Cup"));
            // Clicking End/Cup hides it and shows End/Fan in its place.
            Assert.True(show.Find("End/Fan").gameObject.activeSelf && !show.Find("End/Cup").gameObject.activeSelf);
            Enter(show.Find("Triggers/End"));
            // The end of the story is checked only through its log line.
            Assert.True(Until(() => logs.Contains("GarroRel End"), 1));
        }

        [Fact]
        public void TheBottlingTourTakesGlassThenBottleThenSeal()
        {
            PlayerLoop.Reset();
            // There are 21 bottle animators, B0 to B20. The text after them adds pro_pz01 at a
            // deeper indent, which places it under B20, with the hidden Yxh_pingzi7 inside it.
            var bottles = string.Concat(Enumerable.Range(0, 21).Select(i => $"    B{i}\n      : Animator\n"));
            // Each station has its own source, a hidden arrow (robot_jt) and a clickable Mod whose
            // clip path is built from the station name.
            string Station(string name) => $"  {name}\n    : AudioSource\n    !robot_jt\n    Mod\n      : Animator\n      : AudioSource clip=Audio/{name}\n      : TeleportEventListener\n";
            // The 21 bottle references come first in ExtralDatas, followed by Bubble, the three
            // station Mods with Ring between them, the tour itself and Narrator.
            var slots = string.Join(", ", Enumerable.Range(0, 21).Select(i => "@Bottles/B" + i));
            var tour = Place($@"
PritaLor
  : AudioSource
  : XRBehaviourUnity scriptClassName=Hotfix.Custom.PritaLor.PritaLor ExtralDatas=[{slots}, @Bubble, @Glass/Mod, @Ring, @Bottle/Mod, @Seal/Mod, @., @Narrator]
  Bottles
{bottles}      pro_pz01
        !Yxh_pingzi7
  Bubble
    : Animator
  Ring
    : Animator
{Station("Glass")}{Station("Bottle")}{Station("Seal")}  Narrator
    : AudioSource clip=Audio/narration
  milkball2_visible
  milkball3_visible
  bottle_straw");
            bool Arrow(string station) => tour.Find(station + "/robot_jt").gameObject.activeSelf;
            Animator Anim(string path) => tour.Find(path).GetComponent<Animator>();

            Assert.True(Until(() => Arrow("Glass"), 1));
            Assert.False(tour.Find("milkball2_visible").gameObject.activeSelf);
            // A Bottle click before Glass is ignored: its arrow does not appear even after two
            // steps.
            Click(tour.Find("Bottle/Mod"));
            PlayerLoop.Step(2);
            Assert.False(Arrow("Bottle"));

            // The glass station hides its arrow, shows milkball2_visible, starts the Bubble clip,
            // moves bottle B3 and then points the arrow at Bottle.
            Click(tour.Find("Glass/Mod"));
            Assert.False(Arrow("Glass"));
            Assert.True(tour.Find("milkball2_visible").gameObject.activeSelf);
            Assert.True(Anim("Bubble").GetCurrentAnimatorStateInfo(0).IsName("Take 001"));
            Assert.True(Until(() => Arrow("Bottle"), 1));
            Assert.True(Anim("Bottles/B3").GetCurrentAnimatorStateInfo(0).IsName("bottle_move3"));

            Click(tour.Find("Bottle/Mod"));
            Assert.True(Anim("Ring").enabled);
            // The bottle station enables Ring and plays filling on layer 1 of B7.
            Assert.True(Anim("Bottles/B7").GetCurrentAnimatorStateInfo(1).IsName("filling"));
            Assert.True(Until(() => Arrow("Seal"), 1));

            Click(tour.Find("Seal/Mod"));
            Assert.False(Arrow("Seal"));
            // Sealing plays on layer 2 of the last bottle and also shows its Yxh_pingzi7 cap.
            Assert.True(Until(() => Anim("Bottles/B20").GetCurrentAnimatorStateInfo(2).IsName("seal"), 5));
            Assert.True(tour.Find("Bottles/B20/pro_pz01/Yxh_pingzi7").gameObject.activeSelf);
            Assert.True(Anim("Seal/Mod").GetCurrentAnimatorStateInfo(0).IsName("seal"));
        }

        [Fact]
        public void EachHallPlaysOnItsTriggerAndButtons_AndFollowsTheSharedStatus()
        {
            PlayerLoop.Reset();
            // The hall objects carry NetworkCustomStatus ids 801 to 804, which the server records
            // in Props.statuses.
            GameServer.Start();
            var halls = Place(@"
Halls
  : AnimatorManager
  StartPoint
  XinPian
    : NetworkCustomStatus Id=801
    : XRBehaviourUnity scriptClassName=Hotfix.Custom.WorldCongress.XinPian ExtralDatas=[@XinPian/Video, @XinPian/RenZhi, @XinPian/GanZhi, @XinPian/DaNao, @XinPian/Brain]
    Video
      : XinpianVideoController
    RenZhi
      : TeleportEventListener
    GanZhi
      : TeleportEventListener
    DaNao
      : TeleportEventListener
    Brain
      : baidu_danao_controller
    Trigger
      : XRBehaviourUnity scriptClassName=Hotfix.Custom.WorldCongress.WorldCongressEventTrigger OtherData=StartXinPianAnimTrigger
  YouYongGuan
    : NetworkCustomStatus Id=802
    : XRBehaviourUnity scriptClassName=Hotfix.Custom.WorldCongress.YouYongGuan ExtralDatas=[@YouYongGuan/Diver]
    Diver
      : baidu_renwu1_controller
    Trigger
      : XRBehaviourUnity scriptClassName=Hotfix.Custom.WorldCongress.WorldCongressEventTrigger OtherData=StartYouYongGuanAnimTrigger
  ZhinengJiaJu
    : NetworkCustomStatus Id=803
    : XRBehaviourUnity scriptClassName=Hotfix.Custom.WorldCongress.ZhinengJiaJu ExtralDatas=[@ZhinengJiaJu/Girl, @ZhinengJiaJu/Rest, @ZhinengJiaJu/Study, @ZhinengJiaJu/Recreation, @ZhinengJiaJu/GetUp]
    Girl
      : baidu_renwu2_controller
    Rest
      : TeleportEventListener
    Study
      : TeleportEventListener
    Recreation
      : TeleportEventListener
    GetUp
      : TeleportEventListener
  WurenChe
    : NetworkCustomStatus Id=804
    : XRBehaviourUnity scriptClassName=Hotfix.Custom.WorldCongress.WurenChe ExtralDatas=[@WurenChe/Root/Car, @WurenChe/Intelligent, @WurenChe/Time, @WurenChe/Social, @WurenChe/Guide, @WurenChe/ChuXing, @WurenChe/Root]
    Root
      Car
        : baidu_wurenche_alpha_controller
    Intelligent
      : TeleportEventListener
    Time
      : TeleportEventListener
    Social
      : TeleportEventListener
    Guide
      : baidu_renwu3_controller
    ChuXing
      : TeleportEventListener
    Controller
      : XRBehaviourUnity scriptClassName=Hotfix.Custom.WorldCongress.WurenCheController");
            var animators = halls.GetComponent<AnimatorManager>();
            // Reads LastAction from the HallController on the object; it is null before any action
            // has been played there.
            string Last(string path) => halls.Find(path).GetComponent<HallController>().LastAction;

            Assert.False(halls.Find("XinPian/Video").GetComponent<XinpianVideoController>().Playing);
            Enter(halls.Find("XinPian/Trigger"));
            Assert.True(halls.Find("XinPian/Video").GetComponent<XinpianVideoController>().Playing);
            // The brain plays GanZhiJiShu at once, but status 801 on the server only changes after
            // a further step.
            Click(halls.Find("XinPian/GanZhi"));
            Assert.Equal("GanZhiJiShu", Last("XinPian/Brain"));
            PlayerLoop.Step();
            Assert.Equal("GanZhiJiShu", GameServer.Instance.Props.statuses[801]);

            Assert.Null(Last("YouYongGuan/Diver"));
            // The XinPian trigger leaves the diver alone; only its own hall's trigger sets Diving.
            Enter(halls.Find("XinPian/Trigger"));
            Assert.Null(Last("YouYongGuan/Diver"));
            Enter(halls.Find("YouYongGuan/Trigger"));
            Assert.Equal("Diving", Last("YouYongGuan/Diver"));

            Click(halls.Find("ZhinengJiaJu/Study"));
            Assert.Equal("Study", Last("ZhinengJiaJu/Girl"));
            PlayerLoop.Step();
            // After a step, the shared AnimatorManager and status 803 both hold the hall's action.
            Assert.Equal("Study", animators.CurStatus);
            Assert.Equal("Study", GameServer.Instance.Props.statuses[803]);

            Assert.True(halls.Find("WurenChe/Root").gameObject.activeSelf);
            Click(halls.Find("WurenChe/Time"));
            Assert.Equal("TimeFreedom", Last("WurenChe/Root/Car"));
            Click(halls.Find("WurenChe/ChuXing"));
            Assert.Equal("ChuXing", Last("WurenChe/Guide"));
            PlayerLoop.Step();
            // The car's TimeFreedom becomes the shared status; the guide's later ChuXing does not
            // replace it.
            Assert.Equal("TimeFreedom", animators.CurStatus);

            // Another visitor's click in each hall reaches this client's animators.
            foreach (var id in new[] { 801, 802, 803, 804 })
            {
                // The command sets hall id's status as user 1002; for example, id 802 becomes
                // "state802", and one step later CurStatus shows it.
                GameServer.Instance.Execute($"as 1002 status {id} state{id}");
                PlayerLoop.Step();
                Assert.Equal("state" + id, animators.CurStatus);
            }
        }

        /// <summary>
        /// The portal is a trigger collider whose SceneChangePoint starts with Effect hidden. Its
        /// OtherData is the space name that the arrival check compares against.
        /// </summary>
        const string Portal = @"
Portal
  : BoxCollider isTrigger=true
  : XRBehaviourUnity scriptClassName=Hotfix.Custom.SceneChangePoint ExtralDatas=[@Effect, @Scenery, @Effect2] OtherData=芯片
  !Effect
  Scenery
  Effect2
    Camera
      : Camera";

        [Fact]
        public void APortalTakesTheVisitorIntoItsSpace()
        {
            // Boot starts the full program into BigWorld, because the portal's scene change needs
            // the running client and the server.
            Boot();
            var portal = Place(Portal);
            Enter(portal);
            Assert.True(portal.Find("Effect").gameObject.activeSelf);
            PlayerLoop.Run(4.2f);
            Assert.False(portal.Find("Scenery").gameObject.activeSelf);
            // The Effect2 clone ends up parented under ThirdCamera.
            Assert.Equal("ThirdCamera", GameObject.Find("Effect2(Clone)").transform.parent.name);
            // Arrival means both the XinPian scene is active and the server's current space has
            // the portal's name.
            Assert.True(Until(() => SceneManager.GetActiveScene().name == "XinPian" && GameServer.Instance.CurrentSpace?.name == "芯片", 15));
        }

        [Fact]
        public void AGuestAtAPortalIsAskedToLogIn()
        {
            BootGuest();
            var portal = Place(Portal);
            Enter(portal);
            // Dialog waits for the first visible remind window.
            var dialog = Dialog();
            Assert.Equal("探索邀请", dialog.title.text);
            // For a guest the portal effect stays off, and after the wait the scene is still
            // BigWorld.
            Assert.False(portal.Find("Effect").gameObject.activeSelf);
            PlayerLoop.Run(8);
            Assert.Equal("BigWorld", SceneManager.GetActiveScene().name);
        }
    }
}
