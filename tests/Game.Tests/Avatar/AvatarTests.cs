using System;
using System.IO;
using System.Linq;
using Xunit;
using static Game.Tests.HostAppRun;

namespace Game.Tests.Avatar
{
    // From HostApp, through the NewPlayer scene's Balcony (placed as the scene holds it): the avatar editor,
    // and the one-sentence window against the avatar service stand-in, each ending in the role update on the server.
    public class AvatarTests
    {
        const string W = "Canvas/Window/", E = W + "CharacterEditorPanel/", O = W + "OneWordCreatWindow/";
        static readonly string Balcony = "place " + Path.Combine(AppContext.BaseDirectory, "Onboarding", "Scenes", "Balcony.prefab");

        // The Balcony flow up to the gender window, with a name, then the lines given.
        internal static string[] Named(string name, params string[] then) => new[]
            { Balcony, "wait 1", "type " + W + "CreateNameWindow/Input " + name, "click " + W + "CreateNameWindow/Next", "wait 1" }.Concat(then).ToArray();

        [Fact]
        public void EditorTabsPartsIconsAndSkinAreStored_IconZeroRemovesGlassesButNotHair()
        {
            var output = Run("--platform 4 --account newcomer", Named("新人乙",
                "click " + W + "ChooseGenderWindow/Girl", "click " + W + "ChooseGenderWindow/Confirm", "wait 2",
                "click " + W + "AutoCreateAvatar/ToEdit", "wait 2", "show " + E + "Parts", "show " + E,
                "click " + E + "Parts/PartsItem[2]", "frames 1", "click " + E + "Icons/CharacterIcon[3]", "frames 1",
                "click " + E + "Parts/PartsItem[0]", "frames 1", "click " + E + "Colors/List/SkinItem[2]", "frames 1",
                "click " + E + "Tabs/Acc", "frames 1", "show " + E + "Parts",
                "click " + E + "Parts/PartsItem[3]", "frames 1", "click " + E + "Icons/CharacterIcon[1]", "click " + E + "Icons/CharacterIcon[0]",
                "click " + E + "Parts/PartsItem[0]", "frames 1", "click " + E + "Icons/CharacterIcon[3]", "click " + E + "Icons/CharacterIcon[0]",
                "click " + E + "Store", "wait 2"));
            Assert.Contains("Parts/PartsItem(Clone)/Selected: 脸型", output);
            Assert.Contains("Parts/PartsItem(Clone)/Normal: 眼睛", output);
            Assert.DoesNotContain("Retry/Label", output); // the desktop editor has no retry (only the headset's binds it)
            Assert.Contains("Parts/PartsItem(Clone)/Selected: 发型", output);
            var stored = Lines(output, "[Server] UDPATE_ROLE_SUCCESS");
            Assert.Single(stored);
            Assert.Contains("新人乙 staticid 1 gender 1 equipment {\"parts\":{\"HAIR\":1,\"CLOTH\":1,\"SHOES\":1,\"BRACELET\":1,\"BADGE\":1,\"EYE\":3,\"SKIN\":3}}", stored[0]);
            Assert.DoesNotContain("[Exception]", output);
        }

        [Fact]
        public void ASentenceGivesGenderPartsAndFace_NothingHeardOrNotUnderstoodShowsTheTipAndSendsNoAvatar()
        {
            var output = Run("--platform 2 --account newcomer", Named("新人甲",
                "click " + W + "ChooseGenderWindow/OneWordCreate", "wait 2",
                "click " + O + "SpeakBG/Speak", "wait 1", "click " + W + "ServiceRetaining/Confirm",
                "click " + O + "SpeakBG/Speak", "say", "wait 0.5", "show " + O + "SpeakBG/Tips", "wait 1",
                "click " + O + "SpeakBG/Speak", "say 今天天气不错", "wait 1",
                "click " + O + "SpeakBG/Speak", "say 我有大眼睛", "wait 1", "show " + O + "SpeakBG/Speak",
                "click " + O + "SpeakBG/Speak", "say 我是女生，长头发，大眼睛，穿卫衣", "wait 3",
                "click " + O + "Create/SpeakAgain/Speak", "say 换成短发，小嘴", "wait 3",
                "click " + O + "Create/ToEdit", "wait 2", "click " + E + "Store", "wait 2"));
            Assert.Contains("SpeakBG/Tips: 没有听清", output);
            Assert.Equal(3, Lines(output, "识别错误").Length);
            Assert.Equal(4, Lines(output, "语言生成形象的结果数据").Length);
            Assert.Contains("SpeakBG/Speak/Label: 点击说话", output);
            var stored = Lines(output, "[Server] UDPATE_ROLE_SUCCESS");
            Assert.Single(stored);
            Assert.Contains("新人甲 staticid 1 gender 1 equipment {\"parts\":{\"HAIR\":3,\"CLOTH\":2,", stored[0]);
            Assert.Contains("faces Eye_L 0,0,0|0,0,0|0.2,0.2,0.2; Mouth 0,0,0|0,0,0|-0.2,-0.2,-0.2", stored[0]);
            Assert.DoesNotContain("[Exception]", output);
        }

        [Fact]
        public void OnTheHeadsetASentenceAfterGoingBackToTheAutoChoiceStillReachesTheEditor()
        {
            // "自己捏脸" in the one-sentence window goes back to the gender window; a second try by sentence goes on to the
            // editor, in the NewPlayer scene and in the settings' redo wizard (the bracelet's role button opens it).
            var sentenceAfterAuto = new[] { "click " + W + "ChooseGenderWindow/OneWordCreate", "wait 2", "click " + O + "SpeakBG/ToAuto", "wait 1",
                "click " + W + "ChooseGenderWindow/OneWordCreate", "wait 2", "click " + O + "SpeakBG/Speak", "wait 1", "click " + W + "ServiceRetaining/Confirm",
                "click " + O + "SpeakBG/Speak", "say 我是女生，长头发", "wait 3", "click " + O + "Create/ToEdit", "wait 2", "click " + E + "Store", "wait 2" };
            var output = Run("--platform 1 --account newcomer", Named("新人甲", sentenceAfterAuto));
            Assert.Single(Lines(output, "[Server] UDPATE_ROLE_SUCCESS"));

            // It is the session's second redo: the first went back to the auto choice and ended there, and the second starts
            // from the name again.
            const string B = "Player/LeftHand/Bracelet/", S = W + "SettingsWindow/";
            var openRedo = new[] { "mouse 1 1", "point " + B + "Model", "wait 1", "ui Open_Image " + B + "PupWindowParent/BraceletMainPanel/Btns/Buttons/Setting",
                "wait 2", "ui Open_RedoAvatar " + S + "MineTab/RedoAvatar", "frames 2", "ui RedoAvatar " + S + "RedoAvatarTips/Confirm", "wait 2" };
            var autoAfterSentence = new[] { "type " + W + "CreateNameWindow/Input 初塑者", "click " + W + "CreateNameWindow/Next", "wait 1",
                "click " + W + "ChooseGenderWindow/OneWordCreate", "wait 2", "click " + O + "SpeakBG/ToAuto", "wait 1", "click " + W + "ChooseGenderWindow/Auto",
                "wait 3", "click " + W + "AutoCreateAvatar/ToEdit", "wait 2", "click " + E + "Store", "wait 2", "click " + W + "ServiceRetaining/Confirm", "wait 12" };
            var redo = Run("--platform 1", openRedo.Concat(autoAfterSentence).Concat(openRedo).Concat(new[] {
                "type " + W + "CreateNameWindow/Input 重塑者", "click " + W + "CreateNameWindow/Next", "wait 1" }).Concat(sentenceAfterAuto).ToArray());
            Assert.Contains("[Server] ChangeRole 1001 \"初塑者\"", redo);
            Assert.Contains("[Server] ChangeRole 1001 \"重塑者\"", redo);
        }
    }
}
