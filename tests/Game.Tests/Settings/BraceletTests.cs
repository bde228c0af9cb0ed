/*
 * Tests the in-world bracelet's menu, beginner guide and radio. The Bracelet helper looks the
 * bracelet up by name and opens its main panel by feeding a right-hand gaze hover into the
 * bracelet model's listener. Each fact starts the world on a given platform and then drives frames
 * (Step) or seconds (Run) of PlayerLoop before asserting. Several checks read singletons
 * (GuideManager, RadioManager, ClientManager, the game server's Configs) that the earlier calls in
 * the same fact changed, so the order of steps matters.
 */
using System.Linq;
using Baidu.VR.Zion;
using Baidu.VR.Zion.Global;
using Baidu.VR.Zion.Global.Event;
using Baidu.VR.Zion.Internal;
using Baidu.VR.Zion.Internal.Core.Native;
using Baidu.VR.Zion.Server;
using Baidu.Zion.Internal.UI;
using Hotfix;
using Hotfix.Standard;
using Hotfix.Standard.UI;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Settings
{
    static class Bracelet
    {
        /// <summary>
        /// Single throws unless exactly one transform is named "Bracelet", so a duplicate or
        /// missing bracelet fails the test here; the lookup is redone on every use.
        /// </summary>
        public static GameObject Root => Object.FindObjectsOfType<Transform>().Single(t => t.name == "Bracelet").gameObject;

        /// <summary>The pointer's gaze enters the bracelet (which flips the menu) while the menu is closed; returns the menu.</summary>
        public static GameObject OpenMenu()
        {
            // The path is fixed relative to the bracelet root; Find returns null if the panel is
            // renamed or moved.
            var menu = Root.transform.Find("PupWindowParent/BraceletMainPanel").gameObject;
            // A hover toggles the menu, so it is sent only while the panel is inactive; hovering
            // an open menu would close it again.
            if (!menu.activeSelf) Root.transform.Find("Model").GetComponent<TeleportEventListener>().OnHoverEnter(Teleport.GazeType.RightHand);
            // Two frames let the toggle take effect; activeInHierarchy then also requires the
            // panel's parents to be active.
            PlayerLoop.Step(2);
            Assert.True(menu.activeInHierarchy);
            return menu;
        }
    }

    public class BraceletTests : WorldTest
    {
        [Fact]
        public void GazeOpensTheMenu_ButtonsOpenTheirWindows_MenuHidesAfter10s_GuideSteps()
        {
            // The VR platform is the one where the bracelet and its guide steps appear.
            World.Start(DllMain.PLATFORM_VR);
            // The Xiaodu guide hands over to the bracelet's step 1 (BeginnerGuideXiaodu).
            GuideManager.Instance.currStep = Hotfix.Custom.UI.BeginnerGuide.GuideStep.XIAODU;
            // The guide step is set directly, and two frames pass so the bracelet's guide popup
            // picks up the new step.
            PlayerLoop.Step(2);
            var root = Bracelet.Root;
            Assert.Equal("希壤全能手环", World.Text(root, "PupWindowParent/VRGuidePupWindow/Title"));
            Assert.Equal("vr_guide_step_1", root.GetComponentInChildren<AudioTTS>().TTSKey);
            var menu = Bracelet.OpenMenu();
            // Opening the menu by gaze advances the guide to step 2, and Setting stays disabled
            // while the guide runs.
            Assert.Equal(2, GuideManager.Instance.currStep);
            Assert.Equal("来拍张照吧！", World.Text(root, "PupWindowParent/VRGuidePupWindow/Title"));
            Assert.False(World.Find(menu, "Btns/Buttons/Setting").GetComponent<Button>().interactable);
            World.Event(menu, "Btns/Buttons/Camera", "camera");
            Assert.Equal(3, GuideManager.Instance.currStep);
            Assert.Equal("1，2，3，茄子~", World.Text(root, "PupWindowParent/VRGuidePupWindow/Title"));
            // The Camera button advances to step 3 and hides the menu.
            Assert.False(menu.activeSelf);
            // Step 4: the first photo with the bracelet's camera ends the guide; the handle tips show for 10 s.
            var camera = World.Shown("CameraShootPanel");
            World.Click(camera, "CameraBtn");
            // Run counts seconds, not frames: five seconds for the photo to be taken and the guide
            // to finish.
            PlayerLoop.Run(5);
            Assert.Equal("vr_guide_step_3", root.GetComponentInChildren<AudioTTS>().TTSKey);
            Assert.False(GuideManager.Instance.isGuideMode || camera.activeInHierarchy);
            var tips = World.Find(root, "PupWindowParent/HandleTips");
            var trigger = World.Find(root, "Model").GetComponent<Collider>();
            // While the handle tips show, the model's collider is off, so gaze cannot reopen the
            // menu.
            Assert.True(tips.activeSelf && !trigger.enabled);
            PlayerLoop.Run(10);
            Assert.False(tips.activeSelf || !trigger.enabled);
            // Setting becomes interactable only once the guide has ended.
            Assert.True(World.Find(Bracelet.OpenMenu(), "Btns/Buttons/Setting").GetComponent<Button>().interactable);

            // The menu opened above is still shown, so the button is reached through the earlier
            // reference.
            World.Event(menu, "Btns/Buttons/Friend", "friend");
            Assert.False(menu.activeSelf);
            World.Shown("FriendPanel");

            World.Event(Bracelet.OpenMenu(), "Btns/Buttons/Setting", "open_setting");
            PlayerLoop.Step(2);
            var settings = Object.FindObjectsOfType<Transform>().Single(t => t.name == "SettingsWindow(Clone)").gameObject;
            Assert.True(settings.activeInHierarchy);

            World.Event(Bracelet.OpenMenu(), "Btns/Buttons/Backpack", "backpack");
            PlayerLoop.Step(2);
            var gifts = World.Only<CommonWebView>();
            Assert.Equal(HttpProtocol.GIFT_LIST_URL, gifts.Url);
            World.Click(gifts.gameObject, "Close");
            PlayerLoop.Step(1);
            // The canvas closed the gift view: the window under it shows again.
            Assert.True(gifts == null && settings.activeInHierarchy);

            // The audio permission is granted first so that mic_open can enable the microphone.
            ZionDeviceInterface.Instance.Granted.Add(PermissionType.RECORD_AUDIO);
            World.Event(menu, "Btns/Buttons/Mic/Open", "mic_open");
            Assert.True(ClientManager.Instance.GetMicrophoneEnable());
            Assert.True(World.Find(menu, "Btns/Buttons/Mic/Close").activeSelf);
            World.Event(menu, "Btns/Buttons/Mic/Close", "mic_close");
            Assert.False(ClientManager.Instance.GetMicrophoneEnable());
            Assert.True(World.Find(menu, "Btns/Buttons/Mic/Open").activeSelf);
            World.Event(menu, "Btns/Buttons/Xiaodu", "xiaodu");
            Assert.True(VoiceCheck.Instance.WindowOpen && VoiceCheck.Instance.Listening);
            // Only a change is checked: the radio may be playing or stopped beforehand, and the
            // button toggles it either way.
            bool radio = RadioManager.Instance.GetPlayStatus();
            World.Event(Bracelet.OpenMenu(), "Btns/Buttons/Radio", "diantai");
            Assert.NotEqual(radio, RadioManager.Instance.GetPlayStatus());
            World.Event(Bracelet.OpenMenu(), "Btns/Buttons/Album", "album");
            World.Shown("panel_PhotoAlbum");
            World.Event(Bracelet.OpenMenu(), "Btns/Buttons/Emoji", "emoji");
            World.Shown("Emoji");

            Bracelet.OpenMenu();
            // Hovering the panel itself keeps it open: 9.5 s in, it still shows.
            menu.GetComponent<TeleportEventListener>().OnHoverEnter(Teleport.GazeType.RightHand);
            PlayerLoop.Run(9.5f);
            Assert.True(menu.activeSelf);
            menu.GetComponent<TeleportEventListener>().OnHoverExit(Teleport.GazeType.RightHand);
            // The hide timer starts at hover exit: 9.5 s after the exit the menu still shows, and
            // one more second (10.5 s) hides it.
            PlayerLoop.Run(9.5f);
            Assert.True(menu.activeSelf);
            PlayerLoop.Run(1);
            Assert.False(menu.activeSelf);
        }

        [Fact]
        public void TheHeadsetStartsTheRadioWithTheBracelet()
        {
            World.Start(DllMain.PLATFORM_VR);
            // On the headset the radio starts by itself within two seconds, with no HUD button
            // involved.
            PlayerLoop.Run(2);
            Assert.Contains(Object.FindObjectsOfType<MediaPlayerCtrl>(), p => p.m_strFileName == "http://127.0.0.1:8600/radio/live.m3u8" && p.enabled);
        }

        [Fact]
        public void RadioConfig_StreamUrl_Toggle_ChoiceKept_RetriedAfterAFailedFetch()
        {
            World.Start(DllMain.PLATFORM_PCWIN);
            // The HUD's radio button: child 0 shows while playing, child 1 while stopped.
            var button = new GameObject("Radio");
            new GameObject("On").transform.SetParent(button.transform);
            new GameObject("Off").transform.SetParent(button.transform);
            var radio = RadioManager.Instance;
            radio.Open(button);
            radio.checkState();
            PlayerLoop.Step(3);
            var player = Object.FindObjectsOfType<MediaPlayerCtrl>().Single();
            Assert.Equal("http://127.0.0.1:8600/radio/live.m3u8", player.m_strFileName);
            Assert.True(player.enabled && button.transform.GetChild(0).gameObject.activeSelf);

            // The toggle stops playback; reopening afterwards keeps the stopped choice instead of
            // restarting.
            radio.ChangePlayStatus(button);
            PlayerLoop.Step(2);
            Assert.False(player.enabled || button.transform.GetChild(0).gameObject.activeSelf);
            radio.Open(button);
            Assert.False(radio.GetPlayStatus());

            var configs = GameServer.Instance.Configs;
            var config = configs["radio_config"];
            // Without radio_config the fetch fails and the state returns to 0; the restored config
            // carries a new stream URL.
            configs.Remove("radio_config");
            radio.ChangePlayStatus(button);
            PlayerLoop.Step(3);
            Assert.Equal(0, radio.radioState);
            config["data"]["play_url"] = "http://127.0.0.1:8600/radio/news.m3u8";
            configs["radio_config"] = config;
            // 61 seconds gives the manager time to retry the fetch and start the new stream.
            PlayerLoop.Run(61);
            Assert.Equal("http://127.0.0.1:8600/radio/news.m3u8", player.m_strFileName);
            Assert.True(player.enabled);
        }
    }
}
