using System;
using System.IO;
using System.Linq;
using Baidu.VR;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Npc
{
    // The robotaxi at the TechnologyCenter stop, placed under a road object off the origin as the scene does.
    public class TaxiTests
    {
        static readonly string Scene = Path.Combine(AppContext.BaseDirectory, "Npc", "Scenes", "Taxi.prefab");
        readonly GameObject taxi;
        readonly Collider player;

        public TaxiTests()
        {
            NpcScene.Boot();
            player = Player.Instance.GetComponentInChildren<Collider>();
            taxi = PrefabFile.Parse(File.ReadAllText(Scene)).transform.Find("Taxi").gameObject;
            PlayerLoop.Step();
        }

        // Gets in and waits for the stop window (the door opens for 2 s).
        Transform Board()
        {
            Player.Instance.transform.position = new Vector3(10, 0, -2);
            Physics.MoveIn(taxi, player);
            GameObject window = null;
            Assert.True(PlayerLoop.RunUntil(() => (window = GameObject.Find("TaxiGetOnWindow(Clone)")) != null, 3));
            Assert.False(window.transform.Find("Stations/TechnologyCenter").gameObject.activeSelf);
            return window.transform;
        }

        // The player sits in the taxi while it drives (the engine sends the trigger's stays each frame) until done.
        static bool Ride(Func<bool> done, float seconds) => PlayerLoop.RunUntil(done, seconds);

        static void Click(Transform window, string path) => window.Find(path).GetComponent<Button>().onClick.Invoke();

        [Fact]
        public void BoardChooseAStopRideAndGetDroppedThere_TheNextRideFadesToo()
        {
            foreach (var (stop, at) in new[] { ("DigitalIPStreet", new Vector3(200, -0.5f, -10)), ("HomeOfCreators", new Vector3(10, -0.5f, 190)) })
            {
                var window = Board();
                Assert.Equal(taxi.transform.Find("Seat"), Player.Instance.transform.parent);
                Assert.DoesNotContain(PlayerJoystickController.UserInteractionOperationSet.Move, Player.Instance.GetComponent<PlayerJoystickController>().opSet);
                Click(window, "Stations/" + stop);
                Click(window, "Confirm");
                float shade = 0;
                Assert.True(Ride(() =>
                {
                    var image = GameObject.Find("CameraShade(Clone)/Shade")?.GetComponent<Image>();
                    shade = Math.Max(shade, image == null ? 0 : image.color.a);
                    return Player.Instance.transform.parent == null;
                }, 60));
                Assert.Equal(1, shade);
                Assert.Equal(at, Player.Instance.transform.position);
                Assert.Equal(new Vector3(10, 0, 0), taxi.transform.position);
                Assert.Contains(PlayerJoystickController.UserInteractionOperationSet.Move, Player.Instance.GetComponent<PlayerJoystickController>().opSet);
                Physics.MoveOut(taxi, player);
                PlayerLoop.Run(3);
            }
            NextWindowTakesItsBackdrop();
        }

        [Fact]
        public void CancelGetsOut()
        {
            Click(Board(), "Cancel");
            Assert.True(Ride(() => Player.Instance.transform.parent == null, 1));
            Assert.Equal(new Vector3(10, -0.5f, -10), Player.Instance.transform.position);
            Assert.Equal(new Vector3(10, 0, 0), taxi.transform.position);
            NextWindowTakesItsBackdrop();
        }

        // Walking out before the door has been open for 2 s seats nobody.
        [Fact]
        public void LeavingBeforeTheDoorOpensSeatsNobody()
        {
            Physics.MoveIn(taxi, player);
            PlayerLoop.Run(1);
            Physics.MoveOut(taxi, player);
            PlayerLoop.Run(2);
            Assert.Null(Player.Instance.transform.parent);
        }

        // From HostApp, whose mouse laser hangs by the player's camera: the ride fades (the shade under the camera) and
        // drops the player at the stop, where the minimap now centres (200,-10 at its scale).
        [Fact]
        public void FromHostAppTheRideFadesAndDropsThePlayerAtTheStop()
        {
            const string Window = "Canvas/Window/TaxiGetOnWindow/", Shade = "Road/Taxi/Seat/Player/ThirdCamera/CameraShade/Shade";
            var output = HostAppRun.Run("--platform 4", "place " + Scene, "frames 1", "enter Road/Taxi", "wait 2.5",
                $"click {Window}Stations/DigitalIPStreet", $"click {Window}Confirm", "wait 6", "look " + Shade, "wait 10", "look Player",
                "look Canvas/Panel/MainUIPanel/MiniMap/Mask/Map");
            Assert.Contains($"[Look] {Shade}: shown", output);
            Assert.Contains("[Look] Player: shown", output);
            Assert.Contains("[Look] Canvas/Panel/MainUIPanel/MiniMap/Mask/Map: shown at -1,0.1", output);
        }

        // The stop window was closed as a window: the next one opened and closed takes its backdrop with it.
        static void NextWindowTakesItsBackdrop()
        {
            var next = PrefabFile.Parse("Next\n  : RectTransform\n  : ZionBaseUI uiMode=WINDOW hasModel=true");
            Hotfix.Standard.Zion.Instance.uiCanvas.Open(next);
            Hotfix.Standard.Zion.Instance.uiCanvas.Close(next);
            Assert.False(next.transform.parent.GetComponent<Image>().enabled);
        }
    }
}
