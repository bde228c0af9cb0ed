/*
 * Boots the game through the PropsScene helpers, presses UI buttons by invoking their onClick
 * events, moves the player's transform, and then reads the resulting hierarchy. Areas reduces a
 * map's children to its visible area buttons, so each check compares area ids in child order. The
 * tests cover the desktop minimap, the headset bracelet menu, and space changes made through the
 * game server's enter command.
 */
using System.Linq;
using Baidu.VR;
using Baidu.VR.Zion.Global.Event;
using Baidu.VR.Zion.Server;
using Hotfix;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.Props.PropsScene;

namespace Game.Tests.Props
{
    // The HUD's minimap (MainUIPanel) in the big world, its area buttons, the activity page, the route, the big map.
    public class MapTests
    {
        /// <summary>
        /// Skips the child named template and every inactive child, so only shown area buttons
        /// count; names come out in sibling order.
        /// </summary>
        static string[] Areas(Transform map) =>
            map.Cast<Transform>().Where(b => b.name != "template" && b.gameObject.activeSelf).Select(b => b.name).ToArray();

        /// <summary>
        /// Fires the button's listeners directly, with no pointer event, so a press does not depend
        /// on what lies over the button on screen.
        /// </summary>
        static void Press(Transform button) => button.GetComponent<Button>().onClick.Invoke();

        [Fact]
        public void MinimapAreasOpenTheActivities_TheRouteClearsNearTheEnd_TheBigMapOpensAndCloses()
        {
            Boot();
            var mini = Host("Hotfix.Custom.UI.MiniMap").transform;
            var map = mini.Find("Mask/Map");
            // The buttons are waited for first; only then is the exact list of three compared.
            Assert.True(Until(() => Areas(map).Length > 0));
            Assert.Equal(new[] { "101", "102", "103" }, Areas(map));

            Press(map.Find("101"));
            Transform page = null;
            // Waits for both the page clone and at least one activity row, so the reads below
            // never see an unfilled list.
            Assert.True(Until(() => (page = GameObject.Find("ActivityPage(Clone)")?.transform) != null && page.Find("Page/Content").childCount > 0));
            Assert.Equal("会展中心", page.Find("Page/Introduction/Site").GetComponent<Text>().text);
            var items = page.Find("Page/Content").Cast<Transform>().ToArray();
            Assert.Equal(new[] { "开幕式", "闭幕式" }, items.Select(i => i.Find("ActivityName").GetComponent<Text>().text));
            // Of the two activities, only the first shows its marker image.
            Assert.Equal(new[] { true, false }, items.Select(i => i.Find("ActivityName/Image").gameObject.activeSelf));

            // Fixes the route's start before navigation, so its count of points is known.
            Player.Instance.transform.position = new Vector3(80, 0, -30);
            Press(page.Find("Page/Navigation"));
            var line = GameObject.Find("MiniMapCamera(Clone)/Canvas/Map").GetComponent<LineRenderer>();
            Assert.True(Until(() => line.enabled));
            Assert.Null(GameObject.Find("ActivityPage(Clone)"));
            // From the player over the road nodes (the nearest, the crossing, the plaza, the hall's) to the area.
            Assert.Equal(6, line.positionCount);
            Assert.True(mini.Find("Destination").gameObject.activeSelf);
            // At z 35 the route is still drawn.
            Player.Instance.transform.position = new Vector3(0, 0, 35);
            PlayerLoop.Step(2);
            Assert.True(line.enabled);
            // At z 45 the route and the Destination marker are both off, so the route clears
            // somewhere between these two positions.
            Player.Instance.transform.position = new Vector3(0, 0, 45);
            PlayerLoop.Step(2);
            Assert.False(line.enabled);
            Assert.False(mini.Find("Destination").gameObject.activeSelf);

            Press(mini.Find("Open"));
            Transform big = null;
            // Counts the big map as open only when it is active in the hierarchy and shows all
            // three areas.
            Assert.True(Until(() => (big = GameObject.Find("BigMap(Clone)")?.transform) != null && big.gameObject.activeInHierarchy && Areas(big.Find("Map")).Length == 3));
            Press(big.Find("Close"));
            // Close deactivates the big map rather than destroying it, so the same transform is
            // checked again after the next Open.
            Assert.False(big.gameObject.activeInHierarchy);
            Press(mini.Find("Open"));
            Assert.True(Until(() => big.gameObject.activeInHierarchy));
        }

        [Fact]
        public void OnTheHeadsetTheBraceletsMapShowsTheAreas_AndOpensTheBigMap()
        {
            Boot(DllMain.PLATFORM_VR);
            var bracelet = Object.FindObjectsOfType<Transform>().Single(t => t.name == "Bracelet");
            // The bracelet model is hovered with the right hand before its main panel is used.
            bracelet.Find("Model").GetComponent<TeleportEventListener>().OnHoverEnter(Teleport.GazeType.RightHand);
            var menu = bracelet.Find("PupWindowParent/BraceletMainPanel");
            // The map button is driven through UIEventSender with the Open_map event, not through
            // onClick.
            Baidu.VR.Zion.Internal.ILRuntimeAddition.UIEventSender.Send(menu.Find("Btns/OpenMap").gameObject, "Open_map");
            Assert.True(Until(() => Areas(menu.Find("Map/Mask/Map")).Length == 3));
            Press(menu.Find("OpenBigMap"));
            Assert.True(Until(() => GameObject.Find("BigMap(Clone)")?.activeInHierarchy == true));
        }

        [Fact]
        public void LeavingHidesTheMinimap_AnotherSpaceShowsItsOwnAreas_AndTheBigWorldItsOwnAgain()
        {
            Boot();
            var mini = Host("Hotfix.Custom.UI.MiniMap").transform;
            var map = mini.Find("Mask/Map");
            Assert.True(Until(() => Areas(map).Length > 0));
            GameServer.Instance.Execute("enter 三星堆");
            // Entering 三星堆 hides the minimap; the area list then gets a longer wait of 20.
            Assert.True(Until(() => !mini.gameObject.activeSelf));
            Assert.True(Until(() => Areas(map).SequenceEqual(new[] { "301", "302" }), 20));
            GameServer.Instance.Execute("enter 希壤大世界");
            Assert.True(Until(() => Areas(map).SequenceEqual(new[] { "101", "102", "103" }), 20));
            PlayerLoop.Step();
            // After the return trip the map holds exactly four children, so the 301 and 302
            // buttons are not kept beside the big world's three.
            Assert.Equal(4, map.childCount);

            // The big map, opened in the big world, shows the next space's own areas there.
            static string[] BigMapAreas() => GameObject.Find("BigMap(Clone)") is GameObject big && big.activeInHierarchy && big.transform.parent?.name == "Window" ? Areas(big.transform.Find("Map")) : new string[0];
            // BigMapAreas counts only a big map that is active and parented under Window, and
            // returns an empty array otherwise.
            Press(mini.Find("Open"));
            Assert.True(Until(() => BigMapAreas().Length == 3));
            // The big map stays open while the space changes, and it must switch to 三星堆's areas.
            GameServer.Instance.Execute("enter 三星堆");
            Assert.True(Until(() => Areas(map).SequenceEqual(new[] { "301", "302" }), 20));
            // A route started there before its big map opens shows on that big map too.
            Press(map.Find("301"));
            Transform page = null;
            Assert.True(Until(() => (page = GameObject.Find("ActivityPage(Clone)")?.transform) != null));
            // The route is started in 三星堆 before the big map is opened there.
            Player.Instance.transform.position = new Vector3(-40, 0, -30);
            Press(page.Find("Page/Navigation"));
            Assert.True(Until(() => GameObject.Find("ActivityPage(Clone)") == null));
            Press(mini.Find("Open"));
            Assert.True(Until(() => BigMapAreas().SequenceEqual(new[] { "301", "302" })));
            // EndRoute under the big map shows that the route started earlier appears there too.
            Assert.True(Until(() => GameObject.Find("BigMap(Clone)/EndRoute")?.activeSelf == true));
        }
    }
}
