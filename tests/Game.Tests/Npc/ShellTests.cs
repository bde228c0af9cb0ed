/*
 * Boots the full program and builds shells, the shell-count hand and a remote avatar from prefab
 * text, then picks shells by a click or by a server command acting as player 1002. Shell builds
 * one shell at a given position and network id, with a Highlighter, audio and a clickable model.
 * Shown searches every Text in the scene for a tip, and Flying finds the active flight effect that
 * moves toward whoever picked a shell. The notice test loads the event prefab through Addressables
 * and checks its texts and its rules web view.
 */
using System.Linq;
using Baidu.VR;
using Baidu.VR.Zion;
using Baidu.VR.Zion.Global.Event;
using Baidu.VR.Zion.Internal;
using Baidu.VR.Zion.Server;
using Baidu.Zion.Internal.UI;
using com.ootii.Messages;
using Hotfix.Standard;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Npc
{
    // Shells as the scene places them, the hand's shell count, another player's avatar, and the event's notice.
    public class ShellTests
    {
        static GameObject Shell(int id, Vector3 at) => PrefabFile.Parse($@"
Shell{id}
  : Transform localPosition={at.x},{at.y},{at.z}
  : Highlighter
  : XRBehaviourUnity scriptClassName=Hotfix.Standard.Shell ExtralDatas=[@Audio, @Model, @.]
  : NetworkObject Id={id}
  Audio
    : AudioPlay
  Model
    : TeleportEventListener");

        static bool Shown(string tip) => Object.FindObjectsOfType<Text>().Any(t => t.text == tip);

        static Transform Flying() => Object.FindObjectsOfType<Transform>().FirstOrDefault(t => t.name == "Baidu_Ani(Clone)" && t.gameObject.activeSelf);

        [Fact]
        public void APickCountsOneWithItsTip_AgainItIsAlreadyPicked_ARemotePickFliesToThatAvatar()
        {
            NpcScene.Boot();
            PickShellManager._instance = null;
            // One local pick should add exactly one coin to the current count.
            long coins = ClientManager.Instance.coinXirang + 1;
            int firstPickTips = 0;
            // Counts first-pick tip messages; exactly one is expected.
            MessageDispatcher.AddListener("openPickShellTip", m => firstPickTips++);
            var count = PrefabFile.Parse("ShellHand\n  : Animation\n  : XRBehaviourUnity scriptClassName=Hotfix.Standard.ShellHandUI ExtralDatas=[@Count, @.]\n  Count\n    : Text").transform.Find("Count").GetComponent<Text>();
            var shell = Shell(601, new Vector3(3, 1, 3));
            var click = shell.transform.Find("Model").GetComponent<TeleportEventListener>();
            PlayerLoop.Step(2);

            // A right-hand click picks the shell: coins and the hand's count go up by one, the tip
            // shows, the first pick is stored in PlayerPrefs, and the flight effect is gone within
            // 1 s.
            click.OnTriggerClick(Teleport.GazeType.RightHand);
            PlayerLoop.Step(2);
            Assert.Equal(coins, ClientManager.Instance.coinXirang);
            Assert.Equal(coins.ToString(), count.text);
            Assert.True(Shown("恭喜你!    贝壳+1"));
            Assert.Equal(1, firstPickTips);
            Assert.Equal(1, PlayerPrefs.GetInt("explorerFirstPickUp"));
            Assert.NotNull(Flying());
            PlayerLoop.Run(1);
            Assert.Null(Flying());

            // A second click on the same shell shows pick_once and leaves the coins unchanged.
            click.OnTriggerClick(Teleport.GazeType.RightHand);
            PlayerLoop.Step(2);
            Assert.True(Shown("pick_once"));
            Assert.Equal(coins, ClientManager.Instance.coinXirang);

            Shell(602, new Vector3(-3, 1, 3));
            // All nine ExtralDatas point at Model, Chest_M sits 1.4 above it, and PickShellNetwork
            // on the avatar handles the remote pick.
            var avatar = PrefabFile.Parse(@"
Avatar1002
  : NetworkAvatar Id=1002
  : XRBehaviourUnity scriptClassName=Hotfix.Standard.AvatarModel ExtralDatas=[@Model, @Model, @Model, @Model, @Model, @Model, @Model, @Model, @Model] OtherData=1
  : XRBehaviourUnity scriptClassName=Hotfix.Standard.PickShellNetwork
  Model
    Root_0
      Root_M
        RootPart1_M
          Spine1_M
            Spine1Part1_M
              Chest_M
                : Transform localPosition=0,1.4,0");
            avatar.transform.position = new Vector3(-8, 0, 9);
            PlayerLoop.Step(2);
            // The server command picks shell 602 as player 1002, and the reply ends in OP_DONE.
            Assert.EndsWith("OP_DONE ", GameServer.Instance.Execute("as 1002 pick 602"));
            PlayerLoop.Step(2);
            var flight = Flying();
            PlayerLoop.Run(1);
            // After 1 s the effect has reached the avatar's chest at (-8, 1.4, 9), and the local
            // coins are unchanged.
            Assert.Equal(new Vector3(-8, 1.4f, 9), flight.position);
            Assert.Equal(coins, ClientManager.Instance.coinXirang);
        }

        [Fact]
        public void ShellNoticeShowsItsTextsAndOpensTheRules()
        {
            NpcScene.Boot();
            GameObject notice = null;
            // The prefab is created in the load's completion callback, so the test steps up to 1 s
            // for it.
            Addressables.LoadAssetAsync<GameObject>("UI/ShellActive.prefab").Completed += h => notice = Object.Instantiate(h.Result);
            Assert.True(PlayerLoop.RunUntil(() => notice != null, 1));
            Assert.Equal("shell_active_title", notice.transform.Find("Title").GetComponent<Text>().text);
            notice.transform.Find("Rule").GetComponent<Button>().onClick.Invoke();
            CommonWebView rules = null;
            Assert.True(PlayerLoop.RunUntil(() => (rules = Object.FindObjectOfType<CommonWebView>()) != null, 1));
            // Rule opens a web view on the SHELL_ACTIVE address, and Close then destroys the
            // notice.
            Assert.Equal(HttpProtocol.SHELL_ACTIVE, rules.Url);
            notice.transform.Find("Close").GetComponent<Button>().onClick.Invoke();
            PlayerLoop.Step();
            Assert.True(notice == null);
        }
    }
}
