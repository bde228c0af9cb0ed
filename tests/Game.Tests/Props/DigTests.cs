/*
 * Builds prop hierarchies from prefab text with the PropsScene helpers and drives them with
 * clicks, trigger entries and player-loop runs. It then checks the active states, texts and player
 * position that the hot-fix scripts leave behind. Each test begins with PlayerLoop.Reset, and the
 * dig and teleport tests also set the shared player rig's position directly.
 */
using System;
using System.IO;
using System.Linq;
using Baidu.VR;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.Props.PropsScene;

namespace Game.Tests.Props
{
    // The Sanxingdui dig site (three clicks give a prize or nothing) and the band's show in its time windows.
    public class DigTests
    {
        /// <summary>
        /// Builds the prefab text for one dig spot. A spot named "2" sits at z = 2 and any other
        /// name at z = -2, and each spot gets its own hidden UI object with findoutNull and doMore
        /// children. The later assertions show that a "!" line starts hidden and is turned on by
        /// the scripts.
        /// </summary>
        static string Spot(string name) => $@"
  {name}
    : Transform localPosition=0,0,{(name == "2" ? 2 : -2)}
    : Animation
    : BoxCollider
    : TeleportEventListener
    : XRBehaviourUnity scriptClassName=Hotfix.Jalribex.ShovelItem ExtralDatas=[@{name}, @UI{name}, @., @Effect, @Card] ExtralDataNames=["""", """", 5]
  !UI{name}
    findoutNull
    doMore";

        [Fact]
        public void ThreeDigsGiveTheSpotsArtifactOrNothing_LeavingStartsOver()
        {
            // The rig starts at the origin, so the later jump to z = 40 is a clear move away from
            // the whole site.
            PlayerLoop.Reset();
            Player.Instance.transform.position = Vector3.zero;
            var site = Place(@"
Site
  : XRBehaviourUnity scriptClassName=Hotfix.Jalribex.ShovelControl ExtralDatas=[@Message, @Hole1, @Hole2]
  Message
    : TextMeshProUGUI
  Hole1
    : TeleportEventListener
  Hole2
    : TeleportEventListener
  !Effect
  !Card
    Wenwu
      W0
      W1
      W2
    Canvas
      Image
        T1
          : Text
        T2
          : Text" + Spot("2") + Spot("7"));
            // This is a local function, so each assertion reads the text the site shows at that
            // moment rather than a captured value.
            string message() => site.Find("Message").GetComponent<TMP_Text>().text;
            // Three clicks on Hole1 end in the site's empty-hole message.
            for (int i = 0; i < 3; i++) Click(site.Find("Hole1"));
            Assert.Equal("好可惜，这里没有挖到任何东西！别放弃，继续寻找吧！", message());
            // Hole2 gives one message on its first click and the found message on its third, and
            // then the hole hides itself.
            Click(site.Find("Hole2"));
            Assert.Equal("加把劲，马上就挖出来了！", message());
            Click(site.Find("Hole2"));
            Click(site.Find("Hole2"));
            Assert.Equal("挖到宝贝了！", message());
            Assert.False(site.Find("Hole2").gameObject.activeSelf);

            Assert.True(Until(() => site.Find("UI2").gameObject.activeSelf, 1));
            // On the spot's UI, the second click shows doMore together with the shared Effect, and
            // the third click closes the UI and opens the Card.
            Click(site.Find("2"));
            Click(site.Find("2"));
            Assert.True(site.Find("UI2/doMore").gameObject.activeSelf && site.Find("Effect").gameObject.activeSelf);
            Click(site.Find("2"));
            Assert.False(site.Find("UI2").gameObject.activeSelf);
            Assert.True(site.Find("Card").gameObject.activeSelf);
            // For spot 2 the card shows only the third artifact, W2, and sets its title on T2.
            Assert.Equal(new[] { false, false, true }, new[] { "W0", "W1", "W2" }.Select(w => site.Find("Card/Wenwu/" + w).gameObject.activeSelf));
            Assert.Equal("1号青铜神树", site.Find("Card/Canvas/Image/T2").GetComponent<Text>().text);

            // Spot 7 yields nothing, so its UI ends on findoutNull instead of a card.
            for (int i = 0; i < 3; i++) Click(site.Find("7"));
            Assert.True(site.Find("UI7/findoutNull").gameObject.activeSelf);

            // After the player moves away, one loop run is enough for the site to hide the Card
            // and spot 7's UI.
            Player.Instance.transform.position = new Vector3(0, 0, 40);
            PlayerLoop.Run(1);
            Assert.False(site.Find("Card").gameObject.activeSelf);
            Assert.False(site.Find("UI7").gameObject.activeSelf || site.Find("UI7/findoutNull").gameObject.activeSelf);
        }

        [Fact]
        public void TheShowStartsOnlyInsideItsTimeWindows()
        {
            PlayerLoop.Reset();
            // Stage.prefab is read from Props/Scenes under the test's base directory, so the file
            // has to be copied next to the test assembly.
            var stage = Place(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Props", "Scenes", "Stage.prefab")));
            // The windows are the wall clock's minutes 55 to 5 and 25 to 35.
            int minute = DateTime.Now.Minute;
            // For example, minute 3 or 30 counts as open, and minute 20 as closed.
            bool open = minute >= 55 || minute <= 5 || (minute >= 25 && minute <= 35);
            Enter(stage.Find("Zone"));
            // If the minute rolled over while the zone was entered, the computed expectation may
            // be stale, so the test stops without asserting.
            if (minute != DateTime.Now.Minute) return;
            var singer = stage.Find("Singer").gameObject;
            Assert.Equal(open, singer.activeSelf);
            Assert.Equal(open, stage.Find("Audio").GetComponent<AudioSource>().isPlaying);
            Assert.Equal(!open, stage.Find("LeftBg1").gameObject.activeSelf);
            if (!open) return;
            // Inside a window the singer stays on through this long run, then goes off within 2
            // more, which brings back LeftBg1 but not RightBg2.
            PlayerLoop.Run(166);
            Assert.True(singer.activeSelf);
            Assert.True(Until(() => !singer.activeSelf, 2));
            Assert.True(stage.Find("LeftBg1").gameObject.activeSelf && !stage.Find("RightBg2").gameObject.activeSelf);
            // Once a quarter of an hour: staying on does not start it again.
            PlayerLoop.Step();
            Assert.False(singer.activeSelf);
        }

        [Fact]
        public void ATeleportPointMovesNoOneOnceGoneAndWhoeverWalksInRangeLater()
        {
            PlayerLoop.Reset();
            var rig = Player.Instance.transform;
            // Both script references point at the point itself, and the Target child at z = 20 is
            // where the rig is expected to land.
            const string Point = "Point\n  : XRBehaviourUnity scriptClassName=Hotfix.Jalribex.TransToChildPos ExtralDatas=[@., @.] ExtralDataNames=[\"\", 5]\n  Target\n    : Transform localPosition=0,0,20";
            // Place has already run one frame, so the point is started before it is destroyed, and
            // the next run shows it moves no one afterwards.
            UnityEngine.Object.Destroy(Place(Point).gameObject);
            PlayerLoop.Run(1);
            Assert.Equal(Vector3.zero, rig.position);
            Place(Point);
            PlayerLoop.Run(1);
            // The precision argument 3 compares z to three decimal places.
            Assert.Equal(20f, rig.position.z, 3);
            // A player who walks into range later is moved too.
            rig.position = Vector3.forward;
            PlayerLoop.Run(1);
            Assert.Equal(20f, rig.position.z, 3);
        }
    }
}
