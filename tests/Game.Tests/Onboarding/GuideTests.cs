using Baidu.VR;
using Baidu.VR.Zion;
using Baidu.VR.Zion.Internal;
using Baidu.VR.Zion.Internal.Core.Native;
using Hotfix;
using Hotfix.Standard;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Onboarding
{
    // O6, in-process once the UI canvas is up: the tutorial steps that Balcony yields (CheckGuide1/2/XiaoduComplete), on the
    // VR headset, a phone and a desktop; and the "Course" mark that keeps a finished tutorial from showing again.
    public class GuideTests
    {
        const string W = "Canvas(Clone)/Window/";

        static void Start(int platform)
        {
            PlayerLoop.Reset();
            // A logged-in user, not a guest (the flag is the hot-fix's static; an earlier test's guest login may have set it).
            typeof(CheckMainProcess).Assembly.GetType("Hotfix.Standard.GuestLogic").GetField("NeedGuestLogic").SetValue(null, false);
            AssetsCenter.Platform = DllMain.curPlatform = Hotfix.Custom.DllMain.curPlatform = platform;
            bool ready = false;
            Zion.Instance.InitAsync(() => ready = true);
            Assert.True(PlayerLoop.RunUntil(() => ready, 5));
        }

        static GameObject Find(string path) => GameObject.Find(W + path);

        static void Click(string path)
        {
            Find(path).GetComponent<Button>().OnPointerClick(new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left });
            PlayerLoop.Step();
        }

        static bool Done(CustomYieldInstruction step) => PlayerLoop.RunUntil(() => !step.keepWaiting, 10);

        [Fact]
        public void O6_TutorialsOnTheHeadsetThePhoneAndTheDesktop()
        {
            try
            {
                Start(1);
                var guide1 = new CheckGuide1Complete();
                PlayerLoop.Run(1);
                Click("BeginnerGuideWindow1(Clone)/Next");
                Assert.True(Done(guide1));
                var guide2 = new CheckGuide2Complete();
                PlayerLoop.Run(1);
                const string VR = "BeginnerGuideWindow2(Clone)/";
                Assert.Null(Find(VR + "Back"));
                Click(VR + "Next");
                Assert.NotNull(Find(VR + "Right"));
                Click(VR + "Back");
                Assert.NotNull(Find(VR + "Left"));
                Click(VR + "Next");
                Click(VR + "Next");
                Assert.Equal("close_btn", Find(VR + "Next/Label").GetComponent<Text>().text);
                Click(VR + "Next");
                Assert.True(Done(guide2));
                var xiaodu = new CheckGuideXiaoduComplete();
                PlayerLoop.Run(1);
                Click("XiaoduGuideWindow(Clone)/XiaoduParts/Permission/Ask");
                Click("XiaoduGuideWindow(Clone)/AskPermission/PermitAndClose");
                Assert.True(Done(xiaodu));
                Assert.True(ZionDeviceInterface.Instance.HasUserAuthorizedPermission(PermissionType.RECORD_AUDIO));
                Assert.True(VoiceCheck.Instance.Listening);

                Start(2);
                PlayerPrefs.SetInt("Course", 2);
                Assert.False(new CheckGuide2Complete().keepWaiting);
                PlayerPrefs.SetInt("Course", 0);
                var mobile = new CheckGuide2Complete();
                PlayerLoop.Run(6);
                const string M = "BeginnerGuideWindow2(Clone)/GuidePart/";
                Assert.Equal("四处转转", Find(M + "Title").GetComponent<Text>().text);
                var camera = Player.Instance.GetComponent<PlayerThirdCamera>().GetThirdCamera().transform;
                foreach (var move in new System.Action[]
                {
                    () => Player.Instance.transform.position += new Vector3(0, 0, 1),
                    () => Player.Instance.transform.position += new Vector3(1, 0, 0),
                    () => camera.eulerAngles = new Vector3(0, 90, 0),
                    () => camera.eulerAngles = new Vector3(40, 90, 0),
                })
                {
                    move();
                    PlayerLoop.Run(1);
                }
                Assert.Equal("小度语音助手", Find(M + "Title").GetComponent<Text>().text);
                Assert.Equal(0.8f, Find(M + "Progress").GetComponent<Image>().fillAmount, 3);
                Click(M + "Xiaodu");
                Assert.True(Done(mobile));
                Assert.Equal(1, PlayerPrefs.GetInt("Course"));

                Start(4);
                var skipped = new CheckGuide1Complete();
                PlayerLoop.Run(1);
                Click("BeginnerGuideWindow1(Clone)/Skip");
                Assert.True(Done(skipped));
                Assert.False(new CheckGuide2Complete().keepWaiting);
                Assert.False(new CheckGuide1Complete().keepWaiting);
                Assert.False(new CheckGuideXiaoduComplete().keepWaiting);
            }
            finally { AssetsCenter.Platform = 0; }
        }
    }
}
