/*
 * Checks two props. The big screen's slide, video and play state move only through the game
 * server, so each press takes effect a step later and another user's command changes this client.
 * The VR showcase is aimed at with the left-hand laser, opens a model selector on a released
 * trigger, and spawns a grabbable, scalable model whose playback a button toggles. Press invokes a
 * button's onClick directly, and Release holds a key in the released set for exactly one step.
 */
using System.Linq;
using Baidu.VR;
using Baidu.VR.Zion;
using Baidu.VR.Zion.Server;
using Hotfix;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;
using static Game.Tests.Props.PropsScene;

namespace Game.Tests.Props
{
    // The shared big screen (its content and play state come from the game server) and the VR model showcase.
    public class ScreenTests
    {
        /// <summary>
        /// Id 701 ties the screen to the server's screens[701] entry. The Selector's Item serves as
        /// the template for the content list.
        /// </summary>
        const string Screen = @"
BigScreenPlayer
  : NetworkBigScreen Id=701
  : XRBehaviourUnity scriptClassName=Hotfix.Custom.UI.BigScreenPlayer ExtralDatas=[@Selector, @PPT, @Video]
  Selector
    : XRBehaviourUnity scriptClassName=Hotfix.Custom.UI.BigScreenContentSelector ExtralDatas=[@Selector/All, @Selector/PPT, @Selector/Image, @Selector/Video, @Selector/Close, @Selector/Item, @.]
    All
      : Button
    PPT
      : Button
    Image
      : Button
    Video
      : Button
    Close
      : Button
    Item
      : Button
      Text
        : Text
  PPT
    : XRBehaviourUnity scriptClassName=Hotfix.Custom.UI.BigScreenPPTPlayer ExtralDatas=[@PPT/Image, @PPT/Prev, @PPT/Next, @.]
    Image
      : RawImage
    Prev
      : Button
    Next
      : Button
  Video
    : VideoPlayer
    : XRBehaviourUnity scriptClassName=Hotfix.Custom.UI.BigScreenVideoPlayer ExtralDatas=[@Video/Image, @Video/Time, @Video/Slider, @Video/Play, @Video/Pause, @.]
    Image
      : RawImage
    Time
      : Text
    Slider
      : CustomSlider
    Play
      : Button
    Pause
      : Button";

        static void Press(Transform t) => t.GetComponent<Button>().onClick.Invoke();

        [Fact]
        public void TheScreenJoinsOnTheSharedSlide_PagesVideoAndPauseGoThroughTheServer()
        {
            PlayerLoop.Reset();
            GameServer.Start();
            var screen = Place(Screen);
            var slide = screen.Find("PPT/Image").GetComponent<RawImage>();
            Assert.True(screen.Find("PPT").gameObject.activeSelf);
            Assert.False(screen.Find("Selector").gameObject.activeSelf);
            // The screen joins on the slide the server holds, here "2", with PPT shown and
            // Selector hidden.
            Assert.Equal("2", slide.texture.name);

            // Next does not change the texture right away; the new slide "3" appears only after
            // the server's answer arrives on the next step.
            Press(screen.Find("PPT/Next"));
            Assert.Equal("2", slide.texture.name);
            PlayerLoop.Step();
            Assert.Equal("3", slide.texture.name);
            Press(screen.Find("PPT/Next"));
            PlayerLoop.Step(2);
            // A second Next leaves the slide on "3" even after two steps.
            Assert.Equal("3", slide.texture.name);

            // Another visitor puts the video on; this client pauses it.
            GameServer.Instance.Execute("as 1002 screen 701 content 宣传片");
            var video = screen.Find("Video").GetComponent<VideoPlayer>();
            // The content command switches this client to the video and hides PPT.
            Assert.True(Until(() => video.isPlaying, 2));
            Assert.False(screen.Find("PPT").gameObject.activeSelf);
            Press(screen.Find("Video/Pause"));
            PlayerLoop.Step();
            // The pause reaches the server too: its playing flag for 701 is false, and the Play
            // button is shown.
            Assert.False(video.isPlaying);
            Assert.True(screen.Find("Video/Play").gameObject.activeSelf);
            Assert.False(GameServer.Instance.Props.screens[701].playing);

            // Only clones are taken; the template keeps the name "Item" and is left out.
            var items = screen.Find("Selector").Cast<Transform>().Where(t => t.name == "Item(Clone)").ToArray();
            Assert.Equal(new[] { "世界介绍", "宣传片" }, items.Select(i => i.GetComponentInChildren<Text>(true).text));
            Press(screen.Find("Selector/PPT"));
            // The PPT filter leaves only the first item, the slide show, visible.
            Assert.Equal(new[] { true, false }, items.Select(i => i.gameObject.activeSelf));
            Press(items[0]);
            PlayerLoop.Step();
            Assert.True(screen.Find("PPT").gameObject.activeSelf);
            // Choosing that item returns to PPT on slide "1".
            Assert.Equal("1", slide.texture.name);
        }

        [Fact]
        public void TheSelectorCreatesModel1001_GrabScaleAndPause()
        {
            // The VR platform is booted so that the left hand carries a laser pointer.
            Boot(DllMain.PLATFORM_VR);
            var hand = Player.Instance.leftHand.transform;
            var showcase = Place(@"
Showcase
  : BoxCollider
  : XRBehaviourUnity scriptClassName=Hotfix.Custom.ModelPlayer");
            // The laser pointer needs an EventSystem with LaserPointerInputModule to report hits.
            Place("EventSystem\n  : LaserPointerInputModule");
            // The showcase is placed 3 units along the hand's forward direction, so after a step
            // the pointer hits it.
            showcase.position = hand.position + hand.forward * 3;
            PlayerLoop.Step();
            Assert.Equal(showcase.gameObject, Player.Instance.leftHand.LaserPointer.CurHitObject);

            Release(KeyEnums.TRIGGER);
            var selector = GameObject.Find("ModelSelector(Clone)");
            Assert.True(selector.activeSelf);
            PlayerLoop.Step();
            Press(selector.transform.Find("Model1"));
            Assert.False(selector.activeSelf);
            NetworkAnimator model = null;
            // The model is spawned as a child with NetworkAnimator and
            // LaserStretchableWithCallback; the showcase then turns its own collider off so the
            // pointer reaches the model.
            Assert.True(Until(() => (model = showcase.GetComponentInChildren<NetworkAnimator>()) != null && model.GetComponent<LaserStretchableWithCallback>() != null, 2));
            Assert.Equal("小度机器人", model.name);
            Assert.False(showcase.GetComponent<Collider>().enabled);

            var stretch = model.GetComponent<LaserStretchableWithCallback>();
            // Ownership is cleared first to show that Catch claims it.
            model.IsOwner = false;
            stretch.Catch();
            Assert.True(model.IsOwner);
            stretch.Scale(1.5f);
            Assert.Equal(1.5f, model.LocalScale);
            PlayerLoop.Step();
            Assert.Equal(model.gameObject, Player.Instance.leftHand.LaserPointer.CurHitObject);
            // Each BUTTON_F release toggles playback: the first pauses the model and the second
            // resumes it.
            Release(KeyEnums.BUTTON_F);
            Assert.False(model.Playing);
            Release(KeyEnums.BUTTON_F);
            Assert.True(model.Playing);
        }

        static void Release(KeyEnums key)
        {
            // The key is marked released for one step and then removed, so later steps do not see
            // it again.
            MotionController.Released.Add(key);
            PlayerLoop.Step();
            MotionController.Released.Remove(key);
        }
    }
}
