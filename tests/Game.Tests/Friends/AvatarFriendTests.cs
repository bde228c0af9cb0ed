using System.Linq;
using System.Reflection;
using Baidu.VR;
using Baidu.VR.Zion;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using Baidu.VR.Zion.Server;
using BaiduVR.HighlightRendering;
using Hotfix;
using Hotfix.Standard;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Friends
{
    // In-process on the headset: the program started into the big world, another player's avatar placed as the
    // main app puts it in the space (FriendMutualComponent with its pointer listener and highlight), and the
    // headset's mouse laser pointing at it: hover → the friend panel over its head → apply → (accepted) → delete.
    public class AvatarFriendTests : System.IDisposable
    {
        // The headset's boot leaves its bracelet, the views' platform and the avatar panel's manager in statics for the
        // program's run: dropped before and after.
        public void Dispose()
        {
            AssetsCenter.Platform = 0;
            Hotfix.Standard.UI.Bracelet.BraceletModel.Instance = null;
            typeof(FriendModelManager).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        static void Click()
        {
            Input.SetMouseButton(0, true);
            PlayerLoop.Step();
            Input.SetMouseButton(0, false);
            PlayerLoop.Run(0.5f);
        }

        [Fact]
        public void HoverAnAvatar_ApplyFromItsPanel_DeleteTheFriendItBecame()
        {
            PlayerLoop.Reset();
            // As a fresh load of the hot-fix would: the friend hub listens anew (the reset dropped its listener), and the
            // avatar panel's manager of an earlier boot in this process is forgotten.
            FriendDefine.Disponse();
            FriendDefine.Init();
            Dispose();
            AssetsCenter.Platform = DllMain.PLATFORM_VR;
            GameServer.Start();
            DllMain.DllLoaded();
            DllMain.Main(DllMain.PLATFORM_VR);
            Assert.True(PlayerLoop.RunUntil(() => SceneManager.GetActiveScene().name == "BigWorld" && GlobalData.Instance.Me != null, 30));

            new GameObject("EventSystem").AddComponent<LaserPointerInputModule>();
            var head = Player.Instance.hmdTransform;
            var laser = new GameObject("Laser");
            laser.SetActive(false);
            laser.transform.SetParent(head, false);
            laser.AddComponent<LaserPointer>().gazeType = Teleport.GazeType.Mouse;
            laser.SetActive(true);
            Input.mousePosition = new Vector3(Screen.width / 2, Screen.height / 2);
            var at = head.position + head.forward * 3;
            var avatar = PrefabFile.Parse($@"
小度同学
  : Transform localPosition={at.x},{at.y},{at.z}
  : BoxCollider
  : NetworkAvatar Id=1002
  : TeleportEventListener
  : Highlighter
  : XRBehaviourUnity scriptClassName=Hotfix.Standard.FriendMutualComponent");
            PlayerLoop.Run(0.5f);
            Assert.True(avatar.GetComponent<Highlighter>().IsOn);

            Click();
            var panel = Object.FindObjectsOfType<XRBehaviourUnity>(true).Single(x => x.scriptClassName == "Hotfix.Standard.FriendAddUI").transform;
            bool Shows(string part) => panel.gameObject.activeInHierarchy && panel.localScale.x > 0 && panel.Find(part).localScale == Vector3.one;
            Assert.True(PlayerLoop.RunUntil(() => Shows("Apply"), 2));
            panel.Find("Apply").GetComponent<Button>().onClick.Invoke();
            Assert.True(Shows("Sent"));
            PlayerLoop.Step(2);
            Assert.Contains(GameServer.Instance.Friends.applies, a => a.from == 1001 && a.to == 1002);

            GameServer.Instance.Execute("as 1002 reply 1001 yes");
            Click();
            Click();
            // The avatar is looked for in the own friend list: now a friend, so the panel offers to delete.
            Assert.True(PlayerLoop.RunUntil(() => Shows("Delete"), 2));
            panel.Find("Delete").GetComponent<Button>().onClick.Invoke();
            Assert.True(Shows("Confirm"));
            panel.Find("Confirm/Yes").GetComponent<Button>().onClick.Invoke();
            Assert.True(Shows("Apply"));
            PlayerLoop.Step(2);
            Assert.DoesNotContain(GameServer.Instance.Friends.friends, f => f.Other(1001) == 1002);
            // Opened again, it offers to apply again: the answered application of the history is no request waiting.
            Click();
            Click();
            PlayerLoop.Run(1);
            Assert.True(Shows("Apply"));

            Input.mousePosition = Vector3.zero;
            PlayerLoop.Step();
            Assert.False(avatar.GetComponent<Highlighter>().IsOn);

            // Off to another space: the panel goes with the avatar it was over, and the next avatar's click shows it.
            GameServer.Instance.Execute("enter 芯片");
            Assert.True(PlayerLoop.RunUntil(() => SceneManager.GetActiveScene().name == "XinPian" && avatar == null, 30));
            PlayerLoop.Step();
            Assert.False(Shows("Apply"));
            new GameObject("EventSystem").AddComponent<LaserPointerInputModule>();
            at = head.position + head.forward * 3;
            PrefabFile.Parse($"星河漫游者\n  : Transform localPosition={at.x},{at.y},{at.z}\n  : BoxCollider\n  : NetworkAvatar Id=1004\n  : TeleportEventListener\n  : Highlighter\n  : XRBehaviourUnity scriptClassName=Hotfix.Standard.FriendMutualComponent");
            Input.mousePosition = new Vector3(Screen.width / 2, Screen.height / 2);
            PlayerLoop.Run(0.5f);
            Click();
            Assert.True(PlayerLoop.RunUntil(() => Shows("Apply"), 2));
        }

        // On the desktop, from HostApp: the head-top tags follow the third-person camera each frame.
        [Fact]
        public void OnTheDesktop_AClickedAvatarsPanelSitsOverItsHead_WithoutAnException()
        {
            string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), $"avatar{System.Environment.ProcessId}.prefab");
            System.IO.File.WriteAllText(file, "AvatarA\n  : Transform localPosition=0,1,4\n  : BoxCollider\n  : NetworkAvatar Id=1002\n  : TeleportEventListener\n  : Highlighter\n  : XRBehaviourUnity scriptClassName=Hotfix.Standard.FriendMutualComponent\n");
            const string Panel = "NameManager/Namecanvas/NameRoot/ApplyforFriendPanel";

            string output = HostAppRun.Run("--platform 4", "place " + file, "point AvatarA", "mouse down", "mouse up", "wait 1", "look " + Panel);

            Assert.Empty(HostAppRun.Lines(output, "[Exception]"));
            Assert.EndsWith(": shown at 0.6,2.5", HostAppRun.Lines(output, "[Look] " + Panel).Single());
        }
    }
}
