/*
 * Drives the program through three loading paths, using loading scenes built from prefab text by
 * WorldScenes.Start and watched frame by frame through Until, with Note keeping only changed
 * texts. It checks the loading panel's text sequence and removal, the lift loading's title and
 * floor counter when entering a space, and the hall's cut-scene on entry and on exit. The exit
 * case requires DllMain.isExitWigwam to be set before the enter command and checks that it reads
 * false afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using Baidu.VR.Zion.Server;
using Baidu.Zion.Internal.UI;
using Hotfix;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.World.WorldScenes;

namespace Game.Tests.World
{
    // The loading scenes that DllMain loads before a space's scene, each holding its loading component.
    public class LoadingTests
    {
        /// <summary>
        /// The test finds BG, Title and Text by these names, so renaming them breaks the lift
        /// checks.
        /// </summary>
        const string ElevatorLoading = @"
ElevatorLoading
  : XRBehaviourUnity scriptClassName=Hotfix.Standard.ElevatorLoading ExtralDatas=[@Canvas]
  Canvas
    : Canvas
    : CanvasScaler
    BG
      Title
        : Text
      ImgUp
        : Image
      ImgDown
        : Image
      Text
        : Text";

        [Fact]
        public void LoadingCountsTo100AndCloses_TheLiftCountsFloors_TheHallPlaysItsCutScene()
        {
            var texts = new List<string>();
            // The null-conditional gives null while no panel exists, and Note skips null, so only
            // texts shown by a live panel are recorded.
            Start(null, () => Note(texts, Object.FindObjectOfType<LoadingPanel>()?._loadingText.text),
                "Loading", "Loading\n  : XRBehaviourUnity scriptClassName=Hotfix.Standard.Loading",
                "ElevatorLoading", ElevatorLoading,
                "ConferenceHallLoading", "Loading\n  : XRBehaviourUnity scriptClassName=Hotfix.Standard.ConferenceHallLoading");
            // Because Note drops repeats, each percentage appears once, starting from the panel's
            // empty text.
            Assert.Equal(new[] { "", "下载中 0%", "下载中 50%", "下载中 100%", "下载完成 100%", "加载中 0%", "加载中 50%", "加载中 100%", "加载完成 100%" }, texts);
            Assert.Null(Object.FindObjectOfType<LoadingPanel>());

            var floors = new List<string>();
            string title = null;
            GameServer.Instance.Execute("enter 城市露观景台");
            Assert.True(Until(() => Scene() == "Balcony", 10, () =>
            {
                var bg = GameObject.Find("ElevatorLoading/Canvas/BG");
                // BG is absent or hidden outside the lift sequence, so those frames record
                // nothing.
                if (bg == null || !bg.activeInHierarchy) return;
                title = bg.transform.Find("Title").GetComponent<Text>().text;
                Note(floors, bg.transform.Find("Text").GetComponent<Text>().text);
            }));
            Assert.Equal("去往 城市观景台 300层", title);
            Assert.Equal(new[] { "0", "150", "300" }, floors);

            // Entering the hall: the cut-scene plays with the player's clone while the hall loads, and goes.
            double entered = -1;
            GameServer.Instance.Execute("enter 主会场");
            // Keeps the last time seen while the director exists; entered stays -1 if it never
            // appears.
            Assert.True(Until(() => Scene() == "ConferenceHall", 10, () => entered = Timeline()?.time ?? entered));
            Assert.InRange(entered, 0.1, 3.9);
            PlayerLoop.Step(2);
            Assert.Null(Timeline());

            // Leaving it (the hall's controller has set isExitWigwam): the exit plays from 4.5 s to the end after the load.
            DllMain.isExitWigwam = true;
            double exitStart = -1, exitEnd = -1;
            GameServer.Instance.Execute("enter 希壤大世界");
            Assert.True(Until(() => exitEnd >= 9.9 && Timeline() == null, 20, () =>
            {
                var director = Timeline();
                // Only a director whose initial time is 4.5 is tracked, and exitStart keeps its
                // first reading.
                if (director == null || director.initialTime != 4.5) return;
                if (exitStart < 0) exitStart = director.time;
                exitEnd = director.time;
            }));
            Assert.InRange(exitStart, 4.5, 4.6);
            Assert.Equal("BigWorld", Scene());
            Assert.False(DllMain.isExitWigwam);
        }

        /// <summary>
        /// Finds the cut-scene by its clone's name, giving null once that clone is gone.
        /// </summary>
        static PlayableDirector Timeline() => GameObject.Find("LoadMeetTimeline(Clone)")?.GetComponentInChildren<PlayableDirector>();
    }
}
