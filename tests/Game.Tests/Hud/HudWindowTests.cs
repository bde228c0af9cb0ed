/*
 * Builds HUD windows from indented prefab text or bare script hosts, drives each one through its
 * public hooks, button clicks and UI events, and checks what appears under the canvas after a
 * frame or two. Boot and Script come from HudSceneTests through the static using. The permission
 * tests share the ServiceRetaining confirm dialog, found through Confirm. The version check points
 * the HTTP base URL at a local address the test expects to fail, and restores the previous value
 * in a finally block.
 */
using System.Linq;
using System.Threading;
using Baidu.VR;
using Baidu.VR.Zion;
using Baidu.VR.Zion.Internal;
using Baidu.VR.Zion.Internal.Core.Native;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using Baidu.Zion.Internal.UI;
using Hotfix;
using Hotfix.Core;
using Hotfix.Standard;
using Hotfix.Standard.Taxi;
using Hotfix.Standard.UI;
using Hotfix.Standard.UI.Bracelet;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.Hud.HudSceneTests;

namespace Game.Tests.Hud
{
    // The windows and steps that nothing in the code opens each do their one job once built and opened.
    public class HudWindowTests
    {
        /// <summary>
        /// Finds the confirm button of the ServiceRetaining dialog under the canvas's Window layer;
        /// callers step the loop first, because if the dialog is not there Find returns null and
        /// GetComponent throws.
        /// </summary>
        static Button Confirm() => GameObject.Find("Canvas(Clone)/Window/ServiceRetaining(Clone)/Confirm").GetComponent<Button>();

        [Fact]
        public void ViolationNotice_ShowsTheTextOfItsCountAndCloses()
        {
            Boot(DllMain.PLATFORM_PCWIN);
            // ExtralDatas lists the children the script binds, in order: the Ok button, then the
            // three texts.
            var window = Script<ViolationNoticeWindow>(@"
Notice
  : XRBehaviourUnity scriptClassName=Hotfix.Standard.UI.ViolationNoticeWindow ExtralDatas=[@Ok, @First, @Second, @Third]
  Ok
    : Button
    Label
      : Text
  First
    : Text
  Second
    : Text
  Third
    : Text");
            bool closed = false;
            window.closeNotice = () => closed = true;
            // SetUIContent(2) leaves only Second active, so the count picks one text by its
            // 1-based position.
            window.SetUIContent(2);
            var root = window.BaseMono.transform;
            Assert.Equal(new[] { false, true, false }, new[] { "First", "Second", "Third" }.Select(n => root.Find(n).gameObject.activeSelf));
            // Invoking Ok's onClick runs the closeNotice callback set above.
            root.Find("Ok").GetComponent<Button>().onClick.Invoke();
            Assert.True(closed);
        }

        [Fact]
        public void VoiceInteraction_AsksForTheMicrophone()
        {
            Boot(DllMain.PLATFORM_PCWIN);
            var window = Script<VoiceInteractionWindow>("Voice\n  : XRBehaviourUnity scriptClassName=Hotfix.Standard.UI.VoiceInteractionWindow");
            // The window has no children; the openCheckPemission event opens the shared confirm
            // dialog two frames later.
            window.OnUIEventListener("openCheckPemission", window.BaseMono.gameObject);
            PlayerLoop.Step(2);
            Confirm().onClick.Invoke();
            // Confirming grants RECORD_AUDIO through the device interface.
            Assert.True(ZionDeviceInterface.Instance.HasUserAuthorizedPermission(PermissionType.RECORD_AUDIO));
        }

        [Fact]
        public void BackBorn_AsksToGoToTheSpawnPointOrCancels()
        {
            Boot(DllMain.PLATFORM_VR);
            var panel = Script<Hotfix.Standard.UI.VoiceCall.VR_BackBornPanel>("BackBorn\n  : XRBehaviourUnity scriptClassName=Hotfix.Standard.UI.VoiceCall.VR_BackBornPanel");
            // BackBorn_Confirm opens the dialog, whose content mentions the spawn point.
            panel.OnUIEventListener("BackBorn_Confirm", null);
            PlayerLoop.Step(2);
            Assert.Contains("出生点", GameObject.Find("Canvas(Clone)/Window/ServiceRetaining(Clone)/Content").GetComponent<Text>().text);
            panel.OnUIEventListener("BackBorn_Cancel", null);
            PlayerLoop.Step();
            // BackBorn_Cancel destroys the panel's host, which reads as null through Unity's ==
            // after one frame.
            Assert.True(panel.BaseMono == null);
        }

        [Fact]
        public void Permission_OpensTheAgreementInAWebView()
        {
            Boot(DllMain.PLATFORM_PCWIN);
            var window = Script<PermissionWindow>(@"
Permission
  : XRBehaviourUnity scriptClassName=Hotfix.Standard.UI.PermissionWindow ExtralDatas=[@Text, @Ok, @Agreement, @Privacy]
  Text
    : TextMeshProUGUI
  Ok
    : Button
    Label
      : Text
  Agreement
    : Button
  Privacy
    : Button");
            // Clicking Privacy opens the ProtocolWebView under the Window layer; only the end of
            // its Url is checked.
            window.BaseMono.transform.Find("Privacy").GetComponent<Button>().onClick.Invoke();
            PlayerLoop.Step(2);
            var web = GameObject.Find("Canvas(Clone)/Window/ProtocolWebView(Clone)").GetComponent<CommonWebView>();
            Assert.EndsWith("/privacy", web.Url);
        }

        [Fact]
        public void MessageTips_ShowsItsMessageAndCloses()
        {
            Boot(DllMain.PLATFORM_PCWIN);
            var go = PrefabFile.Parse("Tips\n  : XRBehaviourUnity scriptClassName=Hotfix.Standard.UI.MessageTipsPanel\n  Text\n    : Text\n  Close\n    : Button");
            // The panel shows its message in a later frame, so the message is set right after
            // parsing and one Step displays it.
            go.GetXRComponent<MessageTipsPanel>().message = "网络异常";
            PlayerLoop.Step();
            Assert.Equal("网络异常", go.transform.Find("Text").GetComponent<Text>().text);
            // Close destroys the host object, which compares equal to null a frame later.
            go.transform.Find("Close").GetComponent<Button>().onClick.Invoke();
            PlayerLoop.Step();
            Assert.True(go == null);
        }

        [Fact]
        public void FriendVerifyResult_TellsTheAnswerThenGoes()
        {
            Boot(DllMain.PLATFORM_PCWIN);
            var phones = new GameObject("PhoneListenerManager");
            phones.AddComponent<XRBehaviourUnity>().scriptClassName = "Hotfix.Standard.UI.Bracelet.PhoneListenerManager";
            // One Step starts PhoneListenerManager before its friend cache is filled, since the
            // result text takes the friend's name for id 1002 from it.
            PlayerLoop.Step();
            PhoneListenerManager.Instance.cachedFriends[1002] = new Friend { id = 1002, name = "小度同学" };
            TipsManager.Instance.ShowFriendApplyResponseTips(new FriendApply { id = 1002, accept = true });
            PlayerLoop.Step(2);
            var result = GameObject.Find("Canvas(Clone)/Tips/FriendVerifyResultPanel(Clone)/Result");
            Assert.Equal("小度同学已通过您的好友申请", result.GetComponent<Text>().text);
            // The result panel under Tips is gone by 10.1 s.
            PlayerLoop.Run(10.1f);
            Assert.True(result == null);
        }

        [Fact]
        public void VREmoji_PutsAnEffectOverTheHeadForFiveSeconds()
        {
            Boot(DllMain.PLATFORM_VR);
            var emoji = PrefabFile.Parse("Emoji\n  : XRBehaviourUnity scriptClassName=Hotfix.Standard.UI.Emoji.VREmojiManager ExtralDatas=[@Return]\n  Return\n    : Button");
            // Emoji_Like adds one effect under the headset transform at once, with no frame
            // needed; it is removed within 5.1 s.
            emoji.GetComponent<XRBehaviourUnity>().OnUIEventListener("Emoji_Like", null);
            Assert.Equal(1, Player.Instance.hmdTransform.childCount);
            PlayerLoop.Run(5.1f);
            Assert.Equal(0, Player.Instance.hmdTransform.childCount);
        }

        [Fact]
        public void TexiGetOn_ListsThePlacesToGo()
        {
            Boot(DllMain.PLATFORM_PCWIN);
            var go = PrefabFile.Parse(@"
GetOn
  : AudioTTS
  : XRBehaviourUnity scriptClassName=Hotfix.Standard.Taxi.TexiGetOnWindow ExtralDatas=[@Content, @Button]
  Content
  !Button
    : Button
    Text
      : Text");
            // After one Step, Content holds one row for each place, each with its own Text, in
            // order.
            PlayerLoop.Step();
            var content = go.transform.Find("Content");
            Assert.Equal(new[] { "目标地点0", "目标地点1", "目标地点2" },
                Enumerable.Range(0, content.childCount).Select(i => content.GetChild(i).Find("Text").GetComponent<Text>().text));
            // The AudioTTS component on the same object is given the first mobile guide step's
            // key.
            Assert.Equal("mobile_guide_step_1", go.GetComponent<Baidu.VR.Zion.Global.AudioTTS>().TTSKey);
        }

        [Fact]
        public void VersionCheck_EndsOnTheServicesAnswerAndReadsAForcedUpdate()
        {
            Boot(DllMain.PLATFORM_PCWIN);
            string url = HttpProtocol.BaseUrl;
            // The base URL is swapped for a local address whose request is expected to fail; the
            // finally puts the old value back even when an assert throws.
            HttpProtocol.BaseUrl = "http://127.0.0.1:9";
            try
            {
                var handle = new RequestVersionDataHandle();
                // Polls up to 500 frames with a 10 ms sleep between them, so the request's answer
                // can arrive from outside the loop before keepWaiting is checked again.
                for (int i = 0; i < 500 && handle.keepWaiting; i++) { PlayerLoop.Step(); Thread.Sleep(10); }
                // The failure result is ErrorCode -1 together with a non-empty message.
                Assert.Equal(-1, handle.ErrorCode);
                Assert.False(string.IsNullOrEmpty(handle.ErrorMessage));
            }
            finally { HttpProtocol.BaseUrl = url; }

            var version = new VersionData();
            // upgrade_status 2 reads as an update that is forced.
            version.ParseJson("{\"code\":0,\"message\":\"ok\",\"data\":{\"upgrade_status\":2,\"new_version\":\"2.1.0\",\"app_url\":\"https://dl/app.apk\",\"upgrade_infos\":[{\"info\":\"a\"},{\"info\":\"b\"}]}}");
            Assert.True(version.HasUpdate && version.ForcedUpdating);
            // UpdateInfo puts a newline after each info, so "a" and "b" become "a\nb\n".
            Assert.Equal(("2.1.0", "a\nb\n"), (version.NewVersionNumber, version.UpdateInfo));
        }

        [Fact]
        public void RequestPermission_WaitsForTheAnswerThenAsksForLocation()
        {
            Boot(DllMain.PLATFORM_PCWIN);
            var step = new CheckRequestPemission();
            PlayerLoop.Step(2);
            // The step keeps waiting while the dialog is open, checked two frames after it starts.
            Assert.True(step.keepWaiting);
            Confirm().onClick.Invoke();
            // A click on Confirm ends the wait at once, with no frame between, and grants
            // ACCESS_FINE_LOCATION.
            Assert.False(step.keepWaiting);
            Assert.True(ZionDeviceInterface.Instance.HasUserAuthorizedPermission(PermissionType.ACCESS_FINE_LOCATION));
        }
    }
}
