/*
 * Gives each SettingsWindow ExtralDatas slot a name, so code can index that list by name instead
 * of by a bare number. The values run from 0 to 44 with no gaps, 45 slots in all. Inserting,
 * removing or moving a slot in the prefab shifts every later index, so the constants after it must
 * be renumbered to match.
 */
namespace Hotfix.Standard.UI.Settings
{
    /// <summary>
    /// SettingsWindow's ExtralDatas slots, in prefab order. Some slots are filled only on the
    /// platforms that read them.
    /// </summary>
    public static class ExtralDatas_SettingsWindow
    {
        public const int button_setting = 0;
        public const int button_mine = 1;
        public const int tab_setting = 2;
        public const int tab_mine = 3;
        public const int tab_watch = 4;
        /// <summary>
        /// Each tab has a selected and an unselected toggle slot: 5 and 6 for settings, 7 and 8 for
        /// mine.
        /// </summary>
        public const int Toggle_Setting_Selected = 5;
        public const int Toggle_Setting_UnSelected = 6;
        public const int Toggle_Mine_Seleceted = 7;
        public const int Toggle_Mine_UnSeleceted = 8;
        /// <summary>
        /// The microphone row, its enabled and disabled toggles and its forbid state take four
        /// consecutive slots, 9 to 12.
        /// </summary>
        public const int Micophone = 9;
        public const int Micophone_Toggle_Enabled = 10;
        public const int Micophone_Toggle_Disabled = 11;
        public const int Micophone_Forbid = 12;
        /// <summary>
        /// The voice range row, its slider, text and tips take slots 13 to 16.
        /// </summary>
        public const int VoiceRange = 13;
        public const int VoiceRange_Slider = 14;
        public const int VoiceRange_Text = 15;
        public const int VoiceRange_Tips = 16;
        public const int Course = 17;
        public const int Protocol = 18;
        public const int Privacy = 19;
        public const int Feedback = 20;
        public const int ExitLogin = 21;
        public const int ExitApplication = 22;
        public const int Editor = 23;
        public const int EditorRole = 24;
        public const int NameInputField = 25;
        public const int RoleImage = 26;
        public const int CoinNum = 27;
        public const int Tips = 28;
        public const int Clear = 29;
        public const int Upgrade = 30;
        public const int AppealidText = 31;
        public const int SettingsTitleText = 32;
        public const int Confirm = 33;
        public const int ChangeName = 34;
        public const int Ex_ChangeNameTips = 35;
        public const int Redoavatarbtn = 36;
        public const int Role = 37;
        public const int RedoAvatarTips = 38;
        public const int LogoutAccount = 39;
        public const int AboutUs = 40;
        public const int ChangeNameTips = 41;
        public const int Ex_Accountmanager = 42;
        public const int RedoAvatarBG = 43;
        /// <summary>
        /// This is the last slot, so the prefab's list needs 45 entries for every index here to
        /// exist.
        /// </summary>
        public const int VR_AboutUs = 44;
    }
}
