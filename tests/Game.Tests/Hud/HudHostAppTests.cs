/*
 * Drives HUD features through HostApp runs and checks the lines that "look", "[Dialog]",
 * "[Server]", "[Rtc]" and "[Flutter]" print. The "look PATH" output ends in "shown", "hidden" or
 * "none", sometimes with a quoted text or an "at x,y" position, and the tests parse those endings.
 * Most tests wait precise amounts of game time so that timers (clock, latency, ban countdown,
 * marquee, emoji, avatar panel, error tip) can be read at known points. One test writes a changed
 * copy of the server's data file and passes it with --data. Guest and invitee accounts come from
 * the --account option.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Baidu.VR.Zion.Server;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Game.Tests.Hud
{
    // The HUD, its notices, the avatar panel and the invite-code gate, run from HostApp.
    public class HudHostAppTests
    {
        /// <summary>
        /// The HUD's top-right bar holding the clock, latency, signal, microphone and settings
        /// controls.
        /// </summary>
        const string Bar = "Canvas/Panel/MainUIPanel/StatusAllatro/TopRight/";
        const string Menu = "Canvas/Panel/MainUIPanel/StatusAllatro/Menu/";
        /// <summary>
        /// The confirmation dialog, used here for both the permission prompt and the travel
        /// prompts.
        /// </summary>
        const string Dialog = "Canvas/Window/ServiceRetaining/";

        /// <summary>
        /// Single throws unless exactly one look at that path was printed, so callers may use it
        /// only for paths looked at once.
        /// </summary>
        static string Look(string output, string path) => HostAppRun.Lines(output, "[Look] " + path + ":").Single();

        /// <summary>
        /// The first readings come after 3.5 s so the clock and latency have been drawn; the
        /// latency is then raised to 250 for a second reading.
        /// </summary>
        [Fact]
        public void ClockLatencyAndMicrophoneWithItsPermission()
        {
            // On a phone, where the camera panel hides the HUD while it shows.
            var output = HostAppRun.Run("--platform 2",
                "wait 3.5", $"look {Bar}Clock", $"look {Bar}Delay", $"look {Bar}Signal/Wifi3",
                $"click {Menu}Camera", "frames 3", "click Canvas/Panel/CameraShootPanel/CloseBtn", "frames 2", "server latency 250", "wait 3", $"look {Bar}Delay", $"look {Bar}Signal/Wifi2", $"look {Bar}Signal/Wifi3",
                $"look {Bar}MicMuted", $"click {Bar}MicMuted", "frames 2", $"click {Dialog}Confirm", "frames 2", $"look {Bar}MicOpen",
                $"click {Bar}MicOpen", "frames 2", $"look {Bar}MicOpen", $"click {Bar}MicMuted", "frames 2");

            Assert.Matches(@"shown ""\d\d:\d\d""$", Look(output, Bar + "Clock"));
            // The first Delay look, taken before the server latency is changed.
            Assert.EndsWith("shown \"36 ms\"", HostAppRun.Lines(output, "[Look] " + Bar + "Delay")[0]);
            // After "server latency 250" and 3 s, the second look reads 250 ms.
            Assert.EndsWith("shown \"250 ms\"", HostAppRun.Lines(output, "[Look] " + Bar + "Delay")[1]);
            // The second Wifi3 look (after the latency rise) is hidden while Wifi2 shows.
            Assert.EndsWith("hidden", HostAppRun.Lines(output, "Signal/Wifi3:")[1]);
            Assert.EndsWith("shown", Look(output, Bar + "Signal/Wifi2"));
            Assert.EndsWith("shown", Look(output, Bar + "MicMuted"));
            // Asked once for the permission; once granted, the microphone opens and mutes by its buttons.
            Assert.Single(HostAppRun.Lines(output, "[Dialog] permission_title"));
            // Confirming the permission opens the microphone (shown), and clicking it then mutes
            // it again (hidden).
            Assert.Equal(new[] { "shown", "hidden" }, HostAppRun.Lines(output, "[Look] " + Bar + "MicOpen").Select(l => l.Split(' ').Last()));
            Assert.DoesNotContain("[Exception]", output.Substring(output.IndexOf("> wait 3.5")));
        }

        [Fact]
        public void BanCountsDownAndKeepsTheMicrophoneShut()
        {
            // The data is copied from the default file and only the ban table for player 1001 is
            // changed.
            var data = JObject.Parse(File.ReadAllText(GameServer.DefaultDataFile));
            // A ban of 3725 s, which is 01:02:05.
            data["hud"]["bans"] = new JObject { ["1001"] = 3725 };
            // A temporary file named by the process id, so parallel test processes do not share
            // it.
            var file = Path.Combine(Path.GetTempPath(), $"hud-banned{Environment.ProcessId}.json");
            File.WriteAllText(file, data.ToString());

            var output = HostAppRun.Run($"--platform 4 --data \"{file}\"",
                "wait 1", $"look {Bar}MuteCountDown", "wait 2", $"look {Bar}MuteCountDown",
                $"click {Bar}MicMuted", "frames 2", $"click {Dialog}Confirm", "frames 2", $"look {Bar}MicOpen",
                "server ban 0", $"click {Bar}MicMuted", "frames 2", $"look {Bar}MicOpen");

            // Each countdown look's HH:MM:SS text is parsed into seconds, for example 01:02:04
            // gives 3724.
            var left = HostAppRun.Lines(output, "[Look] " + Bar + "MuteCountDown")
                .Select(l => TimeSpan.Parse(Regex.Match(l, @"shown ""voice_forbid (\d\d:\d\d:\d\d)""$").Groups[1].Value).TotalSeconds).ToArray();
            // After startup and a 1 s wait, the countdown lies between 3715 and 3724.
            Assert.InRange(left[0], 3715, 3724);
            // Two seconds of waiting take exactly 2 off the countdown.
            Assert.Equal(left[0] - 2, left[1]);
            // Banned, the microphone stays hidden even after the permission is confirmed; after
            // "server ban 0" it opens.
            Assert.Equal(new[] { "hidden", "shown" }, HostAppRun.Lines(output, "[Look] " + Bar + "MicOpen").Select(l => l.Split(' ').Last()));
        }

        /// <summary>
        /// Each menu or bar button is clicked and its window is looked at a few frames later.
        /// </summary>
        [Fact]
        public void MenuButtonsOpenTheirWindows()
        {
            const string settings = "Canvas/Window/SettingsWindow/";
            var output = HostAppRun.Run("--platform 4",
                $"click {Menu}Emoji", "frames 12", "look Canvas/Panel/EmojiPanel",
                $"click {Bar}Role", "frames 3", $"look {settings}MineTab", $"click {Bar}Settings", "frames 2", $"look {settings}SettingTab",
                $"click {Menu}Backpack", "frames 3", "look Canvas/Window/BackpackQRWindow", $"click {Menu}Friend", "frames 3", "look Canvas/Window/FriendPanel",
                $"click {Menu}Camera", "frames 3", "look Canvas/Panel/CameraShootPanel", $"click {Menu}Album", "frames 3", "look Canvas/Panel/panel_PhotoAlbum",
                $"click {Bar}Return", "frames 2", $"click {Dialog}Cancel", $"click {Menu}Meeting", "frames 2");

            // The emoji panel is checked for its x position too, not only for showing.
            Assert.StartsWith("[Look] Canvas/Panel/EmojiPanel: shown at 760,", Look(output, "Canvas/Panel/EmojiPanel"));
            Assert.EndsWith("shown", Look(output, settings + "MineTab"));
            Assert.EndsWith("shown", Look(output, settings + "SettingTab"));
            Assert.EndsWith("shown", Look(output, "Canvas/Window/BackpackQRWindow"));
            Assert.EndsWith("shown", Look(output, "Canvas/Window/FriendPanel"));
            Assert.EndsWith("shown", Look(output, "Canvas/Panel/CameraShootPanel"));
            Assert.EndsWith("shown", Look(output, "Canvas/Panel/panel_PhotoAlbum"));
            // Return and Meeting each raise one travel prompt; the Return prompt is cancelled.
            Assert.Single(HostAppRun.Lines(output, "[Dialog] warm_prompt: 确认前往出生点?"));
            Assert.Single(HostAppRun.Lines(output, "[Dialog] warm_prompt: 确认前往会议中心塔?"));
        }

        /// <summary>
        /// A guest account gets an invitation dialog from the backpack; after a QR login as
        /// explorer, the same button opens the coupon page.
        /// </summary>
        [Fact]
        public void OnAPhoneTheBackpackIsTheHostsCouponCentre_AGuestsInvitationItsLoginPage()
        {
            // The 8 s and 10 s waits let the welcome scene and the login finish before the
            // backpack is clicked.
            var output = HostAppRun.Run("--platform 2 --account nobody", "click Canvas/Window/WelcomeSpeechWindow/LookAround", "wait 8",
                $"click {Menu}Backpack", "wait 1", $"click {Dialog}Confirm", "wait 1", "server qrlogin explorer", "wait 10", $"click {Menu}Backpack", "wait 1");
            // The guest is invited only once.
            Assert.Single(HostAppRun.Lines(output, "[Dialog] 探索邀请"));
            // Confirming the invitation opens the login page.
            Assert.Contains("[Flutter] page login", output);
            Assert.Contains("[Server] ROLE_LIST explorer", output);
            // The last page opened, after logging in, is the coupon centre.
            Assert.EndsWith("[Flutter] page entryCouponCenter", HostAppRun.Lines(output, "[Flutter]").Last());
        }

        /// <summary>
        /// The same notice scrolls on the desktop marquee and pops up on the bracelet in the
        /// --platform 1 run.
        /// </summary>
        [Fact]
        public void MapActivityNoticeScrollsOnTheBarAndPopsUpOnTheBracelet()
        {
            const string marquee = "Canvas/Panel/MainUIPanel/StatusAllatro/Marquee";
            // Two looks one second apart measure the scroll; after 13 s more the marquee itself is
            // looked at.
            var output = HostAppRun.Run("--platform 4",
                "server notice 烟花大会 今晚八点江边放烟花", "frames 3", $"look {marquee}/MessageItem/Message", $"look {marquee}/MessageItem",
                "wait 1", $"look {marquee}/MessageItem", "wait 13", $"look {marquee}");
            var vr = HostAppRun.Run("--platform 1",
                "server notice 烟花大会", "frames 3", "look Player/LeftHand/Bracelet/PupWindowParent/VR_MarqueePupWindow/Message",
                "wait 10", "look Player/LeftHand/Bracelet/PupWindowParent/VR_MarqueePupWindow");

            Assert.EndsWith("shown \"今晚八点江边放烟花\"", Look(output, marquee + "/MessageItem/Message"));
            // The x coordinate is read from each "at x,y" part of the item's looks.
            var x = HostAppRun.Lines(output, "[Look] " + marquee + "/MessageItem:").Select(l => float.Parse(l.Split(" at ")[1].Split(',')[0])).ToArray();
            // In one second the item must move more than 40 units left.
            Assert.True(x[1] < x[0] - 40, string.Join(" > ", x));
            // About 14 s after the notice arrived, the marquee has hidden.
            Assert.EndsWith("hidden", Look(output, marquee));
            // The bracelet pop-up prefixes the notice with its title text.
            Assert.Contains("shown \"最新公告：烟花大会\"", Look(vr, "Player/LeftHand/Bracelet/PupWindowParent/VR_MarqueePupWindow/Message"));
            // After 10 s the pop-up no longer exists at all, rather than being hidden.
            Assert.EndsWith(": none", Look(vr, "Player/LeftHand/Bracelet/PupWindowParent/VR_MarqueePupWindow"));
        }

        [Fact]
        public void MarqueeRowsLiveTheirOwnTimeNotItSquared()
        {
            // Three rows at once: the last one's timer ends 7.2 + 3 × 10 s later (not 7.2 + 3 × 30 s), so it no
            // longer clears a notice that comes a minute later.
            const string marquee = "Canvas/Panel/MainUIPanel/StatusAllatro/Marquee";
            // Three notices a few frames apart, a 60 s gap, then a fourth looked at 10 s later.
            var output = HostAppRun.Run("--platform 4",
                "server notice 一", "frames 4", "server notice 二", "frames 4", "server notice 三", "wait 60",
                "server notice 四", "wait 10", $"look {marquee}/MessageItem/Title");

            // The fourth notice's title still shows, so no earlier row's timer cleared it.
            Assert.EndsWith("shown \"最新公告\"", Look(output, marquee + "/MessageItem/Title"));
        }

        [Fact]
        public void EmojiShowsOverTheHeadForFiveSeconds()
        {
            // Looks at 0 s, 4.8 s and 5.1 s after the emoji is chosen.
            var output = HostAppRun.Run("--platform 4",
                $"click {Menu}Emoji", "frames 12", "click Canvas/Panel/EmojiPanel/Emojis/Love", "frames 2",
                "look Player/HMD/Love(Clone)", "wait 4.8", "look Player/HMD/Love(Clone)", "wait 0.3", "look Player/HMD/Love(Clone)");

            // Shown at the first two looks and gone by 5.1 s, which brackets the five-second life.
            Assert.Equal(new[] { "shown", "shown", "none" }, HostAppRun.Looks(output, "Player/HMD/Love(Clone)"));
        }

        /// <summary>
        /// Player 1002 joins and walks into view, and the pointer is aimed at its avatar before the
        /// blocker is tapped.
        /// </summary>
        [Fact]
        public void TapAnAvatar_AddAsFriend_MuteIt_ThePanelHides()
        {
            const string pin = "Canvas/Panel/MainUIPanel/AvatarMutePin";
            // Two buttons are used, so the panel should last 5 + 5 + 5 = 15 s: still shown after
            // 13.5 s, hidden after 1.5 s more. The last two taps are 3 s apart and the look comes
            // 3.5 s after the second.
            var output = HostAppRun.Run("--platform 4",
                "server as 1002 join", "frames 2", "server as 1002 walk 3 3", "point Avatar 小度同学", "click Canvas/Panel/MainUIPanel/HitAvatarBlocker",
                "frames 3", $"look {pin}/Name", "look Avatar 小度同学/PlayerCollider/circular", $"click {pin}/AddFriend", "frames 3",
                $"look {pin}/SentAddFriend", $"click {pin}/Mute", $"look {pin}/Unmute", "wait 13.5", $"look {pin}", "wait 1.5", $"look {pin}",
                "look Avatar 小度同学/PlayerCollider/circular", "click Canvas/Panel/MainUIPanel/HitAvatarBlocker", "wait 3",
                "click Canvas/Panel/MainUIPanel/HitAvatarBlocker", "wait 3.5", $"look {pin}");

            // The panel names the tapped avatar.
            Assert.EndsWith("shown \"Avatar 小度同学\"", Look(output, pin + "/Name"));
            // The halo marks the avatar while its panel shows, and goes with it.
            Assert.Equal(new[] { "shown", "hidden" }, HostAppRun.Looks(output, "Avatar 小度同学/PlayerCollider/circular"));
            // Add Friend sends exactly one request.
            Assert.Single(HostAppRun.Lines(output, "[Server] 云端探索者 applies to 小度同学"));
            Assert.EndsWith("shown", Look(output, pin + "/SentAddFriend"));
            // The other player is muted, not the own microphone.
            Assert.Single(HostAppRun.Lines(output, "[Rtc] 1002 muted"));
            Assert.EndsWith("shown", Look(output, pin + "/Unmute"));
            // 5 s, and 5 more for each button used; a new tap starts the 5 s again.
            Assert.Equal(new[] { "shown", "hidden", "shown" }, HostAppRun.Lines(output, "[Look] " + pin + ":").Select(l => l.Split(' ').Last()));
        }

        /// <summary>
        /// A guest's tap on an avatar raises the invitation, while a tap with the mouse moved away
        /// from the avatar raises none.
        /// </summary>
        [Fact]
        public void AGuestsTapOnAnAvatarInvitesToLogIn_ALaterTapOnNothingDoesNot()
        {
            var output = HostAppRun.Run("--platform 4 --account nobody",
                "click Canvas/Window/WelcomeSpeechWindow/LookAround", "wait 8", "server as 1002 join", "frames 2", "server as 1002 walk 3 3",
                "point Avatar 小度同学", "click Canvas/Panel/MainUIPanel/HitAvatarBlocker", "frames 3", $"click {Dialog}Cancel", "frames 2",
                "mouse 5 5", "click Canvas/Panel/MainUIPanel/HitAvatarBlocker", "frames 3");

            // One invitation in all: the second tap, at 5,5, hits no avatar.
            Assert.Single(HostAppRun.Lines(output, "[Dialog] 探索邀请"));
        }

        /// <summary>
        /// An invitee account enters codes that are too short, blank and refused; Back then quits
        /// HostApp.
        /// </summary>
        [Fact]
        public void InviteCodeIsRefusedAndBackQuits()
        {
            const string panel = "Canvas/Window/InviteCodePanel/";
            // The commands after Back are never read, because the program exits.
            var output = HostAppRun.Run("--platform 4 --account invitee",
                $"look {panel}Confirm", $"type {panel}Code abc", $"type {panel}Code ", $"look {panel}Confirm",
                $"type {panel}Code XR-2023", $"click {panel}Confirm", "frames 2", $"look {panel}ErrorTips",
                "wait 2.1", $"look {panel}ErrorTips", $"click {panel}Confirm", "frames 2", $"look {panel}ErrorTips",
                $"click {panel}ErrorTips", $"look {panel}ErrorTips", $"click {panel}Back", "frames 9");

            // No login is attempted while the code is refused.
            Assert.DoesNotContain("[Server] LOGIN", output);
            // Both Confirm looks come before the full code is typed, and each reads shown
            // disabled.
            Assert.All(HostAppRun.Lines(output, "[Look] " + panel + "Confirm"), l => Assert.Contains("shown disabled", l));
            // The code is sent twice and refused both times.
            Assert.Equal(2, HostAppRun.Count(output, "[Server] INVITECODE_UPDATE_MESSAGE_FAILED \"XR-2023\" refused"));
            // The tip hides itself after 2 s, or at once when clicked.
            Assert.Equal(new[] { "shown", "hidden", "shown", "hidden" }, HostAppRun.Looks(output, panel + "ErrorTips"));
            // HostApp echoes each input line as "> ..."; "frames 9" is missing, so the program
            // quit on Back before reading it.
            Assert.DoesNotContain("> frames 9", output);
        }
    }
}
