/*
 * Runs the host application whole through HostAppRun.Run, giving it command-line flags and
 * scripted lines, and asserts on the text it logs: server events, client init lines, dialog
 * prompts and exceptions. Count tallies how often a line occurs, which is how the tests tell one
 * login, scene load or restart from two.
 */
using Xunit;
using static Game.Tests.HostAppRun;

namespace Game.Tests.Startup
{
    // From HostApp: start-up, space → scene routing, failures and restarts (Hotfix.DllMain against the game server stand-in).
    public class StartupTests
    {
        /// <summary>
        /// Canvas paths of the welcome window and of the dialog used by failure and retry prompts,
        /// for click and show lines.
        /// </summary>
        const string Welcome = "Canvas/Window/WelcomeSpeechWindow";
        const string Dialog = "Canvas/Window/ServiceRetaining";

        [Fact]
        public void AccountWithRoleEntersTheWorld_AccountWithoutGoesToNewPlayer()
        {
            // On platform 1 the default account has a role, so the client may enter the world and
            // loads BigWorld behind the Loading scene as space 1; the log must end with exit code
            // 0 and hold no exception.
            var vr = Run("--platform 1");
            Assert.Contains("DllMain::Main platform:1", vr);
            Assert.Contains("[Server] ROLE_LIST explorer", vr);
            Assert.Contains("[Zion] ClientInit CanEnterWorld:True", vr);
            Assert.Contains("[Server] scene \"BigWorld\" loading \"Loading\" space 1", vr);
            Assert.DoesNotContain("[Exception]", vr);
            Assert.EndsWith("[exit 0]\n", vr);

            // The newcomer account gets CanEnterWorld False, loads NewPlayer as space 0 and never
            // enters a world space.
            var newcomer = Run("--platform 4 --account newcomer");
            Assert.Contains("[Zion] ClientInit CanEnterWorld:False", newcomer);
            Assert.Contains("[Server] scene \"NewPlayer\" loading \"\" space 0", newcomer);
            Assert.DoesNotContain("ENTER_WORLD_SPACE", newcomer);
            Assert.EndsWith("[exit 0]\n", newcomer);
        }

        [Fact]
        public void EachSpaceLoadsItsSceneBehindItsLoadingScene_AFailureGoesBackToTheBigWorld()
        {
            // Each tuple holds a space name, its scene, its loading scene and the space id logged
            // when it loads.
            var routes = new[]
            {
                ("主会场", "ConferenceHall", "ConferenceHallLoading", 19), ("分会场1", "ConferenceHall", "ConferenceHallLoading", 20),
                ("冯唐艺术展", "GarroRel", "Loading", 2), ("三星堆", "JalriBex", "Loading", 3),
                ("城市露观景台", "Balcony", "ElevatorLoading", 4), ("芯片", "XinPian", "ElevatorLoading", 5),
                ("悦鲜活鲜奶体验馆", "PritaLor", "ElevatorLoading", 6), ("智能家居", "ZhinengJiaJu", "", 7),
                ("跳水", "YouYongGuan", "", 8), ("无人车", "WurenChe", "", 9), ("创作者之家", "CreatorsHome", "Loading", 30),
            };
            var lines = new System.Collections.Generic.List<string>();
            // Each space is entered in turn with two seconds each; the unknown space 999 then
            // raises the dialog, whose confirm is followed by three seconds.
            foreach (var (space, _, _, _) in routes) lines.AddRange(new[] { "server enter " + space, "wait 2" });
            lines.AddRange(new[] { "server enter 999", "wait 1", "show " + Dialog, "click " + Dialog + "/Confirm", "wait 3" });

            var output = Run("--platform 4", lines.ToArray());
            foreach (var (space, scene, loading, id) in routes)
                Assert.Contains($"[Server] scene \"{scene}\" loading \"{loading}\" space {id}", output);
            Assert.Contains("ServiceRetaining(Clone)/Content: 空间不存在: 999", output);
            // BigWorld loads exactly twice: at start-up and after the confirm of the 999 failure.
            Assert.Equal(2, Count(output, "[Server] scene \"BigWorld\" loading \"Loading\" space 1"));
        }

        [Fact]
        public void FailureDialogsRestart_OthersLoginRestarts_TheQueueWindowCountsDown()
        {
            var login = Run("--platform 4", "server down", "server otherslogin", "wait 8", "server up", "click " + Dialog + "/Confirm", "wait 8");
            Assert.Contains("[Dialog] error_prompt: 服务器维护中 [retry]", login);
            // Across the downed server, the others-login and the retry confirmed once the server
            // is up, exactly two logins and two ClientInit End lines appear.
            Assert.True(Count(login, "[Server] LOGIN explorer") == 2 && Count(login, "[Zion] ClientInit End") == 2);

            var world = Run("--platform 4",
                "server down 芯片", "server enter 芯片", "wait 1", "server up 芯片", "server online 501",
                "click " + Dialog + "/Confirm", "wait 6", "show " + Dialog, "wait 4", "show",
                "server otherslogin", "wait 9");
            // Entering the downed space gives the network retry prompt; after server up and server
            // online 501 the confirm shows one queue line, and others-login later, for three
            // BigWorld loads and three ClientInit End lines in all.
            Assert.Contains("[Dialog] error_prompt: network_exception [retry]", world);
            Assert.Contains("ServiceRetaining(Clone)/Content: 排队中,剩余1人", world);
            Assert.Equal(1, Count(world, "Content: 排队中"));
            Assert.Equal(3, Count(world, "[Server] scene \"BigWorld\" loading \"Loading\" space 1"));
            Assert.Equal(3, Count(world, "[Zion] ClientInit End"));
        }

        [Fact]
        public void AGuestWhoLooksAroundRestartsOnce()
        {
            var output = Run("--platform 4 --account nobody", "click " + Welcome + "/LookAround", "wait 8", "server down 芯片", "server enter 芯片",
                "wait 2", "server up 芯片", "click " + Dialog + "/Confirm", "wait 10", "click Canvas/Panel/MainUIPanel/StatusAllatro/Menu/Friend", "wait 1");
            Assert.Contains("[Server] ANONYMOUSE_LOGIN_SUCCEED", output);
            // Before the space failure the guest enters a world space exactly once, counted only
            // in the log up to the server down line.
            Assert.Equal(1, Count(output.Substring(0, output.IndexOf("> server down")), "[Server] ENTER_WORLD_SPACE_SUCCESSED"));
            // After a restart of the guest's session (a failed space), a guest's press opens one invitation.
            Assert.Equal(2, Count(output, "[Server] LOGIN 游客"));
            Assert.Equal(1, Count(output, "[Dialog] 探索邀请"));
        }
    }
}
