/*
 * Calls DllMain's global commands directly and sends the main app's messages through
 * MessageDispatcher. Before each test the constructor starts the client on the desktop platform
 * and waits for BigWorld. Commands that move the player raise a CommonRemindWindow, which Answer
 * waits for, answers and expects to be destroyed. Enter moves the player into a space by server
 * command and waits until client and server agree on it.
 */
using System.Linq;
using Baidu.VR;
using Baidu.VR.Zion;
using Baidu.VR.Zion.Global.Event.UI;
using Baidu.VR.Zion.Server;
using Baidu.Zion.Internal.UI;
using com.ootii.Messages;
using Hotfix;
using UnityEngine;
using Xunit;
using GlobalType = Baidu.VR.Zion.Global.Message.Type;
using InternalType = Baidu.VR.Zion.Internal.Message.Type;

namespace Game.Tests.Startup
{
    // The global commands that the HUD, the bracelet and scene objects call on Hotfix.DllMain, and the relays of the
    // main app's UI_OPEN/UI_CLOSE and ADD_AUDIO_EFFECT; in-process, after the start-up into the big world.
    public class GlobalCommandTests
    {
        /// <summary>
        /// Unlike WorldTest this class clears no statics; it resets the loop, starts the server on
        /// its default account and waits up to 30 s of frames for BigWorld.
        /// </summary>
        public GlobalCommandTests()
        {
            PlayerLoop.Reset();
            GameServer.Start();
            DllMain.DllLoaded();
            DllMain.Main(DllMain.PLATFORM_PCWIN);
            Assert.True(PlayerLoop.RunUntil(() => Scene() == "BigWorld", 30));
        }

        static string Scene() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

        static void Enter(string space)
        {
            GameServer.Instance.Execute("enter " + space);
            // Both sides must report the space: DllMain.curSpace on the client and the server's
            // CurrentSpace, where ?. covers the time before any space is set.
            Assert.True(PlayerLoop.RunUntil(() => DllMain.curSpace == space && GameServer.Instance.CurrentSpace?.name == space, 10));
        }

        // Waits for the confirm dialog and answers it.
        static void Answer(bool confirm)
        {
            CommonRemindWindow dialog = null;
            Assert.True(PlayerLoop.RunUntil(() => (dialog = Object.FindObjectsOfType<CommonRemindWindow>().FirstOrDefault()) != null, 5));
            (confirm ? dialog.confirmBtn : dialog.cancelBtn).onClick.Invoke();
            PlayerLoop.Step(2);
            // Unity's == reports a destroyed object as null, so this checks that answering closed
            // the dialog.
            Assert.True(dialog == null);
        }

        [Fact]
        public void ConfirmDialogsMoveThePlayer_CommandsReachTheServer_TheMainAppsRelaysWork()
        {
            var rig = Player.Instance.trackingOriginTransform;
            var start = rig.position;
            // Declining ResetScene leaves the rig where it was; accepting moves it to (2.75, 54.5,
            // 475) with the third-person camera at 180°.
            DllMain.ResetScene();
            Answer(false);
            Assert.Equal(start, rig.position);
            DllMain.ResetScene();
            Answer(true);
            Assert.Equal(new Vector3(2.75f, 54.5f, 475f), rig.position);
            Assert.Equal(180f, Player.Instance.GetComponent<PlayerThirdCamera>().rotationY, 3);

            DllMain.GotoConferenceHall();
            Answer(false);
            Assert.Equal(475f, rig.position.z);
            DllMain.GotoConferenceHall();
            Answer(true);
            // The hall teleport lands on one of several z positions, so any of them is accepted.
            Assert.Contains(rig.position.z, new[] { 247.3f, 161.6f, 87.5f, 250f, 168.26f, 70.8f });

            // From another space the same command leaves that space and, within 10 s, returns to
            // the big world's scene.
            Enter("芯片");
            DllMain.GotoConferenceHall();
            Answer(true);
            Assert.True(PlayerLoop.RunUntil(() => DllMain.curSpace == DllMain.spaceBigWorld && Scene() == "BigWorld", 10));

            DllMain.SetPlayerCG();
            Assert.True(PlayerLoop.RunUntil(() => ClientManager.Instance.CurPlayerCG == "Elevator", 2));
            var codes = new System.Collections.Generic.List<NetworkErrorCode>();
            // Picking the same item twice: the first reply is OP_DONE, the second AlreadyPicked,
            // and the package then holds exactly one item with static id 3002.
            DllMain.Pick(2, (code, text) => codes.Add(code));
            DllMain.Pick(2, (code, text) => codes.Add(code));
            PlayerLoop.Step(2);
            Assert.Equal(new[] { NetworkErrorCode.OP_DONE, NetworkErrorCode.AlreadyPicked }, codes);
            Assert.Single(ClientManager.Instance.Package.Values, i => i.nStaticId == 3002u);

            object flutter = null;
            MessageDispatcher.AddListener(InternalType.ENTER_FLUTTER_WIDGET.ToString(), m => flutter = m.Data);
            // EnterFlutter returns false and sends nothing while ClientManager.Flutter is off;
            // once on, it returns true and sends its argument as the ENTER_FLUTTER_WIDGET data.
            Assert.False(DllMain.EnterFlutter(DllMain.flutterGotoMine));
            Assert.Null(flutter);
            ClientManager.Instance.Flutter = true;
            Assert.True(DllMain.EnterFlutter(DllMain.flutterGotoMine));
            Assert.Equal(DllMain.flutterGotoMine, flutter);

            // A minimal window prefab in uiMode WINDOW: UI_OPEN must activate it under a parent
            // named Window, and UI_CLOSE deactivates it.
            var window = PrefabFile.Parse("Window\n  : RectTransform\n  : ZionBaseUI uiMode=WINDOW");
            MessageDispatcher.SendMessageData(GlobalType.UI_OPEN.ToString(), window);
            Assert.True(window.activeInHierarchy);
            Assert.Equal("Window", window.transform.parent.name);
            MessageDispatcher.SendMessageData(GlobalType.UI_CLOSE.ToString(), window);
            Assert.False(window.activeSelf);

            bool played = false;
            MessageDispatcher.SendMessageData(InternalType.ADD_AUDIO_EFFECT.ToString(),
                new Baidu.VR.Zion.Internal.Message.PlayAudioEffect { name = "Audio/click.mp3", complete = () => played = true });
            // The effect's complete callback must run within 5 s of frames.
            Assert.True(PlayerLoop.RunUntil(() => played, 5));
        }

        [Fact]
        public void GotoConferenceHallFromASubHallStaysThere()
        {
            // From sub-hall 1 the command keeps the player in that space, now with the
            // ConferenceHall scene loaded.
            Enter("分会场1");
            DllMain.GotoConferenceHall();
            Answer(true);
            PlayerLoop.Run(2);
            Assert.Equal("分会场1", DllMain.curSpace);
            Assert.Equal("ConferenceHall", Scene());
        }
    }
}
