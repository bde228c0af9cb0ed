/*
 * Runs the backpack window and its QR window in-process after World.Start. Tab events switch which
 * of three lists shows, and item cells are clicked and used through World.Click. PlayerLoop steps
 * between actions let the window's updates land before each assertion. Names reads the item names
 * one list shows, and UIEventSenderSend sends a Click event to a tab, then steps a frame. The QR
 * test points HttpProtocol.QRCODE_URL at a local QRService and collects logged errors, so it
 * checks both the served image and the failure once the service is disposed.
 */
using System.Collections.Generic;
using System.Linq;
using Baidu.VR.Zion;
using Baidu.VR.Zion.Internal;
using Baidu.VR.Zion.Server;
using Hotfix;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Settings
{
    public class BackpackTests : WorldTest
    {
        /// <summary>
        /// Reads the text of each Text component named Name under list, in hierarchy order, so
        /// assertions compare cell names in the order the list holds them; with Unity's default,
        /// cells on inactive objects are skipped.
        /// </summary>
        static string[] Names(GameObject list) =>
            list.GetComponentsInChildren<Text>().Where(t => t.name == "Name").Select(t => t.text).ToArray();

        [Fact]
        public void ItemsByTypeTab_Details_UseLowersTheCount()
        {
            World.Start(DllMain.PLATFORM_PCWIN);
            var window = World.Open("UI/BackpackWindow.prefab");
            // Runs 1.5 s of frames so the window has filled its tabs and lists before they are
            // read.
            PlayerLoop.Run(1.5f);
            var tabs = World.Find(window, "Tabs").transform;
            var lists = World.Find(window, "Lists").transform;
            // Tab i and list i go together: sending Click to tab child 1 shows lists child 1 and
            // hides list 0, as the next asserts check.
            Assert.Equal(new[] { "道具", "卡券", "装扮" }, tabs.GetComponentsInChildren<Text>().Select(t => t.text));
            Assert.Equal(new[] { "贝壳", "纪念徽章" }, Names(lists.GetChild(0).gameObject));
            UIEventSenderSend(tabs.GetChild(1).gameObject);
            Assert.Equal(new[] { "优惠券" }, Names(lists.GetChild(1).gameObject));
            Assert.False(lists.GetChild(0).gameObject.activeSelf);
            UIEventSenderSend(tabs.GetChild(2).gameObject);
            Assert.Equal(new[] { "头像框" }, Names(lists.GetChild(2).gameObject));

            UIEventSenderSend(tabs.GetChild(0).gameObject);
            var content = lists.GetChild(0).Find("Viewport/Content");
            // The badge is new: a click on its cell clears its marker and the tab's unread mark.
            var badge = content.GetChild(1).gameObject;
            Assert.True(World.Find(badge, "New").activeSelf && World.Find(tabs.GetChild(0).gameObject, "Read").activeSelf);
            World.Click(badge, "");
            // Two frames are stepped so the click's handling has reached both markers before they
            // are checked.
            PlayerLoop.Step(2);
            Assert.False(World.Find(badge, "New").activeSelf || World.Find(tabs.GetChild(0).gameObject, "Read").activeSelf);
            // Used up, the badge leaves the list, and the shells that stay are selected and used as before.
            World.Click(badge, "More");
            PlayerLoop.Step(1);
            World.Click(badge, "UseBtns/Use");
            PlayerLoop.Step(1);
            Assert.Equal(new[] { "贝壳" }, Names(lists.GetChild(0).gameObject));
            var shells = content.GetChild(0).gameObject;
            World.Click(shells, "");
            PlayerLoop.Step(2);
            var details = World.Find(window, "ItemDetails(Clone)");
            Assert.Equal("捡到的贝壳，可以兑换礼品", World.Text(details, "Details"));
            World.Click(shells, "More");
            PlayerLoop.Step(1);
            World.Click(shells, "UseBtns/Use");
            // No frame is stepped before these checks, so the count and the hidden UseBtns must
            // change within the Use click itself.
            Assert.Equal("x 11", World.Text(shells, "Num"));
            Assert.False(World.Find(shells, "UseBtns").activeSelf);
        }

        [Fact]
        public void AnEmptyPackageShowsTheEmptyNote()
        {
            // The second argument picks the server account; with this account the package is empty
            // and the None note shows.
            World.Start(DllMain.PLATFORM_PCWIN, "xiaodu");
            var window = World.Open("UI/BackpackWindow.prefab");
            PlayerLoop.Run(1.5f);
            Assert.True(World.Find(window, "None").activeSelf);
            Assert.Empty(ClientManager.Instance.Package);
        }

        static void UIEventSenderSend(GameObject go)
        {
            // Sends the named event straight to the object, with no pointer data or raycast, and
            // steps one frame so the tab switch applies.
            Baidu.VR.Zion.Internal.ILRuntimeAddition.UIEventSender.Send(go, "Click");
            PlayerLoop.Step(1);
        }

        [Fact]
        public void QRWindowShowsTheQRImage_OrItsFailureTextWithoutTheService()
        {
            World.Start(DllMain.PLATFORM_VR);
            var errors = new List<string>();
            // Only Error entries are gathered, so the test can require none while the service runs
            // and exactly one after it is gone.
            Application.LogCallback log = (m, s, t) => { if (t == LogType.Error) errors.Add(m); };
            Application.logMessageReceived += log;
            using (var service = QRService.Start())
            {
                HttpProtocol.QRCODE_URL = service.Url;
                var window = World.Open("UI/BackpackQRWindow.prefab");
                var sprite = World.Find(window, "HomePage/Icon").GetComponent<Image>().sprite;
                // The sprite must exist and be at least 21 * 4 = 84 px wide.
                Assert.True(sprite != null && sprite.texture.width >= 21 * 4);
                // service.Encoded lists each text the window asked the service to encode; exactly
                // one request with this text is expected.
                Assert.Equal(new[] { "https://vr.portal.example/product/xirang" }, service.Encoded);
            }
            Assert.Empty(errors);
            // The using block has disposed the service, so this second open gets no sprite and
            // logs the genqrcode error that the last assertion checks.
            var again = World.Open("UI/BackpackQRWindow.prefab");
            Assert.Null(World.Find(again, "HomePage/Icon").GetComponent<Image>().sprite);
            // The handler is removed so later logging cannot reach this list before
            // errors.Single() runs.
            Application.logMessageReceived -= log;
            Assert.StartsWith("genqrcode error: ", errors.Single());
        }
    }
}
