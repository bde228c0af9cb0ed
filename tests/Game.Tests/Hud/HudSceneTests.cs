/*
 * Drives the HUD's hot-fix code inside an in-process Unity player loop. Each test first calls Boot
 * to run the engine's async init, then builds objects or prefabs, advances frames with
 * PlayerLoop.Step, Run or RunUntil, and asserts on the scene. Boot and Script are shared with
 * HudWindowTests through a static using. The tests cover a timed toast, the canvas's panel and
 * window stacking with its backdrop, voice tags reported from the player's position on a timer,
 * menu badge counts, and a VR marquee listener that opens no popup for the first call after the
 * server's message.
 */
using System.Linq;
using Baidu.VR;
using Baidu.VR.Zion;
using Baidu.VR.Zion.Global.Event.UI;
using Baidu.VR.Zion.Internal;
using Baidu.VR.Zion.Internal.Core.Native;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using Hotfix;
using Hotfix.Core;
using Hotfix.Standard;
using Hotfix.Standard.UI;
using Hotfix.Standard.UI.Bracelet;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Hud
{
    // The toast and the UI stack, the Xiaodu tags and HUD parts that a scene or a test builds.
    public class HudSceneTests
    {
        // The hot-fix's start as far as the HUD needs it: the canvas, the name tags and the config tables.
        internal static void Boot(int platform)
        {
            // The shared loop is reset before init starts, so the init's callbacks and later
            // timers run in this test's frames.
            PlayerLoop.Reset();
            // The platform is set first so it is already in place when InitAsync starts; tests
            // pass PLATFORM_PCWIN or PLATFORM_VR.
            DllMain.curPlatform = platform;
            bool done = false;
            Zion.Instance.InitAsync(() => done = true);
            // RunUntil steps frames until the callback sets done and returns false after 5 s,
            // which fails the test here instead of letting it go on with an unfinished canvas.
            Assert.True(PlayerLoop.RunUntil(() => done, 5));
        }

        /// <summary>
        /// Parses the indented prefab text into a GameObject and returns its hot-fix component of
        /// type T, so a test can call a window's script directly.
        /// </summary>
        internal static T Script<T>(string prefab) where T : XRBehaviour => PrefabFile.Parse(prefab).GetXRComponent<T>();

        /// <summary>
        /// Builds a bare ZionBaseUI on a new GameObject; mode chooses the panel or the window stack
        /// in canvas.Open, and model marks a window that wants the backdrop.
        /// </summary>
        static ZionBaseUI UI(string name, UIMode mode, bool model = false)
        {
            var ui = new GameObject(name).AddComponent<ZionBaseUI>();
            ui.uiMode = mode;
            ui.hasModel = model;
            return ui;
        }

        [Fact]
        public void ToastShowsAndGoes_CanvasStacksPanelsAndWindows()
        {
            Boot(DllMain.PLATFORM_PCWIN);
            Tips.ShowTips("恭喜你!    贝壳+1");
            // Two frames let the toast be created under the canvas's Tips node before the lookup.
            PlayerLoop.Step(2);
            var toast = GameObject.Find("Canvas(Clone)/Tips/Tips(Clone)");
            Assert.True(toast.activeInHierarchy);
            Assert.Equal("恭喜你!    贝壳+1", toast.transform.Find("Bg/Content").GetComponent<Text>().text);
            // 2.1 s of game time outlives the toast, which is then destroyed; Unity's overloaded
            // == makes a destroyed object equal null, hence Assert.True rather than Assert.Null.
            PlayerLoop.Run(2.1f);
            Assert.True(toast == null);

            var canvas = Zion.Instance.uiCanvas;
            // The window layer's Image is the shared backdrop; the asserts below show it is
            // enabled only while the window on top was built with a model.
            var backdrop = canvas.windowTrans.GetComponent<Image>();
            ZionBaseUI a = UI("A", UIMode.PANEL), b = UI("B", UIMode.PANEL), w1 = UI("W1", UIMode.WINDOW, true), w2 = UI("W2", UIMode.WINDOW);
            canvas.Open(a); canvas.Open(b); canvas.Open(w1); canvas.Open(w2);
            // Panels stack under panelTrans in the order they were opened, A then B.
            Assert.Equal(new[] { "A", "B" }, Enumerable.Range(0, canvas.panelTrans.childCount).Select(i => canvas.panelTrans.GetChild(i).name));
            Assert.True(a.gameObject.activeSelf && b.gameObject.activeSelf && w2.gameObject.activeSelf);
            // Panels stay visible together, but opening W2 hides W1 beneath it; W2 has no model,
            // so the backdrop stays off.
            Assert.False(w1.gameObject.activeSelf || backdrop.enabled);
            // Closing A while B is still open above it leaves A active; the later Close(a), once B
            // is gone, does hide it.
            canvas.Close(a);
            Assert.True(a.gameObject.activeSelf);
            canvas.Close(b); canvas.Close(w2);
            Assert.False(b.gameObject.activeSelf || w2.gameObject.activeSelf);
            // With W2 closed, W1 is on top and shown again, and because it has a model the
            // backdrop returns.
            Assert.True(w1.gameObject.activeSelf && backdrop.enabled);
            canvas.Close(a);
            Assert.False(a.gameObject.activeSelf);
            canvas.CloseAllUI();
            // CloseAllUI hides the remaining window and turns the backdrop off.
            Assert.False(w1.gameObject.activeSelf || backdrop.enabled);
        }

        static GameObject TagManager(Vector3 at)
        {
            ClientManager.Instance.NetworkConnected = true;
            SceneManager.LoadScene("BigWorld");
            // One step lets the scene load finish before the player is moved to the given point.
            PlayerLoop.Step();
            Player.Instance.transform.position = at;
            var go = new GameObject("XiaoDuTagManager");
            // The tag manager runs as the script hosted by XRBehaviourUnity; its work begins in
            // later frames, so callers step the loop.
            go.AddComponent<XRBehaviourUnity>().scriptClassName = "Hotfix.Standard.UI.XiaoDuTagManager";
            return go;
        }

        [Fact]
        public void PlaceTagsAreReportedEveryTwoSeconds()
        {
            Boot(DllMain.PLATFORM_PCWIN);
            TagManager(new Vector3(5, 0, 45));
            // RunUntil allows up to 3 s for the first report.
            Assert.True(PlayerLoop.RunUntil(() => VoiceCheck.Instance.XiaoduTags.Length > 0, 3));
            // At (5,0,45) the report holds the world tag, the place tag for that spot and the
            // common tag "10", in that order.
            Assert.Equal(new[] { "大世界", "会展中心", "10" }, VoiceCheck.Instance.XiaoduTags);
            // Setting the tags to null makes the next report visible: nothing arrives within 1.9
            // s, and one arrives by 2.05 s, which puts the period at about 2 s.
            VoiceCheck.Instance.XiaoduTags = null;
            PlayerLoop.Run(1.9f);
            Assert.Null(VoiceCheck.Instance.XiaoduTags);
            PlayerLoop.Run(0.15f);
            Assert.Equal(new[] { "大世界", "会展中心", "10" }, VoiceCheck.Instance.XiaoduTags);
        }

        [Fact]
        public void WithoutTagsOnlyTheCommonTagIsReportedEveryTwoSeconds()
        {
            Boot(DllMain.PLATFORM_PCWIN);
            // With the tag table emptied before the manager starts, only the common tag is left,
            // still sent on the 2 s schedule (none by 1.5 s, one by 2.1 s).
            XiaoDuTags.items.Clear();
            TagManager(Vector3.zero);
            Assert.True(PlayerLoop.RunUntil(() => VoiceCheck.Instance.XiaoduTags.Length > 0, 3));
            VoiceCheck.Instance.XiaoduTags = null;
            PlayerLoop.Run(1.5f);
            Assert.Null(VoiceCheck.Instance.XiaoduTags);
            PlayerLoop.Run(0.6f);
            Assert.Equal(new[] { "10" }, VoiceCheck.Instance.XiaoduTags);
        }

        [Fact]
        public void BadgesCountAgainAfterTheirReset()
        {
            Boot(DllMain.PLATFORM_PCWIN);
            Object.Instantiate(AssetDatabaseFiles.Load<GameObject>("UI/MainUIPanel.prefab"));
            // Two frames let the panel's StatusAllatro part start before the static setters are
            // called.
            PlayerLoop.Step(2);
            // Friend: 2, then -1, then 1 shows "1", not the sum 2, so -1 resets the count and
            // counting starts again; photo: -1, then 3 shows "3" with the badge on.
            StatusAllatro.SetFriendText(2);
            StatusAllatro.SetFriendText(-1);
            StatusAllatro.SetFriendText(1);
            StatusAllatro.SetPhotoText(-1);
            StatusAllatro.SetPhotoText(3);
            var menu = GameObject.Find("MainUIPanel/StatusAllatro/Menu").transform;
            Assert.Equal("1", menu.Find("Friend/Badge/Count").GetComponent<Text>().text);
            Assert.Equal("3", menu.Find("Album/Badge/Count").GetComponent<Text>().text);
            Assert.True(menu.Find("Album/Badge").gameObject.activeSelf);
        }

        [Fact]
        public void VRMarqueeListenerSkipsThePopupRightAfterTheServersMessage()
        {
            Boot(DllMain.PLATFORM_VR);
            var listener = new GameObject("MarqueeListenerManager");
            listener.AddComponent<XRBehaviourUnity>().scriptClassName = "Hotfix.Standard.UI.MarqueeListenerManager";
            PlayerLoop.Step();
            // The marquee message is sent by its type's string name with no data; the first
            // OnReceiveMarqueeMessage after it opens no popup, and the second call does.
            com.ootii.Messages.MessageDispatcher.SendMessageData(Baidu.VR.Zion.Internal.Message.Type.MARQUEE_MESSAGE.ToString(), null);
            MarqueeListenerManager.Instance.OnReceiveMarqueeMessage();
            PlayerLoop.Step();
            Assert.Null(GameObject.Find("VR_MarqueePupWindow(Clone)"));
            MarqueeListenerManager.Instance.OnReceiveMarqueeMessage();
            PlayerLoop.Step();
            Assert.NotNull(GameObject.Find("VR_MarqueePupWindow(Clone)"));
        }
    }
}
