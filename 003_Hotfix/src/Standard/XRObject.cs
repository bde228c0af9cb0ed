namespace Hotfix.Standard
{
    /// <summary>
    /// Platform ids of the screen platforms, whose loading canvas is a screen overlay (see PlatformPath):
    /// PC the Windows desktop, XINGYAN and ZHEYANG the Android and iOS phones, EDITOR the editor.
    /// </summary>
    public static class XRObject
    {
        public const int EDITOR = 0;
        public const int XINGYAN = 2;
        public const int ZHEYANG = 3;
        public const int PC = 4;
    }
}
