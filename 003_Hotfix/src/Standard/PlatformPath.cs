namespace Hotfix.Standard
{
    /// <summary>
    /// Platform ids (DllMain.curPlatform): 1 VR headset, 2 Android phone, 3 iOS phone, 4 Windows
    /// desktop, 5 macOS desktop, 0 editor or other. Headset brands are the headset.
    /// </summary>
    public static class PlatformPath
    {
        public const int Editor = 0;
        public const int VR = 1;
        public const int huawei = 1;
        public const int ANDROID = 2;
        public const int Android = 2;
        public const int IOS = 3;
        public const int iOS = 3;
        public const int WINDOWS = 4;
        public const int OSX = 5;
    }
}
