/*
 * Drives three call runs through HostApp and asserts on its printed log: lines starting "[Server]"
 * and "[Rtc]" record what the other player or the voice channel received, and "Name:" and "Time:"
 * lines come from the "show" commands. "server as N" lines make another player ring, answer or
 * hang up, and "wait" lets the call timers run between steps. The first test runs four calls one
 * after another in a single process. Each call's timer must restart from zero, so the shared call
 * state has to be cleared after every ending. The later tests check which single view shows at
 * each step and how a second call is declined.
 */
using System.Text.RegularExpressions;
using Xunit;
using static Game.Tests.HostAppRun;

namespace Game.Tests.Friends
{
    // From HostApp: voice calls on the headset (PhoneListenerManager, BraceletCallPanel, the call views) and on
    // a desktop (VoiceCallManager on the HUD: call prompt, call views, friend-request notices and the reply tip).
    public class CallTests
    {
        /// <summary>
        /// The incoming-call panel on the bracelet; the test clicks its Answer and Refuse children
        /// by appending to this path.
        /// </summary>
        const string Ring = "Player/LeftHand/Bracelet/PupWindowParent/BraceletCallPanel";

        /// <summary>
        /// Four calls in one run: answered and hung up from the mini view, answered and hung up
        /// from the full view, hung up by the caller, then refused.
        /// </summary>
        [Fact]
        public void HeadsetCallRingsIsAnsweredTimedSwitchedAndHungUp_ASecondCallTimesFromZero_ACallIsRefused()
        {
            // Commands are fed in order on standard input; a "wait" lets game time pass, so each
            // timer reading depends on the waits before its "show".
            var output = Run("--platform 1",
                "server as 1002 call 1001", "wait 1", "show " + Ring, "click " + Ring + "/Answer", "wait 3", "show Canvas",
                "click Canvas/Window/VoiceCallPanel/MicOpen", "click Canvas/Window/VoiceCallPanel/SpeakerOpen",
                "click Canvas/Window/VoiceCallPanel/Minimize", "wait 1", "show Canvas", "click Canvas/Tips/MiniVoiceCall/HangUp", "wait 1",
                "server as 1004 call 1001", "wait 1", "click " + Ring + "/Answer", "wait 2", "show Canvas",
                "click Canvas/Window/VoiceCallPanel/HangUp", "wait 1",
                "server as 1002 call 1001", "wait 1", "click " + Ring + "/Answer", "wait 2", "show Canvas", "server as 1002 hangup", "wait 1",
                "server as 1002 call 1001", "wait 1", "click " + Ring + "/Refuse", "wait 1");
            Assert.Contains("BraceletCallPanel(Clone)/Name: 小度同学", output);
            Assert.Contains("[Server] 云端探索者 answers 小度同学", output);
            Assert.Contains("VoiceCallPanel(Clone)/Name: 小度同学", output);
            // Answered, then about 3 s of waiting: the timer reads 00:03, and the range allows one
            // second either way for frame timing.
            Assert.Matches(new Regex(@"VoiceCallPanel\(Clone\)/Time: 00:0[2-4]"), output);
            Assert.Contains("[Rtc] microphone off", output);
            Assert.Contains("[Rtc] speaker off", output);
            // One second more than the full view (wait 3 plus wait 1), so the mini view continues
            // the same count near 00:04.
            Assert.Matches(new Regex(@"MiniVoiceCall\(Clone\)/Time: 00:0[3-5]"), output);
            Assert.Contains("[Server] 云端探索者 hangs up: PHONE_HUNGUP", output);
            // The next calls' timers start again (the own hang-up, from either view, ends the call for the manager too).
            Assert.Matches(new Regex(@"VoiceCallPanel\(Clone\)/Name: 星河漫游者\n.*VoiceCallPanel\(Clone\)/Time: 00:0[1-3]\n"), output);
            // Exactly two own hang-ups: the mini view's and the panel's; the third call is ended
            // by the caller, and the fourth is refused.
            Assert.Equal(2, Count(output, "[Server] 云端探索者 hangs up: PHONE_HUNGUP"));
            // Searching only after the panel hang-up skips the first call's lines, so this match
            // must come from the third call, whose timer restarted.
            Assert.Matches(new Regex(@"VoiceCallPanel\(Clone\)/Name: 小度同学\n.*VoiceCallPanel\(Clone\)/Time: 00:0[1-3]\n"),
                output.Substring(output.IndexOf("> click Canvas/Window/VoiceCallPanel/HangUp")));
            Assert.Contains("[Server] 云端探索者 declines 小度同学", output);
            // Any exception line in the log fails the test, even if every earlier check passed.
            Assert.DoesNotContain("[Exception]", output);
        }

        /// <summary>
        /// The call starts from the friend list after the friend request is agreed on the bracelet,
        /// so the friend appears in the list at all.
        /// </summary>
        [Fact]
        public void ACallFromTheHeadsetFriendWindowShowsOneTimedView_MinimizedOneMiniView_TheFriendsHangUpClosesBoth()
        {
            const string B = "Player/LeftHand/Bracelet/PupWindowParent/";
            // Answer then wait 2 gives exactly 00:02; minimize then wait 2 gives 00:04, so the
            // mini view keeps the same clock.
            var output = Run("--platform 1",
                "server as 1004 apply 1001", "wait 1", "click " + B + "BraceletAgreePanel/Agree", "wait 1", "point Player/LeftHand/Bracelet/Model",
                "frames 3", "click " + B + "BraceletMainPanel/Btns/Buttons/Friend", "wait 1", "click Canvas/Window/FriendPanel/ListView/Content/Friend/Call",
                "wait 1", "server as 1004 answer", "wait 2", "show Canvas", "click Canvas/Window/VoiceCallPanel/Minimize", "wait 2", "show Canvas",
                "server as 1004 hangup", "wait 1", "show Canvas");
            // The call manager's view alone, then its mini view alone, counting on; the friend list's own call page stays shut.
            Assert.Matches(new Regex(@"> show Canvas\n.*Window/VoiceCallPanel\(Clone\)/Name: 星河漫游者\n.*VoiceCallPanel\(Clone\)/Time: 00:02\n>"), output);
            // The pattern requires the mini view's two lines to be the only output between this
            // "show" and the next prompt, so no second view may be open.
            Assert.Matches(new Regex(@"> show Canvas\n.*Tips/MiniVoiceCall\(Clone\)/Name: 星河漫游者\n.*MiniVoiceCall\(Clone\)/Time: 00:04\n>"), output);
            // After the friend hangs up, the last "show Canvas" prints no "[Show]" lines, so both
            // views have closed.
            Assert.Empty(Lines(output.Substring(output.LastIndexOf("> show Canvas")), "[Show]"));
        }

        /// <summary>
        /// A desktop run: a sent request is accepted, requests are refused and consented from
        /// notices, and a call is answered while a second one is declined.
        /// </summary>
        [Fact]
        public void DesktopNoticesAndReplyTip_CallAnsweredTimedSwitched_ASecondCallDeclinedKeepsTheFirst()
        {
            // Notices are addressed by the applicant's number (1002) in the path, and the
            // incoming-call prompt is a separate tip.
            const string notices = "Canvas/Tips/FriendRequest/AddFriend_ScrollView/Content/1002/Group/", prompt = "Canvas/Tips/VoiceCallRequest";
            const string friends = "Canvas/Window/FriendPanel/", add = friends + "AddRoot/";
            // The order matters: the second call arrives while the first is still live, and the
            // first is ended by the caller only afterwards.
            var output = Run("--platform 4",
                "click Canvas/Panel/MainUIPanel/StatusAllatro/Menu/Friend", "wait 1", $"click {friends}Tabs/Add", "frames 1",
                $"type {add}Find 星河", $"click {add}FindButton", "wait 1", $"click {add}AddView/Content/Found/Add", $"click {friends}Close",
                "wait 1", "server as 1004 reply 1001 yes", "wait 1", "show Canvas/Tips/FriendRequest",
                "server as 1002 apply 1001", "wait 1", "click " + notices + "Refuse", "server as 1002 apply 1001", "wait 1",
                "click " + notices + "Consent", "wait 1",
                "server as 1002 call 1001", "wait 1", "click " + prompt + "/Answer", "wait 3", "show Canvas/Tips/VoiceMiniCall",
                "click Canvas/Tips/VoiceMiniCall", "wait 1", "click Canvas/Window/VoiceCallPanel/MicClose",
                "click Canvas/Window/VoiceCallPanel/SpeakerClose",
                "server as 1004 call 1001", "wait 1", "show " + prompt, "click " + prompt + "/HangUp", "wait 1",
                "server as 1002 hangup", "wait 1", "show Canvas/Tips/FriendRequest");
            // Player 1004 replying "yes" to the request sent from the add tab raises this result
            // notice.
            Assert.Contains("RequestResult/Text: 星河漫游者 已通过您的好友申请", output);
            Assert.Contains("[Server] 云端探索者 refuses 小度同学", output);
            Assert.Contains("[Server] 云端探索者 accepts 小度同学", output);
            Assert.Contains("[Server] 云端探索者 answers 小度同学", output);
            // Answer then wait 3 puts the mini-call timer near 00:03.
            Assert.Matches(new Regex(@"VoiceMiniCall\(Clone\)/Time: 00:0[2-4]"), output);
            // The Close buttons on the reopened panel turn the voice channel's microphone and
            // speaker off.
            Assert.Contains("[Rtc] microphone off", output);
            Assert.Contains("[Rtc] speaker off", output);
            // The second caller's name shows, and declining it leaves the first call on.
            Assert.Contains("VoiceCallRequest(Clone)/Name: 星河漫游者", output);
            Assert.Contains("[Server] 云端探索者 declines 星河漫游者", output);
            // Declining the second prompt must not be logged as hanging up the first call.
            Assert.DoesNotContain("云端探索者 hangs up", output);
            // Once the first caller hangs up, the notice area shows the "other side has hung up"
            // text.
            Assert.Contains("RequestResult/Text: 对方已挂断", output);
        }
    }
}
