/*
 * Shared helpers and the settings-window tests. World starts the client against the in-process
 * GameServer on a chosen platform, opens prefabs through Addressables onto the UI canvas, and
 * drives controls by pointer clicks, UIEventSender events or reflection calls into the Hotfix
 * script. WorldTest clears static state in its constructor and in Dispose, so each test starts
 * without an earlier run's bracelet model, radio manager, pending role name or platform.
 * SettingsTests opens the window on a tab with OpenSettings, then walks the settings, mine and
 * status tabs. Each change is checked on screen and on the server or ClientManager.
 */
using System;
using System.Linq;
using System.Reflection;
using Baidu.VR;
using Baidu.VR.Internal.Core.Utils;
using Baidu.VR.Zion;
using Baidu.VR.Zion.Internal;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using Baidu.VR.Zion.Server;
using Baidu.Zion.Internal.UI;
using com.ootii.Messages;
using CoreEvent = Baidu.VR.Zion.Global.Message.CoreEvent;
using InternalType = Baidu.VR.Zion.Internal.Message.Type;
using Hotfix;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Settings
{
    // In-process runs of the settings area's windows after the start-up into the big world: the windows are
    // opened the way their openers (the HUD, the bracelet menu) open them.
    static class World
    {
        /// <summary>
        /// Order matters: the loop is reset and the server started before the client's entry points
        /// run, and the platform is stored before DllMain.Main. The run must reach the BigWorld
        /// scene within 30 s of frames, and one more second follows. A null account is passed as is
        /// to GameServer.Start.
        /// </summary>
        public static void Start(int platform, string account = null)
        {
            PlayerLoop.Reset();
            GameServer.Start(account: account);
            AssetsCenter.Platform = platform;
            DllMain.DllLoaded();
            DllMain.Main(platform);
            Assert.True(PlayerLoop.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "BigWorld", 30));
            PlayerLoop.Run(1);
        }

        /// <summary>Instantiates the window at address and opens it on the canvas, as its opener does.</summary>
        public static GameObject Open(string address)
        {
            GameObject window = null;
            // The completion handler assigns window and opens it on the Hotfix canvas; two frames
            // are stepped for that, and the assert fails the test if instantiation has not
            // completed by then.
            Addressables.InstantiateAsync(address).Completed += h => Hotfix.Standard.Zion.Instance.uiCanvas.Open(window = h.Result);
            PlayerLoop.Step(2);
            Assert.NotNull(window);
            return window;
        }

        /// <summary>Calls a method of the hot-fix script on go (the index-th XRBehaviourUnity).</summary>
        public static object Call(GameObject go, string method, params object[] args)
        {
            // Takes the first XRBehaviourUnity's DllClass and invokes the named public method by
            // reflection; for an unknown name GetMethod returns null, so Invoke throws.
            var script = go.GetComponents<XRBehaviourUnity>()[0].DllClass;
            return script.GetType().GetMethod(method).Invoke(script, args);
        }

        /// <summary>Waits for the window called name to show.</summary>
        public static GameObject Shown(string name)
        {
            GameObject found = null;
            // Scans every Transform for an active-in-hierarchy object named name plus "(Clone)",
            // for up to 10 s of frames; name is the assert message, so a failure says which window
            // never showed. One more frame is stepped before it is returned.
            Assert.True(PlayerLoop.RunUntil(() => (found = UnityEngine.Object.FindObjectsOfType<Transform>()
                .FirstOrDefault(t => t.name == name + "(Clone)" && t.gameObject.activeInHierarchy)?.gameObject) != null, 10), name);
            PlayerLoop.Step(1);
            return found;
        }

        /// <summary>
        /// Transform.Find returns null for a missing path, so Find throws there rather than
        /// returning null.
        /// </summary>
        public static GameObject Find(GameObject root, string path) => root.transform.Find(path).gameObject;
        public static string Text(GameObject root, string path) => Find(root, path).GetComponent<Text>().text;
        /// <summary>The user clicks the Button or Toggle at path.</summary>
        public static void Click(GameObject root, string path)
        {
            // Builds one left-button PointerEventData on the current EventSystem and hands it to
            // every IPointerClickHandler on the target, with no raycast, so the target need not be
            // under any pointer.
            var click = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current) { button = UnityEngine.EventSystems.PointerEventData.InputButton.Left };
            foreach (var handler in Find(root, path).GetComponents<UnityEngine.EventSystems.IPointerClickHandler>()) handler.OnPointerClick(click);
        }
        /// <summary>
        /// Unlike Click, sends a named UIEventSender event such as Close or open_setting to the
        /// object at path.
        /// </summary>
        public static void Event(GameObject root, string path, string type) => UIEventSender.Send(Find(root, path), type);
        /// <summary>
        /// Single throws unless exactly one active object of type T is found, so it also fails when
        /// a dialog or web view opened twice.
        /// </summary>
        public static T Only<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectsOfType<T>().Single();
    }

    // The bracelet and the radio keep their instance in statics for the program's run, and the views' platform is
    // the program's: each test drops them.
    public abstract class WorldTest : IDisposable
    {
        /// <summary>
        /// The constructor runs Dispose too, so statics left by an earlier test, even one that
        /// failed, are cleared before this one starts; xUnit calls Dispose again after the test.
        /// </summary>
        protected WorldTest() => Dispose();

        public void Dispose()
        {
            AssetsCenter.Platform = 0;
            // roleName is reached by reflection through the Hotfix assembly and cleared, so a name
            // set by one test cannot reach the next.
            typeof(DllMain).Assembly.GetType("Hotfix.Standard.UI.Role.CreateName").GetField("roleName").SetValue(null, "");
            Hotfix.Standard.UI.Bracelet.BraceletModel.Instance = null;
            // The radio manager's private static _instance is nulled by reflection, so the next
            // world does not see the previous test's manager.
            typeof(Hotfix.Standard.RadioManager).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }
    }

    public class SettingsTests : WorldTest
    {
        /// <summary>
        /// Starts on the desktop platform, opens the settings window and shows the tab through the
        /// script's ShowTab; the tests pass 1 for the settings tab and 2 for the mine tab, and half
        /// a second of frames follows.
        /// </summary>
        static GameObject OpenSettings(int tab)
        {
            World.Start(DllMain.PLATFORM_PCWIN);
            var window = World.Open("UI/SettingsWindow.prefab");
            World.Call(window, "ShowTab", tab);
            PlayerLoop.Run(0.5f);
            return window;
        }

        [Fact]
        public void SettingsTab_MicBlockedWhileForbidden_VoiceRange_Pages_ExitLogin()
        {
            var window = OpenSettings(1);
            var client = ClientManager.Instance;
            var enabled = World.Find(window, "SettingTab/Micophone/Enabled");
            // The mic starts off, so Enabled is hidden; clicking Disabled turns the mic on in
            // ClientManager and shows Enabled.
            Assert.False(enabled.activeSelf);
            World.Click(window, "SettingTab/Micophone/Disabled");
            Assert.True(client.GetMicrophoneEnable() && enabled.activeSelf);
            // The HUD mutes the mic while the window is closed: its next show says so.
            World.Event(window, "Close", "Close");
            client.SetMicrophoneEnable(false);
            Hotfix.Standard.Zion.Instance.uiCanvas.Open(window);
            Assert.False(enabled.activeSelf);
            World.Click(window, "SettingTab/Micophone/Disabled");
            // After the ban command and a little over a second of frames, the Forbid label carries
            // a countdown starting voice_forbid 00:00:, and clicking Enabled leaves the mic shown
            // as on while ClientManager reports ChatForbid.
            GameServer.Instance.Execute("ban 30");
            PlayerLoop.Run(1.1f);
            Assert.StartsWith("voice_forbid 00:00:", World.Text(window, "SettingTab/Micophone/Forbid"));
            World.Click(window, "SettingTab/Micophone/Enabled");
            Assert.True(client.ChatForbid && enabled.activeSelf);

            // Setting the slider to 0.3 gives a voice range of 3 (checked to three decimals), and
            // the label shows it after the settings_range key.
            World.Find(window, "SettingTab/VoiceRange/Slider").GetComponent<Slider>().value = 0.3f;
            Assert.Equal(3f, client.GetVoiceRange(), 3);
            Assert.Equal("settings_range 3", World.Text(window, "SettingTab/VoiceRange/Text"));

            World.Event(window, "SettingTab/Protocol", "Protocol");
            PlayerLoop.Step(2);
            Assert.Equal("https://portal.example/s/agreement", World.Only<CommonWebView>().Url);
            World.Click(World.Only<CommonWebView>().gameObject, "Close");
            World.Event(window, "SettingTab/Privacy", "Privacy");
            PlayerLoop.Step(2);
            // The privacy view is picked as the one active in the hierarchy; while it is open the
            // settings window is hidden, and closing it shows the window again.
            var privacy = UnityEngine.Object.FindObjectsOfType<CommonWebView>().Single(v => v.gameObject.activeInHierarchy);
            Assert.Equal("https://portal.example/s/privacy", privacy.Url);
            Assert.False(window.activeSelf);
            World.Click(privacy.gameObject, "Close");
            Assert.True(window.activeSelf);
            World.Event(window, "SettingTab/AboutUs", "AboutUs");
            PlayerLoop.Step(2);
            // Confirming the about dialog lets the exit dialog below be the only
            // CommonRemindWindow, as World.Only requires.
            Assert.Equal("当前版本：v-6.0", World.Text(World.Only<CommonRemindWindow>().gameObject, "Version"));
            World.Only<CommonRemindWindow>().confirmBtn.onClick.Invoke();
            PlayerLoop.Step(2);

            World.Event(window, "SettingTab/ExitLogin", "ExitLogin");
            PlayerLoop.Step(2);
            var dialog = World.Only<CommonRemindWindow>();
            Assert.Equal("settings_prompt_exitLogin", dialog.content.text);
            dialog.confirmBtn.onClick.Invoke();
            PlayerLoop.Step(2);
            // Confirming the exit prompt ends the server session, logs the client out and takes
            // the window out of the hierarchy.
            Assert.Null(GameServer.Instance.Session);
            Assert.False(client.IsLogin || window.activeInHierarchy);
        }

        [Fact]
        public void OnAPhoneTheMineLinkIsTheHostsMinePage()
        {
            // Runs the host application on platform 2: the HUD's Role button opens the settings
            // window, and MyAccount on its mine tab must open the host's Mine page, which the host
            // logs as a Flutter page line.
            var output = HostAppRun.Run("--platform 2", "click Canvas/Panel/MainUIPanel/StatusAllatro/TopRight/Role", "frames 3",
                "click Canvas/Window/SettingsWindow/MineTab/MyAccount", "frames 2");
            Assert.Contains("[Flutter] page entryMine", output);
        }

        [Fact]
        public void MineTab_ShowsCoins_RefusesAnEmptyName_RenameKeepsTheNewName()
        {
            // A name made at the role's creation is still in CreateName.roleName; the rename must not fall back to it.
            typeof(DllMain).Assembly.GetType("Hotfix.Standard.UI.Role.CreateName").GetField("roleName").SetValue(null, "旧名字");
            var window = OpenSettings(2);
            // The coin label shows the server player's count, and a coins command on the server
            // reaches it within two frames.
            Assert.Equal("1280", World.Text(window, "MineTab/CoinNum"));
            Assert.Equal("希壤1001号探险者", World.Text(window, "MineTab/AppealidText"));
            GameServer.Instance.Execute("coins 1500");
            PlayerLoop.Step(2);
            Assert.Equal("1500", World.Text(window, "MineTab/CoinNum"));

            var field = World.Find(window, "MineTab/NameInputField").GetComponent<InputField>();
            World.Click(window, "MineTab/Editor");
            Assert.True(field.gameObject.activeSelf);
            // An empty name is refused on the client: the tip shows its unchanged text and the
            // server keeps the old name.
            field.text = "";
            World.Click(window, "MineTab/Confirm");
            PlayerLoop.Step(2);
            Assert.Equal("未修改", World.Text(window, "MineTab/ChangeNameTips/Text"));
            Assert.Equal("云端探索者", GameServer.Instance.Me.name);

            World.Click(window, "MineTab/Editor");
            field.text = "新的探索者";
            World.Click(window, "MineTab/Confirm");
            // A valid name goes to the server; four frames let the server, the editor label and
            // DllMain.roles take it and the input field hide.
            PlayerLoop.Step(4);
            Assert.Equal("新的探索者", GameServer.Instance.Me.name);
            Assert.Equal("新的探索者", World.Text(window, "MineTab/Editor/Text"));
            Assert.Equal("新的探索者", DllMain.roles[0].name);
            Assert.False(field.gameObject.activeSelf);

            // Edit role: the stored look goes to the server with the role's name.
            World.Event(window, "MineTab/EditorRole", "EditorRole");
            // Storing the avatar must send the role's current name, not the roleName set at the
            // top of the test, so both names stay the new one and the tips label stays empty.
            World.Click(World.Shown("CharacterEditorPanel"), "Store");
            PlayerLoop.Step(3);
            Assert.Equal("", World.Text(window, "MineTab/Tips"));
            Assert.Equal("新的探索者", GameServer.Instance.Me.name);
            Assert.Equal("新的探索者", World.Text(window, "MineTab/Editor/Text"));
        }

        [Fact]
        public void Headset_StatusTabShowsClockAndBattery_RedoAvatarOffersItsTip()
        {
            World.Start(DllMain.PLATFORM_VR);
            // The device battery is set to 0.57 before the menu opens, so the status tab must read
            // 57% with the headset gauge at Level3 and the left hand's gauge at Level2.
            Baidu.VR.Zion.Internal.Core.Native.ZionDeviceInterface.Instance.Battery = 0.57f;
            var menu = Bracelet.OpenMenu();
            World.Event(menu, "Btns/Buttons/Setting", "open_setting");
            PlayerLoop.Run(1.5f);
            // On the headset the window comes from the bracelet menu, not World.Open, so it is
            // found by its clone name among all transforms.
            var window = UnityEngine.Object.FindObjectsOfType<Transform>().Single(t => t.name == "SettingsWindow(Clone)").gameObject;
            // Only the two-digit hh:mm shape of the clock is checked, since its value follows the
            // current time.
            Assert.Matches(@"^\d\d:\d\d$", World.Text(window, "StatusTab/Time"));
            Assert.Equal("57%", World.Text(window, "StatusTab/ElectricTxt"));
            Assert.True(World.Find(window, "StatusTab/Electric/Level3").activeSelf);
            Assert.True(World.Find(window, "StatusTab/LeftHandElectric/Level2").activeSelf);
            // The redo-avatar button offers its tip on the headset too, where redoing the avatar starts.
            World.Event(window, "MineTab/RedoAvatar", "Open_RedoAvatar");
            Assert.True(World.Find(window, "RedoAvatarTips").activeSelf);
            // The tip hides the avatar; its cancel, or the window's next show, brings the avatar back.
            World.Event(window, "RedoAvatarTips/Cancel", "Close_RedoAvatar");
            Assert.True(World.Find(window, "MineTab/Role").activeSelf);
            World.Event(window, "MineTab/RedoAvatar", "Open_RedoAvatar");
            // The same window object is checked after closing with the tip open and reopening from
            // a new bracelet menu, so the reopened window is this one.
            World.Event(window, "Close", "Close");
            World.Event(Bracelet.OpenMenu(), "Btns/Buttons/Setting", "open_setting");
            Assert.True(World.Find(window, "MineTab/Role").activeSelf && !World.Find(window, "RedoAvatarTips").activeSelf);
        }
    
        /// <summary>
        /// Fills the name on the next CreateNameWindow that shows and presses Next, then steps
        /// three frames before the caller waits for the next window.
        /// </summary>
        static void Name(string name)
        {
            var window = World.Shown("CreateNameWindow");
            World.Find(window, "Input").GetComponent<InputField>().text = name;
            World.Click(window, "Next");
            PlayerLoop.Step(3);
        }

        [Fact]
        public void RedoAvatar_NameGenderPreviewEditor_ChangeRole_Restart_ReturnGoesBackOnce()
        {
            var window = OpenSettings(2);
            // A rename the server refused (a taken name) leaves no pending name behind for the redo's ChangeRole.
            World.Click(window, "MineTab/Editor");
            World.Find(window, "MineTab/NameInputField").GetComponent<InputField>().text = "小度同学";
            World.Click(window, "MineTab/Confirm");
            PlayerLoop.Step(3);
            World.Event(window, "MineTab/RedoAvatar", "Open_RedoAvatar");
            World.Event(window, "RedoAvatarTips/Confirm", "RedoAvatar");
            Name("重塑者");
            // Return on the gender window goes back to naming, so the name is entered a second
            // time before the gender is chosen.
            World.Click(World.Shown("ChooseGenderWindow"), "Return");
            Name("重塑者");
            var gender = World.Shown("ChooseGenderWindow");
            World.Click(gender, "Man");
            World.Click(gender, "Confirm");
            World.Event(World.Shown("AutoCreateAvatar"), "ToEdit", "toEdit");
            World.Click(World.Shown("CharacterEditorPanel"), "Store");
            var dialog = World.Shown("ServiceRetaining").GetComponent<CommonRemindWindow>();
            Assert.Equal("重新创建角色后，需要重启应用", dialog.content.text);
            bool listed = false;
            // Records whether any CORE_EVENT of type ROLE_LIST arrives; |= keeps it true once
            // seen.
            MessageDispatcher.AddListener(InternalType.CORE_EVENT.ToString(), m => listed |= ((CoreEvent)m.Data).type == "ROLE_LIST", true);
            dialog.confirmBtn.onClick.Invoke();
            // After the confirm the server has the redo's name and gender 0 for the Man choice.
            Assert.Equal(("重塑者", 0), (GameServer.Instance.Me.name, GameServer.Instance.Me.gender));
            // The mine tab shows the redone avatar (its model was the old role's, and stayed after the restart).
            Assert.Equal("Male_5_20k(Clone)", World.Find(window, "MineTab/Role").transform.GetChild(0).name);
            Assert.True(World.Find(window, "MineTab/Role").activeSelf);
            Assert.Equal("重塑者", World.Text(window, "MineTab/Editor/Text"));
            // Right after the confirm the networker is disconnected; the log-in again comes after.
            Assert.False(NetworkManager.Instance.Networker.Connected);
            // The restart logs in again: the role list names the changed role.
            Assert.True(PlayerLoop.RunUntil(() => listed, 15));
            Assert.Equal("重塑者", DllMain.roles.Single().name);
        }
}
}
