using Baidu.VR;
using Baidu.VR.Zion.Global.Event;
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

        static string Bubble(GameObject npc) => npc.transform.Find("MoveNPC/BubbleDialog").GetComponentInChildren<Text>().text;

        [Fact]
        public void W1_ConfigNpcsGetTheirBubblesNameSpinPathAndOrca()
        {
            NpcScene.Boot();
            var player = Player.Instance.transform;
            var guide = Place(1, new Vector3(0, 0, 30));
            PlayerLoop.Step(2);
            Assert.Equal("小度", guide.transform.Find("MoveNPC/Canvas/NameBillboard").GetComponentInChildren<Text>().text);
            guide.transform.Find("MoveNPC").GetComponent<TeleportEventListener>().OnTriggerClick(Teleport.GazeType.RightHand);
            Assert.Contains(Bubble(guide), new[] { "你好，欢迎来到希壤！", "往前走就是会展中心。" });
            PlayerLoop.Run(1);
            player.position = new Vector3(0, 0, 31);
            PlayerLoop.Run(1);
            Assert.Equal("走近一点，我给你讲讲这里。", Bubble(guide));

            var spin = Place(3, new Vector3(10, 0, 0));
            PlayerLoop.Run(1);
            Assert.InRange(spin.transform.eulerAngles.y, 90, 110);

            var patrol = Place(2, new Vector3(-10, 0, 0), "\n    P0\n    P1\n      : Transform localPosition=4,0,0\n    P2\n      : Transform localPosition=4,0,4");
            var walker = patrol.transform.Find("MoveNPC");
            Assert.True(PlayerLoop.RunUntil(() => walker.position == new Vector3(-6, 0, 0), 4));
            Assert.True(PlayerLoop.RunUntil(() => walker.position == new Vector3(-6, 0, 4), 3));
            Assert.True(walker.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("run"));

            var orca = Place(20, new Vector3(0, -5, 0)).transform.Find("MoveNPC");
            PlayerLoop.Step();
            orca.GetComponent<TeleportEventListener>().OnTriggerClick(Teleport.GazeType.LeftHand);
            Assert.True(orca.GetComponent<Animator>().GetBool("isSwimming"));
            PlayerLoop.Run(10.5f);
            Assert.False(orca.GetComponent<Animator>().GetBool("isSwimming"));
            Assert.InRange(orca.localPosition.x, 0, 19);
            Assert.Equal(0, orca.localPosition.y);
        }
    }
}
