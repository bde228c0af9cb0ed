/*
 * Drives the tutorial steps and the avatar-preview window inside the test process, stepping the
 * player loop by hand and asserting on the objects the UI creates. Every test first calls Start,
 * which resets the loop, forces a logged-in user, sets all three platform fields and then waits
 * for the Zion init callback. Find, Click and Done all work on the cloned canvas under W. Click
 * fires each pointer-click handler on an object and then steps one frame, and Done runs the loop
 * until a tutorial step stops waiting. Both tests set AssetsCenter.Platform back to 0 in a finally
 * block.
 */
using Baidu.VR;
using Baidu.VR.Zion;
using Baidu.VR.Zion.Internal;
using Baidu.VR.Zion.Internal.Core.Native;
using Hotfix;
using Hotfix.Standard;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Onboarding
{
    // In-process once the UI canvas is up: the tutorial steps that Balcony yields (CheckGuide1/2/XiaoduComplete), on
    // the VR headset, a phone and a desktop, and the "Course" mark that keeps a finished tutorial from showing again.
    // And the automatic avatar preview that Balcony's AutoCreateEdit opens.
    public class InProcessTests
    {
        /// <summary>
        /// Prefix for every lookup. Windows are clones under the cloned canvas, so
        /// "BeginnerGuideWindow1(Clone)/Next" resolves to
        /// Canvas(Clone)/Window/BeginnerGuideWindow1(Clone)/Next.
        /// </summary>
        const string W = "Canvas(Clone)/Window/";

        /// <summary>
        /// The tutorial test calls this three times in a row with different platforms, so each call
        /// starts from a reset loop and re-runs init on top of the previous one.
        /// </summary>
        static void Start(int platform)
        {
            PlayerLoop.Reset();
            // A logged-in user, not a guest (the flag is the hot-fix's static; an earlier test's guest login may have set it).
            typeof(CheckMainProcess).Assembly.GetType("Hotfix.Standard.GuestLogic").GetField("NeedGuestLogic").SetValue(null, false);
            // One chained assignment makes asset loading and both DllMain classes agree on the
            // platform. Only AssetsCenter.Platform is put back to 0 by the tests' finally blocks.
            AssetsCenter.Platform = DllMain.curPlatform = Hotfix.Custom.DllMain.curPlatform = platform;
            bool ready = false;
            // InitAsync reports completion only through its callback, so the flag is polled.
            // RunUntil steps until the flag is set or the budget of 5 runs out, and the assert
            // fails the test if init never finishes.
            Zion.Instance.InitAsync(() => ready = true);
            Assert.True(PlayerLoop.RunUntil(() => ready, 5));
        }

        static GameObject Find(string path) => GameObject.Find(W + path);

        static void Click(string path) => Click(Find(path));

        /// <summary>
        /// Builds a left-button click and hands it straight to every IPointerClickHandler on the
        /// object, with no raycast, so an object covered by other UI still receives it. A path that
        /// Find did not resolve gives a null go, and the GetComponents call on it throws.
        /// </summary>
        static void Click(GameObject go)
        {
            var click = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left };
            foreach (var handler in go.GetComponents<IPointerClickHandler>()) handler.OnPointerClick(click);
            // The extra frame gives the click's follow-up work a chance to run before the caller
            // looks up the next object.
            PlayerLoop.Step();
        }

        /// <summary>
        /// A tutorial step is a CustomYieldInstruction whose keepWaiting turns false once the step
        /// completes. This returns whether that happened within a budget of 10.
        /// </summary>
        static bool Done(CustomYieldInstruction step) => PlayerLoop.RunUntil(() => !step.keepWaiting, 10);

        [Fact]
        public void TutorialsOnTheHeadsetThePhoneAndTheDesktop()
        {
            try
            {
                // Headset leg. Each Check* object is created first and then given one loop run,
                // after which its window can be found.
                Start(DllMain.PLATFORM_VR);
                var guide1 = new CheckGuide1Complete();
                PlayerLoop.Run(1);
                Assert.Null(Find("BeginnerGuideWindow1(Clone)/Skip")); // only the desktops wire skip
                Click("BeginnerGuideWindow1(Clone)/Next");
                Assert.True(Done(guide1));
                var guide2 = new CheckGuide2Complete();
                PlayerLoop.Run(1);
                const string VR = "BeginnerGuideWindow2(Clone)/";
                // The second guide opens on its first page, so Back is absent. Next and then Back
                // move between pages, as the Right and then the Left object appearing shows.
                Assert.Null(Find(VR + "Back"));
                Click(VR + "Next");
                Assert.NotNull(Find(VR + "Right"));
                Click(VR + "Back");
                Assert.NotNull(Find(VR + "Left"));
                Click(VR + "Next");
                Click(VR + "Next");
                // After two more Next clicks the last page relabels Next with the close_btn key,
                // and one further click ends the step.
                Assert.Equal("close_btn", Find(VR + "Next/Label").GetComponent<Text>().text);
                Click(VR + "Next");
                Assert.True(Done(guide2));
                var xiaodu = new CheckGuideXiaoduComplete();
                PlayerLoop.Run(1);
                // The voice step ends only after the permission is asked for and granted. The
                // asserts then check that recording permission is held and that voice listening
                // has started.
                Click("XiaoduGuideWindow(Clone)/XiaoduParts/Permission/Ask");
                Click("XiaoduGuideWindow(Clone)/AskPermission/PermitAndClose");
                Assert.True(Done(xiaodu));
                Assert.True(ZionDeviceInterface.Instance.HasUserAuthorizedPermission(PermissionType.RECORD_AUDIO));
                Assert.True(VoiceCheck.Instance.Listening);

                // Phone leg. With Course set to 2, a new guide-2 step is done at once, without
                // even one frame. Setting it back to 0 makes the next step open its window.
                Start(DllMain.PLATFORM_MOBILE);
                PlayerPrefs.SetInt("Course", 2);
                Assert.False(new CheckGuide2Complete().keepWaiting);
                PlayerPrefs.SetInt("Course", 0);
                var mobile = new CheckGuide2Complete();
                PlayerLoop.Run(6);
                const string M = "BeginnerGuideWindow2(Clone)/GuidePart/";
                Assert.Equal("四处转转", Find(M + "Title").GetComponent<Text>().text);
                var camera = Player.Instance.GetComponent<PlayerThirdCamera>().GetThirdCamera().transform;
                // Each action makes one movement the guide waits for: a step forward, a step
                // sideways, a camera turn, then a camera pitch. One loop run after each lets the
                // guide move on to its next page.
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
                // After the four movements the guide is on its voice page, and the progress fill
                // reads 0.8, compared to 3 decimal places.
                Assert.Equal("小度语音助手", Find(M + "Title").GetComponent<Text>().text);
                Assert.Equal(0.8f, Find(M + "Progress").GetComponent<Image>().fillAmount, 3);
                Click(M + "Xiaodu");
                Assert.True(Done(mobile));
                // Finishing the phone guide through its voice page leaves Course at 1.
                Assert.Equal(1, PlayerPrefs.GetInt("Course"));

                // Desktop leg. Here the first guide has a Skip button. Skipping it marks the whole
                // tutorial done, so new guide-2, guide-1 and voice steps all report done without
                // waiting.
                Start(DllMain.PLATFORM_PCWIN);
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

        [Fact]
        public void ThePreviewSwitchesStyleTurnsAndFramesHalfOrFull()
        {
            // Taken outside the try so the finally can destroy the cached models even when an
            // assert fails.
            var models = AvatarModelManager.Instance;
            try
            {
                Start(DllMain.PLATFORM_PCWIN);
                // Starts the female high models for the three styles the window switches between.
                // The wait below gives all three a budget of 5 to exist before the window opens.
                foreach (var style in new[] { AvatarStyle.Style_3, AvatarStyle.Style_5, AvatarStyle.Style_7 })
                    models.CreateHighAvatarModelAsync(style, AvatarGender.Female);
                AvatarModel Model(AvatarStyle style) => models.GetHighAvatarModel(style, AvatarGender.Female);
                Assert.True(PlayerLoop.RunUntil(() => Model(AvatarStyle.Style_7) != null && Model(AvatarStyle.Style_3) != null && Model(AvatarStyle.Style_5) != null, 5));
                GameObject window = null;
                Addressables.InstantiateAsync("UI/AutoCreateAvatar.prefab").Completed += h => window = h.Result;
                Assert.True(PlayerLoop.RunUntil(() => window != null, 5));
                // The window's behaviour is reached through DllClass, so its methods and fields
                // are called by reflection. Setting the gender first and then calling ShowPreview
                // puts the Style_3 model's render texture on the image.
                var preview = window.GetComponent<XRBehaviourUnity>().DllClass;
                preview.GetType().GetMethod("SetGender").Invoke(preview, new object[] { AvatarGender.Female });
                preview.GetType().GetMethod("ShowPreview").Invoke(preview, null);
                var image = window.transform.Find("Model/Image").GetComponent<RawImage>();
                Assert.Same(Model(AvatarStyle.Style_3).GetRenderTexture(), image.texture);

                // Choosing Realism activates the Style_7 model, deactivates Style_3 and moves
                // Style_7's render texture onto the same image.
                Click(window.transform.Find("Realism").gameObject);
                var realism = Model(AvatarStyle.Style_7);
                Assert.True(realism.BaseMono.gameObject.activeSelf);
                Assert.False(Model(AvatarStyle.Style_3).BaseMono.gameObject.activeSelf);
                Assert.Same(realism.GetRenderTexture(), image.texture);
                // A horizontal drag of +50 leaves the Model child at a y angle of 350, which is 50
                // back from a full turn. The angle is compared to 2 decimal places.
                image.GetComponent<UIDragHandler>().OnDrag(new PointerEventData(EventSystem.current) { delta = new Vector2(50, 0) });
                Assert.Equal(350f, realism.BaseMono.transform.Find("Model").localEulerAngles.y, 2);

                var camera = realism.BaseMono.transform.Find("Camera");
                // HalfBody and FullBody move the one Camera child to the local position of the
                // CameraHalf or CameraFull marker. The 0.5 run gives that move time to settle, and
                // HalfBodyBG is active only for half body.
                Click(window.transform.Find("HalfBody").gameObject);
                PlayerLoop.Run(0.5f);
                Assert.Equal(realism.BaseMono.transform.Find("CameraHalf").localPosition, camera.localPosition);
                Assert.True(window.transform.Find("HalfBodyBG").gameObject.activeSelf);
                Click(window.transform.Find("FullBody").gameObject);
                PlayerLoop.Run(0.5f);
                Assert.Equal(realism.BaseMono.transform.Find("CameraFull").localPosition, camera.localPosition);
                Assert.False(window.transform.Find("HalfBodyBG").gameObject.activeSelf);

                bool edit = false;
                // The toEdit event goes through the window's UI event listener, and the onToEdit
                // hook set by reflection records the hand-off. After it, the self avatar's static
                // id is 3, the unchosen Style_3 model is gone and the chosen Style_7 model is
                // still cached.
                preview.GetType().GetField("onToEdit").SetValue(preview, (System.Action)(() => edit = true));
                window.GetComponent<XRBehaviourUnity>().OnUIEventListener("toEdit", null);
                PlayerLoop.Step();
                Assert.True(edit);
                Assert.Equal(3UL, models.GetSelfAvatarStaticId());
                Assert.True(Model(AvatarStyle.Style_3) == null && Model(AvatarStyle.Style_7) == realism);
            }
            finally
            {
                // Destroys the cached avatar models so the ones loaded here do not carry over to
                // later tests.
                models.DestroyCachedAvatarModel(true);
                AssetsCenter.Platform = 0;
            }
        }
    }
}
