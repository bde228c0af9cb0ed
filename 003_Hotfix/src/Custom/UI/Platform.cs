namespace Hotfix.Custom.UI
{
    /// <summary>
    /// Platform ids (DllMain.curPlatform), as in Hotfix.Standard.PlatformPath.
    /// </summary>
    public static class Platform
    {
        public const int VR = 1;
    }

    /// <summary>
    /// Platform ids for the avatar panel: the headsets VIVE and QUEST are the VR headset, BDXR and
    /// MAOPAO the Android and iOS phones (they close the panel with a button), PC the Windows desktop.
    /// </summary>
    public enum PLATFORM
    {
        VIVE = 1,
        QUEST = 1,
        BDXR = 2,
        MAOPAO = 3,
        PC = 4,
    }
}
