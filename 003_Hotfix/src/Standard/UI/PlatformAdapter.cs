namespace Hotfix.Standard.UI
{
    public static class PlatformAdapter
    {
        /// <summary>
        /// Platform ids (see Hotfix.Standard.PlatformPath): VR the headset; Inside, OtherPhone, MRHMD and
        /// Ark the screen platforms (Android, iOS, Windows, macOS), which pick friends with toggles.
        /// </summary>
        public enum LCCPlatorm
        {
            VR = 1,
            Inside = 2,
            OtherPhone = 3,
            MRHMD = 4,
            Ark = 5,
        }
    }
}
