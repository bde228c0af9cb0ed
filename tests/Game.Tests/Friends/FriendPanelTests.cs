/*
 * Runs the friends window through HostApp and checks its server calls and printed views, for both
 * the menu-opened window and a window placed from its prefab file. One long run per test walks the
 * request, list, search, add, call and delete tabs in order. Each step relies on the server state
 * left by the one before it: friend rows exist only after accepting, and a deleted friend is gone
 * from later lists. The final steps log the account out with "server otherslogin", after which the
 * window's list requests must fail without raising exceptions. A separate test checks that a
 * refused call opens no call page.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;
using static Game.Tests.HostAppRun;

namespace Game.Tests.Friends
{
    // From HostApp: the friends window on a desktop (FriendPanel, opened from the HUD menu) and on the
    // headset (VRFriendPanel, placed from its view as the bracelet menu's load would build it), against the
    // friends area of the game-server stand-in; `server as ROLE` lines are the other players.
    public class FriendPanelTests
    {
        /// <summary>
        /// Two requests arrive before the window opens, so the request tab's badge can be checked
        /// before it is visited.
        /// </summary>
        [Fact]
        public void DesktopListRequestsSearchAddCallDelete()
        {
            // The menu command is reused to reopen the window after the call and after the
            // log-out.
            const string p = "Canvas/Window/FriendPanel/", add = p + "AddRoot/", menu = "click Canvas/Panel/MainUIPanel/StatusAllatro/Menu/Friend";
            // The search for the missing user runs before the real one, so the add root first
            // shows its no-result text.
            var output = Run("--platform 4",
                "server as 1004 apply 1001", "server as 1002 apply 1001", "wait 1", menu, "wait 1", "show " + p,
                $"click {p}Tabs/Request", "wait 1", "show " + p + "RequestView", $"ui FRIEND_FRIENDFINDBTN {p}RequestView/Content/Request/Name", "frames 1", "show " + p + "RequestView",
                $"click {p}RequestView/Content/Request/Agree", "wait 1",
                $"click {p}RequestView/Content/Request/Refuse", "wait 1", $"click {p}Tabs/List", "wait 1", "show " + p + "ListView",
                $"click {p}Tabs/Add", "frames 1", $"type {add}Find 不存在", $"click {add}FindButton", "wait 1", "show " + add,
                $"type {add}Find 星河", $"click {add}FindButton", "wait 1", $"click {add}AddView/Content/Found/Add", "wait 1", "show " + add,
                $"click {add}FindButton", "wait 1", "show " + add, $"click {p}Tabs/List", "wait 1", $"click {p}ListView/Content/Friend/Buttons/Call", "wait 1", "show Canvas/Window",
                "server as 1002 answer yes", "wait 2", "show Canvas/Window", "click Canvas/Window/VoiceCallPanel/HangUp", "wait 1",
                menu, "wait 1", $"click {p}ListView/Content/Friend/Buttons/Delete", "frames 1",
                $"click {p}ListView/Content/Friend/Confirm/Yes", "wait 1", "show " + p + "ListView",
                // Logged out (the account logged in elsewhere), every list the window asks for fails.
                "server otherslogin", "wait 1", $"click {p}Tabs/Request", "frames 1", $"click {p}Tabs/Add", "frames 1",
                $"type {add}Find 小度", $"click {add}FindButton", $"click {p}Close", menu, "wait 1");
            // Badge 2: the two "apply" lines sent before the menu click.
            Assert.Contains("FriendPanel(Clone)/Tabs/Request/Badge: 2", output);
            // Another UI event from a row passes it by.
            Assert.Equal(2, Count(output, "Request(Clone)/Name: 星河漫游者"));
            Assert.Contains("[Server] 云端探索者 accepts 小度同学", output);
            Assert.Contains("[Server] 云端探索者 refuses 星河漫游者", output);
            // Online friends first.
            Assert.Matches(new Regex(@"Friend\(Clone\)/Name: 小度同学\n.*Online: 在线\n.*Friend\(Clone\)/Name: 云端旅行家\n.*Offline: 离线"), output);
            // The search for the nonexistent name prints the no-result text under the add root.
            Assert.Contains("AddRoot/NoResult: 未找到该用户", output);
            // Clicking Add on the found row sends the friend request to the server.
            Assert.Contains("[Server] 云端探索者 applies to 星河漫游者", output);
            // Sent, and found again while the request waits.
            Assert.Equal(2, Count(output, "Found(Clone)/Sent: 已发送"));
            // The outgoing call is logged with the state the server returned for it.
            Assert.Contains("[Server] 云端探索者 calls 小度同学: PAS_Calling", output);
            // The call view names the friend called while it waits.
            Assert.Matches(new Regex(@"VoiceCallPanel\(Clone\)/Name: 小度同学\n.*VoiceCallPanel\(Clone\)/Wait: 等待对方接听"), output);
            // Answered, then wait 2: the timer reads about 00:02, with one second of slack either
            // way.
            Assert.Matches(new Regex(@"VoiceCallPanel\(Clone\)/Time: 00:0[1-3]"), output);
            Assert.Contains("[Server] 云端探索者 hangs up: PHONE_HUNGUP", output);
            // The Delete and Confirm/Yes clicks are logged as a server-side delete.
            Assert.Contains("[Server] 云端探索者 deletes 小度同学", output);
            // Taken from the last list show, the one that follows the delete.
            var after = output.Substring(output.LastIndexOf("> show " + p + "ListView"));
            // Cut at the log-out so the remaining friend's row comes from the list shown after
            // deleting.
            Assert.Contains("Name: 云端旅行家", after.Substring(0, after.IndexOf("> server otherslogin")));
            Assert.DoesNotContain("小度同学", after.Substring(0, after.IndexOf("> server otherslogin")));
            // After the log-out, each of the three friend lists the window asks for must report a
            // failure.
            foreach (var list in new[] { "GET_FRIEND_LIST", "GET_FRIEND_APPLY_LIST", "GET_FRIEND_APPLY_HISTORY_LIST" })
                Assert.Contains($"[Server] {list}_FAILED 未登录", after);
            // Exceptions are checked only from the first "server as" line, so startup output is
            // not counted.
            Assert.DoesNotContain("[Exception]", output.Substring(output.IndexOf("> server as 1004")));
        }

        /// <summary>
        /// The window is placed from its prefab next to the tests, then used for delete, search,
        /// add, requests and a call, in that order.
        /// </summary>
        [Fact]
        public void HeadsetListDeleteSearchAddRequestsCall()
        {
            // This layout nests the search box under Find/Name with a Find/Search button.
            const string p = "FriendPanel/", add = p + "AddPage/";
            // The first search finds one user; the second, for the user who is added, is repeated
            // to see the pending request shown as sent.
            var output = Run("--platform 1",
                "place " + Path.Combine(AppContext.BaseDirectory, "Assets", "VR", "UI", "FriendPanel.prefab"), "wait 1", "show " + p + "ListView",
                $"click {p}ListView/Content/Friend/Delete", "frames 1", $"click {p}ListView/Content/Friend/Confirm/Yes", "wait 1", "show " + p,
                $"click {p}Tabs/Add", "frames 1", $"type {add}Find/Name 星河", $"click {add}Find/Search", "wait 1", "show " + add,
                $"type {add}Find/Name 小度", $"click {add}Find/Search", "wait 1", $"click {add}AddView/Content/Found/Add", "wait 1", "show " + add,
                $"click {add}Find/Search", "wait 1", "show " + add,
                $"type {add}Find/Name 不存在", $"click {add}Find/Search", "wait 1", "show " + add,
                "server as 1004 apply 1001", "server as 1002 apply 1001", "wait 1", "show Player",
                $"click {p}Tabs/Request", "wait 1", "show " + p + "RequestView", $"ui VRFRIEND_FRIENDFINDBTN {p}RequestView/Content/Request/Name", "frames 1", "show " + p + "RequestView",
                $"click {p}RequestView/Content/Request/Agree", "wait 1",
                $"click {p}RequestView/Content/Request/Refuse", "wait 1", $"click {p}Tabs/List", "wait 1", "show " + p + "ListView",
                $"click {p}ListView/Content/Friend/Call", "wait 1", "show Canvas/Window", "server as 1002 answer yes", "wait 1",
                "show Canvas/Window", "server as 1002 hangup", "wait 1", "show Canvas/Window");
            // Deleting the only listed friend is sent to the server.
            Assert.Contains("[Server] 云端探索者 deletes 云端旅行家", output);
            // With the list emptied, the window shows its no-data text.
            Assert.Contains("FriendPanel/NoItem: 暂无数据", output);
            // A new search shows only its own results; a pending request shows as sent.
            Assert.Equal(1, Count(output, "Found(Clone)/Name: 星河漫游者"));
            Assert.Contains("[Server] 云端探索者 applies to 小度同学", output);
            // Two rows for the second name: the search before Add and the repeated one after it.
            Assert.Equal(2, Count(output, "Found(Clone)/Name: 小度同学"));
            // Sent shows both right after Add and in the repeated search.
            Assert.Equal(2, Count(output, "Found(Clone)/Sent: 已发送"));
            Assert.Contains("AddPage/NoResult: 未找到该用户", output);
            // The incoming request also pops up on the bracelet, which "show Player" prints.
            Assert.Contains("BraceletAgreePanel(Clone)/Text: 小度同学想要添加您为好友", output);
            // Printed before and after the extra UI event, so that event left the row in place.
            Assert.Equal(2, Count(output, "Request(Clone)/Name: 星河漫游者"));
            Assert.Contains("[Server] 云端探索者 accepts 小度同学", output);
            Assert.Contains("[Server] 云端探索者 refuses 星河漫游者", output);
            // The accepted requester now appears in the friend list, which the call then uses.
            Assert.Contains("ListView/Content/Friend(Clone)/Name: 小度同学", output);
            Assert.Contains("[Server] 云端探索者 calls 小度同学: PAS_Calling", output);
            Assert.Contains("VoiceCallPanel(Clone)/Name: 小度同学", output);
            // Exceptions are checked from the placement onward only.
            Assert.DoesNotContain("[Exception]", output.Substring(output.IndexOf("> place")));
        }

        /// <summary>
        /// Two short runs, one for a call the server rejects and one for list requests after a
        /// log-out.
        /// </summary>
        [Fact]
        public void ARefusedCallOpensNoCallPage_LoggedOutTheListsFailQuietly()
        {
            const string p = "FriendPanel/";
            string view = Path.Combine(AppContext.BaseDirectory, "Assets", "VR", "UI", "FriendPanel.prefab");
            // Calling the only friend on the list, who rejects; "show Canvas/Window" then prints
            // whatever windows opened.
            var refused = Run("--platform 1", "place " + view, "wait 1", $"click {p}ListView/Content/Friend/Call", "wait 1", "show Canvas/Window");
            Assert.Contains("[Server] 云端探索者 calls 云端旅行家: PAS_Reject", refused);
            // The rejection opens no call page, so no path containing "CallPanel/" is printed.
            Assert.DoesNotContain("CallPanel/", refused);
            // Logged out right after placing, then the request and list tabs are opened.
            var loggedOut = Run("--platform 1", "place " + view, "wait 1",
                "server otherslogin", $"click {p}Tabs/Request", "frames 1", $"click {p}Tabs/List", "frames 2");
            Assert.Contains("[Server] GET_FRIEND_APPLY_LIST_FAILED 未登录", loggedOut);
            Assert.Contains("[Server] GET_FRIEND_LIST_FAILED 未登录", loggedOut);
            // Neither run may raise an exception after the placement.
            foreach (var output in new[] { refused, loggedOut }) Assert.DoesNotContain("[Exception]", output.Substring(output.IndexOf("> place")));
        }
    }
}
