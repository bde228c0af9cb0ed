using System;
using System.IO;
using Xunit;
using static Game.Tests.HostAppRun;

namespace Game.Tests.Onboarding
{
    // O1–O9, O13 from HostApp: the welcome window, guest mode, the logins, and the Balcony flow of the NewPlayer scene
    // (its Balcony object is placed with HostApp's `place` line, as the scene would hold it).
    public class OnboardingTests
    {
        const string W = "Canvas/Window/";
        const string Login = W + "LoginWindow/LoginUI/LoginPanel/";
        const string Name = W + "CreateNameWindow/";
        static readonly string Balcony = Place("Balcony"), Intro = Place("Initialize");

        static string Place(string sceneObject) => "place " + Path.Combine(AppContext.BaseDirectory, "Onboarding", "Scenes", sceneObject + ".prefab");

        static int At(string output, string text) => output.IndexOf(text, StringComparison.Ordinal);

        [Fact]
        public void O1_WelcomeLogsInThroughTheQrPage_OrLooksAroundAsAGuest()
        {
            var login = Run("--platform 4 --account nobody", "click " + W + "WelcomeSpeechWindow/Login", "wait 3", Balcony, "wait 1",
                "show " + W + "LoginWindow", "server qrlogin newcomer", "wait 2", "show " + Name + "Title");
            Assert.Contains("[Server] scene \"NewPlayer\" loading \"\" space 0", login);
            Assert.Contains("[Server] LOGIN_ZIONWEB_SUCCESS newcomer", login);
            Assert.Contains("CreateNameWindow(Clone)/Title: createname_title", login);

            var guest = Run("--platform 4 --account nobody", "click " + W + "WelcomeSpeechWindow/LookAround", "wait 8");
            Assert.Contains("[Server] ANONYMOUSE_LOGIN_SUCCEED", guest);
            Assert.DoesNotContain("NewPlayer", guest);
        }

        [Fact]
        public void O2_AGuestsControllerButtonOpensTheInvitation_LoginEndsGuestMode()
        {
            var output = Run("--platform 1 --account nobody --build develop", "click " + W + "WelcomeSpeechWindow/LookAround", "wait 8",
                Balcony, "wait 2", "button ABtn", "wait 1", "click " + W + "ServiceRetaining/Confirm", "wait 1",
                "type " + Login + "PhoneNumberRoot/PhoneNumber 13900000000", "frames 2", "click " + Login + "GetVerifyNumberRoot/GetVerifyNumber", "wait 1",
                "type " + Login + "VerifyNumberRoot/VerifyNumber 135790", "frames 2", "click " + Login + "Login", "wait 2", "button ABtn", "wait 1");
            Assert.Equal(1, Count(output, "[Dialog] 探索邀请"));
            Assert.True(At(output, "[Dialog] 探索邀请") < At(output, "[Server] TransferSMSAuthResponse"));
            Assert.Contains("[Server] LOGIN_ZIONWEB_SUCCESS explorer", output);
        }

        [Fact]
        public void O3_SmsLoginCountsDownRefusesAWrongCodeAndSendsNothingForAnEmptyNumber()
        {
            var output = Run("--platform 1 --account nobody", "click " + W + "WelcomeSpeechWindow/Login", "wait 3", Balcony, "wait 1",
                "click " + Login + "GetVerifyNumberRoot/GetVerifyNumber", "type " + Login + "PhoneNumberRoot/PhoneNumber 23800000000", "frames 2",
                "show " + W + "LoginWindow/Tips", "type " + Login + "PhoneNumberRoot/PhoneNumber 13800000000", "frames 2",
                "click " + Login + "GetVerifyNumberRoot/GetVerifyNumber", "wait 1.5", "show " + Login + "GetVerifyNumberRoot",
                "type " + Login + "VerifyNumberRoot/VerifyNumber 111111", "frames 2", "click " + Login + "Login", "wait 1",
                "show " + W + "LoginWindow/Tips", "wait 60", "show " + Login + "GetVerifyNumberRoot",
                "click " + Login + "GetVerifyNumberRoot/GetVerifyNumber", "wait 1", "type " + Login + "VerifyNumberRoot/VerifyNumber 246802",
                "frames 2", "click " + Login + "Login", "wait 6");
            Assert.Contains("PhoneError/Text: 手机号格式错误", output);
            Assert.True(At(output, "> type " + Login + "PhoneNumberRoot/PhoneNumber 1380") < At(output, "[Server] TransferSMSAuthResponse code 135790"));
            Assert.Contains("GetVerifyNumber/Label: 验证码已发送（59）", output);
            Assert.Contains("ErrorTip/Text: 验证码错误或失效", output);
            Assert.Contains("GetVerifyNumber/Label: 获取短信验证码", output);
            Assert.Contains("[Server] LOGIN_ZIONWEB_SUCCESS newcomer", output);
            Assert.Contains("[Server] ROLE_LIST newcomer", output);
            Assert.DoesNotContain("[Exception]", output);
        }

        [Fact]
        public void O4_TheIntroAsksForPrivacyThenWelcomes_RefusingTwiceQuits()
        {
            var agreed = Run("--platform 4", Intro, "wait 2", "click " + W + "PrivacyProtection/Disagree", "wait 1",
                "click " + W + "ServiceRetaining/Confirm", "click " + W + "PrivacyProtection/Agree", "wait 3",
                "click " + W + "WelcomeSpeechWindow/Login", "wait 2");
            Assert.Contains("[Dialog] warm_prompt: service_promt_content [agree|disagree_exit]", agreed);
            Assert.True(At(agreed, "> click " + W + "WelcomeSpeechWindow/Login") < At(agreed, "##### 开始进入露台场景"));

            var refused = Run("--platform 4", Intro, "wait 2", "click " + W + "PrivacyProtection/Disagree", "wait 1",
                "click " + W + "ServiceRetaining/Cancel", "show");
            Assert.EndsWith("> click " + W + "ServiceRetaining/Cancel\n[exit 0]\n", refused);
        }

        [Fact]
        public void O7_CreateNameSendsOnlyAValidFreeName()
        {
            var output = Run("--platform 4 --account newcomer", Balcony, "wait 1",
                "type " + Name + "Input a b", "click " + Name + "Next", "type " + Name + "Input", "click " + Name + "Next", "wait 1",
                "show " + Name + "Tips", "type " + Name + "Input 小度同学", "click " + Name + "Next", "wait 1", "show " + Name + "Tips",
                "type " + Name + "Input 新人甲", "click " + Name + "Next", "wait 1", "show " + W + "ChooseGenderWindow/Title");
            Assert.Contains("CreateNameWindow(Clone)/Tips: 支持1-15个数字或中英文字符", output);
            Assert.Contains("[Server] MODIFY_PROFILE ROLE_NAME_EXISTS 小度同学", output);
            Assert.Contains("CreateNameWindow(Clone)/Tips: error_ROLE_NAME_EXISTS CreateNameErrorTips", output);
            Assert.Contains("[Server] MODIFY_PROFILE OP_DONE 新人甲", output);
            Assert.Equal(2, Count(output, "[Server] MODIFY_PROFILE"));
            Assert.Contains("ChooseGenderWindow(Clone)/Title: choosegender_title", output);
        }
    }
}
