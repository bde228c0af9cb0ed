namespace Hotfix.Standard.UI.Settings
{
    /// <summary>
    /// Platform ids as RedoAvatar names them, each matching how SettingsWindow sets that platform up
    /// for the redo: WindowsEditor the VR headset (canvas group and Role), XR and WindowsVr the phones
    /// (the redo backdrop in the prefab), AndroidVr and AndroidMobile the desktops (a loaded backdrop).
    /// </summary>
    public static class RuntimePlatformType
    {
        public const int WindowsEditor = 1;
        public const int XR = 2;
        public const int WindowsVr = 3;
        public const int AndroidVr = 4;
        public const int AndroidMobile = 5;
    }
}
