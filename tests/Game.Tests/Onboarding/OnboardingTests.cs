/*
 * Runs the game as a separate host process for each scenario through Run, feeding it a script of
 * command lines. The tests then assert on the text the process prints: server lines, shown UI
 * texts, dialogs, looks and exceptions. Paths are built from the W, Login and Name prefixes.
 * Balcony and Intro are whole place commands that load a scene prefab from the test output folder,
 * and most scripts place Balcony right after reaching the login. ToThePact and Then build shared
 * script prefixes, and At turns the printed output into positions so tests can check the order of
 * events.
 */
using System;
using System.IO;
using System.Linq;
using Baidu.VR.Zion.Server;
using Newtonsoft.Json.Linq;
using Xunit;
using static Game.Tests.HostAppRun;

namespace Game.Tests.Onboarding
{
    // From HostApp: the welcome window, guest mode, the logins, and the Balcony flow of the NewPlayer scene
    // (its Balcony object is placed with HostApp's `place` line, as the scene would hold it).
    public class OnboardingTests
    {
        /// <summary>
        /// Commands name objects without "(Clone)", while the printed output carries it. That is
        /// why the asserts spell out paths such as "CreateNameWindow(Clone)/Tips".
        /// </summary>
        const string W = "Canvas/Window/";
        const string Login = W + "LoginWindow/LoginUI/LoginPanel/";
        const string Name = W + "CreateNameWindow/";
        /// <summary>
        /// Both values are complete script lines, not paths. Each is a place command for a prefab
        /// under Onboarding/Scenes in AppContext.BaseDirectory, built once when the class is first
        /// used.
        /// </summary>
        static readonly string Balcony = Place("Balcony"), Intro = Place("Initialize");

        static string Place(string sceneObject) => "place " + Path.Combine(AppContext.BaseDirectory, "Onboarding", "Scenes", sceneObject + ".prefab");

        /// <summary>
        /// Gives the ordinal index of the first occurrence of text, or -1 when it is absent. Tests
        /// compare two At results to show that one event came before another.
        /// </summary>
        static int At(string output, string text) => output.IndexOf(text, StringComparison.Ordinal);

        // From the NewPlayer scene of an account without a role: the name, the gender window's button (Auto on the
        // headset, Confirm on the desktops), the automatic preview, then the editor's store.
        static string[] ToThePact(string name, string create) => new[]
        {
            Balcony, "wait 1", "type " + Name + "Input " + name, "click " + Name + "Next", "wait 1", "click " + W + "ChooseGenderWindow/Girl",
            "click " + W + "ChooseGenderWindow/" + create, "wait 3", "click " + W + "AutoCreateAvatar/ToEdit", "wait 2",
            "click " + W + "CharacterEditorPanel/Store", "wait 3",
        };

        /// <summary>
        /// Appends more script lines to a shared prefix. Nested calls build the longest scripts,
        /// such as the guest-to-account run below.
        /// </summary>
        static string[] Then(string[] first, params string[] more) => first.Concat(more).ToArray();

        [Fact]
        public void WelcomeLogsInThroughTheQrPage_OrLooksAroundAsAGuest_AsTheLoginWindowsVisitorButtonDoes()
        {
            // Starts on platform 4 with no account. Login from the welcome window places the
            // Balcony, and its login window then receives two QR logins from the scripted server.
            // The first account, invitee, has no invite code. The second, newcomer, logs in and is
            // sent on to name creation.
            var login = Run("--platform 4 --account nobody", "show " + W + "WelcomeSpeechWindow/Text", "click " + W + "WelcomeSpeechWindow/Login", "wait 3", Balcony, "wait 1",
                "show " + W + "LoginWindow", "server qrlogin invitee", "wait 2", "server qrlogin newcomer", "wait 2", "show " + Name + "Title");
            // The passport's login keeps the invite-code check: an account without its code is asked for one and not logged in.
            Assert.Contains("[Server] REQUEST_SHOW_INVITECODE_PACKET invitee", login);
            Assert.DoesNotContain("[Server] LOGIN invitee", login);
            Assert.Contains("WelcomeSpeechWindow(Clone)/Text: welcome_speech", login);
            Assert.Contains("[Server] scene \"NewPlayer\" loading \"\" space 0", login);
            Assert.Contains("[Server] LOGIN_ZIONWEB_SUCCESS newcomer", login);
            Assert.Contains("CreateNameWindow(Clone)/Title: createname_title", login);
            // None of these steps raises a dialog in the printed output.
            Assert.DoesNotContain("[Dialog]", login);

            // Looking around instead logs in anonymously and never loads the NewPlayer scene.
            var guest = Run("--platform 4 --account nobody", "click " + W + "WelcomeSpeechWindow/LookAround", "wait 8");
            Assert.Contains("[Server] ANONYMOUSE_LOGIN_SUCCEED", guest);
            Assert.DoesNotContain("NewPlayer", guest);

            // On platform 1, the login window's Visitor button logs in as the guest role whose
            // name the server line prints.
            var visitor = Run("--platform 1 --account nobody", "click " + W + "WelcomeSpeechWindow/Login", "wait 3", Balcony, "wait 1",
                "click " + Login + "Visitor", "wait 8");
            Assert.Contains("[Server] LOGIN 游客900004", visitor);
        }

        [Fact]
        public void AGuestsControllerButtonOpensTheInvitation_LoginEndsGuestMode()
        {
            // Develop build. A guest in the Balcony presses the controller's A button, which opens
            // a dialog whose Confirm leads to the login window. The first pass takes Visitor and
            // keeps looking around. The second pass logs in by SMS as explorer, and the final A
            // press after that login must open no third invitation.
            var output = Run("--platform 1 --account nobody --build develop", "click " + W + "WelcomeSpeechWindow/LookAround", "wait 8",
                Balcony, "wait 2", "button ABtn", "wait 1", "click " + W + "ServiceRetaining/Confirm", "wait 1", "click " + Login + "Visitor", "wait 8",
                Balcony, "wait 2", "button ABtn", "wait 1", "click " + W + "ServiceRetaining/Confirm", "wait 1",
                "type " + Login + "PhoneNumberRoot/PhoneNumber 13900000000", "frames 2", "click " + Login + "GetVerifyNumberRoot/GetVerifyNumber", "wait 1",
                "type " + Login + "VerifyNumberRoot/VerifyNumber 135790", "frames 2", "click " + Login + "Login", "wait 2", "button ABtn", "wait 1");
            // The invitation's login window's visitor button goes on looking around (the guest's session again).
            Assert.Equal(2, Count(output, "[Server] LOGIN 游客"));
            Assert.Equal(2, Count(output, "[Dialog] 探索邀请"));
            // The first invitation dialog comes before the SMS exchange for the verify code.
            Assert.True(At(output, "[Dialog] 探索邀请") < At(output, "[Server] TransferSMSAuthResponse"));
            Assert.Contains("[Server] LOGIN_ZIONWEB_SUCCESS explorer", output);
        }

        [Fact]
        public void AGuestsLoginRestartsIntoTheAccount_ItsWorldOrItsNewPlayerScene()
        {
            const string Bar = "Canvas/Panel/MainUIPanel/StatusAllatro/TopRight/";
            // A guest in the world taps the muted mic, confirms the dialog and logs in by QR as
            // explorer. That restart is the second BigWorld load, and the settings mine tab then
            // shows explorer's role name. The mic tap after the login opens no invitation, so the
            // dialog line appears only once.
            var world = Run("--platform 4 --account nobody", "click " + W + "WelcomeSpeechWindow/LookAround", "wait 8", "click " + Bar + "MicMuted",
                "wait 1", "click " + W + "ServiceRetaining/Confirm", "wait 2", "server qrlogin explorer", "wait 10", "click " + Bar + "Role", "frames 3",
                "show " + W + "SettingsWindow/MineTab/Editor", "click " + Bar + "MicMuted", "wait 1");
            Assert.Contains("[Server] ROLE_LIST explorer", world);
            Assert.Equal(2, Count(world, "[Server] scene \"BigWorld\""));
            Assert.Contains("MineTab/Editor/Text: 云端探索者", world);
            Assert.Single(Lines(world, "[Dialog] 探索邀请"));

            // A first-time guest names its role in the NewPlayer scene; its login restarts there as the account, which names its own.
            var data = JObject.Parse(File.ReadAllText(GameServer.DefaultDataFile));
            data["accounts"].Where(a => (bool?)a["anonymous"] == true).ToList().ForEach(a => a.Remove());
            var file = Path.Combine(Path.GetTempPath(), $"first-guest-login{Environment.ProcessId}.json");
            File.WriteAllText(file, data.ToString());
            var newPlayer = Run($"--platform 1 --account nobody --data \"{file}\"", Then(new[] { "click " + W + "WelcomeSpeechWindow/LookAround", "wait 8",
                Balcony, "wait 1", "button ABtn", "wait 1", "click " + W + "ServiceRetaining/Confirm", "wait 1",
                "type " + Login + "PhoneNumberRoot/PhoneNumber 13800000000", "frames 2", "click " + Login + "GetVerifyNumberRoot/GetVerifyNumber", "wait 1",
                "type " + Login + "VerifyNumberRoot/VerifyNumber 135790", "frames 2", "click " + Login + "Login", "wait 10" }, Then(ToThePact("新人甲", "Auto"),
                "click " + W + "PactWindow/Select", "frames 2", "click " + W + "PactWindow/Sign", "wait 2", "click " + W + "BeginnerGuideWindow1/Next", "wait 1",
                "click " + W + "BeginnerGuideWindow2/Skip", "wait 1", "click " + W + "XiaoduGuideWindow/XiaoduParts/Permission/Ask",
                "click " + W + "XiaoduGuideWindow/AskPermission/PermitAndClose", "wait 5")));
            // Two NewPlayer loads: one for the guest, and one after the login restarts as the new
            // account. That account then names its role and reaches BigWorld in space 1.
            Assert.Equal(2, Count(newPlayer, "[Server] scene \"NewPlayer\""));
            Assert.Matches(@"\[Server\] UDPATE_ROLE_SUCCESS role \d+ 新人甲", newPlayer);
            Assert.Contains("[Server] scene \"BigWorld\" loading \"Loading\" space 1", newPlayer);
        }

        // Speech heard after a tap on the background (no field selected) writes nowhere and ends the listening.
        [Fact]
        public void SmsLoginCountsDownRefusesAWrongCodeAndSendsNothingForAnEmptyNumber()
        {
            const string Asr = W + "LoginWindow/Input/";
            // In order, the script starts voice input on the phone field and taps the panel
            // background before speaking. It then requests a code with the field still empty and
            // types an invalid number, which shows the format error. Next it types a valid number,
            // requests a code and enters a wrong one. After waiting 60 for the countdown to reset,
            // it requests a fresh code and logs in with it.
            var output = Run("--platform 1 --account nobody", "click " + W + "WelcomeSpeechWindow/Login", "wait 3", Balcony, "wait 1",
                "click " + Login + "PhoneNumberRoot/PhoneNumber", "click " + Asr + "SwitchASR", "click " + W + "LoginWindow/LoginUI/LoginPanel",
                "say 13800000000", "click " + Login + "PhoneNumberRoot/PhoneNumber", "look " + Asr + "ASR/Listening",
                "click " + Login + "GetVerifyNumberRoot/GetVerifyNumber", "type " + Login + "PhoneNumberRoot/PhoneNumber 23800000000", "frames 2",
                "show " + W + "LoginWindow/Tips", "type " + Login + "PhoneNumberRoot/PhoneNumber 13800000000", "frames 2",
                "click " + Login + "GetVerifyNumberRoot/GetVerifyNumber", "wait 1.5", "show " + Login + "GetVerifyNumberRoot",
                "type " + Login + "VerifyNumberRoot/VerifyNumber 111111", "frames 2", "click " + Login + "Login", "wait 1",
                "show " + W + "LoginWindow/Tips", "wait 60", "show " + Login + "GetVerifyNumberRoot",
                "click " + Login + "GetVerifyNumberRoot/GetVerifyNumber", "wait 1", "type " + Login + "VerifyNumberRoot/VerifyNumber 246802",
                "frames 2", "click " + Login + "Login", "wait 6");
            Assert.Contains($"[Look] {Asr}ASR/Listening: hidden", output);
            Assert.Contains("PhoneError/Text: 手机号格式错误", output);
            // The first SMS response comes only after the valid number is typed, so neither the
            // empty field nor the spoken number sent a request.
            Assert.True(At(output, "> type " + Login + "PhoneNumberRoot/PhoneNumber 1380") < At(output, "[Server] TransferSMSAuthResponse code 135790"));
            // Once a code is sent, the button label counts down from 59. After the wait of 60 it
            // shows its request text again.
            Assert.Contains("GetVerifyNumber/Label: 验证码已发送（59）", output);
            Assert.Contains("ErrorTip/Text: 验证码错误或失效", output);
            Assert.Contains("GetVerifyNumber/Label: 获取短信验证码", output);
            Assert.Contains("[Server] LOGIN_ZIONWEB_SUCCESS newcomer", output);
            Assert.Contains("[Server] ROLE_LIST newcomer", output);
            Assert.DoesNotContain("[Exception]", output);
        }

        [Fact]
        public void TheIntroAsksForPrivacyThenWelcomes_RefusingTwiceQuits()
        {
            // Intro on platform 4. Declining privacy once shows the prompt with agree and exit
            // choices, and its Confirm returns to the privacy window. Agreeing leads to the
            // welcome window, and only its Login starts the balcony scene, as the order check
            // shows.
            var agreed = Run("--platform 4", Intro, "wait 2", "click " + W + "PrivacyProtection/Disagree", "wait 1",
                "click " + W + "ServiceRetaining/Confirm", "click " + W + "PrivacyProtection/Agree", "wait 3",
                "click " + W + "WelcomeSpeechWindow/Login", "wait 2");
            Assert.Contains("[Dialog] warm_prompt: service_promt_content [agree|disagree_exit]", agreed);
            Assert.True(At(agreed, "> click " + W + "WelcomeSpeechWindow/Login") < At(agreed, "##### 开始进入露台场景"));

            // Declining twice, with Cancel on the prompt, ends the process with exit code 0. The
            // output therefore stops at that click, and the trailing show never runs.
            var refused = Run("--platform 4", Intro, "wait 2", "click " + W + "PrivacyProtection/Disagree", "wait 1",
                "click " + W + "ServiceRetaining/Cancel", "show");
            Assert.EndsWith("> click " + W + "ServiceRetaining/Cancel\n[exit 0]\n", refused);
        }

        [Fact]
        public void FromNoRoleToTheWorld_OnTheDesktopAndTheHeadset_ADevelopBuildListsTheSpacesAndLogsOut()
        {
            const string Guide = W + "BeginnerGuideWindow2/";
            // Desktop run on platform 4. The script answers each guide step with its input (right
            // mouse, scroll wheel, W A S D, then Q) and presses Return between steps. The shown
            // texts prove that the headphone, walk and voice hints appeared before the world
            // loaded in space 1.
            var desktop = Run("--platform 4 --account newcomer", Then(ToThePact("新人甲", "Confirm"),
                "click " + W + "PactWindow/Consent", "frames 2", "click " + W + "PactWindow/Sign", "wait 2",
                "click " + W + "BeginnerGuideWindow1/Next", "wait 2.5", "show " + Guide, "key Return", "key Mouse1", "wait 2.5", "key Return",
                "axis Mouse ScrollWheel 1", "wait 2.5", "key Return", "show " + Guide, "key W", "key A", "key S", "key D", "wait 2.5",
                "key Return", "show " + Guide, "key Q", "wait 5"));
            // The pattern accepts any role and static id numbers but fixes the name and gender 1
            // sent when the pact is signed.
            Assert.Matches(@"\[Server\] UDPATE_ROLE_SUCCESS role \d+ 新人甲 staticid \d+ gender 1", desktop);
            Assert.Contains("VoiceTip/VoiceTipGuide: 戴上耳机", desktop);
            Assert.Contains("Move/WASDGuide: 按W、A、S、D键行走", desktop);
            Assert.Contains("Xiaodu/XiaoduGuide: 按Q键唤醒小度", desktop);
            Assert.Contains("[Server] scene \"BigWorld\" loading \"Loading\" space 1", desktop);

            // On the second desktop by the mouse: the look step's Next shows the zoom step, whose Next shows the walk;
            // closing the guide leaves one settings hint under the status bar.
            const string Mouse = Guide + "Look/MouseGuide/";
            var mouse = Run("--platform 5 --account newcomer", Then(ToThePact("新人甲", "Confirm"),
                "click " + W + "PactWindow/Consent", "frames 2", "click " + W + "PactWindow/Sign", "wait 2",
                "click " + W + "BeginnerGuideWindow1/Next", "wait 2.5", "key Return", "key Mouse1", "wait 2.5",
                "click " + Mouse + "MouseRightBtnGuide/NextButton", "look " + Mouse + "MouseScrollBtnGuide", "axis Mouse ScrollWheel 1", "wait 2.5",
                "click " + Mouse + "MouseScrollBtnGuide/NextButton", "look " + Guide + "Move", "click " + Guide + "Move/WASDGuide/CloseButton", "wait 1",
                "show Canvas/Panel/MainUIPanel/StatusAllatro"));
            Assert.Equal(new[] { "shown" }, Looks(mouse, Mouse + "MouseScrollBtnGuide"));
            Assert.Equal(new[] { "shown" }, Looks(mouse, Guide + "Move"));
            Assert.Single(Lines(mouse, "StatusAllatro/TopRight/SettingsPart(Clone)"));

            // Headset run on platform 1. It takes the gender window's Auto button and the pact's
            // Select, skips guide 2 and grants the voice permission to finish.
            var headset = Run("--platform 1 --account newcomer", Then(ToThePact("新人乙", "Auto"),
                "click " + W + "PactWindow/Select", "frames 2", "click " + W + "PactWindow/Sign", "wait 2",
                "click " + W + "BeginnerGuideWindow1/Next", "wait 1", "click " + Guide + "Skip", "wait 1",
                "click " + W + "XiaoduGuideWindow/XiaoduParts/Permission/Ask", "click " + W + "XiaoduGuideWindow/AskPermission/PermitAndClose", "wait 5"));
            Assert.Matches(@"\[Server\] UDPATE_ROLE_SUCCESS role \d+ 新人乙 staticid \d+ gender 1", headset);
            Assert.Contains("[Server] scene \"BigWorld\" loading \"Loading\" space 1", headset);

            // In a develop build with no account given, the Balcony shows a scene chooser that
            // lists spaces by name. Picking one loads that scene in its own space, 5 here.
            var develop = Run("--platform 4 --build develop", Balcony, "wait 2", "show " + W + "ChooseScene/List", "click " + W + "ChooseScene/List/芯片", "wait 4");
            Assert.Contains("ChooseScene(Clone)/List/创作者之家/Label: 创作者之家", develop);
            Assert.Contains("[Server] scene \"XinPian\" loading \"\" space 5", develop);

            // The chooser's Logout sends a logout for the current account, explorer here.
            var logout = Run("--platform 4 --build develop", Balcony, "wait 2", "click " + W + "ChooseScene/Logout", "wait 1");
            Assert.Contains("[Server] LOGIN_OUT explorer", logout);
        }

        [Fact]
        public void ReturnGoesBackToTheName_APhotoNeedsTheCameraNotice()
        {
            const string G = W + "ChooseGenderWindow/";
            // Return from the gender window goes back to name entry, and every Next resends the
            // name, which gives three OP_DONE lines. Manual asks for camera permission, and Cancel
            // on that notice also returns to name entry. The notice therefore appears twice before
            // Confirm opens the photo panel, which takes a female photo after Girl and ends in the
            // character editor.
            var output = Run("--platform 1 --account newcomer", Balcony, "wait 1", "type " + Name + "Input 新人丙", "click " + Name + "Next", "wait 1",
                "click " + G + "Return", "wait 1", "click " + Name + "Next", "wait 1", "click " + G + "Manual", "wait 3",
                "click " + W + "ServiceRetaining/Cancel", "wait 1", "click " + Name + "Next", "wait 1", "click " + G + "Girl", "click " + G + "Manual",
                "wait 3", "click " + W + "ServiceRetaining/Confirm", "wait 1", "click " + W + "TakePhotoPanel/Shoot", "wait 2", "show " + W);
            Assert.Equal(3, Count(output, "[Server] MODIFY_PROFILE OP_DONE 新人丙"));
            Assert.Equal(2, Count(output, "[Dialog] permission_title"));
            // Before Girl is chosen, the model shown is Style_7 with the male gender.
            Assert.Contains("cur style Style_7, gender Male", output);
            Assert.Contains("[Zion] TakePhotoPanel photo taken, gender:Female", output);
            Assert.Contains("[Show] Canvas(Clone)/Window/CharacterEditorPanel(Clone)", output);
        }

        [Fact]
        public void CreateNameSendsOnlyAValidFreeName()
        {
            // On the second desktop (the other platforms name their role in the other tests).
            var output = Run("--platform 5 --account newcomer", Balcony, "wait 1",
                "type " + Name + "Input a b", "click " + Name + "Next", "type " + Name + "Input", "click " + Name + "Next", "wait 1",
                "show " + Name + "Tips", "type " + Name + "Input 小度同学", "click " + Name + "Next", "wait 1", "show " + Name + "Tips",
                "type " + Name + "Input 新人甲", "click " + Name + "Next", "wait 1", "show " + W + "ChooseGenderWindow/Title");
            Assert.Contains("CreateNameWindow(Clone)/Tips: 支持1-15个数字或中英文字符", output);
            Assert.Contains("[Server] MODIFY_PROFILE ROLE_NAME_EXISTS 小度同学", output);
            // A taken name puts the server's error key and the window's error tip key into the
            // Tips text.
            Assert.Contains("CreateNameWindow(Clone)/Tips: error_ROLE_NAME_EXISTS CreateNameErrorTips", output);
            Assert.Contains("[Server] MODIFY_PROFILE OP_DONE 新人甲", output);
            Assert.Equal(2, Count(output, "[Server] MODIFY_PROFILE"));
            Assert.Contains("ChooseGenderWindow(Clone)/Title: choosegender_title", output);
        }

        [Fact]
        public void AFirstTimeGuestsTakenNameIsRegenerated()
        {
            // Without the device's guest account the guest has no role; the name it is offered is still the old guest
            // role's, so the server refuses it.
            var data = JObject.Parse(File.ReadAllText(GameServer.DefaultDataFile));
            // Same data edit as the guest login test. Without any anonymous account, the guest has
            // no role and lands in NewPlayer still offered the old guest name.
            data["accounts"].Where(a => (bool?)a["anonymous"] == true).ToList().ForEach(a => a.Remove());
            var file = Path.Combine(Path.GetTempPath(), $"first-guest{Environment.ProcessId}.json");
            File.WriteAllText(file, data.ToString());
            // The guest presses Next twice with the offered name. The first is refused as taken
            // and shows the taken-name tip. The second sends a regenerated guest name, which the
            // pattern below matches as 13 digits after the guest prefix.
            var output = Run($"--platform 4 --account nobody --data \"{file}\"", "click " + W + "WelcomeSpeechWindow/LookAround", "wait 8", Balcony,
                "wait 1", "click " + Name + "Next", "wait 1", "show " + Name + "Tips", "click " + Name + "Next", "wait 1");
            Assert.Contains("[Server] MODIFY_PROFILE ROLE_NAME_EXISTS 游客900004", output);
            Assert.Contains("CreateNameWindow(Clone)/Tips: 真遗憾！您的游客名被抢用了。", output);
            Assert.Matches(@"\[Server\] MODIFY_PROFILE OP_DONE 游客\d{13}", output);
        }

        [Fact]
        public void TheSignatureNeedsConsentAndANameWithoutSpaces()
        {
            const string P = W + "PactWindow/";
            // Sign is tried before anything is filled in, then after consent with a name
            // containing a space. The pact stays open until the name is typed without spaces, and
            // only then does its window hide and the first guide open.
            var output = Run("--platform 4 --account newcomer", Then(ToThePact("新人甲", "Confirm"),
                "click " + P + "Sign", "click " + P + "Consent", "click " + P + "Signature", "frames 2", "type " + P + "Contract/NameInput 新人 甲",
                "click " + P + "Signature", "frames 2", "show " + P + "Contract/Name", "click " + P + "Sign", "wait 1", "show " + P + "Contract/Name",
                "click " + P + "Signature", "frames 2", "type " + P + "Contract/NameInput 新人甲", "click " + P + "Signature", "frames 2",
                "click " + P + "Sign", "wait 2", "show " + W + "BeginnerGuideWindow1/Title", "server otherslogin", "wait 12", "look Canvas/Panel/MainUIPanel"));
            // The spaced name is shown once after the signature and again after the refused Sign,
            // so it was never accepted.
            Assert.Equal(2, Count(output, "PactWindow(Clone)/Contract/Name: 新人 甲"));
            Assert.True(At(output, "> type " + P + "Contract/NameInput 新人甲") < At(output, "hideWindow.......PactWindow(Clone)"));
            Assert.Contains("BeginnerGuideWindow1(Clone)/Title: 欢迎光临", output);
            // A restart during the guides (the account logs in elsewhere) enters the world with its HUD all the same.
            Assert.Contains("[Look] Canvas/Panel/MainUIPanel: shown", output);
        }
    }
}
