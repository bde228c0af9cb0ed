using System;
using System.IO;
using System.Linq;
using Baidu.VR;
using Baidu.VR.Zion;
using Baidu.VR.Zion.Server;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.World.WorldScenes;

namespace Game.Tests.World
{
    // The venue elevator (CGPlayer, held by the Balcony and XinPian scenes) and the lift trigger (ElevatorTrigger).
    public class ElevatorTests
    {
        // The cabin: its trigger, the car's three stops (up 30, middle 15, down 0), the car with its doors and the
        // floor panel (the phone and desktop platforms use CanvasMobile).
        const string Elevator = @"
Elevator
  : XRBehaviourUnity scriptClassName=Hotfix.Standard.CGPlayer ExtralDatas=[@Cabin, @Up, @Down, @Middle, @UI/Canvas, @Car, @Car/Door0, @Car/Door1, @Car/Door2, @Car/Door3, @UI]
  Cabin
    : CapsuleCollider isTrigger=true
    : AudioSource
  Up
    : Transform localPosition=0,30,0
  Middle
    : Transform localPosition=0,15,0
  Down
  Car
    playerPosition
    Door0
    Door1
    Door2
    Door3
  UI
    Canvas
      : Canvas
    CanvasMobile
      : Canvas
      Layout
        btnBalcony
          : Button
        btnGarroRel
          : Button
        btnWorldMeeting
          : Button
        btnPritaLor
          : Button
      Close
        : Button";

        // The chip hall of the XinPian scene, which greets the player stepping out of the car on arrival.
        const string Hall = @"
XinPian
  : NetworkCustomStatus Id=801
  : XRBehaviourUnity scriptClassName=Hotfix.Custom.WorldCongress.XinPian ExtralDatas=[@Video, @RenZhi, @GanZhi, @DaNao, @Brain]
  Video
    : XinpianVideoController
  RenZhi
    : TeleportEventListener
  GanZhi
    : TeleportEventListener
  DaNao
    : TeleportEventListener
  Brain
    : baidu_danao_controller";

        static Transform Find(string path) => GameObject.Find(path).transform;

        [Fact]
        public void CabinPanelRidesToTheChosenFloor_TheLiftDialogMovesThePlayerUpAndDown()
        {
            Start(null, null, "Balcony", Elevator);
            Holds("XinPian", () => { PrefabFile.Parse(Elevator); PrefabFile.Parse(Hall); });
            var collider = Player.Instance.GetComponentInChildren<Collider>();
            Enter("城市露观景台");

            Physics.MoveIn(Find("Elevator").gameObject, collider);
            var panel = Find("Elevator/UI/CanvasMobile");
            Assert.True(panel.gameObject.activeSelf);
            Assert.Equal(new[] { false, true, true, true }, new[] { "btnBalcony", "btnGarroRel", "btnWorldMeeting", "btnPritaLor" }
                .Select(b => panel.Find("Layout/" + b).gameObject.activeSelf));

            panel.Find("Layout/btnWorldMeeting").GetComponent<Button>().onClick.Invoke();
            Assert.True(Until(() => ClientManager.Instance.CurPlayerCG == "Elevator", 2));
            PlayerLoop.Run(5);
            // Halfway down from the top stop; the player rides in the car and the next scene waits for the ride.
            Assert.Equal("Balcony", Scene());
            Assert.InRange(Find("Elevator/Car").position.y, 5f, 25f);
            Assert.Equal(Find("Elevator/Car/playerPosition"), Player.Instance.transform.parent);
            Assert.True(Until(() => Scene() == "XinPian", 10));
            Assert.True(Player.Instance != null && Player.Instance.transform.parent != null, "the player arrives in the car");

            // Arriving from the top floor: the car runs from up to the middle stop with the doors shut, then opens.
            var door = Find("Elevator/Car/Door0").gameObject;
            Assert.True(door.activeSelf);
            Assert.True(Until(() => !door.activeSelf, 11));
            Assert.Equal(15f, Find("Elevator/Car").position.y, 3);
            Assert.Null(Player.Instance.transform.parent);
            Assert.False(ClientManager.Instance.CGPlaying);
            // Stepping out after the arrival: the hall's first-visit notice opens on the window canvas.
            Physics.MoveOut(Find("Elevator").gameObject, collider);
            Assert.True(Until(() => GameObject.Find("Window/ShellActive(Clone)") != null, 3));

            // The lift: up from the ground to 20, then down from 20 to 5, each ride over frames after "是".
            PrefabFile.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "World", "Scenes", "Lifts.prefab")));
            PlayerLoop.Step();
            // Another player walking in opens the dialog too: "是" there rides no one and leaves the lifts free.
            GameServer.Instance.Execute("as 1002 join");
            Collider other = null;
            Assert.True(Until(() => (other = GameObject.Find("Avatar 小度同学")?.GetComponentInChildren<Collider>()) != null, 2));
            Physics.MoveIn(Find("Lifts/Lift").gameObject, other);
            Dialog().confirmBtn.onClick.Invoke();
            Physics.MoveOut(Find("Lifts/Lift").gameObject, other);
            foreach (var (lift, text, from, to) in new[] { ("Lifts/Lift", "是否前往上一层", 0f, 20f), ("Lifts/LiftTop", "是否前往下一层", 20f, 5f) })
            {
                Physics.MoveIn(Find(lift).gameObject, collider);
                var dialog = Dialog();
                Assert.Equal("欢迎乘坐电梯", dialog.title.text);
                Assert.Equal(text, dialog.content.text);
                dialog.confirmBtn.onClick.Invoke();
                PlayerLoop.Step(3);
                Assert.InRange(Player.Instance.transform.position.y, Mathf.Min(from, to) + 0.5f, Mathf.Max(from, to) - 0.5f);
                Assert.True(Until(() => Player.Instance.transform.parent == null, 5));
                Assert.Equal(to, Player.Instance.transform.position.y, 3);
            }

            // The player rig, a root again after the lifts, stays across the next scene loads.
            var rig = Player.Instance;
            // Back to the balcony later, not by the car: no arrival ride, the player stands at the scene's spawn.
            Enter("希壤大世界");
            Assert.True(rig != null && rig == Player.Instance);
            Enter("城市露观景台");
            PlayerLoop.Step(2);
            Assert.Null(Player.Instance.transform.parent);

            // In the cabin, then back to the spawn point instead of a ride: the camera's reach in the big world is
            // the usual one again, not the cabin's.
            Physics.MoveIn(Find("Elevator").gameObject, collider);
            var camera = Player.Instance.GetComponent<PlayerThirdCamera>();
            Assert.Equal(1.2f, camera.MAX_PLAYERTHIRDCAMERA_DISTANCE);
            Hotfix.DllMain.ResetScene();
            Dialog().confirmBtn.onClick.Invoke();
            Assert.True(Until(() => Scene() == "BigWorld", 10));
            Assert.Equal(10f, camera.MAX_PLAYERTHIRDCAMERA_DISTANCE);
        }
    }
}
